// Stand-in for the engine: gizmos are kept as readable lines in a list the host can print.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

		public static List<string> drawn = new List<string>();

		/// <summary>
		/// Unity draws the line in the Scene view; this stub only appends a text line to drawn.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to)
		{
			drawn.Add("line " + Text(from) + " -> " + Text(to) + " color " + Text(color));
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
			drawn.Add("cube " + Text(center) + " size " + Text(size) + " color " + Text(color));
		}

		static string Text(Vector3 v) { return "(" + N(v.x) + ", " + N(v.y) + ", " + N(v.z) + ")"; }
		static string Text(Color c) { return "(" + N(c.r) + ", " + N(c.g) + ", " + N(c.b) + ", " + N(c.a) + ")"; }
		static string N(float f) { return f.ToString("0.###", CultureInfo.InvariantCulture); }

		internal static void Reset()
		{
			drawn.Clear();
			color = new Color(1f, 1f, 1f, 1f);
		}
	}
}
