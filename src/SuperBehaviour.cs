using UnityEngine;
using HutongGames.PlayMaker;

/// <summary>
/// Empty abstract base that adds nothing beyond MonoBehaviour.
/// </summary>
public abstract class SuperBehaviour : MonoBehaviour
{
}
