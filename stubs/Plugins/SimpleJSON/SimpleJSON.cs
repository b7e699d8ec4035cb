// Stand-in for the SimpleJSON plug-in: a JSON parser and writer (JSON, JSONNode, JSONClass, JSONArray, JSONData).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string text) { return JSONNode.Parse(text); }
	}

	public class JSONNode : IEnumerable
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		// set on an empty object or array handed out for a missing key: it joins its parent on its first write
		internal JSONLazy Link;

		public virtual JSONNode this[string key] { get { return new JSONLazy(this, key); } set { Add(key, value); } }
		public virtual JSONNode this[int i] { get { return new JSONLazy(this, null); } set { Add(value); } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual void Add(string key, JSONNode item) { }
		public void Add(JSONNode item) { Add(null, item); }
		public virtual JSONNode Remove(string key) { return null; }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }
		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		/// <summary>
		/// AsInt goes through Num, so "2.7" gives 2 and "true" gives 1. SimpleJSON's AsInt uses
		/// int.TryParse and gives 0 for both.
		/// </summary>
		public int AsInt { get { return (int)Num(); } set { Put(new JSONData(value)); } }
		// takes the value of n in place (a missing key joins its parent)
		internal virtual void Put(JSONData n) { }
		public uint AsUInt { get { long l; return (uint)(long.TryParse(Value, NumberStyles.Integer, Inv, out l) ? l : (long)Num()); } }
		public short AsShort { get { return (short)AsInt; } }
		public float AsFloat { get { return (float)Num(); } }
		double Num()
		{
			double d; string v = Value;
			if (double.TryParse(v, NumberStyles.Float, Inv, out d)) return d;
			return v == "true" || v == "True" ? 1 : 0;
		}
		/// <summary>
		/// A number counts as true only when it is not zero, so "0" gives false here. SimpleJSON's
		/// AsBool gives true for any non-empty text that is not a bool.
		/// </summary>
		public bool AsBool
		{
			get
			{
				bool b; string v = Value; double d;
				if (bool.TryParse(v, out b)) return b;
				if (double.TryParse(v, NumberStyles.Float, Inv, out d)) return d != 0;
				return v != "";
			}
		}

		internal virtual IEnumerator Items() { yield break; }
		public IEnumerator GetEnumerator() { return Items(); }

		internal virtual void Write(StringBuilder sb) { sb.Append("null"); }
		public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

		/// <summary>
		/// The Base64 text here holds the JSON text in UTF-8. SimpleJSON's SaveToBase64 and
		/// LoadFromBase64 use its binary stream form instead, so neither can read the other's data.
		/// </summary>
		public string SaveToBase64() { return Convert.ToBase64String(Encoding.UTF8.GetBytes(ToString())); }
		public static JSONNode LoadFromBase64(string s) { return Parse(Encoding.UTF8.GetString(Convert.FromBase64String(s))); }

		public static implicit operator JSONNode(string s) { return s == null ? null : new JSONData(s); }
		// an object or array given where text is wanted is its JSON text (CommandManager parses its sent packets back so)
		public static implicit operator string(JSONNode n) { return ReferenceEquals(n, null) ? null : n is JSONClass || n is JSONArray ? n.ToString() : n.Value; }

		// what a parent stores: a missing node becomes a JSON null; an empty object from a missing key is no longer tied to it
		internal static JSONNode Own(JSONNode n)
		{
			if (IsNull(n)) return new JSONData("", 'z');
			n.Link = null;
			return n;
		}
		// a missing key (and a JSON null) equals null, as the game's checks expect
		static bool IsNull(object o) { return o == null || o is JSONLazy || (o is JSONData d && d.Kind == 'z'); }
		public static bool operator ==(JSONNode a, object b) { return ReferenceEquals(a, b) || (IsNull(a) && IsNull(b)); }
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object o) { return this == o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal static void Quote(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		// Parses JSON text: text that is no object or array (empty, an error page) gives null, a malformed object or array throws.
		public static JSONNode Parse(string text)
		{
			int p = 0;
			if (text == null) return null;
			Skip(text, ref p);
			if (p >= text.Length || (text[p] != '{' && text[p] != '[')) return null;
			JSONNode n = ParseValue(text, ref p);
			Skip(text, ref p);
			if (p < text.Length) throw Fail(text, p);
			return n;
		}

		static Exception Fail(string t, int p) { return new FormatException("JSON Parse: unexpected text at " + p + " in: " + (t.Length > 200 ? t.Substring(0, 200) : t)); }
		static void Skip(string t, ref int p) { while (p < t.Length && char.IsWhiteSpace(t[p])) p++; }

		static JSONNode ParseValue(string t, ref int p)
		{
			Skip(t, ref p);
			if (p >= t.Length) throw Fail(t, p);
			char c = t[p];
			if (c == '{')
			{
				var o = new JSONClass();
				p++; Skip(t, ref p);
				if (p < t.Length && t[p] == '}') { p++; return o; }
				while (true)
				{
					Skip(t, ref p);
					if (p >= t.Length || t[p] != '"') throw Fail(t, p);
					string k = ParseString(t, ref p);
					Skip(t, ref p);
					if (p >= t.Length || t[p++] != ':') throw Fail(t, p);
					o.Add(k, ParseValue(t, ref p));
					Skip(t, ref p);
					if (p < t.Length && t[p] == ',') { p++; continue; }
					if (p < t.Length && t[p] == '}') { p++; return o; }
					throw Fail(t, p);
				}
			}
			if (c == '[')
			{
				var a = new JSONArray();
				p++; Skip(t, ref p);
				if (p < t.Length && t[p] == ']') { p++; return a; }
				while (true)
				{
					a.Add(ParseValue(t, ref p));
					Skip(t, ref p);
					if (p < t.Length && t[p] == ',') { p++; continue; }
					if (p < t.Length && t[p] == ']') { p++; return a; }
					throw Fail(t, p);
				}
			}
			if (c == '"') return new JSONData(ParseString(t, ref p));
			int s = p;
			while (p < t.Length && (char.IsLetterOrDigit(t[p]) || t[p] == '-' || t[p] == '+' || t[p] == '.')) p++;
			string w = t.Substring(s, p - s);
			double d;
			if (w == "true" || w == "false") return new JSONData(w, 'b');
			if (w == "null") return new JSONData("", 'z');
			if (w.Length > 0 && (char.IsDigit(w[0]) || w[0] == '-') && char.IsDigit(w[w.Length - 1]) && double.TryParse(w, NumberStyles.Float, Inv, out d)) return new JSONData(w, 'n');
			throw Fail(t, s);
		}

		static string ParseString(string t, ref int p)
		{
			var sb = new StringBuilder();
			p++;
			while (true)
			{
				if (p >= t.Length) throw Fail(t, p);
				char c = t[p++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (p >= t.Length) throw Fail(t, p);
				c = t[p++];
				switch (c)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (p + 4 > t.Length) throw Fail(t, p);
						sb.Append((char)int.Parse(t.Substring(p, 4), NumberStyles.HexNumber)); p += 4; break;
					default: sb.Append(c); break;
				}
			}
		}
	}

	// What reading a missing key or index gives: empty, equal to null; writing through it adds it to its parent.
	internal class JSONLazy : JSONNode
	{
		readonly JSONNode _parent;
		readonly string _key;
		internal JSONLazy(JSONNode parent, string key) { _parent = parent; _key = key; }

		internal void Set(JSONNode n) { _parent[_key] = n; }
		JSONNode Join(JSONNode n) { Set(n); return n; }
		public override JSONNode this[string key] { get { return new JSONLazy(this, key); } set { Join(new JSONClass())[key] = value; } }
		public override JSONNode this[int i] { get { return new JSONLazy(this, null); } set { Join(new JSONArray()).Add(value); } }
		public override void Add(string key, JSONNode item)
		{
			if (key == null) Join(new JSONArray()).Add(item); else Join(new JSONClass()).Add(key, item);
		}
		/// <summary>
		/// Reading a missing node gives "", and so does the string conversion. In SimpleJSON the
		/// conversion gives null for a missing node, because it tests the node against null first.
		/// </summary>
		public override string Value { get { return ""; } set { Set(new JSONData(value)); } }
		internal override void Put(JSONData n) { Set(n); }
		public override JSONClass AsObject { get { return new JSONClass { Link = this }; } }
		public override JSONArray AsArray { get { return new JSONArray { Link = this }; } }
		internal override void Write(StringBuilder sb) { }
	}

	public class JSONClass : JSONNode
	{
		readonly Dictionary<string, JSONNode> _d = new Dictionary<string, JSONNode>();

		/// <summary>
		/// Only string keys index an object here: n[0] on it gives an empty missing node.
		/// SimpleJSON's JSONClass instead returns its entry at that position, or null when the
		/// index is out of range.
		/// </summary>
		public override JSONNode this[string key]
		{
			get { JSONNode n; return _d.TryGetValue(key, out n) ? n : new JSONLazy(this, key); }
			set { Add(key, value); }
		}

		public override int Count { get { return _d.Count; } }
		public Dictionary<string, JSONNode>.KeyCollection Keys { get { return _d.Keys; } }
		public bool ContainsKey(string key) { return _d.ContainsKey(key); }

		public override void Add(string key, JSONNode item)
		{
			if (Link is object) { var l = Link; Link = null; l.Set(this); }
			item = Own(item);
			// An empty key is stored as "" here. SimpleJSON's JSONClass gives an empty key a new
			// Guid key, just as it does for null.
			_d[key ?? Guid.NewGuid().ToString()] = item;
		}
		public override JSONNode Remove(string key)
		{
			JSONNode n;
			if (!_d.TryGetValue(key, out n)) return null;
			_d.Remove(key);
			return n;
		}
		public new IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() { return _d.GetEnumerator(); }
		internal override IEnumerator Items() { return GetEnumerator(); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			bool first = true;
			foreach (var kv in _d)
			{
				if (!first) sb.Append(',');
				first = false;
				Quote(sb, kv.Key);
				sb.Append(':');
				kv.Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> _l = new List<JSONNode>();

		public override JSONNode this[int i]
		{
			get { return i >= 0 && i < _l.Count ? _l[i] : new JSONLazy(this, null); }
			set { if (i >= 0 && i < _l.Count) _l[i] = Own(value); else Add(value); }
		}
		public override int Count { get { return _l.Count; } }
		public override void Add(string key, JSONNode item)
		{
			if (Link is object) { var l = Link; Link = null; l.Set(this); }
			item = Own(item);
			_l.Add(item);
		}
		public bool Contains(string v) { return _l.Exists(n => n.Value == v); }
		public new IEnumerator<JSONNode> GetEnumerator() { return _l.GetEnumerator(); }
		internal override IEnumerator Items() { return GetEnumerator(); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < _l.Count; i++)
			{
				if (i > 0) sb.Append(',');
				_l[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	// A string, number, bool or null value. Kind: 's' string, 'n' number, 'b' bool, 'z' null.
	public class JSONData : JSONNode
	{
		string _v;
		internal char Kind;

		internal JSONData(string v, char kind) { _v = v; Kind = kind; }
		public JSONData(string v) : this(v ?? "", v == null ? 'z' : 's') { }
		public JSONData(int v) : this(v.ToString(CultureInfo.InvariantCulture), 'n') { }
		public JSONData(long v) : this(v.ToString(CultureInfo.InvariantCulture), 'n') { }
		public JSONData(float v) : this(Num(v), 'n') { }
		public JSONData(double v) : this(Num(v), 'n') { }
		public JSONData(bool v) : this(v ? "true" : "false", 'b') { }

		static string Num(double v) { return double.IsNaN(v) || double.IsInfinity(v) ? "0" : v.ToString("R", CultureInfo.InvariantCulture); }
		static string Num(float v) { return float.IsNaN(v) || float.IsInfinity(v) ? "0" : v.ToString("R", CultureInfo.InvariantCulture); }

		public override string Value { get { return _v; } set { _v = value ?? ""; Kind = value == null ? 'z' : 's'; } }
		internal override void Put(JSONData n) { _v = n._v; Kind = n.Kind; }

		internal override void Write(StringBuilder sb)
		{
			// Numbers, bools and null are written bare here. SimpleJSON's JSONData writes every
			// value as a quoted string.
			if (Kind == 's') Quote(sb, _v); else sb.Append(Kind == 'z' ? "null" : _v);
		}
	}
}
