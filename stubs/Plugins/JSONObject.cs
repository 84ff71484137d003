// Stand-in for the Unity JSONObject plug-in class: a JSON tree with its parser and printer.
// Strings are kept raw (escape sequences stay as written) and printed back unchanged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
	enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	string m_Str;
	double m_d;
	long m_L;
	bool m_bInt;
	bool m_b;

	public JSONObject() { }
	public JSONObject(bool b) { type = Type.BOOL; m_b = b; }
	public JSONObject(double d)
	{
		type = Type.NUMBER; m_d = d; m_L = (long)d;
		m_bInt = d == Math.Floor(d) && Math.Abs(d) < 1e18;
	}
	public JSONObject(string json)
	{
		JSONObject o = Create(json);
		type = o.type; list = o.list; keys = o.keys; m_Str = o.m_Str; m_d = o.m_d; m_L = o.m_L; m_bInt = o.m_bInt; m_b = o.m_b;
	}

	// 解析できない文字列は NULL 型を返す（例外は投げない）
	public static JSONObject Create(string json, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
	{
		// maxDepth, storeExcessLevels and strict are ignored; the plug-in uses them to limit
		// nesting, to keep deeper levels as unparsed text and to reject loose syntax.
		if (json == null) return new JSONObject();
		try
		{
			int a_nPos = 0;
			return Parse(json, ref a_nPos);
		}
		catch (Exception)
		{
			return new JSONObject();
		}
	}
	public static JSONObject Create(int v) { return Create((long)v); }
	public static JSONObject Create(long v) { return new JSONObject { type = Type.NUMBER, m_L = v, m_d = v, m_bInt = true }; }
	public static JSONObject Create(float v) { return new JSONObject(v); }
	public static JSONObject CreateStringObject(string v) { return v == null ? new JSONObject() : new JSONObject { type = Type.STRING, m_Str = v }; }

	public bool IsString { get { return type == Type.STRING; } }
	public bool IsNumber { get { return type == Type.NUMBER; } }
	public bool IsObject { get { return type == Type.OBJECT; } }
	public bool IsArray { get { return type == Type.ARRAY; } }
	public bool IsBool { get { return type == Type.BOOL; } }

	public int i { get { return (int)m_L; } }
	public long L { get { return m_L; } }
	public float f { get { return (float)m_d; } }
	public double d { get { return m_d; } }
	public bool b { get { return m_b; } }
	public string str
	{
		get { return m_Str; }
		set { type = Type.STRING; m_Str = value; }
	}
	/// <summary>
	/// This gives 0 when there is no list; the plug-in returns -1.
	/// </summary>
	public int Count { get { return list == null ? 0 : list.Count; } }

	public JSONObject this[int index]
	{
		get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
		set { list[index] = value; }
	}
	public JSONObject this[string key]
	{
		get
		{
			int a_nIdx = keys == null ? -1 : keys.IndexOf(key);
			return a_nIdx < 0 ? null : list[a_nIdx];
		}
		set { AddField(key, value); }
	}

	public bool HasField(string key) { return keys != null && keys.Contains(key); }

	public void Add(JSONObject o)
	{
		if (type == Type.NULL) { type = Type.ARRAY; list = new List<JSONObject>(); }
		// A null argument is stored as a JSON null here; the plug-in skips a null.
		list.Add(o ?? new JSONObject());
	}

	// 既存のキーは値を置き換える
	public void AddField(string key, JSONObject v)
	{
		if (type == Type.NULL) { type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>(); }
		v = v ?? new JSONObject();
		// With an existing key the value is replaced; the plug-in's AddField appends a second
		// entry with the same key and leaves replacement to SetField.
		int a_nIdx = keys.IndexOf(key);
		if (a_nIdx >= 0) { list[a_nIdx] = v; return; }
		keys.Add(key);
		list.Add(v);
	}
	public void AddField(string key, string v) { AddField(key, CreateStringObject(v)); }
	public void AddField(string key, int v) { AddField(key, Create(v)); }
	public void AddField(string key, long v) { AddField(key, Create(v)); }

	public void RemoveField(string key)
	{
		int a_nIdx = keys == null ? -1 : keys.IndexOf(key);
		if (a_nIdx < 0) return;
		keys.RemoveAt(a_nIdx);
		list.RemoveAt(a_nIdx);
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	void Print(StringBuilder sb)
	{
		switch (type)
		{
		case Type.STRING: sb.Append('"').Append(m_Str).Append('"'); break;
		// NaN and the infinities print as null; the plug-in writes them as quoted markers.
		case Type.NUMBER:
			if (m_bInt) sb.Append(m_L.ToString(CultureInfo.InvariantCulture));
			else if (double.IsNaN(m_d) || double.IsInfinity(m_d)) sb.Append("null");
			else sb.Append(m_d.ToString("R", CultureInfo.InvariantCulture));
			break;
		case Type.BOOL: sb.Append(m_b ? "true" : "false"); break;
		case Type.NULL: sb.Append("null"); break;
		default:
			bool a_bObj = type == Type.OBJECT;
			sb.Append(a_bObj ? '{' : '[');
			for (int n = 0; n < list.Count; n++)
			{
				if (n > 0) sb.Append(',');
				if (a_bObj) sb.Append('"').Append(keys[n]).Append("\":");
				(list[n] ?? new JSONObject()).Print(sb);
			}
			sb.Append(a_bObj ? '}' : ']');
			break;
		}
	}

	static void SkipWhite(string s, ref int p)
	{
		while (p < s.Length && char.IsWhiteSpace(s[p])) p++;
	}

	// 引用符の間をそのまま返す（エスケープは解かない）
	static string RawString(string s, ref int p)
	{
		int a_nStart = ++p;
		while (s[p] != '"') p += s[p] == '\\' ? 2 : 1;
		return s.Substring(a_nStart, p++ - a_nStart);
	}

	static JSONObject Parse(string s, ref int p)
	{
		SkipWhite(s, ref p);
		char c = s[p];
		if (c == '{' || c == '[')
		{
			JSONObject o = new JSONObject { type = c == '{' ? Type.OBJECT : Type.ARRAY, list = new List<JSONObject>() };
			if (c == '{') o.keys = new List<string>();
			p++;
			SkipWhite(s, ref p);
			char a_End = c == '{' ? '}' : ']';
			while (s[p] != a_End)
			{
				if (c == '{')
				{
					if (s[p] != '"') throw new FormatException();
					o.keys.Add(RawString(s, ref p));
					SkipWhite(s, ref p);
					if (s[p++] != ':') throw new FormatException();
				}
				o.list.Add(Parse(s, ref p));
				SkipWhite(s, ref p);
				if (s[p] == ',') { p++; SkipWhite(s, ref p); }
				else if (s[p] != a_End) throw new FormatException();
			}
			p++;
			return o;
		}
		if (c == '"') return new JSONObject { type = Type.STRING, m_Str = RawString(s, ref p) };
		if (string.CompareOrdinal(s, p, "true", 0, 4) == 0) { p += 4; return new JSONObject(true); }
		if (string.CompareOrdinal(s, p, "false", 0, 5) == 0) { p += 5; return new JSONObject(false); }
		if (string.CompareOrdinal(s, p, "null", 0, 4) == 0) { p += 4; return new JSONObject(); }
		int a_nStart = p;
		while (p < s.Length && "+-.0123456789eE".IndexOf(s[p]) >= 0) p++;
		string a_Num = s.Substring(a_nStart, p - a_nStart);
		long a_L;
		if (long.TryParse(a_Num, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out a_L)) return Create(a_L);
		return new JSONObject(double.Parse(a_Num, NumberStyles.Float, CultureInfo.InvariantCulture));
	}
}
