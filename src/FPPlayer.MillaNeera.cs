/*
 * Character move sets for the player, built as per-frame state methods assigned to `state` and
 * action methods that pick a move from this frame's input. The ground and air action methods check
 * press flags in a fixed priority order. They set an animation, reset genericTimer and switch
 * `state` to an attack, shield, dig or float state. Those states apply ground or air forces each
 * call and, once the animator's normalized time reaches 1, hand control back to State_Ground,
 * State_Crouching or State_InAir. genericTimer, combo and currentAnimation are shared between the
 * action methods that start a move and the states that run it. The attack states also choose the
 * attackStats delegate, whose SetAttackStats call fills power, enemy invulnerability time and
 * knockback.
 */
using UnityEngine;

public partial class FPPlayer : FPBase360
{
	/// <summary>
	/// genericTimer works as a dig charge between 0 and 1. Each attack press adds 0.3 and every
	/// other call drains 0.02, not scaled by FPStage.deltaTime. Starting from the 0.3 given by
	/// Action_Milla_GroundMoves with no more presses, the charge empties after about 15 calls and
	/// the player drops back to crouching.
	/// </summary>
	public void State_Milla_Dig()
	{
		if (onGround)
		{
			// Clearing left and right before ApplyGroundForces means that call sees no horizontal
			// input while digging.
			input.left = false;
			input.right = false;
			ApplyGroundForces();
			angle = groundAngle;
			SetPlayerAnimation("Digging", 0f, 0f);
			// Animation speed follows the charge: 0.3 plays at 0.4, and 0.9 or more plays at full
			// speed 1.
			animator.speed = Mathf.Min(1f, genericTimer + 0.1f);
			if (input.jumpPress)
			{
				Action_Jump();
			}
			else if (input.attackPress)
			{
				// Presses stack up to the cap: 0.3 → 0.6 → 0.9 → 1.
				genericTimer = Mathf.Min(genericTimer + 0.3f, 1f);
			}
			else if (genericTimer > 0f)
			{
				genericTimer -= 0.02f;
			}
			else
			{
				state = State_Crouching;
				SetPlayerAnimation("Crouching_Loop", 0f, 0f);
			}
			// Guard and special presses can still interrupt the dig here. An attack press only
			// adds charge, because Action_Milla_GroundMoves ignores attack while the state is
			// State_Milla_Dig.
			Action_Milla_GroundMoves();
		}
		else
		{
			state = State_Crouching;
			SetPlayerAnimation("Crouching_Loop", 0f, 0f);
		}
	}

	/// <summary>
	/// Guard comes first, then attack, then special, and special needs energy of 100 or more. Each
	/// attack branch checks the current state so a move does not restart itself. For example, an
	/// attack press with down held during a forward attack falls through to the neutral attack.
	/// </summary>
	public void Action_Neera_GroundMoves()
	{
		// Guarding needs guardTime to be 0 or below.
		if (guardTime <= 0f && input.guardPress)
		{
			// Below speed 3 the player plants and stops. Faster, GuardRun plays at 0.7 + 5% of the
			// horizontal speed, never under 1: at velocity.x 10 it plays at 1.2.
			if (Mathf.Abs(groundVel) < 3f)
			{
				SetPlayerAnimation("Guard", 0f, 0f);
				// idleTimer is clamped to at most 0.
				idleTimer = Mathf.Min(idleTimer, 0f);
				groundVel = 0f;
			}
			else
			{
				SetPlayerAnimation("GuardRun", 0f, 0f);
				animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
			}
			Action_Guard();
			// The flash spawns at the player's position with the player as its parentObject.
			GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
			guardFlash.parentObject = this;
			FPAudio.PlaySfx(sfxGuard);
		}
		else if (input.attackPress)
		{
			// The crouch attack needs the crouch animation to have reached its loop, not just the
			// crouching state.
			if (state == State_Crouching && animator.GetCurrentAnimatorStateInfo(0).IsName("Crouching_Loop"))
			{
				SetPlayerAnimation("CrouchAttack", 0f, 0f);
				genericTimer = 0f;
				state = State_Neera_AttackNeutral;
				idleTimer = -fightStanceTime;
				// Clearing combo makes State_Neera_AttackNeutral wait for a fresh attack hold
				// before chaining.
				combo = false;
				Action_StopSound();
			}
			else if (input.down && state != State_Neera_AttackForward)
			{
				SetPlayerAnimation("AttackDown", 0f, 0f);
				genericTimer = 0f;
				state = State_Neera_AttackForward;
				idleTimer = -fightStanceTime;
				combo = false;
				Action_PlayVoiceArray("HardAttack");
				Action_PlaySound(sfxCyclone);
			}
			else if (input.up && state != State_Neera_AttackForward)
			{
				SetPlayerAnimation("AttackUp", 0f, 0f);
				genericTimer = 0f;
				state = State_Neera_AttackForward;
				idleTimer = -fightStanceTime;
				combo = false;
			}
			else if (state != State_Neera_AttackNeutral)
			{
				SetPlayerAnimation("AttackNeutral", 0f, 0f);
				genericTimer = 0f;
				state = State_Neera_AttackNeutral;
				idleTimer = -fightStanceTime;
				combo = false;
				Action_StopSound();
			}
		}
		else if (input.specialPress && energy >= 100f)
		{
			if (input.up && state != State_Neera_AttackForward)
			{
				SetPlayerAnimation("SpecialUp", 0f, 0f);
				genericTimer = 0f;
				state = State_Neera_AttackForward;
				idleTimer = -fightStanceTime;
				combo = false;
			}
			else if (state != State_Neera_Freeze)
			{
				SetPlayerAnimation("Freeze", 0f, 0f);
				genericTimer = 0f;
				state = State_Neera_Freeze;
				idleTimer = -fightStanceTime;
				combo = false;
				Action_StopSound();
				// The voice line plays only while voiceTimer is 0 or below. Setting it to 800
				// keeps repeated freezes from restarting it while the timer stays positive.
				if (voiceTimer <= 0f)
				{
					voiceTimer = 800f;
					Action_PlayVoiceArray("SpecialA");
				}
			}
		}
	}

	/// <summary>
	/// The double jump comes first and needs three things: it has not been used this airtime, the
	/// player is out of water, and the player is rising slower than jumpStrength. The Neera attack
	/// states clear jumpAbilityFlag whenever they run on the ground.
	/// </summary>
	public void Action_Neera_AirMoves()
	{
		if (input.jumpPress && velocity.y < jumpStrength && !jumpAbilityFlag && !inWater)
		{
			jumpAbilityFlag = true;
			// Upward speed is raised to jumpStrength but never lowered.
			velocity.y = Mathf.Max(jumpStrength, velocity.y);
			state = State_InAir;
			currentAnimation = string.Empty;
			SetPlayerAnimation("DoubleJump", 0f, 0f);
			genericTimer = 0f;
			// With jumpReleaseFlag set, letting go of jump later caps upward speed at jumpRelease,
			// which gives a variable jump height.
			jumpReleaseFlag = true;
			Action_PlaySoundUninterruptable(sfxJump);
			// The burst sits 24 units below the player, stretched flat at 1.5 by 0.3.
			WhiteBurst whiteBurst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y - 24f);
			whiteBurst.scale.x = 1.5f;
			whiteBurst.scale.y = 0.3f;
		}
		else if (guardTime <= 0f && input.guardPress)
		{
			SetPlayerAnimation("GuardAir", 0f, 0f);
			animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
			Action_Guard();
			GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
			guardFlash.parentObject = this;
			FPAudio.PlaySfx(sfxGuard);
		}
		else if (input.attackPress)
		{
			// Air attacks follow the ground branches without the crouch attack.
			if (input.down && state != State_Neera_AttackForward)
			{
				SetPlayerAnimation("AirAttackDown", 0f, 0f);
				genericTimer = 0f;
				state = State_Neera_AttackForward;
				idleTimer = -fightStanceTime;
				combo = false;
				Action_PlayVoiceArray("HardAttack");
				Action_PlaySound(sfxCyclone);
			}
			else if (input.up && state != State_Neera_AttackForward)
			{
				SetPlayerAnimation("AirAttackUp", 0f, 0f);
				genericTimer = 0f;
				state = State_Neera_AttackForward;
				idleTimer = -fightStanceTime;
				combo = false;
			}
			else if (state != State_Neera_AttackNeutral)
			{
				SetPlayerAnimation("AirAttackNeutral", 0f, 0f);
				genericTimer = 0f;
				state = State_Neera_AttackNeutral;
				idleTimer = -fightStanceTime;
				combo = false;
				Action_StopSound();
			}
		}
		else if (input.specialPress && energy >= 100f)
		{
			if (input.up && state != State_Neera_AttackForward)
			{
				SetPlayerAnimation("AirSpecialUp", 0f, 0f);
				genericTimer = 0f;
				state = State_Neera_AttackForward;
				idleTimer = -fightStanceTime;
				combo = false;
			}
			else if (state != State_Neera_Freeze)
			{
				SetPlayerAnimation("AirFreeze", 0f, 0f);
				genericTimer = 0f;
				state = State_Neera_Freeze;
				idleTimer = -fightStanceTime;
				combo = false;
				Action_StopSound();
				if (voiceTimer <= 0f)
				{
					voiceTimer = 800f;
					Action_PlayVoiceArray("SpecialA");
				}
			}
		}
	}

	/// <summary>
	/// Nothing changes before genericTimer passes 2. After that, holding attack past half the
	/// animation sets combo. Once combo is set and the animation reaches 0.6, the move chains: a
	/// crouch attack goes to its loop, a held direction goes to a forward attack at 0.9, and
	/// otherwise a ground or air loop starts. Without combo, the end of the animation returns to
	/// crouch, ground or air.
	/// </summary>
	public void State_Neera_AttackNeutral()
	{
		animator.speed = 1f;
		genericTimer += FPStage.deltaTime;
		if (genericTimer > 2f)
		{
			if (!combo && input.attackHold && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f)
			{
				// combo is set on one call, so the chain can start on the next call at the
				// earliest.
				combo = true;
			}
			else if (combo && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.6f)
			{
				if (currentAnimation == "CrouchAttack")
				{
					SetPlayerAnimation("CrouchAttack_Loop", 0f, 0f);
					state = State_Neera_AttackNeutralPt2;
				}
				else if (input.right || input.left)
				{
					// With a direction held before 0.9, this call does nothing and the check
					// repeats on each later call.
					if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
					{
						if (onGround)
						{
							SetPlayerAnimation("AttackForward", 0f, 0f);
						}
						else
						{
							SetPlayerAnimation("AirAttackForward", 0f, 0f);
						}
						genericTimer = 0f;
						state = State_Neera_AttackForward;
						idleTimer = -fightStanceTime;
						combo = false;
					}
				}
				else if (Mathf.Abs(groundVel) < 4f && onGround)
				{
					SetPlayerAnimation("AttackNeutral_Loop", 0f, 0f);
					state = State_Neera_AttackNeutralPt2;
				}
				else
				{
					SetPlayerAnimation("AirAttackNeutral_Loop", 0f, 0f);
					genericTimer = 0f;
					state = State_Neera_AttackNeutralPt2;
				}
			}
			// Only a move with no combo ends here, so setting combo postpones the end of the move.
			if (!combo && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
			{
				if (currentAnimation == "CrouchAttack")
				{
					state = State_Crouching;
					currentAnimation = "Crouching";
					animator.Play("Crouching_Loop");
				}
				else if (onGround)
				{
					state = State_Ground;
					currentAnimation = "Idle";
					animator.Play("Idle");
					if (childAnimator != null)
					{
						childAnimator.gameObject.SetActive(true);
						childAnimator.Play("Idle");
					}
				}
				else
				{
					if (currentAnimation == "AirAttackNeutral")
					{
						SetPlayerAnimation("Jumping", 1f, 0.5f);
					}
					else
					{
						SetPlayerAnimation("Jumping", 0.5f, 0.5f);
					}
					state = State_InAir;
				}
			}
		}
		// attackStats is assigned every call, so the knockback direction is recomputed each time
		// the delegate runs.
		attackStats = AttackStats_NeeraNeutral;
		if (onGround)
		{
			if (input.jumpPress)
			{
				genericTimer = 0f;
				Action_SoftJump();
			}
			else
			{
				ApplyGroundForces();
				// Ground speed decays by 2% per call: 10 → 9.8 → 9.604.
				groundVel *= 0.98f;
				angle = groundAngle;
			}
			// Touching the ground makes the double jump available again.
			jumpAbilityFlag = false;
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();
			if (!input.jumpHold && jumpReleaseFlag)
			{
				jumpReleaseFlag = false;
				if (velocity.y > jumpRelease)
				{
					velocity.y = jumpRelease;
				}
			}
			// In water the player gets an extra 0.3 × deltaTime of lift, and falling speed is
			// capped at 4.5.
			if (inWater)
			{
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f)
				{
					velocity.y = -4.5f;
				}
			}
		}
	}

	/// <summary>
	/// The loop animation is set again every call, with the current normalized time as its first
	/// argument. That swaps between the crouch, ground and air loops as onGround changes. The move
	/// ends only when attack is released and the loop has reached 1.
	/// </summary>
	public void State_Neera_AttackNeutralPt2()
	{
		animator.speed = 1f;
		if (onGround)
		{
			if (input.jumpPress)
			{
				Action_SoftJump();
			}
			else if (currentAnimation == "CrouchAttack_Loop")
			{
				SetPlayerAnimation("CrouchAttack_Loop", animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0f);
				input.left = false;
				input.right = false;
				ApplyGroundForces();
				angle = groundAngle;
			}
			else
			{
				SetPlayerAnimation("AttackNeutral_Loop", animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0f);
				input.left = false;
				input.right = false;
				ApplyGroundForces();
				angle = groundAngle;
			}
			jumpAbilityFlag = false;
		}
		else
		{
			SetPlayerAnimation("AirAttackNeutral_Loop", animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0f);
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();
			if (!input.jumpHold && jumpReleaseFlag)
			{
				jumpReleaseFlag = false;
				if (velocity.y > jumpRelease)
				{
					velocity.y = jumpRelease;
				}
			}
			if (inWater)
			{
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f)
				{
					velocity.y = -4.5f;
				}
			}
		}
		// While attack is held, reaching 1 does not end the loop.
		if (!input.attackHold && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			if (currentAnimation == "CrouchAttack_Loop")
			{
				state = State_Crouching;
				currentAnimation = "Crouching";
				animator.Play("Crouching_Loop");
			}
			else if (onGround)
			{
				state = State_Ground;
				currentAnimation = "Idle";
				animator.Play("Idle");
			}
			else
			{
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				state = State_InAir;
			}
		}
	}

	public void State_Neera_AttackForward()
	{
		animator.speed = 1f;
		// During the up specials, the camera's look offset is pushed up each call, but only if the
		// camera follows this player.
		if (currentAnimation == "SpecialUp" || currentAnimation == "AirSpecialUp")
		{
			if (FPCamera.stageCamera.targetPlayer == this)
			{
				FPCamera.stageCamera.lookOffsetY = FPCamera.stageCamera.lookUpSize;
			}
		}
		if (onGround)
		{
			if (input.jumpPress)
			{
				Action_SoftJump();
			}
			else
			{
				ApplyGroundForces();
				angle = groundAngle;
			}
			jumpAbilityFlag = false;
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();
			if (!input.jumpHold && jumpReleaseFlag)
			{
				jumpReleaseFlag = false;
				if (velocity.y > jumpRelease)
				{
					velocity.y = jumpRelease;
				}
			}
			if (inWater)
			{
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f)
				{
					velocity.y = -4.5f;
				}
			}
		}
		// This one state runs the up, down, forward and up-special moves. currentAnimation tells
		// them apart.
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			if (onGround)
			{
				state = State_Ground;
				currentAnimation = "Idle";
				animator.Play("Idle");
				if (childAnimator != null)
				{
					childAnimator.gameObject.SetActive(true);
					childAnimator.Play("Idle");
				}
			}
			else
			{
				if (currentAnimation == "AirAttackForward")
				{
					SetPlayerAnimation("Jumping", 1f, 0.5f);
				}
				else
				{
					SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				}
				state = State_InAir;
			}
		}
		else if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.35f && currentAnimation == "AirAttackForward" && velocity.y < 0f)
		{
			velocity.y = Mathf.Min(velocity.y + 0.4f, 0f);
		}
		else if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.35f && currentAnimation == "AirAttackForward" && onGround)
		{
			SetPlayerAnimation("AttackForward", animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0f);
		}
		if (currentAnimation == "AttackUp" || currentAnimation == "AirAttackUp")
		{
			attackStats = AttackStats_NeeraUp;
			// The up attacks return here, which skips the stats chosen below.
			return;
		}
		if (currentAnimation == "AttackDown" || currentAnimation == "AirAttackDown")
		{
			attackStats = AttackStats_NeeraDown;
			// The down attacks play at 1.25, overriding the speed of 1 set at the top.
			animator.speed = 1.25f;
			genericTimer += FPStage.deltaTime;
			// The down attack adds a downward kick of 15 each time genericTimer passes 16. The
			// timer is reset to -16, so the next kick comes after 32 more units of deltaTime.
			if (genericTimer > 16f)
			{
				genericTimer = -16f;
				velocity.y += -15f;
			}
		}
		else
		{
			attackStats = AttackStats_NeeraForward;
		}
	}

	public void State_Neera_Freeze()
	{
		animator.speed = 1f;
		genericTimer += FPStage.deltaTime;
		// combo is cleared when a freeze starts and nothing in this method sets it. The freeze
		// ends once genericTimer passes 2 and the animation reaches 1.
		if (genericTimer > 2f && !combo && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			if (onGround)
			{
				state = State_Ground;
				currentAnimation = "Idle";
				animator.Play("Idle");
				if (childAnimator != null)
				{
					childAnimator.gameObject.SetActive(true);
					childAnimator.Play("Idle");
				}
			}
			else
			{
				if (currentAnimation == "AirFreeze")
				{
					SetPlayerAnimation("Jumping", 1f, 0.5f);
				}
				else
				{
					SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				}
				state = State_InAir;
			}
		}
		attackStats = AttackStats_NeeraNeutral;
		if (onGround)
		{
			if (input.jumpPress)
			{
				genericTimer = 0f;
				Action_SoftJump();
			}
			else
			{
				// Horizontal input is cleared only on the ground. In the air ApplyAirForces still
				// sees it.
				input.left = false;
				input.right = false;
				ApplyGroundForces();
				angle = groundAngle;
			}
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();
			if (!input.jumpHold && jumpReleaseFlag)
			{
				jumpReleaseFlag = false;
				if (velocity.y > jumpRelease)
				{
					velocity.y = jumpRelease;
				}
			}
			if (inWater)
			{
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f)
				{
					velocity.y = -4.5f;
				}
			}
		}
	}

	/// <summary>
	/// Ground moves for MILLA: guard first, then attack (a dig from the crouch), then the shield.
	/// </summary>
	public void Action_Milla_GroundMoves()
	{
		if (guardTime <= 0f && input.guardPress)
		{
			if (Mathf.Abs(groundVel) < 3f)
			{
				SetPlayerAnimation("Guard", 0f, 0f);
				idleTimer = Mathf.Min(idleTimer, 0f);
				groundVel = 0f;
			}
			else
			{
				SetPlayerAnimation("GuardRun", 0f, 0f);
				animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
			}
			Action_Guard();
			GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
			guardFlash.parentObject = this;
			FPAudio.PlaySfx(sfxGuard);
		}
		else if (input.attackPress)
		{
			// An attack press while crouching turns into a dig instead of an attack.
			if (state == State_Crouching)
			{
				// The dig starts with 0.3 of charge, the same as one attack press while digging.
				SetPlayerAnimation("Digging", 0f, 0f);
				genericTimer = 0.3f;
				state = State_Milla_Dig;
			}
			else if (state != State_Milla_Dig && state != State_Milla_Attack)
			{
				SetPlayerAnimation("Attack", 0f, 0f);
				genericTimer = 0f;
				state = State_Milla_Attack;
				idleTimer = -fightStanceTime;
				Action_PlayVoiceArray("Attack");
			}
		}
		else if (input.specialPress)
		{
			// The shield needs no energy. The energy level only decides whether it is a super
			// shield.
			Action_Milla_Shield();
		}
	}

	/// <summary>
	/// Air moves for MILLA: guard, attack, shield, and holding jump while falling to float.
	/// </summary>
	public void Action_Milla_AirMoves()
	{
		if (guardTime <= 0f && input.guardPress)
		{
			SetPlayerAnimation("GuardAir", 0f, 0f);
			animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
			Action_Guard();
			GuardFlash guardFlash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID, position.x, position.y);
			guardFlash.parentObject = this;
			FPAudio.PlaySfx(sfxGuard);
		}
		else if (input.attackPress)
		{
			SetPlayerAnimation("AirAttack", 0f, 0f);
			genericTimer = 0f;
			state = State_Milla_Attack;
			idleTimer = -fightStanceTime;
			Action_PlayVoiceArray("Attack");
		}
		else if (input.specialPress)
		{
			Action_Milla_Shield();
		}
		else if (velocity.y < 0f && input.jumpHold && !jumpAbilityFlag)
		{
			SetPlayerAnimation("Float", 0f, 0f);
			state = State_Milla_Float;
		}
	}

	/// <summary>
	/// Raises a shield in front of the player. With full energy it is a super shield, which spends
	/// all of it.
	/// </summary>
	private void Action_Milla_Shield()
	{
		SetPlayerAnimation("Shield", 0f, 0f);
		state = State_Milla_Shield;
		genericTimer = 0f;
		// specialAttackDirection is reset to 0 so the shield starts level until State_Milla_Shield
		// reads the stick.
		specialAttackDirection = 0;
		MillaShield shield = (MillaShield)FPStage.CreateStageObject(MillaShield.classID, position.x, position.y);
		shield.parentObject = this;
		// Energy of exactly 100 is enough. All of it is then spent, even an amount above 100.
		shield.superShield = energy >= 100f;
		if (shield.superShield)
		{
			energy = 0f;
		}
	}

	/// <summary>
	/// Holds the shield while special is held, aimed 45 degrees up or down by the stick. Attack
	/// fires it; releasing special lets it go.
	/// </summary>
	public void State_Milla_Shield()
	{
		// Up wins when both up and down are held.
		if (input.up)
		{
			specialAttackDirection = 45;
		}
		else if (input.down)
		{
			specialAttackDirection = -45;
		}
		else
		{
			specialAttackDirection = 0;
		}
		if (onGround)
		{
			input.left = false;
			input.right = false;
			ApplyGroundForces();
			angle = groundAngle;
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
			if (inWater)
			{
				ApplyWaterForces();
				velocity.y += 0.3f * FPStage.deltaTime;
				if (velocity.y < -4.5f)
				{
					velocity.y = -4.5f;
				}
			}
		}
		// Attack is checked before release, so releasing special and pressing attack on the same
		// frame fires the shield.
		if (input.attackPress)
		{
			SetPlayerAnimation("Attack", 0f, 0f);
			state = State_Milla_Attack;
		}
		else if (!input.specialHold)
		{
			SetPlayerAnimation("ShieldRelease", 0f, 0f);
			state = State_Milla_ShieldRelease;
		}
	}

	/// <summary>
	/// Both this state and State_Milla_Attack run the same body. They differ only in the animation
	/// set before entering.
	/// </summary>
	public void State_Milla_ShieldRelease()
	{
		Action_Milla_ShotMovement();
	}

	public void State_Milla_Attack()
	{
		Action_Milla_ShotMovement();
	}

	/// <summary>
	/// Shared body of the release and attack states: normal forces until the animation ends, then
	/// back to the ground or air state.
	/// </summary>
	private void Action_Milla_ShotMovement()
	{
		ApplyAttackForces();
		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			if (onGround)
			{
				// The ground branch changes the state without setting an animation, unlike the air
				// branch.
				state = State_Ground;
			}
			else
			{
				SetPlayerAnimation("Jumping", 0.5f, 0.5f);
				state = State_InAir;
			}
		}
	}

	/// <summary>
	/// Slow fall while jump is held: the fall speed never goes past 1. Releasing jump or landing
	/// ends it.
	/// </summary>
	public void State_Milla_Float()
	{
		SetPlayerAnimation("Float", 0f, 0f);
		if (onGround)
		{
			state = State_Ground;
		}
		else if (!input.jumpHold)
		{
			SetPlayerAnimation("Jumping", 0.5f, 0.5f);
			state = State_InAir;
		}
		else
		{
			ApplyAirForces();
			ApplyGravityForce();
			// Falling speed is capped at 1, so -3 becomes -1. Upward speed is left as it is.
			velocity.y = Mathf.Max(velocity.y, -1f);
		}
	}

	/// <summary>
	/// Every AttackStats method passes power, enemy invulnerability time and a right-facing
	/// knockback to SetAttackStats. NeeraUp and NeeraDown differ only in the sign of the vertical
	/// knockback.
	/// </summary>
	public void AttackStats_Cyclone()
	{
		SetAttackStats(2f, 10f, new Vector2(4f, 2f));
	}

	public void AttackStats_CarolPunch()
	{
		SetAttackStats(1.5f, 10f, new Vector2(3f, 1f));
	}

	public void AttackStats_NeeraNeutral()
	{
		SetAttackStats(2f, 10f, new Vector2(3f, 0f));
	}

	public void AttackStats_NeeraUp()
	{
		SetAttackStats(3f, 15f, new Vector2(1f, 6f));
	}

	public void AttackStats_NeeraDown()
	{
		SetAttackStats(3f, 15f, new Vector2(1f, -6f));
	}

	public void AttackStats_NeeraForward()
	{
		SetAttackStats(3f, 15f, new Vector2(6f, 1f));
	}

	/// <summary>
	/// Knockback is given facing right; its x is mirrored when facing left.
	/// </summary>
	private void SetAttackStats(float power, float enemyInvTime, Vector2 knockback)
	{
		attackPower = power;
		attackEnemyInvTime = enemyInvTime;
		attackKnockback = knockback;
		if (direction == FPDirection.FACING_LEFT)
		{
			// Each call passes a new Vector2, so the mirroring never builds up. NeeraForward
			// facing left gives a knockback of (-6, 1).
			attackKnockback.x = -attackKnockback.x;
		}
	}
}
