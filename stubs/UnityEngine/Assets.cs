// Stand-in for the Unity engine: assets (Resources, TextAsset, textures, fonts, audio, AssetBundle, Caching), the
// placeholders that stand in for the missing scene and prefab data, and Instantiate's deep clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];
		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
	}

	public enum TextureFormat { ARGB32 = 5 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public int width { get; protected set; } = 1;
		public int height { get; protected set; } = 1;
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height, format, mipChain) { }

		/// <summary>Reads the size from a PNG or JPEG header; no pixels are kept.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P')
			{
				width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
				return true;
			}
			for (int i = 2; data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
			{
				if (data[i] != 0xFF) return false;
				byte m = data[i + 1];
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
				{
					height = data[i + 5] << 8 | data[i + 6];
					width = data[i + 7] << 8 | data[i + 8];
					return true;
				}
				i += 2 + (data[i + 2] << 8 | data[i + 3]);
			}
			return false;
		}
	}

	public class Sprite : Object { }
	public class AudioClip : Object { }

	public struct CharacterInfo { public int advance; }
	public class Font : Object
	{
		/// <summary>Every glyph is present: 36 (the font size) for full-width characters, half that for ASCII.</summary>
		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			// Unity answers false for a character not yet in the font texture; here every call
			// answers true with a fixed advance.
			info = new CharacterInfo { advance = ch < 0x100 ? 18 : 36 };
			return true;
		}
	}

	public class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly string[] s_TextExt = { ".txt", ".json", ".bytes", ".csv" };
		internal static void Reset() { s_Cache.Clear(); Placeholder.s_Prefabs.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.Name;
			if (s_Cache.TryGetValue(key, out Object o) && o != null) return o;
			return s_Cache[key] = Make(path, systemTypeInstance);
		}
		static Object Make(string path, Type type)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string text = s_TextExt.Select(e => file + e).FirstOrDefault(File.Exists);
			if (text != null && (type == typeof(Object) || type == typeof(TextAsset)))
				return new TextAsset { name = Path.GetFileName(path), m_Bytes = File.ReadAllBytes(text) };
			if (type == typeof(TextAsset)) return null;
			string image = new[] { ".png", ".jpg" }.Select(e => file + e).FirstOrDefault(File.Exists);
			// Unity's Resources.Load gives null when nothing exists at the path; here any non-text
			// request still yields a texture, a placeholder prefab or component, or a blank asset
			// of the asked type.
			if (type == typeof(Object)) type = image != null || path.StartsWith("Textures/") ? typeof(Texture2D) : typeof(GameObject);
			if (typeof(Component).IsAssignableFrom(type)) return Placeholder.Prefab(path).GetComponent(type);
			if (type == typeof(GameObject)) return Placeholder.Prefab(path);
			Object asset = Placeholder.Asset(type, Path.GetFileName(path));
			if (asset is Texture2D t && image != null) t.LoadImage(File.ReadAllBytes(image));
			return asset;
		}
		/// <summary>
		/// The request is already done when returned, while Unity's asynchronous load finishes on a
		/// later frame.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type), m_Done = true }; }
		/// <summary>
		/// Nothing is unloaded here; Unity frees the assets that are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return s_Cache.Values.OfType<T>().Concat(Object.FindObjectsOfType<T>()).Where(x => x != null).Distinct().ToArray();
		}
	}

	/// <summary>
	/// A bundle as the server stand-in sends it: a JSON object of asset name → content. A content starting with "base64:"
	/// is binary, anything else is UTF-8 text. Assets not in it load as blank art or placeholder prefabs named as asked.
	/// </summary>
	public class AssetBundle : Object
	{
		Dictionary<string, string> m_Assets;

		internal static AssetBundle FromBytes(byte[] data)
		{
			try { return new AssetBundle { m_Assets = JsonSerializer.Deserialize<Dictionary<string, string>>(data) }; }
			catch (JsonException) { return null; }
		}

		public Object LoadAsset(string name, Type type)
		{
			// as Unity: the asset's path, its file name, or its file name without the extension
			string key = m_Assets.Keys.FirstOrDefault(k => new[] { k, Path.GetFileName(k), Path.GetFileNameWithoutExtension(k) }
				.Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)));
			byte[] bytes = key == null ? null : m_Assets[key].StartsWith("base64:") ? Convert.FromBase64String(m_Assets[key].Substring(7)) : Encoding.UTF8.GetBytes(m_Assets[key]);
			if (type == typeof(TextAsset)) return bytes == null ? null : new TextAsset { name = name, m_Bytes = bytes };
			// Unity's LoadAsset gives null for a name the bundle lacks; here a missing name still
			// yields a placeholder prefab, component or blank asset.
			if (type == typeof(GameObject)) return Placeholder.Prefab(name);
			if (typeof(Component).IsAssignableFrom(type)) return Placeholder.Prefab(name).GetComponent(type);
			Object asset = Placeholder.Asset(type, name);
			if (asset is Texture2D t && bytes != null) t.LoadImage(bytes);
			return asset;
		}
		public AssetBundleRequest LoadAssetAsync<T>(string name) { return new AssetBundleRequest { asset = LoadAsset(name, typeof(T)), m_Done = true }; }
		/// <summary>
		/// The argument is ignored: objects already loaded from the bundle stay alive, whereas
		/// Unity destroys them when it is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
	}

	public class Caching
	{
		public static bool ready { get { return true; } }
		public static bool enabled { get { return true; } }
		public static bool CleanCache() { return true; }
	}

	/// <summary>Stands in for scene and prefab data: objects filled the way Unity's serializer leaves them.</summary>
	internal static class Placeholder
	{
		const int c_Depth = 3;
		internal static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		/// <summary>The MonoBehaviour class of that name in the loaded assemblies, or null.</summary>
		internal static Type FindType(string name)
		{
			if (s_Types.TryGetValue(name, out Type found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				found = types.FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(MonoBehaviour).IsAssignableFrom(x) && !x.IsAbstract);
				if (found != null) break;
			}
			if (found != null) s_Types[name] = found;
			return found;
		}

		internal static GameObject Build(string name, Type comp, bool asset)
		{
			EngineLoop.s_Building++;
			var go = new GameObject(name, asset) { m_Placeholder = 1 };
			try { if (comp != null) Fill(go.AddComponent(comp), go, 1); }
			finally { EngineLoop.s_Building--; }
			if (EngineLoop.s_Building == 0) EngineLoop.ActivateTree(go);
			return go;
		}

		internal static GameObject Prefab(string path)
		{
			if (s_Prefabs.TryGetValue(path, out GameObject go) && go != null) return go;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			return s_Prefabs[path] = PrefabView.Apply(Build(name, FindType(name), true), path);
		}

		internal static Object Asset(Type type, string name)
		{
			if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
			var o = (Object)Activator.CreateInstance(type);
			o.name = name;
			return o;
		}

		/// <summary>A placeholder's answer to GetComponent: the component, added and filled.</summary>
		internal static Component Part(GameObject go, Type type)
		{
			// Unity's GetComponent gives null for a component the object lacks; a placeholder
			// object gets it added and filled instead.
			EngineLoop.s_Building++;
			Component c;
			int n = go.transform.m_Children.Count;
			try { c = go.AddComponent(type); Fill(c, go, go.m_Placeholder); }
			finally { EngineLoop.s_Building--; }
			// only the new part wakes (a behaviour asking from its Awake is not enabled before its Awake ends)
			if (EngineLoop.s_Building == 0 && go.activeInHierarchy)
			{
				EngineLoop.Activate(c);
				foreach (Transform t in go.transform.m_Children.Skip(n).ToArray()) EngineLoop.ActivateTree(t.gameObject);
			}
			return c;
		}
		/// <summary>A placeholder's answer to Transform.Find: a new child of that name.</summary>
		internal static Transform Part(GameObject parent, string name)
		{
			// Unity's Transform.Find gives null for a child that does not exist.
			EngineLoop.s_Building++;
			GameObject go;
			try { go = Child(parent, name, null); }
			finally { EngineLoop.s_Building--; }
			if (EngineLoop.s_Building == 0) EngineLoop.ActivateTree(go);
			return go.transform;
		}

		/// <summary>A field named pref… holds a prefab: a template outside the scene, not a child.</summary>
		static readonly HashSet<Type> s_PrefTypes = new HashSet<Type>();
		static bool Pref(string name) => name.TrimStart('m', '_').StartsWith("pref", StringComparison.OrdinalIgnoreCase);
		static GameObject Child(GameObject parent, string name, Type comp)
		{
			bool pref = Pref(name);
			var go = new GameObject(name, parent.m_Asset || pref) { m_Placeholder = pref ? 1 : parent.m_Placeholder + 1 };
			if (!pref) go.transform.SetParent(parent.transform, false);
			if (comp != null) Fill(go.AddComponent(comp), go, go.m_Placeholder);
			return go;
		}

		static void Fill(object target, GameObject go, int level)
		{
			for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Clone.Serialized(f)) continue;
					object v = f.GetValue(target);
					if (v != null && !(v is Object o && o == null)) continue;
					v = Value(f.FieldType, f.Name, go, level);
					if (v != null) f.SetValue(target, v);
				}
		}

		static object Value(Type ft, string name, GameObject go, int level)
		{
			if (ft == typeof(string)) return "";
			if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
			if (ft == typeof(GameObject)) return level < c_Depth ? Child(go, name, null) : null;
			if (typeof(Component).IsAssignableFrom(ft))
			{
				// a pref… field's prefab is filled from its own root, but not again inside itself
				bool pref = Pref(name) && s_PrefTypes.Add(ft);
				try
				{
					if ((level >= c_Depth && !pref) || ft.IsAbstract) return null;
					GameObject child = Child(go, name, typeof(Transform).IsAssignableFrom(ft) ? null : ft);
					return typeof(Transform).IsAssignableFrom(ft) ? child.transform : child.GetComponent(ft);
				}
				finally { if (pref) s_PrefTypes.Remove(ft); }
			}
			if (typeof(Object).IsAssignableFrom(ft)) return ft == typeof(AssetBundle) ? null : Asset(ft, name);
			if (ft.IsClass && !ft.IsAbstract && !ft.IsGenericType && ft.IsDefined(typeof(SerializableAttribute), false)
				&& ft.Assembly != typeof(object).Assembly && ft.GetConstructor(Type.EmptyTypes) != null && level < c_Depth)
			{
				object inst = Activator.CreateInstance(ft);
				Fill(inst, go, level + 1);
				return inst;
			}
			return null;
		}
	}

	/// <summary>Instantiate: a deep copy of the serialized state, references inside the copied tree pointing at the copy.</summary>
	internal static class Clone
	{
		internal static bool Serialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		internal static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				foreach (FieldInfo f in AllFields(original.GetType())) f.SetValue(copy, f.GetValue(original));
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			EngineLoop.s_Building++;
			GameObject root;
			try
			{
				root = Tree(src, null, map);
				root.name = src.name + "(Clone)";
				foreach (var pair in map.ToArray())
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
			}
			finally { EngineLoop.s_Building--; }
			if (EngineLoop.s_Building == 0) EngineLoop.ActivateTree(root);
			return original is GameObject ? root : map[original];
		}

		static IEnumerable<FieldInfo> AllFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		static GameObject Tree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { layer = src.layer, tag = src.tag, m_Active = src.m_Active, m_Placeholder = src.m_Placeholder };
			Transform st = src.transform, t = go.transform;
			if (parent != null) t.SetParent(parent, false);
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			map[src] = go;
			map[st] = t;
			foreach (Component c in src.m_Comps)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_Go = go;
				if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
				go.m_Comps.Add(n);
				map[c] = n;
			}
			foreach (Transform ch in st.m_Children.ToArray()) if (!ch.m_Destroyed) Tree(ch.gameObject, t, map);
			return go;
		}

		/// <summary>The game's classes copy what Unity serializes; the engine-side (stand-in) classes copy their whole state.</summary>
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool game = t.Assembly.GetName().Name == "Game";
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (game ? Serialized(f) : !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(to, Copy(f.GetValue(from), map));
			}
		}

		static object Copy(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				// A null field stays null in the copy; Unity's serializer does not keep null for
				// fields of custom serializable classes, so its clone gets a new instance there.
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object m) ? m : o;
				case string _: return v;
				case Array a:
					Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
					return na;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) nl.Add(Copy(x, map));
				return nl;
			}
			if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && t.GetConstructor(Type.EmptyTypes) != null)
			{
				object n = Activator.CreateInstance(t);
				CopyFields(v, n, map);
				return n;
			}
			return v;
		}
	}
}
