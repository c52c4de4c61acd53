// Stand-in for the engine: objects, components and the game objects that hold them.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;

		// A component's name is its GameObject's.
		public string name
		{
			get { Component c = this as Component; return c != null ? c.gameObject.name : objectName; }
			set { Component c = this as Component; if (c != null) c.gameObject.name = value; else objectName = value; }
		}

		// A new GameObject with copies of every component; references to the original or its components
		// are pointed at the copy's; Awake runs on the copies once all are copied.
		public static GameObject Instantiate(GameObject original)
		{
			// Unity names the copy after the original with "(Clone)" appended; this stub keeps the
			// original name unchanged.
			GameObject copy = new GameObject(original.name, false);
			copy.activeSelf = original.activeSelf;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			map[original] = copy;
			foreach (Component c in original.components) {
				Component n = (Component)System.Activator.CreateInstance(c.GetType(), true);
				copy.components.Add(n);
				map[c] = n;
			}
			copy.transform = (Transform)map[original.transform];
			foreach (Component c in original.components) {
				for (System.Type t = c.GetType(); t != null; t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						object value = f.GetValue(c);
						object mapped;
						if (value != null && map.TryGetValue(value, out mapped)) value = mapped;
						// Every instance field is copied here, private and non-serialized ones
						// included, whereas Unity copies only serialized fields.
						f.SetValue(map[c], value);
					}
				}
			}
			foreach (Component n in copy.components) {
				MonoBehaviour b = n as MonoBehaviour;
				if (b != null) b.started = false;
			}
			foreach (Component n in copy.components.ToArray()) PlayerLoop.Call(n, "Awake");
			return copy;
		}

		// Components of type T on active GameObjects, in creation order.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in PlayerLoop.objects) {
				if (!go.activeSelf) continue;
				foreach (Component c in go.components) {
					T t = c as T;
					if (t != null) found.Add(t);
				}
			}
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }

		internal void Attach(GameObject go) { owner = go; }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
	}

	public class Transform : Component
	{
		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.Euler(new Vector3(0f, 0f, 0f));
		public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		public Transform transform { get; internal set; }
		public bool activeSelf { get; internal set; } = true;

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool withTransform)
		{
			this.name = name;
			if (withTransform) {
				transform = new Transform();
				transform.Attach(this);
				components.Add(transform);
			}
			PlayerLoop.objects.Add(this);
		}

		/// <summary>
		/// Unlike Unity, this only sets the flag; no OnEnable or OnDisable runs.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }

		public Component AddComponent(System.Type type)
		{
			Component c = (Component)System.Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			// Awake runs here even on an inactive GameObject; Unity waits until the object becomes
			// active.
			PlayerLoop.Call(c, "Awake");
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public T GetComponent<T>()
		{
			foreach (Component c in components) {
				if (c is T) return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(System.Type type)
		{
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}
	}
}
