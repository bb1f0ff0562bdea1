using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Pelvato;

/// <summary>
/// The ranking of finished runs, best first, kept in its own file.
/// </summary>
public class RankList : Control
{
	const string RANK_FILE = "dx_ranking";
	static RankList _instance = null;

	public static bool bShow {
		get { return _instance != null; }
		set {
			if (value) {
				if (_instance == null) _instance = Obj.Load<RankList>("Prefabs/UI/ranking");
			} else if (_instance != null) {
				Destroy(_instance.gameObject);
				_instance = null;
			}
		}
	}

	public static JSONNode Load()
	{
		return FileIO.Exist(RANK_FILE) ? JSONNode.LoadFromFile(FileIO.PathOf(RANK_FILE)) : new JSONArray();
	}

	/// <summary>
	/// Adds a finished run: the deeper floor, then the higher level, then the fewer turns first;
	/// the best ten are kept.
	/// </summary>
	public static void Add(string className, int level, int floor, int turn, string deadType)
	{
		List<JSONNode> runs = new List<JSONNode>(Load().Childs);
		JSONNode run = new JSONClass();
		run["class"] = className;
		run["level"] = level;
		run["floor"] = floor;
		run["turn"] = turn;
		run["dead"] = deadType;
		runs.Add(run);
		runs.Sort((x, y) => x["floor"].AsInt != y["floor"].AsInt ? y["floor"].AsInt - x["floor"].AsInt
			: x["level"].AsInt != y["level"].AsInt ? y["level"].AsInt - x["level"].AsInt : x["turn"].AsInt - y["turn"].AsInt);
		JSONNode list = new JSONArray();
		for (int i = 0; i < runs.Count && i < 10; i++) list.Add(runs[i]);
		list.SaveToFile(FileIO.PathOf(RANK_FILE));
	}

	public override void OnStart()
	{
		Text t = GetChild<Text>("Text");
		JSONNode list = Load();
		t.text = list.Count == 0 ? Res.GetString("norank") : string.Empty;
		int i = 0;
		foreach (JSONNode run in list.Childs)
			t.text += string.Format(Res.GetString("rank"), ++i, Res.GetString(run["class"]), run["level"].AsInt, run["floor"].AsInt, run["turn"].AsInt, (string)run["dead"]) + "\n";
	}

	/// <summary>
	/// Input in the top 16 units is left to the buttons there.
	/// </summary>
	public override bool IsBound(float _x, float _y)
	{
		return _y <= g.hh - 16;
	}

	public override bool OnKeyPress(KeyCode keycode)
	{
		if (keycode == KeyCode.Escape) bShow = false;
		return true;
	}
}
