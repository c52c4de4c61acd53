/*
 * Drives a headless stage from text commands. The constructor builds the stage, camera, audio,
 * resources and a floor, then places one object of every concrete FPBaseObject subclass that has a
 * static classID far below the floor. It runs one frame and then deactivates those objects; in the
 * shown classes, Start is what registers an object with FPStage, and the first object registered
 * for a class is the template that CreateStageObject copies. Run sends each line through Command,
 * which falls back to Buttons. Set, Call and state reach members by reflection on the player or on
 * the newest object of a named class. After each button line, Status prints the player and every
 * live object that is not a template.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StageHost
{
	/// <summary>
	/// Builds a stage the way the engine and a scene file would, and runs the host's commands on it.
	/// </summary>
	public class Scene
	{
		/// <summary>
		/// Includes static members, so one lookup finds a member whether it is static or an
		/// instance member; Target and SetPath rely on this.
		/// </summary>
		const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
		/// <summary>
		/// NonPublic is included because gizmo methods are found this way and may be private.
		/// </summary>
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
		/// <summary>
		/// Class names are looked up here first; UnityEngine's assembly is only the fallback.
		/// </summary>
		static readonly Assembly Game = typeof(FPBaseObject).Assembly;

		public FPPlayer player;

		/// <summary>
		/// Templates are skipped in Status output.
		/// </summary>
		readonly HashSet<FPBaseObject> templates = new HashSet<FPBaseObject>();
		/// <summary>
		/// Keyed by exact runtime type and filled by place, spawn and player; Newest checks it
		/// before scanning live components.
		/// </summary>
		readonly Dictionary<Type, Component> newest = new Dictionary<Type, Component>();

		public Scene()
		{
			PlayerLoop.Clear();
			// The stage is created before any other object; FPStage's own comment relies on this
			// so that its Update, and with it deltaTime, runs first each frame.
			new GameObject("Stage").AddComponent<FPStage>();
			FPCamera camera = new GameObject("Camera").AddComponent<FPCamera>();
			// With a view half-height of 180, the camera centre never goes below y = -20, so the
			// view's bottom is never lower than -200, the line Debris falls past before it is
			// removed.
			camera.newYboundaryB = -200f;
			camera.lookUpSize = 60f;
			FPAudio audio = new GameObject("Audio").AddComponent<FPAudio>();
			// Eleven clips, named sfx0 to sfx10, so FPAudio.PlaySfx(int) finds a clip for any id
			// from 0 to 10.
			audio.sfxList = new AudioClip[11];
			for (int i = 0; i < audio.sfxList.Length; i++)
				audio.sfxList[i] = new AudioClip { name = "sfx" + i };
			new GameObject("Resources").AddComponent<FPResources>();
			GameObject floor = new GameObject("Floor");
			floor.transform.position = new Vector3(0f, -50f, 0f);
			// Centred at y = -50 with height 100, the floor's top surface is y = 0, and it spans x
			// from -5000 to 5000.
			floor.AddComponent<BoxCollider2D>().size = new Vector2(10000f, 100f);

			foreach (Type type in Game.GetTypes())
			{
				// FPPlayer is left out because MakePlayer builds the player with the extra parts
				// it needs.
				if (type.IsAbstract || type == typeof(FPPlayer) || !type.IsSubclassOf(typeof(FPBaseObject)))
					continue;
				// Spawn reads this static field, so classes without it cannot be pooled this way.
				if (type.GetField("classID", BindingFlags.Public | BindingFlags.Static) == null)
					continue;
				// Placed far below the floor and the camera's lowest view.
				templates.Add((FPBaseObject)MakeObject(type, 0f, -100000f));
			}
			PlayerLoop.RunFrame();
			// Deactivation only switches them off, and CreateStageObject never reuses index 0, so
			// they stay as templates.
			foreach (FPBaseObject template in templates)
				FPStage.DestroyStageObject(template);
		}

		/// <summary>
		/// Runs one command line and returns everything it printed.
		/// </summary>
		public string Run(string line)
		{
			// Text after # is a comment, so "jump x3 # hop" runs "jump x3".
			int hash = line.IndexOf('#');
			if (hash >= 0)
				line = line.Substring(0, hash);
			line = line.Trim();
			if (line.Length == 0)
				return "";
			// Everything written to Console while the command and the game code run goes into
			// output; finally restores the old writer even when an exception is thrown.
			TextWriter old = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				// A null separator splits on whitespace, and RemoveEmptyEntries drops the gaps
				// left by repeated spaces.
				Command(line, line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
			}
			catch (Exception e)
			{
				// Reflection calls wrap exceptions in TargetInvocationException, so the innermost
				// message is the one reported.
				while (e is TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				Console.WriteLine("error: " + e.Message);
			}
			finally
			{
				Console.SetOut(old);
			}
			return output.ToString();
		}

		public T Newest<T>() where T : Component
		{
			return (T)Newest(typeof(T));
		}

		void Command(string line, string[] words)
		{
			switch (words[0])
			{
			case "player":
				// Coordinates are used only when both are given; "player CAROL 5" still starts at
				// (0, 100), which is above the floor's top at y = 0.
				MakePlayer((FPCharacterID)Enum.Parse(typeof(FPCharacterID), words[1]), words.Length > 3 ? Num(words[2]) : 0f, words.Length > 3 ? Num(words[3]) : 100f);
				return;
			case "box":
				// The corners may come in any order: "box 30 20 10 0" gives centre (20, 10) and
				// size (20, 20).
				float x1 = Num(words[1]), y1 = Num(words[2]), x2 = Num(words[3]), y2 = Num(words[4]);
				GameObject box = new GameObject("Box");
				box.transform.position = new Vector3((x1 + x2) / 2f, (y1 + y2) / 2f, 0f);
				box.AddComponent<BoxCollider2D>().size = new Vector2(Math.Abs(x2 - x1), Math.Abs(y2 - y1));
				return;
			case "place":
				// Place builds the object directly, bypassing the pool, so ObjectCreated is not
				// called for it.
				Component placed = MakeObject(FindType(words[1]), Num(words[2]), Num(words[3]));
				newest[placed.GetType()] = placed;
				return;
			case "spawn":
				// Spawn goes through the FPStage pool, so the copy gets ObjectCreated just as it
				// would in game.
				int id = (int)FindType(words[1]).GetField("classID", BindingFlags.Public | BindingFlags.Static).GetValue(null);
				FPBaseObject spawned = FPStage.CreateStageObject(id, Num(words[2]), Num(words[3]));
				newest[spawned.GetType()] = spawned;
				return;
			case "set":
				Set(words[1], words[2]);
				return;
			case "call":
				Call(words[1]);
				return;
			case "state":
				FieldInfo state = player.GetType().GetField("state");
				// Binds the named player method to the player; CreateDelegate throws if no method
				// has the FPObjectState shape.
				state.SetValue(player, Delegate.CreateDelegate(state.FieldType, player, words[1]));
				return;
			case "gizmos":
				// Cleared first, so only this command's drawings are printed.
				Gizmos.drawn.Clear();
				foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
				{
					foreach (string name in new[] { "OnDrawGizmos", "OnDrawGizmosSelected" })
					{
						// Only parameterless overloads are matched.
						MethodInfo draw = behaviour.GetType().GetMethod(name, Any, null, Type.EmptyTypes, null);
						if (draw != null)
							draw.Invoke(behaviour, null);
					}
				}
				foreach (string drawn in Gizmos.drawn)
					Console.WriteLine(drawn);
				return;
			}
			// Any first word that is not a command is read as a line of buttons.
			Buttons(line, words);
		}

		/// <summary>
		/// A line of held buttons, optionally ending in xN for N frames.
		/// </summary>
		void Buttons(string line, string[] words)
		{
			List<string> held = new List<string>();
			int frames = 1;
			foreach (string word in words)
			{
				// "-" holds nothing, so "- x30" runs 30 frames with no buttons held.
				if (word == "-")
					continue;
				// The last xN anywhere on the line wins. A bare "x" is reported as an error, and
				// x0 runs no frames but still prints the status.
				if (word.Length > 1 && word[0] == 'x' && int.TryParse(word.Substring(1), out int n))
					frames = n;
				else if (Array.IndexOf(new[] { "up", "down", "left", "right", "jump", "attack", "special", "guard" }, word) >= 0)
					held.Add(char.ToUpperInvariant(word[0]) + word.Substring(1));
				else
				{
					// An unknown word stops the whole line, so no frame runs.
					Console.WriteLine("error: " + line);
					return;
				}
			}
			// The same buttons stay held for every one of the frames.
			Input.SetButtons(held.ToArray());
			for (int i = 0; i < frames; i++)
				PlayerLoop.RunFrame();
			Status();
		}

		void Status()
		{
			if (player == null)
				Console.WriteLine("frame=" + PlayerLoop.frameCount);
			else
			{
				FPPlayer p = player;
				string dir = p.direction == FPDirection.FACING_RIGHT ? "RIGHT" : p.direction == FPDirection.FACING_LEFT ? "LEFT" : p.direction.ToString();
				Console.WriteLine("frame=" + PlayerLoop.frameCount + " state=" + (p.state == null ? "null" : p.state.Method.Name) + " anim=" + p.currentAnimation
					+ " x=" + Format(p.position.x) + " y=" + Format(p.position.y) + " vx=" + Format(p.velocity.x) + " vy=" + Format(p.velocity.y) + " gv=" + Format(p.groundVel)
					+ " ground=" + (p.onGround ? "true" : "false") + " dir=" + dir + " health=" + Format(p.health) + " shield=" + Format(p.shieldHealth)
					+ " energy=" + Format(p.energy) + " inv=" + Format(p.invincibilityTime) + " lives=" + Format(p.lives));
			}
			// Only the current player is skipped, so a player made by an earlier player command is
			// listed here.
			foreach (FPBaseObject o in Live<FPBaseObject>())
			{
				if (o == player || templates.Contains(o))
					continue;
				Console.WriteLine("  " + o.GetType().Name + " x=" + Format(o.position.x) + " y=" + Format(o.position.y) + " sx=" + Format(o.scale.x) + " sy=" + Format(o.scale.y) + " angle=" + Format(o.angle));
			}
		}

		static string Format(object value)
		{
			// Rounds to two places, so 3.14159 prints "3.14" and 2 prints "2". Convert lets int
			// fields such as lives go through the same path.
			float v = (float)Math.Round(Convert.ToDouble(value, Invariant), 2);
			// Rounding can leave -0, which prints as "-0".
			if (v == 0f)
				v = 0f;
			return v.ToString("0.##", Invariant);
		}

		static float Num(string s)
		{
			// The invariant culture means "1.5" always parses with a dot.
			return float.Parse(s, Invariant);
		}

		static Type FindType(string name)
		{
			// Game classes are looked up by their plain name; any other name is tried in the
			// UnityEngine namespace, so "BoxCollider2D" resolves to UnityEngine.BoxCollider2D.
			Type type = Game.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name);
			if (type == null)
				throw new Exception("no class " + name);
			return type;
		}

		/// <summary>
		/// Components of that type on active objects, in creation order.
		/// </summary>
		static List<T> Live<T>() where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>().ToList();
		}

		Component Newest(Type type)
		{
			// A recorded entry is returned even if the object has since been deactivated.
			if (newest.TryGetValue(type, out Component known))
				return known;
			// The fallback also accepts subclasses, unlike the exact-type dictionary, and picks
			// the last match.
			return Live<Component>().LastOrDefault(type.IsInstanceOfType);
		}

		/// <summary>
		/// A scene object of that class with the components and inspector values it needs.
		/// </summary>
		Component MakeObject(Type type, float x, float y)
		{
			GameObject go = new GameObject(type.Name);
			go.transform.position = new Vector3(x, y, 0f);
			// These parts are added before the class itself, so its Start finds them with
			// GetComponent.
			go.AddComponent<Animator>();
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<LineRenderer>();
			if (type == typeof(FPPushBlock))
				go.AddComponent<BoxCollider2D>().size = new Vector2(74f, 72f);
			Component c = go.AddComponent(type);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				// Only public fields of exactly these three types are filled, and only when they
				// are still null.
				Type parts = typeof(Animator) == f.FieldType || typeof(SpriteRenderer) == f.FieldType || typeof(LineRenderer) == f.FieldType ? f.FieldType : null;
				if (parts != null && f.GetValue(c) == null)
					f.SetValue(c, go.GetComponent(parts));
			}
			Clips(c);
			if (c is LinePulse pulse)
				pulse.segments = 8;
			if (c is MillaShield shield)
			{
				shield.attackPower = 3f;
				shield.shotVelocity = 10f;
			}
			if (c is FPPushBlock block)
			{
				block.halfWidth = 37f;
				block.halfHeight = 36f;
			}
			return c;
		}

		/// <summary>
		/// Every public AudioClip field gets a clip named after it, every AudioClip[] two.
		/// </summary>
		static void Clips(Component c)
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				// A field named sfxJump gets a clip named "sfxJump", and an array field named
				// sfxJump gets clips named sfxJump0 and sfxJump1; existing values are replaced.
				if (f.FieldType == typeof(AudioClip))
					f.SetValue(c, new AudioClip { name = f.Name });
				else if (f.FieldType == typeof(AudioClip[]))
					f.SetValue(c, new[] { new AudioClip { name = f.Name + "0" }, new AudioClip { name = f.Name + "1" } });
			}
		}

		static void Stats(FPPlayer p, FPCharacterID id)
		{
			p.characterID = id;
			p.topSpeed = 8f;
			p.acceleration = 0.2f;
			p.deceleration = 0.2f;
			p.airAceleration = 0.1f;
			p.skidDeceleration = 0.5f;
			p.skidThreshold = 3f;
			p.gravityStrength = -0.375f;
			p.jumpStrength = 8f;
			p.jumpRelease = 3f;
			p.climbingSpeed = 2f;
			p.runThreshold = 4f;
			p.fightStanceTime = 120f;
			p.halfWidth = 8f;
			p.halfHeight = 32f;
			// The bike form keeps the shared values except for a higher top speed and a weaker
			// jump.
			if (id == FPCharacterID.BIKECAROL)
			{
				p.topSpeed = 10f;
				p.jumpStrength = 7f;
			}
			Clips(p);
		}

		/// <summary>
		/// An inactive object holding one form's stats for the Carol/bike swap.
		/// </summary>
		static FPPlayer Holder(FPCharacterID id)
		{
			GameObject go = new GameObject(id + "Stats");
			// The object is deactivated before the FPPlayer is added, so that player's Awake and
			// Update do not run and it never shows up among live objects.
			go.SetActive(false);
			FPPlayer p = go.AddComponent<FPPlayer>();
			Stats(p, id);
			return p;
		}

		void MakePlayer(FPCharacterID id, float x, float y)
		{
			GameObject go = new GameObject("Player");
			go.transform.position = new Vector3(x, y, 0f);
			Animator animator = go.AddComponent<Animator>();
			// Five AudioSources become the player's audio channels.
			AudioSource[] channels = new AudioSource[5];
			for (int i = 0; i < channels.Length; i++)
				channels[i] = go.AddComponent<AudioSource>();
			FPPlayer p = go.AddComponent<FPPlayer>();
			p.animator = animator;
			p.audioChannel = channels;
			Stats(p, id);
			p.health = 10f;
			p.lives = 2;
			p.energy = 100f;
			p.millaCubeEnergy = 100f;
			// A 16 by 64 touch box, matching halfWidth 8 and halfHeight 32.
			p.hbTouch.left = -8f;
			p.hbTouch.top = 32f;
			p.hbTouch.right = 8f;
			p.hbTouch.bottom = -32f;
			p.hbTouch.enabled = true;

			GameObject child = new GameObject("PlayerChild");
			// The child is not parented to the player; FPChildSprite's LateUpdate moves it to
			// follow the player's position.
			child.transform.position = go.transform.position;
			SpriteRenderer sprite = child.AddComponent<SpriteRenderer>();
			p.childAnimator = child.AddComponent<Animator>();
			p.childSprite = child.AddComponent<FPChildSprite>();
			p.childSprite.childSprite = sprite;
			p.childSprite.parentObject = p;

			p.debrisSprites = new Sprite[4];
			for (int i = 0; i < p.debrisSprites.Length; i++)
				p.debrisSprites[i] = new Sprite { name = "debris" + i };

			// The two holders point at each other, and the live player points at the other form: a
			// CAROL player swaps to the bike holder.
			if (id == FPCharacterID.CAROL || id == FPCharacterID.BIKECAROL)
			{
				FPPlayer bike = Holder(FPCharacterID.BIKECAROL);
				FPPlayer carol = Holder(FPCharacterID.CAROL);
				bike.swapCharacter = carol;
				carol.swapCharacter = bike;
				p.swapCharacter = id == FPCharacterID.CAROL ? bike : carol;
			}
			// Replaces any earlier player, whose object stays in the scene.
			player = p;
			newest[typeof(FPPlayer)] = p;
		}

		/// <summary>
		/// The object a CLASS.member path starts from: null for a static member.
		/// </summary>
		object Target(ref string path, out Type type)
		{
			int dot = path.IndexOf('.');
			// "FPStage.deltaTime" names class FPStage, leaves "deltaTime" in path and returns null
			// because the member is static. A path with no dot, or with an unknown class prefix,
			// falls back to the player.
			if (dot > 0)
			{
				Type named = Game.GetType(path.Substring(0, dot)) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + path.Substring(0, dot));
				if (named != null)
				{
					path = path.Substring(dot + 1);
					type = named;
					string first = path.Split('.')[0];
					// Only the first segment decides whether the path is static.
					MemberInfo m = (MemberInfo)type.GetField(first, Members) ?? type.GetProperty(first, Members);
					if (m == null)
						m = type.GetMethod(first, Members, null, Type.EmptyTypes, null);
					if (m == null)
						throw new Exception("no member " + type.Name + "." + first);
					bool isStatic = m is FieldInfo fi ? fi.IsStatic : m is PropertyInfo pi ? pi.GetAccessors()[0].IsStatic : ((MethodInfo)m).IsStatic;
					if (isStatic)
						return null;
					// For an instance member, the target is the newest object of that class.
					object target = Newest(type);
					if (target == null)
						throw new Exception("no " + type.Name);
					return target;
				}
			}
			if (player == null)
				throw new Exception("no player");
			type = player.GetType();
			return player;
		}

		void Set(string path, string value)
		{
			object target = Target(ref path, out Type type);
			SetPath(target, type, path.Split('.'), 0, value);
		}

		/// <summary>
		/// Sets the member at path[i..]; structs along the way are written back.
		/// </summary>
		object SetPath(object obj, Type type, string[] path, int i, string value)
		{
			// For "hbTouch.left -4", hbTouch is a struct, so inner is a boxed copy. The recursive
			// call sets left on that copy and returns it, and the write below puts it back;
			// without that write-back the change would be lost.
			FieldInfo f = type.GetField(path[i], Members);
			PropertyInfo p = f == null ? type.GetProperty(path[i], Members) : null;
			if (f == null && p == null)
				throw new Exception("no field " + type.Name + "." + path[i]);
			Type memberType = f != null ? f.FieldType : p.PropertyType;
			// Static members are read and written with a null owner.
			object owner = (f != null ? f.IsStatic : p.GetAccessors()[0].IsStatic) ? null : obj;
			object v;
			if (i == path.Length - 1)
				v = Parse(value, memberType);
			else
			{
				object inner = f != null ? f.GetValue(owner) : p.GetValue(owner);
				v = SetPath(inner, memberType, path, i + 1, value);
			}
			if (f != null)
				f.SetValue(owner, v);
			else
				p.SetValue(owner, v);
			return obj;
		}

		object Parse(string s, Type type)
		{
			if (type.IsArray)
			{
				// Arrays are given comma-separated with no spaces, since the line is split on
				// whitespace: "1,2,3" becomes a three-element array.
				string[] items = s.Split(',');
				Array array = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++)
					array.SetValue(Parse(items[i], type.GetElementType()), i);
				return array;
			}
			if (type.IsEnum)
				return Enum.Parse(type, s);
			if (type == typeof(bool))
				return bool.Parse(s);
			if (type == typeof(string))
				return s;
			if (type.IsPrimitive)
				return Convert.ChangeType(double.Parse(s, Invariant), type, Invariant);
			// Any other type is taken as an object reference: null, the player, or the newest
			// object of the named class.
			if (s == "null")
				return null;
			if (s == "player")
				return player;
			return Newest(FindType(s));
		}

		void Call(string path)
		{
			object target = Target(ref path, out Type type);
			// Call needs a single parameterless member after the class prefix.
			MethodInfo m = type.GetMethod(path, Members, null, Type.EmptyTypes, null);
			if (m == null)
				throw new Exception("no method " + type.Name + "." + path);
			m.Invoke(m.IsStatic ? null : target, null);
		}
	}
}
