/*
 * Combines two items dropped into its slots into a new one. OnAwake builds two CraftSlot drop
 * targets and wires the craft button. The button's handler first tries fixed upgrade rules that
 * pair a type 13 item with a qualifying weapon or armor, then falls back to rows of the
 * "skill-recipe" CSV. When something is made, both inputs leave the inventory; either way, both
 * slots are cleared. bShow loads or destroys the single box, and CraftSlot lets a placed item be
 * sold to the shop or dropped back on the inventory.
 */
using UnityEngine;
using Pelvato;

public class CraftBox : Pelvato.Control
{
	/// <summary>
	/// bShow reports the box as shown while this is non-null, and its setter is what fills and
	/// clears it.
	/// </summary>
	static CraftBox	_instance	= null;
	CraftSlot[]	 	 slot		= new CraftSlot[2];
	
	public static bool bShow
	{
		get
		{
			return _instance != null;
		}
		set
		{
			if(value)	
			{
				if(_instance == null)
				{
					if(_instance == null)
						_instance = GameObject.FindObjectOfType<CraftBox>();
					if(_instance == null)
						_instance = Obj.Load<CraftBox>("Prefabs/UI/Craft");
				}
			}
			else
			{
				if(_instance != null)
				{
					Destroy(_instance.gameObject);
					_instance = null;
				}
			}
		}
	}
	
	public void MakeItem(int type, int index) {
		Inventory.a.AddItem(type, index);
		Sound.Play("put");
	}
	
	/// <summary>
	/// Returns the first slot item matching the given type and index, where -1 matches anything,
	/// and slot 0 wins when both match. Both slot items must be non-null, which the craft handler
	/// checks before calling it.
	/// </summary>
	Item IsExistItem(int type=-1, int index=-1) {
		if ((type == -1 || slot[0].item.type == type) && (index == -1 || slot[0].item.index == index))
			return slot[0].item;
		if ((type == -1 || slot[1].item.type == type) && (index == -1 || slot[1].item.index == index))
			return slot[1].item;
		return null;
	}
	
	public override void OnAwake() {
		for (int i = 0; i < 2; i++) {
			slot[i] = CraftSlot.Make();
			// Places the two slots 32 units apart, at -16 and +16 from the box's own x.
			slot[i].x = -16 + i * 32 + x;
			slot[i].y = 26;
			slot[i].z = 149;
			slot[i].transform.parent = this.gameObject.transform;
		}
		GetChild<CtrlButton>("craftbtn").AddListener("OnRelease",delegate(){
			// recipe
			if (slot[0].item == null || slot[1].item == null)
				return;
			bool bMake = false;
			// Only the first matching type 13 item is used, checked from index 5 up to 9. The
			// paired item comes from slot 1 if it has the right class, otherwise from slot 0.
			if (IsExistItem(13, 5)) {
				Weapon wpn = null;
				if (slot[1].item as Weapon) wpn = slot[1].item as Weapon;
				else if(slot[0].item as Weapon) wpn = slot[0].item as Weapon;
				if (wpn && !wpn.special && (wpn.category == "dagger" || wpn.category == "sword" || wpn.category == "axe")) {
					// The mask clears bit 16 and the sign bit, then 16 is added, so the new id
					// always has that bit set: id 35 gives 51, and id 51 also gives 51.
					Inventory.a.AddItem(((wpn.id)&0x7FFFFFEF)+16);
					bMake = true;
				}
			}
			else if (IsExistItem(13, 6)) {
				Weapon wpn = null;
				if (slot[1].item as Weapon) wpn = slot[1].item as Weapon;
				else if(slot[0].item as Weapon) wpn = slot[0].item as Weapon;
				if (wpn && !wpn.special && (wpn.category == "club" || wpn.category == "staff")) {
					Inventory.a.AddItem(((wpn.id)&0x7FFFFFEF)+16);
					bMake = true;
				}
			}
			else if (IsExistItem(13, 7)) {
				Armor arm = null;
				if (slot[1].item as Armor) arm = slot[1].item as Armor;
				else if(slot[0].item as Armor) arm = slot[0].item as Armor;
				if (arm && !arm.special && arm.category == "cloth") {
					Inventory.a.AddItem(((arm.id)&0x7FFFFFEF)+16);
					bMake = true;
				}
			}
			else if (IsExistItem(13, 8)) {
				Armor arm = null;
				if (slot[1].item as Armor) arm = slot[1].item as Armor;
				else if(slot[0].item as Armor) arm = slot[0].item as Armor;
				if (arm && !arm.special && arm.category == "light") {
					Inventory.a.AddItem(((arm.id)&0x7FFFFFEF)+16);
					bMake = true;
				}
			}
			else if (IsExistItem(13, 9)) {
				Armor arm = null;
				if (slot[1].item as Armor) arm = slot[1].item as Armor;
				else if(slot[0].item as Armor) arm = slot[0].item as Armor;
				if (arm && !arm.special && arm.category == "heavy") {
					Inventory.a.AddItem(((arm.id)&0x7FFFFFEF)+16);
					bMake = true;
				}
			}
			
			if (!bMake) {
				// Columns 0–1 hold the first ingredient's type and index, 2–3 the second's, and
				// 4–5 the result. Both slot orders match, and every matching row yields an item
				// because the loop does not stop at the first.
				foreach(string[] arr in CSVReader.SplitCsvGrid("skill-recipe")) {
					if (int.Parse(arr[0])==slot[0].item.type && int.Parse(arr[1])==slot[0].item.index && int.Parse(arr[2])==slot[1].item.type && int.Parse(arr[3])==slot[1].item.index) {
						MakeItem (int.Parse(arr[4]), int.Parse (arr[5]));
						bMake = true;
					} else if (int.Parse(arr[2])==slot[0].item.type && int.Parse(arr[3])==slot[0].item.index && int.Parse(arr[0])==slot[1].item.type && int.Parse(arr[1])==slot[1].item.index) {
						MakeItem (int.Parse(arr[4]), int.Parse (arr[5]));
						bMake = true;
					}
				}
			}
			if (bMake)
				Sound.Play("put");
			// remove all
			for (int i = 0; i < 2; i++) {
				if (bMake)
					Inventory.a.RemoveItem(slot[i].item);
				slot[i].item = null;
			}
		});
	}
}

public class CraftSlot : ItemSlot {
	public CraftSlot() {}
	public static CraftSlot Make() {
		CraftSlot ctrl = (new GameObject("CraftSlot")).AddComponent<CraftSlot>();
		ctrl.tag = "craft";
		return ctrl;
	}
	public void	SetItem(int type, int index, int prefix, bool special) {
		item = null;
		item = Item.Make (type, index, prefix, special);
	}
	/// <summary>
	/// Dropping on the shop sells the item and removes this slot from the inventory, leaving the
	/// slot where it fell. Dropping on the inventory only clears this slot's reference, and any
	/// other drop snaps it back.
	/// </summary>
	public override void OnRelease() {
		_bPressed = false;
		ItemManager.a.HideInfo();
		if (Shop.IsInBox(inputevent.x, inputevent.y)) {
			Shop.a.SellItem(item, inputevent.x, inputevent.y);
			Inventory.a.RemoveSlot(this);
			Player.a.SetInfo();
			return;
		} else if (Inventory.a.IsInInvenbox(inputevent.x, inputevent.y)) {
			item = null;
		}
		transform.position = basePosition;
	}
}
