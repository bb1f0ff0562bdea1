using UnityEngine;
using System;

/// <summary>
/// A spell of the hero's book, from the spell table.
/// </summary>
public class Spell : Item
{
	public int mana;
	public int spellSchool;
	public string text = string.Empty;

	public static Spell Make(int idx) { throw new NotImplementedException("issue 8"); }
	public static string GetSchoolName(int school)
	{
		return Res.GetString("school" + school);
	}
	public float AddWil(float value) { throw new NotImplementedException("issue 8"); }
	public float AddInt(float value) { throw new NotImplementedException("issue 8"); }
}

/// <summary>
/// A spell found as loot (type 14): read once to cast it, or learned into the book.
/// </summary>
public class Scroll : Spell {}
