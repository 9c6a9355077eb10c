// Builds in code what Unity's "game" scene and the prefabs hold, with the names, tags, layers and
// inspector values that the scripts look for. No scene file is written; there is no art.
using System.Collections.Generic;
using UnityEngine;

public static class Scene
{
	// Each control's and button's screen point on the 800 x 480 screen.
	public static readonly Dictionary<string, Vector2> points = new Dictionary<string, Vector2>
	{
		{ "GUI_Con", new Vector2(150, 130) }, { "GUI_CameraRot", new Vector2(650, 380) },
		{ "GUI_Attack", new Vector2(560, 80) }, { "GUI_Jump", new Vector2(700, 80) },
		{ "Bt_select", new Vector2(280, 340) }, { "Bt_next", new Vector2(400, 340) },
		{ "Bt_other", new Vector2(520, 340) }, { "Bt_retry", new Vector2(400, 200) },
		{ "Bt_return", new Vector2(60, 440) },
	};

	/// <summary>
	/// Names of the enemy prefabs, each registered by Prefabs under "Enemy/" plus the name; the
	/// order is the same as the ENEMY_STATE values.
	/// </summary>
	public static readonly string[] enemyKinds = { "man1", "man2", "man_bat", "man2_knife", "man2_sword", "man_gun", "man_fireGun" };

	/// <summary>
	/// The parent is set before localPosition, so x, y and z are offsets from the parent; with no
	/// parent they are world coordinates.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = "Untagged")
	{
		GameObject g = new GameObject(name) { tag = tag };
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	static BoxCollider Box(GameObject g, float size, bool trigger)
	{
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.size = new Vector3(size, size, size);
		box.isTrigger = trigger;
		return box;
	}

	static AudioClip Clip(string name) { return new AudioClip { name = name }; }

	/// <summary>
	/// Clips in once play a single time, with a length chosen by name: damage 0.5 s, skill1 1.5 s,
	/// and atk or any other 0.8 s. Clips in loop last 1 s and repeat.
	/// </summary>
	static Animation Clips(GameObject g, string once, string loop)
	{
		Animation a = g.AddComponent<Animation>();
		foreach (string n in once.Split(' ')) a.AddClip(n, n == "damage" ? 0.5f : n.StartsWith("skill") ? 1.5f : 0.8f, WrapMode.Once);
		foreach (string n in loop.Split(' ')) a.AddClip(n, 1);
		return a;
	}

	public static void Game()
	{
		GameObject pivot = Make("CameraPivot");
		GameObject offset = Make("CameraOffset", pivot.transform, 0, 5, -10);
		Make("PlayerSpawn");

		GameObject player = Make("Player", tag: "Player");
		player.AddComponent<CharacterController>();
		player.AddComponent<AudioSource>();
		GameObject chara = Make("Chara", player.transform, tag: "Chara");
		Clips(chara, "atk atk2 atk3 skill1 skill2 jumpAtk down pose damage", "idol walk jump");
		// The hit areas reach enemies around the player.
		foreach (string n in new[] { "atkAria_handR", "atkAria_footR" })
		{
			GameObject area = Make(n, chara.transform, 0, 1, 0);
			// Each hit area is a trigger cube 4 units wide, one unit above Chara, and it starts
			// disabled.
			Box(area, 4, true).enabled = false;
			AtkPlayer atk = area.AddComponent<AtkPlayer>();
			atk.se_damage = Clip("se_damage");
			atk.se_down = Clip("se_down");
			area.AddComponent<AudioSource>();
		}
		// The charge particles hang under the player but are handed to ConChara2 on the main
		// camera as particleChage.
		ParticleSystem charge = Make("charge", player.transform).AddComponent<ParticleSystem>();
		CameraRelativeControl crc = player.AddComponent<CameraRelativeControl>();
		crc.cameraPivot = pivot.transform;
		crc.cameraTransform = offset.transform;
		crc.se_select = Clip("se_select");
		crc.se_goal = Clip("se_goal");

		// The cameras and the controls stand apart from the play field.
		GameObject main = Make("Main Camera", x: 1000, tag: "MainCamera");
		Camera camera = main.AddComponent<Camera>();
		ConChara2 cc2 = main.AddComponent<ConChara2>();
		cc2.cameraPivot = pivot.transform;
		cc2.particleChage = charge;
		cc2.se_playerDamage = Clip("se_playerDamage");
		Make("GUICamera", x: 1000).AddComponent<Camera>();
		foreach (KeyValuePair<string, Vector2> p in points)
		{
			// The main camera has no rotation, so the ray runs along +z. For GUI_Con at (150, 130)
			// the offset is (-5, -2.2, 0), the ray starts at (995, -2.2, 0), and the control
			// stands 10 units along it at (995, -2.2, 10).
			Ray ray = camera.ScreenPointToRay(p.Value);
			Vector3 at = ray.origin + ray.direction * 10;
			GameObject control = Make(p.Key, null, at.x, at.y, at.z);
			control.layer = 10;
			Box(control, 2, false);
			// Of the keys in points, only GUI_Con and GUI_CameraRot begin with GUI_C, so only
			// those two spring back.
			if (p.Key.StartsWith("GUI_C")) control.AddComponent<PosReset>();
		}
		// Game.Status finds the HUD by the name GUI_Life and reports its text.
		Make("GUI_Life", x: 1000, y: 4, z: 10).AddComponent<TextMesh>();

		Make("goal", z: 20);
		Make("particle_clear", z: 20);
		// Both ready and go carry the tag ready.
		Make("ready", tag: "ready");
		Make("go", tag: "ready");
	}

	/// <summary>
	/// Engine.Register takes each finished object out of the scene list, so the Clear in
	/// Engine.Load leaves these prefabs alive.
	/// </summary>
	public static void Prefabs()
	{
		foreach (string kind in enemyKinds)
		{
			GameObject enemy = Make(kind, tag: "Enemy");
			enemy.AddComponent<CharacterController>();
			enemy.AddComponent<ConEnemy>();
			Clips(enemy, "atk damage", "walk");
			SkinnedMeshRenderer skin = Make("body", enemy.transform).AddComponent<SkinnedMeshRenderer>();
			skin.sharedMesh = new Mesh { name = kind };
			skin.material = new Material { name = kind };
			// man_gun gets a gun point, man_fireGun a fire point and every other kind a weapon.
			// Each sits 1 up and 0.8 ahead of the root.
			GameObject weapon = Make(kind == "man_gun" ? "gun" : kind == "man_fireGun" ? "fire" : "weapon", enemy.transform, 0, 1, 0.8f);
			// At 3 a second and 0.02 s steps the flame gains 0.06 a frame, so while it plays it
			// casts its ray about every 17th frame.
			if (kind == "man_fireGun") weapon.AddComponent<ParticleSystem>().emissionRate = 3;
			else if (kind != "man_gun") Box(weapon, 1.2f, true).enabled = false;
			weapon.AddComponent<AtkEnemy>();
			Engine.Register("Enemy/" + kind, enemy);
		}

		// It is registered under Bullet, the path ConEnemy loads when a gun enemy fires.
		GameObject bullet = Make("Bullet");
		Box(bullet, 0.3f, true);
		bullet.AddComponent<AtkEnemy>();
		Engine.Register("Bullet", bullet);

		GameObject rag = Make("man1_rag");
		GameObject body = Make("body", rag.transform);
		body.AddComponent<SkinnedMeshRenderer>();
		// The Rigidbody makes the ragdoll body fall under gravity each step.
		body.AddComponent<Rigidbody>();
		Engine.Register("man1_rag", rag);

		for (int i = 1; i <= 4; i++) Engine.Register("Stage/env" + i, Make("env" + i, tag: "EnvRoot"));
	}
}
