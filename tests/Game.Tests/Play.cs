using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game through the host, as a player does, with its files in a folder of its own.</summary>
static class Play
{
	public static readonly string Dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	public static void Start(string level)
	{
		UnityEngine.Engine.errors.Clear();
		Host.Start(level, Dir);
		Check();
	}

	/// <summary>Fails with the first exception that a behaviour of the game threw.</summary>
	public static void Check()
	{
		if (UnityEngine.Engine.errors.Count > 0) throw new Exception("the game threw", UnityEngine.Engine.errors[0]);
	}

	/// <summary>Forgets the game's files and the settings read from them.</summary>
	public static void Fresh()
	{
		if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
		Stage.bMaxStage = false;
		typeof(Player).GetField("gameSetup", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(Res).GetField("_lang", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -1);
	}

	/// <summary>A new game of the first class in slot 0, on a floor made from the seed.</summary>
	public static Player NewGame(int seed = 1)
	{
		Fresh();
		UnityEngine.Random.InitState(seed);
		SceneTITLE.bFirstShow = false;
		Start("Title");
		Run("wait 70", "tap 0 10", "tap -136 17", "tap 123 -69", "wait 10");
		return Player.a;
	}

	/// <summary>Taps where a world point shows on the screen.</summary>
	public static string Tap(UnityEngine.Vector3 world)
	{
		UnityEngine.Vector3 ui = Stage.a.GetUIPosition(world);
		return Run("tap " + ui.x.ToString(CultureInfo.InvariantCulture) + " " + ui.y.ToString(CultureInfo.InvariantCulture));
	}

	public static string Run(params string[] lines)
	{
		StringWriter o = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(o);
		try {
			foreach (string l in lines) Host.Run(l, o);
		} finally {
			Console.SetOut(console);
		}
		Check();
		return o.ToString();
	}
}
