using UnityEngine;
using System;
using Pelvato;

/// <summary>
/// Joins the item panels: the inventory, the equipment and the item info.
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

	public void ShowInfo(Item item, bool bQuick = false, int price = 0) { throw new NotImplementedException("issue 7"); }
	public void HideInfo() { throw new NotImplementedException("issue 7"); }
	public void ChangeItemState() { throw new NotImplementedException("issue 7"); }
}
