using UnityEngine;

/// <summary>
/// The spin shown on Carol while she warps to her jump disc.
/// </summary>
public class CarolSpin : FPBaseObject {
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
		animator.Play ("CarolSpin", -1, 0.0f);
	}

	void Update () {
		// Stays on the player for as long as the warp lasts.
		if (parentObject != null && parentObject.state == parentObject.State_Carol_JumpDiscWarp) {
			position.x = parentObject.position.x;
			position.y = parentObject.position.y;
		} else {
			FPStage.DestroyStageObject(this);
		}
	}
}
