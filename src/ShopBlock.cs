/*
 * Holds six shop item ids; being attacked opens the shop on that same list and clears the
 * attacker's target.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using Pelvato;

public class ShopBlock : Block
{
	public List <int>  list		 = new List<int>();

	public bool CheckSameItemID(int _id)
	{
		foreach(int id in list)
		{
			if(id == _id) return true;
		}
		
		return false;
	}
	
	public void InitShop()
	{
		int id;
		int i				 = 0;
		for(int j = 0; j < 6; ++j)
		{
			while(true)
			{
				id = j < 4 ? Stage.a.AddItemID(99) : Stage.a.AddItemID(2);
				if(CheckSameItemID(id)) ++i;
				else break;
				
				// After more than ten duplicate draws the id is kept anyway.
				if(i > 10) break;
			}
		
			list.Add(id);
			i = 0;
		}
	}
	
	public override bool AttackedBy(Character attacker, Projectile projectile = null)
	{
		Shop.a.EnterShop(list);
		attacker.target = null;
		return true;
	}
}
