/*
 * Checks that game state survives saving and loading. The first test sets the hero's figures,
 * items, quick slots, spells and effects, saves, goes back to the title and continues. The next
 * has each status effect write its JSON and rebuild itself from it. The last shows the stored
 * setup and achievement progress surviving a restart of the Title level.
 */
using System.Linq;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class SaveTests
{
	[Fact]
	public void ASavedGameComesBackAsItWasOnANewFloorOfItsNumber()
	{
		Player p = Play.NewGame();
		p.strength = 16;
		p.level = 3;
		p.xp = 2;
		p.maxxp = 3;
		p.gold = 321;
		p.turn = 55.5f;
		p.fp = 7;
		p.slainMonsterNum = 4;
		p.brokeBoxNum = 2;
		p.maxstage = 4;
		Stage.a.stageNum = 3;
		foreach (int id in new[] { 0, 0, Item.MakeID(3, 1), Item.MakeID(14, 12) }) Inventory.a.AddItem(id);
		// A special index 2 sword with prefix 1, built straight into the weapon slot; SetEquip
		// then applies it to the hero.
		Equipment.a.equip[0].item = Item.Make(Item.MakeID(1, 2) | 16 | 1 << 13);
		p.SetEquip();
		QuickSlot[] quick = Object.FindObjectOfType<Quickbar>().quickSlot;
		quick[0].SetItem(0, 0, 0, false);
		quick[1].SetSpell(0);
		p.spells.Add(14);
		p.knownScrolls.Add(12);
		StatusEffect.On("Bless", p);
		StatusEffect.On("Poison", p, 4, 2);
		p.hp = 30;
		p.mp = 5;
		Player.SaveGameData();
		string world = Play.Run("world");

		Play.Run("key Escape", "tap -40 -50", "tap -30 -30", "wait 70");
		Assert.Contains("\"Warrior Lv.3 - floor 3\"", Play.Run("screen"));
		Play.Run("tap 0 10", "wait 5");
		p = Player.a;
		Assert.Equal(3, Stage.a.stageNum);
		// Each attribute comes back two above the warrior's start (14, 10, 6, 13, 7), and strength
		// two above the 16 set here.
		Assert.Equal(new[] { 18, 12, 8, 15, 9 }, new[] { p.strength, p.agility, p.intellect, p.vitality, p.willpower });
		Assert.Equal(new float[] { 3, 2, 3, 321, 55.5f, 7, 4, 2, 4, 30, 5 }, new float[] { p.level, p.xp, p.maxxp, p.gold, p.turn, p.fp, p.slainMonsterNum, p.brokeBoxNum, p.maxstage, p.hp, p.mp });
		Assert.Equal(new[] { 0, 0, Item.MakeID(3, 1), Item.MakeID(14, 12) }, Inventory.a.list.Select(l => l.item.id).ToArray());
		Assert.Equal(Item.MakeID(1, 2) | 16 | 1 << 13, Equipment.a.equip[0].item.id);
		Assert.Equal(p.weapon.damage, new[] { p.mindam, p.maxdam });
		quick = Object.FindObjectOfType<Quickbar>().quickSlot;
		Assert.IsType<Potion>(quick[0].item);
		Assert.Equal(Spell.TYPE, quick[1].item.type);
		Assert.Equal(new[] { 0, 14 }, p.spells);
		Assert.True(p.IsKnowSkill((Spell)Inventory.a.list[3].item));
		Assert.NotNull(p.GetComponent<Bless>());
		Assert.NotNull(p.GetComponent<Poison>());
		Assert.Contains("button Bless ", Play.Run("screen"));
		// The floor is a new one of the same number, so the world dump differs from the one taken
		// before saving.
		Assert.NotEqual(world, Play.Run("world"));
	}

	[Fact]
	public void EachStatusEffectWritesAndReadsItself()
	{
		Player p = Play.NewGame();
		foreach (string type in new[] { "Bless", "Carry", "Curse", "DefArrow", "DefMagic", "Enchant", "Haste", "Overweight", "Poison",
			"Power", "Protect", "Sense", "Shrink", "Sleep", "Starve", "Stone", "Stop", "Stun" }) {
			p.maxWeight = type == "Overweight" ? -1 : 50;
			StatusEffect e = StatusEffect.On(type, p, type == "Enchant" || type == "Power" || type == "Poison" ? new float[] { 6, 3 } : new float[0]);
			// Fixing time at 1.5 through reflection makes the time left predictable, for example
			// 10 - 1.5 = 8.5, which GetLeft gives as 8.
			typeof(StatusEffect).GetField("time", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(e, 1.5f);
			JSONNode json = JSONNode.Parse(e.GetJSON().ToString());
			int str = p.strength, mod = p.damageMod;
			float fov = p.fov, scale = p.transform.localScale.x, weight = p.maxWeight;
			bool stun = p.bStun, sleep = p.bSleep, prot = p.bProtected;
			// The effect is turned off and the flags cleared, so the checks below pass only if the
			// rebuilt effect applies its changes again.
			StatusEffect.Off(type, p);
			Engine.Step();
			p.maxWeight = 50;
			p.bStun = p.bSleep = p.bProtected = false;

			// Rebuilds the effect from the type name stored in its JSON, looked up in the
			// StatusEffect assembly.
			StatusEffect back = (StatusEffect)p.gameObject.AddComponent(typeof(StatusEffect).Assembly.GetType(json["type"]));
			back.GetClassData(json);
			Assert.Equal(json.ToString(), back.GetJSON().ToString());
			Assert.Equal(type, json["type"]);
			Assert.Equal((int)(json["duration"].AsFloat - 1.5f), back.GetLeft());
			Assert.True(str == p.strength && fov == p.fov && scale == p.transform.localScale.x && stun == p.bStun && sleep == p.bSleep
				&& prot == p.bProtected && (type != "Carry" || weight == p.maxWeight), type);
			// For Enchant, the test expects damageMod three below what it was while the effect was
			// first on.
			Assert.Equal(mod, p.damageMod + (type == "Enchant" ? 3 : 0));
			StatusEffect.Off(type, p);
			Engine.Step();
			p.damageMod = 0;
		}
	}

	[Fact]
	public void TheGameSetupAndAchievementsOutliveARestart()
	{
		Play.Fresh();
		Play.Start("Title");
		Player.SetGameSetup("maxstage", 6);
		Player.SetGameSetup("music", false);
		GameCenter.a.AddAchievementProgress("gold", 60);
		GameCenter.a.AddAchievementProgress("gold", 60);
		// Clearing the cached setup through reflection forces the next Title start to read it back
		// from the files.
		typeof(Player).GetField("gameSetup", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Play.Start("Title");
		Assert.Equal(6, Player.GetGameSetup("maxstage").AsInt);
		Assert.False(Sound.bBg);
		// Two additions of 60 would make 120, but the stored progress reads 100.
		Assert.Equal(100f, Player.GetGameSetup("achieve_gold").AsFloat);
	}
}
