using UnityEngine;
using System.IO;

/// <summary>
/// The game's own files, in the persistent data folder.
/// </summary>
public static class FileIO
{
	public static string PathOf(string name)
	{
		return Path.Combine(Application.persistentDataPath, name);
	}

	public static bool Exist(string name)
	{
		return File.Exists(PathOf(name));
	}

	public static void Delete(string name)
	{
		if (Exist(name)) File.Delete(PathOf(name));
	}
}
