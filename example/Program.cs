// The start: does Unity's part. Registers the prefabs and the "game" scene, sets the PlayerPrefs
// given as KEY=VALUE arguments, loads "game" and plays it from commands read a line at a time.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Game
{
	static void Main(string[] args)
	{
		Start(args);
		string line;
		while ((line = Console.ReadLine()) != null)
			if (line.Trim() != "") Engine.Print(Run(line));
	}

	// A value with a dot is a float, else an int.
	public static void Start(params string[] prefs)
	{
		Engine.Reset();
		Scene.Prefabs();
		Engine.RegisterScene("game", Scene.Game);
		foreach (string[] kv in prefs.Select(p => p.Split('=')))
		{
			if (kv[1].Contains(".")) PlayerPrefs.SetFloat(kv[0], float.Parse(kv[1], CultureInfo.InvariantCulture));
			else PlayerPrefs.SetInt(kv[0], int.Parse(kv[1]));
		}
		Engine.Load("game");
	}

	// Plays one command and answers with the status line.
	public static string Run(string line)
	{
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		float[] n = new float[w.Length - 1];
		bool numbers = w.Skip(1).Select((s, i) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out n[i])).All(ok => ok);
		if (w[0] == "wait" && numbers && n.Length == 1) Hold(null, null, n[0]);
		else if (w[0] == "touch" && numbers && n.Length == 3) Hold(new Vector2(n[0], n[1]), new Vector2(n[0], n[1]), n[2]);
		else if (w[0] == "drag" && numbers && n.Length == 5) Hold(new Vector2(n[0], n[1]), new Vector2(n[2], n[3]), n[4]);
		else if (line.Trim() == "key Escape") Engine.Step(KeyCode.Escape);
		else return "can't read: " + line;
		return Status();
	}

	// A finger held for the seconds, moved from the first point to the second, then lifted; with
	// no points, no finger.
	static void Hold(Vector2? from, Vector2? to, float seconds)
	{
		int frames = Math.Max(1, (int)Math.Round(seconds / Engine.step));
		for (int i = 0; i < frames; i++)
		{
			if (from == null)
			{
				Engine.Step(KeyCode.None);
				continue;
			}
			float k = frames > 1 ? i / (frames - 1f) : 1;
			Vector2 a = from.Value, b = to.Value;
			TouchPhase phase = i == 0 ? TouchPhase.Began : a.x == b.x && a.y == b.y ? TouchPhase.Stationary : TouchPhase.Moved;
			Engine.Step(KeyCode.None, new Touch { position = new Vector2(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k), phase = phase });
		}
		if (to != null) Engine.Step(KeyCode.None, new Touch { position = to.Value, phase = TouchPhase.Ended });
	}

	// Time, the HUD, the player's position, Chara's clip, enemies alive, result buttons, level.
	public static string Status()
	{
		GameObject hud = GameObject.Find("GUI_Life");
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		GameObject chara = GameObject.FindGameObjectWithTag("Chara");
		string[] buttons = new[] { "Bt_next", "Bt_retry", "Bt_select", "Bt_other" }.Where(b => GameObject.Find(b)).ToArray();
		return string.Format(CultureInfo.InvariantCulture, "t={0:F2} {1} player={2} clip={3} enemies={4} buttons={5} level={6}",
			Engine.time, hud ? hud.GetComponent<TextMesh>().text : "-", player ? player.transform.position.ToString() : "-",
			chara ? chara.animation.playing : "-", GameObject.FindGameObjectsWithTag("Enemy").Length,
			buttons.Length > 0 ? string.Join(",", buttons) : "none", Application.loadedLevelName);
	}
}
