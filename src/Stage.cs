using UnityEngine;
using System.Collections.Generic;
using Pelvato;

/// <summary>
/// One floor of the dungeon: rooms joined by corridors, their blocks and monsters, the stairs,
/// the tiles seen and the minimap, and the stage clock. The clock runs while the hero walks,
/// attacks or acts and pauses while the hero has nothing to do.
/// A tile holds its kind in bits 0-3 (0 wall, 1 floor, 5 down stair, 6 up stair), the block on
/// it in bits 4-7 (a code of kinds), its monster's row in bits 12-19, seen in bit 29, a monster
/// in bit 30 and a boss in bit 31. The floors of this run, and the lists of their stocks and
/// shops, are kept as they were left.
/// </summary>
public class Stage : Obj
{
	public struct Bound { public int x, y, w, h; }

	public const int MAX_STAGE = 10;
	/// <summary>
	/// The monster-data rows of the bosses of floors 5 and 10, which no floor has at random.
	/// </summary>
	static readonly int[] BOSSES = { 8, 24 };
	const int SEEN = 1 << 29, MONSTER = 1 << 30, BOSS = 1 << 31;
	const int SIGHT = 4;
	const float FOOD_PER_TURN = 0.02f;
	const float MAX_COMPRESS = 3f;

	static readonly Block.Type[] kinds = {
		Block.Type.FLOOR, Block.Type.DOOR, Block.Type.CHEST, Block.Type.MEDKIT, Block.Type.BOSSDOOR,
		Block.Type.SHOP, Block.Type.FOOD, Block.Type.SCROLL, Block.Type.IDENT, Block.Type.LOCKDOOR,
		Block.Type.KEY, Block.Type.SPECIAL, Block.Type.SPECIALSCROLL, Block.Type.CRAFT, Block.Type.SECRET, Block.Type.STOCK
	};
	static Dictionary<int, int[,]> floors = new Dictionary<int, int[,]>();
	static Dictionary<(int, int, int), List<int>> lists = new Dictionary<(int, int, int), List<int>>();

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
	public int stageNum = 1;
	public int textureIndex;
	public int bossIndex;
	bool _bPause = true;
	bool bRun = false;
	/// <summary>
	/// True while the hero has nothing to do. Set false (the rest button), the stage runs until it
	/// is set true again.
	/// </summary>
	public bool bPause {
		get { return _bPause; }
		set { _bPause = value; bRun = !value; }
	}
	public bool bLoadingDone = false;
	public Minimap map;

	float timeCompress = 1f;
	int enter = 0;
	int sightFrame = 0;
	Camera view;

	public float TimeCompress { get { return timeCompress; } }

	/// <summary>
	/// Forgets the floors of the last run.
	/// </summary>
	public static void NewRun()
	{
		floors.Clear();
		lists.Clear();
	}

	/// <summary>
	/// The list of the stock or shop on a tile of this floor: the one kept from before, or else
	/// the new one, kept from now on.
	/// </summary>
	List<int> Kept(int x, int z, List<int> list)
	{
		if (!lists.ContainsKey((stageNum, x, z))) lists[(stageNum, x, z)] = list;
		return lists[(stageNum, x, z)];
	}

	public override void OnAwake()
	{
		_instance = this;
	}

	public override void OnStart()
	{
		map = FindObjectOfType<Minimap>();
		view = GameObject.Find("Player/Camera").GetComponent<Camera>();
		stageNum = Player.a.Init();
		Build(true);
		PlayerUI.a.Init();
	}

	public int GetTile(Vector3 pos)
	{
		return GetTile(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.z));
	}

	bool Inside(int px, int pz)
	{
		return px >= 0 && pz >= 0 && px < XSIZE && pz < YSIZE;
	}

	public int GetTile(int px, int pz)
	{
		return Inside(px, pz) ? tileset[px, pz] & 15 : 0;
	}

	public void SetSeenTile(Vector3 pos)
	{
		int px = Mathf.RoundToInt(pos.x), pz = Mathf.RoundToInt(pos.z);
		if (!Inside(px, pz) || (tileset[px, pz] & SEEN) != 0) return;
		tileset[px, pz] |= SEEN;
		if (map != null && bLoadingDone) map.SetSeenTile(px, pz);
	}

	public bool GetSeenTile(Vector3 pos)
	{
		int px = Mathf.RoundToInt(pos.x), pz = Mathf.RoundToInt(pos.z);
		return Inside(px, pz) && (tileset[px, pz] & SEEN) != 0;
	}

	public Vector3 RandomPos()
	{
		while (true) {
			int px = Random.Range(0, XSIZE), pz = Random.Range(0, YSIZE);
			if (Free(px, pz)) return new Vector3(px, 0, pz);
		}
	}

	/// <summary>
	/// Moves the point to the centre of the walkable tile nearest to it when it is not on one.
	/// </summary>
	public void GetNearestWay(ref Vector3 pos)
	{
		int px = Mathf.RoundToInt(pos.x), pz = Mathf.RoundToInt(pos.z);
		if (GetTile(px, pz) != 0) return;
		Vector3 p = pos;
		for (int r = 1; r < XSIZE; r++) {
			float best = float.MaxValue;
			for (int dx = -r; dx <= r; dx++)
				for (int dz = -r; dz <= r; dz++) {
					Vector3 t = new Vector3(px + dx, p.y, pz + dz);
					if (GetTile(px + dx, pz + dz) != 0 && Vector3.Distance(t, p) < best) {
						best = Vector3.Distance(t, p);
						pos = t;
					}
				}
			if (best < float.MaxValue) return;
		}
	}

	/// <summary>
	/// Where a world point shows on the UI, through the hero's camera.
	/// </summary>
	public Vector3 GetUIPosition(Vector3 pos)
	{
		Vector3 p = view.WorldToScreenPoint(pos);
		return new Vector3((p.x / Screen.width * 2 - 1) * g.hw, (p.y / Screen.height * 2 - 1) * g.hh, 50);
	}

	static bool Equipment(int type)
	{
		return (type >= 1 && type <= 8) || type == 11;
	}

	/// <summary>
	/// A random item id of a kind: 0 potions, 1 what a chest holds (potions, food, equipment,
	/// arrows, scrolls), 2 equipment, 13 other things but the key, 14 scrolls, 99 any, 100 food.
	/// Equipment gets a prefix that deeper floors make larger.
	/// </summary>
	public int AddItemID(int kind)
	{
		List<int> ids = Item.Find((t, category) =>
			kind == 0 ? t == 0 && category == "potion"
			: kind == 100 ? t == 0 && category == "food"
			: kind == 2 ? Equipment(t)
			: kind == 13 ? t == 13 && category != "key"
			: kind == 1 ? t == 0 || t == 12 || Equipment(t)
			: kind == 99 ? t != 13 || category != "key"
			: false);
		if (kind == 1 || kind == 14 || kind == 99)
			foreach (string[] row in CSVReader.SplitCsvGrid("spell-data"))
				if (row[2] != "99") ids.Add(Item.MakeID(Scroll.TYPE, int.Parse(row[0])));
		int id = ids[Random.Range(0, ids.Count)];
		if (Equipment(id & 15)) id |= Random.Range(0, Mathf.Min(1 + stageNum / 3, 4)) << 13;
		return id;
	}

	/// <summary>
	/// Gives the hero an item (id), or a random one of a kind made special with the chance rate
	/// when it is equipment; it shows at the screen point and flies into the inventory.
	/// </summary>
	public void AddItem(Vector3 uiPos, int kind, float rate, int id)
	{
		if (id < 0) {
			id = AddItemID(kind);
			if (Equipment(id & 15) && Util.Rate(rate)) id |= 16;
		}
		Item item = Inventory.a.AddItem(id);
		Image fly = Image.Make();
		fly.sprite = item.component.sprite;
		fly.SetPos(uiPos.x, uiPos.y, 40);
		fly.AddTween(new TweenMove(g.hw - 8, -g.hh + 8, 40, 0.5f).EndEvent(a => Destroy(fly.gameObject)));
	}

	/// <summary>
	/// Takes the hero to the next floor down, or back up; floor 1 has no way up. The new floor is
	/// built on the next frame.
	/// </summary>
	public bool EnterDungeon(bool bNext)
	{
		if ((!bNext && stageNum <= 1) || enter != 0) return false;
		enter = bNext ? 1 : -1;
		return true;
	}

	void ChangeFloor()
	{
		bool bNext = enter > 0;
		enter = 0;
		floors[stageNum] = tileset;
		stageNum += bNext ? 1 : -1;
		if (stageNum > Player.a.maxstage) Player.a.maxstage = stageNum;
		if (Player.GetGameSetup("maxstage").AsInt < stageNum) Player.SetGameSetup("maxstage", stageNum);
		if (stageNum == MAX_STAGE) bMaxStage = true;
		Player.a.StopAction();
		Build(bNext);
	}

	void Update()
	{
		if (enter != 0) ChangeFloor();
		Player p = Player.a;
		bool bWalking = p.pathfind.bWalking;
		_bPause = bHide || !bLoadingDone || !(bRun || bWalking || p.target != null || p.state == Character.State.ATTACK
			|| p.state == Character.State.ACTION || p.bStun || p.bSleep || p.hp <= 0 || Projectile.flying > 0);

		bool bMonsterShown = false;
		foreach (Monster m in GetComponentsInChildren<Monster>())
			if (m.bShowing) bMonsterShown = true;
		if (bWalking && !bMonsterShown && !bPause) timeCompress = Mathf.Min(timeCompress + Time.deltaTime, MAX_COMPRESS);
		else timeCompress = 1f;

		if (!bPause) {
			float turns = Time.deltaTime * timeCompress;
			p.turn += turns;
			p.fp = Mathf.Max(p.fp - turns * FOOD_PER_TURN, 0);
			if (p.fp <= 0 && p.GetComponent<Starve>() == null) StatusEffect.On("Starve", p);
		}
		if (p.xp >= p.maxxp && !p.bDie) Levelup.Make();
		if (sightFrame-- <= 0) {
			sightFrame = 10;
			UpdateSight();
		}
	}

	/// <summary>
	/// Shows what the hero sees: the tiles within SIGHT in front of it (or right beside it) that
	/// no wall or closed door hides, their blocks and their monsters.
	/// </summary>
	void UpdateSight()
	{
		Player p = Player.a;
		int px = Mathf.RoundToInt(p.position.x), pz = Mathf.RoundToInt(p.position.z);
		bool[,] seen = new bool[SIGHT * 2 + 1, SIGHT * 2 + 1];
		for (int dx = -SIGHT; dx <= SIGHT; dx++)
			for (int dz = -SIGHT; dz <= SIGHT; dz++) {
				Vector3 d = new Vector3(dx, 0, dz);
				if (d.magnitude > SIGHT + 0.5f) continue;
				if (d.magnitude > 1.5f && Vector3.Angle(d, p.transform.forward) > p.fov / 2) continue;
				if (!InSight(px, pz, px + dx, pz + dz)) continue;
				seen[dx + SIGHT, dz + SIGHT] = true;
				Vector3 tile = new Vector3(px + dx, 0, pz + dz);
				SetSeenTile(tile);
				foreach (float y in new float[] { 0, -1 }) {
					Block b = Block.GetBlock(new Vector3(tile.x, y, tile.z));
					if (b != null) b.SetShow();
				}
			}
		foreach (Monster m in GetComponentsInChildren<Monster>()) {
			int dx = Mathf.RoundToInt(m.position.x) - px, dz = Mathf.RoundToInt(m.position.z) - pz;
			if (Mathf.Abs(dx) <= SIGHT && Mathf.Abs(dz) <= SIGHT && seen[dx + SIGHT, dz + SIGHT]) m.SetShow();
		}
	}

	bool InSight(int x0, int z0, int x1, int z1)
	{
		float len = Mathf.Max(Mathf.Abs(x1 - x0), Mathf.Abs(z1 - z0));
		for (float t = 0.2f; t < len; t += 0.2f) {
			int x = Mathf.RoundToInt(x0 + (x1 - x0) * t / len), z = Mathf.RoundToInt(z0 + (z1 - z0) * t / len);
			if ((x == x1 && z == z1) || (x == x0 && z == z0)) continue;
			if (GetTile(x, z) == 0 || Opaque(tileset[x, z])) return false;
		}
		return true;
	}

	static bool Opaque(int t)
	{
		Block.Type k = kinds[(t >> 4) & 15];
		return k == Block.Type.DOOR || k == Block.Type.BOSSDOOR || k == Block.Type.LOCKDOOR || k == Block.Type.SECRET;
	}

	bool Free(int px, int pz)
	{
		return GetTile(px, pz) == 1 && (tileset[px, pz] & (0xF0 | MONSTER)) == 0;
	}

	/// <summary>
	/// Makes the blocks and monsters of the current floor (a new one, or as it was left) and puts
	/// the hero beside the stair it came by.
	/// </summary>
	void Build(bool bDown)
	{
		bLoadingDone = false;
		foreach (Transform t in transform)
			if (t.GetComponent<Player>() == null) DestroyImmediate(t.gameObject);
		if (!floors.TryGetValue(stageNum, out tileset)) Generate();
		XSIZE = tileset.GetLength(0);
		YSIZE = tileset.GetLength(1);
		mapBound = new Bound { x = 0, y = 0, w = XSIZE - 1, h = YSIZE - 1 };
		textureIndex = (stageNum - 1) / 3 % 3;
		bossIndex = 0;
		Vector3 start = Vector3.zero;
		for (int x = 0; x < XSIZE; x++)
			for (int z = 0; z < YSIZE; z++) {
				int t = tileset[x, z], tile = t & 15;
				if (tile == 0) {
					if (NearWay(x, z)) Block.Make(new Vector3(x, 0, z), Block.Type.WALL);
					continue;
				}
				Block.Make(new Vector3(x, -1, z), tile == 5 ? Block.Type.NEXTSTAIR : Block.Type.FLOOR);
				if (tile == 6) Block.Make(new Vector3(x, 0, z), Block.Type.PRESTAIR);
				if (tile == (bDown ? 6 : 5)) start = new Vector3(x, 0, z);
				int code = (t >> 4) & 15;
				if (code > 0) {
					Block b = Block.Make(new Vector3(x, 0, z), kinds[code]);
					if (GetTile(x - 1, z) != 0 && GetTile(x + 1, z) != 0) b.transform.rotation = Quaternion.Euler(0, 90, 0);
					if (b is StockBlock) ((StockBlock)b).list = Kept(x, z, ((StockBlock)b).list);
					if (b is ShopBlock) ((ShopBlock)b).list = Kept(x, z, ((ShopBlock)b).list);
				}
				if ((t & MONSTER) != 0) {
					Monster m = Monster.Set(new Vector3(x, 0, z), (t >> 12) & 255);
					m.ai.bRoam = (x + z) % 3 == 0;
					if ((t & BOSS) != 0) {
						m.ai.bBoss = true;
						bossIndex = m.index;
					}
				}
			}
		foreach (Vector3 d in new Vector3[] { Vector3.right, Vector3.left, Vector3.forward, Vector3.back })
			if (Free((int)(start.x + d.x), (int)(start.z + d.z))) {
				start += d;
				break;
			}
		Player.a.position = start;
		Player.a.Follow();
		UpdateSight();
		if (map != null) map.MapInit();
		bLoadingDone = true;
	}

	bool NearWay(int x, int z)
	{
		for (int dx = -1; dx <= 1; dx++)
			for (int dz = -1; dz <= 1; dz++)
				if (GetTile(x + dx, z + dz) != 0) return true;
		return false;
	}

	struct Room { public int x, z, w, h; }

	/// <summary>
	/// A new floor: rooms in a chain of corridors, the up stair in the first room and the down
	/// stair in the last (none on the deepest floor), doors where corridors meet rooms, and by
	/// chance the other blocks, a key for a locked door, a boss and its door, and the monsters
	/// of this depth.
	/// </summary>
	void Generate()
	{
		int n = Mathf.Min(32 + 4 * stageNum, 128);
		XSIZE = YSIZE = n;
		tileset = new int[n, n];
		List<Room> rooms = new List<Room>();
		for (int tries = 0; tries < 300 && rooms.Count < 5 + stageNum / 2; tries++) {
			Room r = new Room { w = Random.Range(4, 8), h = Random.Range(4, 8) };
			r.x = Random.Range(2, n - r.w - 2);
			r.z = Random.Range(2, n - r.h - 2);
			if (rooms.Exists(o => r.x < o.x + o.w + 2 && o.x < r.x + r.w + 2 && r.z < o.z + o.h + 2 && o.z < r.z + r.h + 2)) continue;
			rooms.Add(r);
		}
		rooms.Sort((p, q) => (p.x + p.z) - (q.x + q.z));
		foreach (Room r in rooms)
			for (int x = r.x; x < r.x + r.w; x++)
				for (int z = r.z; z < r.z + r.h; z++) tileset[x, z] = 1;
		List<Vector3> doors = new List<Vector3>();
		for (int i = 0; i + 1 < rooms.Count; i++) doors.Add(Corridor(rooms[i], rooms[i + 1]));

		Room first = rooms[0], last = rooms[rooms.Count - 1];
		Put(first, 6);
		if (stageNum < MAX_STAGE) Put(last, 5);
		bool bBoss = stageNum % 5 == 0;
		for (int i = 0; i < doors.Count; i++) {
			int x = (int)doors[i].x, z = (int)doors[i].z;
			if (x < 0 || !((GetTile(x - 1, z) == 0 && GetTile(x + 1, z) == 0) || (GetTile(x, z - 1) == 0 && GetTile(x, z + 1) == 0))) {
				doors[i] = new Vector3(-1, 0, 0);
				continue;
			}
			Block.Type k = Block.Type.FLOOR;
			if (bBoss && i == doors.Count - 1) k = Block.Type.BOSSDOOR;
			else if (Util.Rate(0.35f)) k = Util.Rate(0.2f) ? Block.Type.SECRET : Block.Type.DOOR;
			if (k != Block.Type.FLOOR) tileset[x, z] |= Code(k) << 4;
		}
		int lockAt = Random.Range(1, doors.Count);
		if (doors.Count > 1 && doors[lockAt].x >= 0 && Util.Rate(0.3f)) {
			int i = lockAt;
			tileset[(int)doors[i].x, (int)doors[i].z] = tileset[(int)doors[i].x, (int)doors[i].z] & ~0xF0 | Code(Block.Type.LOCKDOOR) << 4;
			Put(rooms[Random.Range(0, i + 1)], 1, Block.Type.KEY);
		}
		Block.Type[] extra = { Block.Type.CHEST, Block.Type.CHEST, Block.Type.MEDKIT, Block.Type.FOOD, Block.Type.SCROLL, Block.Type.IDENT,
			Block.Type.SPECIAL, Block.Type.SPECIALSCROLL, Block.Type.CRAFT, Block.Type.SHOP, Block.Type.STOCK };
		float[] chance = { 0.9f, 0.5f, 0.6f, 0.7f, 0.6f, 0.3f, 0.25f, 0.25f, 0.25f, 0.3f, 0.2f };
		for (int i = 0; i < extra.Length; i++)
			if (Util.Rate(chance[i])) Put(rooms[Random.Range(0, rooms.Count)], 1, extra[i]);

		List<int> ids = new List<int>();
		int rows = CSVReader.GetLength("monster-data") - 1;
		for (int id = 0; id < rows; id++) {
			string[] s = CSVReader.GetRowData("monster-data", id + 1);
			if (System.Array.IndexOf(BOSSES, id) < 0 && int.Parse(s[1]) <= stageNum && stageNum <= int.Parse(s[13])) ids.Add(id);
		}
		for (int i = 0; i < 4 + stageNum && ids.Count > 0; i++)
			Put(rooms[Random.Range(1, rooms.Count)], 1, Block.Type.FLOOR, MONSTER | ids[Random.Range(0, ids.Count)] << 12);
		if (bBoss) Put(rooms[rooms.Count / 2], 1, Block.Type.FLOOR, MONSTER | BOSS | BOSSES[stageNum / 5 - 1] << 12);
	}

	static int Code(Block.Type k)
	{
		return System.Array.IndexOf(kinds, k);
	}

	/// <summary>
	/// Puts a tile kind, a block or a monster on a plain floor tile inside the room; a block or a
	/// stair only where all eight tiles around are plain floor, so that it blocks no way.
	/// </summary>
	void Put(Room r, int tile, Block.Type k = Block.Type.FLOOR, int flags = 0)
	{
		for (int tries = 0; tries < 50; tries++) {
			int x = Random.Range(r.x + 1, r.x + r.w - 1), z = Random.Range(r.z + 1, r.z + r.h - 1);
			if (tileset[x, z] != 1 || (flags == 0 && !Clear(x, z))) continue;
			tileset[x, z] = tile | Code(k) << 4 | flags;
			return;
		}
	}

	bool Clear(int x, int z)
	{
		for (int dx = -1; dx <= 1; dx++)
			for (int dz = -1; dz <= 1; dz++)
				if (tileset[x + dx, z + dz] != 1 && (dx != 0 || dz != 0)) return false;
		return true;
	}

	/// <summary>
	/// Digs an L-shaped corridor between the centres of two rooms and returns its last dug tile
	/// before the second room, where a door can stand, or x -1 when it has none.
	/// </summary>
	Vector3 Corridor(Room from, Room to)
	{
		int x = from.x + from.w / 2, z = from.z + from.h / 2;
		int tx = to.x + to.w / 2, tz = to.z + to.h / 2;
		Vector3 door = new Vector3(-1, 0, 0);
		while (x != tx || z != tz) {
			if (x != tx) x += x < tx ? 1 : -1;
			else z += z < tz ? 1 : -1;
			if (x >= to.x && x < to.x + to.w && z >= to.z && z < to.z + to.h) break;
			door = new Vector3(tileset[x, z] == 0 ? x : -1, 0, z);
			tileset[x, z] = 1;
		}
		return door;
	}
}
