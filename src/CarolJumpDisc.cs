using UnityEngine;

/// <summary>
/// Carol's thrown disc: it flies and slows down, then hangs in place for hangTime until it
/// vanishes. Its owner can warp to it once.
/// </summary>
public class CarolJumpDisc : FPBaseObject {
	public static int classID = -1;
	[HideInInspector] public Animator animator;
	[HideInInspector] public float hangTime;
	[HideInInspector] public float genericTimer;
	[HideInInspector] public FPPlayer parentObject;
	[HideInInspector] public bool parentHasWarped;

	void Start () {
		animator = GetComponent<Animator>();
		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.NEUTRAL);
		objectID = classID;
	}

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		state = null;
		parentHasWarped = false;
		animator.Play ("CarolJumpDisc", -1, 0.0f);
	}

	void Update () {
		if (state != null) {
			state();
		} else {
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
			// Loses 10% of its speed per time unit, for example 20 becomes 18 after one frame.
			float drag = Mathf.Pow(0.9f, FPStage.deltaTime);
			velocity.x *= drag;
			velocity.y *= drag;
			if (Mathf.Sqrt(velocity.x * velocity.x + velocity.y * velocity.y) < 0.5f) {
				genericTimer = hangTime;
				state = State_Hang;
			}
		}
	}

	public void State_Hang () {
		genericTimer -= FPStage.deltaTime;
		if (genericTimer <= 0.0f) {
			FPStage.DestroyStageObject(this);
		}
	}
}
