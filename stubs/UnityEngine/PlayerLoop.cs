// Stand-in for the engine: the scene's object list, the frame loop the host drives, and the frame time.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return 1f / 60f; } }
	}

	public static class PlayerLoop
	{
		// Every GameObject of the scene, in creation order.
		internal static readonly List<GameObject> objects = new List<GameObject>();

		static readonly Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo>();

		// Frames run since Clear.
		public static int frameCount { get; private set; }

		// One frame: Start (once) on behaviours not yet started, Update, animators, LateUpdate. Objects
		// created during the frame wait for the next one.
		public static void RunFrame()
		{
			Input.BeginFrame();
			GameObject[] scene = objects.ToArray();
			foreach (GameObject go in scene) {
				foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray()) {
					if (go.activeSelf && b.enabled && !b.started) {
						b.started = true;
						Call(b, "Start");
					}
				}
			}
			Each(scene, "Update");
			foreach (GameObject go in scene) {
				foreach (Animator a in go.components.OfType<Animator>().ToArray()) {
					if (go.activeSelf && a.enabled) a.Advance();
				}
			}
			Each(scene, "LateUpdate");
			frameCount++;
		}

		// A new scene: no objects, no buttons, no gizmos.
		public static void Clear()
		{
			objects.Clear();
			Input.Reset();
			Gizmos.Reset();
			frameCount = 0;
		}

		static void Each(GameObject[] scene, string method)
		{
			foreach (GameObject go in scene) {
				foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray()) {
					if (go.activeSelf && b.enabled && b.started) Call(b, method);
				}
			}
		}

		// Calls the parameterless method of that name, looked up from the most derived type, private included.
		internal static void Call(Component target, string name)
		{
			System.Type type = target.GetType();
			MethodInfo method;
			if (!methods.TryGetValue((type, name), out method)) {
				for (System.Type t = type; method == null && t != null; t = t.BaseType) {
					method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
				}
				methods[(type, name)] = method;
			}
			if (method != null) method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}
}
