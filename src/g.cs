/*
 * Holds static helpers for screen size, ARGB colour packing, loading string tables, converting
 * screen or world coordinates into top-left-origin game pixels, and drawing a full-screen colour
 * overlay. The size properties read Obj.mainCamera, but the coordinate conversions read the camera
 * field, so that field must be set before any of them runs. fillRect and Fade share one overlay
 * image.
 */
using UnityEngine;
using Pelvato;

public static class g {
	// -----------------------------------
	// 화면 크기
	// -----------------------------------

	public static Camera camera = null;	

	public static float w { get { return Obj.mainCamera.GetWidth();} }
	public static float h { get { return Obj.mainCamera.GetHeight();} }
	public static float hw { get { return Obj.mainCamera.GetWidth()/2; } }
	public static float hh { get { return Obj.mainCamera.GetHeight()/2; } }

	// -----------------------------------
	// 색상 변환 함수 
	// -----------------------------------

	// Int색상(0xaarrggbb) 형식을 Color색상으로 변환
	private static Color color;
	/// <summary>
	/// Writes into the shared static color and returns it; Color is a struct, so callers get a
	/// copy. Example: 0x80FF0000 gives r=1, g=0, b=0, a≈0.502.
	/// </summary>
	public static  Color Int2Color(uint c) {
		color.r = ((c>>16) & 0xFF) / 255.0f;
		color.g = ((c>> 8) & 0xFF) / 255.0f;
		color.b = ((c>> 0) & 0xFF) / 255.0f;
		color.a = ((c>> 24) & 0xFF) / 255.0f;
		return color;
	}

	// Color 색상을 Int(0xaarrggbb) 형식으로 변환
	public static  uint Color2Int(Color c) {
		// Casting truncates, so a channel of 0.5 packs as 127, not 128.
		uint color = (((uint)(c.a*255)&0xFF)<<24) +  (((uint)(c.r*255)&0xFF)<<16) + (((uint)(c.g*255)&0xFF)<<8) + ((uint)(c.b*255)&0xFF);
		return color;
	}

	// ---------------------------------------------------------
	// 문자열 테이블
	// ---------------------------------------------------------
	public static string getString(string str) {
		TextAsset txt = (TextAsset) Resources.Load(str, typeof(TextAsset));
		return System.Text.Encoding.UTF8.GetString( txt.bytes );
	}

	private static LoadScript stringLs = null;
	public static string getString(int idx) {
		// The table is created on first use and reused; goOffset must run before getString reads
		// the entry.
		if (stringLs == null) stringLs = new LoadScript("string");
		stringLs.goOffset(idx);
		return stringLs.getString();
	}

	// ---------------------------------------------------------
	// B. X위치 변환
	// -
	// B-1. 화면픽셀 -> unity 게임픽셀 (screenToScene)
	// B-2. Transform 위치 (unity위치) -> unity 게임 픽셀 (getX)
	// ---------------------------------------------------------

	// B-1. 화면픽셀 -> unity 게임픽셀
	public static  float getXScreenToScene(float px) {
		// Removes the viewport offset and scales by its width. Example: rect.x=0.25, width=0.5,
		// Screen.width=1000, px=500 gives (500-250)/0.5=500, so the result is w/2.
		px = (px - camera.rect.x*UnityEngine.Screen.width) / camera.rect.width; // 화면픽셀 0~screenSize
		
		return w * px / UnityEngine.Screen.width;
	}

	// B-2. 게임UnityPos -> GameUnityPixel(x)
	public static  float getX(float px) {
		// Shifts by half the orthographic view width, so the left edge becomes 0.
		return px - camera.orthographicSize * camera.aspect;
	}
	
	// ---------------------------------------------------------
	// B. Y위치 변환
	// -
	// B-1. 화면픽셀 -> unity 게임픽셀 (screenToScene)
	// B-2. Transform 위치 (unity위치) -> unity 게임 픽셀 (getY)
	// ---------------------------------------------------------

	// B-1. 화면픽셀 -> unity 게임픽셀
	public static  float getYScreenToScene(float py) {
		py = (py - camera.rect.y*UnityEngine.Screen.height) / camera.rect.height;
		// Flips the axis, because screen y grows upward while game y grows downward.
		return h - h * py / UnityEngine.Screen.height;
	}

	// B-2. 게임UnityPos -> GameUnityPixel(Y)
	public static  float getY(float py) {
		// Puts the top edge at 0, with y growing downward.
		return camera.orthographicSize - py;
	}

	// ---------------------------------------------------------
	// -
	// 화면 칠하기
	// ---------------------------------------------------------


	private static Obj clipObj = null;

	private static Image fillImg = null;

	public static bool bInit = false;

	/// <summary>
	/// A colour of 0 destroys the overlay. If there is no overlay, a colour of 0 does nothing.
	/// </summary>
	public static void fillRect(uint color, float z=-1) {
		if(!fillImg) {
			if(color == 0) return;
			fillImg = Image.Make("white");
		}

		if(color == 0) {
			UnityEngine.GameObject.Destroy(fillImg);
			fillImg = null;
			return;
		}
		
		fillImg.SetColor(g.Int2Color(color));
		fillImg.SetScale(g.w/31, g.h/31, 1);
		fillImg.SetPos(0,0,z);
	}

	public static void Fade(uint colorf, uint colort, float _delay, float z=-1) {
		if(!fillImg) {
			fillImg = Image.Make("white");			
		}

		fillImg.SetColor(g.Int2Color(colorf));
		fillImg.SetScale(g.w/31, g.h/31, 1);
		fillImg.SetPos(0,0,z);		
		// When fading to 0, the end event destroys the overlay and clears the field, so the next
		// call creates a new one.
		fillImg.AddTween(new TweenColor(g.Int2Color(colort), _delay).EndEvent((a) => { 
			if(colort == 0) {
				UnityEngine.GameObject.Destroy(fillImg);
				fillImg = null;
			}
		}));
	}

}
