/*
 * Hold-to-rest button: while held during a pause, it unpauses the stage and rests the player,
 * unless a monster is within 3.6 units.
 */
using UnityEngine;
using Pelvato;

public class CtrlTimeSkip : Pelvato.Control
{
	bool bPressed;
	float dur;

	/// <summary>
	/// Once pressed, the control claims every point, so the release still reaches it after the
	/// finger leaves the corner.
	/// </summary>
	public override bool	IsBound( float _x , float _y ) {
		if (bPressed)
			return true;
		if (_x > g.hw - 17 && _y < -g.hh + 30)
			return true;
		return false;
	}
	
	bool CheckNearbyMon () {
		Collider[] vals = Physics.OverlapSphere(Player.a.position, 3.6f);
		foreach (Collider c in vals) {
			if ((c.gameObject.GetComponent<Monster>())) {
				return true;
			}
		}
		return false;
	}
	
	public override void OnPress() {
		if (Stage.a.bPause && !Stage.a.bHide) {
			// With a monster nearby, the stage stays paused and the player speaks a warning
			// instead.
			if (CheckNearbyMon()) {
				bPressed = false;
				Stage.a.bPause = true;
				Player.a.StopAction ();
				Player.a.Speak (Res.GetString(41));
			} else {
				bPressed = true;
				Stage.a.bPause = false;
				Player.a.DoAction ();
				Player.a.StartEffect("plus",1.3f);
			}
		}
	}
	
	public override void OnRelease() {
		bPressed = false;
		Stage.a.bPause = true;
		Player.a.StopAction ();
	}
	
	// Update is called once per frame
	void Update () {
		if (bPressed) {
			Player.a.Rest (10, 2.0f);
			dur += Time.deltaTime;
			// Restarts the 1.3-second plus effect each time it runs out while the button is held.
			if (dur > 1.3f) {
				Player.a.StartEffect ("plus", 1.3f);
				dur = 0;
			}
		}
	}
}
