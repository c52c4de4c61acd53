/*
 * A solid block that players can stand on, bump into and push sideways, and that falls under its
 * own gravity when it is not on the ground. Each Update it tests every player against a 74 by 72
 * box with FPCollision.SolidAABB and sets the player's ground, wall and roof contact fields. A
 * grounded player pressing into a side gives the block a groundVel of ±1 before Process360Movement
 * runs. The slam sound plays on the frame the block lands.
 */
using UnityEngine;

public class FPPushBlock : FPBase360
{
	public static int classID;

	private FPHitBox hbSolid;

	[Header("Sfx Settings")]
	public AudioClip sfxPush;

	public AudioClip sfxSlam;

	private float sfxTimer;

	private Collider2D colliderBlock;

	private void Start()
	{
		// The box spans -37 to 37 and -36 to 36 around the block's position.
		hbSolid.left = -37f;
		hbSolid.top = 36f;
		hbSolid.right = 37f;
		hbSolid.bottom = -36f;
		hbSolid.enabled = true;
		// Starting as grounded keeps the slam sound from playing on the first frame.
		onGroundLastFrame = true;
		onGround = true;
		colliderBlock = GetComponent<Collider2D>();
		base.Start();
		// classID is static, so every block shares it, and each block's Start registers it again.
		classID = FPStage.RegisterObjectType(base.gameObject, GetType().Name, FPObjectType.NEUTRAL);
		objectID = classID;
	}

	private void Update()
	{
		FPBaseObject instance = null;
		// groundVel and angle are reset each frame, so the block moves only on frames it is pushed
		// and never slides on afterwards.
		groundVel = 0f;
		angle = 0f;
		if (onGround)
		{
			velocity.x = 0f;
			velocity.y = 0f;
			while (FPStage.ForEach(FPPlayer.classID, ref instance))
			{
				FPPlayer player = (FPPlayer)instance;
				switch (FPCollision.SolidAABB(this, hbSolid, instance, player.hbTouch))
				{
				case SolidCheck.Top:
					player.onGround = true;
					player.groundAngle = 0f;
					player.mustRotate = true;
					player.groundVel = player.velocity.x;
					player.velocity.y = 0f;
					break;
				case SolidCheck.Left:
					if (player.input.right && player.onGround)
					{
						groundVel = 1f;
						player.pushTimer += 2f;
						sfxTimer += FPStage.deltaTime;
						// The push sound plays once per 8 units of push time. The remainder is
						// kept, so 8.5 leaves 0.5.
						if (sfxTimer > 8f)
						{
							sfxTimer -= 8f;
							FPAudio.PlaySfx(sfxPush);
						}
						// The player is carried one deltaTime in the push direction so that it
						// moves along with the block.
						player.position.x += FPStage.deltaTime;
					}
					// Whether or not the player is pushing, its own horizontal speed is zeroed
					// against the side.
					player.groundVel = 0f;
					player.velocity.x = 0f;
					player.colliderWall = colliderBlock;
					break;
				case SolidCheck.Right:
					if (player.input.left && player.onGround)
					{
						groundVel = -1f;
						player.pushTimer += 2f;
						sfxTimer += FPStage.deltaTime;
						if (sfxTimer > 8f)
						{
							sfxTimer -= 8f;
							FPAudio.PlaySfx(sfxPush);
						}
						player.position.x -= FPStage.deltaTime;
					}
					player.groundVel = 0f;
					player.velocity.x = 0f;
					player.colliderWall = colliderBlock;
					break;
				case SolidCheck.Bottom:
					if (player.velocity.y > 0f)
					{
						player.velocity.y = 0f;
					}
					player.colliderRoof = colliderBlock;
					break;
				}
			}
		}
		else
		{
			// A block in the air cannot be pushed. Its sides only stop the player.
			while (FPStage.ForEach(FPPlayer.classID, ref instance))
			{
				FPPlayer player = (FPPlayer)instance;
				switch (FPCollision.SolidAABB(this, hbSolid, instance, player.hbTouch))
				{
				case SolidCheck.Top:
					player.onGround = true;
					player.groundAngle = 0f;
					player.mustRotate = true;
					player.velocity.y = 0f;
					break;
				case SolidCheck.Left:
				case SolidCheck.Right:
					player.groundVel = 0f;
					player.velocity.x = 0f;
					break;
				case SolidCheck.Bottom:
					if (player.velocity.y > 0f)
					{
						player.velocity.y = 0f;
					}
					break;
				}
			}
			// While falling, the block keeps 1% of its horizontal speed each frame, gains 0.375 ×
			// deltaTime of downward speed and caps its fall at 24.
			velocity.x *= 0.01f;
			velocity.y += -0.375f * FPStage.deltaTime;
			if (velocity.y < -24f)
			{
				velocity.y = -24f;
			}
		}
		Process360Movement();
		if (!onGroundLastFrame && onGround)
		{
			FPAudio.PlaySfx(sfxSlam);
		}
	}
}
