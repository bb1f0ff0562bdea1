/*
 * When attacked, this block opens the warehouse with its own id list and clears the attacker's
 * target, so items put in or taken out change this list.
 */
using UnityEngine;
using Pelvato;
using System.Collections.Generic;


public class StockBlock : Block {
	public List<int> list = new List<int>();
	public override bool AttackedBy (Character attacker, Projectile projectile = null)
	{
		Stock.a.Enter (list);
		attacker.target = null;
		return true;
	}
}
