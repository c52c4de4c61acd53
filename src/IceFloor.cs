/*
 * Ice streak whose width follows parentSpeed times 0.07 and whose height shrinks late in its life,
 * removing itself after 30 time units.
 */
using UnityEngine;

public class IceFloor : FPBaseObject {
	public static int classID = -1;
	[HideInInspector] public float genericTimer;
	[HideInInspector] public float parentSpeed;

	void Start () {
		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.EFFECT);
		objectID = classID;
	}

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		genericTimer = 0.0f;
		// parentSpeed must be set before ObjectCreated; for example, a speed of 10 gives a width
		// of 0.7.
		scale = new Vector3 (parentSpeed * 0.07f, 1.0f, 1.0f);
		transform.localScale = new Vector3 (0.0f, 0.0f, 1.0f);
	}

	void Update () {
		genericTimer += FPStage.deltaTime;
		// Height stays 1 until genericTimer reaches 20, then falls by 0.1 per unit: at 25 it is
		// 0.5, and at 30 it reaches 0.
		scale = new Vector3 (parentSpeed * 0.07f, 1.0f - Mathf.Max(0.0f, Mathf.Min(-2.0f + genericTimer * 0.1f, 1.0f)), 1.0f);
		if (genericTimer > 30.0f) {
			angle = 0.0f;
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
			scale = new Vector3 (0.0f, 0.0f, 0.0f);
			FPStage.DestroyStageObject(this);
		}
	}
}
