using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Pelvato;
using Xunit;

public class CombatTests
{
	/// <summary>
	/// Places a monster of kind id `ahead` units along world forward from the hero and calls
	/// SetShow on it before returning it.
	/// </summary>
	static Monster Spawn(Player p, int id, float ahead = 1)
	{
		Monster m = Monster.Set(p.position + Vector3.forward * ahead, id);
		m.SetShow();
		return m;
	}

	/// <summary>
	/// True when any inventory slot holds an item with both this type and this index.
	/// </summary>
	static bool Holds(int type, int index)
	{
		return Inventory.a.list.Any(s => s.item.type == type && s.item.index == index);
	}

	[Fact]
	public void TheHeroKillsAMonsterForItsXpAndCounts()
	{
		Player p = Play.NewGame();
		Monster m = Spawn(p, 0);
		// One hp means a single blow kills; the 300 steps leave the hero time to reach and strike
		// it.
		m.hp = 1;
		p.target = m;
		Play.Run("wait 300");
		Assert.True(m == null);
		Assert.Null(p.target);
		Assert.Equal(1, p.slainMonsterNum);
		Assert.Equal(1, p.xp);
		Assert.Equal(1, Player.GetGameSetup("race4").AsInt);
		Assert.Equal(1f, Player.GetGameSetup("achieve_animalslayer").AsFloat);
		Assert.True(FileIO.Exist(SceneTITLE.gameSaveFile[0]));
	}

	[Fact]
	public void AHitOnAMonsterShowsItsNumber()
	{
		Player p = Play.NewGame();
		Monster m = Spawn(p, 0);
		m.maxhp = 100;
		m.hp = 100;
		p.target = m;
		// Steps until the first hit lands, or 300 steps pass. The expected label is the hp lost,
		// so hp 93 must show "7".
		for (int i = 0; i < 300 && m.hp == 100; i++) Engine.Step();
		Assert.Matches("text itemnumberfont\\(Clone\\) .* \"" + (100 - m.hp) + "\" #..FF6666", Play.Run("screen"));
	}

	[Fact]
	public void AMonstersDeathDropsWhatItsKindCarries()
	{
		Player p = Play.NewGame();
		Random.InitState(3);
		// Each row is {monster kind, item type, item index}: the kind that is killed and the item
		// its death must leave in the inventory.
		int[][] specials = { new[] { 13, 0, 9 }, new[] { 14, 8, 6 }, new[] { 15, 14, 25 }, new[] { 16, 6, 6 } };
		foreach (int[] s in specials) {
			Spawn(p, s[0], 2).hp = 0;
			Engine.Step(2);
			Assert.True(Holds(s[1], s[2]));
		}
		Monster five = Spawn(p, 17, 3);
		// The first kind-18 death must not yet give item 1,30 but must bring the kind-17 monster
		// to 0 hp. Only a second kind-18 death gives the item.
		Spawn(p, 18, 2).hp = 0;
		Engine.Step(2);
		Assert.False(Holds(1, 30));
		Assert.Equal(0, five.hp);
		Engine.Step(2);
		Assert.True(five == null);
		Spawn(p, 18, 2).hp = 0;
		Engine.Step(2);
		Assert.True(Holds(1, 30));

		Spawn(p, 9, 2).hp = 0;
		Engine.Step(2);
		Assert.Equal(0f, Player.GetGameSetup("achieve_5floor").AsFloat);
		Monster boss = Spawn(p, 8, 2);
		boss.ai.bBoss = true;
		Stage.a.bossIndex = 8;
		// Ten arrow hits before the kill. The boss's death must then clear bossIndex, add at least
		// three items and 50 to 100 gold, and report that gold on screen.
		for (int i = 0; i < 10; i++) boss.AttackedBy(p, PrjArrow.Make("arrow", p, boss, new float[] { 0, 0 }));
		int items = Inventory.a.list.Count, gold = p.gold;
		boss.hp = 0;
		Engine.Step(2);
		Assert.Equal(0, Stage.a.bossIndex);
		Assert.True(Holds(12, 0));
		Assert.True(Inventory.a.list.Count >= items + 3);
		Assert.InRange(p.gold - gold, 50, 100);
		Assert.Contains("\"Found " + (p.gold - gold) + " gold!\"", Play.Run("screen"));
		Assert.Equal(100f, Player.GetGameSetup("achieve_5floor").AsFloat);
		Spawn(p, 24, 2).hp = 0;
		Engine.Step(2);
		Assert.Equal(100f, Player.GetGameSetup("achieve_orcking").AsFloat);
	}

	[Fact]
	public void ABowShootsArrowsAndABreathFreezes()
	{
		Player p = Play.NewGame();
		Random.InitState(2);
		// Equips item 11,0 in slot 0 and item 12 in slot 6, with one more item 12 in the
		// inventory. Both are spent by the shots, so the next attempt must show "Needs arrows".
		Equipment.a.equip[0].item = Item.Make(Item.MakeID(11, 0));
		Equipment.a.equip[6].item = Item.Make(12);
		Inventory.a.AddItem(12);
		p.SetEquip();
		Monster m = Spawn(p, 0, 2);
		m.maxhp = 100;
		m.hp = 100;
		p.target = m;
		Engine.Step(40);
		Assert.NotNull(Object.FindObjectOfType<PrjArrow>());
		Play.Run("wait 60");
		Assert.Empty(Inventory.a.list);
		Assert.Null(Equipment.a.equip[6].item);
		Assert.True(m.hp < 100);
		Assert.Contains("\"Needs arrows\"", Play.Run("wait 60", "screen"));

		p.target = null;
		p.agility = -10;
		Monster drake = Spawn(p, 10, 2);
		// The drake stands ahead and is turned back toward the hero. Accuracy 100 against agility
		// -10 keeps its breath from missing.
		drake.transform.rotation = Quaternion.LookRotation(Vector3.back);
		drake.attackAccurate = 100;
		p.DoAction();
		Engine.Step(40);
		Assert.NotNull(Object.FindObjectOfType<PrjBreath>());
		Play.Run("wait 60");
		Assert.NotNull(p.GetComponent<Stop>());
		Assert.True(p.hp < 40);
	}

	[Fact]
	public void TheHerosDeathGoesToTheRankingAndLeavesOnlyTheWayBack()
	{
		Player p = Play.NewGame();
		Player.SaveGameData();
		// The save made just before must be deleted by the death, while the ranking keeps the
		// killer of kind 0.
		p.DrainHealth(100, Spawn(p, 0, 2));
		Play.Run("wait 2");
		Assert.True(p.bDie && PauseMenu.bShow);
		Assert.False(FileIO.Exist(SceneTITLE.gameSaveFile[0]));
		Play.Run("key Escape", "tap -80 -50");
		Assert.True(PauseMenu.bShow);
		Assert.Equal("Killed by a Rat", (string)RankList.Load()[0]["dead"]);
		Play.Run("tap -40 -50", "tap -30 -30", "wait 70");
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.Contains("text Text (0, 10) \"Empty slot\"", Play.Run("screen"));
	}

	[Fact]
	public void ALevelUpRaisesTheChosenBonusOnlyOnYes()
	{
		Player p = Play.NewGame();
		// xp 1.5 is enough for the level-up choice to appear within 40 steps.
		p.xp = 1.5f;
		string s = Play.Run("wait 40", "screen");
		Assert.Contains("text Text (-70, 0) \"Strength +1\"", s);
		Assert.Contains("text Text (0, 0) \"Vitality +1\"", s);
		Assert.Contains("text Text (70, 0) \"Intellect +1\"", s);
		Assert.Contains("\"Raise your strength by 1?\"", Play.Run("tap -70 0", "screen"));
		// This tap answers no: strength stays 14 and level stays 1. The later tap at -30 -30
		// answers yes.
		Play.Run("tap 30 -30");
		Assert.Equal(14, p.strength);
		Assert.Equal(1, p.level);
		Play.Run("tap -70 0", "tap -30 -30");
		Assert.Equal(15, p.strength);
		Assert.Equal(2, p.level);
		Assert.Equal(2, p.maxxp);
		Assert.Equal(0.5f, p.xp);
		Assert.Equal(44, p.maxhp);
		Assert.Equal(44, p.hp);
		Assert.Null(Object.FindObjectOfType<Levelup>());
		Assert.True(FileIO.Exist(SceneTITLE.gameSaveFile[0]));
		Assert.Equal(2, Player.GetGameSetup("maxlevel").AsInt);
	}

	[Fact]
	public void AccuracyAndParryFollowAgilityAsItChanges()
	{
		Player p = Play.NewGame();
		p.level = 3;
		p.xp = p.maxxp;
		Assert.Contains("\"Agility +1\"", Play.Run("wait 40", "screen"));
		Play.Run("tap 70 0", "tap -30 -30");
		string s = Play.Run("tap 152 -82", "screen");
		Assert.Contains("Accuracy 82 ", s);
		Assert.Contains("Parry 10\"", s);
		// Bless moves accuracy from 82 to 86 and parry from 10 to 11, and Off must bring accuracy
		// back to 82.
		StatusEffect.On("Bless", p);
		s = Play.Run("tap 152 -82", "tap 152 -82", "screen");
		Assert.Contains("Accuracy 86 ", s);
		Assert.Contains("Parry 11\"", s);
		StatusEffect.Off("Bless", p);
		Assert.Contains("Accuracy 82 ", Play.Run("tap 152 -82", "tap 152 -82", "screen"));
	}

	static string Hit(Character target, Character attacker, Projectile prj = null)
	{
		// Old number labels are destroyed first, so Single finds exactly the one this attack made.
		// The call returns "hit" when hp fell, and the shown word (dodge, block, miss, absorb)
		// otherwise. On a hit the label must equal the hp lost.
		foreach (Text t in Object.FindObjectsOfType<Text>().Where(t => t.name == "itemnumberfont(Clone)")) Object.DestroyImmediate(t.gameObject);
		float hp = target.hp;
		bool ret = target.AttackedBy(attacker, prj);
		string shown = Object.FindObjectsOfType<Text>().Single(t => t.name == "itemnumberfont(Clone)").text;
		Assert.Equal(ret, target.hp < hp);
		if (ret) Assert.Equal(hp - target.hp, float.Parse(shown));
		return ret ? "hit" : shown;
	}

	[Fact]
	public void AttackedByChoosesItsOutcomeByTheRules()
	{
		Player p = Play.NewGame();
		Monster m = Spawn(p, 0);
		p.transform.rotation = Quaternion.LookRotation(Vector3.forward);
		m.transform.rotation = Quaternion.LookRotation(Vector3.forward);
		// Each block below sets agility, blockRate and attackAccurate to extremes so that only one
		// outcome can come out of seed 5.
		Random.InitState(5);
		p.agility = -10;
		p.blockRate = 0;
		m.attackAccurate = 100;
		Assert.Equal("hit", Hit(p, m));
		p.agility = 190;
		Assert.Equal("dodge", Hit(p, m));
		p.agility = -10;
		p.blockRate = 100;
		Assert.Equal("block", Hit(p, m));
		Assert.Equal("block", Hit(p, m, PrjMagic.Make("fireball", m, p, new float[] { 1, 2 })));
		m.attackAccurate = 0;
		p.agility = 190;
		Assert.Equal("miss", Hit(p, m));
		StatusEffect.On("DefArrow", p);
		// DefArrow absorbs the arrow, but the fireball still comes down to the dodge that agility
		// 190 gives. DefMagic then absorbs the fireball too.
		Assert.Equal("absorb", Hit(p, m, PrjArrow.Make("arrow", m, p, new float[] { 1, 2 })));
		Assert.Equal("dodge", Hit(p, m, PrjMagic.Make("fireball", m, p, new float[] { 1, 2 })));
		StatusEffect.On("DefMagic", p);
		Assert.Equal("absorb", Hit(p, m, PrjMagic.Make("fireball", m, p, new float[] { 1, 2 })));
		StatusEffect.On("Stone", p);
		m.attackAccurate = 100;
		p.agility = -10;
		p.blockRate = 0;
		Assert.Equal("absorb", Hit(p, m));

		p.agility = 1000;
		m.parryRate = 0;
		float before = m.hp;
		m.maxhp = 100;
		m.hp = 100;
		Assert.Equal("hit", Hit(m, p));
		// With agility 1000 and parry 0 the hero's blow lands for round(maxdam × 1.2 + 1 +
		// damageBonus). With maxdam 5 and no bonus that is 7.
		Assert.Equal(Mathf.RoundToInt(p.maxdam * 1.2f + 1 + p.damageBonus), 100 - m.hp);

		m.bSleep = true;
		m.armorRate = 1;
		m.attackAccurate = 0;
		int absorbed = 0;
		for (int i = 0; i < 20; i++) if (Hit(m, p, PrjMagic.Make("fireball", p, m, new float[] { 1, 2 })) == "absorb") absorbed++;
		// With the monster asleep and armorRate 1, between 12 and all 20 fireballs must be
		// absorbed.
		Assert.InRange(absorbed, 12, 20);
	}

	[Fact]
	public void DrainHealthHalvesForTheProtectedAndStopsAtNothing()
	{
		Player p = Play.NewGame();
		Monster m = Spawn(p, 0, 2);
		Assert.Equal(7, p.DrainHealth(7, m));
		Assert.Equal(33, p.hp);
		p.bProtected = true;
		// Protection halves 7 to 4, rounding up, and keeps 1 at 1. So hp goes 40 − 7 − 4 − 1 = 28,
		// and takeDamageNum sums the same 12.
		Assert.Equal(4, p.DrainHealth(7, m));
		Assert.Equal(1, p.DrainHealth(1, m));
		Assert.Equal(28, p.hp);
		Assert.Equal(12, p.takeDamageNum);
		m.DrainHealth(50, p);
		Assert.Equal(0, m.hp);
	}

	[Fact]
	public void AMonstersHitCarriesAtMostOneOfItsEffectsByTheirRates()
	{
		Player p = Play.NewGame();
		Monster m = Spawn(p, 0);
		FieldInfo list = typeof(Monster).GetField("effectList", BindingFlags.Instance | BindingFlags.NonPublic);
		// effectList is private, so it is set by reflection. Each entry is {effect name, rate}:
		// rate 0 must never fire and rate 100 always.
		list.SetValue(m, new List<string[]> { new[] { "Stun", "0" }, new[] { "Curse", "100" } });
		m.SetEffect(p);
		Assert.Null(p.GetComponent<Stun>());
		Assert.NotNull(p.GetComponent<Curse>());
		Vector3 at = p.position;
		list.SetValue(m, new List<string[]> { new[] { "Teleport", "100" } });
		m.SetEffect(p);
		Assert.NotEqual(at, p.position);
		// Teleport must land the hero somewhere new, on a tile whose value is 1. With DefMagic on,
		// the same call must leave the hero in place.
		Assert.Equal(1, Stage.a.GetTile(p.position));
		at = p.position;
		StatusEffect.On("DefMagic", p);
		m.SetEffect(p);
		Assert.Equal(at, p.position);
	}

	[Fact]
	public void EachEffectChangesWhatItsNameSaysUntilItEnds()
	{
		Player p = Play.NewGame();
		int str = p.strength, vit = p.vitality;
		float fov = p.fov, speed = p.moveSpeed, attack = p.attackSpeed;
		var expect = new Dictionary<string, System.Func<bool>> {
			{ "Bless", () => p.strength == str + 2 && p.vitality == vit + 2 },
			{ "Curse", () => p.strength == str - 2 },
			{ "Carry", () => p.maxWeight == 150 },
			{ "Enchant", () => p.damageMod == 3 },
			{ "Haste", () => p.moveSpeed == speed + 1.2f && Mathf.Abs(p.attackSpeed - attack * 0.7f) < 0.01f },
			{ "Overweight", () => p.moveSpeed == 0.4f },
			{ "Poison", () => p.hp < 40 },
			{ "Power", () => p.strength == str + 5 },
			{ "Protect", () => p.bProtected },
			{ "Sense", () => p.fov == 360 },
			{ "Shrink", () => p.strength == str - 3 && p.transform.localScale.x == 0.7f },
			{ "Sleep", () => p.bSleep },
			{ "Starve", () => p.hp < 40 },
			{ "Stone", () => p.moveSpeed == 0.4f },
			{ "Stop", () => p.moveSpeed == 0.01f },
			{ "Stun", () => p.bStun },
		};
		p.DoAction();
		foreach (var e in expect) {
			p.hp = 40;
			// Starve needs zero fp and Overweight a maxWeight of -1. Both are put back before Off,
			// so the closing check can compare every stat with its start.
			p.fp = e.Key == "Starve" ? 0 : 10;
			if (e.Key == "Overweight") p.maxWeight = -1;
			// Enchant gets {5, 3}, and its check expects damageMod 3 from these arguments.
			StatusEffect.On(e.Key, p, e.Key == "Enchant" ? new float[] { 5, 3 } : new float[0]);
			Assert.Contains("button " + e.Key + " ", Play.Run("wait 90", "screen"));
			Assert.True(e.Value(), e.Key);
			p.fp = 10;
			p.maxWeight = 50;
			StatusEffect.Off(e.Key, p);
			Engine.Step();
			// One step after Off, the effect's status button must be gone.
			Assert.DoesNotContain("button " + e.Key + " ", Play.Run("screen"));
			Assert.True(p.strength == str && p.vitality == vit && p.fov == fov && p.moveSpeed == speed && p.maxWeight == 50 && p.damageMod == 0
				&& !p.bProtected && !p.bSleep && !p.bStun && p.transform.localScale.x == 1, e.Key);
		}

		Monster m = Spawn(p, 1, 2);
		StatusEffect.On("Power", m);
		// Power on monster kind 1 takes maxdam from 3 to 6 and adds a child named Power. It must
		// also set the monster's target to the hero.
		Assert.Equal(6, m.maxdam);
		Assert.NotNull(m.GetChild("Power"));
		Assert.Equal(p, m.target);
		StatusEffect.Off("Power", m);
		Engine.Step();
		Assert.Equal(3, m.maxdam);
		Assert.Null(m.GetChild("Power"));
	}
}
