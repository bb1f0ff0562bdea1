/*
 * Exercises item ids and item creation, loot rolls, and the inventory, equipment, quick bar, shop,
 * stock and craft screens. The helpers turn slots and objects into "drag" and "tap" lines at their
 * UI positions, formatted with the invariant culture so that decimals use a point. Open starts a
 * new game, adds items by id and taps 152 -82, the spot other tests show toggles the inventory and
 * equipment. Each test then checks the item lists, the hero's figures and the screen dump.
 */
using System.Linq;
using UnityEngine;
using Pelvato;
using Xunit;

public class ItemTests
{
	static string Drag(ItemSlot slot, float x, float y)
	{
		return Play.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", slot.x, slot.y, x, y));
	}

	static string Tap(Obj o)
	{
		return Play.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", o.x, o.y));
	}

	static ItemSlot Slot(int type, int index)
	{
		// Finds the first inventory slot holding that type and index; First throws if there is
		// none.
		return Inventory.a.list.First(s => s.item.type == type && s.item.index == index);
	}

	static Player Open(params int[] ids)
	{
		Player p = Play.NewGame();
		foreach (int id in ids) Inventory.a.AddItem(id);
		Play.Run("tap 152 -82");
		return p;
	}

	[Fact]
	public void AnIdPacksTypeSpecialIndexAndPrefix()
	{
		Play.NewGame();
		// The type takes the low bits and the index starts at bit 5: 12 + 3 × 32 = 108.
		Assert.Equal(12 + (3 << 5), Item.MakeID(12, 3));
		Item sword = Item.Make(1, 1, 2, true);
		// The 16 bit marks a special item and the prefix starts at bit 13: 1 + 16 + 32 + 16384 =
		// 16433.
		Assert.Equal(1 | 16 | 1 << 5 | 2 << 13, sword.id);
		Weapon again = (Weapon)Item.Make(sword.id);
		Assert.True(again == sword && again.special && again.prefix == 2 && again.index == 1);
		Assert.Equal(new float[] { 5, 11 }, again.damage);
		Assert.Equal("Fine Short Sword +2", again.name);
		Assert.Equal(240, again.price);
		// The same id built again compares equal, but a different third argument gives an item
		// that does not.
		Assert.False(Item.Make(1, 1, 0) == Item.Make(1, 1, 1));
		Assert.Equal("key", Item.Make(13).category);
		Assert.IsType<Scroll>(Item.Make(Item.MakeID(14, 10)));
		Assert.IsType<Potion>(Item.Make(0));
		Assert.IsType<Jewelry>(Item.Make(Item.MakeID(8, 0)));
	}

	[Fact]
	public void LootOfAKindComesFromThatKindAndFliesIn()
	{
		Play.NewGame();
		// Checks 100 rolls per kind. The & 15 keeps only the type bits and drops the 16 flag, so
		// kind 2 must roll a type from 1 to 8 or 11, and kind 14 always type 14.
		for (int i = 0; i < 100; i++) {
			Assert.Equal("potion", Item.Make(Stage.a.AddItemID(0)).category);
			Assert.Equal("food", Item.Make(Stage.a.AddItemID(100)).category);
			int t = Stage.a.AddItemID(2) & 15;
			Assert.True(t >= 1 && t <= 8 || t == 11);
			Item other = Item.Make(Stage.a.AddItemID(13));
			Assert.True(other.type == 13 && other.category != "key");
			Assert.Equal(14, Stage.a.AddItemID(14) & 15);
		}
		// The item goes into the inventory as a special one. Its flying image starts at z 40
		// rather than 50 and is gone after 40 steps.
		Stage.a.AddItem(new Vector3(20, 30, 50), 2, 1f, -1);
		Assert.True(Inventory.a.list.Single().item.special);
		Assert.Equal(new Vector3(20, 30, 40), Object.FindObjectsOfType<Image>().Single(i => i.name == "Image" && i.transform.parent == null).transform.position);
		Play.Run("wait 40");
		Assert.Null(Object.FindObjectsOfType<Image>().FirstOrDefault(i => i.name == "Image" && i.transform.parent == null));
	}

	[Fact]
	public void TheInventoryShowsSortsUsesAndThrowsAway()
	{
		Player p = Open(Item.MakeID(1, 1), 0, Item.MakeID(3, 1), 0, Item.MakeID(1, 0), Item.MakeID(1, 1) | 16, 13);
		p.gold = 1234;
		p.hp = 10;
		Play.Run("tap 152 -82", "tap 152 -82");
		string s = Play.Run("screen");
		// Seven items weigh 17 of 50, and gold prints with a thousands separator.
		Assert.Contains("text weight (2, 70) \"17/50\"", s);
		Assert.Contains("text gold (148, 70) \"1,234\"", s);
		Assert.Contains("\"Choose an item to throw away first.\"", Play.Run("tap 136 -60", "screen", "tap 0 -30"));
		Inventory.a.Sort();
		// The sort puts types in ascending order. Within type 1 the special index 1 comes first,
		// then the plain index 1, then index 0.
		Assert.Equal(new[] { 0, 0, 16 + 32 + 1, 32 + 1, 1, 32 * 1 + 3, 13 }, Inventory.a.list.Select(l => l.item.id).ToArray());
		Assert.Equal(Inventory.a.list[0].x, Inventory.a.list[1].x, 0);

		Tap(Slot(0, 0));
		s = Play.Run("wait 30", "screen");
		Assert.Contains("text name (0, 45) \"Healing Potion\"", s);
		Assert.Contains("button btnUse", s);
		ItemSlot potion = Slot(0, 0);
		// A drag of 10 across and 10 down drops the chosen item, so the use button at 42 -60 only
		// shows a hint.
		Drag(potion, potion.x + 10, potion.y - 10);
		Assert.Contains("\"Choose an item to use first.\"", Play.Run("tap 42 -60", "screen", "tap 0 -30"));
		Tap(Slot(1, 0));
		// Throwing away the index 0 short sword leaves six items, takes the weight from 17 to 15
		// and clears the chosen name.
		s = Play.Run("tap 136 -60", "screen");
		Assert.Equal(6, Inventory.a.list.Count);
		Assert.DoesNotContain(Inventory.a.list, l => l.item.type == 1 && l.item.index == 0);
		Assert.Contains("text weight (2, 70) \"15/50\"", s);
		Assert.DoesNotContain("text name ", s);

		Tap(Slot(0, 0));
		Assert.DoesNotContain("text name ", Play.Run("tap 42 -60", "screen"));
		// The potion heals 12, from 10 to 22, leaves five items and closes the inventory.
		Assert.Equal(22, p.hp);
		Assert.Equal(5, Inventory.a.list.Count);
		Assert.False(Inventory.a.bShowInventory);
	}

	[Fact]
	public void DraggingOntoTheRightSlotEquipsAndBackUnequips()
	{
		Player p = Open(Item.MakeID(1, 1), Item.MakeID(3, 1), Item.MakeID(11, 1), Item.MakeID(1, 1) | 16);
		EquiptSlot weapon = Equipment.a.equip[0];
		// Armor dropped on the weapon slot is refused silently, and type 11 with a class message.
		// The type 1 sword is taken and sets damage 2 to 6.
		Drag(Slot(3, 1), weapon.x, weapon.y);
		Assert.Null(weapon.item);
		Assert.Contains("\"Your class can't use this.\"", Drag(Slot(11, 1), weapon.x, weapon.y) + Play.Run("screen", "tap 0 -30"));
		Drag(Slot(1, 1), weapon.x, weapon.y);
		Assert.Equal(Item.MakeID(1, 1), weapon.item.id);
		Assert.Equal(new float[] { 2, 6 }, new[] { p.mindam, p.maxdam });
		Assert.Contains("\"Damage 2-6 (+3)\\nSpeed 1/turn", Play.Run("screen"));

		ItemSlot fine = Inventory.a.list.First(l => l.item.special);
		Play.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", fine.x, fine.y), "wait 30");
		Assert.Contains("<color=blue>2-6=>3-9</color>", Object.FindObjectOfType<ItemInfo>().GetChild<Text>("data").text);

		// Armor in equip[2] gives a rate of 0.03. Dragging the weapon out to 75, 0 puts it back in
		// the inventory, and damage falls to 1-2.
		Drag(Slot(3, 1), Equipment.a.equip[2].x, Equipment.a.equip[2].y);
		Assert.Equal(0.03f, p.armorRate, 3);
		Play.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} 75 0", weapon.x, weapon.y));
		Assert.Null(weapon.item);
		Assert.Equal(new float[] { 1, 2 }, new[] { p.mindam, p.maxdam });
		Assert.Equal(3, Inventory.a.list.Count);

		// Twenty of these weigh 200 in the stock test, so five add 50 and push the load over the
		// limit. After the inventory closes and a step passes, Overweight is on; removing two
		// lifts it.
		for (int i = 0; i < 5; i++) Inventory.a.AddItem(Item.MakeID(3, 2));
		Play.Run("tap 152 -82", "wait 1");
		Assert.NotNull(p.GetComponent<Overweight>());
		Inventory.a.RemoveItem(3, 2);
		Inventory.a.RemoveItem(3, 2);
		Play.Run("wait 1");
		Assert.Null(p.GetComponent<Overweight>());
	}

	[Fact]
	public void TheQuickBarUsesCopiesAndFollowsTheCounts()
	{
		Player p = Open(0, 0, Item.MakeID(1, 1), Item.MakeID(0, 3));
		QuickSlot[] quick = Object.FindObjectOfType<Quickbar>().quickSlot;
		// The quick slots only point at inventory items, so all four stay in the list, and the
		// potion slot shows a count of 2.
		Drag(Slot(0, 0), quick[0].x, quick[0].y);
		Drag(Slot(1, 1), quick[1].x, quick[1].y);
		Drag(Slot(0, 3), quick[2].x, quick[2].y);
		Assert.Equal(4, Inventory.a.list.Count);
		Assert.Contains("text itemnumberfont(Clone) (-86, -90) \"2\"", Play.Run("tap 152 -82", "screen"));
		p.hp = 10;
		// The potion heals 10 to 22 and its count drops to 1. The sword slot equips it and shows
		// E, and item (0,3) raises fp from 2 to 6 and counts one food eaten.
		Tap(quick[0]);
		Assert.Equal(22, p.hp);
		Assert.Contains("text itemnumberfont(Clone) (-86, -90) \"1\"", Play.Run("screen"));
		Tap(quick[1]);
		Assert.Equal(Item.MakeID(1, 1), Equipment.a.equip[0].item.id);
		Assert.Contains("text itemnumberfont(Clone) (-79, -90) \"E\"", Play.Run("screen"));
		p.fp = 2;
		Tap(quick[2]);
		Assert.Equal(6, p.fp);
		Assert.Equal(1, p.eatFoodNum);
		Tap(quick[0]);
		Assert.Contains("\"I have none left.\"", Tap(quick[0]) + Play.Run("screen"));
	}

	[Fact]
	public void TheQuickBarSwapsAWeaponForTheEquippedOneAndLetsATrashedOneGo()
	{
		Open(Item.MakeID(1, 1), Item.MakeID(1, 0));
		QuickSlot[] quick = Object.FindObjectOfType<Quickbar>().quickSlot;
		EquiptSlot weapon = Equipment.a.equip[0];
		Drag(Slot(1, 1), weapon.x, weapon.y);
		Drag(Slot(1, 0), quick[0].x, quick[0].y);
		Drag(weapon, quick[1].x, quick[1].y);
		Play.Run("tap 152 -82");
		// Using quick slot 0 swaps swords. Index 0 goes on, index 1 returns to the inventory, and
		// the E moves to the first slot at -96.
		Tap(quick[0]);
		Assert.Equal(Item.MakeID(1, 0), weapon.item.id);
		Assert.Equal(Item.MakeID(1, 1), Inventory.a.list.Single().item.id);
		string s = Play.Run("screen");
		Assert.Contains("text itemnumberfont(Clone) (-96, -90) \"E\"", s);
		Assert.DoesNotContain("(-79, -90) \"E\"", s);
		Assert.Equal(Item.MakeID(1, 0), quick[0].item.id);

		Play.Run("tap 152 -82");
		Tap(Slot(1, 1));
		// Throwing away the sword that quick slot 1 points at empties that slot.
		Play.Run("tap 136 -60");
		Assert.Null(quick[1].item);
	}

	[Fact]
	public void TheShopSellsAtFiveTimesThePriceAndBuysAtThePrice()
	{
		Player p = Play.NewGame();
		ShopBlock block = (ShopBlock)Block.Make(p.position + Vector3.forward, Block.Type.SHOP);
		Assert.Equal(6, block.list.Count);
		// After two attacks the shop shows all six items at five times each item's price, with the
		// inventory open beside it.
		block.AttackedBy(p);
		block.AttackedBy(p);
		Play.Run("wait 1");
		ShopSlot[] slots = Shop.a.GetComponentsInChildren<ShopSlot>();
		Assert.Equal(6, slots.Length);
		Assert.All(slots, s => Assert.Equal(s.item.price * 5, s.price));
		Assert.True(Inventory.a.bShowInventory);
		p.gold = 0;
		Assert.Contains("\"Not enough gold.\"", Drag(slots[0], 75, 0) + Play.Run("screen", "tap 0 -30"));
		Assert.Empty(Inventory.a.list);
		p.gold = 10000;
		int id = slots[0].item.id, price = slots[0].price;
		// With 10000 gold, dragging to 75, 0 takes the slot price, adds the item and leaves five
		// in the block.
		Drag(slots[0], 75, 0);
		Assert.Equal(10000 - price, p.gold);
		Assert.Equal(id, Inventory.a.list.Single().item.id);
		Assert.Equal(5, block.list.Count);

		Item item = Inventory.a.list.Single().item;
		// Dropping it on the shop at -85, 5 sells it for the item's own price, a fifth of what it
		// cost, and it shows again as a sixth slot at that price.
		Drag(Inventory.a.list.Single(), -85, 5);
		Assert.Empty(Inventory.a.list);
		Assert.Equal(10000 - price + item.price, p.gold);
		Assert.Equal(6, block.list.Count);
		Assert.Equal(item.price, Shop.a.GetComponentsInChildren<ShopSlot>().Single(s => s.item.id == id && s.price == item.price).price);
	}

	[Fact]
	public void TheStockKeepsUpTo200()
	{
		Player p = Play.NewGame();
		StockBlock block = (StockBlock)Block.Make(p.position + Vector3.forward, Block.Type.STOCK);
		for (int i = 0; i < 21; i++) Inventory.a.AddItem(Item.MakeID(3, 2));
		block.AttackedBy(p);
		Play.Run("wait 1");
		// At 10 each, 20 items fill the 200 limit. The 21st drag snaps back to its start, and the
		// stock stays at 20.
		for (int i = 0; i < 20; i++) Drag(Inventory.a.list[0], -85, 5);
		Assert.Equal(20, block.list.Count);
		Assert.Contains("text weight (-155, 70) \"200/200\"", Play.Run("screen"));
		ItemSlot last = Inventory.a.list.Single();
		Vector3 at = last.transform.position;
		Drag(last, -85, 5);
		Assert.Equal(at, last.transform.position);
		Assert.Equal(20, block.list.Count);
		// Taking one back leaves 19 in the stock (190 of 200) and 2 in the inventory.
		Drag(Stock.a.GetComponentsInChildren<StockSlot>()[0], 75, 0);
		Assert.Equal(19, block.list.Count);
		Assert.Equal(2, Inventory.a.list.Count);
		Assert.Contains("text weight (-155, 70) \"190/200\"", Play.Run("screen"));
	}

	[Fact]
	public void AStockKeepsItsItemsWhileTheHeroIsOnAnotherFloor()
	{
		Player p = Play.NewGame();
		Vector3 at = p.position + Vector3.forward;
		// The loop expects Block.GetBlock(at) to find a stock here after each trip down and back,
		// and it rests on these tile bits.
		Stage.a.tileset[(int)at.x, (int)at.z] |= 15 << 4;
		for (int i = 0; i < 2; i++) {
			Stage.a.EnterDungeon(true);
			Play.Run("wait 1");
			Stage.a.EnterDungeon(false);
			Play.Run("wait 1");
			Block.GetBlock(at).AttackedBy(p);
			Play.Run("wait 1");
			if (i == 0) {
				Inventory.a.AddItem(Item.MakeID(3, 2));
				Drag(Inventory.a.list[0], -85, 5);
				Play.Run("tap 152 -82");
			}
		}
		Block.GetBlock(at).AttackedBy(p);
		// The item stored on the first pass still shows as 10 of 200 after a second trip away.
		Assert.Contains("text weight (-155, 70) \"10/200\"", Play.Run("wait 1", "screen"));
		Drag(Stock.a.GetComponentsInChildren<StockSlot>().Single(), 75, 0);
		Assert.Equal(Item.MakeID(3, 2), Inventory.a.list.Single().item.id);
	}

	[Fact]
	public void TheCraftBoxUpgradesWithAStoneOrFollowsARecipe()
	{
		Player p = Play.NewGame();
		Block.Make(p.position + Vector3.forward, Block.Type.CRAFT).AttackedBy(p);
		foreach (int id in new[] { Item.MakeID(13, 5), Item.MakeID(1, 1), 0, 0, Item.MakeID(13, 7), Item.MakeID(1, 0) }) Inventory.a.AddItem(id);
		Play.Run("wait 1");
		Assert.True(CraftBox.bShow && Inventory.a.bShowInventory);

		// A stone (13,5) and the sword (1,1) give the special copy and use up both.
		Drag(Slot(13, 5), -101, 26);
		Drag(Slot(1, 1), -69, 26);
		Play.Run("tap -85 -20");
		Assert.True(Inventory.a.list.Exists(l => l.item.id == (Item.MakeID(1, 1) | 16)));
		Assert.False(Inventory.a.list.Exists(l => l.item.id == Item.MakeID(13, 5) || l.item.id == Item.MakeID(1, 1)));

		// Two potions of id 0 give one of id 32, MakeID(0,1).
		Drag(Inventory.a.list.First(l => l.item.id == 0), -101, 26);
		Drag(Inventory.a.list.Last(l => l.item.id == 0), -69, 26);
		Play.Run("tap -85 -20");
		Assert.Single(Inventory.a.list, l => l.item.id == Item.MakeID(0, 1));
		Assert.DoesNotContain(Inventory.a.list, l => l.item.id == 0);

		// Six items became 5, then 4. Stone (13,7) with the index 0 sword changes nothing: the
		// count stays 4 and the craft slot is empty again, so both items came back.
		Drag(Slot(13, 7), -101, 26);
		Drag(Slot(1, 0), -69, 26);
		Play.Run("tap -85 -20");
		Assert.Equal(4, Inventory.a.list.Count);
		Assert.Null(Object.FindObjectsOfType<CraftSlot>()[0].item);
	}
}
