using UnityEngine;
using System;
using Pelvato;

/// <summary>
/// Takes a tap on the 3D view: walks the hero to a floor point, targets a unit, or casts the
/// spell selected in the quick bar.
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

	public override void OnClick() { throw new NotImplementedException("issue 5"); }
}
