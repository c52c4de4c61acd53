/*
 * A stage effect that plays its animation when it is spawned, counts duration down by the stage
 * clock each frame and then deactivates itself back into its pool.
 */
using UnityEngine;

public class CrystalBonus : FPBaseObject {
	public static int classID = -1;
	[HideInInspector] public Animator animator;
	[HideInInspector] public float duration;

	void Start () {
		animator = GetComponent<Animator>();
		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.EFFECT);
		objectID = classID;
	}

	/// <summary>
	/// Duration is not reset here, so the countdown starts from whatever value duration holds on
	/// the first Update.
	/// </summary>
	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play ("CrystalBonus", -1, 0.0f);
	}

	void Update () {
		// Shown for duration time units.
		duration -= FPStage.deltaTime;
		if (duration <= 0.0f) {
			FPStage.DestroyStageObject(this);
		}
	}
}
