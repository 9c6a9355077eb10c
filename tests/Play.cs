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

	public static string Run(params string[] lines) { return lines.Select(Game.Run).Last(); }

	public static string Tap(string control, float seconds = 0.1f)
	{
		Vector2 p = Scene.points[control];
		return Game.Run("touch " + p.x + " " + p.y + " " + seconds);
	}

	public static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
}
