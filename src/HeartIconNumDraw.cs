/*
 * Builds a horizontal row of heart icons, each an instance of an Animator prefab, and shows a
 * count by firing the triggers IN, ON, OUT and OFF on them. Create spawns a host GameObject and
 * runs the private Init, which instantiates and positions the icons and then calls NumSet. The
 * public Init instead uses icons already assigned to m_Icons. NumSet keeps a bitmask of which
 * icons were lit last time, so entry and exit animations play only for icons whose state changed.
 */
using UnityEngine;


public class HeartIconNumDraw : MonoBehaviour
{
	int m_nNumMax;
	public Animator[] m_Icons;
	bool m_bInitialized;
	int m_DispFlag;
	int m_nNum;
	int m_nNumLast;

	NumberDraw m_NumberDraw;

	/// <summary>
	/// p_nColumn becomes the icon count. The anchor stays at its default of Right, so icons grow
	/// leftward from the parent point. p_nWidth and p_nHeight are one icon's size in local units.
	/// </summary>
	static public HeartIconNumDraw Create( Transform p_Parent,Vector3 p_Pos ,GameObject p_HeartIconPref,int p_nWidth, int p_nHeight, int p_nColumn, int p_nInitNumber, int p_nIntervalOffset = 0 )
	{
		HeartIconNumDraw l_cHeartIconNumDraw = null;

		l_cHeartIconNumDraw = new GameObject("HeartIconNumDraw"){transform = { parent = p_Parent, localPosition = p_Pos, localScale = Vector3.one }}.AddComponent<HeartIconNumDraw>();
		l_cHeartIconNumDraw.Init(p_HeartIconPref, p_nWidth, p_nHeight, p_nColumn, p_nInitNumber, p_nIntervalOffset);

		return l_cHeartIconNumDraw;
	}


	public void LayerSet( string p_LayerName )
	{
		gameObject.layer = LayerMask.NameToLayer( p_LayerName );
	}

	public void Init( int p_nInitNum,int p_nIntervalOffset)
	{
		m_nNum = p_nInitNum;
		m_nNumMax = m_Icons.Length;
		m_nNumLast = -1;

		NumSet(p_nInitNum);
	}

	/// <summary>
	/// Icons are placed side by side with a step of width plus p_nIntervalOffset, and the start
	/// point puts the first icon's edge on the anchor. Example with Right, width 40, offset 4 and
	/// three icons: x = -20, -64, -108.
	/// </summary>
	void Init( GameObject p_HeartIconPref, int p_nWidth, int p_nHeight, int p_nNumMax, int p_nInitNum, int p_nIntervalOffset, UIAnchor.Side p_Anchor = UIAnchor.Side.Right )
	{
		m_nNum = p_nInitNum;
		m_nNumMax = p_nNumMax;
		m_nNumLast = -1;

		float l_fWidth	= (float)p_nWidth;
		float l_fHeight = (float)p_nHeight;
		Vector3 l_StartPos = Vector3.zero;
		float l_fTotalWidth = 0.0f;



		l_fTotalWidth = p_nWidth* p_nNumMax;

		//インターバルを増やす
		if( p_nNumMax > 1 )
		{
			l_fTotalWidth += (p_nIntervalOffset ) * (p_nNumMax - 1);
		}

		bool l_bRevers = false;
		if( p_Anchor == UIAnchor.Side.Right || p_Anchor == UIAnchor.Side.BottomRight || p_Anchor == UIAnchor.Side.TopRight )
		{
			l_StartPos.x = -(l_fWidth * 0.5f);
		}else if( p_Anchor == UIAnchor.Side.Left || p_Anchor == UIAnchor.Side.BottomLeft || p_Anchor == UIAnchor.Side.TopLeft )
		{
			l_StartPos.x = ( l_fWidth * 0.5f);
			l_bRevers = true;
		}else{
			// Centered case: a total width of 3*40 + 2*4 = 128 gives a first x of 44, so the row
			// spans -64 to 64.
			l_StartPos.x = (l_fTotalWidth * 0.5f) - ( l_fWidth * 0.5f);
		}


		if( p_Anchor == UIAnchor.Side.Top || p_Anchor == UIAnchor.Side.TopLeft || p_Anchor == UIAnchor.Side.TopRight )
		{
			// Top anchors shift the row down by half an icon height and bottom anchors shift it
			// up, so the row's edge sits on the anchor.
			l_StartPos.y = l_fHeight * -0.5f;
		}else if( p_Anchor == UIAnchor.Side.Bottom || p_Anchor == UIAnchor.Side.BottomLeft  || p_Anchor == UIAnchor.Side.BottomRight )
		{
			l_StartPos.y = l_fHeight * 0.5f;
		}else
		{
			l_StartPos.y = 0.0f;
		}


		Vector3 l_Offset = new Vector3( l_StartPos.x, l_StartPos.y, 0.0f);

		int l_nLoopMax = m_nNumMax;

		m_Icons = new Animator[l_nLoopMax];

		for (int l_nCntNum = 0; l_nCntNum < l_nLoopMax; l_nCntNum++)
		{
			// Each new icon is parented to this row and placed at the current l_Offset.
			m_Icons[l_nCntNum] = Instantiate(p_HeartIconPref).GetComponent<Animator>();
			m_Icons[l_nCntNum].transform.SetParent(transform, false);
			m_Icons[l_nCntNum].transform.localPosition = l_Offset;

			//出現順を左から右から決める位置Offsetの方向を決める
			if (l_bRevers)
			{
				l_Offset.x += (l_fWidth + p_nIntervalOffset);
			}
			else
			{
				l_Offset.x -=(l_fWidth + p_nIntervalOffset);
			}


	}
		NumSet(p_nInitNum);
	}


	/// <summary>
	/// Icons 0 to p_nLeftDarkNum-1 are forced dark, the next p_nNum icons are lit, and the rest are
	/// off. With p_bAnim, a lit icon that goes dark plays OUT and a dark icon that lights plays IN;
	/// otherwise ON and OFF set the state directly. The first call after setup never animates
	/// because m_bInitialized is still false.
	/// </summary>
	public void NumSet(int p_nNum, int p_nLeftDarkNum=0, bool p_bAnim=true)
	{
		m_nNumLast = m_nNum;
		m_nNum = p_nNum; 

		if (!m_bInitialized) p_bAnim = false;

		int l_nDispFlag = 0;


		// Keeps at least one icon outside the forced-dark span.
		if (p_nLeftDarkNum >= m_Icons.Length)
		{
			p_nLeftDarkNum = m_Icons.Length-1;

		}
		for (int l_nCntNum=0; l_nCntNum<p_nLeftDarkNum; l_nCntNum++)
		{
			if ((m_DispFlag & (1<<l_nCntNum)) != 0 && p_bAnim)
			{
				// Pending triggers are cleared first so that only the new one stays queued on the
				// Animator.
				m_Icons[l_nCntNum].ResetTrigger("IN");
				m_Icons[l_nCntNum].ResetTrigger("ON");
				m_Icons[l_nCntNum].ResetTrigger("OFF");
				m_Icons[l_nCntNum].SetTrigger("OUT");
			}else
			{
				m_Icons[l_nCntNum].ResetTrigger("IN");
				m_Icons[l_nCntNum].ResetTrigger("OUT");
				m_Icons[l_nCntNum].ResetTrigger("ON");
				m_Icons[l_nCntNum].SetTrigger("OFF");
			}

		}


		for (int l_nCntNum=p_nLeftDarkNum; l_nCntNum<m_nNumMax; l_nCntNum++)
		{
			// Example: with 5 icons, 1 dark and a count of 2, icons 1 and 2 are lit and icons 3
			// and 4 are turned off.
			if (l_nCntNum-p_nLeftDarkNum < m_nNum)
			{
				if ((m_DispFlag & (1<<l_nCntNum)) == 0 && p_bAnim)
				{
					m_Icons[l_nCntNum].ResetTrigger("OUT");
					m_Icons[l_nCntNum].ResetTrigger("ON");
					m_Icons[l_nCntNum].ResetTrigger("OFF");
					m_Icons[l_nCntNum].SetTrigger("IN");
				}else
				{
					m_Icons[l_nCntNum].ResetTrigger("IN");
					m_Icons[l_nCntNum].ResetTrigger("OUT");
					m_Icons[l_nCntNum].ResetTrigger("OFF");
					m_Icons[l_nCntNum].SetTrigger("ON");
				}
				// Only lit icons set their bit, so forced-dark icons count as unlit on the next
				// call. The index is masked to the 0-31 bit range of an int.
				l_nDispFlag |= (1<<(l_nCntNum&31));
			}else
			{
				m_Icons[l_nCntNum].ResetTrigger("ON");
				m_Icons[l_nCntNum].ResetTrigger("IN");
				m_Icons[l_nCntNum].ResetTrigger("OUT");
				m_Icons[l_nCntNum].SetTrigger("OFF");
			}
		}

		m_DispFlag = l_nDispFlag;
		m_bInitialized = true;
	}

	public void DepthSet(int p_nDepth)
	{


		//子要素すべての深さを設定
		foreach( Animator children in m_Icons)
		{
			UISprite[] comChilds =	children.gameObject.GetComponentsInChildren<UISprite>();

			foreach( UISprite depthTarget in comChilds)
				depthTarget.depth = p_nDepth;
		}
	}


	public void ColorSet(Color p_Color)
	{

		//子要素のハートすべてに色を反映
		foreach( Animator children in m_Icons)
		{
			UISprite[] comChilds =	children.gameObject.GetComponentsInChildren<UISprite>();

			foreach( UISprite spriteChild in comChilds)
				spriteChild.color = p_Color;
		}
	}

	/// <summary>
	/// ハートのオブジェクトのTransformを返す
	/// </summary>
	/// <returns>The transform get.</returns>
	public Transform IconTransformGet( int p_nIndex)
	{
		// Out-of-range indices are clamped to the first or last icon.
		if (p_nIndex < 0) p_nIndex =  0;
		if (p_nIndex >= m_Icons.Length) p_nIndex =  m_Icons.Length-1;
		return m_Icons[p_nIndex].transform;
	}




	//*******************
	//MAIN
	//*


	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
