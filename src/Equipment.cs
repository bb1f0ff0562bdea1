/*
 * Character equipment screen made of nine EquiptSlot controls and stat texts. OnAwake places each
 * slot on its matching "slotN" child and gives slot i the type i+1, and GetEquipSlot maps an item
 * to its slot. EquiptSlot moves items between equipment, inventory and quick slots, and it calls
 * Equip or Unequip and then Player.a.SetEquip so that stats follow. SetInfoText writes only while
 * the screen is shown, so bShow's setter calls it on showing.
 */
using UnityEngine;
using Pelvato;

public class Equipment : Pelvato.Control {
	public EquiptSlot[]	equip = new EquiptSlot[9];
	public Text attribute, status0, status1;

	static Equipment _instance = null;
	
	public static Equipment a {
		get
		{
			if(_instance == null) _instance	= GameObject.FindObjectOfType<Equipment>();
			return _instance;
		}
	}
	
	public override void OnAwake () {
		_instance = this;

		Transform trans = null;
		
		for (int i = 0; i < equip.Length; i++) {
			equip[i] = EquiptSlot.Make();
			trans = GetChild("slot"+i).transform;
			// Each slot sits at +8 and -8 from its child's position, one unit in front of the
			// screen.
			equip[i].x = trans.position.x + 8f;
			equip[i].y = trans.position.y - 8f;
			equip[i].z = z - 1f;
			equip[i].type = 1+i;
			AddChild(equip[i]);
		}
		// Language 2 narrows the attribute text to 75% width and shrinks both status texts to 80%.
		if (Res.lang == 2) {
			attribute.SetScale (0.75f, 1.0f, 1.0f);
			status0.SetScale (0.8f);
			status1.SetScale (0.8f);
		} else {
			attribute.SetScale(0.95f, 1.0f, 1.0f);
		}
		bHide = true;
	}

	public bool bShow {
		get {
			return !bHide;
		}
		set {
			bHide = !value;
			if (value) {
				SetInfoText();
			}
		}
	}
	
	/// <summary>
	/// Weapons go to slot 0 and arrows to slot 6. Shields of type 2, armor of types 3, 4, 5 and 7,
	/// and jewelry of types 6 and 8 go to slots 1, 2, 3, 4, 7, 5 and 8 in that order. Anything
	/// else, such as a shield of another type, gets null.
	/// </summary>
	public EquiptSlot GetEquipSlot(Item item) {
		if (item as Weapon) {
			return equip[0];
		}
		if (item as Arrow) {
			return equip[6];
		}
		if (item as Shield) {
			if (item.type == 2) {
				return equip[1];
			}
		}
		else if (item as Armor) {
			if (item.type == 3)
				return equip[2];
			if (item.type == 4)
				return equip[3];
			if (item.type == 5)
				return equip[4];
			if (item.type == 7)
				return equip[7];
		}
		else if (item as Jewelry) {
			if (item.type == 6)
				return equip[5];
			if (item.type == 8)
				return equip[8];
		}
		return null;
	}
	
	public void SetInfoText() {
		if (bHide)
			return;
		// set text
		attribute.text = string.Format(Res.GetString(43), Player.a.strength, Player.a.agility, Player.a.intellect, Player.a.vitality, Player.a.willpower, Player.a.level, Res.GetString(Player.className));
		// With a bow and an arrow, the arrow's damage is added, so mindam 4 plus damage[0] 2 shows
		// 6. With a bow and no arrow, the damage line shows the needArrow text instead.
		if (Player.a.weapon != null && Player.a.weapon.type == 11) {
			if (Player.a.weapon.category.Equals("bow")) {
				if (Player.a.equip[6].item && Player.a.equip[6].item as Arrow) {
					Arrow temparr = (Arrow)Player.a.equip[6].item;
					status0.text = string.Format(Res.GetString(44), Player.a.mindam + temparr.damage[0], Player.a.maxdam + temparr.damage[1], Player.a.damageBonus);
				}
				else {
					status0.text = string.Format(Res.GetString(45), Res.GetString("needArrow"));
				}
			}
			else {
				status0.text = string.Format(Res.GetString(44), Player.a.mindam, Player.a.maxdam, Player.a.damageBonus);
			}
		}
		else {
			status0.text = string.Format(Res.GetString(44), Player.a.mindam, Player.a.maxdam, Player.a.damageBonus);
		}
		// Attack speed is passed inverted, so an attackSpeed of 2 gives 0.5.
		status0.text += string.Format(Res.GetString(46), Weapon.GetAttackSpeed(1/Player.a.attackSpeed), Player.a.attackAccurate, Player.a.criticalRate);
		status1.text = string.Format(Res.GetString(47), Player.a.armorRate, Player.a.blockRate, Player.a.parryRate);
	}
	
	void Update() {
		
	}
}

public class EquiptSlot : ItemSlot {
	public int type;
	
	public EquiptSlot() {}
	public static EquiptSlot Make() {
		EquiptSlot ctrl = (new GameObject("EquiptSlot")).AddComponent<EquiptSlot>();
		ctrl.tag = "equipt";
		return ctrl;
	}

	/// <summary>
	/// Setting 0 destroys the count label. Any other value creates the label on first use at (+8,
	/// -9), one unit in front, and reading the count gives 0 when there is no label.
	/// </summary>
	public int stackNumber {
		get {
			if (stackText == null)
				return 0;
			else
				return int.Parse(stackText.text);
		}
		set {
			if (0 == value) {
				if (stackText != null) {
					Destroy(stackText.gameObject);
					stackText = null;
				}
			}
			else {
				if (stackText == null) {
					stackText = Obj.Load<Text>("Prefabs/itemnumberfont");
					stackText.text = string.Empty + stackNumber;
					AddChild(stackText);
					stackText.x = x+8;
					stackText.y = y-9;
					stackText.z = z-1;
				}
				stackText.text = string.Empty + value;
			}
		}
	}
	Text stackText;
	
	public override void OnRelease() {
		_bPressed = false;
		ItemManager.a.HideInfo();
		// The slot's position is reset first, then a drop on the inventory swaps with the
		// inventory slot returned there.
		if (Inventory.a.IsInInvenbox(inputevent.x, inputevent.y)) {
			transform.position = basePosition;
			SwapItem(Inventory.a.AddInventoryItem(null, inputevent.x, inputevent.y));
		}
		else {
			transform.position = basePosition;
			if (item) {
				ItemSlot slot;
				// Another equipment slot under the pointer gets a swap first. Failing that, items
				// of types 0, 1, 11 and 12 are copied to a quick slot, and this slot keeps its
				// item.
				GameObject[] objs = GameObject.FindGameObjectsWithTag("equipt");
				for (int i = 0; i < objs.Length; i++) {
					slot = (ItemSlot)(Obj)objs[i];
					if (slot.IsBound(inputevent.x, inputevent.y) && slot != this) {
						SwapItem(slot);
						return;
					}
				}
				if (item.type == 0 || item.type == 1 || item.type == 11 || item.type == 12) {
					QuickSlot qs;
					GameObject[] objs2 = GameObject.FindGameObjectsWithTag("quick");
					for (int i = 0; i < objs2.Length; i++) {
						qs = (QuickSlot)(Obj)objs2[i];
						if (qs.IsBound(inputevent.x, inputevent.y) && qs != this) {
							qs.SetItem(item.type, item.index, item.prefix, item.special);
							return;
						}
					}
				}		
			}
		}
	}
	
	/// <summary>
	/// Between equipment slots, the swap happens only when the target's type equals this item's
	/// type; otherwise it returns false. After a swap, the item leaving the slot whose type is
	/// above zero is unequipped and the one entering it is equipped. Any other target takes this
	/// item after Unequip, swapping if occupied, and both paths recompute the player's equipment.
	/// </summary>
	public override bool SwapItem (ItemSlot dest) {
		if (dest as EquiptSlot) {
			EquiptSlot equip = (EquiptSlot)dest;
			if (equip.type == item.type) {
				if (equip.item == null)
					equip.item = item;
				else {
					Item temp = equip.item;
					equip.item = item;
					item = temp;
				}
				if (equip.type > 0 || type > 0) {
					if (type > 0) {
						if (equip.item)
							equip.item.Unequip();
						if (item)
							item.Equip();
					}
					else {
						if (item)
							item.Unequip ();
						if (equip.item)
							dest.item.Equip();
					}
					Player.a.SetEquip();
				}
				return true;
			}
			return false;
		}
		else {
			if (item)
				item.Unequip ();
			if (dest.item == null)
				dest.item = item;
			else {
				Item temp = dest.item;
				dest.item = item;
				item = temp;
			}
			Player.a.SetEquip ();
			return true;
		}
	}
}
