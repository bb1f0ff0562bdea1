using UnityEngine;
using System;
using Pelvato;

/// <summary>
/// What flies from an attacker to its target and hits it with its damage.
/// </summary>
public class Projectile : Obj
{
}

public class PrjArrow : Projectile
{
	public int itemIndex;

	public static PrjArrow Make(string name, Character attacker, Unit target, float[] damage) { throw new NotImplementedException("issue 6"); }
	public static PrjArrow PoisonArrow(string name, Character attacker, Unit target, float[] damage) { throw new NotImplementedException("issue 6"); }
}

public class PrjMagic : Projectile
{
	public static PrjMagic Make(string name, Character attacker, Unit target, float[] damage) { throw new NotImplementedException("issue 6"); }
}

public class PrjBreath : Projectile
{
	public static PrjBreath IceBreath(Character attacker, Unit target, float[] damage) { throw new NotImplementedException("issue 6"); }
	public static PrjBreath PoisonBreath(Character attacker, Unit target, float[] damage) { throw new NotImplementedException("issue 6"); }
}
