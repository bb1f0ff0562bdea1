// Stand-in for the game engine (UnityEngine): objects, game objects, components and the hierarchy.
// Only the members the game calls, with the engine's meaning; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name;
		public virtual string name { get { return _name; } set { _name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// This gives the bare name, whereas Unity appends the object's type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t)
		{
			if (IsNull(o)) return;
			Engine.destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}
		public static void DestroyImmediate(Object o)
		{
			if (IsNull(o)) return;
			GameObject go = o as GameObject;
			if (go != null) go.DestroyTree();
			else if (o is Component) ((Component)o).DestroyComponent();
			else o.destroyed = true;
		}
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o is Component ? ((Component)o).gameObject : o as GameObject;
			// This marks the root of the hierarchy as kept even when it is called on a child.
			// Unity applies DontDestroyOnLoad only to root objects and only warns for a child.
			if (go != null) go.transform.root.gameObject.keep = true;
		}
		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject;
			if (go != null) {
				// Only game objects that carry a prefab node, and textures, can be cloned here,
				// and anything else throws NotSupportedException. Unity clones any object,
				// including scene objects.
				if (go.prefab == null) throw new NotSupportedException("only prefabs and textures are instantiated");
				GameObject copy = Layout.Build(go.prefab);
				copy.name = go.name + "(Clone)";
				return copy;
			}
			Texture2D tex = original as Texture2D;
			if (tex != null) return tex.Copy();
			throw new NotSupportedException("Instantiate " + original);
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return GameObject.all.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
		}
		public static Object FindObjectOfType(Type t)
		{
			// Only components are searched, so asking for GameObject gives null. Unity can find
			// game objects too.
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (t.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public sealed class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		static Dictionary<string, List<GameObject>> byName = new Dictionary<string, List<GameObject>>();
		internal List<Component> components = new List<Component>();
		internal Layout.Node prefab;
		internal bool keep;
		bool _active = true;
		Transform _transform;
		/// <summary>
		/// Any string is accepted here, while Unity throws when a tag that is not defined is set.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") {}
		public GameObject(string name)
		{
			_transform = new Transform();
			Attach(_transform);
			this.name = name;
			all.Add(this);
		}
		internal GameObject(Layout.Node asset)
		{
			prefab = asset;
			base.name = asset.name;
		}

		public override string name {
			get { return base.name; }
			set {
				if (prefab == null) {
					if (base.name != null) byName[base.name].Remove(this);
					if (!byName.ContainsKey(value)) byName[value] = new List<GameObject>();
					byName[value].Add(this);
				}
				base.name = value;
			}
		}
		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy {
			get { return prefab == null && _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			_active = value;
			if (value && activeInHierarchy) Engine.AwakeTree(this);
		}

		void Attach(Component c)
		{
			c._go = this;
			components.Add(c);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t);
			Attach(c);
			if (c is TextMesh && GetComponent<MeshRenderer>() == null) AddComponent<MeshRenderer>();
			if (c is ParticleSystem && GetComponent<ParticleSystemRenderer>() == null) AddComponent<ParticleSystemRenderer>();
			if (!Layout.building && activeInHierarchy) Engine.Awake(c);
			return c;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T && !c.destroyed) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(Type t)
		{
			foreach (Component c in components)
				if (t.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>()
		{
			T[] a = GetComponentsInChildren<T>();
			return a.Length > 0 ? a[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}
		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components) if (c is T && !c.destroyed) list.Add((T)(object)c);
			foreach (Transform t in transform.children.ToArray()) t.gameObject.Collect(list, includeInactive);
		}

		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Engine.Call(c, methodName, value);
		}

		public static GameObject Find(string name)
		{
			List<GameObject> list;
			if (byName.TryGetValue(name, out list))
				foreach (GameObject go in list)
					if (go.activeInHierarchy) return go;
			if (name.Contains("/")) {
				string[] path = name.Trim('/').Split('/');
				if (byName.TryGetValue(path[path.Length - 1], out list))
					foreach (GameObject go in list) {
						Transform t = go.transform;
						int i = path.Length - 1;
						while (i > 0 && t.parent != null && t.parent.name == path[i - 1]) { t = t.parent; i--; }
						if (i == 0 && go.activeInHierarchy) return go;
					}
			}
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined just yields an empty array here, while Unity throws for
			// it.
			return all.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			// Every primitive type gets the cube mesh and a BoxCollider here. In Unity each type
			// gets its own mesh, and a sphere or capsule gets a matching collider.
			go.AddComponent<MeshFilter>().sharedMesh = Mesh.Cube();
			go.AddComponent<MeshRenderer>();
			go.AddComponent<BoxCollider>();
			return go;
		}

		internal void DestroyTree()
		{
			if (destroyed) return;
			foreach (Transform t in transform.children.ToArray()) t.gameObject.DestroyTree();
			foreach (Component c in components.ToArray()) c.DestroyComponent();
			if (transform.parent != null) transform.parent.children.Remove(transform);
			destroyed = true;
			all.Remove(this);
			byName[name].Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject _go;
		internal bool awoken, started;
		public GameObject gameObject { get { return _go; } }
		public Transform transform { get { return _go.transform; } }
		public override string name { get { return _go.name; } set { if (_go != null) _go.name = value; } }
		public string tag { get { return _go.tag; } set { _go.tag = value; } }
		public T GetComponent<T>() { return _go.GetComponent<T>(); }
		public Component GetComponent(Type t) { return _go.GetComponent(t); }
		public T[] GetComponents<T>() { return _go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null) { _go.SendMessage(methodName, value); }

		internal void DestroyComponent()
		{
			if (destroyed) return;
			if (awoken && this is MonoBehaviour) Engine.Call(this, "OnDestroy", null);
			destroyed = true;
			_go.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, time = Time.time + time });
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return _parent; }
			set {
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				if (_parent != null) _parent.children.Remove(this);
				_parent = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
				if (value != null && gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
			}
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }
		public void Translate(Vector3 v) { position += rotation * v; }

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/')) {
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}
}
