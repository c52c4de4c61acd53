/*
 * A projectile that registers as a neutral stage object and restarts its MillaCube animation on
 * creation, then each frame moves by its velocity scaled by FPStage.deltaTime and removes itself
 * once its position passes any edge of the stage camera's view. Its velocity is not set here, so
 * whatever spawns it must supply it.
 */
using UnityEngine;

public class MillaCube : FPBaseObject {
	public static int classID = -1;
	[HideInInspector] public FPPlayer parentObject;
	Animator animator;

	void Start () {
		animator = GetComponent<Animator>();
		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.NEUTRAL);
		objectID = classID;
	}

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play ("MillaCube", -1, 0.0f);
	}

	void Update () {
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		// Removed once it leaves the camera view.
		if (position.x < FPCamera.stageCamera.left || position.x > FPCamera.stageCamera.right
		    || position.y > FPCamera.stageCamera.top || position.y < FPCamera.stageCamera.bottom) {
			FPStage.DestroyStageObject(this);
		}
	}
}
