using UnityEngine;
using System;
using Pelvato;

/// <summary>
/// The ranking of finished runs, best first.
/// </summary>
public class RankList : Control
{
	public static bool bShow { get { throw new NotImplementedException("issue 4"); } set { throw new NotImplementedException("issue 4"); } }
}
