/*
 * A stationary effect that registers with the stage and restarts its Sparkle animation on
 * creation; it exposes its animator and sprite renderer as public fields, and it removes itself as
 * soon as the playing state's normalized time reaches 1.
 */
using UnityEngine;

public class Sparkle : FPBaseObject {
	public static int classID = -1;
	[HideInInspector] public SpriteRenderer spriteRenderer;
	[HideInInspector] public Animator animator;

	void Start () {
		animator = GetComponent<Animator>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.EFFECT);
		objectID = classID;
	}

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play ("Sparkle", -1, 0.0f);
	}

	void Update () {
		// Removed once the animation has played through, whichever sparkle animation it plays.
		if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f) {
			FPStage.DestroyStageObject(this);
		}
	}
}
