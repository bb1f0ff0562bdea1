using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game through the host, as a player does, with its files in a folder of its own.</summary>
static class Play
{
	public static readonly string Dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	public static void Start(string level) { Host.Start(level, Dir); }

	public static string Run(params string[] lines)
	{
		StringWriter o = new StringWriter();
		foreach (string l in lines) Host.Run(l, o);
		return o.ToString();
	}
}
