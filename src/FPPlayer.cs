/*
 * Runs one player character as a state machine driven by the delegate `state`. Each Update reads
 * the buttons into `input`, runs the current state method, calls Process360Movement, then counts
 * the timers down and refills energy. State methods apply ground, air, gravity and water forces,
 * switch state when a clip ends, on landing or on input, and usually finish by calling the
 * per-character move dispatch, which may pick a new state in the same call. Damage enters through
 * Action_Hurt, which can turn a hit into a guard, knock the player back, or start the KO sequence
 * with its revive-by-button-presses rule. Many states share genericTimer and read it in their own
 * way, so code that enters a state sets it first.
 */
using UnityEngine;
using UnityEngine.Serialization;


    public partial class FPPlayer : FPBase360
    {
        /// <summary>
        /// Runs while guarding. When the guard clip reaches its end, the player goes to
        /// State_Ground if grounded (MILLA also gets Running or FightStance chosen here) or to
        /// State_InAir with Jumping started halfway. Until then, a jump press soft-jumps without
        /// leaving the guard. The standing "Guard" clip locks horizontal input, MILLA's energy is
        /// kept full, and in the air the usual air, gravity and water forces apply.
        /// </summary>
        public void State_Guard()
        {
            // Jump release cut: letting go of Jump while the flag is set caps upward speed at
            // jumpRelease. For example, velocity.y 9 with jumpRelease 4 becomes 4. The flag is
            // cleared first so the cut happens once per jump.
            if (!input.jumpHold && jumpReleaseFlag)
            {
                jumpReleaseFlag = false;
                if (velocity.y > jumpRelease)
                    velocity.y = jumpRelease;
            }

            // Max keeps both animators at normal speed or faster. A higher speed set by GuardRun
            // or GuardAir stays, for example 0.7 + |10| * 0.05 = 1.2.
            this.animator.speed = Mathf.Max(1f, animator.speed);

            if (childAnimator != null)
                childAnimator.speed = Mathf.Max(1f, childAnimator.speed);

            // normalizedTime reaching 1 on layer 0 means the guard clip has played through once;
            // until then the player stays in the guard.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                if (this.onGround)
                {
                    state = State_Ground;

                    // Only MILLA gets an animation picked here. Other characters keep the guard
                    // clip for this update and get Running, Walking or Idle from State_Ground on
                    // the next one.
                    if (characterID == FPCharacterID.MILLA && Mathf.Abs(groundVel) >= runThreshold)
                    {
                        SetPlayerAnimation("Running");
                        // After SetPlayerAnimation records "Running", the animator jumps straight
                        // to the loop section, so currentAnimation still reads "Running".
                        animator.Play("Running_Loop");
                    }
                    else if (characterID == FPCharacterID.MILLA && idleTimer < 0f)
                    {
                        // A negative idleTimer is the fight-stance hold that State_Ground counts
                        // up to 0.
                        SetPlayerAnimation("FightStance");
                    }
                }
                else
                {
                    SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                    state = State_InAir;
                }
            }

            if (this.onGround)
            {
                if (input.jumpPress)
                {
                    // Action_SoftJump leaves both the state and the clip alone, so the guard
                    // carries on in the air with GuardAir shown.
                    this.Action_SoftJump();
                    SetPlayerAnimation("GuardAir", 0.5f, 0.5f);
                }

                // Only the standing "Guard" clip clears left and right, so ApplyGroundForces only
                // decelerates. "GuardRun" keeps input and the run continues.
                if (currentAnimation == "Guard")
                {
                    input.left = false;
                    input.right = false;
                }

                if (characterID == FPCharacterID.MILLA)
                    energy = 100f;

                // angle follows groundAngle so the sprite lines up with the slope it stands on.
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
                    // Same water handling as State_Swimming: drag, an upward push of 0.3 per unit
                    // of deltaTime, and a fall cap of -4.5.
                    velocity.y += 0.3f * FPStage.deltaTime;
                    if (velocity.y < -4.5f)
                        velocity.y = -4.5f;
                }
            }
        }

        /// <summary>
        /// Absorbs a hit with the shield in place of health. While shieldHealth is above 1 it drops
        /// by one with the hit sound. At 1 or below it plays the break sound and sets shieldHealth
        /// to 0: 2 goes to 1, and the next hit breaks it. Pending knockback and damage are cleared
        /// so nothing else applies them, invincibility is raised to at least 30, and a ShieldHit
        /// effect is spawned that follows the player.
        /// </summary>
        public void Action_ShieldHurt()
        {
            if (this.shieldHealth > 1)
            {
                Action_PlaySoundUninterruptable(this.sfxShieldHit);
                this.shieldHealth--;
            }
            else
            {
                Action_PlaySoundUninterruptable(this.sfxShieldBreak);
                this.shieldHealth = 0;
            }

            this.hurtKnockbackX = 0f;
            this.hurtKnockbackY = 0f;
            this.healthDamage = 0f;
            // Max keeps a longer invincibility that is already running in place of cutting it down
            // to 30.
            this.invincibilityTime = Mathf.Max(this.invincibilityTime, 30f);

            ShieldHit shieldHit = FPStage.CreateStageObject(ShieldHit.classID, this.position.x, this.position.y) as ShieldHit;
            shieldHit.parentObject = this;
        }

        /// <summary>
        /// Applies the pending hit held in healthDamage, hurtKnockbackX and hurtKnockbackY, in a
        /// fixed order. A KO state ignores it. Invincibility drops the damage. EASY_GUARDING can
        /// turn the hit into a guard. Otherwise knockback and a hit clip are applied, the player
        /// enters State_KO or State_Hurt, and only then is health reduced.
        /// </summary>
        public void Action_Hurt()
        {
            // Returns without touching healthDamage or knockback, so they stay as they were.
            if (state == State_KO)
                return;

            // Only the damage is dropped here; the hurtKnockback values are left as set.
            if (this.invincibilityTime > 0f)
            {
                this.healthDamage = 0f;
                return;
            }

            // Auto-guard: this needs the guard cooldown (guardTime) to have run out and the player
            // to be in one of the listed free-moving states. Uppercut counts only when airborne
            // and Carol_Roll only when grounded. Any other state, such as Hurt, Guard or a dragon
            // boost, takes the hit.
            if (IsPowerupActive(FPPowerup.EASY_GUARDING) && this.guardTime <= 0f && (state == this.State_Ground || state == this.State_InAir || state == this.State_LookUp ||
                state == this.State_Crouching || state == this.State_Swimming || state == this.State_Lilac_Cyclone || (state == this.State_Lilac_Uppercut && !this.onGround) ||
                state == this.State_Lilac_DivekickPt2 || (state == this.State_Carol_Roll && this.onGround) || state == this.State_Milla_ShieldRelease || state == this.State_Milla_Dig || state == this.State_Milla_Float))
            {
                // A guard press is faked and the damage is zeroed before the character's move
                // dispatch runs. For LILAC the dispatch then takes its guard branch (guardTime <=
                // 0 and guardPress) as long as no other button chosen earlier in that method wins.
                this.input.guardPress = true;
                this.healthDamage = 0f;

                if (!this.onGround)
                {
                    switch (this.characterID)
                    {
                        case FPCharacterID.LILAC: this.Action_Lilac_AirMoves(); break;
                        case FPCharacterID.CAROL: this.Action_Carol_AirMoves(); break;
                        case FPCharacterID.BIKECAROL: this.Action_Carol_AirMoves(); break;
                        case FPCharacterID.MILLA: this.Action_Milla_AirMoves(); break;
                        case FPCharacterID.NEERA: this.Action_Neera_AirMoves(); break;
                    }
                }
                else
                {
                    switch (this.characterID)
                    {
                        case FPCharacterID.LILAC: this.Action_Lilac_GroundMoves(); break;
                        case FPCharacterID.CAROL: this.Action_Carol_GroundMoves(); break;
                        case FPCharacterID.BIKECAROL: this.Action_Carol_GroundMoves(); break;
                        case FPCharacterID.MILLA: this.Action_Milla_GroundMoves(); break;
                        case FPCharacterID.NEERA: this.Action_Neera_GroundMoves(); break;
                    }
                }

                // Leaves before the knockback and the health subtraction, so an auto-guarded hit
                // costs nothing.
                return;
            }

            // Knockback keeps 75% of the current speed and adds the hit's push, and vertical speed
            // also gets a hop of 2. For example, velocity (4, -2) with knockback (-3, 1) gives x =
            // 3 - 3 = 0 and y = -1.5 + 2 + 1 = 1.5.
            this.velocity.x = this.velocity.x * 0.75f + this.hurtKnockbackX;

            this.velocity.y = this.velocity.y * 0.75f + 2f + this.hurtKnockbackY;

            // With superArmor the hit clip is skipped and, further down, State_Hurt is not
            // entered, but the knockback and the damage still apply.
            if (!this.superArmor)
            {
                // Hit1 plays when the knockback pushes the player the way they face (hit from
                // behind); otherwise Hit2 plays.
                if ((this.direction == FPDirection.FACING_LEFT && this.hurtKnockbackX < 0f) || (this.direction == FPDirection.FACING_RIGHT && this.hurtKnockbackX > 0f))
                    SetPlayerAnimation("Hit1");
                else
                    SetPlayerAnimation("Hit2");
            }

            // A minimum horizontal speed of 2 applies when the result is between -1 and 1.
            // Continuing the example above, x = 0 with knockbackX -3 becomes -2; a knockbackX of 0
            // also gives -2.
            if (this.velocity.x < 1f && this.velocity.x > -1f)
            {
                if (this.hurtKnockbackX > 0f)
                    this.velocity.x = 2f;
                else
                    this.velocity.x = -2f;
            }

            // genericTimer is reset for State_Hurt's 20-unit count. Clearing onGround and
            // groundAngle makes the next state update take its air branch and start from an
            // upright ground angle.
            this.genericTimer = 0f;
            onGround = false;
            groundAngle = 0f;

            // health is tested before this hit's damage is taken off further down. So a KO starts
            // on a hit that lands while health is already at 0 or below. For example, health 1 and
            // damage 2 leaves the player in State_Hurt at -1.
            if (health <= 0f)
            {
                // hurtKnockbackX keeps the launch speed for State_KO's bounce. nextAttack becomes
                // the count of revive presses. genericTimer -20 starts State_KO's slow-motion
                // phase.
                this.hurtKnockbackX = this.velocity.x;
                this.hurtKnockbackY = 0f;
                this.nextAttack = 0;
                this.genericTimer = -20f;
                this.invincibilityTime = 200f;

                state = State_KO;
                // The KO launch is 8 upward and doubles the horizontal speed left by the
                // knockback, for example -2 becomes -4.
                this.velocity.y = 8f;
                this.velocity.x = this.velocity.x * 2f;

                Action_PlaySoundUninterruptable(this.sfxKO);
                Action_PlayVoice(this.vaKO);

                // On the last life, and only for the player the camera follows, the music fades
                // and the stage timer stops.
                if (this.lives == 0 && FPCamera.stageCamera.targetPlayer == this)
                {
                    FPAudio.FadeMusic();
                    FPStage.timeEnabled = false;
                }
            }
            else
            {
                // Knockback is cleared here so it is not applied again by a later call.
                this.hurtKnockbackX = 0f;
                this.hurtKnockbackY = 0f;

                if (!this.superArmor)
                {
                    state = State_Hurt;
                    Action_StopSound();
                }

                Action_PlaySoundUninterruptable(this.sfxHurt);

                // The hurt sound always plays. A hit voice plays only when the flash from an
                // earlier hit has ended, and any current voice is stopped first so voices do not
                // overlap.
                if (flashTime <= 0f)
                {
                    Action_StopVoice();
                    audioChannel[0].PlayOneShot(vaHit[Random.Range(0, vaHit.Length)]);
                }

                // 60 units of invincibility and flashing follow each normal hit; Max keeps a
                // longer invincibility that is already running.
                invincibilityTime = Mathf.Max(invincibilityTime, 60f);
                flashTime = 60f;
            }

            health -= healthDamage;

            // DOUBLE_DAMAGE takes the damage off a second time: damage 1 costs 2 health.
            if (IsPowerupActive(FPPowerup.DOUBLE_DAMAGE))
            {
                health -= healthDamage;
            }

            // Cleared so a later call does not take the same damage again.
            healthDamage = 0f;
        }

        /// <summary>
        /// Hit stun: horizontal input is cleared, so only deceleration and air drift from the
        /// knockback remain. genericTimer, zeroed by Action_Hurt, counts to 20, then the player
        /// returns to State_Ground or to State_InAir. In the air, Jumping starts at its end on the
        /// main animator and halfway on the child.
        /// </summary>
        public void State_Hurt()
        {
            input.left = false;
            input.right = false;

            if (this.onGround)
            {
                ApplyGroundForces();
            }
            else
            {
                ApplyAirForces();
                ApplyGravityForce();
            }

            this.genericTimer += FPStage.deltaTime;
            if (this.genericTimer >= 20f)
            {
                if (this.onGround)
                {
                    state = State_Ground;
                }
                else
                {
                    SetPlayerAnimation("Jumping", 1f, 0.5f);
                    state = State_InAir;
                }
            }
        }

        /// <summary>
        /// Holds the player motionless as a ball that is itself an attack, with at least 5 units of
        /// invincibility refreshed on every call. With velocity.x 15 the power is 3 + 2 = 5 and the
        /// knockback max(22.5, 4.5) = 22.5. With velocity.x 0 they are 3 and 4.5.
        /// </summary>
        public void State_Ball()
        {
            this.invincibilityTime = Mathf.Max(this.invincibilityTime, 5f);

            // Attack stats come from the speed the ball entered with; knockback x is negated when
            // facing left. The velocity is then held at zero.
            this.attackPower = 3f + Mathf.Abs(this.velocity.x / 7.5f);
            // The enemy hit by the ball gets 5 units of invincibility.
            this.attackEnemyInvTime = 5f;
            this.attackKnockback.x = Mathf.Max(Mathf.Abs(this.velocity.x * 1.5f), 4.5f);
            if (this.direction == FPDirection.FACING_LEFT)
                this.attackKnockback.x = -this.attackKnockback.x;
            this.velocity.x = 0f;
            this.velocity.y = 0f;
        }

        /// <summary>
        /// Runs the knocked-out player. A BIKECAROL first turns into the character held in
        /// swapCharacter and throws bike debris. Then the player falls with double gravity. While
        /// genericTimer is below -1 the game runs at quarter speed. On landing there is a rest of
        /// up to 10 units, then one bounce. When lives remain, eight button presses revive the
        /// player.
        /// </summary>
        public void State_KO()
        {
            if (this.characterID == FPCharacterID.BIKECAROL)
            {
                // Swap to regular Carol
                this.characterID = this.swapCharacter.characterID;
                this.topSpeed = this.swapCharacter.topSpeed;
                this.acceleration = this.swapCharacter.acceleration;
                this.deceleration = this.swapCharacter.deceleration;
                this.airAceleration = this.swapCharacter.airAceleration;
                this.skidDeceleration = this.swapCharacter.skidDeceleration;
                this.skidThreshold = this.swapCharacter.skidThreshold;
                this.gravityStrength = this.swapCharacter.gravityStrength;
                this.jumpStrength = this.swapCharacter.jumpStrength;
                this.jumpRelease = this.swapCharacter.jumpRelease;
                this.climbingSpeed = this.swapCharacter.climbingSpeed;
                this.sfxJump = this.swapCharacter.sfxJump;
                this.sfxSkid = this.swapCharacter.sfxSkid;
                this.sfxIdle = this.swapCharacter.sfxIdle;
                this.sfxMove = this.swapCharacter.sfxMove;
                this.swapCharacter = this.swapCharacter.swapCharacter;
                this.animator.runtimeAnimatorController = FPResources.animator[FPResources.ANIMATOR_CAROL];
                // The special item is lost on a KO; the same swap in State_Victory sets it to
                // true.
                this.hasSpecialItem = false;
                this.hasSwitchedAnimators = true;

                if (this.childSprite != null)
                    this.childSprite.childSprite.enabled = true;

                this.audioChannel[3].Stop();
                this.audioChannel[4].Stop();

                // debris from her ride being broken
                for (int i = 0; i < this.debrisSprites.Length; i++)
                {
                    Debris debris = FPStage.CreateStageObject(Debris.classID, this.position.x, this.position.y) as Debris;
                    debris.velocity.x = Random.Range(-8f, 8f) - 8f + (i + 0.5f) * (16f / this.debrisSprites.Length);
                    debris.velocity.y = Random.Range(8f, 20f) - Mathf.Abs(debris.velocity.x) * 0.75f;
                    debris.gravityStrength = -0.7f;
                    debris.debrisSprite = this.debrisSprites[i];
                    debris.playSound = true;
                }

                FPStage.CreateStageObject(Explosion.classID, this.position.x, this.position.y);
            }


            input.left = false;
            input.right = false;

            // Horizontal input is cleared, so on the ground ApplyGroundForces only decelerates the
            // slide. In the air gravity is applied twice per call, so the KO fall is twice as fast
            // as a normal one.
            if (onGround)
            {
                ApplyGroundForces();
                angle = groundAngle;
                SetPlayerAnimation("KO_Ground", 1f, 0.5f);
            }
            else
            {
                ApplyAirForces();
                ApplyGravityForce();
                ApplyGravityForce();
            }

            // genericTimer phases. Starting from -20, it counts up at quarter game speed until it
            // passes -1, which takes 19 units of deltaTime. It then holds at normal speed while
            // the player falls. On landing it is set to 1, and the range from 1 to 10 is the rest.
            if (this.genericTimer <= 0f)
            {
                if (this.genericTimer < -1f)
                {
                    this.genericTimer += FPStage.deltaTime;
                    FPStage.SetGameSpeed(0.25f);
                }
                else
                {
                    FPStage.SetGameSpeed(1f);
                }

                if (!onGround)
                {
                    SetPlayerAnimation("KO_Fall", 1f, 0.5f);
                }
                else
                {
                    // Setting the timer to 1 leaves the fall phase at once, so the dust and the
                    // reset to normal speed happen on a single landing.
                    this.genericTimer = 1f;
                    FPStage.SetGameSpeed(1f);

                    SetPlayerAnimation("KO_Ground", 1f, 0.5f);

                    // Five dust puffs sit 12 apart, from -24 to 24 across, 32 below the player,
                    // and follow the player.
                    for (int i = 0; i < 5; i++)
                    {
                        Dust dust = FPStage.CreateStageObject(Dust.classID, position.x, position.y) as Dust;
                        dust.parentObject = this;
                        dust.xOffset = -24f + i * 12f;
                        dust.yOffset = -32f;
                        dust.velocity = new Vector2(0f, 0f);
                        dust.scale = new Vector3(1f, 1f, 1f);
                    }
                }
            }
            else if (this.genericTimer > 0f && this.genericTimer < 10f)
            {
                this.genericTimer += FPStage.deltaTime;
            }
            else if (this.genericTimer >= 10f && this.genericTimer < 20f)
            {
                // Jumping the timer to 20 makes this bounce happen once. Later updates match no
                // timer branch, and on landing the ground branch above shows KO_Ground again.
                this.genericTimer = 20f;
                onGround = false;

                this.velocity.y = 6f;
                this.velocity.x = this.hurtKnockbackX;

                SetPlayerAnimation("KO_Bounce", 1f, 0.5f);
            }

            // Revive input is taken only after slow motion ends. Each press of any action button
            // counts in nextAttack, with a flash and at least 80 invincibility as feedback.
            // Presses count only with lives left, without NO_REVIVALS, and while the player is not
            // below the camera's lower boundary less half their height.
            if (this.genericTimer >= -1f)
            {
                if (this.lives > 0 && !IsPowerupActive(FPPowerup.NO_REVIVALS))
                {
                    if (this.input.jumpPress || this.input.attackPress || this.input.specialPress || this.input.guardPress)
                    {
                        if (position.y > FPCamera.stageCamera.newYboundaryB - halfHeight)
                        {
                            invincibilityTime = Mathf.Max(invincibilityTime, 80f);

                            if (this.onGround)
                            {
                                // Restarting KO_Ground from its first frame on each press shows
                                // that the press was counted.
                                this.animator.Play("KO_Ground", -1, 0f);
                            }

                            this.flashTime = 2f;
                            this.nextAttack++;
                        }
                    }
                }

                // The eighth counted press revives the player and spends one life.
                if (this.lives > 0 && this.nextAttack >= 8)
                {
                    if (this.onGround)
                        SetPlayerAnimation("KO_Recover");
                    else
                        SetPlayerAnimation("GuardAir");

                    this.nextAttack = 0;
                    this.lives--;

                    if (IsPowerupActive(FPPowerup.FULL_REVIVALS))
                    {
                        this.health = 4f;
                    }
                    else
                    {
                        // Without FULL_REVIVALS, health below 0 is raised to 0 and higher health
                        // is kept, for example -1.5 becomes 0. With FULL_REVIVALS it is set to 4.
                        this.health = Mathf.Max(this.health, 0f);
                    }

                    this.healthDamage = 0f;

                    // A CrystalBonus object playing HUD_Subtract is spawned for 40 units at the
                    // coordinates given in the call.
                    CrystalBonus crystalBonus = FPStage.CreateStageObject(CrystalBonus.classID, 292, -64) as CrystalBonus;
                    crystalBonus.animator.Play("HUD_Subtract");
                    crystalBonus.duration = 40f;

                    this.invincibilityTime = Mathf.Max(this.invincibilityTime, 300f);

                    // invincibilityTime is already at least 300 here, so flashTime ends up equal
                    // to it and the flashing lasts as long as the invincibility.
                    this.flashTime = Mathf.Max(this.invincibilityTime, 300f);
                    GuardFlash guardFlash = FPStage.CreateStageObject(GuardFlash.classID, this.position.x, this.position.y) as GuardFlash;
                    guardFlash.parentObject = this;

                    state = State_KO_Recover;

                    audioChannel[0].PlayOneShot(vaRevive[Random.Range(0, vaRevive.Length)]);
                }
            }
        }

        /// <summary>
        /// Holds the player still until the recovery clip has played through, then returns to
        /// State_Ground in the fight stance. Setting idleTimer to -fightStanceTime keeps
        /// FightStance until State_Ground counts it back up to 0.
        /// </summary>
        public void State_KO_Recover()
        {
            input.left = false;
            input.right = false;

            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                SetPlayerAnimation("FightStance");
                this.idleTimer = -this.fightStanceTime;
                state = State_Ground;
            }
        }

        /// <summary>
        /// Victory pose, run on every call of this state, with input locked, the sprite upright and
        /// at least 30 invincibility. A BIKECAROL dismounts first. A CarolJumpDisc playing Bike is
        /// launched 6 upward with hangTime 80, energy is emptied, and the player takes over the
        /// stats in swapCharacter while keeping the special item. On the ground the player faces
        /// right, the Victory clip starts once with a clear voice (except for MILLA), and the
        /// camera looks 60 higher for the player it follows.
        /// </summary>
        public void State_Victory()
        {
            input.left = false;
            input.right = false;
            angle = 0f;
            this.invincibilityTime = Mathf.Max(this.invincibilityTime, 30f);

            if (characterID == FPCharacterID.BIKECAROL)
            {
                CarolJumpDisc carolJumpDisc = FPStage.CreateStageObject(CarolJumpDisc.classID, position.x, position.y) as CarolJumpDisc;
                carolJumpDisc.animator.Play("Bike");
                carolJumpDisc.hangTime = 80f;
                carolJumpDisc.parentObject = this;
                carolJumpDisc.velocity.x = 0f;
                carolJumpDisc.velocity.y = 6f;

                this.energy = 0f;
                this.Action_PlaySoundUninterruptable(this.sfxBoostCharge);
                this.audioChannel[3].Stop();
                this.audioChannel[4].Stop();

                // Swap to regular Carol
                this.characterID = this.swapCharacter.characterID;
                this.topSpeed = this.swapCharacter.topSpeed;
                this.acceleration = this.swapCharacter.acceleration;
                this.deceleration = this.swapCharacter.deceleration;
                this.airAceleration = this.swapCharacter.airAceleration;
                this.skidDeceleration = this.swapCharacter.skidDeceleration;
                this.skidThreshold = this.swapCharacter.skidThreshold;
                this.gravityStrength = this.swapCharacter.gravityStrength;
                this.jumpStrength = this.swapCharacter.jumpStrength;
                this.jumpRelease = this.swapCharacter.jumpRelease;
                this.climbingSpeed = this.swapCharacter.climbingSpeed;
                this.sfxJump = this.swapCharacter.sfxJump;
                this.sfxSkid = this.swapCharacter.sfxSkid;
                this.sfxIdle = this.swapCharacter.sfxIdle;
                this.sfxMove = this.swapCharacter.sfxMove;
                this.swapCharacter = this.swapCharacter.swapCharacter;
                this.animator.runtimeAnimatorController = FPResources.animator[FPResources.ANIMATOR_CAROL];
                this.hasSpecialItem = true;
                this.hasSwitchedAnimators = true;

                if (this.childSprite != null)
                    this.childSprite.childSprite.enabled = true;
            }

            if (this.onGround)
            {
                this.direction = FPDirection.FACING_RIGHT;

                // The currentAnimation check makes the clip and the voice start once, not on every
                // update.
                if (this.currentAnimation != "Victory")
                {
                    SetPlayerAnimation("Victory");

                    if (characterID != FPCharacterID.MILLA)
                    {
                        Action_PlayVoice(this.vaClear[Random.Range(0, vaClear.Length)]);
                    }
                }

                // groundVel is zeroed and input is cleared, so ApplyGroundForces has nothing to
                // add and the player stands still.
                this.groundVel = 0f;
                this.ApplyGroundForces();

                if (FPCamera.stageCamera.targetPlayer == this)
                {
                    FPCamera.stageCamera.lookOffsetY = 60f;
                }
            }
            else
            {
                SetPlayerAnimation("Jumping");

                ApplyAirForces();
                ApplyGravityForce();
            }
        }

        /// <summary>
        /// Item-get sequence timed by genericTimer, which counts on from whatever value it holds
        /// when the state starts. Up to 30 the player idles. Past 30 the ItemGet clip, sound 10 and
        /// a right-facing turn start once. Between 60 and 70 a voice plays. Past 110 the timer is
        /// reset to 0 and the player returns to State_Ground. In the air the player falls with
        /// Jumping shown.
        /// </summary>
        public void State_ItemGet()
        {
            input.left = false;
            input.right = false;
            this.invincibilityTime = Mathf.Max(this.invincibilityTime, 5f);

            if (FPCamera.stageCamera.targetPlayer == this)
            {
                FPCamera.stageCamera.lookOffsetY = 60f;
            }

            if (this.onGround)
            {
                if (this.genericTimer <= 30f)
                {
                    SetPlayerAnimation("Idle");
                }
                else if (this.genericTimer > 30f && this.currentAnimation != "ItemGet")
                {
                    SetPlayerAnimation("ItemGet");
                    FPAudio.PlaySfx(10);
                    this.direction = FPDirection.FACING_RIGHT;
                }

                this.groundVel = 0f;
                this.ApplyGroundForces();
            }
            else
            {
                SetPlayerAnimation("Jumping");

                ApplyAirForces();
                ApplyGravityForce();
            }

            genericTimer += FPStage.deltaTime;

            if (genericTimer > 110f)
            {
                genericTimer = 0f;
                state = State_Ground;
            }
            else if (genericTimer > 60f && genericTimer < 70f)
            {
                // Skipping 10 ahead leaves the 60–70 window at once, so the voice plays once. With
                // a deltaTime of 1, 61 becomes 71, and the state ends when the timer first goes
                // past 110.
                genericTimer += 10f;
                Action_PlayVoiceArray("ItemGet");
            }
        }

        /// <summary>
        /// LILAC's ground actions, called at the end of the ground states and by the auto-guard in
        /// Action_Hurt. boostCount resets on the ground. The checks are not exclusive: a dragon
        /// boost chosen first can be replaced by an attack chosen in the same call, while
        /// down+attack and guard exclude each other.
        /// </summary>
        public void Action_Lilac_GroundMoves()
        {
            boostCount = 0;

            // Only a full bar starts a dragon boost. Update caps energy at exactly 100, and a
            // launch empties it. specialAttackDirection 2 is replaced by the first aim step in
            // State_Lilac_DragonBoostPt1.
            if (this.input.specialHold && state != State_Lilac_DragonBoostPt2 && this.energy == 100f)
            {
                genericTimer = 0f;
                specialAttackDirection = 2;
                state = State_Lilac_DragonBoostPt1;

                Action_PlaySoundUninterruptable(this.sfxBoostCharge);
            }

            // A plain attack press starts an uppercut with up held, or else a combo hit. An attack
            // made while already in State_Lilac_HairWhip is left to that state's combo check.
            if (this.input.attackPress && !this.input.down && !this.input.jumpPress)
            {
                genericTimer = 0f;
                idleTimer = -this.fightStanceTime;

                if (this.input.up)
                {
                    SetPlayerAnimation("Uppercut");
                    state = State_Lilac_Uppercut;
                    Action_StopSound();
                    Action_PlayVoiceArray("HardAttack");
                }
                else if (state != this.State_Lilac_HairWhip)
                {
                    // Below 4 speed the HairWhip chain plays: nextAttack 2 gives HairWhip2, 3
                    // gives HairWhip3, and any other value restarts at HairWhip1 and sets it to 2.
                    // So the hits run 1, 2, 3, 1, ... At 4 or faster the same count drives
                    // AirAttack, AirAttack2 and AirAttack3.
                    if (Mathf.Abs(this.groundVel) < 4f)
                    {
                        if (this.nextAttack > 1 && this.nextAttack < 4)
                        {
                            SetPlayerAnimation("HairWhip" + this.nextAttack);
                            this.nextAttack++;
                        }
                        else
                        {
                            SetPlayerAnimation("HairWhip1");
                            this.nextAttack = 2;
                        }
                    }
                    else
                    {
                        if (this.nextAttack > 1 && this.nextAttack < 4)
                        {
                            SetPlayerAnimation("AirAttack" + this.nextAttack);
                            this.nextAttack++;
                        }
                        else
                        {
                            SetPlayerAnimation("AirAttack");
                            this.nextAttack = 2;
                        }

                        // The speed is set after SetPlayerAnimation has reset it to 1, and it
                        // scales with horizontal speed but never drops below 1. velocity.x 8 gives
                        // 0.7 + 0.4 = 1.1, while velocity.x 4 gives 0.9, raised to 1.
                        animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                        this.childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                    }

                    state = State_Lilac_HairWhip;
                    this.combo = false;
                    Action_StopSound();
                }
            }

            // Down+attack either starts a ground cyclone when moving faster than 1, or a crouch
            // attack from State_Crouching. A player standing still with down held is already set
            // to State_Crouching by State_Ground before this runs, so the crouch attack starts on
            // the same update.
            if (this.input.down && this.input.attackPress)
            {
                if (Mathf.Abs(this.groundVel) > 1f && state != this.State_Lilac_Cyclone) // we aren't slowed down to attack
                {
                    genericTimer = 0f;
                    SetPlayerAnimation("Cyclone");
                    state = State_Lilac_Cyclone;
                    attackStats = this.AttackStats_Cyclone;
                    Action_PlaySound(this.sfxCyclone);

                    // voiceTimer limits the SpecialA voice to once per 600 units, counted down in
                    // Update.
                    if (this.voiceTimer <= 0f)
                    {
                        this.voiceTimer = 600f;
                        Action_PlayVoiceArray("SpecialA");
                    }
                }
                else if (state == this.State_Crouching)
                {
                    SetPlayerAnimation("CrouchAttack");

                    state = State_Lilac_HairWhip;
                    this.combo = false;
                    idleTimer = -this.fightStanceTime;
                    // genericTimer -20 is the crouch attack's length; State_Lilac_HairWhip counts
                    // it up to 0 and then returns to the crouch.
                    genericTimer = -20f;
                    Action_PlayVoiceArray("Attack");
                }
            }
            else if (this.guardTime <= 0f && this.input.guardPress)
            {
                if (Mathf.Abs(this.groundVel) < 3f)
                {
                    SetPlayerAnimation("Guard");
                    this.idleTimer = Mathf.Min(this.idleTimer, 0f);
                    this.groundVel = 0f;
                }
                else
                {
                    SetPlayerAnimation("GuardRun");
                    animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                    this.childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                }

                Action_Guard();
                GuardFlash guardFlash = FPStage.CreateStageObject(GuardFlash.classID, this.position.x, this.position.y) as GuardFlash;
                guardFlash.parentObject = this;

                Action_StopSound();
                FPAudio.PlaySfx(this.sfxGuard);
            }
            else if (this.currentAnimation != "Cyclone")
            {
                childSprite.angle = 0f;
                childSprite.xOffset = 0f;
                childSprite.yOffset = 0f;
            }
        }

        /// <summary>
        /// LILAC's air actions, called at the end of the air states, by the uppercut and by the
        /// auto-guard. The else-if chain picks at most one action per call, in this order of
        /// priority: dive kick, jump-cyclone, dragon boost, attack, guard, sprite reset.
        /// </summary>
        public void Action_Lilac_AirMoves()
        {
            if (this.input.down && this.input.attackPress && state != this.State_Lilac_DivekickPt2)
            {
                this.genericTimer = 0f;
                state = State_Lilac_DivekickPt1;
                this.Action_PlaySoundUninterruptable(this.sfxDivekick1);
            }
            else if (this.input.jumpPress)
            {
                // Down+jump zeroes vertical speed for a hovering cyclone. Otherwise, during a
                // rising jump, the release cut is applied first: the uppercut instead keeps up to
                // jumpStrength - 2, for example min(9, 8) = 8 with jumpStrength 10. Either way the
                // player then rises at least 5: velocity.y 9 with jumpRelease 4 becomes 4, then 5.
                if (this.input.down)
                {
                    velocity.y = 0f;
                }
                else if (this.jumpReleaseFlag)
                {
                    this.jumpReleaseFlag = false;

                    if (velocity.y > jumpRelease)
                    {
                        if (state == this.State_Lilac_Uppercut)
                        {
                            velocity.y = Mathf.Min(velocity.y, jumpStrength - 2f);
                        }
                        else
                        {
                            velocity.y = jumpRelease;
                        }
                    }

                    velocity.y = Mathf.Max(velocity.y, 5f);
                }
                else
                {
                    velocity.y = Mathf.Max(velocity.y, 5f);
                }

                this.genericTimer = 0f;
                SetPlayerAnimation("Cyclone");
                state = State_Lilac_Cyclone;
                // jumpAbilityFlag is set by the air cyclone and the air uppercut, and it is
                // cleared on landing and in the ground states.
                this.jumpAbilityFlag = true;
                this.attackStats = this.AttackStats_Cyclone;
                Action_PlaySound(this.sfxCyclone);

                if (this.voiceTimer <= 0f)
                {
                    this.voiceTimer = 600f;
                    Action_PlayVoiceArray("SpecialA");
                }
            }
            else if (this.input.specialHold && state != this.State_Lilac_DragonBoostPt2 && this.energy == 100f)
            {
                // An air boost halves horizontal speed and quarters vertical speed before the
                // charge, for example (6, -8) becomes (3, -2). boostCount counts air boosts and is
                // reset by the ground moves.
                this.velocity.x = this.velocity.x * 0.5f;
                this.velocity.y = this.velocity.y * 0.25f;

                this.genericTimer = 0f;
                specialAttackDirection = 2;
                this.boostCount++;
                state = State_Lilac_DragonBoostPt1;
                Action_PlaySoundUninterruptable(this.sfxBoostCharge);
            }
            else if (this.input.attackPress)
            {
                if (input.up)
                {
                    SetPlayerAnimation("Uppercut");
                    state = State_Lilac_Uppercut;
                    // The air uppercut sets the sprite upright at once in place of waiting for
                    // RotatePlayerUpright.
                    angle = 0f;
                    this.jumpAbilityFlag = true;
                    Action_StopSound();
                    Action_PlayVoiceArray("HardAttack");
                }
                else if (state != this.State_Lilac_HairWhip)
                {
                    this.genericTimer = 0f;
                    this.idleTimer = -this.fightStanceTime;

                    // Same three-step chain as on the ground, using the AirAttack clips. For
                    // example nextAttack 3 plays AirAttack3 and moves to 4, so the next hit
                    // restarts at AirAttack.
                    if (this.nextAttack > 1 && this.nextAttack < 4)
                    {
                        SetPlayerAnimation("AirAttack" + this.nextAttack);
                        this.nextAttack++;
                    }
                    else
                    {
                        SetPlayerAnimation("AirAttack");
                        this.nextAttack = 2;
                    }

                    animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                    this.childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                    state = State_Lilac_HairWhip;
                    this.combo = false;
                    Action_StopSound();
                }
            }
            else if (this.guardTime <= 0f && input.guardPress)
            {
                // An air guard keeps the player's speed; its clip speed scales with horizontal
                // speed like the moving attacks.
                SetPlayerAnimation("GuardAir");
                animator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));
                childAnimator.speed = Mathf.Max(1f, 0.7f + Mathf.Abs(velocity.x * 0.05f));

                Action_Guard();
                GuardFlash guardFlash = FPStage.CreateStageObject(GuardFlash.classID, this.position.x, this.position.y) as GuardFlash;
                guardFlash.parentObject = this;
                Action_StopSound();
                FPAudio.PlaySfx(this.sfxGuard);
            }
            else if (this.currentAnimation != "Cyclone")
            {
                childSprite.angle = 0f;
                childSprite.xOffset = 0f;
                childSprite.yOffset = 0f;
            }
        }

        // Object type id, shared by every player. It starts at -1 (no class) so that objects
        // looking for players before one has registered find none.
        public static int classID = -1;

        // Character and inspector stats (set by the scene).
        public FPCharacterID characterID;
        /// <summary>
        /// Character whose moves, sounds and own swapCharacter are copied in when a BIKECAROL is
        /// knocked out or wins.
        /// </summary>
        public FPPlayer swapCharacter;
        public float topSpeed;
        public float acceleration;
        public float deceleration;
        public float airAceleration;
        public float skidDeceleration;
        public float skidThreshold;
        public float gravityStrength;
        public float jumpStrength;
        public float jumpRelease;
        public float climbingSpeed;
        /// <summary>
        /// |groundVel| at or above this shows Running and picks MILLA's run after a guard.
        /// </summary>
        public float runThreshold;
        /// <summary>
        /// Length of the fight-stance hold: idleTimer is set to its negative after attacks and
        /// recovery.
        /// </summary>
        public float fightStanceTime;
        /// <summary>
        /// Refreshed from the position at the start of every Update, before the state runs.
        /// </summary>
        public float effectSpawnX;
        public float effectSpawnY;
        public FPHitBox hbTouch;
        public bool useRotation;

        // Health and resources.
        public float health;
        /// <summary>
        /// Damage waiting to be applied. Action_Hurt subtracts it, twice with DOUBLE_DAMAGE, and
        /// clears it; guards and invincibility clear it without subtracting.
        /// </summary>
        public float healthDamage;
        /// <summary>
        /// Ranges from 0 to 100, refilled in Update. LILAC's dragon boost needs exactly 100 and
        /// empties it, and MILLA's guard holds it at 100.
        /// </summary>
        public float energy;
        public float millaCubeEnergy;
        /// <summary>
        /// Each revive spends one. When it reaches 0, KO input is no longer counted, and the KO of
        /// the player the camera follows stops the music and the stage timer.
        /// </summary>
        public int lives;
        public int shieldHealth;
        /// <summary>
        /// An empty array by default, so IsPowerupActive returns false for every power-up until
        /// some are set.
        /// </summary>
        public FPPowerup[] powerups = new FPPowerup[0];

        // Running state.
        public FPPlayerInput input;
        /// <summary>
        /// Points at the attack's stats. Cyclone moves set it to AttackStats_Cyclone.
        /// </summary>
        public FPObjectState attackStats;
        /// <summary>
        /// Name last passed to SetPlayerAnimation, compared by it and by states that wait for a
        /// given clip.
        /// </summary>
        public string currentAnimation = string.Empty;
        /// <summary>
        /// Shared timer that each state reads in its own way: KO phases, Hurt's 20, ItemGet's
        /// timeline, divekick's 10, boost's 30, the crouch attack's countdown from -20. Code that
        /// enters a state sets it.
        /// </summary>
        public float genericTimer;
        /// <summary>
        /// Counts up while standing idle; a negative value holds FightStance.
        /// </summary>
        public float idleTimer;
        /// <summary>
        /// invincibilityTime, flashTime, guardTime and voiceTimer are each counted down to 0 by
        /// Update after the state has run.
        /// </summary>
        public float invincibilityTime;
        public float flashTime;
        public float guardTime;
        public float voiceTimer;
        public float pushTimer;
        /// <summary>
        /// Knockback of the pending hit, read by Action_Hurt. During a KO, hurtKnockbackX keeps the
        /// speed that State_KO uses for the bounce.
        /// </summary>
        public float hurtKnockbackX;
        public float hurtKnockbackY;
        public float attackPower;
        public float attackEnemyInvTime;
        public Vector2 attackKnockback;
        /// <summary>
        /// Dragon boost aim in degrees (0, ±45, ±90), mirrored for a left-facing player at launch.
        /// </summary>
        public float specialAttackDirection;
        /// <summary>
        /// Next step of LILAC's hit chain (2 or 3 continue, anything else restarts). During a KO it
        /// counts revive presses instead.
        /// </summary>
        public int nextAttack;
        public int boostCount;
        public bool combo;
        public bool inWater;
        /// <summary>
        /// Set by each jump and cleared once the release cut has been applied or offered.
        /// </summary>
        public bool jumpReleaseFlag;
        public bool jumpAbilityFlag;
        public bool superArmor;
        public bool hasSpecialItem;
        public bool useSpecialItem;
        public bool hasSwitchedAnimators;
        public Vector2 jumpDiscStart;
        public Vector2 jumpDiscEnd;

        // Sprites, animators and audio.
        public Animator animator;
        public Animator childAnimator;
        public FPChildSprite childSprite;
        public Sprite[] debrisSprites;
        /// <summary>
        /// Channel 0 carries voices, 1 the interruptible sound, and 2 overlapping one-shots; 3 and
        /// 4 are stopped when a BIKECAROL swaps.
        /// </summary>
        public AudioSource[] audioChannel;

        public AudioClip sfxJump;
        public AudioClip sfxSkid;
        public AudioClip sfxIdle;
        public AudioClip sfxMove;
        public AudioClip sfxGuard;
        public AudioClip sfxHurt;
        public AudioClip sfxKO;
        public AudioClip sfxShieldHit;
        public AudioClip sfxShieldBreak;
        public AudioClip sfxBoostCharge;
        public AudioClip sfxBoostLaunch;
        public AudioClip sfxCyclone;
        public AudioClip sfxDivekick1;
        public AudioClip sfxPounce;
        public AudioClip sfxRolling;
        public AudioClip sfxWallCling;

        public AudioClip vaKO;
        public AudioClip[] vaAttack;
        public AudioClip[] vaHardAttack;
        public AudioClip[] vaItemGet;
        public AudioClip[] vaSpecialA;
        public AudioClip[] vaSpecialB;
        public AudioClip[] vaHit;
        public AudioClip[] vaRevive;
        public AudioClip[] vaClear;

        /// <summary>
        /// Registers the player type with the stage and stores the id in the shared classID, so
        /// every player overwrites it with the result of its own registration. The first player to
        /// start becomes the camera's target. A null state becomes State_InAir, because Update
        /// calls state() directly and would throw on null.
        /// </summary>
        public void Start()
        {
            base.Start();
            classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, FPObjectType.NEUTRAL);
            this.objectID = classID;

            if (FPCamera.stageCamera.targetPlayer == null)
                FPCamera.stageCamera.targetPlayer = this;

            if (state == null)
                state = State_InAir;
        }

        /// <summary>
        /// The order within a frame matters. Input is read first, so states see this frame's
        /// presses. The state runs before Process360Movement, so the velocity it sets is used the
        /// same frame. Timers tick last, so a value a state sets, such as guardTime 30, already
        /// loses one step this frame.
        /// </summary>
        public void Update()
        {
            // GetButtonDown is true only on the frame the button goes down, and GetButton while it
            // is held. States that clear input.left and input.right affect only the current frame,
            // because the input is read again here.
            this.input.up = Input.GetButton("Up");
            this.input.down = Input.GetButton("Down");
            this.input.left = Input.GetButton("Left");
            this.input.right = Input.GetButton("Right");
            this.input.jumpPress = Input.GetButtonDown("Jump");
            this.input.jumpHold = Input.GetButton("Jump");
            this.input.attackPress = Input.GetButtonDown("Attack");
            this.input.attackHold = Input.GetButton("Attack");
            this.input.specialPress = Input.GetButtonDown("Special");
            this.input.specialHold = Input.GetButton("Special");
            this.input.guardPress = Input.GetButtonDown("Guard");
            this.input.guardHold = Input.GetButton("Guard");
            this.effectSpawnX = this.position.x;
            this.effectSpawnY = this.position.y;

            state();
            this.Process360Movement();

            // Each timer drops by deltaTime and stops at 0: invincibility 0.5 with a deltaTime of
            // 1 becomes 0, not -0.5.
            this.invincibilityTime = Mathf.Max(this.invincibilityTime - FPStage.deltaTime, 0f);
            this.flashTime = Mathf.Max(this.flashTime - FPStage.deltaTime, 0f);
            this.guardTime = Mathf.Max(this.guardTime - FPStage.deltaTime, 0f);
            this.voiceTimer = Mathf.Max(this.voiceTimer - FPStage.deltaTime, 0f);

            // Energy and Milla's cube energy refill at 0.5 per frame, so an empty bar is full again
            // after 200 frames.
            this.energy = Mathf.Min(this.energy + 0.5f * FPStage.deltaTime, 100f);
            this.millaCubeEnergy = Mathf.Min(this.millaCubeEnergy + 0.5f * FPStage.deltaTime, 100f);
        }

        // Plays an animation only when it is not the current one; clearing currentAnimation
        // forces a restart. A new animation starts at normal speed (callers that want another
        // speed set it afterwards), so a slowed clip such as Digging does not slow the next one.
        public void SetPlayerAnimation(string name, float start = 0f, float childStart = 0f)
        {
            // An early return keeps a looping clip running when states ask for it on every update.
            if (this.currentAnimation == name)
                return;

            this.currentAnimation = name;
            this.animator.speed = 1f;
            // Layer -1 tells Unity's Animator.Play to use the first layer that has a state of this
            // name; start is the normalized time to begin at, so 0.5 starts halfway.
            this.animator.Play(name, -1, start);

            // The child animator is optional and is started on the same clip name at its own start
            // time.
            if (this.childAnimator != null)
            {
                this.childAnimator.speed = 1f;
                this.childAnimator.Play(name, -1, childStart);
            }
        }

        /// <summary>
        /// Changes groundVel from left and right input and sets the facing. Pressing against motion
        /// faster than skidThreshold applies skidDeceleration without a clamp: -2.5 with 1 becomes
        /// -1.5, and -0.5 with 1 would become 0.5. Otherwise speed grows by acceleration up to
        /// topSpeed, for example 5.8 + 0.5 becomes 6 with topSpeed 6. Speed already above topSpeed
        /// is kept. With no input, deceleration brings speed toward 0 without crossing it.
        /// </summary>
        public void ApplyGroundForces()
        {
            if (this.input.right)
            {
                this.direction = FPDirection.FACING_RIGHT;
                if (this.groundVel < -this.skidThreshold)
                    this.groundVel += this.skidDeceleration * FPStage.deltaTime;
                else if (this.groundVel < this.topSpeed)
                    this.groundVel = Mathf.Min(this.groundVel + this.acceleration * FPStage.deltaTime, this.topSpeed);
            }
            else if (this.input.left)
            {
                this.direction = FPDirection.FACING_LEFT;
                if (this.groundVel > this.skidThreshold)
                    this.groundVel -= this.skidDeceleration * FPStage.deltaTime;
                else if (this.groundVel > -this.topSpeed)
                    this.groundVel = Mathf.Max(this.groundVel - this.acceleration * FPStage.deltaTime, -this.topSpeed);
            }
            else if (this.groundVel > 0f)
            {
                this.groundVel = Mathf.Max(this.groundVel - this.deceleration * FPStage.deltaTime, 0f);
            }
            else if (this.groundVel < 0f)
            {
                this.groundVel = Mathf.Min(this.groundVel + this.deceleration * FPStage.deltaTime, 0f);
            }
        }

        /// <summary>
        /// Air control changes only velocity.x and the facing. It accelerates up to topSpeed, keeps
        /// speed that is already above it, and adds no drag when there is no input.
        /// </summary>
        public void ApplyAirForces()
        {
            if (this.input.right)
            {
                this.direction = FPDirection.FACING_RIGHT;
                if (this.velocity.x < this.topSpeed)
                    this.velocity.x = Mathf.Min(this.velocity.x + this.airAceleration * FPStage.deltaTime, this.topSpeed);
            }
            else if (this.input.left)
            {
                this.direction = FPDirection.FACING_LEFT;
                if (this.velocity.x > -this.topSpeed)
                    this.velocity.x = Mathf.Max(this.velocity.x - this.airAceleration * FPStage.deltaTime, -this.topSpeed);
            }
        }

        // gravityStrength is negative; the fall speed is capped at 24.
        public void ApplyGravityForce()
        {
            // For example, -23.8 with a gravityStrength of -0.4 gives -24.2, which is capped to
            // -24.
            this.velocity.y = Mathf.Max(this.velocity.y + this.gravityStrength * FPStage.deltaTime, -24f);
        }

        // Water keeps 95% of the speed per frame.
        public void ApplyWaterForces()
        {
            // Raising 0.95 to the power of deltaTime keeps the per-frame rate for uneven steps: a
            // deltaTime of 2 keeps 0.9025.
            float keep = Mathf.Pow(0.95f, FPStage.deltaTime);
            this.velocity.x = this.velocity.x * keep;
            this.velocity.y = this.velocity.y * keep;
        }

        // Turns back toward upright by 5 degrees per frame.
        public void RotatePlayerUpright()
        {
            if (this.angle > 0f)
                this.angle = Mathf.Max(this.angle - 5f * FPStage.deltaTime, 0f);
            else if (this.angle < 0f)
                this.angle = Mathf.Min(this.angle + 5f * FPStage.deltaTime, 0f);
        }

        // The forces of an attack state, as the given attack states apply them: on the ground a
        // jump press soft-jumps, else ground forces; in the air, air forces, gravity, the jump
        // release cut and water.
        private void ApplyAttackForces()
        {
            if (this.onGround)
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

                // Touching ground clears the air-ability flag, as in State_Ground.
                this.jumpAbilityFlag = false;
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
                        velocity.y = jumpRelease;
                }

                if (inWater)
                {
                    ApplyWaterForces();
                    velocity.y += 0.3f * FPStage.deltaTime;
                    if (velocity.y < -4.5f)
                        velocity.y = -4.5f;
                }
            }
        }

        /// <summary>
        /// A full jump: soft jump, then the Jumping clip and State_InAir.
        /// </summary>
        public void Action_Jump()
        {
            this.Action_SoftJump();
            SetPlayerAnimation("Jumping");
            state = State_InAir;
        }

        // A jump that keeps the current animation and state.
        public void Action_SoftJump()
        {
            this.onGround = false;
            // Horizontal ground speed becomes the jump's horizontal speed, and the flag allows one
            // release cut.
            this.velocity.x = this.groundVel;
            this.velocity.y = this.jumpStrength;
            this.jumpReleaseFlag = true;
            Action_PlaySoundUninterruptable(this.sfxJump);
        }

        /// <summary>
        /// Enters State_Guard and starts the 30-unit cooldown that every guard branch checks
        /// (guardTime &lt;= 0). With NO_GUARDING the state and the cooldown still apply, but no
        /// flash or invincibility is given.
        /// </summary>
        public void Action_Guard()
        {
            state = State_Guard;
            this.guardTime = 30f;

            if (!IsPowerupActive(FPPowerup.NO_GUARDING))
            {
                this.flashTime = 15f;
                this.invincibilityTime = Mathf.Max(this.invincibilityTime, 15f);
            }
        }

        /// <summary>
        /// Linear scan of powerups; a power-up that is listed twice still gives true.
        /// </summary>
        public bool IsPowerupActive(FPPowerup powerup)
        {
            for (int i = 0; i < this.powerups.Length; i++)
            {
                if (this.powerups[i] == powerup)
                    return true;
            }

            return false;
        }

        // Channel 1 plays one sound at a time and does not restart a sound that is still playing.
        public void Action_PlaySound(AudioClip clip)
        {
            if (this.audioChannel[1].clip == clip && this.audioChannel[1].isPlaying)
                return;

            this.audioChannel[1].clip = clip;
            this.audioChannel[1].Play();
        }

        /// <summary>
        /// PlayOneShot on channel 2 lets sounds overlap without cutting each other off.
        /// </summary>
        public void Action_PlaySoundUninterruptable(AudioClip clip)
        {
            this.audioChannel[2].PlayOneShot(clip);
        }

        /// <summary>
        /// Stops only channel 1; one-shots on channel 2 and voices keep playing.
        /// </summary>
        public void Action_StopSound()
        {
            this.audioChannel[1].Stop();
        }

        /// <summary>
        /// The current voice is stopped first, so voices never overlap.
        /// </summary>
        public void Action_PlayVoice(AudioClip clip)
        {
            this.audioChannel[0].Stop();
            this.audioChannel[0].PlayOneShot(clip);
        }

        // Plays a random clip of the va<name> array.
        public void Action_PlayVoiceArray(string name)
        {
            // Unknown names and null or empty arrays play nothing.
            AudioClip[] clips = null;

            switch (name)
            {
                case "Attack": clips = this.vaAttack; break;
                case "HardAttack": clips = this.vaHardAttack; break;
                case "ItemGet": clips = this.vaItemGet; break;
                case "SpecialA": clips = this.vaSpecialA; break;
            }

            if (clips != null && clips.Length > 0)
                Action_PlayVoice(clips[Random.Range(0, clips.Length)]);
        }

        public void Action_StopVoice()
        {
            this.audioChannel[0].Stop();
        }

        /// <summary>
        /// Sends the ground-move call to the character's own method; a characterID not listed here
        /// does nothing.
        /// </summary>
        private void Action_CharacterGroundMoves()
        {
            switch (this.characterID)
            {
                case FPCharacterID.LILAC: this.Action_Lilac_GroundMoves(); break;
                case FPCharacterID.CAROL: this.Action_Carol_GroundMoves(); break;
                case FPCharacterID.BIKECAROL: this.Action_Carol_GroundMoves(); break;
                case FPCharacterID.MILLA: this.Action_Milla_GroundMoves(); break;
                case FPCharacterID.NEERA: this.Action_Neera_GroundMoves(); break;
            }
        }

        /// <summary>
        /// Same dispatch for air moves; any other characterID does nothing.
        /// </summary>
        private void Action_CharacterAirMoves()
        {
            switch (this.characterID)
            {
                case FPCharacterID.LILAC: this.Action_Lilac_AirMoves(); break;
                case FPCharacterID.CAROL: this.Action_Carol_AirMoves(); break;
                case FPCharacterID.BIKECAROL: this.Action_Carol_AirMoves(); break;
                case FPCharacterID.MILLA: this.Action_Milla_AirMoves(); break;
                case FPCharacterID.NEERA: this.Action_Neera_AirMoves(); break;
            }
        }

        // Lands from the air: control returns on the ground.
        private void Action_Land()
        {
            // Landing also clears the air-ability flag and picks Running or Idle from groundVel:
            // with runThreshold 6, a landing at 7 shows Running.
            state = State_Ground;
            this.jumpAbilityFlag = false;

            if (Mathf.Abs(this.groundVel) >= this.runThreshold)
                SetPlayerAnimation("Running");
            else
                SetPlayerAnimation("Idle");
        }

        /// <summary>
        /// Normal ground control. Losing ground moves to State_InAir, and a jump press jumps; both
        /// return before the character moves. Otherwise forces, slope angle and a walk or run clip
        /// are applied, down or up may switch to crouch or look-up, and the character moves run
        /// last, so they can replace any state chosen above.
        /// </summary>
        public void State_Ground()
        {
            if (!this.onGround)
            {
                SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                state = State_InAir;
                return;
            }

            if (this.input.jumpPress)
            {
                Action_Jump();
                return;
            }

            ApplyGroundForces();
            angle = groundAngle;
            this.jumpAbilityFlag = false;

            if (Mathf.Abs(this.groundVel) >= this.runThreshold)
            {
                SetPlayerAnimation("Running");
            }
            else if (Mathf.Abs(this.groundVel) > 0f)
            {
                SetPlayerAnimation("Walking");
            }
            else
            {
                // A negative idleTimer (set by attacks) holds the fight stance until it reaches 0.
                this.idleTimer += FPStage.deltaTime;
                if (this.idleTimer < 0f)
                    SetPlayerAnimation("FightStance");
                else
                    SetPlayerAnimation("Idle");
            }

            // Down takes priority over up. A crouch needs a speed of 3 or less, while looking up
            // needs groundVel to be exactly 0.
            if (this.input.down && Mathf.Abs(this.groundVel) <= 3f)
            {
                SetPlayerAnimation("Crouching");
                state = State_Crouching;
            }
            else if (this.input.up && this.groundVel == 0f)
            {
                SetPlayerAnimation("LookUp");
                state = State_LookUp;
            }

            Action_CharacterGroundMoves();
        }

        /// <summary>
        /// Normal air control. Landing hands over to Action_Land and returns. Otherwise air forces,
        /// gravity, the upright turn and the release cut apply, and being in water switches to
        /// State_Swimming on this update. The air moves still run afterwards and can replace that
        /// state.
        /// </summary>
        public void State_InAir()
        {
            if (this.onGround)
            {
                Action_Land();
                return;
            }

            ApplyAirForces();
            ApplyGravityForce();
            RotatePlayerUpright();

            if (!input.jumpHold && jumpReleaseFlag)
            {
                jumpReleaseFlag = false;
                if (velocity.y > jumpRelease)
                    velocity.y = jumpRelease;
            }

            if (inWater)
            {
                ApplyWaterForces();
                velocity.y += 0.3f * FPStage.deltaTime;
                if (velocity.y < -4.5f)
                    velocity.y = -4.5f;

                state = State_Swimming;
            }

            Action_CharacterAirMoves();
        }

        /// <summary>
        /// Crouch: with left and right cleared, ground forces only slow the player down. Releasing
        /// down returns to State_Ground, but the moves run after that and can still pick a crouch
        /// attack on the same update.
        /// </summary>
        public void State_Crouching()
        {
            input.left = false;
            input.right = false;

            if (!this.onGround)
            {
                SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                state = State_InAir;
                return;
            }

            ApplyGroundForces();
            angle = groundAngle;

            // The crouch-down clip hands over to its loop; currentAnimation stays "Crouching".
            if (this.currentAnimation == "Crouching" && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
                this.animator.Play("Crouching_Loop");

            if (!this.input.down)
                state = State_Ground;

            Action_CharacterGroundMoves();
        }

        /// <summary>
        /// Look-up: the camera's vertical look offset is set to lookUpSize for the followed player.
        /// Releasing up or moving at all returns to State_Ground.
        /// </summary>
        public void State_LookUp()
        {
            if (!this.onGround)
            {
                SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                state = State_InAir;
                return;
            }

            ApplyGroundForces();
            angle = groundAngle;

            if (FPCamera.stageCamera.targetPlayer == this)
            {
                FPCamera.stageCamera.lookOffsetY = FPCamera.stageCamera.lookUpSize;
            }

            if (!this.input.up || this.groundVel != 0f)
                state = State_Ground;

            Action_CharacterGroundMoves();
        }

        /// <summary>
        /// Swimming lasts while inWater is set and the player is off the ground. Landing goes
        /// through Action_Land, and leaving the water goes to State_InAir with Jumping started
        /// halfway.
        /// </summary>
        public void State_Swimming()
        {
            if (this.onGround)
            {
                Action_Land();
                return;
            }

            if (!this.inWater)
            {
                SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                state = State_InAir;
                return;
            }

            ApplyAirForces();
            ApplyGravityForce();
            ApplyWaterForces();
            RotatePlayerUpright();

            // In water, a small upward push plus a fall cap of -4.5 slow descent.
            velocity.y += 0.3f * FPStage.deltaTime;
            if (velocity.y < -4.5f)
                velocity.y = -4.5f;

            // Each jump press is a swim stroke of half a jump; it restarts the stroke animation.
            if (this.input.jumpPress)
            {
                this.velocity.y = this.jumpStrength * 0.5f;
                this.currentAnimation = string.Empty;
                SetPlayerAnimation("Swimming");
            }
            else
            {
                Action_CharacterAirMoves();
            }
        }

        /// <summary>
        /// LILAC's hit chain. ApplyAttackForces moves the player, a crouch attack times out back to
        /// the crouch, and a repeated press queues the next hit. When a clip ends with nothing
        /// queued, the player goes to the crouch, the ground or the air according to position and
        /// input.
        /// </summary>
        public void State_Lilac_HairWhip()
        {
            // The crouch attack holds still on the ground.
            if (this.onGround && this.currentAnimation == "CrouchAttack")
            {
                input.left = false;
                input.right = false;
            }

            ApplyAttackForces();

            // The crouch attack runs genericTimer up from -20 and then returns to the crouch.
            if (this.currentAnimation == "CrouchAttack")
            {
                this.genericTimer += FPStage.deltaTime;
                if (this.genericTimer >= 0f)
                {
                    this.genericTimer = 0f;
                    state = State_Crouching;
                    SetPlayerAnimation("Crouching_Loop", 0f, 0f);
                }

                return;
            }

            // A repeated press counts as a combo once 1% of the hit has played; the next hit
            // starts at 75%.
            if (input.attackPress && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.01f)
                this.combo = true;

            if (this.combo && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.75f)
            {
                this.combo = false;

                // A queued hit uses the HairWhip chain on the ground below 4 speed and the
                // AirAttack chain otherwise, for example nextAttack 2 plays HairWhip2 and moves to
                // 3. SetPlayerAnimation resets the clip speed to 1 here.
                if (this.onGround && Mathf.Abs(this.groundVel) < 4f)
                {
                    if (this.nextAttack > 1 && this.nextAttack < 4)
                    {
                        SetPlayerAnimation("HairWhip" + this.nextAttack);
                        this.nextAttack++;
                    }
                    else
                    {
                        SetPlayerAnimation("HairWhip1");
                        this.nextAttack = 2;
                    }
                }
                else
                {
                    if (this.nextAttack > 1 && this.nextAttack < 4)
                    {
                        SetPlayerAnimation("AirAttack" + this.nextAttack);
                        this.nextAttack++;
                    }
                    else
                    {
                        SetPlayerAnimation("AirAttack");
                        this.nextAttack = 2;
                    }
                }
            }

            // The hit ends only when its clip has finished and no hit is queued.
            if (!this.combo && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                if (this.onGround)
                {
                    // Holding down at speed 3 or less returns straight to the crouch loop in place
                    // of the crouch-down clip.
                    if (input.down && Mathf.Abs(this.groundVel) <= 3f)
                    {
                        state = State_Crouching;
                        SetPlayerAnimation("Crouching_Loop", 0f, 0f);
                    }
                    else
                    {
                        state = State_Ground;
                    }
                }
                else
                {
                    SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                    state = State_InAir;
                }
            }
        }

        /// <summary>
        /// Lilac's uppercut. Started on the ground with genericTimer 0, it lifts off with a full
        /// jump on that first update and does not show the jump clip. In the air it uses air forces
        /// and allows LILAC's air moves. It ends when the clip finishes.
        /// </summary>
        public void State_Lilac_Uppercut()
        {
            if (this.onGround)
            {
                // From the ground the uppercut lifts off once, on its first frame.
                if (this.genericTimer == 0f)
                {
                    this.onGround = false;
                    this.velocity.x = this.groundVel;
                    this.velocity.y = this.jumpStrength;
                    this.jumpReleaseFlag = true;
                }
                else
                {
                    // Later grounded updates, for example after landing before the clip ends,
                    // slide with ground forces.
                    ApplyGroundForces();
                    angle = groundAngle;
                }
            }
            else
            {
                ApplyAirForces();
                ApplyGravityForce();
                RotatePlayerUpright();
                Action_Lilac_AirMoves();
            }

            this.genericTimer += FPStage.deltaTime;

            // The state check keeps a move picked by Action_Lilac_AirMoves on this update from
            // being replaced by the end of the uppercut.
            if (state == State_Lilac_Uppercut && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                if (this.onGround)
                {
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
        /// Cyclone spin: the child sprite turns 30 degrees per unit of deltaTime while ground or
        /// air forces move the player. When the clip ends, the angle is reset and the player goes
        /// to State_Ground or State_InAir.
        /// </summary>
        public void State_Lilac_Cyclone()
        {
            childSprite.angle += 30f * FPStage.deltaTime;
            childSprite.xOffset = 0f;
            childSprite.yOffset = 0f;

            if (this.onGround)
            {
                ApplyGroundForces();
                angle = groundAngle;
            }
            else
            {
                ApplyAirForces();
                ApplyGravityForce();
            }

            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                childSprite.angle = 0f;

                if (this.onGround)
                {
                    state = State_Ground;
                }
                else
                {
                    SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                    state = State_InAir;
                }
            }
        }

        // The divekick stalls in the air for 10 frames, then dives down and forward.
        public void State_Lilac_DivekickPt1()
        {
            SetPlayerAnimation("Divekick1");
            // Horizontal speed keeps 90% on each call regardless of deltaTime, for example 6
            // becomes 5.4, and vertical speed is held at 0 for the stall.
            this.velocity.x = this.velocity.x * 0.9f;
            this.velocity.y = 0f;

            this.genericTimer += FPStage.deltaTime;
            if (this.genericTimer >= 10f)
            {
                // The dive goes 10 forward and 10 down, at 45 degrees in the facing direction.
                if (this.direction == FPDirection.FACING_RIGHT)
                    this.velocity.x = 10f;
                else
                    this.velocity.x = -10f;
                this.velocity.y = -10f;

                SetPlayerAnimation("Divekick2");
                this.genericTimer = 0f;
                state = State_Lilac_DivekickPt2;
            }
        }

        public void State_Lilac_DivekickPt2()
        {
            // This state applies no forces itself. On landing, the dive's horizontal speed becomes
            // ground speed and control returns.
            if (this.onGround)
            {
                this.groundVel = this.velocity.x;
                state = State_Ground;
            }
        }

        // The charge slows the player and aims by the stick; after 30 frames, or on release after
        // 10, Lilac launches at 16 along the aim.
        public void State_Lilac_DragonBoostPt1()
        {
            this.velocity.x = this.velocity.x * 0.9f;
            this.velocity.y = this.velocity.y * 0.9f;
            // Every motion component keeps 90% per call, so a charge from speed 10 drops to about
            // 3.5 after 10 calls.
            this.groundVel = this.groundVel * 0.9f;
            SetPlayerAnimation("DragonBoostCharge");

            if (input.right)
                this.direction = FPDirection.FACING_RIGHT;
            else if (input.left)
                this.direction = FPDirection.FACING_LEFT;

            // Aim: up gives 90, or 45 with a side held; down gives -90, or -45 with a side;
            // anything else, including up and down together, gives 0. At launch, 45 gives (cos 45,
            // sin 45) × 16 ≈ (11.31, 11.31), mirrored to -11.31 when facing left.
            if (input.up && !input.down)
            {
                if (!(input.right || input.left))
                    specialAttackDirection = 90;
                else
                    specialAttackDirection = 45;
            }
            else if (input.down && !input.up)
            {
                if (!(input.right || input.left))
                    specialAttackDirection = -90;
                else
                    specialAttackDirection = -45;
            }
            else
            {
                specialAttackDirection = 0;
            }

            this.genericTimer += FPStage.deltaTime;
            // Releasing special ends the charge early, but no sooner than 10 units: a release at 4
            // waits until 10, a release at 12 launches at once, and holding launches at 30.
            if (this.genericTimer >= 30f || (!input.specialHold && this.genericTimer >= 10f))
            {
                this.energy = 0f;
                SetPlayerAnimation("DragonBoost");
                Action_PlaySoundUninterruptable(this.sfxBoostLaunch);

                this.velocity.x = Mathf.Cos(Mathf.Deg2Rad * specialAttackDirection) * 16f;
                this.velocity.y = Mathf.Sin(Mathf.Deg2Rad * specialAttackDirection) * 16f;
                if (this.direction == FPDirection.FACING_LEFT)
                    this.velocity.x = -this.velocity.x;

                // groundVel takes the launch speed so the boost carries on if the player touches
                // ground.
                this.groundVel = this.velocity.x;
                this.onGround = false;
                this.genericTimer = 0f;
                state = State_Lilac_DragonBoostPt2;
            }
        }

        // The flight keeps its speed without gravity for 30 frames and holds energy empty.
        public void State_Lilac_DragonBoostPt2()
        {
            this.energy = 0f;
            this.genericTimer += FPStage.deltaTime;

            // The flight also ends early when colliderWall is set by a wall contact, and it drops
            // into the jump clip started halfway.
            if (this.colliderWall != null || this.genericTimer >= 30f)
            {
                SetPlayerAnimation("Jumping", 0.5f, 0.5f);
                state = State_InAir;
            }
        }
    }
