using UnityEngine;
using System;
using System.Collections.Generic;
using Pelvato;

/// <summary>
/// An item, shown by its icon. Its id packs the type (bits 0-3), special (bit 4), the index
/// (bits 5 and up) and the prefix above the index.
/// </summary>
public class Item : ObjGeneric<SpriteRenderer>
{
	public int id, type, index, prefix;
	public bool special;
	public string category = string.Empty;
	public int price, weight;
	public List<StatData> data = new List<StatData>();

	public virtual bool bUsable { get { throw new NotImplementedException("issue 7"); } }

	public static int MakeID(int type, int index) { throw new NotImplementedException("issue 7"); }
	public static Item Make(int id) { throw new NotImplementedException("issue 7"); }
	public static Item Make(int type, int index, int prefix, bool special = false) { throw new NotImplementedException("issue 7"); }
	public int getStatID(string statid) { throw new NotImplementedException("issue 7"); }
	public virtual bool Use() { throw new NotImplementedException("issue 7"); }
	public virtual void Equip() { throw new NotImplementedException("issue 7"); }
	public virtual void Unequip() { throw new NotImplementedException("issue 7"); }
}

public class Weapon : Item
{
	public float[] damage = new float[2];
	public int attackType;
	public float attackPerTurn;

	public static string GetAttackSpeed(float attackPerTurn) { throw new NotImplementedException("issue 7"); }
}

public class Shield : Item {}

public class Armor : Item {}

public class Jewelry : Item {}

public class Arrow : Item
{
	public float[] damage = new float[2];
}

public class Potion : Item {}
