using UnityEngine;
using Pelvato;

/// <summary>
/// The panel of the spells the hero knows. A spell dragged onto a quick slot goes there.
/// While it shows, the stage is hidden, as with the inventory, which it closes.
/// </summary>
public class SpellBook : Control
{
	static SpellBook _instance = null;

	public static bool bShow {
		get { return _instance != null; }
		set {
			if (value == bShow) return;
			if (value) {
				_instance = Obj.Load<SpellBook>("Prefabs/UI/spellbook");
				if (Inventory.a.bShowInventory) {
					Inventory.a.bShowInventory = false;
					Equipment.a.bShow = false;
				}
				Stage.a.bHide = true;
			} else {
				Destroy(_instance.gameObject);
				_instance = null;
				Stage.a.bHide = Inventory.a.bShowInventory;
			}
		}
	}

	public override void OnAwake()
	{
		Obj box = (Obj)GetChild("box");
		int i = 0;
		foreach (int idx in Player.a.spells) {
			SpellSlot slot = new GameObject("SpellSlot").AddComponent<SpellSlot>();
			slot.SetPos(box.left + 12 + i % 6 * 18, box.top - 12 - i / 6 * 18, box.z - 1);
			AddChild(slot);
			Spell spell = Spell.Make(idx);
			slot.AddChild(spell);
			spell.transform.position = slot.transform.position;
			i++;
		}
	}

	public override bool OnKeyPress(KeyCode keycode)
	{
		if (keycode == KeyCode.Escape) bShow = false;
		return true;
	}
}

/// <summary>
/// A spell of the book: pressed it shows its info, dropped on a quick slot it goes there.
/// </summary>
public class SpellSlot : ItemSlot
{
	public override void OnRelease()
	{
		_bPressed = false;
		ItemManager.a.HideInfo();
		transform.position = basePosition;
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("quick")) {
			QuickSlot quick = (QuickSlot)(Obj)go;
			if (quick.IsBound(inputevent.x, inputevent.y)) {
				quick.SetSpell(item.index);
				ItemManager.a.ChangeItemState();
				return;
			}
		}
	}
}
