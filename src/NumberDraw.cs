/*
 * Shows an integer in an NGUI label that counts toward its target over several frames. NumberSet
 * stores the target, clamped to the largest value that fits the column count, and flags a change.
 * Update then moves the shown value a tenth of the remaining gap per frame and formats it with
 * padding, an optional plus sign and a unit. When m_nNumberLast is int.MaxValue there is no
 * previous value, so the next Update shows the target without counting.
 */
using UnityEngine;

/// <summary>
/// 文字数の可変可能な数値表示
/// </summary>
public class NumberDraw : MonoBehaviour
{
	//フォント
	private	UIFont			m_uiFont;

	//アウトプット用のラベル
	[SerializeField]
	private			UILabel			m_uiLabel			= null;

	//桁数
	[SerializeField]
	private			int				m_nColumn			= 6;
	/// <summary>
	/// 桁数
	/// </summary>
	public	int	column
	{
		get { return m_nColumn; }
		set { m_nColumn = value; }
	}

	//文字幅
	[SerializeField]
	private			int				m_nIntervalOffset	= 0;
	/// <summary>
	/// 文字幅
	/// </summary>
	public	int	intervalOffset
	{
		get { return m_nIntervalOffset; }
		set { m_nIntervalOffset = value; }
	}

	[SerializeField]
	private			UIAnchor.Side	m_Anchor			= UIAnchor.Side.Center;
	/// <summary>
	/// 表示原点位置
	/// </summary>
	public	UIAnchor.Side	anchor
	{
		get { return m_Anchor; }
		set { m_Anchor = value; }
	}
	
	//文字単位
	[SerializeField]
	private			eUnit				m_Unit				= eUnit.None;
	/// <summary>
	/// 単位
	/// </summary>
	public	eUnit	unit
	{
		get { return m_Unit; }
		set { m_Unit = value; }
	}

	[SerializeField]
	private		eUnitPlace				m_UnitPlace			= eUnitPlace.Pre;
	/// <summary>
	/// 単位の位置
	/// </summary>
	public	eUnitPlace	unitPlace
	{
		get { return m_UnitPlace; }
		set { m_UnitPlace = value; }
	}

	//空のスペースの詰め方(FillSpace:指定文字列数までスペースを挿入,FillZero：No埋める,None:空白挿入せず詰める)
	[SerializeField]
	private			eLeftSpace		m_FillSpace			= eLeftSpace.FillSpace;
	/// <summary>
	/// 空きスペースの詰め方
	/// </summary>
	public	eLeftSpace	fillSpace
	{
		get { return m_FillSpace; }
		set { m_FillSpace = value; }
	}

	[SerializeField]
	private			bool			m_bClipMaxNumber	= true;
	/// <summary>
	/// 上限を超えた値を入れることを許可するかどうか
	/// </summary>
	public	bool	clipMaxNumber
	{
		get { return m_bClipMaxNumber; }
		set { m_bClipMaxNumber = value; }
	}

	//プラス記号を表示するかどうか
	[SerializeField]
	public	bool			drawPlusSign;
	
	//数
	private			int				m_nNumber;
	//数(前回値)
	private			int				m_nNumberLast;
	//数(最大値)
	private			int				m_nMaxNumber;
	//数値に変動があったかどうか
	private			bool			m_bChanged;

	//単位指定
	public	enum	eUnit
	{
		None,
		Percent,
		Plus,
		Yen,
		Level,
		Pow,
		Ato,
		Pts,
		Ko
	}
	//単位指定
	public	enum	eUnitPlace
	{
		Pre,
		Post,
		Mid
	}

	//空きスペースの詰め方
	//FillSpace:指定文字列数までスペースを挿入,FillZero：No埋める,None:空白挿入せず詰める
	public	enum	eLeftSpace
	{
		FillSpace,
		FillZero,
		None
	}

	/// <summary>
	/// Indexed by (int)eUnit, so its order must match the enum.
	/// </summary>
	static string[] c_UnitStr = { string.Empty, "%","+", @"\", "Lv", "Pow", "あと", "Pts", "コ" };


	public UIFont uiFont
	{
		get { return m_uiFont; }
		set { m_uiFont = value; }
	}

	public UILabel uiLabel
	{
		get { return m_uiLabel; }
		set { m_uiLabel = value; }
	}

	/// <summary>
	/// Init runs before the first NumberSet because NumberSet reads the column count that Init
	/// sets.
	/// </summary>
	static public NumberDraw Create(Transform p_Parent, Vector3 p_Pos, UIAtlas p_Atlas, string p_SpName, 
										int p_nColumn, eUnit p_Unit, int p_nInitNumber, int p_nIntervalOffset = 0, 
										NGUIText.Alignment p_Align = NGUIText.Alignment.Right, UIFont p_Font = null)
	{
		NumberDraw l_cNumberDraw = null;

		l_cNumberDraw = new GameObject("NumberDraw"){transform = { parent = p_Parent, localPosition = p_Pos, localScale = Vector3.one }}.AddComponent<NumberDraw>();
		l_cNumberDraw.Init( p_nColumn, p_Unit, p_nIntervalOffset, p_Align, p_Font );
		l_cNumberDraw.NumberSet(p_nInitNumber);
		
		return l_cNumberDraw;
	}
	
	void Init(int p_nColumn, eUnit p_Unit, int p_nIntervalOffset, NGUIText.Alignment p_Align = NGUIText.Alignment.Right, UIFont p_Font = null)
	{
		m_Unit = p_Unit;
		m_nColumn = p_nColumn;
		m_nIntervalOffset = p_nIntervalOffset;

		// An existing child label is reused as it is. The font is applied only to a newly added
		// label, which gets the highest depth.
		if (m_uiLabel == null)
		{
			m_uiLabel = base.GetComponentInChildren<UILabel>();
			if (m_uiLabel == null)
			{
				m_uiLabel = NGUITools.AddWidget<UILabel>(base.gameObject, int.MaxValue);
				if (p_Font != null) m_uiFont = p_Font;
				m_uiLabel.bitmapFont = m_uiFont;
			}
		}
		m_uiLabel.alignment = p_Align;
		
		Init();
	}
	
	/// <summary>
	/// Resets the counter so the next Update shows the target directly. The maximum is 10^column -
	/// 1, for example 999999 for 6 columns.
	/// </summary>
	public void Init()
	{
		m_nNumberLast = int.MaxValue;
		m_bChanged = true;

		//桁数設定
		m_nMaxNumber = (int)(Mathf.Pow(10, m_nColumn) - 1);
	}	
	
	public void LayerSet( string p_LayerName )
	{
		gameObject.layer = LayerMask.NameToLayer( p_LayerName );
	}
	
	public	void NumberSet(int p_nNumber, bool p_bCountupAnim = true)
	{		
		//桁数を超えないように調整
		m_nMaxNumber = (int)(Mathf.Pow(10, m_nColumn) - 1);
		// Only values above the maximum are clamped; negative numbers pass through.
		if (m_bClipMaxNumber && p_nNumber > m_nMaxNumber)
		{
			p_nNumber = m_nMaxNumber;
		}

		m_nNumber = p_nNumber;
		m_bChanged = true;

		// Without count-up, the sentinel makes Update snap to the new value.
		if (!p_bCountupAnim) m_nNumberLast = int.MaxValue;
	}

	public void DepthSet(int p_nDepth)
	{
		m_uiLabel.depth = p_nDepth;
	}


	public void ColorSet(Color p_Color)
	{
		m_uiLabel.color = p_Color;
	}


	void Start()
	{
		// Start re-runs Init, so a value set through Create is shown without counting on the first
		// frame.
		Init();
	}
	
	void Update()
	{
		if (!m_bChanged)
		{
			return;
		}

		if (m_nNumberLast == int.MaxValue)
		{
			m_nNumberLast = m_nNumber;
		}

		//値を近似させる
		float l_fGap = m_nNumber - m_nNumberLast;

		// Example from 0 to 1000: the shown value goes 100, 190, 271 and so on, until a tenth of
		// the gap is 1 or less and it snaps to the target. A falling value gives a negative step,
		// which is never above 1, so it jumps straight down.
		if (Mathf.Abs(l_fGap) > 100.0f)
		{
			l_fGap *= 0.1f;
		}
		else
		{
			l_fGap *= 0.1f;
		}
		m_nNumberLast += (int)l_fGap;

		if (l_fGap <= 1.0f)
		{
			m_nNumberLast = m_nNumber;
		}

		if (m_nNumber == m_nNumberLast)
		{
			m_bChanged = false;
		}


		//値を確定する
		int l_nDispVal = m_nNumberLast;

		//数値->文字列
		string l_strOutVal;
		// With 4 columns, 42 becomes "  42" under FillSpace, "0042" under FillZero and "42" under
		// None.
		if (m_FillSpace == eLeftSpace.FillSpace) l_strOutVal = string.Format("{0," + m_nColumn + "}", l_nDispVal);
		else if (m_FillSpace == eLeftSpace.None) l_strOutVal = l_nDispVal.ToString();
		else l_strOutVal = string.Format("{0:D" + m_nColumn + "}", l_nDispVal);

		// Zero also gets a plus sign; negative values keep their own minus.
		if (drawPlusSign && l_nDispVal >= 0)
		{
			l_strOutVal = "+" + l_strOutVal;
		}

		//単位をつける
		if (m_Unit != eUnit.None)
		{
			//前か後ろか
			if (m_UnitPlace == eUnitPlace.Pre)
			{
				// Only Pre puts the unit in front; Post and Mid both append it.
				l_strOutVal = c_UnitStr[(int)m_Unit] + l_strOutVal;
			}
			else
			{
				l_strOutVal += c_UnitStr[(int)m_Unit];
			}
		}

		m_uiLabel.text = l_strOutVal;
	}

}
