// Stand-in for the engine: 2D box colliders and a ray cast against them.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 offset { get; set; }
		public Vector2 size { get; set; } = new Vector2(1f, 1f);
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Vector2 normal;
		public float distance;

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		// The nearest enabled box of an active object along the ray within distance; a box the origin
		// lies strictly inside is ignored.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
		{
			float length = Mathf.Sqrt(direction.x * direction.x + direction.y * direction.y);
			Vector2 d = new Vector2(direction.x / length, direction.y / length);
			RaycastHit2D best = new RaycastHit2D();
			foreach (GameObject go in PlayerLoop.objects) {
				if (!go.activeSelf) continue;
				foreach (Component c in go.components) {
					BoxCollider2D box = c as BoxCollider2D;
					if (box == null || !box.enabled) continue;
					float cx = go.transform.position.x + box.offset.x, cy = go.transform.position.y + box.offset.y;
					float minX = cx - box.size.x / 2f, maxX = cx + box.size.x / 2f;
					float minY = cy - box.size.y / 2f, maxY = cy + box.size.y / 2f;
					if (origin.x > minX && origin.x < maxX && origin.y > minY && origin.y < maxY) continue;
					float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
					Vector2 normal = new Vector2(0f, 0f);
					if (!Slab(origin.x, d.x, minX, maxX, new Vector2(1f, 0f), ref enter, ref exit, ref normal)) continue;
					if (!Slab(origin.y, d.y, minY, maxY, new Vector2(0f, 1f), ref enter, ref exit, ref normal)) continue;
					if (enter < 0f || enter > exit || enter > distance || (best && enter >= best.distance)) continue;
					best.collider = box;
					best.point = origin + d * enter;
					best.normal = normal;
					best.distance = enter;
				}
			}
			return best;
		}

		// One axis of the slab test: narrows [enter, exit]; the face entered last gives the normal.
		static bool Slab(float o, float d, float min, float max, Vector2 axis, ref float enter, ref float exit, ref Vector2 normal)
		{
			if (d == 0f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			float near = Mathf.Min(t1, t2), far = Mathf.Max(t1, t2);
			if (near > enter) {
				enter = near;
				normal = d > 0f ? axis * -1f : axis;
			}
			if (far < exit) exit = far;
			return true;
		}
	}
}
