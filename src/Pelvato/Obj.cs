using UnityEngine;
using Pelvato;

/// <summary>
/// Base of every framework object. x, y and z are the world position, which is the UI position
/// under the UI camera; width and height come from the renderer, and left, right, top and bottom
/// from those and the anchor. An object is hidden while it or any Obj above it is hidden.
/// </summary>
public class Obj : MonoBehaviour
{
	public static Scene scene = null;
	static Camera _mainCamera = null;

	/// <summary>
	/// The UI camera, the object named "UICamera"; g.camera follows it.
	/// </summary>
	public static Camera mainCamera {
		get {
			if (_mainCamera == null) {
				GameObject go = GameObject.Find("UICamera");
				if (go != null) _mainCamera = go.GetComponent<Camera>();
				g.camera = _mainCamera;
			}
			return _mainCamera;
		}
	}

	public TextAnchor __anchor = TextAnchor.MiddleCenter;
	bool _bHide = false;

	public virtual TextAnchor anchor {
		get { return __anchor; }
		set { __anchor = value; }
	}

	public float x {
		get { return transform.position.x; }
		set { Vector3 p = transform.position; p.x = value; transform.position = p; }
	}
	public float y {
		get { return transform.position.y; }
		set { Vector3 p = transform.position; p.y = value; transform.position = p; }
	}
	public virtual float z {
		get { return transform.position.z; }
		set { Vector3 p = transform.position; p.z = value; transform.position = p; }
	}

	public virtual float width {
		get { Renderer r = GetComponent<Renderer>(); return r ? r.bounds.size.x : 0; }
	}
	public virtual float height {
		get { Renderer r = GetComponent<Renderer>(); return r ? r.bounds.size.y : 0; }
	}
	public float left { get { return x - width * ((int)anchor % 3) * 0.5f; } }
	public float right { get { return left + width; } }
	public float top { get { return y + height * ((int)anchor / 3) * 0.5f; } }
	public float bottom { get { return top - height; } }

	/// <summary>
	/// Hidden objects draw nothing and take no input; the renderers under this one follow.
	/// </summary>
	public virtual bool bHide {
		get {
			if (_bHide || !gameObject.activeInHierarchy) return true;
			for (Transform p = transform.parent; p != null; p = p.parent) {
				Obj o = p.GetComponent<Obj>();
				if (o != null) return o.bHide;
			}
			return false;
		}
		set {
			_bHide = value;
			foreach (Renderer r in GetComponentsInChildren<Renderer>(true)) {
				Obj o = r.GetComponent<Obj>();
				for (Transform p = r.transform; o == null && p.parent != null; p = p.parent)
					o = p.parent.GetComponent<Obj>();
				r.enabled = !o.bHide;
			}
		}
	}

	public virtual Color color {
		get {
			SpriteRenderer s = GetComponent<SpriteRenderer>();
			if (s != null) return s.color;
			Renderer r = GetComponent<Renderer>();
			return r != null ? r.material.color : Color.white;
		}
		set {
			SpriteRenderer s = GetComponent<SpriteRenderer>();
			Renderer r = GetComponent<Renderer>();
			if (s != null) s.color = value;
			else if (r != null) r.material.color = value;
		}
	}

	public void SetColor(Color c) { color = c; }
	public void SetPos(float _x, float _y) { SetPos(_x, _y, z); }
	public void SetPos(float _x, float _y, float _z) { transform.position = new Vector3(_x, _y, _z); }
	public void SetScale(float s) { SetScale(s, s, s); }
	public void SetScale(float sx, float sy, float sz) { transform.localScale = new Vector3(sx, sy, sz); }
	public void SetRotate(float angle) { transform.localRotation = Quaternion.Euler(0, 0, angle); }

	/// <summary>
	/// The first object of that name under this one, at any depth.
	/// </summary>
	public GameObject GetChild(string name) { return FindIn(transform, name); }
	static GameObject FindIn(Transform parent, string name)
	{
		foreach (Transform t in parent) {
			if (t.name == name) return t.gameObject;
			GameObject go = FindIn(t, name);
			if (go != null) return go;
		}
		return null;
	}
	public T GetChild<T>(string name) where T : Component
	{
		GameObject go = GetChild(name);
		return go != null ? go.GetComponent<T>() : null;
	}
	public T GetChild<T>() where T : Component
	{
		foreach (T c in GetComponentsInChildren<T>(true))
			if (c.gameObject != gameObject) return c;
		return null;
	}
	public GameObject[] GetChildAll()
	{
		GameObject[] a = new GameObject[transform.childCount];
		for (int i = 0; i < a.Length; i++) a[i] = transform.GetChild(i).gameObject;
		return a;
	}
	public void AddChild(Component child)
	{
		child.transform.parent = transform;
	}

	public void AddTween(params Tween[] tween) { gameObject.AddTween(tween); }
	public void KillTween()
	{
		TweenRunner r = GetComponent<TweenRunner>();
		if (r != null) r.Kill();
	}

	public virtual void OnAwake() {}
	public virtual void OnStart() {}
	void Awake() { OnAwake(); }
	void Start() { OnStart(); }

	public static GameObject Load(string path) { return (GameObject)Instantiate(Resources.Load(path)); }
	public static T Load<T>(string path) where T : Component { return Load(path).GetComponent<T>(); }
	public static GameObject Find(string name) { return GameObject.Find(name); }
	public static T Find<T>(string name) where T : Component
	{
		GameObject go = GameObject.Find(name);
		return go != null ? go.GetComponent<T>() : null;
	}

	public static implicit operator GameObject(Obj o) { return o == null ? null : o.gameObject; }
	public static explicit operator Obj(GameObject go) { return go == null ? null : go.GetComponent<Obj>(); }
}
