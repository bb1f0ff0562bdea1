// Stand-in for the game engine (UnityEngine): the Resources folder. Layouts stand for the engine's
// scenes and prefabs, text files are TextAssets, and art that is not there loads as a blank
// placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes;
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
	}

	public static class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
		static readonly string[] textEndings = { ".csv", ".json", ".bytes" };

		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			Object o;
			if (cache.TryGetValue((path, type), out o)) return o;
			string file = Path.Combine(root, path);
			if ((type == null || type == typeof(GameObject)) && File.Exists(file + ".txt"))
				o = new GameObject(Layout.Get(path));
			else if (type == null || type == typeof(TextAsset)) {
				string text = textEndings.Select(e => file + e).FirstOrDefault(File.Exists);
				if (text != null) o = new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(text) };
			}
			if (o == null) o = Placeholder(path, type ?? typeof(Texture2D));
			cache[(path, type)] = o;
			return o;
		}

		static Object Placeholder(string path, Type type)
		{
			string name = Path.GetFileName(path);
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(128, 128) { name = name };
			if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(16, 16) { name = name }, new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 1);
			if (type == typeof(Font)) return new Font { name = name };
			if (type == typeof(AudioClip)) return new AudioClip { name = name };
			if (type == typeof(Material)) return new Material(Shader.Find("Diffuse")) { name = name };
			return null;
		}
	}

	/// <summary>
	/// Reads the layout files under Resources that stand for scenes and prefabs (path.txt):
	///   one object a line, two spaces of indent a level, the first line the root:
	///   name [Component ...] [member=value ...]
	/// The name is a word or "quoted text". A component is a type name (engine or game).
	/// member=value sets a field or property of the last component named before it on that line,
	/// before any Awake; pos, rot (euler angles), scale (local), tag, layer and active set the
	/// object itself. Values: numbers, true/false, "text" (\n is a new line), x,y,z vectors,
	/// r,g,b,a colours, x,y,w,h rectangles, enum names, Cube (the built-in mesh), and @path:
	/// another object of the same file by its name or its a/b path, given as a GameObject or as
	/// the member's component type. Lines starting with # are comments.
	/// </summary>
	public static class Layout
	{
		public class Node
		{
			public string name, file;
			public int line;
			public List<string> components = new List<string>();
			public List<(int component, string member, string value)> members = new List<(int, string, string)>();
			public List<Node> children = new List<Node>();
		}

		internal static bool building;
		static Dictionary<string, Node> layouts = new Dictionary<string, Node>();
		static Dictionary<string, Type> types = new Dictionary<string, Type>();

		public static Node Get(string path)
		{
			Node n;
			if (!layouts.TryGetValue(path, out n)) layouts[path] = n = Parse(path, File.ReadAllLines(Path.Combine(Resources.root, path + ".txt")));
			return n;
		}

		static Node Parse(string file, string[] lines)
		{
			List<Node> stack = new List<Node>();
			for (int i = 0; i < lines.Length; i++) {
				string l = lines[i];
				if (l.Trim().Length == 0 || l.TrimStart().StartsWith("#")) continue;
				int depth = (l.Length - l.TrimStart(' ').Length) / 2;
				List<string> tokens = Tokens(l.Trim());
				Node n = new Node { name = Unquote(tokens[0]), file = file, line = i + 1 };
				foreach (string t in tokens.Skip(1)) {
					int eq = t.IndexOf('=');
					if (eq < 0) n.components.Add(t);
					else n.members.Add((n.components.Count - 1, t.Substring(0, eq), t.Substring(eq + 1)));
				}
				if (depth > stack.Count || (depth == 0 && stack.Count > 0)) throw new FormatException(file + ":" + (i + 1) + ": bad indent");
				stack.RemoveRange(depth, stack.Count - depth);
				if (depth > 0) stack[depth - 1].children.Add(n);
				stack.Add(n);
			}
			return stack[0];
		}

		static List<string> Tokens(string l)
		{
			List<string> list = new List<string>();
			StringBuilder sb = new StringBuilder();
			bool quote = false;
			for (int i = 0; i < l.Length; i++) {
				char c = l[i];
				if (c == '\\' && quote && i + 1 < l.Length) { sb.Append(c).Append(l[++i]); continue; }
				if (c == '"') quote = !quote;
				if (c == ' ' && !quote) {
					if (sb.Length > 0) list.Add(sb.ToString());
					sb.Clear();
				} else sb.Append(c);
			}
			if (sb.Length > 0) list.Add(sb.ToString());
			return list;
		}

		static string Unquote(string s)
		{
			if (s.Length < 2 || s[0] != '"') return s;
			return s.Substring(1, s.Length - 2).Replace("\\n", "\n").Replace("\\\"", "\"").Replace("\\\\", "\\");
		}

		/// <summary>Makes the objects of a layout, sets their members, then wakes them.</summary>
		public static GameObject Build(Node root)
		{
			building = true;
			List<(Node, GameObject, Component[])> made = new List<(Node, GameObject, Component[])>();
			GameObject go;
			try {
				go = Make(root, null, made);
				foreach (var (n, o, comps) in made) {
					foreach (var m in n.members) {
						try {
							if (m.component < 0 || m.member == "pos" || m.member == "rot" || m.member == "scale" || m.member == "tag" || m.member == "layer" || m.member == "active")
								SetObject(o, m.member, m.value);
							else Set(comps[m.component], m.member, m.value, made);
						} catch (Exception e) {
							throw new FormatException(n.file + ":" + n.line + ": " + m.member + "=" + m.value + ": " + e.Message, e);
						}
					}
				}
			} finally {
				building = false;
			}
			Engine.AwakeTree(go);
			return go;
		}

		static GameObject Make(Node n, GameObject parent, List<(Node, GameObject, Component[])> made)
		{
			GameObject go = new GameObject(n.name);
			if (parent != null) go.transform.parent = parent.transform;
			made.Add((n, go, n.components.Select(c => go.AddComponent(Type(c, n))).ToArray()));
			foreach (Node child in n.children) Make(child, go, made);
			return go;
		}

		static Type Type(string name, Node n)
		{
			Type t;
			if (!types.TryGetValue(name, out t)) {
				t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
					.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x) && (x.Namespace == null || x.Namespace == "UnityEngine" || x.Namespace == "Pelvato"));
				if (t == null) throw new FormatException(n.file + ":" + n.line + ": no component " + name);
				types[name] = t;
			}
			return t;
		}

		static void SetObject(GameObject o, string member, string value)
		{
			switch (member) {
			case "pos": o.transform.localPosition = (Vector3)Convert(typeof(Vector3), value, null); break;
			case "rot": o.transform.localRotation = Quaternion.Euler((Vector3)Convert(typeof(Vector3), value, null)); break;
			case "scale": o.transform.localScale = (Vector3)Convert(typeof(Vector3), value, null); break;
			case "tag": o.tag = Unquote(value); break;
			case "layer": o.layer = int.Parse(value); break;
			case "active": o.SetActive(bool.Parse(value)); break;
			default: throw new FormatException("no object member " + member);
			}
		}

		static void Set(Component c, string member, string value, List<(Node, GameObject, Component[])> made)
		{
			for (Type t = c.GetType(); t != null; t = t.BaseType) {
				const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				FieldInfo fi = t.GetField(member, f);
				if (fi != null) { fi.SetValue(c, Convert(fi.FieldType, value, made)); return; }
				PropertyInfo pi = t.GetProperty(member, f);
				if (pi != null && pi.CanWrite) { pi.SetValue(c, Convert(pi.PropertyType, value, made)); return; }
			}
			throw new FormatException("no member " + member + " in " + c.GetType().Name);
		}

		static object Convert(Type type, string v, List<(Node, GameObject, Component[])> made)
		{
			if (v.StartsWith("@")) {
				string[] path = v.Substring(1).Split('/');
				GameObject go = made.Select(m => m.Item2).FirstOrDefault(o => {
					Transform t = o.transform;
					for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
						if (t == null || t.name != path[i]) return false;
					return true;
				});
				if (go == null) throw new FormatException("no object " + v);
				return type == typeof(GameObject) ? (object)go : go.GetComponent(type);
			}
			if (type == typeof(string)) return Unquote(v);
			if (type == typeof(float)) return float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
			if (type == typeof(int)) return int.Parse(v);
			if (type == typeof(bool)) return bool.Parse(v);
			if (type.IsEnum) return Enum.Parse(type, v);
			if (type == typeof(Mesh) && v == "Cube") return Mesh.Cube();
			float[] n = v.Split(',').Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
			if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
			if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
			if (type == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
			throw new FormatException("no value of type " + type.Name);
		}
	}
}
