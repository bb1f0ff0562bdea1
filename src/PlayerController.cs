using UnityEngine;
using Pelvato;

/// <summary>
/// Takes a tap on the 3D view. With a spell selected, the tapped unit (or the hero) receives it;
/// otherwise the tap passes through the hero: a shown unit or breakable block becomes the hero's
/// target, and a tap on the floor walks the hero there.
/// </summary>
public class PlayerController : Control
{
	static PlayerController _instance = null;
	public static PlayerController a {
		get {
			if (_instance == null) _instance = FindObjectOfType<PlayerController>();
			return _instance;
		}
	}

	public QuickSlot selectSlot = null;

	public override bool IsBound(float _x, float _y)
	{
		return !Stage.a.bHide;
	}

	public override void OnClick()
	{
		Player p = Player.a;
		if (p.bDie) return;
		Camera view = GameObject.Find("Player/Camera").GetComponent<Camera>();
		Vector3 pixel = new Vector3((inputevent.x / g.hw + 1) / 2 * Screen.width, (inputevent.y / g.hh + 1) / 2 * Screen.height, 0);
		Ray ray = view.ScreenPointToRay(pixel);
		RaycastHit hit = System.Array.Find(Physics.RaycastAll(ray.origin, ray.direction), h => p.currentSpell != null || h.collider.gameObject != p.gameObject);
		if (hit.collider == null) return;
		Unit unit = hit.collider.GetComponent<Unit>();
		if (p.currentSpell != null) {
			if (unit as Character && (unit == p || unit.bTargetable)) {
				p.Cast(p.currentSpell, unit);
				if (selectSlot != null) selectSlot.Deselect();
				selectSlot = null;
			}
			return;
		}
		if (unit != null && unit != p && unit.bTargetable) {
			p.target = unit;
			return;
		}
		p.SetDestination(hit.point);
	}
}
