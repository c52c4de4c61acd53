// Stand-in for the engine: renderers and the assets they show (nothing is drawn).
namespace UnityEngine
{
	public class Sprite : Object
	{
	}

	public class Material : Object
	{
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];

		public bool useWorldSpace { get; set; } = true;

		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}
}
