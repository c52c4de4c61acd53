using StageHost;
using Xunit;

// The scene, the stage and the engine stand-in keep static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	static class Host
	{
		/// <summary>
		/// Builds the default scene, runs the command lines and returns the scene; output is
		/// everything they printed.
		/// </summary>
		public static Scene Run(out string output, params string[] lines)
		{
			Scene scene = new Scene();
			output = "";
			foreach (string line in lines)
				output += scene.Run(line);
			return scene;
		}

		public static Scene Run(params string[] lines)
		{
			return Run(out _, lines);
		}

		// How many times part stands in text.
		public static int Count(string text, string part)
		{
			return text.Split(part).Length - 1;
		}

		public static string State(this Scene scene)
		{
			return scene.player.state.Method.Name;
		}
	}
}
