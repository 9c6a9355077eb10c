/*
 * Tests of how a round ends: losing or clearing, the buttons that follow, ad calls and saved stage
 * prefs, read through status text and Play.Out's lines.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class EndTests
{
	static CameraRelativeControl CRC { get { return Play.Player.GetComponent<CameraRelativeControl>(); } }

	static void AssertThePivotTurns()
	{
		Transform pivot = GameObject.Find("CameraPivot").transform;
		Vector3 turning = pivot.forward;
		Play.Run("wait 0.5");
		Assert.NotEqual(turning, pivot.forward);
	}

	static string Printed { get { return Play.Out.ToString().Replace("\r", ""); } }

	/// <summary>
	/// Counts printed lines equal to the pattern, allowing a trailing \r.
	/// </summary>
	static int Count(string line) { return Regex.Matches(Play.Out.ToString(), "^" + line + "\r?$", RegexOptions.Multiline).Count; }

	[Fact]
	public void LosingAllLifeEndsTheRoundWithRetrySelectAndOtherAndRetryReloads()
	{
		Play.Start("selectStage=40");
		string status = Play.Run("wait 60");
		Assert.Contains("Life:0 ", status);
		Assert.Contains("clip=down ", status);
		Assert.Contains("buttons=Bt_retry,Bt_select,Bt_other ", status);
		// Losing disables the player's controller, and the ad icon shows once; after the end the
		// camera pivot keeps turning.
		Assert.False(Play.Player.GetComponent<CharacterController>().enabled);
		Assert.Equal(1, Count("ad icon shown"));
		AssertThePivotTurns();

		Play.Tap("Bt_retry");
		// Retry reloads the game level, so a second 'level game' line is printed and life is back
		// to 50.
		Assert.Contains("Life:50 Enemy:22 ", Play.Run("wait 1"));
		Assert.Equal(2, Count("level game"));
	}

	[Fact]
	public void TheGameOverAdComesOnlyTheFirstTime()
	{
		Play.Field();
		CRC.checkGameOver();
		CRC.checkGameOver();
		Assert.Equal(1, Count("ad icon shown"));
		Assert.Contains("buttons=Bt_retry,Bt_select,Bt_other ", Play.Run("wait 1"));
	}

	[Fact]
	public void ClearingTheStageShowsTheGoalThenNextWhichLoadsTheNextStageOnce()
	{
		Play.Start("selectStage=1");
		Play.FightToTheEnd();
		Assert.Equal(1, Count("ad icon shown"));
		// The goal is placed only some time after the last enemy falls: absent at once, there 2.2
		// seconds later.
		Assert.Null(GameObject.Find("goal"));
		Play.Run("wait 2.2");
		Assert.NotNull(GameObject.Find("goal"));
		Assert.NotNull(GameObject.Find("particle_clear"));
		Assert.Equal(1, Count("sound se_goal"));
		string status = Play.Run("wait 2");
		// The replace drops the enemies field so the clip and buttons parts can be matched as one
		// run.
		Assert.Contains("clip=pose buttons=Bt_next,Bt_select,Bt_other ", Regex.Replace(status, "enemies=0 ", ""));
		Assert.Equal(1, PlayerPrefs.GetInt("clearStage"));
		AssertThePivotTurns();

		// Tapping twice loads the game level only once, as stage 2 with four enemies.
		Play.Run("touch 400 340 0.1", "wait 0.1", "touch 400 340 0.1");
		Assert.Contains("Life:50 Enemy:4 ", Play.Run("wait 1"));
		Assert.Equal(2, PlayerPrefs.GetInt("selectStage"));
		Assert.Equal(2, Count("level game"));
	}

	[Theory]
	[InlineData("selectStage=40", 40, "buttons=Bt_select,Bt_other ")]
	[InlineData("selectStage=5", 9, "buttons=Bt_next,Bt_select,Bt_other ")]
	public void TheLastStageHasNoNextAndClearStageNeverDrops(string stage, int cleared, string buttons)
	{
		// With clearStage 9, stage 40 raises it to 40 with no next button, while stage 5 leaves it
		// at 9.
		Play.Start(stage, "clearStage=9");
		Play.Run("wait 0.1");
		CRC.nextStageSetting();
		Assert.Contains(buttons, Play.Run("wait 0.1"));
		Assert.Equal(cleared, PlayerPrefs.GetInt("clearStage"));
	}

	[Fact]
	public void SelectOtherAndReturnButtons()
	{
		Play.Field();
		CRC.checkGameOver();
		Play.Run("wait 1");
		Play.Out.GetStringBuilder().Clear();
		Play.Tap("Bt_other");
		Assert.Contains("java jp.basicinc.gamefeat.android.sdk.controller.GameFeatAppController.show", Play.Out.ToString());
		Play.Run("wait 0.1");
		Play.Tap("Bt_select");
		Assert.Contains("level=select", Play.Run("wait 0.5"));
		Assert.Contains("ad icon hidden\nlevel select", Printed);

		Play.Field();
		Play.Tap("Bt_return");
		Assert.Contains("ad dialog shown\nlevel select", Printed);
	}

	[Fact]
	public void TheBackKeyLoadsSelectOnlyWithNoFingerDown()
	{
		Play.Field();
		// Escape with a finger down keeps the level; with no touch it loads select.
		Engine.Step(KeyCode.Escape, new Touch { position = Scene.points["GUI_Con"] });
		Assert.Equal("game", Application.loadedLevelName);
		Assert.Contains("level=select", Play.Run("key Escape"));
	}
}
