/*
 * Floating heart, registered as an enemy-type stage object, that rises one unit per frame and
 * sways sideways around the x it had when created, and removes itself once heartFinished becomes
 * true.
 */
using UnityEngine;

public class Heart : FPBaseObject {
	public static int classID = -1;
	[HideInInspector] private float initialX;
	[HideInInspector] public bool heartFinished;
	Animator animator;
	
	void Start () {
		animator = GetComponent<Animator>();
		heartFinished = false;
		base.Start ();
		
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.ENEMY);
		objectID = classID;
	}

	public override void ObjectCreated () {
		heartFinished = false;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		// A random start in the first 60% of the clip puts several hearts out of step, and that
		// also offsets their sway, since the sway is driven by normalizedTime.
		animator.Play("Heart", -1, UnityEngine.Random.Range(0.0f, 0.6f));
		initialX = position.x;
	}

	void Update () {
		position.y += 1f;
		// The sway amplitude is 7.5 units, and normalizedTime keeps growing across loops, so the
		// sine keeps cycling.
		position.x = initialX + Mathf.Sin (animator.GetCurrentAnimatorStateInfo (0).normalizedTime * 10f) * 7.5f;

		if (heartFinished == true) {
			FPStage.DestroyStageObject(this);
		}
	}
}
