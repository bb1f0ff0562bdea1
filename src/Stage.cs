using UnityEngine;
using System;
using Pelvato;

/// <summary>
/// One floor of the dungeon: its tiles, blocks, monsters and stairs, the items dropped on it,
/// the tiles seen and the minimap, and the stage clock that pauses while the hero waits.
/// </summary>
public class Stage : Obj
{
	public struct Bound { public int x, y, w, h; }

	static Stage _instance = null;
	public static Stage a {
		get {
			if (_instance == null) _instance = FindObjectOfType<Stage>();
			return _instance;
		}
	}

	public static bool bMaxStage = false;

	public int XSIZE, YSIZE;
	public int[,] tileset;
	public Bound mapBound;
	public int stageNum;
	public int textureIndex;
	public int bossIndex;
	public bool bPause = true;
	public bool bLoadingDone = false;
	public Minimap map;

	public float TimeCompress { get { throw new NotImplementedException("issue 5"); } }
	public int GetTile(Vector3 pos) { throw new NotImplementedException("issue 5"); }
	public int GetTile(int px, int pz) { throw new NotImplementedException("issue 5"); }
	public void SetSeenTile(Vector3 pos) { throw new NotImplementedException("issue 5"); }
	public bool GetSeenTile(Vector3 pos) { throw new NotImplementedException("issue 5"); }
	public Vector3 RandomPos() { throw new NotImplementedException("issue 5"); }
	public void GetNearestWay(ref Vector3 pos) { throw new NotImplementedException("issue 5"); }
	public Vector3 GetUIPosition(Vector3 pos) { throw new NotImplementedException("issue 5"); }
	public bool EnterDungeon(bool bNext) { throw new NotImplementedException("issue 5"); }
	public void AddItem(Vector3 uiPos, int kind, float rate, int id) { throw new NotImplementedException("issue 7"); }
	public int AddItemID(int kind) { throw new NotImplementedException("issue 7"); }
}
