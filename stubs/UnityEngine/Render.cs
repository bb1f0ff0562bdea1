// Stand-in for the game engine (UnityEngine): renderers, materials, meshes, textures, sprites, text,
// particles, sound sources, cameras and the animator. Nothing is drawn or heard; sizes, colours,
// what plays and the animation events are real.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Always returns a new shader under the asked name. Unity returns null for a name it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2(1, 1);
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material m)
		{
			color = m.color; mainTexture = m.mainTexture; shader = m.shader; name = m.name;
			mainTextureOffset = m.mainTextureOffset; mainTextureScale = m.mainTextureScale;
		}
		/// <summary>
		/// Only "_Color" changes anything here; Unity stores any named colour property.
		/// </summary>
		public void SetColor(string property, Color c) { if (property == "_Color") color = c; }
	}

	public class Renderer : Component
	{
		Material _shared = new Material(Shader.Find("Diffuse"));
		bool _own;
		public bool enabled = true;
		public Material sharedMaterial { get { return _shared; } set { _shared = value; _own = false; } }
		public Material material {
			get { if (!_own) { _shared = new Material(_shared); _own = true; } return _shared; }
			set { _shared = value; _own = true; }
		}
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		protected Bounds Scaled(Vector3 localCenter, Vector3 size)
		{
			Vector3 s = transform.lossyScale;
			return new Bounds(transform.TransformPoint(localCenter), new Vector3(Math.Abs(s.x * size.x), Math.Abs(s.y * size.y), Math.Abs(s.z * size.z)));
		}
	}

	public class MeshRenderer : Renderer
	{
		public override Bounds bounds {
			get {
				TextMesh t = GetComponent<TextMesh>();
				if (t != null) return t.Bounds();
				MeshFilter f = GetComponent<MeshFilter>();
				if (f == null || f.sharedMesh == null) return base.bounds;
				return Scaled(f.sharedMesh.bounds.center, f.sharedMesh.bounds.size);
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		Sprite _sprite;
		Vector2? _size;
		public Color color = Color.white;
		public Sprite sprite { get { return _sprite; } set { _sprite = value; } }
		/// <summary>The drawn size in units; the sprite's own size unless set (sliced drawing).</summary>
		public Vector2 size {
			get { return _size ?? (_sprite == null ? Vector2.zero : new Vector2(_sprite.rect.width / _sprite.pixelsPerUnit, _sprite.rect.height / _sprite.pixelsPerUnit)); }
			set { _size = value; }
		}
		public override Bounds bounds { get { return Scaled(Vector3.zero, size); } }
	}

	public class ParticleSystemRenderer : Renderer
	{
		public Mesh mesh;
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds {
			get {
				if (vertices.Length == 0) return new Bounds();
				Vector3 min = vertices[0], max = vertices[0];
				foreach (Vector3 v in vertices) {
					min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
					max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
				}
				return new Bounds((min + max) / 2, max - min);
			}
		}
		/// <summary>The built-in cube: 24 vertices, four a face, one unit a side.</summary>
		public static Mesh Cube()
		{
			Vector3[] v = new Vector3[24];
			int[] corner = { 5, 4, 7, 6, 7, 6, 3, 2, 3, 2, 1, 0, 1, 5, 0, 4, 1, 3, 5, 7, 4, 6, 0, 2 };
			for (int i = 0; i < 24; i++) {
				int c = corner[i];
				v[i] = new Vector3((c & 1) == 0 ? 0.5f : -0.5f, (c & 2) == 0 ? -0.5f : 0.5f, (c & 4) == 0 ? -0.5f : 0.5f);
			}
			return new Mesh { name = "Cube", vertices = v, uv = new Vector2[24] };
		}
		internal Mesh Copy() { return new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), uv = (Vector2[])uv.Clone() }; }
	}

	public class MeshFilter : Component
	{
		Mesh _shared;
		bool _own;
		public Mesh sharedMesh { get { return _shared; } set { _shared = value; _own = false; } }
		public Mesh mesh {
			get { if (!_own && _shared != null) { _shared = _shared.Copy(); _own = true; } return _shared; }
			set { _shared = value; _own = true; }
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		Color[] Pixels { get { return pixels ?? (pixels = new Color[width * height]); } }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = c; }
		public Color GetPixel(int x, int y) { return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		/// <summary>
		/// Does nothing here; Unity uploads the pixel changes to the graphics card.
		/// </summary>
		public void Apply() {}
		internal Texture2D Copy()
		{
			Texture2D t = new Texture2D(width, height) { name = name };
			if (pixels != null) t.pixels = (Color[])pixels.Clone();
			return t;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		/// <summary>
		/// Always returns true without allocating anything.
		/// </summary>
		public bool Create() { return true; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public float pixelsPerUnit = 1;
		public Vector2[] uv;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			float w = texture.width, h = texture.height;
			return new Sprite {
				name = texture.name, texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit,
				uv = new[] { new Vector2(rect.x / w, (rect.y + rect.height) / h), new Vector2((rect.x + rect.width) / w, (rect.y + rect.height) / h),
					new Vector2(rect.x / w, rect.y / h), new Vector2((rect.x + rect.width) / w, rect.y / h) }
			};
		}
	}

	public class Font : Object
	{
		public Material material = new Material(Shader.Find("Font"));
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment;
		public Font font;
		public int fontSize;
		public float characterSize = 1;
		public FontStyle fontStyle;
		public bool richText = true;
		public float tabSize = 4;
		public float lineSpacing = 1;
		public float offsetZ;

		/// <summary>A line is fontSize x characterSize / 10 units high and a character half as wide;
		/// rich-text tags take no room.</summary>
		internal Bounds Bounds()
		{
			string s = richText ? Regex.Replace(text ?? "", "<[^>]*>", "") : text ?? "";
			string[] lines = s.Split('\n');
			float line = (fontSize == 0 ? 13 : fontSize) * characterSize / 10f;
			float w = lines.Max(l => l.Length) * line * 0.5f, h = lines.Length * line * lineSpacing;
			int a = (int)anchor;
			Vector3 c = new Vector3(w * (0.5f - a % 3 * 0.5f), -h * (0.5f - a / 3 * 0.5f), 0);
			Vector3 sc = transform.lossyScale;
			return new Bounds(transform.position + Vector3.Scale(sc, c), new Vector3(Math.Abs(w * sc.x), Math.Abs(h * sc.y), 0));
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// Plays nothing and leaves isPlaying unchanged.
		/// </summary>
		public void PlayOneShot(AudioClip c) {}
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5;
		public float fieldOfView = 60;
		public Rect rect = new Rect(0, 0, 1, 1);
		public Color backgroundColor;
		public RenderTexture targetTexture;
		public float aspect { get { return Screen.width * rect.width / (Screen.height * rect.height); } }

		public static Camera main {
			get { return Engine.All<Camera>().FirstOrDefault(c => c.tag == "MainCamera" && c.gameObject.activeInHierarchy); }
		}
		Vector2 ViewHalf { get { float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); return new Vector2(h * aspect, h); } }
		public Ray ScreenPointToRay(Vector3 p)
		{
			float u = (p.x - rect.x * Screen.width) / (rect.width * Screen.width) * 2 - 1;
			float v = (p.y - rect.y * Screen.height) / (rect.height * Screen.height) * 2 - 1;
			Vector2 half = ViewHalf;
			Vector3 side = transform.right * (u * half.x) + transform.up * (v * half.y);
			if (orthographic) return new Ray(transform.position + side, transform.forward);
			return new Ray(transform.position, transform.forward + side);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 half = ViewHalf;
			float d = orthographic ? 1 : l.z;
			float u = l.x / (d * half.x), v = l.y / (d * half.y);
			return new Vector3(((u + 1) / 2 * rect.width + rect.x) * Screen.width, ((v + 1) / 2 * rect.height + rect.y) * Screen.height, l.z);
		}
	}

	public class AnimationEvent {}

	public struct AnimatorStateInfo
	{
		internal string state;
		public bool IsName(string name) { return state == name; }
	}

	/// <summary>Bool parameters and speed. While bAttack is set, attack cycles of one second of
	/// animation time run and send OnHit to the object half-way through each.</summary>
	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public float speed = 1;
		float cycle = -1;
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool b; return bools.TryGetValue(name, out b) && b; }
		/// <summary>
		/// The layer argument is ignored. The state comes only from the attack cycle and bWalk,
		/// unlike Unity, which reads the controller's state on that layer.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			return new AnimatorStateInfo { state = cycle >= 0 ? "Attack" : GetBool("bWalk") ? "Walk" : "Idle" };
		}
		internal void Step()
		{
			if (!enabled || !gameObject.activeInHierarchy) return;
			if (cycle < 0) {
				if (!GetBool("bAttack")) return;
				cycle = 0;
			}
			float before = cycle;
			cycle += Time.deltaTime * speed;
			if (before < 0.5f && cycle >= 0.5f) gameObject.SendMessage("OnHit", new AnimationEvent());
			if (cycle >= 1) cycle = GetBool("bAttack") ? 0 : -1;
		}
	}
}
