using UnityEngine;
using Pelvato;

/// <summary>
/// A spell of the hero's book, from the spell table (spell-data: index, name, school, mana,
/// self or target, effect, values id:value;..., text, price, projectile). The effect is damage
/// (a projectile), heal, or the class name of a status effect, which gets the values. The first
/// value grows with willpower and the others with intellect, except for class skills (school 99).
/// </summary>
public class Spell : Item
{
	public const int TYPE = 15;

	public int mana;
	public int spellSchool;
	public string text = string.Empty;
	public bool bSelf;
	string effect;
	string projectile;

	static string[] Row(int idx)
	{
		foreach (string[] row in CSVReader.SplitCsvGrid("spell-data"))
			if (row[0] == idx.ToString()) return row;
		throw new System.ArgumentException("no spell " + idx);
	}

	/// <summary>
	/// The index of the spell with that name key.
	/// </summary>
	public static new int Find(string key)
	{
		foreach (string[] row in CSVReader.SplitCsvGrid("spell-data"))
			if (row[1] == key) return int.Parse(row[0]);
		throw new System.ArgumentException("no spell " + key);
	}

	public static new Spell Make(int idx)
	{
		Spell spell = new GameObject().AddComponent<Spell>();
		spell.SetSpell(TYPE, idx);
		return spell;
	}

	protected void SetSpell(int _type, int idx)
	{
		string[] row = Row(idx);
		type = _type;
		index = idx;
		id = Item.MakeID(type, idx);
		name = Res.GetString(row[1]);
		spellSchool = int.Parse(row[2]);
		mana = int.Parse(row[3]);
		bSelf = row[4] == "self";
		effect = row[5];
		if (row[6] != string.Empty)
			foreach (string s in row[6].Split(';')) {
				string[] kv = s.Split(':');
				data.Add(new StatData(kv[0], kv[1]));
			}
		text = Res.GetString(row[7]);
		price = int.Parse(row[8]);
		projectile = row[9];
		weight = type == Scroll.TYPE ? 1 : 0;
		category = "scroll";
		component.sprite = Image.LoadMultiSprite("Icons/item", type == Scroll.TYPE ? "scroll" : "spell_" + idx);
	}

	public static string GetSchoolName(int school)
	{
		return Res.GetString("school" + school);
	}

	/// <summary>
	/// The mana a cast spends: half, rounded up, for a scroll.
	/// </summary>
	public int cost { get { return this is Scroll ? Mathf.CeilToInt(mana * 0.5f) : mana; } }

	public float AddWil(float value)
	{
		return Mathf.Round(value * (1 + Player.a.willpower / 20f) * 10) / 10;
	}

	public float AddInt(float value)
	{
		return Mathf.Round(value * (1 + Player.a.intellect / 20f) * 10) / 10;
	}

	/// <summary>
	/// Selects the spell for the next tap, when the hero has the mana for it.
	/// </summary>
	public override bool Use()
	{
		if (Player.a.mp < cost) {
			Player.a.Speak(Res.GetString("nomana"));
			return false;
		}
		Player.a.currentSpell = this;
		return true;
	}

	public void Cast(Character caster, Unit target)
	{
		float[] v = new float[data.Count];
		for (int i = 0; i < v.Length; i++)
			v[i] = spellSchool == 99 ? data[i].value : i == 0 ? AddWil(data[i].value) : AddInt(data[i].value);
		Sound.Play("magic");
		if (effect == "damage") PrjMagic.Make(projectile, caster, target, new float[] { v[0], v[1] });
		else if (effect == "heal") {
			((Character)target).hp += v[0];
			((Character)target).StartEffect("plus", 1.3f);
		} else StatusEffect.On(effect, target as Character, v);
	}
}

/// <summary>
/// A spell found as loot (type 14): read once to cast it, or learned into the book once known.
/// </summary>
public class Scroll : Spell
{
	public new const int TYPE = 14;

	public static new Scroll Make(int idx)
	{
		Scroll scroll = new GameObject().AddComponent<Scroll>();
		scroll.SetSpell(TYPE, idx);
		return scroll;
	}
}
