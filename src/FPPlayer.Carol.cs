/*
 * Carol's move set for the player, in two forms told apart by characterID: CAROL on foot and
 * BIKECAROL on the bike. Action_Carol_GroundMoves and Action_Carol_AirMoves read input and pick
 * the next state (punch chain, pounce, guard or bike boost, disc throw, disc warp, roll, wall
 * cling), and the State_Carol_* methods then run that state frame by frame. The handlers and
 * states share genericTimer, nextAttack, combo, jumpAbilityFlag, jumpDiscStart/jumpDiscEnd and
 * useSpecialItem. A state that reads genericTimer needs it set before the state is switched. A
 * warp that ends with useSpecialItem set calls Action_Carol_MountBike, which copies the bike's
 * stats from swapCharacter.
 */
using UnityEngine;
using System.Runtime;
using System.Linq;

public partial class FPPlayer : FPBase360 {
	#region ACTIONS
	/// <summary>
	/// Runs from Carol's ground states and from State_Carol_Roll. Apart from the disc warp at the
	/// top, the branches form one else-if chain, so at most one of pounce, attack, guard, special
	/// or roll starts per call, in that priority.
	/// </summary>
	public void Action_Carol_GroundMoves() {  
		// Holding guard with the special item warps to each of the player's own discs within 320
		// units that has not been used yet. The loop does not stop at the first match, so
		// jumpDiscEnd ends at the last qualifying disc visited.
		if(hasSpecialItem && input.guardHold) {
			FPBaseObject inst = null;
			while(FPStage.ForEach(CarolJumpDisc.classID,ref inst)) {
				CarolJumpDisc jumpDisc = (CarolJumpDisc)inst;
				
				//Warp Player over to the jump disc.
				float dist; 
				dist = Mathf.Sqrt(Mathf.Pow(jumpDisc.position.x - position.x,2) +
								   Mathf.Pow(jumpDisc.position.y - position.y,2));
				if (jumpDisc.parentObject == this && Mathf.Abs(dist) < 320) {
					if(jumpDisc.parentHasWarped == false) {
						// The disc is held in place for hangTime, and parentHasWarped stops the
						// same disc being warped to twice.
						jumpDisc.state = jumpDisc.State_Hang;
						jumpDisc.genericTimer = jumpDisc.hangTime;
						jumpDisc.parentHasWarped = true;
				
						SetPlayerAnimation("Rolling",0,0);
						CarolSpin carolSpin = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100,-100);
						carolSpin.parentObject = this;
						genericTimer = 0;
						jumpDiscStart = new Vector2(position.x,position.y);
						jumpDiscEnd = new Vector2(jumpDisc.position.x,jumpDisc.position.y);
						// The warp state moves the player from jumpDiscStart toward jumpDiscEnd
						// using genericTimer, which is why the timer is reset to zero just above.
						state = State_Carol_JumpDiscWarp;
						
						// Set so the warp ends in Action_Carol_MountBike.
						useSpecialItem = true;
						
						audioChannel[0].PlayOneShot(vaSpecialB[Random.Range(0,vaSpecialB.Length)]);
					}
				}
			}
		}
		
		
		// Crouch plus jump is a pounce. It only raises speed in the facing direction: velocity.x 5
		// facing right becomes 12, and 15 stays 15.
		if(characterID == FPCharacterID.CAROL && state == State_Crouching && input.jumpPress) {
			onGround = false;
			SetPlayerAnimation("Pounce",0,0);
	
			if(direction == FPDirection.FACING_RIGHT) {
				velocity.x = Mathf.Max(velocity.x,12);
			}
			else if(direction == FPDirection.FACING_LEFT) {
				velocity.x = Mathf.Min(velocity.x,-12);
			}
			
			velocity.y = Mathf.Max(velocity.y,4);
			
			state = State_InAir;
			// Blocks the mid-air pounce in Action_Carol_AirMoves until a punch on the ground or a
			// wall cling clears the flag.
			jumpAbilityFlag = true;
			
			Action_PlaySoundUninterruptable(sfxPounce);
		}
		else if(input.attackPress) {
		


			animator.speed = 1.0f;

			// nextAttack = 1 makes the next chained punch start again at Punch1.
			if (characterID == FPCharacterID.BIKECAROL && input.down) {
				SetPlayerAnimation("WildClaw",0,0);

				nextAttack = 1;
				idleTimer = -fightStanceTime;
				state = State_Carol_Punch;
				combo = false;
			}
			else {
				// A press while already punching is not handled here; State_Carol_Punch buffers it
				// through combo.
				if(state != State_Carol_Punch) {
					if(state == State_Crouching || (onGround && input.down && groundVel == 0)) {
						SetPlayerAnimation("CrouchAttack",0,0);
						// The crouch attack starts with genericTimer at -20 instead of the usual
						// 0.
						genericTimer = -20;
					}
					else {
						// Punch chain: Punch1 leaves nextAttack 2, then Punch2 leaves 3, then
						// Punch3 leaves 4. Since 4 fails the range test, the fourth press wraps
						// back to Punch1.
						if(nextAttack > 1 && nextAttack < 4) {
							SetPlayerAnimation("Punch" + nextAttack,0,0);
							nextAttack++;
						}
						else {
							SetPlayerAnimation("Punch1",0,0);
							nextAttack = 2;
						}
					}

					idleTimer = -fightStanceTime;
					state = State_Carol_Punch;
					combo = false;
				}
			}
		}
		else if(guardTime <= 0 && input.guardPress) {
			if(characterID == FPCharacterID.BIKECAROL) {
				if(direction == FPDirection.FACING_RIGHT) {
					// The bike guard doubles as a boost. Already at 12 or more, it only guards.
					// Otherwise groundVel is raised to 12 and three sparks are thrown backwards.
					if(groundVel >= 12) {
						Action_PlaySoundUninterruptable(sfxGuard);
					}
					else {
						Action_PlaySoundUninterruptable(sfxBoostLaunch);
					
						groundVel = Mathf.Max(groundVel,12);
						
						for(int i = 0; i < 3; i++) {
							Spark guardSpark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
							// i = 0..2 gives angles 150, 180 and 210 degrees at speed 20, a fan
							// pointing left behind a right-facing bike.
							guardSpark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * ((i * 30)+150)) * 20;
							guardSpark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * ((i * 30)+150)) * 20;
						}
					}
				}
				else if(direction == FPDirection.FACING_LEFT) {
					if(groundVel <= -12) {
						Action_PlaySoundUninterruptable(sfxGuard);
					}
					else {
						Action_PlaySoundUninterruptable(sfxBoostLaunch);
					
						groundVel = Mathf.Min(groundVel,-12);

						for(int i = 0; i < 3; i++) {
							Spark guardSpark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
							// Mirror of the right-facing fan: -30, 0 and 30 degrees, pointing
							// right behind a left-facing bike.
							guardSpark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * ((i * 30)-30)) * 20;
							guardSpark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * ((i * 30)-30)) * 20;
						}
					}
				}
				
				Action_Guard();
				GuardFlash flash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID,position.x,position.y);
				flash.parentObject = this;
				
				WhiteBurst burst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID,effectSpawnX,effectSpawnY);
				burst.scale.x = 0.3f;
				burst.scale.y = 1.2f;
	
				// Sets the 30-unit cooldown for the bike guard.
				guardTime = 30;
			}
			else {
				if(state != State_Carol_JumpDiscWarp) {
					animator.speed = 1.0f;
					// Below speed 3 the player stops dead for a standing guard. Faster, the guard
					// is done on the run.
					if (Mathf.Abs(groundVel) < 3.0f) {
						SetPlayerAnimation("Guard",0,0);
						idleTimer = Mathf.Min(idleTimer,0);
						groundVel = 0;
						FPAudio.PlaySfx(sfxGuard);
					} else {
						SetPlayerAnimation("GuardRun",0,0);
						// Animation speed scales with velocity.x but never drops below 1:
						// velocity.x 10 gives 0.7 + 0.5 = 1.2, while velocity.x 4 gives 0.9,
						// clamped to 1.0.
						animator.speed = Mathf.Max(1.0f,0.7f + Mathf.Abs(velocity.x * 0.05f));
						if(childAnimator != null) {childAnimator.speed = Mathf.Max(1.0f,0.7f + Mathf.Abs(velocity.x * 0.05f));}
						FPAudio.PlaySfx(sfxGuard);
					}
				
					Action_Guard();
					GuardFlash flash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID,position.x,position.y);
					flash.parentObject = this;
				}
				
				
			}
		}
		else if(input.specialHold) {
			// A throw needs a full 100 energy and no throw already in progress. Otherwise holding
			// special tries a warp to an existing disc instead.
			if(state != State_Carol_JumpDiscThrow && energy >= 100) {
				// Aim from the held directions: up alone 90, up with a side 45, down alone -90,
				// down with a side -45. Neither, or both up and down, aims straight ahead at 0.
				if(input.up && !input.down) {
					if(!(input.right || input.left)) {
						specialAttackDirection = 90;
					}
					else {
						specialAttackDirection = 45;
					}
				}
				else if(input.down && !input.up) {	
					if(!(input.right || input.left)) {
						specialAttackDirection = -90;
					}
					else {
						specialAttackDirection = -45;
					}
				}
				else {
					specialAttackDirection = 0;
				}
				
				combo = false;
				// Must be 0: State_Carol_JumpDiscThrow spawns the disc only on the frame where
				// genericTimer is still 0.
				genericTimer = 0;
				idleTimer = -fightStanceTime;
				SetPlayerAnimation("Throw",0,0);
				
				if(characterID == FPCharacterID.BIKECAROL) {
					Action_PlaySoundUninterruptable(sfxBoostCharge);
				}
					
				state = State_Carol_JumpDiscThrow;
			}
			else {
				// This warp leaves useSpecialItem as it was, so whether the warp ends by mounting
				// the bike depends on its earlier value.
				FPBaseObject inst = null;
				while(FPStage.ForEach(CarolJumpDisc.classID,ref inst)) {
					CarolJumpDisc jumpDisc = (CarolJumpDisc)inst;
					
					float dist; 
					dist = Mathf.Sqrt(Mathf.Pow(jumpDisc.position.x - position.x,2) +
									   Mathf.Pow(jumpDisc.position.y - position.y,2));
					if (jumpDisc.parentObject == this && Mathf.Abs(dist) < 320) {
						if(jumpDisc.parentHasWarped == false) {
							jumpDisc.state = jumpDisc.State_Hang;
							jumpDisc.genericTimer = jumpDisc.hangTime;
							jumpDisc.parentHasWarped = true;
					
							SetPlayerAnimation("Rolling",0,0);
							CarolSpin carolSpin = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100,-100);
							carolSpin.parentObject = this;
							genericTimer = 0;
							jumpDiscStart = new Vector2(position.x,position.y);
							jumpDiscEnd = new Vector2(jumpDisc.position.x,jumpDisc.position.y);
							state = State_Carol_JumpDiscWarp;
							
							Action_PlaySoundUninterruptable(sfxPounce);
							
							audioChannel[0].PlayOneShot(vaSpecialB[Random.Range(0,vaSpecialB.Length)]);
						}
					}
				}
			}
		}
		else if(characterID == FPCharacterID.CAROL && input.down && state != State_Crouching && state != State_Carol_Roll && Mathf.Abs(groundVel) > 3)
		{
			genericTimer = 0;
			state = State_Carol_Roll;
			Action_PlaySoundUninterruptable(sfxRolling);
		}
	}
	/// <summary>
	/// Runs from the airborne states and, for attack or guard presses, from State_Carol_Wall.
	/// Unlike the ground handler, the attack, wall and warp checks are separate ifs, so several can
	/// act in one call before the final jump, guard or special chain.
	/// </summary>
	public void Action_Carol_AirMoves() {
		if(input.attackPress && state != State_Carol_Punch) {

			if (characterID == FPCharacterID.BIKECAROL && input.down) {
				SetPlayerAnimation("WildClaw",0,0);
				nextAttack = 1;
			}
			else {
				// An attack out of a pounce or roll becomes WildClaw, and nextAttack 1 restarts
				// the punch chain afterwards.
				if (currentAnimation == "Pounce" || currentAnimation == "Rolling") {
					SetPlayerAnimation("WildClaw",0,0);
					nextAttack = 1;
				}
				else {
					if(nextAttack > 1 && nextAttack < 4) {
						SetPlayerAnimation("Punch" + nextAttack,0,0);
						nextAttack++;
					}
					else {
						SetPlayerAnimation("Punch1",0,0);
						nextAttack = 2;
					}
				}
			}

			idleTimer = -fightStanceTime;
			state = State_Carol_Punch;
			combo = false;
		}
		
		
		// pushTimer only builds while falling or rising slower than 4, pushing sideways with
		// near-zero groundVel against a wall. Any other frame resets it, so the push must be held
		// without a break.
		if(velocity.y < 4 && !onGround) 
		{
			if((input.left || input.right) && Mathf.Abs(groundVel) < 0.25f && colliderWall != null) {
				pushTimer += FPStage.deltaTime;
			}
			else {
				pushTimer = 0;
			}
		}
		else {
			pushTimer = 0;
		}
		
		// After more than 2 time units of steady pushing the player clings to the wall. Clearing
		// jumpAbilityFlag gives back the mid-air pounce for after the wall jump.
		if(pushTimer > 2 && state != State_Carol_Punch) {
			SetPlayerAnimation("Wall",0,0);
			state = State_Carol_Wall;	
			
			jumpAbilityFlag = false;
			
			Action_PlaySoundUninterruptable(sfxWallCling);
		}

		if(hasSpecialItem && input.guardHold) {
			FPBaseObject inst = null;
			while(FPStage.ForEach(CarolJumpDisc.classID,ref inst)) {
				CarolJumpDisc jumpDisc = (CarolJumpDisc)inst;
				
				//Warp Player over to the jump disc.
				float dist; 
				dist = Mathf.Sqrt(Mathf.Pow(jumpDisc.position.x - position.x,2) +
								   Mathf.Pow(jumpDisc.position.y - position.y,2));
				if (jumpDisc.parentObject == this && Mathf.Abs(dist) < 320) {
					if(jumpDisc.parentHasWarped == false) {
						jumpDisc.state = jumpDisc.State_Hang;
						jumpDisc.genericTimer = jumpDisc.hangTime;
						jumpDisc.parentHasWarped = true;
				
						SetPlayerAnimation("Rolling",0,0);
						CarolSpin carolSpin = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100,-100);
						carolSpin.parentObject = this;
						genericTimer = 0;
						jumpDiscStart = new Vector2(position.x,position.y);
						jumpDiscEnd = new Vector2(jumpDisc.position.x,jumpDisc.position.y);
						state = State_Carol_JumpDiscWarp;

						useSpecialItem = true;
						
						audioChannel[0].PlayOneShot(vaSpecialB[Random.Range(0,vaSpecialB.Length)]);
					}
				}
			}
		}

		// One air ability per jump: jumpAbilityFlag is set below and is cleared only on the ground
		// during a punch or by a wall cling. Nothing starts in water.
		if(input.jumpPress && !jumpAbilityFlag && !inWater) {
			if (characterID == FPCharacterID.CAROL) {
				SetPlayerAnimation("Pounce",0,0);
				
				if(direction == FPDirection.FACING_RIGHT) {
					// Adds up to 6 toward the facing side, capped at 12, but never slows the
					// player: velocity.x 8 becomes min(14, 12) = 12, and 15 stays max(15, 12) =
					// 15.
					velocity.x = Mathf.Max(velocity.x,Mathf.Min(velocity.x + 6,12));
				}
				else if(direction == FPDirection.FACING_LEFT) {
					velocity.x = Mathf.Min(velocity.x,Mathf.Max(velocity.x - 6,-12));
				}
				
				velocity.y = Mathf.Max(velocity.y,3);
				state = State_InAir;
			}
			else if (characterID == FPCharacterID.BIKECAROL) {
				SetPlayerAnimation("WildClawAir",0,0);
				
				nextAttack = 1;

				idleTimer = -fightStanceTime;
				state = State_Carol_Punch;
				combo = false;
		
				// The bike's air move is a WildClawAir upward lunge of at least three quarters of
				// jumpStrength.
				velocity.y = Mathf.Max(jumpStrength*0.75f,velocity.y);
			}
			
			
			jumpAbilityFlag = true;
			
			Action_PlaySoundUninterruptable(sfxPounce);
		}
		else if(guardTime <= 0 && input.guardPress) {
			if(state != State_Carol_JumpDiscWarp) {
				if(characterID == FPCharacterID.BIKECAROL) {
					// The bike's guard on a wall climbs instead: upward speed is raised to at
					// least 12. Unless the NO_GUARDING powerup is active, it also gives at least
					// 15 units of invincibility with a flash. This branch does not call
					// Action_Guard.
					if(state == State_Carol_Wall) {
						if(velocity.y < 12) {
							Action_PlaySoundUninterruptable(sfxBoostLaunch);
						}
						else {
							Action_PlaySoundUninterruptable(sfxGuard);
						}
					
						velocity.y = Mathf.Max(velocity.y,12);

						if(!IsPowerupActive(FPPowerup.NO_GUARDING)) {
							flashTime = 15;
							guardTime = 30;
						
							invincibilityTime = Mathf.Max(invincibilityTime,15);
						}
					}
					else {
						if(direction == FPDirection.FACING_RIGHT) {
							// The same boost as on the ground, but applied to velocity.x since the
							// bike is airborne.
							if(velocity.x >= 12) {
								Action_PlaySoundUninterruptable(sfxGuard);
							}
							else {
								Action_PlaySoundUninterruptable(sfxBoostLaunch);
							
								velocity.x = Mathf.Max(velocity.x,12);
						
								for(int i = 0; i < 3; i++) {
									Spark guardSpark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
									guardSpark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * ((i * 30)+150)) * 20;
									guardSpark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * ((i * 30)+150)) * 20;
								}
							}
						}
						else if(direction == FPDirection.FACING_LEFT) {
							if(velocity.x <= -12) {
								Action_PlaySoundUninterruptable(sfxGuard);
							}
							else {
								Action_PlaySoundUninterruptable(sfxBoostLaunch);
							
								velocity.x = Mathf.Min(velocity.x,-12);

								for(int i = 0; i < 3; i++) {
									Spark guardSpark = (Spark)FPStage.CreateStageObject(Spark.classID, position.x, position.y);
									guardSpark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * ((i * 30)-30)) * 20;
									guardSpark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * ((i * 30)-30)) * 20;
								}
							}
						}
						
						Action_Guard();
					}
		
					GuardFlash flash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID,position.x,position.y);
					flash.parentObject = this;
					
					WhiteBurst burst = (WhiteBurst)FPStage.CreateStageObject(WhiteBurst.classID,effectSpawnX,effectSpawnY);
					burst.scale.x = 0.3f;
					burst.scale.y = 1.2f;
					
					// The bike's air guard and wall climb share the same 30-unit cooldown.
					guardTime = 30;
				}
				else {
					SetPlayerAnimation("GuardAir",0,0);
					animator.speed = Mathf.Max(1.0f,0.7f + Mathf.Abs(velocity.x * 0.05f));
					if(childAnimator != null) {childAnimator.speed = Mathf.Max(1.0f,0.7f + Mathf.Abs(velocity.x * 0.05f));}
					FPAudio.PlaySfx(sfxGuard);
				
					Action_Guard();
				
					GuardFlash flash = (GuardFlash)FPStage.CreateStageObject(GuardFlash.classID,position.x,position.y);
					flash.parentObject = this;
				}
			}
		}  
		else if(input.specialHold) {
			if(state != State_Carol_JumpDiscThrow && energy >= 100) {
				if(input.up && !input.down) {
					if(!(input.right || input.left)) {
						specialAttackDirection = 90;
					}
					else {
						specialAttackDirection = 45;
					}
				}
				else if(input.down && !input.up) {	
					if(!(input.right || input.left)) {
						specialAttackDirection = -90;
					}
					else {
						specialAttackDirection = -45;
					}
				}
				else {
					specialAttackDirection = 0;
				}

				combo = false;
				genericTimer = 0;
				idleTimer = -fightStanceTime;
				SetPlayerAnimation("Throw",0,0);
				
				if(characterID == FPCharacterID.BIKECAROL) {
					Action_PlaySoundUninterruptable(sfxBoostCharge);
				}
					
				state = State_Carol_JumpDiscThrow;
			}
			else {
				FPBaseObject inst = null;
				while(FPStage.ForEach(CarolJumpDisc.classID,ref inst)) {
					CarolJumpDisc jumpDisc = (CarolJumpDisc)inst;
					
					//Warp Player over to the jump disc.
					float dist; 
					dist = Mathf.Sqrt(Mathf.Pow(jumpDisc.position.x - position.x,2) +
									   Mathf.Pow(jumpDisc.position.y - position.y,2));
					if (jumpDisc.parentObject == this && Mathf.Abs(dist) < 320) {
						if(jumpDisc.parentHasWarped == false) {
							jumpDisc.state = jumpDisc.State_Hang;
							jumpDisc.genericTimer = jumpDisc.hangTime;
							jumpDisc.parentHasWarped = true;
					
							SetPlayerAnimation("Rolling",0,0);
							CarolSpin carolSpin = (CarolSpin)FPStage.CreateStageObject(CarolSpin.classID, -100,-100);
							carolSpin.parentObject = this;
							genericTimer = 0;
							jumpDiscStart = new Vector2(position.x,position.y);
							jumpDiscEnd = new Vector2(jumpDisc.position.x,jumpDisc.position.y);
							state = State_Carol_JumpDiscWarp;
							
							// Cleared here, so a warp started from the air by special never ends
							// by mounting the bike.
							useSpecialItem = false;
							
							Action_PlaySoundUninterruptable(sfxPounce);
							
							audioChannel[0].PlayOneShot(vaSpecialB[Random.Range(0,vaSpecialB.Length)]);
						}
					}
				}
			}
		}

	}
	
	/// <summary>
	/// Sends the player into the warp toward where the current velocity points, plus 4 upward, and
	/// mounts the bike on arrival. Starting genericTimer at 1 skips the first tenth of the 10-unit
	/// warp, so the trip takes about 9 units.
	/// </summary>
	public void Action_Carol_AddBike() {
		state = State_Carol_JumpDiscWarp;
		jumpDiscStart = position;
		jumpDiscEnd = position + velocity + new Vector2(0,4);
		genericTimer = 1;
		useSpecialItem = true;
	}
	
	/// <summary>
	/// Each frame the punch keeps normal ground or air movement, buffers a follow-up press into
	/// combo, starts the next hit late in the animation, and leaves the state once the animation
	/// ends.
	/// </summary>
	public void State_Carol_Punch() {
		if(onGround) {
			if(input.jumpPress) {
				Action_SoftJump();
			}
			else {
				ApplyGroundForces();
				angle = groundAngle;
			}
			
			// Landing during a punch gives back the mid-air pounce or bike lunge.
			jumpAbilityFlag = false;
		}
		else {
			ApplyAirForces();
			ApplyGravityForce();
			RotatePlayerUpright();
			
			// Variable jump height: the first frame jump is released caps upward speed at
			// jumpRelease, and the flag keeps the cap from being applied again.
			if(!input.jumpHold && jumpReleaseFlag) {
				jumpReleaseFlag = false;
				if(velocity.y > jumpRelease) {velocity.y = jumpRelease;}
			}

			if(inWater) {
				ApplyWaterForces();
				// In water the punch adds slight buoyancy and caps the fall speed at -4.5.
				velocity.y += 0.30f * FPStage.deltaTime;
				if(velocity.y < -4.5f) {velocity.y = -4.5f;}
			}
		}
		
		if(input.attackPress) {
			// A press is buffered once 1% of the current hit has played. The next hit then starts
			// at 75% of it, so quick presses chain without waiting for the hit to finish.
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.01f) {
				combo = true;
			}
		}
		
		if(combo) {

			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.75f) {

				//If button is pressed again, then start again.
				combo = false;
				// Holding down when on the ground at speed 3 or less turns the follow-up into a
				// crouch attack without moving the punch chain on.
				if (onGround && input.down && Mathf.Abs(groundVel) <= 3) {
					currentAnimation = string.Empty;
					SetPlayerAnimation("CrouchAttack",0,0);
				}
				else {
					if(nextAttack > 1 && nextAttack < 4) {
						SetPlayerAnimation("Punch" + nextAttack,0,0);
						nextAttack++;
					}
					else {
						SetPlayerAnimation("Punch1",0,0);
						nextAttack = 2;
					}
				}
			}
		}
		
		if(!combo){ 
			// With no follow-up buffered, the state ends when the animation completes. Where it
			// goes depends on ground contact, down and speed, as when the punch started.
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {

				//If animation is done, figure out where to go.
				if(onGround) {
					if(input.down && Mathf.Abs(groundVel) <= 3) {
						state = State_Crouching;
						SetPlayerAnimation("Crouching_Loop",0,0);
					}
					else {
						state = State_Ground;
					}
				}
				else {
					SetPlayerAnimation("Jumping",0.5f,0.5f);
					state = State_InAir;
				}
			}
		}

		// Set on every frame of the punch so the attack stats stay those of Carol's punch.
		attackStats = AttackStats_CarolPunch;
	}

	/// <summary>
	/// Wall cling. It lasts while colliderWall is set and the player keeps pushing toward the wall,
	/// and it ends on a wall jump, on landing, or on losing the wall.
	/// </summary>
	public void State_Carol_Wall() {
		ApplyAirForces();
		ApplyGravityForce();
		RotatePlayerUpright();
		
		if(colliderWall != null) {
			genericTimer += FPStage.deltaTime;
			if(characterID == FPCharacterID.BIKECAROL) {
				// The bike adds 0.7 to vertical speed per frame up to 12, and a second 0.7 while
				// still falling. So velocity.y -3 becomes -2.3 and then -1.6 in one frame, turning
				// a fall into a climb.
				velocity.y = Mathf.Min(velocity.y + 0.7f,12);
				
				if(velocity.y < 0) {
					velocity.y = Mathf.Min(velocity.y + 0.7f,12);
				}
			}
			else {
				// Foot Carol slides down no faster than 4. Dust spawns while genericTimer modulo 3
				// is below 1, so there is a short burst every 3 time units.
				velocity.y = Mathf.Max(velocity.y,-4);
				// Dust appears 16 units to the facing side, at the wall.
				if(Mathf.Repeat(genericTimer,3) < 1) {
					Dust dustParticle = (Dust)FPStage.CreateStageObject(Dust.classID,position.x,position.y - 20);
					dustParticle.parentObject = this;
					dustParticle.velocity = new Vector2(0f,0f);
					dustParticle.scale = new Vector3(1,1,1);
					if(direction == FPDirection.FACING_LEFT) {
						dustParticle.xOffset = -16;
					}
					else if(direction == FPDirection.FACING_RIGHT) {
						dustParticle.xOffset = 16;
					}

					dustParticle.yOffset = 0;
				}
			}
			
			
			if(input.jumpPress) {
				Action_Jump();
				
				// The wall jump pushes away from the held direction: holding left, toward a left
				// wall, gives velocity.x +5.
				if(input.left) {velocity.x = 5;}
				else if(input.right) {velocity.x = -5;}
				
				genericTimer = 0;
				state = State_InAir;
				SetPlayerAnimation("Jumping",0,0);
				audioChannel[0].PlayOneShot(vaSpecialA[Random.Range(0,vaSpecialA.Length)]);
			}
			else if(onGround) {
				genericTimer = 0;
				state = State_Ground;
			}
			else if((direction == FPDirection.FACING_LEFT && !input.left) || (direction == FPDirection.FACING_RIGHT && !input.right)) {
				genericTimer = 0;
				SetPlayerAnimation("Jumping",0.5f,0.5f);
				state = State_InAir;
			}
			else if(input.attackPress || input.guardPress) {
				// Only attack and guard go on to the air handler here, so a bike guard press on
				// the wall reaches its climb boost.
				Action_Carol_AirMoves();
			}
		}
		else {
			genericTimer = 0;
			SetPlayerAnimation("Jumping",0.5f,0.5f);
			state = State_InAir;
		}
	}
	
	/// <summary>
	/// Rolls on with only deceleration until the speed drops below 1 or the ground is lost. Ground
	/// moves still run, so an attack, guard or throw can start from the roll.
	/// </summary>
	public void State_Carol_Roll() {
		SetPlayerAnimation("Rolling",0,0);
		
		if(onGround) {
			if(input.jumpPress) {
				Action_Jump();
			}
			else {
				// The input is cleared for the rest of this frame, so the Action_Carol_GroundMoves
				// call below also sees no left or right: a throw started from a roll aims at 0, 90
				// or -90, never at 45 or -45.
				input.left = false;
				input.right = false;
				ApplyGroundForces();
				angle = groundAngle;
				
				if(Mathf.Abs(groundVel) < 1) {
					if(input.down) {
						state = State_Crouching;
						SetPlayerAnimation("Crouching_Loop",0,0);
					}
					else {
						state = State_Ground;
					}
				}
				else {
					Action_Carol_GroundMoves();
				}
			}
		}
		else {
			// "Rolling" keeps playing in the air, so an attack there becomes WildClaw.
			state = State_InAir;
		}
	}
	
	/// <summary>
	/// Throws a jump disc on the first frame at 12 units of speed along specialAttackDirection,
	/// mirrored when facing left, spending all energy. Ends with the Throw animation.
	/// </summary>
	public void State_Carol_JumpDiscThrow() {
		// Depends on the handlers zeroing genericTimer just before entering this state. The timer
		// is only advanced after this check, so the disc spawns once.
		if(genericTimer == 0) {
			CarolJumpDisc disc = (CarolJumpDisc)FPStage.CreateStageObject(CarolJumpDisc.classID, position.x, position.y);
			disc.parentObject = this;
			disc.hangTime = 80f;
			if(direction == FPDirection.FACING_LEFT) {
				// Example: aim 45 facing left gives velocity.x = -cos 45° × 12 ≈ -8.49 and
				// velocity.y ≈ +8.49.
				disc.velocity.x = -Mathf.Cos(Mathf.Deg2Rad * specialAttackDirection) * 12;
			}
			else {
				disc.velocity.x = Mathf.Cos(Mathf.Deg2Rad * specialAttackDirection) * 12;
			}
			disc.velocity.y = Mathf.Sin(Mathf.Deg2Rad * specialAttackDirection) * 12;
			
			// Spending all energy means another throw needs energy to be refilled to 100.
			energy = 0f;
		}
		genericTimer += FPStage.deltaTime;
		
		ApplyAttackForces();
		
		// The throw state ends only when the Throw animation completes.
		if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {
			if(onGround) {
				state = State_Ground;
			}
			else {
				SetPlayerAnimation("Jumping",0.5f,0.5f);
				state = State_InAir;
			}
		}
	}
	
	/// <summary>
	/// Moves in a straight line from jumpDiscStart to jumpDiscEnd over 10 time units, then hops off
	/// with 4 upward speed. With useSpecialItem set, the player arrives riding the bike.
	/// </summary>
	public void State_Carol_JumpDiscWarp() {
		genericTimer += FPStage.deltaTime;
		// Progress runs from 0 to 1 over 10 time units, for example 0.5 at genericTimer 5. The
		// clamp keeps the player from passing jumpDiscEnd on a long frame.
		float t = Mathf.Min(genericTimer / 10, 1);
		
		position.x = jumpDiscStart.x + (jumpDiscEnd.x - jumpDiscStart.x) * t;
		position.y = jumpDiscStart.y + (jumpDiscEnd.y - jumpDiscStart.y) * t;
		// Velocity is zeroed every frame so the straight-line motion owns the position and physics
		// adds nothing during the warp.
		velocity.x = 0;
		velocity.y = 0;
		onGround = false;
		SetPlayerAnimation("Rolling",0,0);
		
		if(t >= 1) {
			velocity.y = 4;
			// genericTimer is reset so the next state that uses it starts from 0.
			genericTimer = 0;
			state = State_InAir;
			
			if(useSpecialItem) {
				Action_Carol_MountBike();
			}
			
			SetPlayerAnimation("Jumping",0,0);
		}
	}
	
	/// <summary>
	/// The reverse of the swap State_KO does: stats and sounds come from swapCharacter, which then
	/// advances one step down the chain, and the bike animator replaces Carol's.
	/// </summary>
	private void Action_Carol_MountBike() {
		// Movement stats and sounds all come from swapCharacter before swapCharacter itself is
		// moved on. Reading them after that line would take the values from the wrong entry.
		characterID = swapCharacter.characterID;
		topSpeed = swapCharacter.topSpeed;
		acceleration = swapCharacter.acceleration;
		deceleration = swapCharacter.deceleration;
		airAceleration = swapCharacter.airAceleration;
		skidDeceleration = swapCharacter.skidDeceleration;
		skidThreshold = swapCharacter.skidThreshold;
		gravityStrength = swapCharacter.gravityStrength;
		jumpStrength = swapCharacter.jumpStrength;
		jumpRelease = swapCharacter.jumpRelease;
		climbingSpeed = swapCharacter.climbingSpeed;
		sfxJump = swapCharacter.sfxJump;
		sfxSkid = swapCharacter.sfxSkid;
		sfxIdle = swapCharacter.sfxIdle;
		sfxMove = swapCharacter.sfxMove;
		swapCharacter = swapCharacter.swapCharacter;
		animator.runtimeAnimatorController = FPResources.animator[FPResources.ANIMATOR_BIKECAROL];
		// Both item flags are cleared so no later warp mounts the bike a second time.
		hasSpecialItem = false;
		useSpecialItem = false;
		hasSwitchedAnimators = true;
		
		// The child sprite's own child sprite is hidden when the bike is mounted.
		if(childSprite != null) {
			childSprite.childSprite.enabled = false;
		}
	}
	#endregion
}
