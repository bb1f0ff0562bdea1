// Stand-in for the SimpleJSON library: JSON nodes (objects, arrays, values) with the members the game
// calls. Reading a missing key gives a node that equals null and joins its parent once it is set.
// Files are written and read as JSON text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[string key] { get { return null; } set {} }
		public virtual JSONNode this[int index] { get { return null; } set {} }
		public virtual string Value { get { return ""; } set {} }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
		public virtual void Add(JSONNode item) { Add(null, item); }
		public virtual void Add(string key, JSONNode item) {}
		public virtual JSONNode Remove(string key) { return null; }

		public int AsInt { get { int i; int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i); return i; } set { Set(value.ToString(CultureInfo.InvariantCulture), false); } }
		public float AsFloat { get { float f; float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f); return f; } set { Set(value.ToString("R", CultureInfo.InvariantCulture), false); } }
		public bool AsBool { get { bool b; return bool.TryParse(Value, out b) ? b : AsInt != 0; } set { Set(value ? "true" : "false", false); } }
		protected virtual void Set(string v, bool quoted) { Value = v; }

		public static implicit operator JSONNode(string s) { return s == null ? null : new JSONData(s, true); }
		public static implicit operator JSONNode(int i) { return new JSONData(i.ToString(CultureInfo.InvariantCulture), false); }
		public static implicit operator JSONNode(float f) { return new JSONData(f.ToString("R", CultureInfo.InvariantCulture), false); }
		public static implicit operator JSONNode(bool b) { return new JSONData(b ? "true" : "false", false); }
		public static implicit operator string(JSONNode n) { return n == null ? null : n.Value; }
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null) return ReferenceEquals(a, null) || a is JSONLazyCreator;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object o) { return this == o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { StringBuilder sb = new StringBuilder(); Write(sb); return sb.ToString(); }
		internal virtual void Write(StringBuilder sb) {}
		internal static void Quote(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s) {
				if (c == '"' || c == '\\') sb.Append('\\').Append(c);
				else if (c == '\n') sb.Append("\\n");
				else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
				else sb.Append(c);
			}
			sb.Append('"');
		}

		/// <summary>
		/// This stub writes and reads plain JSON text and does not create the folder first, unlike
		/// SimpleJSON, whose SaveToFile creates the folder and writes its own binary form, which
		/// LoadFromFile reads back.
		/// </summary>
		public void SaveToFile(string fileName) { File.WriteAllText(fileName, ToString()); }
		public static JSONNode LoadFromFile(string fileName) { return Parse(File.ReadAllText(fileName)); }

		public static JSONNode Parse(string json)
		{
			int i = 0;
			JSONNode n = Read(json, ref i);
			return n;
		}
		static void Skip(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }
		static JSONNode Read(string s, ref int i)
		{
			Skip(s, ref i);
			if (s[i] == '{') {
				JSONClass c = new JSONClass();
				i++;
				for (Skip(s, ref i); s[i] != '}'; Skip(s, ref i)) {
					string key = ReadString(s, ref i);
					Skip(s, ref i);
					i++;
					c.Add(key, Read(s, ref i));
					Skip(s, ref i);
					if (s[i] == ',') i++;
				}
				i++;
				return c;
			}
			if (s[i] == '[') {
				JSONArray a = new JSONArray();
				i++;
				for (Skip(s, ref i); s[i] != ']'; Skip(s, ref i)) {
					a.Add(Read(s, ref i));
					Skip(s, ref i);
					if (s[i] == ',') i++;
				}
				i++;
				return a;
			}
			if (s[i] == '"') return new JSONData(ReadString(s, ref i), true);
			int start = i;
			while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) i++;
			return new JSONData(s.Substring(start, i - start), false);
		}
		static string ReadString(string s, ref int i)
		{
			StringBuilder sb = new StringBuilder();
			for (i++; s[i] != '"'; i++) {
				if (s[i] != '\\') { sb.Append(s[i]); continue; }
				char c = s[++i];
				if (c == 'n') sb.Append('\n');
				else if (c == 'u') { sb.Append((char)Convert.ToInt32(s.Substring(i + 1, 4), 16)); i += 4; }
				else sb.Append(c);
			}
			i++;
			return sb.ToString();
		}
	}

	public class JSONClass : JSONNode
	{
		List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();
		public override JSONNode this[string key] {
			get {
				int i = items.FindIndex(p => p.Key == key);
				return i < 0 ? new JSONLazyCreator(this, key) : items[i].Value;
			}
			set {
				int i = items.FindIndex(p => p.Key == key);
				if (i < 0) items.Add(new KeyValuePair<string, JSONNode>(key, value));
				else items[i] = new KeyValuePair<string, JSONNode>(key, value);
			}
		}
		public override int Count { get { return items.Count; } }
		public override IEnumerable<JSONNode> Childs { get { return items.Select(p => p.Value).ToList(); } }
		public override void Add(string key, JSONNode item)
		{
			if (key == null) items.Add(new KeyValuePair<string, JSONNode>(null, item));
			else this[key] = item;
		}
		public override JSONNode Remove(string key)
		{
			int i = items.FindIndex(p => p.Key == key);
			if (i < 0) return null;
			JSONNode n = items[i].Value;
			items.RemoveAt(i);
			return n;
		}
		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < items.Count; i++) {
				if (i > 0) sb.Append(',');
				Quote(sb, items[i].Key ?? i.ToString());
				sb.Append(':');
				items[i].Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	public class JSONArray : JSONNode
	{
		List<JSONNode> items = new List<JSONNode>();
		/// <summary>
		/// An index outside the list throws here, unlike SimpleJSON, whose getter then gives a lazy
		/// node that equals null and whose setter appends the value.
		/// </summary>
		public override JSONNode this[int index] { get { return items[index]; } set { items[index] = value; } }
		public override int Count { get { return items.Count; } }
		public override IEnumerable<JSONNode> Childs { get { return items.ToList(); } }
		public override void Add(string key, JSONNode item) { items.Add(item); }
		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < items.Count; i++) {
				if (i > 0) sb.Append(',');
				items[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	public class JSONData : JSONNode
	{
		string value;
		bool quoted;
		public JSONData(string value, bool quoted) { this.value = value; this.quoted = quoted; }
		public override string Value { get { return value; } set { this.value = value; quoted = true; } }
		protected override void Set(string v, bool q) { value = v; quoted = q; }
		internal override void Write(StringBuilder sb) { if (quoted) Quote(sb, value); else sb.Append(value); }
	}

	/// <summary>A missing key: equals null, reads as empty, and joins its parent when set or added to.</summary>
	class JSONLazyCreator : JSONNode
	{
		JSONNode parent;
		string key;
		public JSONLazyCreator(JSONNode parent, string key) { this.parent = parent; this.key = key; }
		JSONNode Make(JSONNode n) { parent[key] = n; return n; }
		public override string Value { get { return ""; } set { Make(new JSONData(value, true)); } }
		protected override void Set(string v, bool q) { Make(new JSONData(v, q)); }
		public override JSONNode this[string k] { get { return new JSONLazyCreator(this, k); } set { Make(new JSONClass())[k] = value; } }
		public override void Add(string k, JSONNode item) { Make(k == null ? (JSONNode)new JSONArray() : new JSONClass()).Add(k, item); }
		internal override void Write(StringBuilder sb) { sb.Append("null"); }
	}
}
