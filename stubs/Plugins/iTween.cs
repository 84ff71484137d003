// Stand-in for iTween: MoveTo/MoveBy/ScaleTo/PunchPosition/PunchScale/ColorTo with Hashtable arguments, Stop and Hash,
// written from how the game calls them. Each tween is a component on its object that runs on the engine's frames,
// sets its end value and then sends "oncomplete" (to "oncompletetarget", else the object) with "oncompleteparams".
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart,
		easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo,
		easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce,
		easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
	}
	public enum LoopType { none, loop, pingPong }

	enum Kind { Move, Scale, Punch, PunchScale, Color }

	Kind m_Kind;
	Hashtable m_Args;
	bool m_Local, m_Unscaled, m_Stopped;
	float m_Time = 1f, m_Delay, m_Elapsed, m_Dir = 1f;
	EaseType m_Ease = EaseType.easeOutExpo;
	LoopType m_Loop;
	Vector3 m_From, m_To;
	Color m_ColorFrom, m_ColorTo;
	static readonly List<iTween> s_Running = new List<iTween>();

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		// An odd trailing argument is silently dropped here, whereas iTween's Hash logs an error
		// and returns null when given an odd number of arguments.
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, true); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false); }
	public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, Kind.Punch, false); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchScale, false); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Color, false); }

	// target の tween をすべて止める (終了通知なし)
	public static void Stop(GameObject target)
	{
		foreach (iTween t in s_Running.ToArray()) if (t.gameObject == target) t.Kill();
	}
	void Kill()
	{
		m_Stopped = true;
		s_Running.Remove(this);
		Destroy(this);
	}

	static void Launch(GameObject target, Hashtable args, Kind kind, bool by)
	{
		// 同じ種類の動いている tween は新しい方に置き換える
		s_Running.RemoveAll(t => t == null);
		foreach (iTween old in s_Running.ToArray())
			if (old.gameObject == target && old.m_Kind == kind) old.Kill();
		iTween tw = target.AddComponent<iTween>();
		s_Running.Add(tw);
		tw.m_Kind = kind;
		tw.m_Args = args;
		if (args.Contains("time")) tw.m_Time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) tw.m_Delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("islocal")) tw.m_Local = (bool)args["islocal"];
		if (args.Contains("ignoretimescale")) tw.m_Unscaled = (bool)args["ignoretimescale"];
		if (args.Contains("looptype")) tw.m_Loop = args["looptype"] is string ls ? (LoopType)Enum.Parse(typeof(LoopType), ls) : (LoopType)args["looptype"];
		if (args.Contains("easetype")) tw.m_Ease = args["easetype"] is string es ? (EaseType)Enum.Parse(typeof(EaseType), es) : (EaseType)args["easetype"];
		if (kind == Kind.Punch || kind == Kind.PunchScale) tw.m_Ease = EaseType.linear;

		Transform tr = target.transform;
		switch (kind)
		{
			case Kind.Move:
				if (by)
				{
					tw.m_From = tr.position;
					Vector3 d = Vec(args, "amount", Vector3.zero);
					tw.m_To = tw.m_From + (args.Contains("space") && (Space)args["space"] == Space.World ? d : tr.rotation * d);
					tw.m_Local = false;
				}
				else
				{
					tw.m_From = tw.m_Local ? tr.localPosition : tr.position;
					tw.m_To = Vec(args, "position", tw.m_From);
				}
				break;
			case Kind.Scale:
				tw.m_From = tr.localScale;
				tw.m_To = Vec(args, "scale", tw.m_From);
				break;
			case Kind.Punch:
				tw.m_From = tr.localPosition;
				tw.m_To = Vec(args, "amount", Vector3.zero);
				break;
			case Kind.PunchScale:
				tw.m_From = tr.localScale;
				tw.m_To = Vec(args, "amount", Vector3.zero);
				break;
			case Kind.Color:
				tw.m_ColorFrom = tw.ColorGet();
				tw.m_ColorTo = args.Contains("color") ? (Color)args["color"] : tw.m_ColorFrom;
				if (args.Contains("alpha")) tw.m_ColorTo.a = Convert.ToSingle(args["alpha"]);
				break;
		}
	}

	// args の key (Vector3) を基に "x" "y" "z" で個別に上書きした値
	static Vector3 Vec(Hashtable args, string key, Vector3 v)
	{
		if (args.Contains(key)) v = (Vector3)args[key];
		if (args.Contains("x")) v.x = Convert.ToSingle(args["x"]);
		if (args.Contains("y")) v.y = Convert.ToSingle(args["y"]);
		if (args.Contains("z")) v.z = Convert.ToSingle(args["z"]);
		return v;
	}

	// ColorTo の対象: SpriteRenderer (子も含めて同じ色にする)
	Color ColorGet()
	{
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		return sr != null ? sr.color : Color.white;
	}

	void Update()
	{
		if (m_Stopped) return;
		if (!s_Running.Contains(this)) s_Running.Add(this);	// 複製された途中の tween も続ける
		float dt = m_Unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
		if (m_Delay > 0f) { m_Delay -= dt; return; }

		m_Elapsed += dt;
		float t = m_Time > 0f && m_Elapsed < m_Time * 0.9999f ? m_Elapsed / m_Time : 1f;
		bool done = t >= 1f && m_Loop == LoopType.none;
		// A looping tween here never sends oncomplete, because the message goes out only when a
		// non-looping tween is done; iTween sends it at the end of every cycle.
		if (t >= 1f && m_Loop != LoopType.none)
		{
			m_Elapsed = 0f;
			if (m_Loop == LoopType.pingPong) m_Dir = -m_Dir;
		}
		Apply(m_Dir > 0f ? t : 1f - t);
		if (!done) return;

		Kill();
		if (!m_Args.Contains("oncomplete")) return;
		GameObject to = m_Args.Contains("oncompletetarget") ? (GameObject)m_Args["oncompletetarget"] : gameObject;
		if (to != null) to.SendMessage((string)m_Args["oncomplete"], m_Args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
	}

	void Apply(float t)
	{
		Transform tr = transform;
		float e = Ease(m_Ease, t);
		Vector3 v = m_From + (m_To - m_From) * e;
		switch (m_Kind)
		{
			case Kind.Move:
				if (m_Local) tr.localPosition = v; else tr.position = v;
				break;
			case Kind.Scale:
				tr.localScale = v;
				break;
			case Kind.Punch:
			case Kind.PunchScale:
				// 揺れながら減衰して元の値に戻る
				Vector3 p = m_From + m_To * (Mathf.Sin(t * Mathf.PI * 6f) * (1f - t));
				if (m_Kind == Kind.Punch) tr.localPosition = p; else tr.localScale = p;
				break;
			case Kind.Color:
				Color c = Color.Lerp(m_ColorFrom, m_ColorTo, e);
				foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>()) sr.color = c;
				break;
		}
	}

	// 0..1 の進み t を曲線で変える
	static float Ease(EaseType type, float t)
	{
		string n = type.ToString();
		if (type == EaseType.linear || type == EaseType.punch) return t;
		// spring is eased as easeOutBack here, while iTween has its own spring curve, so the
		// overshoot differs.
		if (type == EaseType.spring) n = "easeOutBack";
		Func<float, float> f = In(n.Substring(n.StartsWith("easeInOut") ? 9 : n.StartsWith("easeOut") ? 7 : 6));
		if (n.StartsWith("easeInOut")) return t < 0.5f ? f(t * 2f) * 0.5f : 1f - f(2f - t * 2f) * 0.5f;
		if (n.StartsWith("easeOut")) return 1f - f(1f - t);
		return f(t);
	}
	// 各曲線の ease-in 形
	static Func<float, float> In(string family)
	{
		switch (family)
		{
			case "Quad": return t => t * t;
			case "Cubic": return t => t * t * t;
			case "Quart": return t => t * t * t * t;
			case "Quint": return t => t * t * t * t * t;
			case "Sine": return t => 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			case "Expo": return t => t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case "Circ": return t => 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
			case "Back": return t => t * t * (2.70158f * t - 1.70158f);
			case "Elastic": return t => t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
			default: return t => 1f - OutBounce(1f - t);
		}
	}
	static float OutBounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
