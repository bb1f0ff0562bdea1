/*
 * Make creates each projectile just above its attacker and parents it to the stage; the subclasses
 * only choose a name and, for poison arrows and breaths, a status effect. Each frame, Update moves
 * the projectile toward its target and applies the hit on arrival. The static flying counter goes
 * up in OnAwake and down in OnDestroy.
 */
using UnityEngine;
using Pelvato;

/// <summary>
/// What flies from an attacker to its target while the stage runs, and hits it through
/// AttackedBy with its damage, and with its status effect when the hit lands.
/// </summary>
public class Projectile : Obj
{
	public static int flying = 0;
	const float SPEED = 6f;

	public Character attacker;
	public Unit target;
	public float[] damage;
	protected string effect = null;

	protected static T Make<T>(string name, Character attacker, Unit target, float[] damage) where T : Projectile
	{
		T p = new GameObject(name).AddComponent<T>();
		p.attacker = attacker;
		p.target = target;
		p.damage = damage;
		p.transform.position = attacker.position + Vector3.up * 0.3f;
		p.transform.parent = Stage.a.transform;
		return p;
	}

	public override void OnAwake()
	{
		++flying;
	}

	void OnDestroy()
	{
		--flying;
	}

	void Update()
	{
		if (Stage.a.bPause) return;
		// If the target or attacker is destroyed mid-flight, the projectile disappears without a
		// hit.
		if (target == null || attacker == null) {
			Destroy(gameObject);
			return;
		}
		// Aims 0.3 above the target, the same height it was launched from.
		Vector3 to = target.position + Vector3.up * 0.3f;
		// At 60 fps with TimeCompress 1, the step is 6/60 = 0.1 units; once the target is within
		// one step, the projectile lands instead of overshooting.
		float step = SPEED * Time.deltaTime * Stage.a.TimeCompress;
		if (Vector3.Distance(transform.position, to) > step) {
			transform.position += (to - transform.position).normalized * step;
			return;
		}
		Destroy(gameObject);
		// The status effect applies only when AttackedBy reports a landed hit on a Character.
		if (target.AttackedBy(attacker, this) && effect != null && target as Character) StatusEffect.On(effect, (Character)target);
	}
}

public class PrjArrow : Projectile
{
	public int itemIndex;

	public static PrjArrow Make(string name, Character attacker, Unit target, float[] damage)
	{
		return Make<PrjArrow>(name, attacker, target, damage);
	}

	public static PrjArrow PoisonArrow(string name, Character attacker, Unit target, float[] damage)
	{
		PrjArrow p = Make<PrjArrow>(name, attacker, target, damage);
		p.effect = "Poison";
		return p;
	}
}

public class PrjMagic : Projectile
{
	public static PrjMagic Make(string name, Character attacker, Unit target, float[] damage)
	{
		return Make<PrjMagic>(name, attacker, target, damage);
	}
}

public class PrjBreath : Projectile
{
	public static PrjBreath IceBreath(Character attacker, Unit target, float[] damage)
	{
		PrjBreath p = Make<PrjBreath>("icebreath", attacker, target, damage);
		p.effect = "Stop";
		return p;
	}

	public static PrjBreath PoisonBreath(Character attacker, Unit target, float[] damage)
	{
		PrjBreath p = Make<PrjBreath>("acidbreath", attacker, target, damage);
		p.effect = "Poison";
		return p;
	}
}
