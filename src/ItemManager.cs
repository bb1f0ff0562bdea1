using UnityEngine;
using Pelvato;

/// <summary>
/// Joins the item panels: the inventory, the equipment and the item info. A tap on an item
/// keeps its info shown, so that Use, Learn and the trash act on it; a drag or a quick-bar touch
/// hides it again on release.
/// </summary>
public class ItemManager : Obj
{
	static ItemManager _instance = null;
	public static ItemManager a {
		get {
			if (_instance == null) _instance = FindObjectOfType<ItemManager>();
			return _instance;
		}
	}

	public Inventory inventory;
	public Equipment equipment;
	public ItemInfo itemInfo;
	bool bQuickInfo = false;

	public void ShowInfo(Item item, bool bQuick = false, int price = 0)
	{
		if (item == null) return;
		bQuickInfo = bQuick;
		itemInfo.SetItem(item, bQuick, price);
		ChangeItemState();
	}

	public void HideInfo()
	{
		if (bQuickInfo || scene.currentEvent == null || !scene.currentEvent.bClickable) itemInfo.bHide = true;
		ChangeItemState();
	}

	/// <summary>
	/// Brings the quick-bar counts and E marks and the equipment's texts up to date with the items,
	/// and shows the Use and Learn buttons as the item last pressed allows. It runs while an item moves between slots, so it leaves the
	/// inventory's weight to Player.SetInfo.
	/// </summary>
	public void ChangeItemState()
	{
		Quickbar bar = FindObjectOfType<Quickbar>();
		if (bar != null)
			foreach (QuickSlot q in bar.quickSlot)
				if (q != null) {
					q.SetStackNumber();
					q.CheckEquip();
				}
		Item last = itemInfo.item;
		if (last == null) itemInfo.bHide = true;
		equipment.SetInfoText();
		inventory.btnUse.bHide = !(last is Potion || last is Scroll);
		inventory.learnBtn.bHide = !(last is Scroll);
	}
}
