/*
 * Plays a guard flash effect: it registers its type with the stage on Start, restarts its
 * GuardFlash animation on each creation, copies its parent player's position every frame while one
 * is set, and removes itself once that animation has played through.
 */
using UnityEngine;

public class GuardFlash : FPBaseObject {
	public static int classID = -1;
	[HideInInspector] public FPPlayer parentObject;
	Animator animator;

	void Start () {
		animator = GetComponent<Animator>();
		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.EFFECT);
		objectID = classID;
	}

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play ("GuardFlash", -1, 0.0f);
	}

	void Update () {
		// Follows the player it flashes on.
		if (parentObject != null) {
			position.x = parentObject.position.x;
			position.y = parentObject.position.y;
		}

		// Removed once the animation has played through.
		if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f) {
			FPStage.DestroyStageObject(this);
		}
	}
}
