using UnityEngine;
using System.Collections.Generic;
using Pelvato;

/// <summary>
/// An item, shown by its icon, from the item table (item-data: type, index, name, category,
/// price, weight, damage lo;hi, attacks a turn, attack type, stats id:value;..., the classes that
/// can use it, empty for all). Its id packs the type (bits 0-3), special (bit 4), the index
/// (bits 5-12) and the prefix (13 and up). Items are equal when their ids are.
/// </summary>
public class Item : ObjGeneric<SpriteRenderer>
{
	public int id, type, index, prefix;
	public bool special;
	public string category = string.Empty;
	public int price, weight;
	public List<StatData> data = new List<StatData>();
	protected string[] classes = new string[0];

	public virtual bool bUsable {
		get { return classes.Length == 0 || System.Array.IndexOf(classes, Player.classIndex.ToString()) >= 0; }
	}

	public static int MakeID(int type, int index)
	{
		return type | index << 5;
	}

	public static Item Make(int id)
	{
		return Make(id & 15, (id >> 5) & 255, id >> 13, (id & 16) != 0);
	}

	public static Item Make(int type, int index, int prefix, bool special = false)
	{
		if (type == Scroll.TYPE) return Scroll.Make(index);
		if (type == Spell.TYPE) return Spell.Make(index);
		string[] row = Row(type, index);
		System.Type c = typeof(Item);
		if (type == 0) c = typeof(Potion);
		else if (type == 1 || type == 11) c = typeof(Weapon);
		else if (type == 12) c = typeof(Arrow);
		else if (type == 2) c = typeof(Shield);
		else if (type == 3 || type == 4 || type == 5 || type == 7) c = typeof(Armor);
		else if (type == 6 || type == 8) c = typeof(Jewelry);
		Item item = (Item)new GameObject().AddComponent(c);
		item.Set(type, index, prefix, special, row);
		return item;
	}

	static string[] Row(int type, int index)
	{
		foreach (string[] row in CSVReader.SplitCsvGrid("item-data"))
			if (row[0] == type.ToString() && row[1] == index.ToString()) return row;
		throw new System.ArgumentException("no item " + type + "/" + index);
	}

	/// <summary>
	/// The ids of the table's items that pass the test.
	/// </summary>
	public static List<int> Find(System.Func<int, string, bool> test)
	{
		List<int> ids = new List<int>();
		foreach (string[] row in CSVReader.SplitCsvGrid("item-data")) {
			int t;
			if (int.TryParse(row[0], out t) && test(t, row[3])) ids.Add(MakeID(t, int.Parse(row[1])));
		}
		return ids;
	}

	/// <summary>
	/// A special item counts its stats and damage half again and is worth twice as much; a
	/// prefix adds to its damage and armor and to its price.
	/// </summary>
	protected virtual void Set(int _type, int _index, int _prefix, bool _special, string[] row)
	{
		type = _type;
		index = _index;
		prefix = _prefix;
		special = _special;
		id = type | (special ? 16 : 0) | index << 5 | prefix << 13;
		category = row[3];
		price = int.Parse(row[4]) * (1 + prefix) * (special ? 2 : 1);
		weight = int.Parse(row[5]);
		name = Res.GetString(row[2]) + (prefix > 0 ? " +" + prefix : string.Empty);
		if (special) name = string.Format(Res.GetString("specialname"), name);
		if (row[9] != string.Empty)
			foreach (string s in row[9].Split(';')) {
				string[] kv = s.Split(':');
				float v = float.Parse(kv[1]);
				if (kv[0] == "Armor") v += prefix;
				data.Add(new StatData(kv[0], Mathf.Round(v * (special ? 1.5f : 1f))));
			}
		if (row.Length > 10 && row[10] != string.Empty) classes = row[10].Split(';');
		component.sprite = Image.LoadMultiSprite("Icons/item", type + "_" + index);
	}

	protected float[] Damage(string[] row)
	{
		string[] d = row[6].Split(';');
		float f = special ? 1.5f : 1f;
		return new float[] { Mathf.Round(float.Parse(d[0]) * f) + prefix, Mathf.Round(float.Parse(d[1]) * f) + prefix };
	}

	public int getStatID(string statid)
	{
		return data.FindIndex(d => d.statid == statid);
	}

	/// <summary>
	/// Returns whether the item was used. Most items are not used but equipped.
	/// </summary>
	public virtual bool Use()
	{
		return false;
	}

	public virtual void Equip()
	{
		Sound.Play("equip", false);
	}

	public virtual void Unequip()
	{
		Sound.Play("unequip", false);
	}

	public static bool operator ==(Item x, Item y)
	{
		bool xn = (Object)x == null, yn = (Object)y == null;
		if (xn || yn) return xn && yn;
		return x.id == y.id;
	}

	public static bool operator !=(Item x, Item y)
	{
		return !(x == y);
	}

	public override bool Equals(object o)
	{
		return o is Item && this == (Item)o;
	}

	public override int GetHashCode()
	{
		return id;
	}
}

public class Weapon : Item
{
	public float[] damage = new float[2];
	public int attackType;
	public float attackPerTurn;

	protected override void Set(int _type, int _index, int _prefix, bool _special, string[] row)
	{
		base.Set(_type, _index, _prefix, _special, row);
		damage = Damage(row);
		attackPerTurn = float.Parse(row[7]);
		attackType = int.Parse(row[8]);
	}

	public static string GetAttackSpeed(float attackPerTurn)
	{
		return string.Format(Res.GetString("perturn"), attackPerTurn.ToString("0.##"));
	}
}

public class Shield : Item {}

public class Armor : Item {}

public class Jewelry : Item {}

public class Arrow : Item
{
	public float[] damage = new float[2];

	protected override void Set(int _type, int _index, int _prefix, bool _special, string[] row)
	{
		base.Set(_type, _index, _prefix, _special, row);
		damage = Damage(row);
	}
}

/// <summary>
/// Potions and food: HPrate heals that percent of HP, MPrate of MP, food fills the stomach.
/// </summary>
public class Potion : Item
{
	public override bool Use()
	{
		Player p = Player.a;
		foreach (StatData d in data) {
			if (d.statid == "HPrate") p.hp += p.maxhp * d.value / 100f;
			else if (d.statid == "MPrate") p.mp += p.maxmp * d.value / 100f;
			else if (d.statid == "food") {
				p.fp += d.value;
				++p.eatFoodNum;
			}
		}
		p.StartEffect("plus", 1.3f);
		Sound.Play(category == "food" ? "eat" : "drink", false);
		Inventory.a.RemoveItem(this);
		return true;
	}
}
