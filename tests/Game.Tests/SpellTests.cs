/*
 * Plays the spell book, quick bar and scroll inventory through scripted screen taps and checks the
 * resulting player state. Each test starts a new game with Play.NewGame, changes player fields
 * directly to set up a case, then drives the UI with Play.Run commands and reads the results back
 * from scene objects and the text Play.Run returns. The tests find UI slots through the scene and
 * not through stored references, so they depend on which panels the earlier taps left open.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using Pelvato;
using Xunit;

public class SpellTests
{
	/// <summary>
	/// Taps the centre of a UI slot by formatting its x and y into a "tap x y" command.
	/// InvariantCulture keeps a decimal point in fractional coordinates under any locale, and the
	/// returned output lets callers search it for popup text.
	/// </summary>
	static string Tap(Obj o)
	{
		return Play.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", o.x, o.y));
	}

	[Fact]
	public void ASpellOfTheBookIsSelectedOnTheQuickBarAndCastOnATap()
	{
		Player p = Play.NewGame();
		p.spells.Add(10);
		Play.Run("tap -152 -82");
		SpellSlot[] book = Object.FindObjectsOfType<SpellSlot>();
		// A new game's book already holds spell 0, so adding 10 makes it the second slot, and
		// book[1] is the one dragged below.
		Assert.Equal(new[] { 0, 10 }, book.Select(b => b.item.index).ToArray());
		QuickSlot[] quick = Object.FindObjectOfType<Quickbar>().quickSlot;
		// The drag moves book[1] onto the first quick slot, and the same tap is then repeated so
		// the quick bar can be read again.
		Play.Run(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", book[1].x, book[1].y, quick[0].x, quick[0].y), "tap -152 -82");
		Assert.Equal(10, ((Spell)quick[0].item).index);

		Monster m = Monster.Set(p.position + Vector3.forward * 2, 0);
		m.SetShow();
		Tap(quick[0]);
		Assert.Same(quick[0], PlayerController.a.selectSlot);
		Assert.Equal(10, p.currentSpell.index);
		// Casting at the monster ends the selection: the spell and the selected slot are both
		// cleared, and a projectile object exists.
		Play.Tap(m.position);
		Assert.Equal(7, p.mp);
		Assert.NotNull(Object.FindObjectOfType<PrjMagic>());
		Assert.Null(p.currentSpell);
		Assert.Null(PlayerController.a.selectSlot);

		// With 1 mana the tap shows a refusal and selects nothing. With 11 mana a second tap on
		// the same slot, 300 ms later, clears the selection again.
		p.mp = 1;
		Assert.Contains("\"Not enough mana.\"", Tap(quick[0]) + Play.Run("screen"));
		Assert.Null(p.currentSpell);
		p.mp = 11;
		Tap(quick[0]);
		Thread.Sleep(300);
		Tap(quick[0]);
		Assert.Null(p.currentSpell);

		quick[1].SetSpell(17);
		p.hp = 10;
		Tap(quick[1]);
		Play.Tap(p.position);
		// After p.mp was set to 11, the earlier taps only selected and cleared, so casting spell
		// 17 on the player costs 3 (11 to 8) and heals 10.8 (10 to 20.8), checked to three
		// decimals.
		Assert.Equal(20.8f, p.hp, 3);
		Assert.Equal(8, p.mp);
	}

	[Fact]
	public void AScrollIsUnknownUntilReadOrIdentifiedThenLearnedOnce()
	{
		Player p = Play.NewGame();
		p.willpower = 10;
		// Two scrolls of index 14 and one of 10 end up as two inventory entries, so list[0] holds
		// both 14s.
		foreach (int idx in new[] { 14, 14, 10 }) Inventory.a.AddItem(Item.MakeID(Scroll.TYPE, idx));
		Play.Run("tap 152 -82");
		ItemSlot protect = Inventory.a.list[0];
		ItemInfo info = ItemManager.a.itemInfo;
		Tap(protect);
		Assert.Equal("???", info.GetChild<Text>("name").text);
		Assert.Equal("An unknown scroll.\n\nMana:2\nSchool:?", info.GetChild<Text>("data").text);
		Assert.Contains("\"I don't know what this scroll is yet.\"", Play.Run("tap 72 -60", "screen", "tap 0 -30"));

		Play.Run("tap 42 -60");
		Assert.False(Inventory.a.bShowInventory);
		Assert.Equal(14, p.currentSpell.index);
		// Casting the unread scroll uses one of the 14s. The entry count stays at 2, and index 14
		// now counts as known while 10 does not.
		Play.Tap(p.position);
		Assert.NotNull(p.GetComponent<Protect>());
		Assert.Equal(9, p.mp);
		Assert.Equal(2, Inventory.a.list.Count);
		Assert.True(p.IsKnowSkill(Inventory.a.list.First(l => l.item.index == 14).item as Spell));
		Assert.False(p.IsKnowSkill(Inventory.a.list.First(l => l.item.index == 10).item as Spell));

		Play.Run("tap 152 -82");
		Tap(Inventory.a.list.First(l => l.item.index == 14));
		Assert.Equal("Stone Skin", info.GetChild<Text>("name").text);
		string data = info.GetChild<Text>("data").text;
		Assert.Contains("22.5", data);
		Assert.EndsWith("Mana:2\nSchool:<color=yellow>Earth</color>", data);
		// Learning uses up the last 14 scroll and leaves only the 10 entry. A later 14 scroll is
		// refused with "already know" and stays in the inventory, so the count goes back to 2.
		Assert.Contains("\"You have learned the spell.\"", Play.Run("tap 72 -60", "screen", "tap 0 -30"));
		Assert.Contains(14, p.spells);
		Assert.Single(Inventory.a.list);

		Inventory.a.AddItem(Item.MakeID(Scroll.TYPE, 14));
		Tap(Inventory.a.list.Last());
		Assert.Contains("\"You already know this spell.\"", Play.Run("tap 72 -60", "screen", "tap 0 -30"));
		Assert.Equal(2, Inventory.a.list.Count);

		// Attacking an IDENT block identifies scroll 10 without reading it. Its school then shows
		// in red, and learning it fails on the class's school rule.
		Block.Make(p.position + Vector3.forward, Block.Type.IDENT).AttackedBy(p);
		Assert.True(p.IsKnowSkill(Inventory.a.list.First(l => l.item.index == 10).item as Spell));
		Tap(Inventory.a.list.First(l => l.item.index == 10));
		Assert.Contains("<color=red>Fire</color>", info.GetChild<Text>("data").text);
		Assert.Contains("\"Your class can't learn this school.\"", Play.Run("tap 72 -60", "screen"));
	}

	[Fact]
	public void ASkillShowsItsRawValuesAndNoMana()
	{
		Player p = Play.NewGame();
		p.willpower = 10;
		Play.Run("tap -152 -82");
		SpellSlot bash = Object.FindObjectOfType<SpellSlot>();
		Tap(bash);
		// Newlines are replaced with spaces so the whole skill description can be compared as one
		// line.
		Assert.Equal("Stuns the target for 2 seconds.", Object.FindObjectOfType<ItemInfo>().GetChild<Text>("data").text.Replace("\n", " "));
		Assert.True(p.IsAvailSchool((Spell)bash.item));
	}
}
