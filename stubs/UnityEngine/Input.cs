// Stand-in for the engine: the host says which buttons are held; "down" is the first frame held.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static HashSet<string> next = new HashSet<string>();
		static HashSet<string> held = new HashSet<string>();
		static HashSet<string> previous = new HashSet<string>();

		// Held from the next frame on: Up, Down, Left, Right, Jump, Attack, Special, Guard.
		public static void SetButtons(params string[] buttons) { next = new HashSet<string>(buttons); }

		public static bool GetButton(string name) { return held.Contains(name); }

		public static bool GetButtonDown(string name) { return held.Contains(name) && !previous.Contains(name); }

		// Called by PlayerLoop.RunFrame at the start of each frame.
		public static void BeginFrame()
		{
			previous = held;
			held = new HashSet<string>(next);
		}

		internal static void Reset()
		{
			next = new HashSet<string>();
			held = new HashSet<string>();
			previous = new HashSet<string>();
		}
	}
}
