using UnityEngine;

/// <summary>
/// A broken piece that flies off, spinning, and falls out of view.
/// </summary>
public class Debris : FPBaseObject {
	public static int classID = -1;
	public AudioClip sfxDebris;
	[HideInInspector] public float gravityStrength;
	[HideInInspector] public Sprite debrisSprite;
	[HideInInspector] public bool playSound;
	SpriteRenderer spriteRenderer;

	void Start () {
		spriteRenderer = GetComponent<SpriteRenderer>();
		base.Start ();
		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.EFFECT);
		objectID = classID;
	}

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}

	void Update () {
		// The spawner sets playSound after creation, so the sound plays on the first Update.
		if (playSound) {
			FPAudio.PlaySfx(sfxDebris);
			playSound = false;
		}
		spriteRenderer.sprite = debrisSprite;

		position.x += velocity.x * FPStage.deltaTime;
		position.y += velocity.y * FPStage.deltaTime;
		velocity.y += gravityStrength * FPStage.deltaTime;
		angle += 10.0f * FPStage.deltaTime;

		if (position.y < FPCamera.stageCamera.bottom) {
			FPStage.DestroyStageObject(this);
		}
	}
}
