using UnityEngine;
using System;
using Pelvato;

/// <summary>
/// The panel of the spells the hero knows.
/// </summary>
public class SpellBook : Control
{
	public static bool bShow { get { throw new NotImplementedException("issue 8"); } set { throw new NotImplementedException("issue 8"); } }
}
