/*
 * Trail puff that circles its spawn point at radius 12, turning 4 degrees per time unit from a
 * random start angle. It holds full size, then shrinks, and removes itself after 60 time units.
 */
using UnityEngine;

public class ShadeTrail : FPBaseObject {
	public static int classID = -1;
	Vector2 start;
	float genericTimer;
	
	float angleOffset;
	Animator animator;
	
	void Start () {
		start.x = transform.position.x;
		start.y = transform.position.y;
		
		angleOffset = UnityEngine.Random.Range(0.0f, 360.0f);
		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.EFFECT_LOW_PRIORITY);
		objectID = classID;
	}
	
	public override void ObjectCreated () {
		// The circle centre is the transform position at creation, and every later position is
		// computed around that fixed point.
		start.x = transform.position.x;
		start.y = transform.position.y;
		angleOffset = UnityEngine.Random.Range(0.0f, 360.0f);
		genericTimer = 0.0f;
		
		scale = new Vector3 (1.0f, 1.0f, 1.0f);
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}
	
	void Update () {
		genericTimer += FPStage.deltaTime;
		// Scale stays 1 until genericTimer reaches 30, then drops 0.02 per unit, reaching 0.4 at
		// 60 just before removal.
		float finalScale = 1.0f - Mathf.Max(0.0f, -0.6f + genericTimer * 0.02f);
		scale = new Vector3 (finalScale, finalScale, 1.0f);
		
		float finalAngle = genericTimer * 4.0f + angleOffset;
		
		position = new Vector2 (start.x + Mathf.Cos (Mathf.Deg2Rad * finalAngle) * 12.0f, start.y + Mathf.Sin (Mathf.Deg2Rad * finalAngle) * 12.0f);
		
		if (genericTimer > 60.0f) {
			FPStage.DestroyStageObject(this);
		}
	}
}
