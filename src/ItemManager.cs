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
		itemInfo.gameObject.SetActive(true);
		itemInfo.SetItem(item, bQuick, price);
		ChangeItemState();
	}

	public void HideInfo()
	{
		if (bQuickInfo || scene.currentEvent == null || !scene.currentEvent.bClickable) Hide();
		ChangeItemState();
	}

	/// <summary>
	/// The info stays inactive while hidden, so that its Update follows no item.
	/// </summary>
	void Hide()
	{
		itemInfo.bHide = true;
		itemInfo.gameObject.SetActive(false);
	}

	/// <summary>
	/// An info not shown from the quick bar goes with the panels it was shown on (Use closes them).
	/// </summary>
	void Update()
	{
		if (!itemInfo.bHide && !bQuickInfo && !inventory.bShowInventory && !SpellBook.bShow) Hide();
	}

	bool bChanging = false;
	int count = 0;

	/// <summary>
	/// Brings the quick-bar counts and E marks, the weight and the equipment's texts up to date
	/// with the items, and shows the Use and Learn buttons as the item last pressed allows. While
	/// an item is between slots (an inventory slot is empty for that moment) the counts wait for
	/// the call that follows the move. A quick slot that lets its item go calls this again: that
	/// call is left out.
	/// </summary>
	public void ChangeItemState()
	{
		if (bChanging) return;
		bChanging = true;
		if (!inventory.list.Exists(s => s.item == null)) {
			Quickbar bar = FindObjectOfType<Quickbar>();
			if (bar != null)
				foreach (QuickSlot q in bar.quickSlot)
					if (q != null) {
						q.SetStackNumber();
						q.CheckEquip();
					}
			inventory.SetInfoText();
		}
		Item last = itemInfo.item;
		// An item that leaves the bag (thrown away, used, crafted, sold) takes the info with it.
		if (last == null || inventory.list.Count < count) Hide();
		count = inventory.list.Count;
		equipment.SetInfoText();
		inventory.btnUse.bHide = !(last is Potion || last is Scroll);
		inventory.learnBtn.bHide = !(last is Scroll);
		bChanging = false;
	}
}
