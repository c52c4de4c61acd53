using UnityEngine;

/// <summary>
/// A sprite drawn on top of its parent object, placed at the parent's position plus the offsets
/// turned by angle.
/// </summary>
public class FPChildSprite : MonoBehaviour {
	public SpriteRenderer childSprite;
	public float angle;
	public float xOffset;
	public float yOffset;
	public FPBaseObject parentObject;

	void LateUpdate () {
		// Child sprites loaded as resources have no parent yet.
		if (parentObject == null) {
			return;
		}
		Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, angle));
		Vector3 offset = rotation * new Vector3(xOffset, yOffset, 0);
		transform.position = new Vector3(parentObject.position.x + offset.x, parentObject.position.y + offset.y, transform.position.z);
		transform.rotation = rotation;
	}
}
