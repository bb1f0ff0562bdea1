// The engine player's stand-in: loads a level, then runs typed commands, one a line
// (see README): tap, drag, key, wait, screen, world, quit.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Pelvato;

public static class Host
{
	const int FRAMES = 5;

	static int Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : "Title", Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(AppContext.BaseDirectory, "save"));
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
			if (!Run(line, Console.Out)) break;
		return 0;
	}

	/// <summary>Keeps the game's files in dataDir, which becomes the working directory, and loads the level.</summary>
	public static void Start(string level, string dataDir)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		Directory.CreateDirectory(dataDir);
		Directory.SetCurrentDirectory(dataDir);
		// Unity's Application.persistentDataPath is read-only and chosen by the platform, but here
		// it is assigned, so the game's saved files go to dataDir.
		Application.persistentDataPath = dataDir;
		Engine.quit = false;
		AppDomain.CurrentDomain.Load("Game");
		Engine.LoadLevel(level);
		Engine.Step(FRAMES);
	}

	static Vector2 Pixel(float x, float y)
	{
		Camera c = Obj.mainCamera;
		float w = c.orthographicSize * c.aspect, h = c.orthographicSize;
		return new Vector2(((x / w + 1) / 2 * c.rect.width + c.rect.x) * UnityEngine.Screen.width, ((y / h + 1) / 2 * c.rect.height + c.rect.y) * UnityEngine.Screen.height);
	}

	/// <summary>Runs one command and a few frames after it; false once the game should end.</summary>
	public static bool Run(string line, TextWriter o)
	{
		string[] a = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0) return true;
		float[] n = a.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray();
		switch (a[0]) {
		case "tap":
			Engine.QueueTouch(Pixel(n[0], n[1]), TouchPhase.Began);
			Engine.Step();
			Engine.QueueTouch(Pixel(n[0], n[1]), TouchPhase.Ended);
			break;
		case "drag":
			int steps = n.Length > 4 ? (int)n[4] : 10;
			Engine.QueueTouch(Pixel(n[0], n[1]), TouchPhase.Began);
			for (int i = 1; i <= steps; i++) {
				Engine.Step();
				Engine.QueueTouch(Pixel(n[0] + (n[2] - n[0]) * i / steps, n[1] + (n[3] - n[1]) * i / steps), TouchPhase.Moved);
			}
			Engine.Step();
			Engine.QueueTouch(Pixel(n[2], n[3]), TouchPhase.Ended);
			break;
		case "key":
			Engine.QueueKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
			break;
		case "wait":
			Engine.Step((int)n[0]);
			break;
		case "screen":
			Screen(o);
			break;
		case "world":
			World(o);
			break;
		case "quit":
			return false;
		default:
			o.WriteLine("unknown command: " + a[0]);
			return true;
		}
		Engine.Step(FRAMES);
		return !Engine.quit;
	}

	static string Pos(float x, float y) { return "(" + Math.Round(x, 1) + ", " + Math.Round(y, 1) + ")"; }
	static string Quote(string s) { return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\""; }

	static string Colour(Color c) { uint u = g.Color2Int(c); return u == 0xFFFFFFFF ? "" : " #" + u.ToString("X8"); }

	/// <summary>Each shown text with its text, and each shown button with the item it holds, top to bottom.</summary>
	static void Screen(TextWriter o)
	{
		var rows = Obj.FindObjectsOfType<Text>().Where(t => !t.bHide && t.color.a > 0.01f && !string.IsNullOrEmpty(t.text))
			.Select(t => (t.y, t.x, "text " + t.name + " " + Pos(t.x, t.y) + " " + Quote(t.text) + Colour(t.color)))
			.Concat(Obj.FindObjectsOfType<CtrlButton>().Where(b => !b.bHide && b.color.a > 0.01f)
			.Select(b => ((b.top + b.bottom) / 2, (b.left + b.right) / 2, "button " + b.name + " " + Pos((b.left + b.right) / 2, (b.top + b.bottom) / 2)
				+ (b.GetComponentInChildren<Item>() != null ? " " + Quote(b.GetComponentInChildren<Item>().name) : ""))));
		foreach (var r in rows.OrderByDescending(r => Math.Round(r.Item1, 1)).ThenBy(r => r.Item2)) o.WriteLine(r.Item3);
	}

	/// <summary>The hero and the units and blocks that are shown: tile, hp and screen position.</summary>
	static void World(TextWriter o)
	{
		if (Stage.a == null) return;
		foreach (Unit u in Obj.FindObjectsOfType<Unit>().Where(u => u == Player.a || (u.bShowing && !(u is Block && (((Block)u).type == Block.Type.FLOOR || ((Block)u).type == Block.Type.WALL))))) {
			Vector3 ui = Stage.a.GetUIPosition(u.position);
			Character c = u as Character;
			string what = u is Block ? "block " + ((Block)u).type : u.GetType().Name.ToLower() + " " + (u is Monster ? ((Monster)u).name : u.name);
			o.WriteLine(what + " tile " + Mathf.RoundToInt(u.position.x) + "," + Mathf.RoundToInt(u.position.z)
				+ (c != null ? " hp " + Mathf.Ceil(c.hp) + "/" + Mathf.Ceil(c.maxhp) : "") + " at " + Pos(ui.x, ui.y));
		}
	}
}
