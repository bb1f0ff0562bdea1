using UnityEngine;
using Pelvato;

/// <summary>
/// A particle effect loaded at a world position; it removes itself when its system's duration
/// is over.
/// </summary>
public class Effect : ObjGeneric<ParticleSystem>
{
	public static Effect Load(string path, Vector3 pos)
	{
		GameObject go = Obj.Load(path);
		go.transform.position = pos;
		Effect e = go.GetComponent<Effect>();
		if (e == null) e = go.AddComponent<Effect>();
		Destroy(go, e.component.duration);
		return e;
	}
}
