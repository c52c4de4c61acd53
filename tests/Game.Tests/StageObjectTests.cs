/*
 * Checks stage objects and engine helpers by building small scenes from commands and reading
 * positions, scales, active flags and printed output. The objects covered are push blocks,
 * pushers, hearts, hit effects, ice, stars, pulses, shades, shield effects and orbs. The engine
 * side covers the object pool and its ForEach cursor, the stage clock, AABB solid checks, ground
 * and wall movement, the camera, resources and music fading. Go joins the output of several lines,
 * All lists live objects of a type, and Dist gives the distance used by the orbit and circle
 * checks. Several tests rely on objects being reused from the pool, so a reference taken earlier
 * may point at a respawned object.
 */
using System.Linq;
using StageHost;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StageObjectTests
	{
		static string Go(Scene s, params string[] lines)
		{
			// Output from every line is joined in order, so counts cover all the frames run.
			return string.Concat(lines.Select(s.Run));
		}

		static T[] All<T>() where T : Object
		{
			return Object.FindObjectsOfType<T>();
		}

		static float Dist(Vector2 a, float x, float y)
		{
			// Straight-line distance from a to (x, y), used to check that orbiting or circling
			// objects keep a fixed radius.
			return System.MathF.Sqrt((a.x - x) * (a.x - x) + (a.y - y) * (a.y - y));
		}

		[Fact]
		public void PushBlockCarriesIsPushedAndSlamsOffLedge()
		{
			Scene s = Host.Run("box -300 0 170 40", "place FPPushBlock 150 76", "player LILAC 150 200", "- x40");
			FPPushBlock b = s.Newest<FPPushBlock>();
			Assert.True(s.player.onGround);
			// The player stands 32 above a surface (72 on the box top at 40), so 144 puts the
			// block's top at 112.
			Assert.Equal(144f, s.player.position.y);
			s.Run("left x30");
			s.Run("- x30");
			Assert.Equal(72f, s.player.position.y);
			string o = Go(s, "set position.x 80", "- x10", "right x20");
			float x = b.position.x;
			o += Go(s, "right x10");
			// Ten frames of pushing move the block exactly 10, one unit per frame.
			Assert.Equal(x + 10f, b.position.x);
			o += Go(s, "right x8");
			Assert.Contains("audio: sfxPush", o);
			Assert.DoesNotContain("sfxSlam", o);
			// The block pushed past the box edge at 170 has not fallen yet, so no slam has played.
			Assert.True(b.position.x > 170f);
			o = Go(s, "- x30");
			// After falling off the box the block rests at 36 and the slam plays once.
			Assert.Equal(36f, b.position.y);
			Assert.Equal(1, Host.Count(o, "audio: sfxSlam"));
		}

		[Fact]
		public void PusherMovesPlayerInsideItsBoxAndOutlinesIt()
		{
			Scene s = Host.Run("place FPPusher 0 32", "set FPPusher.hbTouch.left -50", "set FPPusher.hbTouch.right 50",
				"set FPPusher.hbTouch.top 50", "set FPPusher.hbTouch.bottom -50", "set FPPusher.hbTouch.enabled true",
				"set FPPusher.pushVelocity.x 2", "player LILAC 0 100", "- x60");
			// After 60 frames the player has been pushed to about 58.
			Assert.Equal(58f, s.player.position.x, 0.1f);
			// With the box not visible, gizmos print nothing.
			Assert.Equal("", s.Run("gizmos"));
			string g = Go(s, "set FPPusher.hbTouch.visible true", "gizmos");
			Assert.Contains("cube (0, 32, 0) size (100, 100, 1)", g);
			// The outline is four lines around the 100 by 100 box centred on (0, 32); the top edge
			// is at 32 + 50 = 82.
			Assert.Contains("line (-50, 82, 0) -> (50, 82, 0)", g);
			Assert.Equal(4, Host.Count(g, "line "));
		}

		[Fact]
		public void HeartRisesSwaysAndLeavesWhenFinished()
		{
			Scene s = Host.Run("spawn Heart 0 0", "- x10");
			Heart h = s.Newest<Heart>();
			// Ten frames raise the heart to 10, one unit per frame.
			Assert.Equal(10f, h.position.y);
			float[] xs = new float[3];
			for (int i = 0; i < 3; i++)
			{
				s.Run("-");
				xs[i] = h.position.x;
				Assert.InRange(xs[i], -7.5f, 7.5f);
			}
			// Across three frames the sway gives at least two different x values, all within 7.5
			// of the start.
			Assert.True(xs.Distinct().Count() > 1);
			Go(s, "set Heart.heartFinished true", "-");
			Assert.False(h.gameObject.activeSelf);
		}

		[Fact]
		public void HitBlockAndHitSparkTurnWithThePlayerAndLeave()
		{
			HitEffect<HitBlock>();
			HitEffect<HitSpark>();
		}

		static void HitEffect<T>() where T : FPBaseObject
		{
			string c = typeof(T).Name;
			Scene s = Host.Run("player LILAC 0 100", "set angle 90", "set useRotation true", "spawn " + c + " 100 50",
				"set " + c + ".xOffset 10", "set " + c + ".parentObject player", "call " + c + ".ObjectCreated", "-");
			T e = s.Newest<T>();
			// With the player turned 90 degrees, the x offset of 10 is applied along y: (100, 50)
			// becomes (100, 60).
			Assert.Equal((100f, 60f), (e.position.x, e.position.y));
			Go(s, "set angle 0", "-");
			Assert.Equal((110f, 50f), (e.position.x, e.position.y));
			Vector3 r = e.transform.rotation * new Vector3(1f, 0f, 0f);
			// The product is near zero only when the effect's x axis lies along a world axis.
			Assert.True(System.MathF.Abs(r.x * r.y) < 1e-4f);
			Go(s, "set " + c + ".animationFinished true", "-");
			Assert.False(e.gameObject.activeSelf);
		}

		[Fact]
		public void IceBlockSparklesNearTheCameraEverySecondSmallNoneWhilePaused()
		{
			Scene s = Host.Run("place IceBlock 0 0", "place IceBlock 2000 0", "- x33");
			Sparkle[] sp = All<Sparkle>();
			Assert.Equal(2, sp.Length);
			// After 33 frames there are two sparkles, both within 32 of the block at 0, so the far
			// block at 2000 made none. The first sparkle is full size and the second small.
			Assert.All(sp, p => Assert.InRange(p.position.x, -32f, 32f));
			Assert.True(sp[0].animator.GetCurrentAnimatorStateInfo(0).IsName("Sparkle"));
			Assert.True(sp[1].animator.GetCurrentAnimatorStateInfo(0).IsName("SparkleSmall"));
			Go(s, "set FPStage.state STATE_PAUSED", "- x40");
			// Forty paused frames leave no sparkles alive.
			Assert.Empty(All<Sparkle>());
		}

		[Fact]
		public void IceFloorWidthFromSpeedShrinksAfter20GoneAfter30()
		{
			Scene s = Host.Run("spawn IceFloor 0 0", "set IceFloor.parentSpeed 10", "- x20");
			IceFloor f = s.Newest<IceFloor>();
			// With parent speed 10 the floor is 0.7 wide after 20 frames. Its height halves by
			// frame 25 and it is gone by frame 31.
			Assert.Equal(0.7f, f.scale.x, 0.001f);
			Assert.Equal(1f, f.scale.y, 0.001f);
			s.Run("- x5");
			Assert.Equal(0.5f, f.scale.y, 0.001f);
			s.Run("- x6");
			Assert.False(f.gameObject.activeSelf);
		}

		[Fact]
		public void InvincibilityStarOrbitsLeavesWithInvincibilityAndSpiralsInWhenDescending()
		{
			Scene s = Host.Run("player LILAC", "- x40", "set invincibilityTime 20", "set FPAudio.currentJingle 0",
				"spawn InvincibilityStar 0 0", "set InvincibilityStar.parentObject player", "- x10");
			InvincibilityStar st = s.Newest<InvincibilityStar>();
			// After ten frames the star orbits (0, 28) at radius 40 and leaves sparkles.
			Assert.Equal(40f, Dist(st.position, 0f, 28f), 0.01f);
			Assert.NotEmpty(All<Sparkle>());
			s.Run("- x15");
			Assert.False(st.gameObject.activeSelf);
			// Once the 20 frames of invincibility run out, the star is gone and the jingle is
			// reset to -1.
			Assert.Equal(-1, FPAudio.currentJingle);
			Go(s, "spawn InvincibilityStar 0 0", "set InvincibilityStar.descend true", "- x5");
			// The pool hands back the same star object, so st points at the new descending star.
			// Its orbit starts at radius 20 and drops below the player before it leaves.
			Assert.True(st.gameObject.activeSelf);
			Assert.Equal(20f, Dist(st.position, 0f, 28f), 0.01f);
			s.Run("- x20");
			Assert.True(st.position.y < s.player.position.y - 100f);
			s.Run("- x24");
			Assert.False(st.gameObject.activeSelf);
		}

		[Fact]
		public void LinePulseGrowsTo120ThenReleasesFallingCrystalsAndBursts()
		{
			Scene s = Host.Run("spawn LinePulse 100 100", "- x20");
			LinePulse p = s.Newest<LinePulse>();
			// After 20 frames the pulse has reached radius 120 and no crystal exists yet.
			Assert.Equal(120f, p.xRadius, 0.01f);
			Assert.Empty(All<ItemCrystal>());
			s.Run("-");
			Assert.False(p.gameObject.activeSelf);
			ItemCrystal[] c = All<ItemCrystal>();
			Assert.Equal(4, c.Length);
			Assert.Equal(4, All<WhiteBurst>().Length);
			// The next frame ends the pulse and releases four crystals on the 120 circle around
			// (100, 100), each with a burst. On the frame after, the crystals are falling.
			Assert.All(c, i => Assert.Equal(120f, Dist(i.position, 100f, 100f), 0.01f));
			Assert.All(c, i => Assert.Equal("State_ReleasedInAir", i.state.Method.Name));
			float y = c[0].position.y;
			s.Run("-");
			Assert.True(c[0].position.y < y);
		}

		[Fact]
		public void ShadeRisesFliesSidewaysLeavesCirclingTrailsAndLeavesTheView()
		{
			Scene s = Host.Run("spawn Shade 0 0", "set Shade.direction FACING_RIGHT", "- x10");
			Shade sh = s.Newest<Shade>();
			Assert.Equal(0f, sh.position.x);
			// Facing right, the shade first rises straight up, reaching y 41 after ten frames.
			Assert.Equal(41f, sh.position.y, 0.01f);
			// The first trail was left at (0, 23) and circles it.
			Assert.Equal(12f, Dist(All<ShadeTrail>()[0].position, 0f, 23f), 0.01f);
			s.Run("- x30");
			// Thirty frames later it flies sideways at 6. Fifty more take it out of view and it is
			// deactivated.
			Assert.Equal(6f, sh.velocity.x);
			s.Run("- x50");
			Assert.False(sh.gameObject.activeSelf);
		}

		[Fact]
		public void ShieldHitFollowsItsParentWithItsScaleAndLeavesWhenFinished()
		{
			Scene s = Host.Run("player LILAC", "- x40", "set shieldHealth 3", "set scale.x -1", "call Action_ShieldHurt", "-",
				"set ShieldHit.animationFinished true", "-", "call Action_ShieldHurt", "right x10");
			ShieldHit h = s.Newest<ShieldHit>();
			// The second hit keeps the player's -1 x scale and follows the player as it walks
			// right.
			Assert.Equal(-1f, h.scale.x);
			Assert.True(s.player.position.x > 0f);
			Assert.Equal((s.player.position.x, s.player.position.y), (h.position.x, h.position.y));
			Go(s, "set ShieldHit.animationFinished true", "-");
			Assert.False(h.gameObject.activeSelf);
		}

		[Fact]
		public void ShieldOrbGoesToSpawnThenFloatsBesideThePlayerOnePerPlayer()
		{
			Scene s = Host.Run("player LILAC", "- x40", "set shieldHealth 3", "place FPPusher 200 0", "spawn ShieldOrb 0 0",
				"set ShieldOrb.parentObject player", "set ShieldOrb.spawnLocation FPPusher", "- x29");
			ShieldOrb a = s.Newest<ShieldOrb>();
			// After 29 frames the orb has reached (200, 60) above the spawn location and faces
			// left.
			Assert.Equal(200f, a.position.x, 1f);
			Assert.Equal(60f, a.position.y, 1f);
			Assert.Equal(-1f, a.scale.x);
			s.Run("- x40");
			// The player faces left: the orb floats 40 behind x and 24 above, facing the player.
			Assert.Equal(-40f, a.position.x, 0.5f);
			Assert.InRange(a.position.y, 51.5f, 60.5f);
			Assert.Equal(1f, a.scale.x);
			Go(s, "spawn ShieldOrb 0 0", "set ShieldOrb.parentObject player", "-");
			ShieldOrb b = s.Newest<ShieldOrb>();
			Assert.False(a.gameObject.activeSelf);
			Assert.True(b.gameObject.activeSelf);
			// A second orb for the same player removes the first and leaves one WhiteBurst.
			Assert.Single(All<WhiteBurst>());
			Go(s, "set shieldHealth 0", "- x31");
			// With the shield gone, the orb leaves within 31 frames.
			Assert.False(b.gameObject.activeSelf);
		}

		[Fact]
		public void ResourcesLoadTheSharedAssetsAtStart()
		{
			Host.Run();
			// Order matters: the asserts compare the full name sequences.
			Assert.Equal(new[] { "MatDefault", "MatFlash", "MatPlayerHit", "MatPlayerHit2" }, FPResources.material.Select(m => m.name));
			Assert.Equal(new[] { "Carol Animator", "Carol Bike Animator", "BigWave" }, FPResources.animator.Select(m => m.name));
			Assert.All(FPResources.childSprite, Assert.NotNull);
		}

		[Fact]
		public void StagePoolReusesDestroyedObjectsAndForEachSurvivesRemoval()
		{
			Scene s = Host.Run("spawn Heart 0 0", "spawn Heart 10 0", "spawn Heart 20 0", "-");
			Heart[] h = All<Heart>();
			FPBaseObject o = null;
			int n = 0;
			// ForEach moves the ref cursor through the stage's Hearts and returns false at the
			// end. Destroying the current one on the second pass still lets the loop reach the
			// third.
			while (FPStage.ForEach(Heart.classID, ref o))
			{
				if (++n == 2)
					FPStage.DestroyStageObject(o);
			}
			Assert.Equal(3, n);
			s.Run("spawn Heart 5 0");
			// The next spawn reuses the destroyed Heart, so three Hearts exist instead of four.
			Assert.Same(h[1], s.Newest<Heart>());
			Assert.Equal(3, All<Heart>().Length);
		}

		[Fact]
		public void StageClockFollowsGameSpeedAndStopsWhenTimeDisabled()
		{
			Scene s = Host.Run("-");
			FPStage.SetGameSpeed(0.5f);
			float t = FPStage.stageTime;
			s.Run("- x10");
			Assert.Equal(0.5f, FPStage.deltaTime, 0.001f);
			// At speed 0.5 each frame's delta is 0.5, so ten frames add 5 to the stage clock.
			Assert.Equal(t + 5f, FPStage.stageTime, 0.01f);
			Go(s, "set FPStage.timeEnabled false", "- x10");
			// With time disabled, ten more frames leave the clock unchanged.
			Assert.Equal(t + 5f, FPStage.stageTime, 0.01f);
		}

		[Fact]
		public void SolidAABBReturnsTheSideAndPushesOut()
		{
			Scene s = Host.Run("player LILAC", "place FPPushBlock 0 0");
			FPBaseObject a = s.Newest<FPPushBlock>(), b = s.player;
			FPHitBox box = new FPHitBox { left = -10f, top = 10f, right = 10f, bottom = -10f, enabled = true };
			// Both boxes span ±10, so centres closer than 20 on both axes overlap. Each case gives
			// b's start, the side reported and where b is pushed to.
			var cases = new (float x, float y, SolidCheck side, float ox, float oy)[]
			{
				(2f, 19f, SolidCheck.Top, 2f, 20f), (-19f, 2f, SolidCheck.Left, -20f, 2f), (19f, -2f, SolidCheck.Right, 20f, -2f),
				(-2f, -19f, SolidCheck.Bottom, -2f, -20f), (0f, 20.5f, SolidCheck.Top, 0f, 20f), (0f, 21.5f, SolidCheck.None, 0f, 21.5f), (-20.5f, 2f, SolidCheck.None, -20.5f, 2f),
			};
			foreach (var c in cases)
			{
				b.position = new Vector2(c.x, c.y);
				Assert.Equal(c.side, FPCollision.SolidAABB(a, box, b, box));
				Assert.Equal((c.ox, c.oy), (b.position.x, b.position.y));
			}
			b.position = new Vector2(0f, 19f);
			// A box without enabled set gives None even when overlapping.
			Assert.Equal(SolidCheck.None, FPCollision.SolidAABB(a, box, b, new FPHitBox { top = 10f, bottom = -10f, right = 10f, left = -10f }));
		}

		[Fact]
		public void MovementLandsWalksOffLedgeAndStopsAtWall()
		{
			Scene s = Host.Run("box -300 0 0 40", "box 150 0 250 200", "player LILAC -50 100", "- x40");
			Assert.True(s.player.onGround);
			// The player lands on the first box top at 40, so y is 72.
			Assert.Equal(72f, s.player.position.y);
			s.Run("right x25");
			// Twenty-five frames of walking right carry the player off the box's right edge at 0.
			Assert.False(s.player.onGround);
			s.Run("right x40");
			Assert.True(s.player.onGround);
			// The player lands on the floor at 32 and stops at x 142, against the wall box
			// starting at 150. Ground speed is zeroed and the wall collider is recorded.
			Assert.Equal((142f, 32f), (s.player.position.x, s.player.position.y));
			Assert.Equal(0f, s.player.groundVel);
			Assert.NotNull(s.player.colliderWall);
		}

		[Fact]
		public void CameraFollowsUsesLookOffsetOnceAndKeepsAboveBoundary()
		{
			Scene s = Host.Run("player LILAC", "- x40", "right x20");
			FPCamera c = FPCamera.stageCamera;
			Assert.Equal((s.player.position.x, 32f), (c.transform.position.x, c.transform.position.y));
			Go(s, "set FPCamera.lookOffsetY 50", "-");
			// The look offset moves the camera for one frame only: 32 + 50 = 82, then back to 32.
			Assert.Equal(82f, c.transform.position.y);
			s.Run("-");
			Assert.Equal(32f, c.transform.position.y);
			Go(s, "set FPCamera.lookOffsetY -100", "-");
			// A downward look of -100 gives a camera bottom of -200.
			Assert.Equal(-200f, c.bottom);
		}

		[Fact]
		public void FadeMusicSilencesTheMusicInAboutASecond()
		{
			Scene s = Host.Run("call FPAudio.FadeMusic", "- x30");
			AudioSource m = FPAudio.instance.music;
			// After 30 frames the volume is about half. By 61 frames it is silent.
			Assert.InRange(m.volume, 0.4f, 0.6f);
			s.Run("- x31");
			Assert.Equal(0f, m.volume);
		}
	}
}
