using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example's game with the prefs and plays its commands; Out keeps what was printed.
public static class Play
{
	public static StringWriter Out;

	public static void Start(params string[] prefs)
	{
		Engine.Out = Out = new StringWriter();
		Game.Start(prefs);
	}

	// A field with no enemies (a stage number outside 1 to 40 places none), a second after the
	// start, when the player may attack.
	public static void Field(params string[] prefs)
	{
		Start(prefs.Concat(new[] { "selectStage=0" }).ToArray());
		Game.Run("wait 1");
	}

	public static string Run(params string[] lines)
	{
		string status = null;
		foreach (string line in lines) status = Game.Run(line);
		return status;
	}

	public static string Tap(string control)
	{
		Vector2 p = Scene.points[control];
		return Game.Run("touch " + p.x + " " + p.y + " 0.1");
	}

	// Two-hit combos until the HUD counts no enemy.
	public static void FightToTheEnd()
	{
		for (int i = 0; i < 80 && !Run("touch 560 80 0.1", "wait 0.3", "touch 560 80 0.1", "wait 0.7").Contains("Enemy:0"); i++) { }
	}

	// A finger on the control, moved by dx,dy pixels over the frames and kept down.
	public static void Hold(string control, float dx, float dy, int frames)
	{
		Vector2 p = Scene.points[control];
		for (int i = 0; i < frames; i++)
		{
			float k = (i + 1f) / frames;
			Engine.Step(KeyCode.None, new Touch { position = new Vector2(p.x + dx * k, p.y + dy * k), phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved });
		}
	}

	public static Transform Player { get { return GameObject.FindGameObjectWithTag("Player").transform; } }

	public static ConChara2 CC2 { get { return Get<ConChara2>("Main Camera"); } }

	public static Animation Chara { get { return GameObject.FindGameObjectWithTag("Chara").animation; } }

	public static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
}
