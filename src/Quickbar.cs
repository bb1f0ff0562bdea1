/*
 * Builds a row of twelve quick-access slots and handles how the player uses them. Quickbar creates
 * the QuickSlot objects and lays them out side by side. Each slot shows a stack count and an "E"
 * equipped marker, and keeps both up to date through SetStackNumber and CheckEquip. Pressing a
 * slot shows item info, and releasing it over another slot swaps the two items. A short click
 * uses, equips or selects the item. All slots share one static selection marker, so only one slot
 * can show it at a time.
 */
using UnityEngine;
using Pelvato;

public class QuickSlot : ItemSlot
{
    /// <summary>
    /// Shared by every slot, so at most one selection marker exists at once. OnPress ignores
    /// presses while it is set.
    /// </summary>
    static Image	select;
	Text	stackText;
	Text	equipText;
	
	long	pressTime;
	
	//------------------------------------
	public QuickSlot()
	{
	}
	
	//-------------------------------------------------
	// Various constructors
	//-------------------------------------------------
	public static QuickSlot Make()
	{
		QuickSlot slot = (new GameObject("QuickSlot")).AddComponent<QuickSlot>();
		// OnRelease finds the other slots by this tag, so each slot must carry it.
		slot.tag = "quick";
		return slot;
	}
	
	//----------------------------------------
	public void CheckEquip()
	{
		// Shows "E" only when the item's equipment slot holds this very item. Otherwise it removes
		// any existing marker.
		ItemSlot equipSlot = Equipment.a.GetEquipSlot(this.item);
		
		if((equipSlot) && (equipSlot.item == this.item))
		{
			if(equipText == null)
			{
				equipText = Obj.Load<Text>("Prefabs/itemnumberfont");
				equipText.text = "E";
				this.AddChild(equipText);
				equipText.x = x - 2;	equipText.y = y - 9;	equipText.z = z - 1;
			}
		}else{
			if(equipText != null)
			{
				GameObject.Destroy(equipText.gameObject);
				equipText = null;
			}
		}
	}
	
	//----------------------------------------
	public void SetStackNumber()
	{
		if(item == null)
		{
			if(this.stackText != null)
			{
				GameObject.Destroy(stackText.gameObject);
				stackText = null;
			}
			
		}else if(item as Potion || item as Arrow || item as Scroll)
		{
			if(stackText == null)
			{
				stackText = Obj.Load<Text>("Prefabs/itemnumberfont");
				AddChild(stackText);
				stackText.x = x + 8;	stackText.y = y - 9;	stackText.z = z - 1;
			}
			stackText.text = "" + Inventory.a.GetItemNumber(item);
		}else{
			// Any other item, except a spell, is dropped from the slot once the inventory holds
			// none of it.
			if((item as Spell == null) && Inventory.a.GetItemNumber(item) == 0)
			{
				item = null;
			}
			
			if(this.stackText != null)
			{
				GameObject.Destroy(stackText.gameObject);
				stackText = null;
			}
		}
	}
	
	//------------------------------------------------
	public void SetSpell(int idx)
	{
		if(item)
		{
			GameObject.Destroy(item.gameObject);
		}
		
		Spell spell = Spell.Make(idx);
		spell.transform.position = transform.position;
		AddChild(spell);
	}
	
	public void SetItem(int type, int index, int prefix, bool special)
	{
		item = null;
		item = Item.Make(type, index, prefix, special);
		// Refreshes both labels after the new item is set. SetStackNumber may clear the item again
		// if the inventory count is zero.
		SetStackNumber();
		CheckEquip();
	}
	
	// Override mouse events -------------------------------------
	public override void OnPress()
	{
		if(QuickSlot.select != null || _bPressed)
			return;
		
		basePosition = this.transform.position;
		// Moves the pressed slot to z = 30 while it is held. OnRelease puts back the saved
		// position.
		z = 30;
		
		_bPressed = true;
		
		pressTime = Timer.getTick();
		
		ItemManager.a.ShowInfo(item, true, 0);
	}
	
	public override void OnRelease()
	{
		// A release while a selection exists only cancels the player's action and the selection.
		if(QuickSlot.select != null)
		{
			Player.a.StopAction();
			Deselect();
			return;
		}
		
		_bPressed = false;
		ItemManager.a.HideInfo();
		transform.position = basePosition;

		GameObject[] objs = GameObject.FindGameObjectsWithTag("quick");
		foreach(GameObject obj in objs)
		{
			// Picks the first tagged slot under the release point. Releasing on the same slot
			// keeps the item.
			QuickSlot slot = (QuickSlot)(Obj)obj;
			if(slot.IsBound(inputevent.x, inputevent.y))
			{
				if(slot != this)
				{
					SwapItem(slot);
					ItemManager.a.ChangeItemState();
				}
				return;
			}
		}
		
		// Releasing outside every slot clears this slot's item.
		item = null;
	}
	
	public void Deselect()
	{
		// Clears the player's current spell even when no marker exists.
		Player.a.currentSpell = null;
		if(QuickSlot.select == null)	return;
		
		GameObject.Destroy(QuickSlot.select.gameObject);
		QuickSlot.select = null;
	}
	
	public override void OnClick()
	{
		// Long Press Check
		if(Timer.getTick() - pressTime > 250) return;
		
		if(item == null)	return;
		
		if(ItemManager.a.inventory.bShowInventory == false)
		{
			// A spell that is not a scroll needs no stock. When it is used successfully, this slot
			// becomes selected.
			if(item as Spell != null && item as Scroll == null)
			{
				if(item.Use())
				{
					if(QuickSlot.select == null)
					{
						QuickSlot.select = Pelvato.Image.Make("Sprites/select");
						QuickSlot.select.SetPos(x, y, z - 1);
						this.AddChild(QuickSlot.select);
					}
					
					PlayerController.a.selectSlot = this;
				}
				
			}else{
				if(Inventory.a.GetItemNumber(item) > 0)
				{
					if(item as Spell != null)
					{
						if(item.Use())
						{
							if(QuickSlot.select == null)
							{
								QuickSlot.select = Pelvato.Image.Make("Sprites/select");
								QuickSlot.select.SetPos(x, y, z - 1);
								this.AddChild(QuickSlot.select);
							}
							
							PlayerController.a.selectSlot = this;
						}
						
					}else if(item as Weapon != null || item as Shield != null || item as Arrow != null){
						
						// Swaps the inventory slot that holds the item with its equipment slot,
						// then refreshes the "E" marker.
						ItemSlot s = Inventory.a.GetSlot(item);
						if(s)
							s.SwapItem(Equipment.a.GetEquipSlot(item));
						
						CheckEquip();
						
					}else{
						item.Use();
					}
				}else{
					Player.a.Speak(Res.GetString(36));
				}
			}
			
		}
	}
}

public class Quickbar : Obj {
	public QuickSlot[]	quickSlot = new QuickSlot[12];
	
	public Quickbar()
	{
	}
	
	// Override to create child controls
	public override void OnAwake()
	{
		// The bar sits at -g.hh and each slot sits 9 above that. Slot i sits at x - 94 + 17·i, so
		// slot 0 is at x - 94 and slot 11 is at x + 93.
		y = -g.hh;
		for(int i = 0; i < quickSlot.Length; i++)
		{
			quickSlot[i] = QuickSlot.Make();
			AddChild(quickSlot[i]);
			quickSlot[i].x = x - 94 + i * 17;	quickSlot[i].y = -g.hh + 9;	quickSlot[i].z = z - 1;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
