// Stand-in for NGUI 3.x: input and containers (UICamera, UIButtonColor, UIButton, UIButtonMessage, UIInput, UIProgressBar,
// UISlider, UIDragDropItem, UIDragScrollView, UIGrid, UIScrollView, UICenterOnChild), written from how the game calls them.
// There is no pointer here: the host delivers taps and drags through UICamera.Click / UICamera.Drag.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public GameObject current;
	}
	public static MouseOrTouch currentTouch;
	public static RaycastHit lastHit;
	internal static GameObject s_Hovered;
	public bool allowMultiTouch;

	// タップ: 押す、離す、OnClick を go に送る (UIButton の onClick やゲームの OnClick に届く)
	public static void Click(GameObject go)
	{
		Begin(go);
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		End();
	}

	// ドラッグ&ドロップ: go を押して surface の上まで動かし、そこで離す (surface が null なら何もない所で離す)
	public static void Drag(GameObject go, GameObject surface)
	{
		Begin(go);
		Notify(go, "OnPress", true);
		Notify(go, "OnDragStart", null);
		Vector2 delta = Vector2.zero;
		if (surface != null)
		{
			Transform p = go.transform.parent;
			Vector3 to = p != null ? p.InverseTransformPoint(surface.transform.position) : surface.transform.position;
			delta = to - go.transform.localPosition;
		}
		s_Hovered = surface;
		Notify(go, "OnDrag", delta);
		Notify(surface, "OnDragOver", go);
		Notify(go, "OnDragEnd", null);	// NGUI ends the drag on the dragged object only (a touch's release-time drag-out is ignored by its receivers)
		Notify(go, "OnPress", false);
		End();
	}

	static void Begin(GameObject go)
	{
		currentTouch = new MouseOrTouch();
		currentTouch.current = go;
	}
	static void End()
	{
		currentTouch = null;
		s_Hovered = null;
	}
	static void Notify(GameObject go, string message, object arg)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public Color hover = new Color(0.88f, 0.78f, 0.59f, 1f);
	GameObject m_TweenTarget;
	Color m_DefaultColor;
	bool m_HasDefault;

	// 色を変える対象: 指定がなければボタン自身
	public GameObject tweenTarget
	{
		get { return m_TweenTarget != null ? m_TweenTarget : gameObject; }
		set { m_TweenTarget = value; }
	}
	UIWidget widget { get { return tweenTarget.GetComponent<UIWidget>(); } }

	// 通常時の色: 指定がなければ最初の対象ウィジェットの色
	public Color defaultColor
	{
		get
		{
			if (!m_HasDefault)
			{
				UIWidget w = widget;
				m_DefaultColor = w != null ? w.color : Color.white;
				m_HasDefault = true;
			}
			return m_DefaultColor;
		}
		set { m_DefaultColor = value; m_HasDefault = true; }
	}
	protected void Start() { if (!m_HasDefault) defaultColor = defaultColor; }

	public void SetState(State state, bool instant)
	{
		Color c = defaultColor;
		UIWidget w = widget;
		if (w == null) return;
		if (state == State.Hover) c = hover;
		else if (state == State.Pressed) c = new Color(c.r * 0.8f, c.g * 0.8f, c.b * 0.8f, c.a);
		else if (state == State.Disabled) c = Color.gray;
		w.color = c;
	}
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool m_Disabled;
	string m_NormalSprite;

	// 無効にするとコライダーも切る
	public virtual bool isEnabled
	{
		get { return enabled && !m_Disabled; }
		set
		{
			if (isEnabled == value) return;
			m_Disabled = !value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	public string normalSprite
	{
		get { return m_NormalSprite; }
		set
		{
			m_NormalSprite = value;
			UISprite sp = tweenTarget.GetComponent<UISprite>();
			if (sp != null) sp.spriteName = value;
		}
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal, false);
	}
	protected virtual void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

public class UIButtonMessage : MonoBehaviour { }

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string m_Value = "";

	// 変わったら表示ラベルを書き換えて onChange を呼ぶ
	public string value
	{
		get { return m_Value; }
		set
		{
			value = value ?? "";
			if (m_Value == value) return;
			m_Value = value;
			if (label != null) label.text = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIProgressBar : UIWidgetContainer
{
	public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
	public delegate void OnDragFinished();

	public OnDragFinished onDragFinished;
	public FillDirection fillDirection { get; set; }
	float m_Value = 1f;
	public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
}

public class UISlider : UIProgressBar { }

// ドラッグ中はコライダーを切って指に付いて動き、離した所の下のオブジェクトを報告する
public class UIDragDropItem : MonoBehaviour
{
	protected virtual void OnPress(bool isPressed) { }
	protected void OnDragStart() { OnDragDropStart(); }
	protected void OnDrag(Vector2 delta) { OnDragDropMove(delta); }
	protected void OnDragEnd() { OnDragDropRelease(UICamera.s_Hovered); }

	protected virtual void OnDragDropStart() { ColliderSet(false); }
	protected virtual void OnDragDropMove(Vector2 delta) { transform.localPosition += (Vector3)delta; }
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		ColliderSet(true);
		OnDragDropEnd();
	}
	protected virtual void OnDragDropEnd() { }

	void ColliderSet(bool on)
	{
		Collider col = GetComponent<Collider>();
		if (col != null) col.enabled = on;
	}
}

public class UIDragScrollView : MonoBehaviour { }

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical, CellSnap }

	public Arrangement arrangement;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool animateSmoothly;
	bool m_Reposition;

	public bool repositionNow { set { m_Reposition = value; } }

	void Update()
	{
		if (m_Reposition) { m_Reposition = false; Reposition(); }
	}

	// 有効な子を並び順で
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (t.gameObject.activeSelf) list.Add(t);
		return list;
	}
	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index < list.Count ? list[index] : null;
	}

	// 左上から cellWidth x cellHeight のマスに並べ、maxPerLine 個で折り返す
	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in GetChildList())
		{
			Vector3 p = t.localPosition;
			if (arrangement == Arrangement.CellSnap)
			{
				if (cellWidth > 0f) p.x = Mathf.Round(p.x / cellWidth) * cellWidth;
				if (cellHeight > 0f) p.y = Mathf.Round(p.y / cellHeight) * cellHeight;
			}
			else if (arrangement == Arrangement.Horizontal) p = new Vector3(cellWidth * x, -cellHeight * y, p.z);
			else p = new Vector3(cellWidth * y, -cellHeight * x, p.z);
			t.localPosition = p;
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public UIWidget.Pivot contentPivot;
	public bool disableDragIfFits;
	UICenterOnChild m_CenterOnChild;
	Vector3 m_Origin;
	bool m_HasOrigin;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform); } }
	// ホストの入力はスクロールビューをドラッグしない
	public bool isDragging { get { return false; } }
	public bool canMoveHorizontally
	{
		get { UIPanel p = panel; return bounds.size.x > (p != null ? p.width : 0f); }
	}

	// 子の UICenterOnChild、なければここに足す
	public UICenterOnChild centerOnChild
	{
		get
		{
			if (m_CenterOnChild == null) m_CenterOnChild = GetComponentInChildren<UICenterOnChild>(true);
			if (m_CenterOnChild == null) m_CenterOnChild = gameObject.AddComponent<UICenterOnChild>();
			return m_CenterOnChild;
		}
	}

	void Start() { Origin(); }
	Vector3 Origin()
	{
		if (!m_HasOrigin) { m_HasOrigin = true; m_Origin = transform.localPosition; }
		return m_Origin;
	}

	// 最初の位置 (スクロール前) に戻す
	public void ResetPosition()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
		transform.localPosition = Origin();
	}
	// クリップ範囲の動きは持たないので、戻す必要もない
	public bool RestrictWithinBounds(bool instant) { return false; }
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);
	public OnCenterCallback onCenter;

	// target がスクロールビューの中央に来るよう寄せる
	public void CenterOn(Transform target)
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		if (sv == null || target == null) return;
		Vector3 p = target.localPosition;
		for (Transform t = target.parent; t != null && t != sv.transform; t = t.parent)
			p = Vector3.Scale(p, t.localScale) + t.localPosition;
		Vector3 pos = sv.transform.localPosition - Vector3.Scale(p, sv.transform.localScale);
		pos.z = sv.transform.localPosition.z;
		SpringPanel.Begin(sv.gameObject, pos, 8f);
		if (onCenter != null) onCenter(target.gameObject);
	}
}
