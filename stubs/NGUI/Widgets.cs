// Stand-in for NGUI 3.x: widgets (UIRect, UIWidget, UISprite, UITexture, UILabel), UIPanel, UIRoot, font/atlas handles,
// NGUIText, NGUIMath, NGUITools and Localization, written from how the game calls them.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public int absolute;
	}
	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }
	public UIRoot root { get { return gameObject.GetComponentInParent<UIRoot>(); } }

	public void SetAnchor(GameObject go) { SetAnchor(go, 0, 0, 0, 0); }
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
		leftAnchor.absolute = left; bottomAnchor.absolute = bottom; rightAnchor.absolute = right; topAnchor.absolute = top;
	}
	/// <summary>
	/// Both anchor updates do nothing in this stub, so the targets and offsets stored by SetAnchor
	/// never move or resize the rectangle; NGUI recomputes the position and size from the anchor
	/// targets.
	/// </summary>
	public void ResetAndUpdateAnchors() { }
	public void UpdateAnchors() { }
	public virtual void Invalidate(bool includeChildren) { }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color { get; set; } = Color.white;
	public override float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }
	public Pivot pivot { get; set; } = Pivot.Center;
	public int depth { get; set; }
	public int width { get; set; } = 100;
	public int height { get; set; } = 100;
	public bool autoResizeBoxCollider;

	// 0..1 offsets of the pivot inside the rectangle (x from the left, y from the bottom)
	Vector2 pivotOffset
	{
		get
		{
			int p = (int)pivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}
	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * width, y0 = -po.y * height;
			return new Vector4(x0, y0, x0 + width, y0 + height);
		}
	}
	// bottom-left, top-left, top-right, bottom-right
	public virtual Vector3[] localCorners
	{
		get
		{
			Vector4 d = drawingDimensions;
			return new[] { new Vector3(d.x, d.y), new Vector3(d.x, d.w), new Vector3(d.z, d.w), new Vector3(d.z, d.y) };
		}
	}
	public Vector2 localSize { get { return new Vector2(width, height); } }
	public Vector3 localCenter { get { Vector4 d = drawingDimensions; return new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f); } }

	public virtual Texture mainTexture { get { return null; } set { } }
	public virtual Vector4 border { get { return Vector4.zero; } }

	/// <summary>
	/// Empty in this stub; NGUI rounds the local position to whole units and sets the scale to plus
	/// or minus one, and UITexture's override does the same before resizing, which the override
	/// below skips.
	/// </summary>
	public virtual void MakePixelPerfect() { }
	/// <summary>
	/// Does nothing in this stub; NGUI flags the widget so that its panel rebuilds the geometry.
	/// </summary>
	public void MarkAsChanged() { }
	public void SetDimensions(int w, int h) { width = w; height = h; }
	// 親座標で左下が (x, y)、大きさ w x h になるよう置く
	public void SetRect(float x, float y, float w, float h)
	{
		SetDimensions((int)(w + 0.5f), (int)(h + 0.5f));
		Vector2 po = pivotOffset;
		transform.localPosition = new Vector3(x + po.x * w, y + po.y * h, transform.localPosition.z);
	}
}

public abstract class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }
	public Flip flip { get; set; }
}

public class UISprite : UIBasicSprite
{
	public string spriteName { get; set; } = "";
}

public class UITexture : UIBasicSprite
{
	public override Texture mainTexture { get; set; }
	public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

	public override void MakePixelPerfect()
	{
		if (mainTexture == null) return;
		SetDimensions((int)(mainTexture.width * uvRect.width + 0.5f), (int)(mainTexture.height * uvRect.height + 0.5f));
	}
}

public class UIFont : MonoBehaviour
{
	public int defaultSize = 16;
}
public class UIAtlas : MonoBehaviour { }

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	string m_Text = "";
	public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	public int fontSize { get; set; } = 16;
	public int defaultFontSize { get { return trueTypeFont != null ? fontSize : bitmapFont != null ? bitmapFont.defaultSize : 16; } }
	public UIFont bitmapFont { get; set; }
	public Font trueTypeFont { get; set; }
	public int maxLineCount { get; set; }
	public int spacingX { get; set; }
	public int spacingY { get; set; }
	public NGUIText.Alignment alignment { get; set; }
	public Overflow overflowMethod { get; set; }
	public Effect effectStyle { get; set; }
	public Color effectColor { get; set; } = Color.black;
	public Vector2 effectDistance { get; set; } = Vector2.one;
	public NGUIText.SymbolStyle symbolStyle { get; set; }

	static readonly Regex s_Markup = new Regex(@"\[([0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[biusc]|/?sub|/?sup)\]");

	// 描画の大きさの見積もり: 全角は fontSize、半角はその半分の幅、行は fontSize + spacingY
	public Vector2 printedSize
	{
		get
		{
			string[] lines = s_Markup.Replace(m_Text, "").Split('\n');
			float w = 0f;
			foreach (string l in lines)
			{
				float lw = 0f;
				foreach (char ch in l) lw += (ch < 0x100 ? fontSize * 0.5f : fontSize) + spacingX;
				if (lw > w) w = lw;
			}
			if (m_Text.Length == 0) return Vector2.zero;
			return new Vector2(w, lines.Length * fontSize + (lines.Length - 1) * spacingY);
		}
	}
}

public class UIPanel : UIRect
{
	float m_Alpha = 1f;
	Vector2 m_ClipSize;

	public override float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
	public int depth { get; set; }
	public int sortingOrder { get; set; }
	public float width { get { return GetViewSize().x; } }

	// クリップ範囲があればその大きさ、なければ画面の大きさ (UIRoot の単位)
	public Vector2 GetViewSize()
	{
		if (m_ClipSize.x > 0f && m_ClipSize.y > 0f) return m_ClipSize;
		UIRoot r = root;
		float h = r != null ? r.activeHeight : Screen.height;
		return new Vector2(Screen.height > 0 ? h * Screen.width / Screen.height : h, h);
	}
	public void SetRect(float x, float y, float w, float h)
	{
		m_ClipSize = new Vector2(w, h);
		transform.localPosition = new Vector3(x + w * 0.5f, y + h * 0.5f, transform.localPosition.z);
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public bool fitWidth;
	public bool fitHeight = true;

	// 仮想画面の高さ: 幅を合わせる時は画面の縦横比から求め、両方なら大きい方
	public int activeHeight
	{
		get
		{
			float h = manualHeight;
			if (fitWidth && Screen.width > 0)
			{
				float hw = (float)manualWidth * Screen.height / Screen.width;
				if (!fitHeight || hw > h) h = hw;
			}
			return Mathf.Max(1, (int)(h + 0.5f));
		}
	}

	void Awake() { UpdateScale(); }
	void Update() { UpdateScale(); }
	void UpdateScale()
	{
		float s = 2f / activeHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }
	public enum SymbolStyle { None, Normal, Colored }
}

public static class NGUIMath
{
	// t の下の有効なウィジェットの範囲を t のローカル座標で返す (回転は無視)
	public static Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (Vector3 c in w.localCorners)
			{
				Vector3 p = c;
				for (Transform tr = w.transform; tr != null && tr != t; tr = tr.parent)
					p = Vector3.Scale(p, tr.localScale) + tr.localPosition;
				min = any ? Vector3.Min(min, p) : p;
				max = any ? Vector3.Max(max, p) : p;
				any = true;
			}
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}

public static class NGUITools
{
	/// <summary>
	/// Empty in this stub; NGUI tells every widget and panel under go that its parent changed, so
	/// each one finds its panel again.
	/// </summary>
	public static void MarkParentAsChanged(GameObject go) { }

	// 子を切り離してから破棄する (childCount がすぐ 0 になる)
	public static void DestroyChildren(Transform t)
	{
		while (t.childCount > 0)
		{
			Transform c = t.GetChild(0);
			c.parent = null;
			Object.Destroy(c.gameObject);
		}
	}

	public static int AdjustDepth(GameObject go, int adjustment)
	{
		UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
		if (go.GetComponent<UIPanel>() != null)
		{
			foreach (UIPanel p in panels) p.depth += adjustment;
			return 1;
		}
		// Widgets are shifted and 2 is returned even when no UIPanel sits above go; NGUI changes
		// nothing and returns 0 in that case, and also returns 0 for a null go.
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += adjustment;
		return 2;
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.layer = parent.layer;
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go.AddComponent<T>();
	}

	// depth が int.MaxValue なら parent の下で一番手前の次
	public static T AddWidget<T>(GameObject go, int depth) where T : UIWidget
	{
		if (depth == int.MaxValue)
		{
			depth = 0;
			foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth + 1);
		}
		T widget = AddChild<T>(go);
		widget.depth = depth;
		return widget;
	}
	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName) { return AddSprite(go, atlas, spriteName, int.MaxValue); }
	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName, int depth)
	{
		// The atlas argument is ignored; NGUI assigns it to the sprite and picks a simple or
		// sliced type from the sprite's border.
		UISprite sp = AddWidget<UISprite>(go, depth);
		sp.spriteName = spriteName;
		return sp;
	}

	public static void UpdateWidgetCollider(GameObject go)
	{
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
	}
}

public static class Localization
{
	static string s_Language;
	static Dictionary<string, string> s_Dict;

	// 言語名 = Resources の "key = value" 行のテキスト名
	public static string language
	{
		get { return s_Language; }
		set { s_Language = value; s_Dict = null; }
	}

	public static string Get(string key)
	{
		if (s_Dict == null)
		{
			s_Dict = new Dictionary<string, string>();
			TextAsset ta = string.IsNullOrEmpty(s_Language) ? null : Resources.Load<TextAsset>(s_Language);
			if (ta != null)
				foreach (string line in ta.text.Split('\n'))
				{
					int i = line.IndexOf('=');
					if (i > 0) s_Dict[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim().Replace("\\n", "\n");
				}
		}
		string v;
		return key != null && s_Dict.TryGetValue(key, out v) ? v : key;
	}
}
