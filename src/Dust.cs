/*
 * Dust that is shifted once by its offsets, drifts by velocity and is deactivated once its
 * animation has played through once.
 */
using UnityEngine;

public class Dust : FPBaseObject {
	public static int classID = -1;
	[HideInInspector] public FPPlayer parentObject;
	[HideInInspector] public float xOffset;
	[HideInInspector] public float yOffset;
	bool offsetApplied;
	Animator animator;

	void Start () {
		animator = GetComponent<Animator>();
		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.EFFECT);
		objectID = classID;
	}

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// Reset on each spawn, so an object reused from the pool applies its offsets again.
		offsetApplied = false;
		animator.Play ("Dust", -1, 0.0f);
	}

	void Update () {
		// The spawner sets the offsets after creation, so they are applied on the first Update.
		if (!offsetApplied) {
			position.x += xOffset;
			position.y += yOffset;
			offsetApplied = true;
		}
		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;

		// A normalized time of 1 means one full play of the animation.
		if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f) {
			FPStage.DestroyStageObject(this);
		}
	}
}
