using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Pelvato;

/// <summary>
/// The hero. Its class comes from class-data; each attribute is its raw value plus the bonus
/// that status effects give and what the equipment adds. The static part holds the class chosen
/// on the title, the game setup, the saved game list and the saved game.
/// </summary>
public class Player : Character
{
	public enum Attribute { Strength, Agility, Intellection, Vitality, Will }

	public const int VERSION = 10012;
	const string SETUP_FILE = "dx_gameSetup";
	const string GAMELIST_FILE = "dx_gameSaveFile";
	const float ARROW_RANGE = 2.6f;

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
	static string deadType = string.Empty;

	int[] attribute = new int[5];
	public int strBonus, dexBonus, intBonus, wipBonus, vitBonus;
	public int damageMod;
	public int brokeBoxNum, slainMonsterNum, getGoldNum, eatFoodNum, takeDamageNum, openDoorNum;
	public int maxstage = 1;
	public int playerVersion = VERSION;
	public float maxWeight = 50f;
	public float xp = 0;
	public float maxxp = 1;
	public float fp, maxfp;
	public float turn;
	public float travelRange;
	public bool bDie = false;
	public Spell currentSpell = null;
	public List<int> spells = new List<int>();
	public List<int> knownScrolls = new List<int>();
	Monologue monologue;
	Vector3 lastPos;

	int Equipped(string statid)
	{
		float sum = 0;
		foreach (EquiptSlot slot in equip)
			if (slot.item) {
				int i = slot.item.getStatID(statid);
				if (i >= 0) sum += slot.item.data[i].value;
			}
		return (int)sum;
	}

	public int strength { get { return attribute[0] + strBonus + Equipped("Str"); } set { attribute[0] = value; } }
	public int agility { get { return attribute[1] + dexBonus + Equipped("Agi"); } set { attribute[1] = value; } }
	public int intellect { get { return attribute[2] + intBonus + Equipped("Int"); } set { attribute[2] = value; } }
	public int vitality { get { return attribute[3] + vitBonus + Equipped("Vit"); } set { attribute[3] = value; } }
	public int willpower { get { return attribute[4] + wipBonus + Equipped("Wil"); } set { attribute[4] = value; } }

	/// <summary>
	/// The raw value of an attribute, without bonuses.
	/// </summary>
	public int getLawData(string name)
	{
		return attribute[System.Array.IndexOf(new string[] { "strength", "agility", "intellect", "vitality", "willpower" }, name)];
	}

	public override float maxhp { get { return 10 + vitality * 2 + level * classHPBonus; } }
	public override float maxmp { get { return willpower + intellect / 2 + level * classMPBonus; } }
	public override float criticalRate { get { return 2f + agility / 10f; } }
	public override float attackAccurate { get { return 60 + agility * 2 + Equipped("Accuracy"); } }
	public override float parryRate { get { return 5 + agility / 2 + Equipped("Parry"); } }

	public EquiptSlot[] equip { get { return Equipment.a.equip; } }
	public Weapon weapon { get { return equip[0].item as Weapon; } }

	/// <summary>
	/// Damage added by the attribute the weapon rests on: strength, agility, or the better of
	/// the two.
	/// </summary>
	public float damageBonus {
		get {
			int stat = strength;
			if (weapon != null && weapon.attackType == 1) stat = agility;
			else if (weapon != null && weapon.attackType == 2) stat = Mathf.Max(strength, agility);
			return Mathf.Max(0, Mathf.Floor((stat - 8) / 2f));
		}
	}

	public override int GetDamage(Projectile projectile, bool bCri = false)
	{
		float lo = mindam, hi = maxdam;
		if (projectile != null && projectile.damage != null) {
			lo = projectile.damage[0];
			hi = projectile.damage[1];
		}
		float d = bCri ? hi * 1.2f + 1f : Util.Rand(lo, hi);
		return Mathf.RoundToInt(d + damageBonus + damageMod);
	}

	/// <summary>
	/// Sets the hero up, from the saved game of the chosen slot or else as a new hero of the chosen
	/// class, and returns the floor to start on.
	/// </summary>
	public int Init()
	{
		Stage.NewRun();
		deadType = string.Empty;
		string file = SceneTITLE.gameSaveFile[selectLoadSlotNumber];
		if (FileIO.Exist(file)) return LoadGameData(JSONNode.LoadFromFile(FileIO.PathOf(file)));
		SetClass(classIndex);
		for (int i = 0; i < 5; i++) attribute[i] = int.Parse(CSVReader.GetRowData("class-data", classIndex)[5 + i]);
		level = 1;
		gold = 0;
		fp = maxfp;
		foreach (string s in CSVReader.GetRowData("class-data", classIndex)[14].Split(',')) spells.Add(Spell.Find(s));
		SetEquip();
		hp = maxhp;
		mp = maxmp;
		LogEvent("Start");
		return 1;
	}

	void SetClass(int index)
	{
		string[] c = CSVReader.GetRowData("class-data", index);
		classIndex = index;
		className = c[0];
		classHPBonus = float.Parse(c[2]);
		classMPBonus = float.Parse(c[3]);
		fov = float.Parse(c[10]);
		classPrimeAttri = new int[] { int.Parse(c[11]), int.Parse(c[12]) };
		maxfp = float.Parse(c[13]);
		moveSpeed = 2f;
	}

	/// <summary>
	/// Damage, attack speed and range, armor, block, parry and accuracy from the attributes and
	/// the equipment, and the weapon in the hand.
	/// </summary>
	public void SetEquip()
	{
		Weapon w = weapon;
		mindam = w != null ? w.damage[0] : 1;
		maxdam = w != null ? w.damage[1] : 2;
		attackSpeed = w != null ? 1f / w.attackPerTurn : 1f;
		attackRange = w != null && w.type == 11 ? ARROW_RANGE : DEFAULT_ATTACKRANGE;
		armorRate = Equipped("Armor") / 100f;
		blockRate = Equipped("Block");
		if (w != null) EquipWeapon("weapon_" + w.category);
		else UnequipWeapon();
		if (Equipment.a.bShow) Equipment.a.SetInfoText();
		SetInfo();
	}

	/// <summary>
	/// Brings the weight and gold texts and the weight limit up to date.
	/// </summary>
	public void SetInfo()
	{
		Inventory.a.SetInfoText();
		Overweight.Check();
	}

	public override void OnAttack()
	{
		Weapon w = weapon;
		if (onTarget == null || w == null || w.type != 11) {
			base.OnAttack();
			return;
		}
		if (!w.category.Equals("bow")) {
			PrjMagic.Make("magicbolt", this, onTarget, w.damage);
			return;
		}
		Arrow arrow = equip[6].item as Arrow;
		if (arrow == null) {
			Speak(Res.GetString("needArrow"));
			StopAction();
			return;
		}
		float[] damage = { w.damage[0] + arrow.damage[0], w.damage[1] + arrow.damage[1] };
		if (arrow.getStatID("Poison") >= 0) PrjArrow.PoisonArrow("arrow", this, onTarget, damage).itemIndex = arrow.index;
		else PrjArrow.Make("arrow", this, onTarget, damage).itemIndex = arrow.index;
		if (!Inventory.a.RemoveItem(arrow)) equip[6].item = null;
		ItemManager.a.ChangeItemState();
	}

	public override int DrainHealth(int _value, Character _attacker, bool _bCri = false)
	{
		int v = base.DrainHealth(_value, _attacker, _bCri);
		takeDamageNum += v;
		if (hp <= 0 && _attacker as Monster) SetDeadType(string.Format(Res.GetString("killedby"), ((Monster)_attacker).name));
		return v;
	}

	/// <summary>
	/// Walks to the target and attacks it once it is in reach.
	/// </summary>
	protected override void OnUpdate()
	{
		travelRange += Pathfind.Distance(lastPos, position);
		lastPos = position;
		if (target != null && target != this) {
			if (Vector3.Distance(target.position, position) < attackRange + size) {
				pathfind.Stop();
				DoAttack(1f / attackSpeed);
			} else pathfind.SetDestination(target.position, size);
		}
		Follow();
	}

	/// <summary>
	/// Keeps the hero's camera above and behind the hero, however the hero turns.
	/// </summary>
	public void Follow()
	{
		Transform cam = transform.Find("Camera");
		cam.rotation = Quaternion.Euler(70, 0, 0);
		cam.position = position + new Vector3(0, 8, -3);
	}

	public void Speak(string str)
	{
		if (monologue != null) Destroy(monologue.gameObject);
		monologue = Obj.Load<Monologue>("Prefabs/UI/monologue");
		monologue.Speak(str);
	}

	public void AddOpenDoorNum()
	{
		++openDoorNum;
	}

	/// <summary>
	/// Called each frame of a rest: over the given turns the hero regains rate times its HP and MP.
	/// </summary>
	public void Rest(int turns, float rate)
	{
		float t = Time.deltaTime * Stage.a.TimeCompress / turns * rate;
		hp += maxhp * t;
		mp += maxmp * t;
	}

	/// <summary>
	/// A stunned or sleeping hero can do nothing.
	/// </summary>
	public void OnStunUpdate()
	{
		StopWalk();
		CancelAttack();
	}

	protected override void Die()
	{
		if (bDie) return;
		bDie = true;
		StopAction();
		if (deadType == string.Empty) SetDeadType(Res.GetString("killedby0"));
		RankList.Add(className, level, Stage.a.stageNum, (int)turn, deadType);
		LogEvent("Die");
		FileIO.Delete(SceneTITLE.gameSaveFile[selectLoadSlotNumber]);
		JSONNode list = LoadGameList(true);
		list["saveslot" + selectLoadSlotNumber] = Res.GetString("emptyslot");
		list.SaveToFile(FileIO.PathOf(GAMELIST_FILE));
		PauseMenu.bShow = true;
	}

	public static void SetDeadType(string type)
	{
		deadType = type;
	}

	public static void LogEvent(string action)
	{
		if (gav3 != null) gav3.LogEvent("Game", action, className, a != null ? a.level : 0);
	}

	/// <summary>
	/// A scroll is known once read or identified.
	/// </summary>
	public bool IsKnowSkill(Spell spell)
	{
		return !(spell is Scroll) || knownScrolls.Contains(spell.index);
	}

	/// <summary>
	/// Class skills are always available; other schools as class-data column 4 lists them
	/// (-1 for all).
	/// </summary>
	public bool IsAvailSchool(Spell spell)
	{
		if (spell.spellSchool == 99) return true;
		foreach (int school in Util.StringToIntArray(CSVReader.GetRowData("class-data", classIndex)[4]))
			if (school == -1 || school == spell.spellSchool) return true;
		return false;
	}

	public bool LearnSpell(Scroll scroll)
	{
		if (!IsAvailSchool(scroll)) {
			SimplePopup.Make(Res.GetString("learnschool"), ButtonType.OK);
			return false;
		}
		if (spells.Contains(scroll.index)) {
			SimplePopup.Make(Res.GetString("learnknown"), ButtonType.OK);
			return false;
		}
		spells.Add(scroll.index);
		return true;
	}

	/// <summary>
	/// Reads a scroll so that it is known.
	/// </summary>
	public void CastScroll(Scroll scroll)
	{
		if (!knownScrolls.Contains(scroll.index)) knownScrolls.Add(scroll.index);
	}

	/// <summary>
	/// Casts a spell on a target (the hero itself for spells on the caster): spends its mana, half
	/// for a scroll, which is used up and becomes known.
	/// </summary>
	public bool Cast(Spell spell, Unit on)
	{
		if (mp < spell.cost) {
			Speak(Res.GetString("nomana"));
			return false;
		}
		mp -= spell.cost;
		spell.Cast(this, spell.bSelf ? this : on);
		if (spell is Scroll) {
			CastScroll((Scroll)spell);
			Inventory.a.RemoveItem(spell);
		}
		currentSpell = null;
		return true;
	}

	/// <summary>
	/// Writes what a continued game needs to the chosen slot's file and labels the slot.
	/// </summary>
	public static void SaveGameData()
	{
		Player p = a;
		if (p == null || p.bDie) return;
		JSONNode n = new JSONClass();
		n["version"] = p.playerVersion;
		n["class"] = classIndex;
		foreach (int v in p.attribute) n["attr"].Add(v);
		n["level"] = p.level;
		n["xp"] = p.xp;
		n["maxxp"] = p.maxxp;
		n["hp"] = p.hp;
		n["mp"] = p.mp;
		n["fp"] = p.fp;
		n["gold"] = p.gold;
		n["turn"] = p.turn;
		n["travel"] = p.travelRange;
		n["damageMod"] = p.damageMod;
		foreach (int v in new int[] { p.brokeBoxNum, p.slainMonsterNum, p.getGoldNum, p.eatFoodNum, p.takeDamageNum, p.openDoorNum }) n["count"].Add(v);
		n["floor"] = Stage.a.stageNum;
		n["maxstage"] = p.maxstage;
		foreach (ItemSlot slot in Inventory.a.list) n["inventory"].Add(slot.item.id);
		foreach (EquiptSlot slot in p.equip) n["equip"].Add(slot.item ? slot.item.id : -1);
		foreach (QuickSlot slot in FindObjectOfType<Quickbar>().quickSlot) n["quick"].Add(slot.item ? slot.item.id : -1);
		foreach (int v in p.spells) n["spells"].Add(v);
		foreach (int v in p.knownScrolls) n["scrolls"].Add(v);
		foreach (StatusEffect e in p.GetComponents<StatusEffect>()) n["effects"].Add(e.GetJSON());
		n.SaveToFile(FileIO.PathOf(SceneTITLE.gameSaveFile[selectLoadSlotNumber]));

		JSONNode list = LoadGameList(true);
		list["saveslot" + selectLoadSlotNumber] = string.Format(Res.GetString("slotlabel"), Res.GetString(className), p.level, Stage.a.stageNum);
		list.SaveToFile(FileIO.PathOf(GAMELIST_FILE));
	}

	int LoadGameData(JSONNode n)
	{
		SetClass(n["class"].AsInt);
		playerVersion = n["version"].AsInt;
		int i = 0;
		foreach (JSONNode v in n["attr"].Childs) attribute[i++] = v.AsInt;
		level = n["level"].AsInt;
		xp = n["xp"].AsFloat;
		maxxp = n["maxxp"].AsFloat;
		fp = n["fp"].AsFloat;
		gold = n["gold"].AsInt;
		turn = n["turn"].AsFloat;
		travelRange = n["travel"].AsFloat;
		damageMod = n["damageMod"].AsInt;
		int[] count = new int[6];
		i = 0;
		foreach (JSONNode v in n["count"].Childs) count[i++] = v.AsInt;
		brokeBoxNum = count[0]; slainMonsterNum = count[1]; getGoldNum = count[2];
		eatFoodNum = count[3]; takeDamageNum = count[4]; openDoorNum = count[5];
		maxstage = n["maxstage"].AsInt;
		foreach (JSONNode v in n["inventory"].Childs) Inventory.a.AddInventoryItem(Item.Make(v.AsInt), -1, -1, true);
		i = 0;
		foreach (JSONNode v in n["equip"].Childs) {
			if (v.AsInt >= 0) {
				equip[i].item = Item.Make(v.AsInt);
				equip[i].item.Equip();
			}
			i++;
		}
		i = 0;
		QuickSlot[] quick = FindObjectOfType<Quickbar>().quickSlot;
		foreach (JSONNode v in n["quick"].Childs) {
			int id = v.AsInt;
			if (id >= 0 && (id & 15) == Spell.TYPE) quick[i].SetSpell(id >> 5);
			else if (id >= 0) quick[i].SetItem(id & 15, (id >> 5) & 255, id >> 13, (id & 16) != 0);
			i++;
		}
		foreach (JSONNode v in n["spells"].Childs) spells.Add(v.AsInt);
		foreach (JSONNode v in n["scrolls"].Childs) knownScrolls.Add(v.AsInt);
		foreach (JSONNode e in n["effects"].Childs)
			((StatusEffect)gameObject.AddComponent(System.Type.GetType(e["type"]))).GetClassData(e);
		SetEquip();
		hp = n["hp"].AsFloat;
		mp = n["mp"].AsFloat;
		ItemManager.a.ChangeItemState();
		return n["floor"].AsInt;
	}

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
