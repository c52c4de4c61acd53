/*
 * An explosion effect that plays its animation when it is spawned and deactivates itself back into
 * its pool once that animation ends.
 */
using UnityEngine;

public class Explosion : FPBaseObject {
	public static int classID = -1;
	Animator animator;

	void Start () {
		animator = GetComponent<Animator>();
		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.EFFECT);
		objectID = classID;
	}

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play ("Explosion", -1, 0.0f);
	}

	void Update () {
		// Removed once the animation has played through.
		if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f) {
			FPStage.DestroyStageObject(this);
		}
	}
}
