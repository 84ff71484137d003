// Stand-in for the EasySerializer helper: turns a [Serializable] object graph into a Base64 string and back.
// Writes every instance field (public and private, [NonSerialized] skipped) by reflection, keeps shared
// references and cycles, and records each object's type so the string alone restores the graph.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

public static class EasySerializer
{
	/// <summary>
	/// No [Serializable] check is made, so any type is written; BinaryFormatter, which the helper
	/// wraps, throws for a type without the attribute, and the string layout here is this stub's
	/// own and cannot be read by it.
	/// </summary>
	public static string SerializeObjectToString(object obj)
	{
		MemoryStream ms = new MemoryStream();
		new Writer { w = new BinaryWriter(ms) }.Write(obj);
		return Convert.ToBase64String(ms.ToArray());
	}

	public static object DeserializeObjectFromString(string str)
	{
		return new Reader { r = new BinaryReader(new MemoryStream(Convert.FromBase64String(str))) }.Read();
	}

	static List<FieldInfo> Fields(Type t)
	{
		List<FieldInfo> a_List = new List<FieldInfo>();
		for (; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
		{
			foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((fi.Attributes & FieldAttributes.NotSerialized) == 0) a_List.Add(fi);
			}
		}
		return a_List;
	}

	// 値の前に型番号（-1:null, -2-n:n番目の参照）を書く
	class Writer
	{
		public BinaryWriter w;
		Dictionary<object, int> m_Refs = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		Dictionary<Type, int> m_Types = new Dictionary<Type, int>();

		public void Write(object o)
		{
			if (o == null) { w.Write(-1); return; }
			Type t = o.GetType();
			int a_nId;
			if (!t.IsValueType && !(o is string))
			{
				if (m_Refs.TryGetValue(o, out a_nId)) { w.Write(-2 - a_nId); return; }
				m_Refs.Add(o, m_Refs.Count);
			}
			if (m_Types.TryGetValue(t, out a_nId)) w.Write(a_nId);
			else
			{
				w.Write(m_Types.Count);
				m_Types.Add(t, m_Types.Count);
				w.Write(t.AssemblyQualifiedName);
			}
			switch (Type.GetTypeCode(t))
			{
			case TypeCode.String: w.Write((string)o); return;
			case TypeCode.Boolean: w.Write((bool)o); return;
			case TypeCode.Char: w.Write((char)o); return;
			case TypeCode.Single: w.Write((float)o); return;
			case TypeCode.Double: w.Write((double)o); return;
			case TypeCode.Decimal: w.Write((decimal)o); return;
			case TypeCode.SByte: case TypeCode.Int16: case TypeCode.Int32: case TypeCode.Int64:
				w.Write(Convert.ToInt64(o)); return;
			case TypeCode.Byte: case TypeCode.UInt16: case TypeCode.UInt32: case TypeCode.UInt64:
				w.Write(Convert.ToUInt64(o)); return;
			}
			if (o is IDictionary)
			{
				IDictionary a_Dic = (IDictionary)o;
				w.Write(a_Dic.Count);
				foreach (DictionaryEntry e in a_Dic) { Write(e.Key); Write(e.Value); }
			}
			else if (o is IList)
			{
				IList a_List = (IList)o;
				w.Write(a_List.Count);
				foreach (object e in a_List) Write(e);
			}
			else
			{
				foreach (FieldInfo fi in Fields(t)) Write(fi.GetValue(o));
			}
		}
	}

	class Reader
	{
		public BinaryReader r;
		List<object> m_Refs = new List<object>();
		List<Type> m_Types = new List<Type>();

		public object Read()
		{
			int a_nId = r.ReadInt32();
			if (a_nId == -1) return null;
			if (a_nId < -1) return m_Refs[-2 - a_nId];
			if (a_nId == m_Types.Count) m_Types.Add(Type.GetType(r.ReadString(), true));
			Type t = m_Types[a_nId];
			switch (Type.GetTypeCode(t))
			{
			case TypeCode.String: return r.ReadString();
			case TypeCode.Boolean: return r.ReadBoolean();
			case TypeCode.Char: return r.ReadChar();
			case TypeCode.Single: return r.ReadSingle();
			case TypeCode.Double: return r.ReadDouble();
			case TypeCode.Decimal: return r.ReadDecimal();
			case TypeCode.SByte: case TypeCode.Int16: case TypeCode.Int32: case TypeCode.Int64:
				return Number(t, r.ReadInt64());
			case TypeCode.Byte: case TypeCode.UInt16: case TypeCode.UInt32: case TypeCode.UInt64:
				return Number(t, r.ReadUInt64());
			}
			object o;
			if (t.IsArray)
			{
				Array a_Array = Array.CreateInstance(t.GetElementType(), r.ReadInt32());
				m_Refs.Add(a_Array);
				for (int n = 0; n < a_Array.Length; n++) a_Array.SetValue(Read(), n);
				return a_Array;
			}
			if (typeof(IDictionary).IsAssignableFrom(t) || typeof(IList).IsAssignableFrom(t))
			{
				// Collections are rebuilt through their parameterless constructor, so a
				// dictionary's custom key comparer is lost; BinaryFormatter restores it.
				o = Activator.CreateInstance(t);
				m_Refs.Add(o);
				int a_nCount = r.ReadInt32();
				for (int n = 0; n < a_nCount; n++)
				{
					if (o is IDictionary) { object k = Read(); ((IDictionary)o).Add(k, Read()); }
					else ((IList)o).Add(Read());
				}
				return o;
			}
			o = RuntimeHelpers.GetUninitializedObject(t);
			if (!t.IsValueType) m_Refs.Add(o);
			foreach (FieldInfo fi in Fields(t)) fi.SetValue(o, Read());
			return o;
		}

		static object Number(Type t, object v)
		{
			return t.IsEnum ? Enum.ToObject(t, v) : Convert.ChangeType(v, t);
		}
	}
}
