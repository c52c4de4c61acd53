using UnityEngine;

/// <summary>
/// Base of every stage object. The game code moves objects through position; LateUpdate copies it
/// to the transform.
/// </summary>
public class FPBaseObject : MonoBehaviour {
	public Vector2 position;
	public Vector2 velocity;
	public Vector3 scale = new Vector3(1, 1, 1);
	public float angle;
	public FPDirection direction;
	public FPActivationMode activationMode;
	public Vector2 activationRange;
	public int objectID;
	public FPObjectState state;

	/// <summary>
	/// Objects placed in a scene start where their transform is.
	/// </summary>
	public void Start () {
		position = transform.position;
	}

	/// <summary>
	/// Called by FPStage.CreateStageObject each time the object is spawned or reused.
	/// </summary>
	public virtual void ObjectCreated () {
	}

	/// <summary>
	/// Rotation is only written while angle is not 0, so a rotation set by hand (HitBlock,
	/// HitSpark) is kept.
	/// </summary>
	public void LateUpdate () {
		transform.position = new Vector3(position.x, position.y, transform.position.z);
		transform.localScale = scale;
		if (angle != 0) {
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
		}
	}
}
