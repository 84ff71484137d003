// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		readonly int m_Id = ++s_NextId;
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		public int GetInstanceID() { return m_Id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return o is Object b ? this == b : o == null && m_Destroyed; }
		public override int GetHashCode() { return m_Id; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.m_Destroyed, bn = b is null || b.m_Destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }	// BattleCommand/scn_Battle.PoisonAndWin pass a Transform where HP_Add takes a bool

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj != null) EngineLoop.QueueDestroy(obj, Time.time + t); }
		public static void DestroyImmediate(Object obj) { if (obj != null) EngineLoop.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_Keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone.Instantiate(original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Clone.Instantiate(original);
			Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (GameObject go in EngineLoop.s_Objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (go is T g) list.Add(g);
				foreach (Component c in go.m_Comps) if (c is T tc) list.Add(tc);
			}
			return list.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_Comps = new List<Component>();
		internal bool m_Active = true, m_Keep, m_Asset;
		internal int m_Placeholder;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_Asset = asset;
			m_Transform = new RectTransform();	// GetComponent<RectTransform>() is only asked of UI objects, which have one
			m_Transform.m_Go = this;
			m_Comps.Add(m_Transform);
			if (!asset) EngineLoop.s_Objects.Add(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy { get { return !m_Destroyed && !m_Asset && m_Active && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			bool was = activeInHierarchy;
			m_Active = value;
			EngineLoop.HierarchyChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_Go = this;
			m_Comps.Add(c);
			if (activeInHierarchy && EngineLoop.s_Building == 0) EngineLoop.Activate(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Comps) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			// On a placeholder object a missing component comes from Placeholder.Part instead of
			// the null Unity would give.
			if (m_Placeholder > 0 && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Transform).IsAssignableFrom(type))
				return Placeholder.Part(this, type);
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Comps) if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			Type t = m_Placeholder > 0 ? Placeholder.FindType(type) : null;
			return t != null ? GetComponent(t) : null;
		}
		public T[] GetComponents<T>() { return m_Comps.Where(c => c is T && !c.m_Destroyed).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T found = GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
			return found == null && m_Placeholder > 0 ? (T)(object)GetComponent(typeof(T)) : found;	// a placeholder answers as GetComponent does
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool all, List<T> list)
		{
			if (!all && !go.activeInHierarchy && !go.m_Asset) return;
			if (!all && go.m_Asset && !go.m_Active) return;
			foreach (Component c in go.m_Comps) if (c is T t && !c.m_Destroyed) list.Add(t);
			foreach (Transform ch in go.transform.m_Children.ToArray()) Collect(ch.gameObject, all, list);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
				foreach (Component c in t.gameObject.m_Comps) if (c is T r && !c.m_Destroyed) return r;
			return default(T);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_Transform.SendMessage(methodName, value, options); }

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject r in EngineLoop.s_Objects.ToArray())
					if (r.transform.parent == null && r.name == parts[0] && r.activeInHierarchy)
					{
						Transform t = parts.Length > 1 ? r.transform.Find(parts[1]) : r.transform;
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return EngineLoop.s_Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		/// <summary>Tags come from scene data: in a placeholder scene a missing tag answers with a new part of the scene root.</summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject go = EngineLoop.s_Objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
			if (go == null && EngineLoop.s_Scene != null && EngineLoop.s_Scene.activeInHierarchy)
			{
				go = Placeholder.Part(EngineLoop.s_Scene, tag).gameObject;
				go.tag = tag;
			}
			return go;
		}
	}

	public class Component : Object
	{
		internal GameObject m_Go;
		public GameObject gameObject { get { return m_Go; } }
		public Transform transform { get { return m_Go?.transform; } }
		public override string name { get { return m_Go != null ? m_Go.name : ""; } set { if (m_Go != null) m_Go.name = value; } }

		public T GetComponent<T>() { return m_Go.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_Go.GetComponent(type); }
		public T GetComponentInChildren<T>() { return m_Go.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_Go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_Go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_Go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_Go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(m_Go, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (Transform t in m_Go.GetComponentsInChildren<Transform>())
				any |= Messages.Send(t.gameObject, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Behaviour : Component
	{
		internal bool m_Enabled = true, m_Awoken, m_OnEnabled, m_Started, m_StartQueued;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (m_Go == null || !m_Go.activeInHierarchy || !m_Awoken) return;
				if (value) EngineLoop.Activate(this); else EngineLoop.Deactivate(this);
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_Go != null && m_Go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, value != null);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Coroutine.Start(this, e, methodName);
		}
		public void StopCoroutine(string methodName) { EngineLoop.s_Coroutines.ForEach(c => { if (c.m_Owner == this && c.m_Name == methodName) c.Stop(); }); }
		public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
		public void StopAllCoroutines() { EngineLoop.s_Coroutines.ForEach(c => { if (c.m_Owner == this) c.Stop(); }); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index)	// a placeholder answers with a new placeholder part, as Find does
		{
			while (index >= m_Children.Count && gameObject.m_Placeholder > 0) Placeholder.Part(gameObject, "child" + m_Children.Count);
			return m_Children[index];
		}

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return m_Parent == null ? v : m_Parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = (m_Parent == null ? p : m_Parent.InverseTransformPoint(p)) - localPosition;
			v = Quaternion.Inverse(localRotation) * v;
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			for (Transform t = p; t != null; t = t.m_Parent)
				if (t == this) { if (p != this) Debug.LogError("Cannot make " + name + " a child of its own child " + p.name); return; }
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			m_Parent?.m_Children.Remove(this);
			m_Parent = p;
			p?.m_Children.Add(this);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			EngineLoop.HierarchyChanged(gameObject, was);
		}
		public void DetachChildren() { foreach (Transform c in m_Children.ToArray()) c.SetParent(null); }

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = t.m_Children.FirstOrDefault(c => c.name == part && !c.m_Destroyed);
				// On a placeholder object a missing path part is made by Placeholder.Part, where
				// Unity's Find returns null.
				if (next == null && t.gameObject.m_Placeholder > 0) next = Placeholder.Part(t.gameObject, part);
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }
		public IEnumerator GetEnumerator() { return m_Children.ToList().GetEnumerator(); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		public Vector2 offsetMin { get; set; }
		public Vector2 offsetMax { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
