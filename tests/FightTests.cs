/*
 * Tests of combat: enemies fight the player, and the checks read ragdolls, the HUD's enemy count,
 * life lost per hit, sword damage per stage and a shot's range.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FightTests
{
	static GameObject Spawn(string path, float y, float z)
	{
		GameObject made = (GameObject)Object.Instantiate(Resources.Load(path, typeof(GameObject)));
		made.transform.position = new Vector3(0, y, z);
		return made;
	}

	static GameObject Enemy(string kind, float z) { return Spawn("Enemy/" + kind, 0, z); }

	[Fact]
	public void CombosBeatEveryEnemyAndClearTheRound()
	{
		Play.Start("selectStage=1");
		Play.FightToTheEnd();
		Assert.Contains("sound se_damage", Play.Out.ToString());
		Assert.Contains("sound se_down", Play.Out.ToString());
		Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
		Assert.False(Play.CC2.loopFlg);
		Assert.False(Play.Player.GetComponent<CameraRelativeControl>().loopFlg);
	}

	[Fact]
	public void ARagdollTakesTheEnemysLookIsThrownByTheAttackAndGoesAfterThreeSeconds()
	{
		// Each pass starts a fresh field: a plain two-touch combo, then charges of 2.5 and 4.5
		// seconds.
		foreach (float charge in new[] { 0, 2.5f, 4.5f })
		{
			Play.Field();
			Enemy("man2_knife", 1.4f);
			Play.Run("wait 0.1");
			if (charge == 0) Play.Run("touch 560 80 0.1", "wait 0.3", "touch 560 80 0.1", "wait 0.6");
			else
			{
				Play.Hold("GUI_Attack", 0, 0, (int)(charge / Engine.step));
				Play.Run("wait 1");
			}
			GameObject rag = GameObject.Find("man1_rag(Clone)");
			SkinnedMeshRenderer skin = rag.GetComponentInChildren(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
			Assert.Equal("man2_knife", skin.sharedMesh.name);
			Assert.Equal("man2_knife", skin.material.name);
			Rigidbody body = rag.GetComponentInChildren(typeof(Rigidbody)) as Rigidbody;
			// Stronger attacks throw harder: the ranges, checked along +x and -z, rise from 500 to
			// 2000, to 1000 to 5000, to 5000 to 10000.
			float low = charge == 0 ? 500 : charge < 4 ? 1000 : 5000, high = charge == 0 ? 2000 : charge < 4 ? 5000 : 10000;
			Assert.InRange(body.velocity.x / Engine.step, low, high);
			Assert.InRange(-body.velocity.z / Engine.step, low, high);
			Play.Run("wait 3");
			Assert.Null(GameObject.Find("man1_rag(Clone)"));
		}
	}

	[Fact]
	public void ReservesComeUntilTheTotalLeftEqualsTheNumberFirstPlaced()
	{
		Play.Start("selectStage=6");
		Play.Run("wait 0.1");
		AtkPlayer hand = Play.Get<AtkPlayer>("atkAria_handR");
		foreach (int left in new[] { 5, 4, 3 })
		{
			// A hit that brings the enemy's life to exactly 0 beats it.
			GameObject enemy = GameObject.FindGameObjectWithTag("Enemy");
			// Setting the player's damage to the enemy's life and calling the hand's trigger
			// directly beats one enemy per pass.
			Play.CC2.atkDamage = enemy.GetComponent<ConEnemy>().life;
			hand.OnTriggerEnter(enemy.collider);
			// After each kill the HUD count and the number on the field agree: 5, 4, then 3.
			Assert.Contains("Enemy:" + left, Play.Run("wait 0.1"));
			Assert.Equal(left, GameObject.FindGameObjectsWithTag("Enemy").Length);
		}
	}

	[Fact]
	public void EnemiesComeAndHurtThePlayerDownToZeroThenStop()
	{
		Play.Start("selectStage=29");
		Assert.Contains("Life:0 ", Play.Run("wait 60"));
		Assert.Contains("sound se_playerDamage", Play.Out.ToString());
		Vector3[] at = GameObject.FindGameObjectsWithTag("Enemy").Select(e => e.transform.position).ToArray();
		// Once the player is down, enemies stay exactly where they were over the next second.
		Play.Run("wait 1");
		Assert.Equal(at, GameObject.FindGameObjectsWithTag("Enemy").Select(e => e.transform.position));
	}

	[Fact]
	public void EachKindHurtsByItsOwnDamage()
	{
		int[] damage = { 3, 5, 9, 13, 20, 10, 2 };
		for (int k = 0; k < damage.Length; k++)
		{
			Play.Field();
			Enemy(Scene.enemyKinds[k], 1.4f);
			// Waits up to 100 × 0.02 = 2 seconds and stops at the first loss, so the difference is
			// one hit.
			for (int i = 0; i < 100 && Play.CC2.life == 50; i++) Play.Run("wait 0.02");
			Assert.Equal(damage[k], 50 - Play.CC2.life);
		}
	}

	[Theory]
	[InlineData(10, 20)]
	[InlineData(11, 24)]
	[InlineData(21, 26)]
	[InlineData(31, 28)]
	[InlineData(36, 30)]
	public void DamageGrowsPastStagesTenTwentyThirtyAndThirtyFive(int stage, int sword)
	{
		Play.Start("selectStage=" + stage);
		// The sword enemy is placed 100 units off; its damage reads 20 at stage 10 and rises by 4,
		// 2, 2 and 2 past stages 10, 20, 30 and 35.
		GameObject enemy = Enemy("man2_sword", 100);
		Play.Run("wait 0.1");
		Assert.Equal(sword, ((AtkEnemy)enemy.GetComponentInChildren(typeof(AtkEnemy))).damagePower);
	}

	[Fact]
	public void AShotIsGoneAfterAbout22Units()
	{
		Play.Field();
		Play.Player.GetComponent<CharacterController>().enabled = false;
		GameObject shot = Spawn("Bullet", 1, 10);
		Vector3 last = shot.transform.position;
		// The wait runs in the increment, so last holds the shot's position from the frame before
		// it was gone.
		for (int i = 0; i < 300 && shot; i++, Play.Run("wait 0.02")) last = shot.transform.position;
		Assert.InRange((last - new Vector3(0, 1, 10)).magnitude, 22.1f, 22.4f);
	}
}
