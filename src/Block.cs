/*
 * Builds dungeon cells as Unity cubes, each named by its rounded coordinates so GetBlock and Clear
 * can find it by name. Make chooses the component subtype, texture, UV layout, shader, scale and
 * collider from the Type. Init shares one texture per Type through a static array. AttackedBy
 * applies the effect of the hit block (healing, items, doors that need a key or no boss). It then
 * spawns debris, updates the stage tile data, destroys the block and saves. Highlighting is handed
 * to a BlockController that is added when needed and removed when it finishes.
 */
using UnityEngine;

public class Block : Unit {
	public enum Type { FLOOR, WALL, DOOR, CHEST, NEXTSTAIR, PRESTAIR,
		MEDKIT, SHOP, FOOD, SCROLL, IDENT, BOSSDOOR, LOCKDOOR, KEY,
		SPECIAL, SPECIALSCROLL, CRAFT, SECRET, STOCK }

	/// <summary>
	/// Edges of the texture cells picked by the three UV layout methods below.
	/// </summary>
	private const float OFFSET_1p3 = 0.328125f;
	private const float OFFSET_2p3 = 0.65625f;
	private const float OFFSET_3p3 = 0.984375f;
	public Type type;
	/// <summary>
	/// Indexed by (int)Type, so it must keep the enum's order and its 19 entries. For example, KEY
	/// (13) loads "block/chest" and FLOOR loads "block/wall" plus the stage texture index.
	/// </summary>
	private static string[] Typename = new string[] {
		"wall", "wall", "door", "chest",
		"stair", "stair", "med", "shop",
		"food", "scroll", "random", "door",
		"door", "chest", "chest", "scroll",
		"craft", "wall", "stock"
	};
	/// <summary>
	/// Shared by every block: one texture per Type, created on the first Init.
	/// </summary>
	private static Texture2D[] TypeTexture =  null;
	private static GameObject floor;

	/// <summary>
	/// Per instance and starting at -1, so a new wall, floor or secret block always reloads its
	/// texture in Init.
	/// </summary>
	private int textureCashIndex = -1;
	private float fTransparent	= 1f;
	private float fColor		= 1f;
	public bool bFind;
	public bool bShown;
	public bool bBreakable;

	private BlockController blockcontroller;

	public void Destroy() {

	}

	/// <summary>
	/// Rounds each axis, so (2.4, 0, -3.6) becomes "2/0/-4". Unrounded positions therefore still
	/// find the same block.
	/// </summary>
	private static string vectorName(Vector3 _vec) {
		return string.Empty + Mathf.RoundToInt(_vec.x)
		+ "/" + Mathf.RoundToInt(_vec.y) + "/" + Mathf.RoundToInt(_vec.z);
	}

	/// <summary>
	/// Stairs always replace whatever is at the cell. Any other type reuses an existing block there
	/// and only re-runs Init, so that block keeps its component subtype.
	/// </summary>
	public static Block Make(Vector3 pos, Block.Type type = Block.Type.FLOOR) {
		pos = new Vector3(Mathf.RoundToInt(pos.x),Mathf.RoundToInt(pos.y),Mathf.RoundToInt(pos.z));
		Block block;
		block = Block.GetBlock(pos);
		if(type == Block.Type.NEXTSTAIR || type == Block.Type.PRESTAIR) {
			if(block != null) {
				Destroy(block.gameObject);
			}
			// The stair branch never calls Init, so the stair's look comes from the prefab.
			block = Obj.Load<Block>("Prefabs/stair");
			block.type = type;
			block.name = Block.vectorName(pos);
			block.transform.parent = Stage.a.transform;
		} else if(block == null) {
			GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
		    go.layer = 9;
			if(type == Block.Type.STOCK) {
				block = go.AddComponent<StockBlock>();
			} else if(type == Block.Type.SHOP) {
				block = go.AddComponent<ShopBlock>();
				ShopBlock shop = (ShopBlock)block;
				// InitShop runs before Init sets the type and texture.
				shop.InitShop();
			} else {
				block = go.AddComponent<Block>();
			}
			block.Init(type);
			block.name = Block.vectorName(pos);
			block.transform.parent = Stage.a.transform;
		} else {
			block.Init(type);
		}
		block.transform.position = pos;

		if(type == Block.Type.WALL || type == Block.Type.FLOOR) {
			block.GetComponent<Renderer>().material.shader = Shader.Find ("Transparent/VertexLit");
			block.GetComponent<Renderer>().material.SetColor ("_SpecColor", new Color(0,0,0,0));
		} else if(type == Block.Type.NEXTSTAIR || type == Block.Type.PRESTAIR) {
			// Stairs become triggers, so the player walks into them and OnTriggerEnter fires
			// instead of a collision.
			block.GetComponent<Collider>().isTrigger = true;
			block.GetComponent<Renderer>().material.shader = Shader.Find ("Transparent/VertexLit");
			block.GetComponent<Renderer>().material.SetColor ("_SpecColor", new Color(0,0,0,0));
		} else if(type == Block.Type.DOOR || type == Block.Type.BOSSDOOR
			   || type == Block.Type.LOCKDOOR) {
			block.bBreakable = true;
			// Doors are flattened to a quarter of the depth.
			block.Scale (1f, 1f, 0.25f);
			block.size = 0.5f;
			block.GetComponent<Renderer>().material.shader =
				Shader.Find ("Custom/OutlineToonShader");
		} else if(type == Block.Type.SECRET) {
			block.bBreakable = true;
			BoxCollider col = block.GetComponent<BoxCollider>();
			// The secret block's collider is a half-height, thin box pushed down to the lower half
			// of the cube.
			col.size = Vector.Set (1f, 0.5f, 0.2f);
			col.center = Vector.Set(0f, -0.25f, 0f);
			block.size = 0.4f;
			block.GetComponent<Renderer>().material.shader =
				Shader.Find ("Transparent/VertexLit");
			block.GetComponent<Renderer>().material.SetColor ("_SpecColor", new Color(0,0,0,0));
		} else {
			block.bBreakable = true;
			// Pickups are half-size and lowered by 0.25 so their bottom matches a full cube's. At
			// y = 0, a full cube's bottom is at -0.5, and a half cube centred at -0.25 also ends
			// at -0.5.
			block.Scale (0.5f, 0.5f, 0.5f);
			block.size = 0.5f;
			block.Position(block.x, block.y - 0.25f, block.z);
			block.GetComponent<Renderer>().material.shader =
				Shader.Find ("Custom/OutlineToonShader");
		}

		// Every block starts black; BlockController writes brighter colors while a highlight runs.
		block.GetComponent<Renderer>().material.color = new Color(0,0,0,1);
		return block;
	}	

	/// <summary>
	/// Returns false only for a boss door while bossIndex is above 0, or for a locked door when no
	/// item 13 can be removed. CRAFT returns true without destroying the block. Every other type,
	/// including walls and floors, falls through to the debris, map update and destruction below.
	/// </summary>
	public override bool AttackedBy(Character attacker, Projectile projectile = null) {
		if(this.type == Type.MEDKIT) {
			Player.a.hpRate += 0.3f;
			Player.a.mpRate += 0.3f;
			Player.a.StartEffect("plus", 1.3f);
			++Player.a.brokeBoxNum;
		} else if(this.type == Type.FOOD) {
			Stage.a.AddItem(Stage.a.GetUIPosition(transform.position),100,0f,-1);
			++Player.a.brokeBoxNum;
		} else if(this.type == Type.CHEST) {
			Stage.a.AddItem(Stage.a.GetUIPosition(transform.position),1,0f,-1);
			++Player.a.brokeBoxNum;
		} else if(this.type == Type.SPECIAL) {
			if(Util.Rate(0.7f)) {
				Stage.a.AddItem(Stage.a.GetUIPosition(transform.position),2,1f,-1);
			} else {
				Stage.a.AddItem(Stage.a.GetUIPosition(transform.position),13,1f,-1);
			}
			++Player.a.brokeBoxNum;
		} else if(this.type == Type.SPECIALSCROLL) {
			Stage.a.AddItem(Stage.a.GetUIPosition(transform.position),14,1f,-1);
			++Player.a.brokeBoxNum;
		} else if(this.type == Type.KEY) {
			Stage.a.AddItem(Stage.a.GetUIPosition(transform.position),13,0f,13);
			++Player.a.brokeBoxNum;
		} else if(this.type == Type.SCROLL) {
			Stage.a.AddItem(Stage.a.GetUIPosition(transform.position),14,0f,-1);
			++Player.a.brokeBoxNum;
		} else if(this.type == Type.IDENT) {
			// Casts every scroll held in the inventory.
			foreach(ItemSlot slot in Inventory.a.list) {
				if(slot.item!=null && slot.item as Scroll != null) {
					Player.a.CastScroll(slot.item as Scroll);
				}
			}
			Player.a.Speak(Res.GetString(49));
			Player.a.StartEffect("bling", 1.3f);
			++Player.a.brokeBoxNum;
		} else if(this.type == Type.BOSSDOOR) {
			if(Stage.a.bossIndex > 0) {
				Player.a.Speak(Res.GetString(37));
				// Clearing the attacker's target stops it from hitting the door again.
				attacker.target = null;
				return false;
			} else {
				Player.a.AddOpenDoorNum();
			}
		} else if(this.type == Type.LOCKDOOR) {
			// Consumes item 13, the same id the KEY block drops. The XP reward uses integer
			// division before rounding, so stage 3 gives 9 / 2 = 4.
			if(Inventory.a.RemoveItem(13,0)) {
				Player.a.Speak(Res.GetString(51));
				Player.a.xp += Mathf.RoundToInt((3 * Stage.a.stageNum)/2);
				Player.a.AddOpenDoorNum();
			} else {
				Sound.Play("locked",false);
				Player.a.Speak(Res.GetString(38));
				attacker.target = null;
				return false;
			}
		} else if(this.type == Type.DOOR) {
			Player.a.AddOpenDoorNum();
		} else if(this.type == Type.SECRET) {
			Player.a.AddOpenDoorNum();
		} else if(this.type == Type.CRAFT) {
			// The craft block only opens the craft and inventory UI and stays in place.
			CraftBox.bShow = true;
			Inventory.a.bShowInventory = true;
			attacker.target = null;
			return true;
		}
		ParticleSystem broke
			= Effect.Load("Effect/broke",Vector.Set(transform.position
			.x,transform.position.y+0.34f,transform.position.z)).component;
		// The debris pieces get the cube UV layout and this block's texture, so they look like
		// fragments of it.
		ParticleSystemRenderer pr = broke.gameObject.GetComponent<ParticleSystemRenderer>();
		SetCubeUV(pr.mesh);
		pr.material.mainTexture = GetComponent<Renderer>().material.mainTexture;

		// Masks the tile value stored for this cell, then marks it seen on the map.
		Stage.a.tileset[(int)x, (int)z] &= 0x7FFFFF0F;
		Stage.a.map.SetSeenTile((int)x, (int)z, true);

		Sound.Play ("crash", false);
		Destroy(gameObject);
		Player.SaveGameData();
		return true;
	}

	void OnTriggerEnter(Collider coll) {
		if(coll.GetComponent<Player>()) {
			if(type == Type.NEXTSTAIR) {
				// NEXTSTAIR passes true; any other block that reaches this trigger passes false.
				Stage.a.EnterDungeon(true);
			} else {
				Stage.a.EnterDungeon(false);
			}
		}
	}

	public static Vector3 Coordinate(Vector3 _vec) {
		_vec.x = Mathf.RoundToInt(_vec.x);
		_vec.y = Mathf.RoundToInt(_vec.y);
		_vec.z = Mathf.RoundToInt(_vec.z);
		return _vec;
	}
	/// <summary>
	/// GameObject.Find searches active objects by name. This returns null when nothing has that
	/// name or the object has no Block.
	/// </summary>
	public static Block GetBlock(Vector3 pos) {
		GameObject found = GameObject.Find (Block.vectorName(pos));
		Block obj = null;
		if(found!=null) {
			obj = found.GetComponent<Block>();
		}
		return obj;
	}

	/// <summary>
	/// Only objects carrying a Block are destroyed, even when some other object shares the name.
	/// </summary>
	public static void Clear(Vector3 pos) {
		GameObject found = GameObject.Find (Block.vectorName(pos));
		if(Block.GetBlock(pos) != null) {
			Destroy(found);
		}
	}

	public void SetWall(bool bLeft = true, bool bFront=true) {
		Mesh mesh = this.GetComponent<MeshFilter>().mesh;
		SetWallUV(mesh, bLeft, bFront); 
	}

	/// <summary>
	/// Needs the 24 vertices of Unity's built-in cube, four per face; any other mesh is only
	/// logged. When bFront or bLeft is false, every vertex of that face maps to one texel, so the
	/// face shows a single flat color.
	/// </summary>
	public static void SetWallUV(Mesh mesh, bool bLeft=true, bool bFront=true) {
		if(mesh == null || mesh.uv.Length != 24) {
			Debug.Log("Script needs to be attached to built-in cube");
		} else {
			Vector2[] uvs = new Vector2[mesh.uv.Length];
			uvs[0] = new Vector2(0.0f, OFFSET_1p3);
			uvs[1] = new Vector2(OFFSET_1p3, OFFSET_1p3);
			uvs[2] = new Vector2(0.0f, OFFSET_2p3);
			uvs[3] = new Vector2(OFFSET_1p3, OFFSET_2p3);

			uvs[8] = new Vector2(OFFSET_2p3, OFFSET_2p3);
			uvs[9] = new Vector2(OFFSET_3p3, OFFSET_2p3);
			uvs[4] = new Vector2(OFFSET_2p3, OFFSET_3p3);
			uvs[5] = new Vector2(OFFSET_3p3, OFFSET_3p3);

			if(bFront) {
				uvs[7] = new Vector2(OFFSET_2p3, OFFSET_1p3);
				uvs[6] = new Vector2(OFFSET_3p3, OFFSET_1p3);
				uvs[11]= new Vector2(OFFSET_2p3, OFFSET_2p3);
				uvs[10]= new Vector2(OFFSET_3p3, OFFSET_2p3);
			} else {
				uvs[7] = new Vector2(OFFSET_3p3, OFFSET_3p3);
				uvs[6] = new Vector2(OFFSET_3p3, OFFSET_3p3);
				uvs[11]= new Vector2(OFFSET_3p3, OFFSET_3p3);
				uvs[10]= new Vector2(OFFSET_3p3, OFFSET_3p3);
			}

			uvs[12]= new Vector2(0.0f, 0.0f);
			uvs[14]= new Vector2(OFFSET_1p3, 0.0f);
			uvs[15]= new Vector2(0.0f, OFFSET_1p3);
			uvs[13]= new Vector2(OFFSET_1p3, OFFSET_1p3);

			if(bLeft) {
				uvs[16] = new Vector2(OFFSET_1p3, OFFSET_1p3);
				uvs[19] = new Vector2(OFFSET_2p3, OFFSET_1p3);
				uvs[17] = new Vector2(OFFSET_1p3, OFFSET_2p3);
				uvs[18] = new Vector2(OFFSET_2p3, OFFSET_2p3);
			} else {
				uvs[16] = new Vector2(OFFSET_3p3, OFFSET_3p3);
				uvs[19] = new Vector2(OFFSET_3p3, OFFSET_3p3);
				uvs[17] = new Vector2(OFFSET_3p3, OFFSET_3p3);
				uvs[18] = new Vector2(OFFSET_3p3, OFFSET_3p3);
			}

			uvs[20] = new Vector2(OFFSET_2p3, 0.0f);
			uvs[23] = new Vector2(OFFSET_3p3, 0.0f);
			uvs[21] = new Vector2(OFFSET_2p3, OFFSET_1p3);
			uvs[22] = new Vector2(OFFSET_3p3, OFFSET_1p3);
			mesh.uv = uvs;
		}
	}

	public static void SetFloorUV(Mesh mesh) {
		if(mesh == null || mesh.uv.Length != 24) {
			Debug.Log("Script needs to be attached to built-in cube");
		} else {
			// Starts from the mesh's current UVs. Only vertices 4, 5, 8 and 9 get a real texture
			// cell; the rest collapse to the (0,0) or (1,1) corner.
			Vector2[] uvs = mesh.uv;
			uvs[0] = new Vector2(0.0f, 0.0f);
			uvs[1] = new Vector2(0.0f, 0.0f);
			uvs[2] = new Vector2(0.0f, 0.0f);
			uvs[3] = new Vector2(0.0f, 0.0f);

			uvs[8] = new Vector2(0.0f, OFFSET_2p3);
			uvs[9] = new Vector2(OFFSET_1p3, OFFSET_2p3);
			uvs[4] = new Vector2(0.0f, OFFSET_3p3);
			uvs[5] = new Vector2(OFFSET_1p3, OFFSET_3p3);

			uvs[7] = new Vector2(0.0f, 0.0f);
			uvs[6] = new Vector2(0.0f, 0.0f);
			uvs[11]= new Vector2(0.0f, 0.0f);
			uvs[10]= new Vector2(0.0f, 0.0f);

			uvs[12]= new Vector2(0.0f, 0.0f);
			uvs[14]= new Vector2(0.0f, 0.0f);
			uvs[15]= new Vector2(0.0f, 0.0f);
			uvs[13]= new Vector2(0.0f, 0.0f);

			uvs[16] = new Vector2(1f, 1f);
			uvs[19] = new Vector2(1f, 1f);
			uvs[17] = new Vector2(1f, 1f);
			uvs[18] = new Vector2(1f, 1f);

			uvs[20] = new Vector2(1f, 1f);
			uvs[22] = new Vector2(1f, 1f);
			uvs[23] = new Vector2(1f, 1f);
			uvs[21] = new Vector2(1f, 1f);
			mesh.uv = uvs;
		}
	}
	/// <summary>
	/// Same layout as SetWallUV with both faces shown, except vertices 4, 5, 8 and 9 use the left
	/// column of cells.
	/// </summary>
	public static void SetCubeUV(Mesh mesh) {
		if(mesh == null || mesh.uv.Length != 24) {
			Debug.Log("Script needs to be attached to built-in cube");
		} else {
			Vector2[] uvs = new Vector2[mesh.uv.Length];
			uvs[0] = new Vector2(0.0f, OFFSET_1p3);
			uvs[1] = new Vector2(OFFSET_1p3, OFFSET_1p3);
			uvs[2] = new Vector2(0.0f, OFFSET_2p3);
			uvs[3] = new Vector2(OFFSET_1p3, OFFSET_2p3);

			uvs[8] = new Vector2(0.0f, OFFSET_2p3);
			uvs[9] = new Vector2(OFFSET_1p3, OFFSET_2p3);
			uvs[4] = new Vector2(0.0f, OFFSET_3p3);
			uvs[5] = new Vector2(OFFSET_1p3, OFFSET_3p3);

			uvs[7] = new Vector2(OFFSET_2p3, OFFSET_1p3);
			uvs[6] = new Vector2(OFFSET_3p3, OFFSET_1p3);
			uvs[11]= new Vector2(OFFSET_2p3, OFFSET_2p3);
			uvs[10]= new Vector2(OFFSET_3p3, OFFSET_2p3);

			uvs[12]= new Vector2(0.0f, 0.0f);
			uvs[14]= new Vector2(OFFSET_1p3, 0.0f);
			uvs[15]= new Vector2(0.0f, OFFSET_1p3);
			uvs[13]= new Vector2(OFFSET_1p3, OFFSET_1p3);

			uvs[16] = new Vector2(OFFSET_1p3, OFFSET_1p3);
			uvs[19] = new Vector2(OFFSET_2p3, OFFSET_1p3);
			uvs[17] = new Vector2(OFFSET_1p3, OFFSET_2p3);
			uvs[18] = new Vector2(OFFSET_2p3, OFFSET_2p3);

			uvs[20] = new Vector2(OFFSET_2p3, 0.0f);
			uvs[23] = new Vector2(OFFSET_3p3, 0.0f);
			uvs[21] = new Vector2(OFFSET_2p3, OFFSET_1p3);
			uvs[22] = new Vector2(OFFSET_3p3, OFFSET_1p3);
			mesh.uv = uvs;
		}
	}	

	public static void SetCubeTexture(GameObject go, Texture2D texture) {
		MeshFilter meshFilter = go.GetComponent<MeshFilter>();
		Mesh mesh = null;
		if(meshFilter!=null) {
			mesh = meshFilter.mesh;
		}
		if(mesh == null || mesh.uv.Length != 24) {
			Debug.Log("Script needs to be attached to built-in cube");
		} else {
			SetCubeUV(mesh);
			meshFilter.GetComponent<Renderer>().material.mainTexture = texture;
		}
	}

	/// <summary>
	/// Wall, floor and secret textures depend on Stage.a.textureIndex; index 2 gives "block/wall2".
	/// They reload whenever the cached index differs or the slot is empty. Other types load once
	/// and stay for the whole run.
	/// </summary>
	private void Init(Block.Type _type) {
		if(TypeTexture == null) {
			TypeTexture = new Texture2D[Typename.Length];
		}
		if(_type == Type.WALL || _type == Type.FLOOR || _type == Type.SECRET) {
			if(TypeTexture[(int)_type] == null
			|| textureCashIndex != Stage.a.textureIndex) {
				textureCashIndex = Stage.a.textureIndex;
				TypeTexture[(int)_type] = Resources.Load("block/"+Typename[(int)_type]+textureCashIndex)as Texture2D;
			}
		} else {
			if(TypeTexture[(int)_type] == null) {
				TypeTexture[(int)_type] = Resources.Load("block/"+Typename[(int)_type])as Texture2D;
			}
		}
		MeshFilter meshFilter = this.GetComponent<MeshFilter>();
		Mesh mesh = meshFilter.mesh;
		if(_type == Type.WALL || _type == Type.SECRET) {
			SetWallUV(mesh);
		} else if(_type == Type.FLOOR) {
			SetFloorUV(mesh);
		} else {
			SetCubeUV(mesh);
		}
		meshFilter.GetComponent<Renderer>().material.mainTexture	= TypeTexture[(int)_type];
		this.type = _type;
	}

	/// <summary>
	/// Only blocks marked breakable in Make can be targeted; walls, floors and stairs never set the
	/// flag.
	/// </summary>
	public override bool bTargetable { get { return bBreakable; } }

	
	void Start() {
	}
	
	public void SetTransparent() {
		if(blockcontroller == null) {
			blockcontroller =  gameObject.AddComponent<BlockController>();
		}
		blockcontroller.SetTransparent();
	}
	public override void SetShow() {
		Stage.a.SetSeenTile (position);
		if(blockcontroller == null) {
			blockcontroller = gameObject.AddComponent<BlockController>();
		}
		blockcontroller.SetShow();
		bShowing = true;
	}

	/// <summary>
	/// A controller exists only while a highlight is running, since it removes itself when done.
	/// </summary>
	public bool GetShow() {
		if(blockcontroller != null) {
			return true;
		}
		return false;
	}

	public void RemoveController() {
		Destroy (blockcontroller);
		blockcontroller = null;
	}
}
