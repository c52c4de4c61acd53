/*
 * Drives the player through console-style scene commands and checks its state, animation, numbers
 * and printed audio or spawn lines for movement, guarding, hurting, shields, KO and revival, bike
 * loss, victory, item pickup and the ball state. Each test builds a fresh scene through Host.Run,
 * sends lines such as "right x10" or "set health 0", and then reads fields straight off the
 * player. Most tests start with forty empty frames before any input. The KO helper and Mash share
 * the knock-out and revival sequence used by several tests.
 */
using StageHost;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PlayerTests
	{
		// Eight separate presses of jump.
		static void Mash(Scene s)
		{
			for (int i = 0; i < 8; i++)
			{
				// A press needs the following empty frame to release jump, so each loop pass
				// counts as a new press rather than a held button.
				s.Run("jump");
				s.Run("-");
			}
		}

		// Knocked out, past the slow motion, with one rule line first.
		static Scene KO(string rule)
		{
			// The rule line runs before health is zeroed, so the powerup or life count is already
			// in force when the hurt turns into a KO.
			return Host.Run("player LILAC", "- x40", rule, "set health 0", "call Action_Hurt", "set genericTimer 0", "-");
		}

		[Fact]
		public void EveryCharacterWalksRunsJumpsLandsAndCrouches()
		{
			foreach (string c in new[] { "LILAC", "CAROL", "BIKECAROL", "MILLA", "NEERA" })
			{
				Scene s = Host.Run("player " + c, "- x40", "right x10");
				Assert.Equal("Walking", s.player.currentAnimation);
				s.Run("right x15");
				Assert.Equal("Running", s.player.currentAnimation);
				// The jump frame sets vertical speed to exactly the character's jumpStrength.
				Assert.Contains("audio: sfxJump", s.Run("jump right"));
				Assert.Equal(s.player.jumpStrength, s.player.velocity.y);
				// Holding right without jump on the next frame leaves vertical speed at 3 for
				// every character.
				s.Run("right");
				Assert.Equal(3f, s.player.velocity.y);
				s.Run("- x30");
				Assert.Equal("State_Ground", s.State());
				s.Run("down x20");
				Assert.Equal("State_Crouching", s.State());
			}
		}

		[Fact]
		public void GuardLocksMovementSoftJumpsAndEndsWithTheAnimation()
		{
			Scene s = Host.Run(out string o, "player MILLA", "- x40", "set energy 0", "guard right", "right x5");
			Assert.Contains("audio: sfxGuard", o);
			Assert.Equal("State_Guard", s.State());
			// Five frames of holding right leave x at 0, so guarding locks horizontal movement.
			Assert.Equal(0f, s.player.position.x);
			Assert.Equal(100f, s.player.energy);
			Assert.True(s.player.invincibilityTime > 0f);
			s.Run("jump");
			Assert.Equal("GuardAir", s.player.currentAnimation);
			Assert.Equal(8f, s.player.velocity.y);
			s.Run("set inWater true");
			s.Run("set velocity.y -10");
			s.Run("-");
			// After one frame in water, a fall speed of -10 is held at -4.5.
			Assert.Equal(-4.5f, s.player.velocity.y);
			s.Run("- x14");
			Assert.Equal("State_Ground", s.State());
		}

		[Fact]
		public void HurtKnocksBackDamagesAndReturnsAfter20Frames()
		{
			Scene s = Host.Run("player LILAC", "- x40", "set healthDamage 3", "set hurtKnockbackX 0.5", "set hurtKnockbackY 4");
			Assert.Matches("audio: vaHit[01]", s.Run("call Action_Hurt"));
			// With knockback factors 0.5 and 4 the expected speeds are 2 and 6. Health drops by
			// the damage, from 10 to 7.
			Assert.Equal(2f, s.player.velocity.x);
			Assert.Equal(6f, s.player.velocity.y);
			Assert.Equal(7f, s.player.health);
			Assert.Equal(60f, s.player.invincibilityTime);
			// The state still reads State_Hurt after 19 frames and switches on the 20th.
			s.Run("- x19");
			Assert.Equal("State_Hurt", s.State());
			s.Run("-");
			Assert.Equal("State_InAir", s.State());
		}

		[Fact]
		public void ShieldTakesTheHit()
		{
			Scene s = Host.Run("player LILAC", "- x40", "set shieldHealth 2", "set healthDamage 3");
			Assert.Contains("audio: sfxShieldHit", s.Run("call Action_ShieldHurt"));
			// A shield at 2 absorbs the hit, drops to 1 and spawns a ShieldHit whose parent is the
			// player.
			Assert.Equal(1, s.player.shieldHealth);
			Assert.Same(s.player, s.Newest<ShieldHit>().parentObject);
			// A hurt right after the shield hit leaves health at 10 and the player on the ground.
			s.Run("call Action_Hurt");
			Assert.Equal(10f, s.player.health);
			Assert.Equal("State_Ground", s.State());
			// The next shield hit, at 1, breaks the shield with a different sound.
			Assert.Contains("audio: sfxShieldBreak", s.Run("call Action_ShieldHurt"));
			Assert.Equal(0, s.player.shieldHealth);
		}

		[Fact]
		public void KOSlowsTimeBouncesAndMashingRevives()
		{
			Scene s = Host.Run("player LILAC", "- x40", "set health 0", "call Action_Hurt", "-");
			Assert.Equal("State_KO", s.State());
			Assert.Equal(0.25f, FPStage.gameSpeed);
			// Slow motion runs at quarter speed, and the next 80 frames print five Dust spawns
			// before the speed is back to 1.
			Assert.Equal(5, Host.Count(s.Run("- x80"), "  Dust "));
			Assert.Equal(1f, FPStage.gameSpeed);
			s.Run("- x10");
			Assert.Equal("KO_Bounce", s.player.currentAnimation);
			Mash(s);
			// Reviving by mashing costs a life, taking lives from 2 to 1.
			Assert.Equal(1, s.player.lives);
			Assert.Equal("State_KO_Recover", s.State());
			s.Run("- x30");
			Assert.Equal("State_Ground", s.State());
		}

		[Fact]
		public void BikeBreaksOnKO()
		{
			Scene s = Host.Run("player BIKECAROL", "- x40", "set health 0");
			foreach (AudioSource channel in new[] { s.player.audioChannel[3], s.player.audioChannel[4] })
			{
				// Both channels are set playing by hand, so the final check shows the KO itself
				// stopped them.
				channel.clip = s.player.sfxMove;
				channel.Play();
			}
			s.Run("call Action_Hurt");
			string o = s.Run("-");
			// The broken bike turns the character into plain Carol with jump strength 8 and prints
			// four Debris spawns and one Explosion.
			Assert.Equal(FPCharacterID.CAROL, s.player.characterID);
			Assert.Equal(8f, s.player.jumpStrength);
			Assert.Equal(4, Host.Count(o, "  Debris "));
			Assert.Equal(1, Host.Count(o, "  Explosion "));
			Assert.False(s.player.audioChannel[3].isPlaying || s.player.audioChannel[4].isPlaying);
		}

		[Fact]
		public void VictoryPosesOnceLiftsTheCameraAndDropsTheBike()
		{
			Scene s = Host.Run("player BIKECAROL", "- x40", "state State_Victory");
			// Five frames print the clear voice once, and the camera sits 60 above the player.
			Assert.Equal(1, Host.Count(s.Run("- x5"), "audio: vaClear"));
			Assert.Equal("Victory", s.player.currentAnimation);
			Assert.Equal(s.player.position.y + 60f, FPCamera.stageCamera.transform.position.y);
			Assert.Same(s.player, s.Newest<CarolJumpDisc>().parentObject);
			Assert.Equal(FPCharacterID.CAROL, s.player.characterID);
		}

		[Fact]
		public void ItemGetIdlesPosesSpeaksOnceAndGivesControlBack()
		{
			Scene s = Host.Run("player NEERA", "- x40", "state State_ItemGet", "- x31");
			// The player idles for 31 frames. The 32nd frame plays sfx10 and starts the pose.
			Assert.Equal("Idle", s.player.currentAnimation);
			Assert.Contains("audio: sfx10", s.Run("-"));
			Assert.Equal("ItemGet", s.player.currentAnimation);
			// The voice plays once over the next 68 frames. Control comes back on the frame after,
			// the 101st in all.
			Assert.Equal(1, Host.Count(s.Run("- x68"), "audio: vaItemGet"));
			Assert.Equal("State_ItemGet", s.State());
			s.Run("-");
			Assert.Equal("State_Ground", s.State());
		}

		[Fact]
		public void BallTakesAttackStatsFromItsEntrySpeedMirroredFacingLeft()
		{
			Scene s = Host.Run("player LILAC", "- x40", "right x20", "state State_Ball", "-");
			// After twenty frames of holding right, power and knockback grow with the entry speed;
			// the expected power is written as 3 + 4/7.5 ≈ 3.533.
			Assert.Equal(3f + 4f / 7.5f, s.player.attackPower, 3);
			Assert.Equal(6f, s.player.attackKnockback.x, 3);
			s = Host.Run("player LILAC", "- x40", "set direction FACING_LEFT", "state State_Ball", "-");
			// At rest the ball keeps the base power 3, and facing left mirrors the knockback to
			// -4.5.
			Assert.Equal(3f, s.player.attackPower);
			Assert.Equal(-4.5f, s.player.attackKnockback.x);
			Assert.Equal(0f, s.player.velocity.x);
		}

		[Fact]
		public void HurtRulesEasyGuardDoubleDamageInvincibilityAndSuperArmor()
		{
			// With EASY_GUARDING the hit is turned into a guard and takes no health.
			Scene s = Host.Run("player LILAC", "- x40", "set powerups EASY_GUARDING", "set healthDamage 3", "call Action_Hurt");
			Assert.Equal("State_Guard", s.State());
			Assert.Equal(10f, s.player.health);
			// DOUBLE_DAMAGE turns 2 into 4, so health goes from 10 to 6.
			s = Host.Run("player LILAC", "- x40", "set powerups DOUBLE_DAMAGE", "set healthDamage 2", "call Action_Hurt");
			Assert.Equal(6f, s.player.health);
			s.Run("set healthDamage 2");
			// A second hit right after the first does no damage, and healthDamage is cleared to 0.
			s.Run("call Action_Hurt");
			Assert.Equal(6f, s.player.health);
			Assert.Equal(0f, s.player.healthDamage);
			// Super armour takes the damage (10 to 8) but the player stays on the ground.
			s = Host.Run("player LILAC", "- x40", "set superArmor true", "set healthDamage 2", "call Action_Hurt");
			Assert.Equal("State_Ground", s.State());
			Assert.Equal(8f, s.player.health);
		}

		[Fact]
		public void KORulesNoRevivalsFullRevivalsAndLastLife()
		{
			// With NO_REVIVALS mashing does nothing: the player stays knocked out and keeps both
			// lives.
			Scene s = KO("set powerups NO_REVIVALS");
			Mash(s);
			Assert.Equal("State_KO", s.State());
			Assert.Equal(2, s.player.lives);
			s = KO("set powerups FULL_REVIVALS");
			Mash(s);
			// With FULL_REVIVALS the revived player has 4 health.
			Assert.Equal(4f, s.player.health);
			KO("set lives 0");
			// On the last life the stage clock stops and the music is below full volume.
			Assert.False(FPStage.timeEnabled);
			Assert.True(FPAudio.instance.music.volume < 1f);
		}

		[Fact]
		public void NoGuardingGuardLeavesThePlayerOpen()
		{
			// With NO_GUARDING the guard command gives no protection, so the hit lands and health
			// goes from 10 to 8.
			Scene s = Host.Run("player LILAC", "- x40", "set powerups NO_GUARDING", "guard", "set healthDamage 2", "call Action_Hurt");
			Assert.Equal("State_Hurt", s.State());
			Assert.Equal(8f, s.player.health);
		}
	}
}
