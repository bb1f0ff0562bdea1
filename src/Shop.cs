/*
 * Shows a shop panel whose stock is a list of item ids owned by the caller: EnterShop sorts that
 * list in place and lays out one slot per id, BuyItem and SellItem change gold and edit the same
 * list, and Close destroys every slot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using Pelvato;

public class Shop : Control
{
	private Obj		   box;
	private List<int>  list;
	
	private static Shop _instance = null;
	/// <summary>
	/// Found once with FindObjectOfType and cached until the cached object is gone.
	/// </summary>
	public static Shop a
	{
		get
		{
			if (!_instance)
				_instance = FindObjectOfType(typeof(Shop)) as Shop;
			return _instance;
		}
	}
	
	public override void OnAwake()
	{
		box			 = (Obj) GetChild("box");
	}
	
	public void Close()
	{
		ShopSlot[] slots	 = GetComponentsInChildren<ShopSlot>();
		for(int i = 0; i < slots.Length; i++)
		{
			Destroy(slots[i].gameObject);
		}
		
		bHide = true;
	}
	
	public bool BuyItem(ShopSlot slot)
	{
		Sound.Play("coin", false);
		
		Player.a.gold		 -= slot.price;
		list.Remove(slot.item.id);
		return true;
	}
	
	public bool SellItem(Item item, float px = -1, float py = -1)
	{
		ShopSlot slot		 = ShopSlot.Make();
		
		// Only a positive px clamps the drop point into the box inset by 10 on each side.
		if(px > 0)
		{
			if(px < box.left + 10)			px = box.left + 10;
			else if(px > box.right - 10)	px = box.right - 10;
			
			if(py < box.bottom + 10)		py = a.box.bottom + 10;
			else if(py > a.box.top - 10)	py = box.top - 10;
		}
		
		slot.x				 = px;
		slot.y				 = py;
		slot.z				 = box.z - 1;
		slot.item			 = item;
		AddChild(slot);
		
		list.Add(item.id);
		Player.a.gold		 += item.price;
		
		Sound.Play("coin", false);
		
		return slot ? true : false;
	}
	
	public void EnterShop(List<int> _list)
	{
		Close();
		list				 = _list;
		
		list.Sort((x, y) =>
		{
			// Orders by the low four bits first, then the rest: for 0x21 against 0x12 the first
			// term is -1 << 24, so 0x21 sorts first.
			return (((x & 15) - (y & 15)) << 24) + ((((x & 0x7ffffff0) - (y & 0x7ffffff0))) >> 4);
		});
		
		bHide				 = false;
		
		ShopSlot slot;
		int		  k			  = -1;
		int		  prevID	  = -1;
		foreach(int id in list)
		{
			slot			 = ShopSlot.Make();
			slot.item		 = Item.Make(id);
			slot.price		*= 5;
			
			// Repeated adjacent ids share a cell and k stops at 23; e.g. k = 7 lands in column 1,
			// row 1.
			if(k < 23 && prevID != id)
			{
				prevID		 = id;
				k++;
			}
			
			slot.SetPos(box.left + k % 6 * 16 + 10 ,box.top - 10 - k / 6 * 17, box.z - 1);
			AddChild(slot);
		}
		
		Inventory.a.bShowInventory = true;
	}
	
	public static bool IsInBox(float px, float py)
	{
		if(a.bHide) return false;
		
		// active box
		if(	px < a.box.left + 10  || px > a.box.right - 10 ||
			py < a.box.bottom + 10 || py > a.box.top - 10
		) return false;
		
		return true;
	}
}
