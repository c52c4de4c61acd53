/*
 * A crystal that registers as a neutral stage object; each creation zeroes its velocity, clears
 * its state delegate and restarts its animation, and Update runs the state delegate when one is
 * set. State_ReleasedInAir pulls velocity.y down by 0.375 × FPStage.deltaTime, moves by the
 * velocity and removes the crystal below the camera's bottom edge.
 */
using UnityEngine;

public class ItemCrystal : FPBaseObject {
	public static int classID = -1;
	Animator animator;

	void Start () {
		animator = GetComponent<Animator>();
		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.NEUTRAL);
		objectID = classID;
	}

	/// <summary>
	/// A crystal rests where it spawns until the spawner gives it a state.
	/// </summary>
	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		state = null;
		velocity.x = 0.0f;
		velocity.y = 0.0f;
		animator.Play ("ItemCrystal", -1, 0.0f);
	}

	void Update () {
		if (state != null) {
			state();
		}
	}

	public void State_ReleasedInAir () {
		velocity.y += -0.375f * FPStage.deltaTime;
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		if (position.y < FPCamera.stageCamera.bottom) {
			FPStage.DestroyStageObject(this);
		}
	}
}
