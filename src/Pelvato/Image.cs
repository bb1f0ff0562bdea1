using UnityEngine;
using Pelvato;

namespace Pelvato
{
	/// <summary>
	/// An Obj built around one engine component, found on the object or added to it.
	/// </summary>
	public class ObjGeneric<T> : Obj where T : Component
	{
		T _component = null;
		public T component {
			get {
				if (_component == null) {
					_component = GetComponent<T>();
					if (_component == null) _component = gameObject.AddComponent<T>();
				}
				return _component;
			}
			set { _component = value; }
		}
	}

	/// <summary>
	/// A sprite. The sprites of a sheet are addressed as sheet/name.
	/// </summary>
	public class Image : ObjGeneric<SpriteRenderer>
	{
		public static Image Make()
		{
			return new GameObject("Image").AddComponent<Image>();
		}

		public static Image Make(string path)
		{
			Image image = Make();
			image.name = path;
			image.sprite = Resources.Load<Sprite>(path);
			return image;
		}

		public static Sprite LoadMultiSprite(string sheet, string name)
		{
			return Resources.Load<Sprite>(sheet + "/" + name);
		}

		public Sprite sprite {
			get { return component.sprite; }
			set { component.sprite = value; }
		}

		public void SetTexture(Texture2D texture)
		{
			sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1);
		}
	}

	/// <summary>
	/// A bordered panel whose mesh is stretched to a size without stretching its border.
	/// </summary>
	public class BorderImage : Image
	{
		public void SetMeshScale(float w, float h)
		{
			component.size = new Vector2(w, h);
		}
	}

	/// <summary>
	/// A rectangle that masks the items added to it. SetMesh fits its mask mesh to the rectangle.
	/// </summary>
	public class Clipping : Obj
	{
		public float _px, _py, _pw, _ph;
		public void SetMesh()
		{
			MeshFilter f = GetComponent<MeshFilter>();
			if (f == null) {
				f = gameObject.AddComponent<MeshFilter>();
				gameObject.AddComponent<MeshRenderer>();
			}
			Vector3 o = new Vector3(_px - x, _py - y, 0);
			f.mesh = new Mesh { vertices = new Vector3[] { o, o + new Vector3(_pw, 0, 0), o + new Vector3(0, _ph, 0), o + new Vector3(_pw, _ph, 0) } };
		}

		/// <summary>
		/// The item is drawn only inside the last clipping made.
		/// </summary>
		public static void AddItem(Obj item)
		{
			Renderer r = item.GetComponent<Renderer>();
			if (r != null) r.material.shader = Shader.Find("Pelvato/Clipped");
		}
	}

	public static class CameraExtension
	{
		public static float GetWidth(this Camera camera) { return camera.orthographicSize * 2 * camera.aspect; }
		public static float GetHeight(this Camera camera) { return camera.orthographicSize * 2; }
	}

	/// <summary>
	/// The font and size that a new Text gets.
	/// </summary>
	public class UFSettingData
	{
		static UFSettingData _a = null;
		public static UFSettingData a { get { return _a ?? (_a = new UFSettingData()); } }
		public Font font = Resources.Load<Font>("Fonts/font");
		public float fontSize = 8;
	}
}

/// <summary>
/// A bar showing a value from 0 to 1 by the width it draws.
/// </summary>
public class Gauge : Image
{
	float fullWidth = -1;

	public void SetValue(float v)
	{
		if (fullWidth < 0) fullWidth = component.size.x;
		component.size = new Vector2(fullWidth * Mathf.Clamp01(v), component.size.y);
	}
}
