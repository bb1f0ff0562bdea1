using UnityEngine;
using Pelvato;

/// <summary>
/// An item for sale in the shop, at its price. Dropped in the inventory it is bought when the
/// hero has the gold.
/// </summary>
public class ShopSlot : ItemSlot
{
	public int price;

	public static new ShopSlot Make()
	{
		ShopSlot slot = new GameObject("ShopSlot").AddComponent<ShopSlot>();
		slot.tag = "item";
		return slot;
	}

	public override Item item {
		get { return base.item; }
		set {
			base.item = value;
			if (value) price = value.price;
		}
	}

	public override void OnPress()
	{
		base.OnPress();
		ItemManager.a.ShowInfo(item, false, price);
	}

	public override void OnRelease()
	{
		_bPressed = false;
		ItemManager.a.HideInfo();
		transform.position = basePosition;
		if (!Inventory.a.IsInInvenbox(inputevent.x, inputevent.y)) return;
		if (Player.a.gold < price) {
			SimplePopup.Make(Res.GetString("nogold"), ButtonType.OK);
			return;
		}
		Shop.a.BuyItem(this);
		Item bought = item;
		Inventory.a.AddInventoryItem(bought, inputevent.x, inputevent.y);
		Destroy(gameObject);
		Player.a.SetInfo();
	}
}

/// <summary>
/// An item kept in the stock box. Dropped in the inventory it is taken back.
/// </summary>
public class StockSlot : ItemSlot
{
	public static new StockSlot Make()
	{
		StockSlot slot = new GameObject("StockSlot").AddComponent<StockSlot>();
		slot.tag = "item";
		return slot;
	}

	public override void OnRelease()
	{
		_bPressed = false;
		ItemManager.a.HideInfo();
		transform.position = basePosition;
		if (!Inventory.a.IsInInvenbox(inputevent.x, inputevent.y)) return;
		Stock.a.Pop(item);
		Inventory.a.AddInventoryItem(item, inputevent.x, inputevent.y);
		Destroy(gameObject);
		Player.a.SetInfo();
	}
}
