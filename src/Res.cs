using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's texts in the chosen language (0 English, 1 Korean, 2 Japanese), from the string
/// table, whose rows are an id or key followed by one column a language.
/// </summary>
public static class Res
{
	static LoadScript strings = null;
	static int _lang = -1;

	public static int lang {
		get {
			if (_lang < 0) _lang = Player.GetGameSetup("language").AsInt;
			return _lang;
		}
		set {
			_lang = value;
			Player.SetGameSetup("language", value);
		}
	}

	public static string GetString(int id)
	{
		return GetString(id.ToString());
	}

	public static string GetString(string key)
	{
		if (strings == null) strings = new LoadScript("string");
		return strings.Get(key);
	}
}

/// <summary>
/// Reads a table of the Resources folder by row id: goOffset chooses the row, getString gives its
/// text in the current language.
/// </summary>
public class LoadScript
{
	Dictionary<string, string[]> rows = new Dictionary<string, string[]>();
	string offset;

	public LoadScript(string name)
	{
		foreach (string[] row in CSVReader.SplitCsvGrid(name)) rows[row[0]] = row;
	}

	public void goOffset(int idx)
	{
		offset = idx.ToString();
	}

	public string getString()
	{
		return Get(offset);
	}

	public string Get(string key)
	{
		string[] row;
		if (!rows.TryGetValue(key, out row)) return key;
		return row[Res.lang + 1].Replace("\\n", "\n");
	}
}

/// <summary>
/// CSV tables of the Resources folder. A quoted field may hold commas and doubled quotes; empty
/// lines are skipped.
/// </summary>
public static class CSVReader
{
	static Dictionary<string, string[][]> tables = new Dictionary<string, string[][]>();

	public static string[][] SplitCsvGrid(string name)
	{
		string[][] grid;
		if (tables.TryGetValue(name, out grid)) return grid;
		List<string[]> rows = new List<string[]>();
		foreach (string line in ((TextAsset)Resources.Load(name, typeof(TextAsset))).text.Split('\n')) {
			if (line.Trim().Length == 0) continue;
			List<string> fields = new List<string>();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			bool quote = false;
			string l = line.TrimEnd('\r');
			for (int i = 0; i < l.Length; i++) {
				if (l[i] == '"') {
					if (quote && i + 1 < l.Length && l[i + 1] == '"') sb.Append(l[++i]);
					else quote = !quote;
				} else if (l[i] == ',' && !quote) {
					fields.Add(sb.ToString());
					sb.Length = 0;
				} else sb.Append(l[i]);
			}
			fields.Add(sb.ToString());
			rows.Add(fields.ToArray());
		}
		return tables[name] = rows.ToArray();
	}

	public static string[] GetRowData(string name, int row)
	{
		return SplitCsvGrid(name)[row];
	}

	public static int GetLength(string name)
	{
		return SplitCsvGrid(name).Length;
	}
}
