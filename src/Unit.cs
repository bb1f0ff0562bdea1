using UnityEngine;

/// <summary>
/// Whatever stands on a tile and can be targeted: blocks and characters.
/// </summary>
public abstract class Unit : Obj
{
	public float size;
	public bool bShowing;

	public Vector3 position {
		get { return transform.position; }
		set { transform.position = value; }
	}

	public virtual bool bTargetable { get { return bShowing; } }

	/// <summary>
	/// Returns whether the attack took effect.
	/// </summary>
	public abstract bool AttackedBy(Character attacker, Projectile projectile = null);

	public virtual void SetShow()
	{
		bShowing = true;
	}

	public void Scale(float s)
	{
		Scale(s, s, s);
	}

	public void Scale(float sx, float sy, float sz)
	{
		transform.localScale = new Vector3(sx, sy, sz);
	}

	public void Position(float px, float py, float pz)
	{
		transform.position = new Vector3(px, py, pz);
	}

	public void SetOutineColor(Color c)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
			r.material.SetColor("_OutlineColor", c);
	}
}
