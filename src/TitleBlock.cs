/*
 * On Start, gives each child object the wall0 texture and sets its mesh UVs. Children named "Wall"
 * get wall UVs, and all others get floor UVs.
 */
using UnityEngine;
using Pelvato;


public class TitleBlock : Obj {
	
	void SetTexture(GameObject go, bool bWall) {
		MeshFilter mf = go.GetComponent<MeshFilter> ();
		// MeshFilter.mesh returns a mesh instance owned by this filter, so the UV changes stay on
		// this object.
		Mesh m = mf.mesh;
		if (bWall) {
			Block.SetWallUV (m, true,true);
		} else {
			Block.SetFloorUV (m);	
		}
		mf.GetComponent<Renderer>().material.mainTexture = Resources.Load("block/wall0") as Texture2D;


	}
	void Start () {
		foreach(GameObject o in GetChildAll()){
			SetTexture(o,o.name.Equals("Wall"));
		}
	}
	
	// Update is called once per frame
	void Update () {
        
	}
}
