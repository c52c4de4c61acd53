// Stand-in for the engine: assets are found by file name in the Resources folder beside the program.
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		// The type comes from the extension: .controller, .mat, otherwise a GameObject.
		public static Object Load(string name)
		{
			string file = Find(name);
			if (file == null) return null;
			switch (Path.GetExtension(file)) {
				case ".controller": return Create(typeof(RuntimeAnimatorController), name);
				case ".mat": return Create(typeof(Material), name);
				default: return Create(typeof(GameObject), name);
			}
		}

		public static T Load<T>(string name) where T : Object
		{
			return Find(name) == null ? null : (T)Create(typeof(T), name);
		}

		static string Find(string name)
		{
			string folder = Path.Combine(System.AppContext.BaseDirectory, "Resources");
			if (!Directory.Exists(folder)) return null;
			string[] files = Directory.GetFiles(folder, name + ".*");
			return files.Length > 0 ? files[0] : null;
		}

		// A new asset named name; for a component, an inactive GameObject holding it.
		static Object Create(System.Type type, string name)
		{
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
				GameObject go = new GameObject(name);
				go.SetActive(false);
				return type == typeof(GameObject) ? go : go.AddComponent(type);
			}
			Object asset = (Object)System.Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
	}
}
