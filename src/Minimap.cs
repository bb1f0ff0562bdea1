/*
 * Draws the explored stage into a private copy of the "Sprites/map" texture, one pixel per tile,
 * and shows it as a rotated image inside a clipped frame. MapInit must run for each stage. It
 * rebuilds the texture, paints the seen tiles through SetSeenTile and marks the player's cell.
 * Update then repaints only the player's old and new cells when the rounded position changes.
 * Pressing near the frame's lower-left corner resizes the frame; pressing anywhere else drags the
 * map.
 */
using UnityEngine;
using Pelvato;

public class Minimap : Control {

	BorderImage image;
	Image map;
	Clipping clip;
	Clipping clip2;

	Texture2D oritex;

	Text level;
	Color tempcolor;
	Color pccolor = Util.Color(0xFFFFFF00);

	/// <summary>
	/// These offsets centre the stage grid in a 128-pixel span, so an XSIZE of 100 gives an offsetX
	/// of 14.
	/// </summary>
	int offsetX;
	int offsetY;

	bool bPress;
	bool bSizable;

	public float size = 50;

	/// <summary>
	/// The last player cell that was painted, kept so that Update can restore its tile colour once
	/// the player moves.
	/// </summary>
	int prePCX;
	int prePCY;

	public override void OnStart()
	{
		level = GetChild<Text>("Level");
		image = GetChild<BorderImage>();
		clip = GetChild<Clipping>("Clipping");
		clip2 = GetChild<Clipping>("Clipping2");
		image.SetColor(Util.Color(0x80FFFFFF));

		level.x = g.hw - 2;
		level.y = g.hh + 1;

		SetSize(size);
	}

	/// <summary>
	/// The colour comes from the tile value, or else from bits 4-7 of the tileset entry, and for
	/// room or jungle patterns also from bits 8-11. Pass bApply false when painting many cells,
	/// then call Apply once.
	/// </summary>
	public void SetSeenTile(int px, int py, bool bApply = true)
	{
		switch (Stage.a.GetTile(px,py)) {
		case 5:
			tempcolor = Util.Color(0xF02CE4FF);
			break;	//downstair
		case 6:
			tempcolor = Util.Color(0xF033FF84);
			break;	//upstair
		case 0:
			tempcolor = Util.Color(0x802A2323);
			break;
		default:
			int pattern = Stage.a.tileset[px,py] >> 4 & 0xf;
			if (pattern == 4)	//bridge
				tempcolor = Util.Color(0xA0D11919);
			else if (pattern == 5) //torii
				tempcolor = Util.Color(0xA0427DAB);
			else if (pattern == 2 || pattern == 3)	//room or jungle
			{
				if ((Stage.a.tileset[px,py] >> 8 & 0xf) == 3)	//upstair
					tempcolor = Util.Color(0x802A2323);
				else
					tempcolor = Util.Color(0x80C4B083);
			}
			else
				tempcolor = Util.Color(0x80C4B083);

			break;
		}

		oritex.SetPixel(px + offsetX, py + offsetY, tempcolor);

		if (bApply)
			oritex.Apply();
	}

	public void MapInit()
	{
		level.text = Stage.a.stageNum + "F";
		level.SetColor(Util.Color(0x001A1612));

		// Each call starts from a fresh copy so no pixels carry over from an earlier floor, and
		// the previous copy is destroyed.
		if (oritex != null)
			Destroy(oritex);
		oritex = Instantiate(Resources.Load<Texture2D>("Sprites/map"));

		Vector3 pxy = new Vector3();
		offsetX = (128 -Stage.a.XSIZE) / 2;
		offsetY = (128 -Stage.a.YSIZE) / 2;

		if (map == null) {
			map = Image.Make ();
			AddChild (map);
			map.SetRotate (-45f);
			map.z = z-8;
			map.x = g.hw - image.width/2;
			map.y = g.hh - image.height/2;
			// The scale grows by 1 for every 100 size units above 13, so a size of 50 gives 1.37.
			map.SetScale((size-13)/100 + 1);
			Clipping.AddItem (map);
		}

		for (int i = Stage.a.mapBound.x; i <= Stage.a.mapBound.w; i++) {
			for (int j = Stage.a.mapBound.y; j <= Stage.a.mapBound.h; j++) {
				pxy.x = i;
				pxy.z = j;
				if (Mathf.RoundToInt (Player.a.position.x) == i && Mathf.RoundToInt (Player.a.position.z) == j) {
					prePCX = i;
					prePCY = j;
					oritex.SetPixel (i + offsetX, j + offsetY, new Color (1, 1, 0));
				} else {
					if (Stage.a.GetSeenTile (pxy))
						SetSeenTile (i, j, false);
				}
			}
		}

		oritex.Apply ();
		map.SetTexture (oritex);
		SetMapPos ();
	}

	public override bool IsBound (float _x, float _y)
	{
		// While a press is held, every point counts as the minimap, so a drag that leaves the
		// frame keeps going.
		if (bPress)
			return true;

		if (_x > image.left && _y > image.bottom && !Stage.a.bHide)
			return true;
		else
			return false;
	}

	public override void OnPress ()
	{
		if (inputevent.x < image.left + 10 && inputevent.y < image.bottom+ 10)
			bSizable = true;
		else
			bSizable = false;
	
		bPress = true;
	}

	public override void OnRelease ()
	{
		bPress = false;
		bSizable = false;
	}

	public void SetSize(float px)
	{
		image.SetMeshScale(px, px);
		image.x = g.hw; image.y = g.hh;
		clip._px = image.left+3;
		clip._py = image.bottom+3;
		clip._pw = image.width;
		clip._ph = image.height;

		clip2.x = image.left;
		clip2.y = image.bottom;

		size = px;
		if (map != null) {
			map.x = g.hw - image.width/2f;
			map.y = g.hh - image.height/2f;
			map.SetScale((px-13)/100 + 1);

			SetMapPos ();	
		}

		clip.SetMesh();
	}

	public override void OnDrag ()
	{
		if (!bPress)
			return;

		// The size follows the pointer's distance from the screen centre plus 5, clamped to the
		// range 13 through g.h - 30. With g.hw at 160 and the pointer x at 100, it is 65.
		float targetSize = Mathf.Max (g.hw - inputevent.x + 5, g.hh - inputevent.y + 5);

		if (targetSize < 13)
			targetSize = 13;
		else if (g.h - 30 < targetSize)
			targetSize = g.h-30;

		if (bSizable) {
			SetSize (targetSize);
		} else {
			map.x += inputevent.dx;
			map.y += inputevent.dy;
		}
	}

	void SetMapPos()
	{
		// Pixel 64 is treated as the texture centre. The player's offset from it is scaled,
		// rotated by 45 degrees and subtracted from the frame centre.
		float tx = (prePCX + offsetX - 64) * map.transform.localScale.x;
		float ty = (prePCY + offsetY - 64) * map.transform.localScale.y;

		float rotX = (Mathf.Cos (45f * Mathf.Deg2Rad) * tx - Mathf.Sin (45f * Mathf.Deg2Rad) * ty);
		float rotY = (Mathf.Sin (45f * Mathf.Deg2Rad) * tx + Mathf.Cos (45f * Mathf.Deg2Rad) * ty);

		map.x = image.left + image.width/2 + 2 - rotX;
		map.y = image.bottom + image.height/2 + 2 - rotY;
	}
	void Update()
	{
		if (map == null)
			return;

		if (prePCX != Mathf.RoundToInt (Player.a.position.x)
			|| prePCY != Mathf.RoundToInt (Player.a.position.z)) {
			SetSeenTile (prePCX, prePCY, false);

			prePCX = Mathf.RoundToInt (Player.a.position.x);
			prePCY = Mathf.RoundToInt (Player.a.position.z);
			oritex.SetPixel (prePCX + offsetX, prePCY + offsetY, pccolor);

			// While the player holds the map, it is not snapped back onto the player.
			if (!bPress) {
				SetMapPos ();
			}
			oritex.Apply ();
		}
	}
}
