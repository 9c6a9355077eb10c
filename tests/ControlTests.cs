/*
 * Tests of the touch controls: each starts an enemy-free field through Play.Field, plays simulated
 * fingers on named controls frame by frame and checks the pad, player, camera pivot, animation
 * clip, hit areas, charge glow or status text.
 */
using UnityEngine;
using Xunit;

public class ControlTests
{
	static Vector3 Pad(string name) { return GameObject.Find(name).transform.position; }

	[Fact]
	public void DraggingThePadMovesTurnsAndWalksThePlayerAndTheCameraFollows()
	{
		Play.Field();
		Vector3 start = Pad("GUI_Con");
		// A finger sliding 50 pixels up over 25 frames and kept down walks the player along +z and
		// turns it to face +z.
		Play.Hold("GUI_Con", 0, 50, 25);
		Assert.Equal(1, Pad("GUI_Con").y - start.y, 3);
		Assert.Equal("walk", Play.Chara.playing);
		Assert.InRange(Play.Player.position.z, 0.6f, 0.8f);
		Assert.Equal(0, Play.Player.position.x, 3);
		Assert.Equal(1, Play.Player.forward.z, 3);
		// The wait steps with no touch, lifting the finger, so the pad returns to where it began.
		Play.Run("wait 0.1");
		Assert.Equal(start, Pad("GUI_Con"));

		Transform pivot = GameObject.Find("CameraPivot").transform;
		Play.Hold("GUI_Con", 50, 0, 25);
		Assert.InRange(pivot.forward.x, 0.15f, 0.3f);
		Assert.InRange(Play.Player.position.x, 0.5f, 1);
		Play.Run("wait 0.1");
		Play.Hold("GUI_CameraRot", 0, 50, 25);
		Assert.True(pivot.forward.y < -0.1f);
	}

	[Fact]
	public void ThePadIsHeldWithinTwoUnitsOnEachSide()
	{
		Play.Field();
		Vector3 start = Pad("GUI_Con");
		// At 70 pixels to a unit, a 140-pixel drag gives 140 / 70 = 2 units; each wait lifts the
		// finger before the next drag.
		foreach (Vector2 d in new[] { new Vector2(140, 0), new Vector2(-140, 0), new Vector2(0, 140), new Vector2(0, -140) })
		{
			Play.Hold("GUI_Con", d.x, d.y, 20);
			Assert.Equal(start + new Vector3(d.x, d.y, 0) / 70, Pad("GUI_Con"));
			Play.Run("wait 0.1");
		}
	}

	// The highest the player gets with the jump button held for the frames.
	static float Peak(int frames)
	{
		Play.Field();
		float top = 0;
		for (int i = 0; i < 60; i++)
		{
			// Each held frame is its own one-frame Hold, so the button sees a touch begin; later
			// frames step with no input.
			if (i < frames) Play.Hold("GUI_Jump", 0, 0, 1);
			else Engine.Step(KeyCode.None);
			top = System.Math.Max(top, Play.Player.position.y);
			if (i == 5) Assert.Equal("jump", Play.Chara.playing);
		}
		return top;
	}

	[Fact]
	public void JumpingLiftsLongerWhileHeldUpToTheLimitAndLands()
	{
		float tap = Peak(2), held = Peak(20);
		// Twenty frames rise at least 0.5 higher than a tap, but thirty peak at the same height,
		// so the lift ends at the hold limit.
		Assert.True(tap > 0.5f && held > tap + 0.5f);
		Assert.Equal(held, Peak(30), 3);
		Assert.Contains("player=(0.00, 0.00, 0.00) clip=idol", Play.Run("wait 1"));
	}

	static bool On(string area) { return Play.Get<BoxCollider>(area).enabled; }

	[Fact]
	public void TapsChainTheComboWhileTheOneBeforePlaysWithTheHitAreaOnInItsWindow()
	{
		Play.Field();
		Assert.Contains("clip=atk ", Play.Tap("GUI_Attack"));
		Assert.False(On("atkAria_handR"));
		// The hand's hit area is off when the attack starts and on 0.35 seconds in.
		Play.Run("wait 0.35");
		Assert.True(On("atkAria_handR"));
		Assert.Contains("clip=atk2 ", Play.Tap("GUI_Attack"));
		Play.Run("wait 0.2");
		Assert.Contains("clip=atk3 ", Play.Tap("GUI_Attack"));
		Assert.Equal(10, Play.CC2.atkDamage);
		Play.Run("wait 1");
		Assert.False(On("atkAria_handR"));
		Assert.Contains("clip=atk ", Play.Tap("GUI_Attack"));

		Play.Run("wait 0.3");
		Play.Tap("GUI_Jump");
		Assert.Contains("clip=jumpAtk ", Play.Tap("GUI_Attack"));
		Play.Run("wait 0.3");
		Assert.True(On("atkAria_footR"));
	}

	// Holds the attack button for the seconds, then lifts it.
	static string Charge(float seconds)
	{
		Play.Field();
		// Holds for seconds / Engine.step frames, then the wait's empty frames lift the finger and
		// release the charge.
		Play.Hold("GUI_Attack", 0, 0, (int)(seconds / Engine.step));
		return Play.Run("wait 0.1");
	}

	[Fact]
	public void ChargingGlowsAndReleasesASpinThatHoldsThePlayer()
	{
		Charge(2.5f);
		Assert.Equal("skill1", Play.Chara.playing);
		Assert.Equal(20, Play.CC2.atkDamage);
		Play.Run("drag 150 130 150 230 0.5");
		Assert.Equal(Vector3.zero, Play.Player.position);
	}

	[Fact]
	public void ChargeTurnsGreenPastTwoAndRedPastFourSeconds()
	{
		Play.Field();
		ParticleSystem glow = Play.Get<ParticleSystem>("charge");
		// No touchless frame falls between these Holds, so the button stays held across them: 50,
		// then 105, then 205 frames in all.
		Play.Hold("GUI_Attack", 0, 0, 50);
		Assert.Equal(Color.yellow, glow.startColor);
		Assert.Equal(8, glow.emissionRate);
		Play.Hold("GUI_Attack", 0, 0, 55);
		Assert.Equal(Color.green, glow.startColor);
		Play.Hold("GUI_Attack", 0, 0, 100);
		Assert.Equal(Color.red, glow.startColor);
		Play.Run("wait 0.1");
		Assert.Equal("skill2", Play.Chara.playing);
		Assert.Equal(50, Play.CC2.atkDamage);
		Assert.Contains("clip=idol", Charge(1));
		Assert.Equal(0, Play.Get<ParticleSystem>("charge").emissionRate);
	}

	[Fact]
	public void UpgradesAddToSpeedJumpLifeAndDamage()
	{
		Play.Field("lvSpeed=1.0", "lvJump=0.2", "lvLife=10", "lvAtk=0.5");
		// Base life is 50 in the other tests, so lvLife=10 gives 60.
		Assert.Contains("Life:60", Play.Tap("GUI_Attack"));
		Assert.Equal(6, Play.CC2.atkDamage);
		CameraRelativeControl crc = Play.Player.GetComponent<CameraRelativeControl>();
		Assert.Equal(4, crc.speed);
		Assert.Equal(0.5f, crc.jumpTimeLimit, 3);
	}
}
