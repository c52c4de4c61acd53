/*
 * Hit spark effect that plays the "HitSpark" clip at a random quarter-turn rotation and removes
 * itself once animationFinished is set. With a parent player, each Update re-pins it to its spawn
 * point plus the configured offset, rotated by originAngle. originAngle is read from parentObject
 * only in ObjectCreated, so the parent must be set before that call.
 */
using UnityEngine;

public class HitSpark : FPBaseObject {
	public static int classID = -1;
	public float xOffset;
	public float yOffset;
	public float zOffset;
	[HideInInspector] public float relativeX;
	[HideInInspector] public bool animationFinished;
	[HideInInspector] public FPPlayer parentObject;
	[HideInInspector] private Vector3 origin;
	[HideInInspector] private float originAngle;
	Animator animator;
	
	void Start () {
		animator = GetComponent<Animator>();
		animationFinished = false;

		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.EFFECT);
		objectID = classID;
	}

	public override void ObjectCreated () {
		animationFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play ("HitSpark", -1, 0.0f);
		// The rounded random value from 0 to 40, times 90, reduces to one of four orientations.
		transform.rotation =  Quaternion.Euler(new Vector3(0, 0, Mathf.RoundToInt(UnityEngine.Random.Range(0.0f, 40.0f)) * 90.0f ));
		origin = position;
		if(parentObject != null){
			originAngle = parentObject.angle;
		}
	}
	
	void setPos(){
		Vector3 newPosition;
		// The offset is rotated by the angle captured at spawn, but only while the player
		// currently has useRotation on and a nonzero angle.
		if (parentObject.useRotation && parentObject.angle != 0) {
			Quaternion rotationQuaternion = Quaternion.Euler (new Vector3 (0, 0, originAngle));
			Vector2 rotationOffset;
			rotationOffset.x = xOffset;
			rotationOffset.y = yOffset;
			rotationOffset = rotationQuaternion * rotationOffset;
			newPosition.x = Mathf.Floor (origin.x + rotationOffset.x);
			newPosition.y = Mathf.Floor (origin.y + rotationOffset.y);
		} else {
			// Without rotation, x and y are just origin plus offset, floored to whole units.
			newPosition.x = Mathf.Floor (origin.x + xOffset);
			newPosition.y = Mathf.Floor (origin.y + yOffset);
		}
		// Depth is not floored, so fractional z offsets are kept.
		newPosition.z = origin.z + zOffset;
		position = newPosition;
	}
	
	void Update () {
		
		if(parentObject != null) {
			setPos ();
		}
		if (animationFinished == true) {
			FPStage.DestroyStageObject(this);
		}
	}
}
