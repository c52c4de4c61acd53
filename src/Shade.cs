/*
 * Effect that first rises with an upward speed of 5, slowing by 0.2 per time unit until it stops.
 * It then flies horizontally at 6 units toward its facing while accelerating upward by 0.1, and
 * drops a ShadeTrail every 4 time units. It removes itself once it leaves the camera rectangle
 * widened by activationRange.
 */
using UnityEngine;

public class Shade : FPBaseObject {
	public static int classID = -1;
	bool isFlying;
	float particleTimer;


	void Start () {
		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.NEUTRAL);
		objectID = classID;
	}

	public override void ObjectCreated () {
		velocity.x = 0.0f;
		velocity.y = 5.0f;
		isFlying = false;
		particleTimer = 0.0f;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}

	void Update () {
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		if (isFlying == false) {
			// From 5 at 0.2 per unit, the rise ends after 25 time units, when isFlying latches on.
			velocity.y -= 0.2f * FPStage.deltaTime;

			if(velocity.y <= 0){
				isFlying = true;
			}
		} else {
			velocity.y += 0.1f * FPStage.deltaTime;

			// Facing is read on every frame of the flying phase, so changing direction mid-flight
			// reverses the horizontal course.
			if(direction == FPDirection.FACING_RIGHT){
				velocity.x = 6.0f;
			} else {
				velocity.x = -6.0f;
			}
		}

		particleTimer += FPStage.deltaTime;
		if (particleTimer > 4.0f) {
			particleTimer = 0.0f;
			FPStage.CreateStageObject (ShadeTrail.classID, position.x, position.y);
		}

		float cameraLeft = FPCamera.stageCamera.left;
		float cameraRight = FPCamera.stageCamera.right;
		float cameraTop = FPCamera.stageCamera.top;
		float cameraBottom = FPCamera.stageCamera.bottom;

		// Being out of range on any single edge is enough to remove it.
		if (position.x < cameraLeft - activationRange.x || position.x > cameraRight + activationRange.x
		    || position.y > cameraTop + activationRange.y || position.y < cameraBottom - activationRange.y) {
			FPStage.DestroyStageObject (this);	
		}
	}
}
