/*
 * Tests of stage setup: scenery, enemies, the stage item and the ready sign, read through scene
 * lookups and the status text.
 */
using UnityEngine;
using Xunit;

public class StageTests
{
	[Fact]
	public void StageSetupPicksSceneryEnemiesAndItem()
	{
		Play.Start("selectStage=25");
		string status = Play.Run("wait 0.1");
		Assert.NotNull(GameObject.Find("env3(Clone)"));
		Assert.NotNull(GameObject.Find("tile3(Clone)"));
		Assert.NotNull(GameObject.Find("item25(Clone)"));
		// Stage 25 places five enemies while the HUD counts 16 in all.
		Assert.Equal(5, GameObject.FindGameObjectsWithTag("Enemy").Length);
		Assert.Contains("Enemy:16", status);
	}

	[Theory]
	[InlineData("selectStage=25", "stageItem25=1")]
	[InlineData("selectStage=40")]
	public void NoItemWhenTakenOrOnTheLastStage(params string[] prefs)
	{
		Play.Start(prefs);
		Assert.Null(GameObject.Find(prefs.Length > 1 ? "item25(Clone)" : "item40(Clone)"));
	}

	[Fact]
	public void ReadyHidesAfterOneAndAHalfSecondsAndTheHudStaysCurrent()
	{
		Play.Start("selectStage=3");
		// The ready sign is still up at 1.4 seconds and gone by 1.6.
		Assert.Contains("Life:50 Enemy:4", Play.Run("wait 1.4"));
		Assert.NotNull(GameObject.Find("ready"));
		Play.Run("wait 0.2");
		Assert.Null(GameObject.Find("ready"));
		Assert.Null(GameObject.Find("go"));
	}
}
