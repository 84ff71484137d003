// Stand-in for the Unity engine: the player loop (frames, lifecycle messages, coroutines, destroy queue, simulated time).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The host's handle on the engine: runs frames and resets the whole engine state.</summary>
	public static class EngineLoop
	{
		internal static List<GameObject> s_Objects = new List<GameObject>();
		internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static List<Behaviour> s_StartQueue = new List<Behaviour>();
		internal static List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		internal static List<Action> s_EndOfFrame = new List<Action>();
		internal static int s_Building;
		internal static GameObject s_Scene;
		/// <summary>Exceptions thrown by the game's messages and coroutines (Unity logs them and goes on).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		public static void Frame()
		{
			WWW.WaitInFlight();
			Time.Advance();
			RunStarts();
			// FixedUpdate runs exactly once per frame here; Unity runs it zero or more times per
			// frame depending on scaled time, so timeScale changes how often it runs in Unity but
			// not here.
			Broadcast("FixedUpdate");
			RunCoroutines(typeof(WaitForFixedUpdate));
			Broadcast("Update");
			RunCoroutines(null);
			Broadcast("LateUpdate");
			GUI.BeginPass();
			Broadcast("OnGUI");
			GUI.EndPass();
			RunCoroutines(typeof(WaitForEndOfFrame));
			foreach (var d in s_Destroys.ToArray())
				if (d.Value <= Time.time) { s_Destroys.Remove(d); DestroyNow(d.Key); }
			var end = s_EndOfFrame.ToArray();
			s_EndOfFrame.Clear();
			foreach (Action a in end)
				try { a(); } catch (Exception e) { LogException(e); }
		}
		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		/// <summary>Sends a message (OnApplicationQuit, OnApplicationPause …) to every active behaviour.</summary>
		public static void Broadcast(string message, object arg = null)
		{
			foreach (GameObject go in s_Objects.ToArray())
				foreach (Component c in go.m_Comps.ToArray())
					if (c is MonoBehaviour b && b.m_Started && b.m_Enabled && !b.m_Destroyed && go.activeInHierarchy)
						Messages.Invoke(b, message, arg);
		}

		/// <summary>Drops every object, coroutine and timer, and re-reads GAME_DATA_DIR: a fresh engine for the next boot.</summary>
		public static void Reset()
		{
			// as at application quit: live behaviours get OnDisable (a static event subscription doesn't outlive the run)
			foreach (GameObject go in s_Objects.ToArray()) foreach (Component c in go.m_Comps.ToArray()) if (c is Behaviour b && !b.m_Destroyed) Deactivate(b);
			foreach (GameObject go in s_Objects.ToArray()) { go.m_Destroyed = true; go.m_Comps.ForEach(c => c.m_Destroyed = true); }
			s_Objects.Clear(); s_Coroutines.Clear(); s_StartQueue.Clear(); s_Destroys.Clear(); s_EndOfFrame.Clear();
			s_Building = 0; s_Scene = null; Exceptions.Clear();
			Time.Reset(); PlayerPrefs.Reset(); Resources.Reset(); GUI.Reset(); Input.Reset();
		}

		internal static void LogException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Exceptions.Add(e);
			Debug.LogError(e.ToString());
		}

		/// <summary>Start for what was enabled before this frame; what Start itself creates starts next frame.</summary>
		static void RunStarts()
		{
			var batch = s_StartQueue;
			s_StartQueue = new List<Behaviour>();
			foreach (Behaviour b in batch)
			{
				if (b.m_Destroyed || b.m_Started) continue;
				if (!b.isActiveAndEnabled) { s_StartQueue.Add(b); continue; }
				b.m_Started = true;
				Messages.Invoke(b, "Start", null);
			}
		}

		static void RunCoroutines(Type phase)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (!c.m_Done && c.Ready(phase)) c.Step();
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void Activate(Component c)
		{
			if (!(c is Behaviour b) || b.m_Destroyed) return;
			if (!b.m_Awoken) { b.m_Awoken = true; Messages.Invoke(b, "Awake", null); }
			if (!b.m_Enabled || b.m_Destroyed || !b.gameObject.activeInHierarchy) return;
			if (!b.m_OnEnabled) { b.m_OnEnabled = true; Messages.Invoke(b, "OnEnable", null); }
			if (!b.m_Started && !b.m_StartQueued) { b.m_StartQueued = true; s_StartQueue.Add(b); }
		}
		internal static void Deactivate(Behaviour b)
		{
			if (!b.m_OnEnabled) return;
			b.m_OnEnabled = false;
			Messages.Invoke(b, "OnDisable", null);
		}
		/// <summary>Awake parents first; Start children first, so a scene's root finds its parts started.</summary>
		internal static void ActivateTree(GameObject go)
		{
			int from = s_StartQueue.Count;
			Awaken(go);
			List<Behaviour> added = s_StartQueue.GetRange(from, s_StartQueue.Count - from);
			s_StartQueue.RemoveRange(from, added.Count);
			s_StartQueue.AddRange(added.GroupBy(b => b.gameObject).Reverse().SelectMany(g => g));
		}
		static void Awaken(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.m_Comps.ToArray()) Activate(c);
			foreach (Transform t in go.transform.m_Children.ToArray()) Awaken(t.gameObject);
		}
		static void DeactivateTree(GameObject go, bool root)
		{
			if (!go.m_Active && !root) return;
			foreach (Component c in go.m_Comps.ToArray())
				if (c is Behaviour b)
				{
					Deactivate(b);
					s_Coroutines.ForEach(r => { if (r.m_Owner == b) r.Stop(); });
				}
			foreach (Transform t in go.transform.m_Children.ToArray()) DeactivateTree(t.gameObject, false);
		}
		internal static void HierarchyChanged(GameObject go, bool was)
		{
			if (go.m_Asset || s_Building > 0) return;
			bool now = go.activeInHierarchy;
			if (now && !was) ActivateTree(go);
			if (was && !now) DeactivateTree(go, true);
		}

		internal static void QueueDestroy(Object obj, float at)
		{
			if (obj is GameObject || obj is Component) s_Destroys.Add(new KeyValuePair<Object, float>(obj, at));
			else obj.m_Destroyed = true;
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) DeactivateTree(go, true);
				DestroyTree(go);
				go.transform.m_Parent?.m_Children.Remove(go.transform);
			}
			else if (obj is Component c && !(obj is Transform))
			{
				if (c is Behaviour b) { Deactivate(b); StopOwned(b); if (b.m_Awoken) Messages.Invoke(b, "OnDestroy", null); }
				c.m_Destroyed = true;
				c.gameObject?.m_Comps.Remove(c);
			}
			else if (!(obj is Component)) obj.m_Destroyed = true;
		}
		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_Comps.ToArray())
				if (c is Behaviour b) { StopOwned(b); if (b.m_Awoken) Messages.Invoke(b, "OnDestroy", null); }
			go.m_Destroyed = true;
			foreach (Component c in go.m_Comps) c.m_Destroyed = true;
			s_Objects.Remove(go);
			foreach (Transform t in go.transform.m_Children.ToArray()) DestroyTree(t.gameObject);
		}
		static void StopOwned(Behaviour b) { s_Coroutines.ForEach(r => { if (r.m_Owner == b) r.Stop(); }); }

		internal static void LoadScene(string name, bool single, AsyncOperation op)
		{
			s_EndOfFrame.Add(() =>
			{
				if (single)
					foreach (GameObject go in s_Objects.ToArray())
						if (go.transform.parent == null && !go.m_Keep) DestroyNow(go);
				// The scene is one new root object carrying the MonoBehaviour class named like the
				// scene, if there is one, rather than the scene's saved content.
				GameObject root = Placeholder.Build(name, Placeholder.FindType(name), false);
				if (single || s_Scene == null) s_Scene = root;
				SceneManagement.SceneManager.Loaded(name, single);
				op.m_Done = true;
			});
		}
	}

	/// <summary>Unity's message dispatch: methods found by name on the most derived type, non-public too.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, bool), MethodInfo> s_Cache = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, bool withArg = false)
		{
			var key = (type, name, withArg);
			if (s_Cache.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsAbstract).OrderBy(x => x.GetParameters().Length).ToList();
				m = withArg ? ms.LastOrDefault() : ms.FirstOrDefault();
			}
			return s_Cache[key] = m;
		}

		internal static bool Invoke(Component c, string name, object arg)
		{
			MethodInfo m = Find(c.GetType(), name, arg != null);
			if (m == null) return false;
			try
			{
				object r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (Exception e) { EngineLoop.LogException(e); }
			return true;
		}

		internal static bool Send(GameObject go, string name, object arg)
		{
			bool any = false;
			foreach (Component c in go.m_Comps.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed) any |= Invoke(c, name, arg);
			return any;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Only 0 or 1; Unity reports partial progress while loading.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
	}
	public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }
	public class AssetBundleRequest : AsyncOperation { public Object asset { get; internal set; } }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_Name;
		internal bool m_Done;
		object m_Wait;
		float m_Until;
		int m_Frame;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_Name = name };
			EngineLoop.s_Coroutines.Add(c);
			c.Step();
			return c;
		}
		internal void Stop() { m_Done = true; }

		internal bool Ready(Type phase)
		{
			if (m_Owner == null || !m_Owner.gameObject.activeInHierarchy) { m_Done = true; return false; }
			Type want = m_Wait is WaitForFixedUpdate || m_Wait is WaitForEndOfFrame ? m_Wait.GetType() : null;
			if (want != phase) return false;
			if (phase == typeof(WaitForEndOfFrame)) return true;
			if (m_Frame == Time.frameCount) return false;
			switch (m_Wait)
			{
				case WaitForSeconds _: return Time.time >= m_Until;
				case Coroutine c: return c.m_Done;
				case AsyncOperation op: return op.isDone;
				case WWW w: return w.isDone;
				default: return true;
			}
		}

		internal void Step()
		{
			m_Frame = Time.frameCount;
			try
			{
				if (!m_Routine.MoveNext()) { m_Done = true; return; }
			}
			catch (Exception e) { m_Done = true; EngineLoop.LogException(e); return; }
			m_Wait = m_Routine.Current;
			if (m_Wait is WaitForSeconds s) m_Until = Time.time + s.m_Seconds;
			else if (m_Wait is IEnumerator nested) m_Wait = Start(m_Owner, nested, null);
		}
	}

	public static class Time
	{
		/// <summary>
		/// Every frame lasts exactly 1/60 s here; Unity's deltaTime is the measured frame time.
		/// </summary>
		const float c_Frame = 1f / 60f;
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get { return c_Frame * timeScale; } }
		public static float unscaledDeltaTime { get { return c_Frame; } }
		public static float fixedDeltaTime { get { return c_Frame; } }
		static double s_Time;
		public static float time { get { return (float)s_Time; } }
		public static float unscaledTime { get { return frameCount / 60f; } }
		/// <summary>
		/// Follows the frame count rather than the wall clock as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; private set; }

		internal static void Advance() { frameCount++; s_Time += (double)timeScale / 60; }
		internal static void Reset() { timeScale = 1f; s_Time = 0; frameCount = 0; }
	}
}
