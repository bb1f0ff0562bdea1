/*
 * Manages the inventory panel, a singleton that holds the loose item slots laid out inside a
 * bordered box. Items enter through AddItem or AddInventoryItem, which place and layer a new slot,
 * and leave through RemoveItem or RemoveSlot, which destroy it. Both paths notify ItemManager
 * unless the item is being loaded. Showing or hiding the panel closes the shop, stock, craft box
 * and spell book panels that would conflict with it. The trash, use and learn buttons act on
 * whatever item ItemInfo is currently showing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Pelvato;
using System;

public class Inventory : Control
{
	public List<ItemSlot> list = new List<ItemSlot>();
	public BorderImage invenBox;
	GameObject portrait;
	
	public Text weightTxt;
	public Text txtGold;

	MultiGauge armorGauge;

	public CtrlButton learnBtn;
	public CtrlButton btnUse;
	public CtrlButton btnSort;

	static private Inventory _instance = null;
	/// <summary>
	/// Lazily finds the first Inventory in the scene if OnAwake has not yet stored one.
	/// </summary>
	static public Inventory a {
		get {
			if (_instance == null) _instance = FindObjectOfType<Inventory>();
			return _instance;
		}
	}

	public bool IsInInvenbox(float px, float py)
	{
		// Accepts only points at least 10 units inside each edge of the box, measured on the
		// singleton rather than on this instance.
		if(px < a.invenBox.left + 10 || px > a.invenBox.right - 10||
		   py < a.invenBox.bottom + 10 || py > a.invenBox.top - 10)
			return false;

		return true;
	}

	public bool bShowInventory {
		get { return bHide == false; }
		// Hiding closes the shop, stock and craft box, and showing closes the spell book. The
		// stage is hidden while the inventory is open, unless the spell book is still showing.
		set {
			bHide = !value;

			if (bHide) {
				if (Shop.a.bHide == false) Shop.a.Close();
				if (Stock.bShow) Stock.a.Close();
				if (CraftBox.bShow) CraftBox.bShow = false;
			}
			if(value && SpellBook.bShow)
				SpellBook.bShow = false;
			if (!SpellBook.bShow) {
				Stage.a.bHide = value;
			}
			// Opening refreshes the weight and gold text, while closing runs the overweight check
			// once against the final contents.
			if(value)
				SetInfoText();
			else
				Overweight.Check();
		}
	}

	public override bool OnKeyPress(KeyCode keycode)
	{
		if (keycode == KeyCode.Escape) {
			ItemManager.a.inventory.bShowInventory = false;
			ItemManager.a.equipment.bShow = false;
			CraftBox.bShow = false;
		}
		return true;
	}

	public float weight
	{
		get {
			float w = 0;
			// Counts only the loose slots in this list, so equipped items add nothing here.
			foreach (ItemSlot slot in list) w += slot.item.weight;
			return w;
		}
	}

	public void SetInfoText()
	{
		if (bHide) return;
		// The text turns red once the total exceeds the player's limit, and gold gets thousands
		// separators (12345 shows as 12,345).
		if(weight <= Player.a.maxWeight)
			weightTxt.text = string.Format("{0}/{1}",weight,Player.a.maxWeight);
		else weightTxt.text = string.Format ("<color=red>{0}/{1}</color>",weight,Player.a.maxWeight);
		txtGold.text =  Player.a.gold.ToString("#,##0");
	}

	public void RemoveSlot(ItemSlot slot)
	{
		// The slot object is destroyed before it is dropped from the list, and ItemManager is then
		// told that the contents changed.
		if (slot) {
			Destroy (slot.gameObject);
			list.Remove (slot);
			ItemManager.a.ChangeItemState ();
		}
	}
	public ItemSlot GetSlot (Item item)
	{
		foreach (ItemSlot slot in list) {
			if (slot.item && slot.item == item) return slot;
		}
		return null;
	}
	public bool RemoveItem(int type, int index)
	{
		// Only the first matching slot is removed, even if more slots hold the same type and
		// index.
		foreach (ItemSlot slot in list) {
			if (slot.item && slot.item.type == type && slot.item.index == index) {
				RemoveSlot(slot);
				return true;
			}
		}
		return false;
	}
	public bool RemoveItem(Item item)
	{
		foreach (ItemSlot slot in list) {
			if (slot.item && slot.item == item) {
				RemoveSlot(slot);
				return true;
			}
		}
		return false;
	}
	public Item AddItem (int _id)
	{
		Item item = Item.Make (_id);
		AddInventoryItem (item);
		return item;
	}
	public Item AddItem (int type, int index, int prefix=0)
	{
		Item item = Item.Make (type, index, prefix);
		AddInventoryItem (item);
		return item;
	}
	public void Sort()
	{
		list.Sort((x,y)=>{
			// Orders slots by type ascending, then index, prefix and special descending, with each
			// key shifted into its own bit range. For example, type 2 against type 1 gives 1<<18 =
			// 262144, which puts x after y whatever the lower fields hold.
			return (x.item.type-y.item.type << 18) + (y.item.index - x.item.index << 10) + (y.item.prefix - x.item.prefix << 1) + ((y.item.special?1:0) - (x.item.special?1:0));
		});

		float posx = a.invenBox.left + 12;
		float posy = a.invenBox.top - 12;

		int icons = -1;
		int itemid = -1;

		foreach (ItemSlot slot in list) {
			// Each new run of one item id advances to the next grid cell, so matching items pile
			// into one cell. The cell count stops at 34, so all runs past the 35th share the last
			// cell.
			if(itemid != slot.item.id) {
				if(icons < (7*5)-1) icons ++;
				itemid = slot.item.id;
			}
			// Cells are 16 units apart in 7 columns with a small random jitter. Cell 8, for
			// instance, lands one column right and one row down from the top-left start.
			slot.x = posx + ((icons) % 7)*16 + Util.Rand (-1,1);
			slot.y = posy - ((icons) / 7)*16 + Util.Rand (-1,1);
		}
	}

	public List<Item> GetItems ()
	{
		return list.Concat (Equipment.a.equip).Where((ItemSlot slot)=>slot.item != null).Select((ItemSlot slot)=>slot.item).ToList();
	}

	public int GetItemNumber(Item item)
	{
		return list.Concat(Equipment.a.equip).Where((ItemSlot slot)=>slot.item != null && slot.item == item).Count ();
	}

	void ResetZ ()
	{
		float z = 140;
		// Renumbers depth from 140 downward in steps of 0.02, following list order.
		for(int i = 0 ; i < list.Count ; i++) {
			list[i].z = z;
			z -= 0.02f;
		}
	}
	
	public float GetZPos()
	{
		if (list.Count == 0) return 140;
		float lastZ = list.Last ().z;
		// Depth falls 0.02 with each slot added, and once it drops below 100 all slots are
		// renumbered from 140 so the value stays in range.
		if (lastZ < 100) {
			ResetZ ();
			lastZ = list.Last().z;
		}
		return lastZ - 0.02f;
	}
	
	public void DropSlotInven(ItemSlot slot)
	{
		// Moves an existing slot to the end of the list and gives it the next depth below the
		// current last slot.
		if(list.Remove(slot)) {
			slot.z = GetZPos ();
			list.Add(slot);
		}
	}
	
	public ItemSlot AddInventoryItem(Item item, float px = -1, float py = -1, bool bLoad = false)
	{
		ItemSlot slot = ItemSlot.Make ();
		slot.item = item;
		
		// Without a given position, the new slot is placed near a slot already holding the same
		// item. Failing that, it goes to a random spot at least 16 units inside the box.
		if (px <= 0) {
			foreach (ItemSlot s in list) {
				if (s.item && s.item == item) {
					px = s.x + Util.Rand (-1,1);
					py = s.y + Util.Rand (-1,1);
					break;
				}
			}
		}
		
		if (px <= 0) {
			px = Util.Rand (a.invenBox.left + 16, a.invenBox.right - 16);
			py = Util.Rand (a.invenBox.bottom + 16, a.invenBox.top - 16);
		}
		
		slot.x = px;
		slot.y = py;
		slot.z = GetZPos ();
		AddChild (slot);
		list.Add (slot);

		// While loading, the ItemManager notification is skipped.
		if (bLoad == false) {
			ItemManager.a.ChangeItemState (); //changeItemState 수행
		}
		return slot;
	}

	
	public override void OnStart ()
	{
	
	}
	
	
	public override void OnAwake ()
	{
		// Sets the singleton here so that the lazy lookup is not needed.
		_instance = this;

		weightTxt = GetChild<Text>("weight");
		CtrlButton btnTrash = GetChild<CtrlButton>("btnTrash");
		
		btnTrash.AddListener("OnRelease",delegate {
			// With no item info open, a message is shown instead of acting. Items shown from a
			// shop slot are ignored.
			if(ItemManager.a.itemInfo.bHide) {
				SimplePopup.Make( Res.GetString(65),ButtonType.OK, null, null);
			} else if((ItemManager.a.itemInfo.slot as ShopSlot)==null) //Not For Buy Mode
				RemoveSlot(GetSlot(ItemManager.a.itemInfo.item));
		});
		
		btnSort = GetChild<CtrlButton>("btnSort");
		btnSort.AddListener("OnRelease",delegate {
			Sort ();
		});
		
		btnUse = GetChild<CtrlButton>("btnUse");
		btnUse.AddListener("OnRelease",delegate {
			if(ItemManager.a.itemInfo.bHide) {
				SimplePopup.Make(Res.GetString(66),ButtonType.OK, null, null);
			} else if((ItemManager.a.itemInfo.slot as ShopSlot)==null) { //Not For Buy Mode
				Item item	= ItemManager.a.itemInfo.slot.item;
				// Weapons, shields and arrows are never used from here. For other items, both
				// panels are toggled before the item's Use runs.
				if (item is Weapon || item is Shield || item is Arrow) return;

				ItemManager.a.inventory.bShowInventory = !ItemManager.a.inventory.bShowInventory;
				ItemManager.a.equipment.bShow = ItemManager.a.inventory.bShowInventory;
		
				item.Use();
			}
		});
		
		learnBtn = GetChild<CtrlButton>("btnLearn");
		learnBtn.AddListener("OnRelease",delegate {
			if(ItemManager.a.itemInfo.bHide) {
				SimplePopup.Make(Res.GetString(26),ButtonType.OK, null, null);
			} else if((ItemManager.a.itemInfo.slot as ShopSlot)==null) {//Not For Buy Mode
				if(ItemManager.a.itemInfo.slot.item is Scroll) {
					// The scroll is learned only when IsKnowSkill returns true, and it is removed
					// and confirmed only when LearnSpell succeeds.
					if(Player.a.IsKnowSkill(ItemManager.a.itemInfo.slot.item as Spell)) {
						if(Player.a.LearnSpell (ItemManager.a.itemInfo.slot.item as Scroll)) 
						{
							RemoveSlot(GetSlot(ItemManager.a.itemInfo.item));
							SimplePopup.Make(Res.GetString(70),ButtonType.OK, null, null);
						}
					} else SimplePopup.Make(Res.GetString(40),ButtonType.OK, null, null);
				} else {
					SimplePopup.Make(Res.GetString(26),ButtonType.OK, null, null);
				}
			}
		});
		// Learn and use start hidden.
		learnBtn.bHide = true;
		btnUse.bHide = true;
	}

}
