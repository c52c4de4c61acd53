/*
 * Checks the moves of Lilac, Carol, the bike form, Milla and Neera by feeding scripted input lines
 * through StageHost and reading back the player's state name, current animation, velocities,
 * energies, timers, and the sounds and objects a run prints. On and Wall build a Scene, Do feeds
 * it lines and returns state and animation, and Newest<T> gives a spawned object of a type to
 * inspect, or null when there is none. A Scene keeps its player and objects across calls, so
 * within one test each assert depends on every line run before it.
 */
using System.Text.RegularExpressions;
using StageHost;
using Xunit;

namespace Game.Tests
{
	public class CharacterTests
	{
		// A player settled on the floor, or one frame after spawning at "x y".
		static Scene On(string who)
		{
			// Only a bare name such as "LILAC" gets "- x40"; "LILAC 0 3000" contains a space and
			// so gets the single "-" frame, leaving her where she spawned.
			return Host.Run("player " + who, who.Contains(' ') ? "-" : "- x40");
		}

		// Carol or the bike clinging to a wall on her right.
		static Scene Wall(string who)
		{
			// CarolAirMoves and CarolOnAWall both start from these same lines, so they see her in
			// the same wall state after nine frames of holding right.
			return Host.Run("box 30 0 60 2000", "player " + who + " 20 300", "right x9");
		}

		// Runs the lines and returns "state animation".
		static string Do(Scene s, params string[] lines)
		{
			foreach (string line in lines)
				s.Run(line);
			// Both values are read after the last line has run, so callers that want only the
			// state split the result on the space and take the first part.
			return s.State() + " " + s.player.currentAnimation;
		}

		[Fact]
		public void LilacGroundMoves()
		{
			Scene s = On("LILAC");
			Assert.Equal("State_Lilac_HairWhip HairWhip1", Do(s, "attack"));
			// Each combo step is checked right after the previous assert, so reordering these
			// lines would change which hit follows.
			Assert.Equal("State_Lilac_HairWhip HairWhip2", Do(s, "-", "attack", "- x25"));
			Assert.Equal("State_Lilac_HairWhip HairWhip3", Do(s, "attack", "- x25"));
			Assert.Equal("State_Lilac_HairWhip AirAttack", Do(s, "- x40", "right x40", "right attack"));
			Assert.Equal(1.1f, s.player.animator.speed, 3);
			Assert.Equal("State_Lilac_HairWhip AirAttack2", Do(s, "right", "right attack", "right x25"));
			Assert.Equal("State_Lilac_Cyclone Cyclone", Do(s, "right x40", "right down attack"));
			Assert.Equal("State_Lilac_HairWhip CrouchAttack", Do(s, "- x60", "down x5", "down attack"));
			Assert.Equal("State_Crouching Crouching_Loop", Do(s, "down x20"));
			Assert.Equal("State_Lilac_Uppercut Uppercut", Do(s, "- x5", "up attack"));
			Do(s, "-");
			Assert.Equal(8f, s.player.velocity.y);
			// The two outputs are joined so the guard sound is found whichever of the two runs
			// prints it.
			Assert.Contains("audio: sfxGuard", s.Run("- x60") + s.Run("guard"));
			Assert.Equal("State_Guard Guard", Do(s));
			Assert.Equal("State_Lilac_DragonBoostPt2 DragonBoost", Do(s, "- x30", "up right special x12", "up right"));
			// Equal components of 11.31 mean a speed of about 16 along the up-right diagonal she
			// held (11.31 × √2 ≈ 16).
			Assert.Equal(11.31f, s.player.velocity.x, 2);
			Assert.Equal(11.31f, s.player.velocity.y, 2);
			Assert.True(s.player.energy < 1f);
		}

		[Fact]
		public void LilacAirMoves()
		{
			Scene s = On("LILAC 0 3000");
			Assert.Equal("State_Lilac_HairWhip AirAttack", Do(s, "attack"));
			Assert.Equal("State_Lilac_HairWhip AirAttack2", Do(s, "-", "attack", "- x25"));
			Assert.Equal("State_Lilac_Uppercut Uppercut", Do(s, "- x30", "up attack"));
			Assert.Equal("State_Lilac_Cyclone Cyclone", Do(s, "- x30", "jump"));
			Assert.Equal(5f, s.player.velocity.y);
			Assert.Equal("State_Guard GuardAir", Do(s, "- x30", "guard"));
			Assert.StartsWith("State_Lilac_DragonBoostPt1", Do(s, "- x30", "special"));
			Assert.Equal(1, s.player.boostCount);
			Assert.Equal("State_Lilac_DragonBoostPt2 DragonBoost", Do(s, "- x10"));
			// Spawning at 100 instead of 3000 lets the dive kick reach the floor within the
			// checked frames, where its (-10, -10) velocity has to leave a ground speed below -8.
			s = On("LILAC 0 100");
			Assert.Equal("State_Lilac_DivekickPt1 Divekick1", Do(s, "down attack", "-"));
			Assert.Equal("State_Lilac_DivekickPt2 Divekick2", Do(s, "- x9"));
			// Assert.Equal on Vector2 uses the struct's Equals, so both components must be exactly
			// -10.
			Assert.Equal(new UnityEngine.Vector2(-10f, -10f), s.player.velocity);
			Assert.Equal("State_Ground", Do(s, "- x8").Split(' ')[0]);
			Assert.True(s.player.groundVel < -8f);
		}

		[Fact]
		public void CarolGroundMoves()
		{
			Scene s = On("CAROL");
			Assert.Equal("State_Carol_Punch Punch1", Do(s, "attack"));
			Assert.Equal("State_Carol_Punch Punch2", Do(s, "-", "attack", "- x25"));
			Assert.Equal("State_Carol_Punch CrouchAttack", Do(s, "- x40", "down x5", "down attack"));
			Assert.Contains("audio: sfxGuard", s.Run("- x40") + s.Run("guard"));
			Assert.Equal("State_Guard Guard", Do(s));
			// Holding down and then jumping on the ground pounces backwards with velocity (-12,
			// 4); the air pounce in CarolAirMoves gives (-6, 3).
			Assert.Equal("State_InAir Pounce", Do(s, "- x30", "down x5", "down jump"));
			Assert.Equal(new UnityEngine.Vector2(-12f, 4f), s.player.velocity);
			Assert.Contains("audio: sfxRolling", s.Run("- x40") + s.Run("down"));
			Assert.Equal("State_Carol_Roll", s.State());
			Assert.Equal("State_Carol_JumpDiscThrow Throw", Do(s, "- x60", "up right special"));
			s.Run("up right");
			CarolJumpDisc disc = s.Newest<CarolJumpDisc>();
			Assert.Same(s.player, disc.parentObject);
			// 8.49 on both axes is a speed of about 12 along the diagonal (12 / √2 ≈ 8.49).
			Assert.Equal(8.49f, disc.velocity.x, 2);
			Assert.Equal(8.49f, disc.velocity.y, 2);
			Assert.Equal("State_Carol_JumpDiscWarp Rolling", Do(s, "- x30", "special"));
			Assert.Equal("State_InAir", Do(s, "- x12").Split(' ')[0]);
			// After the warp and twelve more frames she is back in the air at exactly the disc's
			// x.
			Assert.Equal(disc.position.x, s.player.position.x);
			s = On("BIKECAROL");
			string o = s.Run("right") + s.Run("guard");
			Assert.Equal(12f, s.player.groundVel);
			// The pattern has two leading spaces and a trailing space, so it counts Spark entries
			// but not Sparkle ones; three must appear in the output of the two runs.
			Assert.Equal(3, Regex.Matches(o, "  Spark ").Count);
			Assert.Contains("audio: sfxBoostLaunch", o);
			Assert.Contains("  WhiteBurst x=0.2 y=32 ", o);
		}

		[Fact]
		public void CarolAirMoves()
		{
			Scene s = On("CAROL 0 1000");
			Assert.Equal("State_Carol_JumpDiscThrow Throw", Do(s, "special"));
			Assert.Equal("State_Carol_JumpDiscWarp Rolling", Do(s, "- x30", "special"));
			Assert.Equal("State_Carol_Punch Punch1", Do(s, "- x12", "attack"));
			Assert.Equal("State_InAir Pounce", Do(s, "- x30", "jump"));
			Assert.Equal(-6f, s.player.velocity.x);
			Assert.Equal(3f, s.player.velocity.y);
			Assert.Equal("State_Carol_Punch WildClaw", Do(s, "attack"));
			Assert.Equal("State_Carol_Wall Wall", Do(Wall("CAROL")));
			s = On("BIKECAROL 0 1000");
			Assert.Equal("State_Carol_Punch WildClaw", Do(s, "down attack"));
			Assert.Equal("State_Carol_Punch WildClawAir", Do(s, "- x30", "jump"));
			Assert.Equal(5.25f, s.player.velocity.y);
			Assert.Equal("State_InAir Jumping", Do(s, "- x30"));
			s = Wall("BIKECAROL");
			Assert.Contains("audio: sfxBoostLaunch", s.Run("right guard"));
			// The bike's guard on the wall launches it straight up with velocity.y 12, the same
			// climb speed CarolOnAWall checks while right is held.
			Assert.Equal(12f, s.player.velocity.y);
		}

		[Fact]
		public void CarolPunchState()
		{
			Scene s = On("CAROL");
			// The second press does not switch at once: Punch1 still shows after the 20 idle
			// frames, and Punch2 only on the next one.
			Assert.Equal("State_Carol_Punch Punch1", Do(s, "attack", "-", "attack", "- x20"));
			Assert.Equal("State_Carol_Punch Punch2", Do(s, "-"));
			Assert.Equal("State_Crouching Crouching_Loop", Do(s, "down x30"));
			Assert.Equal("State_Carol_Punch Punch3", Do(s, "-", "jump", "jump attack"));
			Assert.Equal("State_InAir Jumping", Do(s, "jump x30"));
		}

		[Fact]
		public void CarolOnAWall()
		{
			Scene s = Wall("CAROL");
			Do(s, "right x5");
			Assert.Equal(-4f, s.player.velocity.y);
			Assert.Equal(16f, s.Newest<Dust>().xOffset);
			Assert.Equal("State_InAir Jumping", Do(s, "right jump"));
			// The wall jump pushes her away from the wall on her right, hence x of -5 with 8
			// upward.
			Assert.Equal(new UnityEngine.Vector2(-5f, 8f), s.player.velocity);
			// Releasing right instead of jumping also drops her off the wall into Jumping.
			Assert.Equal("State_InAir Jumping", Do(Wall("CAROL"), "-"));
			s = Wall("BIKECAROL");
			float y = s.player.position.y;
			Assert.Equal("State_Carol_Wall Wall", Do(s, "right x60"));
			Assert.Equal(12f, s.player.velocity.y);
			Assert.True(s.player.position.y > y + 300f);
		}

		[Fact]
		public void CarolGetsOnTheBike()
		{
			Scene s = On("CAROL");
			// Calling the action directly starts a warp first; the change to the bike is checked
			// only after twelve more frames.
			Assert.Equal("State_Carol_JumpDiscWarp", Do(s, "call Action_Carol_AddBike").Split(' ')[0]);
			Do(s, "- x12");
			Assert.Equal(FPCharacterID.BIKECAROL, s.player.characterID);
			Assert.Equal(10f, s.player.topSpeed);
			Assert.Equal(7f, s.player.jumpStrength);
			Assert.Equal(FPCharacterID.CAROL, s.player.swapCharacter.characterID);
			s = On("CAROL");
			// With the special item set, throwing a disc and then guarding for twelve frames also
			// turns her into the bike and clears the item.
			Do(s, "set hasSpecialItem true", "special", "- x30", "guard x12");
			Assert.Equal(FPCharacterID.BIKECAROL, s.player.characterID);
			Assert.False(s.player.hasSpecialItem);
		}

		[Fact]
		public void MillaDigs()
		{
			Scene s = On("MILLA");
			Assert.Equal("State_Milla_Dig Digging", Do(s, "down x5", "down attack"));
			Do(s, "down", "down attack", "down", "down attack", "down", "down attack");
			// After three more dig presses genericTimer reads 1; ten held frames later it reads
			// 0.8, so it falls by 0.02 a frame.
			Assert.Equal(1f, s.player.genericTimer);
			Do(s, "down x10");
			Assert.Equal(0.8f, s.player.genericTimer, 3);
			// At 0.02 a frame the remaining 0.8 lasts 40 frames, fewer than the 45 held here,
			// which fits her ending up crouching.
			Assert.Equal("State_Crouching Crouching_Loop", Do(s, "down x45"));
		}

		[Fact]
		public void NeeraGroundMoves()
		{
			Scene s = On("NEERA");
			Assert.Contains("audio: sfxGuard", s.Run("guard"));
			Assert.Equal("State_Guard Guard", Do(s));
			Assert.Equal("State_Neera_AttackNeutral CrouchAttack", Do(s, "- x30", "down x35", "down attack"));
			Assert.Equal("State_Neera_AttackForward AttackDown", Do(s, "- x40", "down attack"));
			Assert.Equal("State_Neera_AttackForward AttackUp", Do(s, "- x40", "up attack"));
			Assert.Equal("State_Neera_AttackNeutral AttackNeutral", Do(s, "- x40", "attack"));
			Assert.Equal("State_Neera_Freeze Freeze", Do(s, "- x40", "special"));
			Assert.Equal("State_Neera_AttackForward SpecialUp", Do(s, "- x40", "up special", "up"));
			Assert.Equal(92f, FPCamera.stageCamera.transform.position.y);
		}

		[Fact]
		public void NeeraAirMoves()
		{
			Scene s = On("NEERA 0 3000");
			Assert.Equal("State_InAir DoubleJump", Do(s, "jump"));
			Assert.Equal(8f, s.player.velocity.y);
			Assert.Equal(1.5f, s.Newest<WhiteBurst>().scale.x);
			Assert.Equal("State_Guard GuardAir", Do(s, "guard"));
			Assert.Equal("State_Neera_AttackForward AirAttackDown", Do(s, "- x30", "down attack"));
			Assert.Equal("State_Neera_AttackForward AirAttackUp", Do(s, "- x30", "up attack"));
			Assert.Equal("State_Neera_AttackNeutral AirAttackNeutral", Do(s, "- x30", "attack"));
			Assert.Equal("State_Neera_AttackForward AirSpecialUp", Do(s, "- x30", "up special"));
			Assert.Equal("State_Neera_Freeze AirFreeze", Do(s, "- x30", "special"));
		}

		[Fact]
		public void NeeraAttackStates()
		{
			Scene s = On("NEERA");
			// Holding attack after the first press carries the neutral attack into its loop state;
			// letting go returns her to Idle.
			Assert.Equal("State_Neera_AttackNeutralPt2 AttackNeutral_Loop", Do(s, "attack", "attack x60"));
			Assert.Equal("State_Ground Idle", Do(s, "-"));
			Assert.Equal("State_Neera_AttackForward AttackForward", Do(s, "- x40", "attack", "right attack x29"));
			Assert.Equal("State_Neera_Freeze Freeze", Do(s, "- x40", "special", "- x20"));
			Assert.StartsWith("State_Ground", Do(s, "- x15"));
			s = On("NEERA 0 1000");
			Do(s, "down attack", "- x16");
			float vy = s.player.velocity.y;
			Do(s, "-");
			Assert.Equal(vy - 15.375f, s.player.velocity.y, 3);
			Assert.Equal(-16f, s.player.genericTimer);
		}

		[Fact]
		public void MillaShieldFollowsShootsAndBursts()
		{
			Scene s = On("MILLA");
			Do(s, "right", "-", "set energy 0", "special", "up special x2");
			MillaShield shield = s.Newest<MillaShield>();
			Assert.Same(s.player, shield.parentObject);
			Assert.Equal(45f, shield.angle);
			Assert.Equal(40f, shield.position.y);
			s.Run("up special attack");
			Assert.Equal(0f, s.player.millaCubeEnergy);
			// 7.07 is 10 × cos 45°, matching the shield's 45° angle, and firing leaves
			// millaCubeEnergy at 0.
			Assert.Equal(7.07f, s.Newest<MillaCube>().velocity.x, 2);
			Do(s, "- x300", "set energy 0", "special");
			Assert.Contains("audio: sfxCube", s.Run("special attack"));
			s = On("MILLA");
			Do(s, "right", "-", "special", "special", "-");
			// Two special presses on the ground leave ground speed at -6 although she last faced
			// right.
			Assert.Equal(-6f, s.player.groundVel);
			s = On("MILLA");
			Do(s, "set energy 0", "special", "special");
			shield = s.Newest<MillaShield>();
			Do(s, "call Action_Hurt", "-");
			Assert.False(shield.gameObject.activeSelf);
		}

		[Fact]
		public void LilacCycloneNeedsSpeedAndBoostNeedsFullEnergy()
		{
			Scene s = On("LILAC");
			// Three frames of running are not enough for the down attack to become a Cyclone, so
			// it stays a crouch attack; ten frames are.
			Assert.Equal("State_Lilac_HairWhip CrouchAttack", Do(s, "right x3", "down attack"));
			Assert.Equal("State_Lilac_Cyclone Cyclone", Do(s, "- x40", "right x10", "down attack"));
			// Energy 99 is not full, so special leaves her on the ground; the boost only starts
			// after special is held for two more frames.
			Assert.StartsWith("State_Ground", Do(s, "- x60", "set energy 99", "special"));
			Assert.StartsWith("State_Lilac_DragonBoostPt1", Do(s, "special x2"));
		}

		[Fact]
		public void CarolThrowNeedsEnergyAndWarpsOnceToADiscInRange()
		{
			Scene s = On("CAROL");
			Assert.StartsWith("State_Ground", Do(s, "set energy 50", "special"));
			// A disc at x -330 triggers no warp while one at x 100 does, and a further special 40
			// frames later is refused.
			Do(s, "spawn CarolJumpDisc -330 32", "set CarolJumpDisc.parentObject player", "set CarolJumpDisc.hangTime 300", "-");
			Assert.StartsWith("State_Ground", Do(s, "special"));
			Do(s, "spawn CarolJumpDisc 100 32", "set CarolJumpDisc.parentObject player", "set CarolJumpDisc.hangTime 300", "-");
			Assert.StartsWith("State_Carol_JumpDiscWarp", Do(s, "special"));
			Assert.StartsWith("State_Ground", Do(s, "- x40", "special"));
		}

		[Fact]
		public void BikeGuardAtFullSpeedAndOneAirPounce()
		{
			Scene s = On("BIKECAROL");
			// Guarding at full bike speed only plays the guard sound and, unlike the
			// right-then-guard launch in CarolGroundMoves, spawns no Spark.
			string o = s.Run("set groundVel -13") + s.Run("guard");
			Assert.Contains("audio: sfxGuard", o);
			Assert.DoesNotContain("Spark", o);
			s = On("CAROL 0 1000");
			Do(s, "jump", "-", "jump");
			// A second jump in the air does not pounce again: velocity.x stays at the -6 of the
			// first pounce.
			Assert.Equal(-6f, s.player.velocity.x);
		}

		[Fact]
		public void NeeraDoubleJumpsOnceAndSpecialsNeedFullEnergy()
		{
			Scene s = On("NEERA 0 1000");
			Do(s, "jump", "- x5", "jump");
			// The second jump brings no new double jump, so velocity.y stays below 2 instead of
			// being set to 8.
			Assert.True(s.player.velocity.y < 2f);
			Assert.StartsWith("State_Ground", Do(On("NEERA"), "set energy 99", "special"));
		}

		[Fact]
		public void MillaShieldWithoutCubeEnergyAndInTheAir()
		{
			Scene s = On("MILLA");
			Do(s, "set energy 0", "set millaCubeEnergy -50", "special", "special attack", "-");
			Assert.Null(s.Newest<MillaCube>());
			// With millaCubeEnergy at -50 no cube is fired, and the frames that run raise it to
			// -48.5.
			Assert.Equal(-48.5f, s.player.millaCubeEnergy);
			s = On("MILLA 0 1000");
			Do(s, "special", "special", "-");
			// In the air the same two presses give velocity.x +6, where on the ground they gave
			// ground speed -6.
			Assert.Equal(6f, s.player.velocity.x);
		}
	}
}
