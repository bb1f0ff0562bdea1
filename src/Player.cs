using UnityEngine;
using System;
using SimpleJSON;
using Pelvato;

/// <summary>
/// The hero. Its class comes from class-data; its attributes are the raw values plus bonuses.
/// The static part holds the class chosen on the title, the game setup and the saved game list.
/// </summary>
public class Player : Character
{
	public enum Attribute { Strength, Agility, Intellection, Vitality, Will }

	const string SETUP_FILE = "dx_gameSetup";
	const string GAMELIST_FILE = "dx_gameSaveFile";

	static Player _instance = null;
	public static Player a {
		get {
			if (_instance == null) _instance = FindObjectOfType<Player>();
			return _instance;
		}
	}

	public static GoogleAnalyticsV4 gav3 = null;
	public static int classIndex = 0;
	public static int selectLoadSlotNumber = 0;
	public static string className = string.Empty;
	public static int[] classPrimeAttri = new int[2];
	public static float classHPBonus = 0;
	public static float classMPBonus = 0;
	static JSONNode gameSetup = null;

	public int strBonus, dexBonus, intBonus, wipBonus, vitBonus;
	public int damageMod;
	public int brokeBoxNum, slainMonsterNum, getGoldNum, eatFoodNum, takeDamageNum, openDoorNum;
	public int maxstage;
	public int playerVersion;
	public float maxWeight = 50f;
	public float xp = 0;
	public float maxxp = 1;
	public float fp, maxfp;
	public float turn;
	public float travelRange;
	public bool bDie = false;
	public Spell currentSpell = null;

	public int strength { get { throw new NotImplementedException("issue 5"); } set { throw new NotImplementedException("issue 5"); } }
	public int agility { get { throw new NotImplementedException("issue 5"); } set { throw new NotImplementedException("issue 5"); } }
	public int intellect { get { throw new NotImplementedException("issue 5"); } set { throw new NotImplementedException("issue 5"); } }
	public int vitality { get { throw new NotImplementedException("issue 5"); } set { throw new NotImplementedException("issue 5"); } }
	public int willpower { get { throw new NotImplementedException("issue 5"); } set { throw new NotImplementedException("issue 5"); } }
	public int getLawData(string attribute) { throw new NotImplementedException("issue 5"); }
	public float damageBonus { get { throw new NotImplementedException("issue 7"); } }
	public Weapon weapon { get { throw new NotImplementedException("issue 7"); } }
	public EquiptSlot[] equip { get { return Equipment.a.equip; } }

	public void Speak(string str) { throw new NotImplementedException("issue 5"); }
	public void AddOpenDoorNum() { throw new NotImplementedException("issue 5"); }
	public void Rest(int turns, float rate) { throw new NotImplementedException("issue 5"); }
	public void OnStunUpdate() { throw new NotImplementedException("issue 6"); }
	protected override void Die() { throw new NotImplementedException("issue 6"); }
	public void SetInfo() { throw new NotImplementedException("issue 7"); }
	public void SetEquip() { throw new NotImplementedException("issue 7"); }
	public bool IsKnowSkill(Spell spell) { throw new NotImplementedException("issue 8"); }
	public bool IsAvailSchool(Spell spell) { throw new NotImplementedException("issue 8"); }
	public bool LearnSpell(Scroll scroll) { throw new NotImplementedException("issue 8"); }
	public void CastScroll(Scroll scroll) { throw new NotImplementedException("issue 8"); }

	public static void SaveGameData() { throw new NotImplementedException("issue 9"); }
	public static void SetDeadType(string type) { throw new NotImplementedException("issue 6"); }
	public static void LogEvent(string action) { throw new NotImplementedException("issue 5"); }

	/// <summary>
	/// The settings kept across starts; music on and sound effects on when nothing is saved.
	/// </summary>
	public static JSONNode GetGameSetup(string key)
	{
		if (gameSetup == null)
			gameSetup = FileIO.Exist(SETUP_FILE) ? JSONNode.LoadFromFile(FileIO.PathOf(SETUP_FILE)) : JSONNode.Parse("{\"music\":true,\"sound\":false}");
		return gameSetup[key];
	}

	public static void SetGameSetup(string key, JSONNode value)
	{
		GetGameSetup(key);
		gameSetup[key] = value;
		gameSetup.SaveToFile(FileIO.PathOf(SETUP_FILE));
	}

	/// <summary>
	/// The labels of the three save slots. With bCreate, a missing list is made with every slot
	/// empty.
	/// </summary>
	public static JSONNode LoadGameList(bool bCreate)
	{
		if (FileIO.Exist(GAMELIST_FILE)) return JSONNode.LoadFromFile(FileIO.PathOf(GAMELIST_FILE));
		JSONNode list = new JSONClass();
		if (bCreate)
			for (int i = 0; i < SceneTITLE.gameSaveFile.Length; i++) list["saveslot" + i] = Res.GetString("emptyslot");
		return list;
	}
}
