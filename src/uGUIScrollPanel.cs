///////////////////////////////////////////////////////////////////////////////////////////////////
//
//  uGUIScrollPanel.cs
//	スクロールパネルクラス
//
///////////////////////////////////////////////////////////////////////////////////////////////////
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Scrolls a GridLayoutGroup by moving its local y between 0 and contents height minus view height,
/// and keeps a generated vertical scrollbar in step both ways. Content height counts grid rows from
/// the container's child count.
/// </summary>
public class uGUIScrollPanel : MonoBehaviour {

	/// <summary>
	/// Must be assigned before Awake, which reads its cellSize.
	/// </summary>
	public UnityEngine.UI.GridLayoutGroup container;

	private Canvas 					m_Canvas;
	private CanvasRenderer			m_Renderer;
	private UnityEngine.UI.Mask		m_Mask;
	private UnityEngine.UI.Image	m_Image;

	private float m_fContentsHeight;
	private float m_fContainerHeight;

	private RectTransform	m_Tr;

	private UnityEngine.UI.ScrollRect	m_ScrollView;		// スクロールビュー
	private UnityEngine.UI.Scrollbar	m_Bar;				// スクロールバー
	/// <summary>
	/// Container position seen in the previous LateUpdate, used to refresh the bar only after
	/// movement.
	/// </summary>
	private Vector3 m_LastPos;

	private Vector2	m_CellSize;
	private int	m_nColumnNum;

	private static Sprite	s_ButtonSp;
	private GameObject		m_prefDefaultVScrollbar;
	private GameObject		m_prefDefaultButton;
	private static string eTAG = "uGUIScrollPanel";

	public int columnNum {
		get { return( m_nColumnNum ); }
		set {
			m_nColumnNum = value;
			container.constraintCount	= m_nColumnNum;
			// cellSize is split across the columns from the width taken at Awake; with 300 and 3
			// columns each cell is 100. Setting 0 divides by zero before CalcContentsHeight guards
			// it.
			container.cellSize			= new Vector2( m_CellSize.x / m_nColumnNum, m_CellSize.y );
			CalcContentsHeight();
		}
	}

	void Awake() {
		m_nColumnNum	= 1;	// デフォルトで1
		// Full cell width is captured once here; columnNum divides this value, not the current
		// one, so repeated sets do not shrink cells further.
		m_CellSize		= container.cellSize;
	}

	// Use this for initialization
	void Start () {
		if( s_ButtonSp == null ) {
			// Static, so the search runs only until one instance finds it; the first sprite named
			// UISprite is kept.
			Sprite[] sprites = Resources.FindObjectsOfTypeAll<Sprite>();
			foreach( var value in sprites ) {
				if( value.name == "UISprite" ) {
					s_ButtonSp = value;
					break;
				}
			}
		}

		m_Canvas		= this.GetComponent<Canvas>();
		m_Renderer		= this.GetComponent<CanvasRenderer>();
		m_Mask			= this.GetComponent<UnityEngine.UI.Mask>();
		m_Image			= this.GetComponent<UnityEngine.UI.Image>();

		m_ScrollView	= this.GetComponentInChildren<UnityEngine.UI.ScrollRect>();

		m_Tr			= container.GetComponent<RectTransform>();
		// View height is read once here; later changes to the container size are not picked up.
		m_fContainerHeight	= m_Tr.sizeDelta.y;

		// Bar must exist before CalcContentsHeight, which returns early without it.
		ScrollBarCreate();
		CalcContentsHeight();
	}

	// スクロールバーの生成
	private void ScrollBarCreate() {
		if( m_prefDefaultVScrollbar == null ) {
			m_prefDefaultVScrollbar = (GameObject)Resources.Load( "GUI/DefaultVScrollbar" );
		}
		m_Bar = GameObject.Instantiate( m_prefDefaultVScrollbar ).GetComponent<UnityEngine.UI.Scrollbar>();
		m_Bar.transform.SetParent( this.transform );
		m_Bar.onValueChanged.AddListener( onScrollBarValueChange );
		RectTransform aTr		= m_Bar.GetComponent<RectTransform>();
		aTr.offsetMin			= new Vector2( 0.0f, 0.0f );
		// Bar is 20 wide and as tall as the view, placed 10 inside half the full cell width: width
		// 300 puts it at x 140.
		aTr.offsetMax			= new Vector2( 20.0f, m_fContainerHeight );
		aTr.localPosition		= new Vector3( (m_CellSize.x / 2.0f) - 10.0f, 0.0f, 0.0f );
		aTr.localScale			= Vector3.one;
		ScrollBarVisible( false );
	}

	// ScrollBar可視性変更
	private void ScrollBarVisible( bool p_bVisible) {
		m_Bar.gameObject.SetActive( p_bVisible );
	}

	// ScrollBarの状態を更新する
	private void ScrollBarForceUpdate () {
		// ConteinerのPositionの位置から計算する.
		float fPos = (float)container.transform.localPosition.y / (m_fContentsHeight - m_fContainerHeight);
		m_Bar.onValueChanged.RemoveListener( onScrollBarValueChange );
		m_Bar.value = fPos;
		m_Bar.onValueChanged.AddListener( onScrollBarValueChange );
	}

	private void onScrollBarValueChange( float p_Position ) {
		Vector3 aVecTemp;
		aVecTemp		= container.transform.localPosition;
		// Inverse of ScrollBarForceUpdate: 0.5 with contents 500 and view 200 gives y 150.
		aVecTemp.y		= (m_fContentsHeight - m_fContainerHeight) * p_Position;
		container.transform.localPosition = aVecTemp;
	}

	/// <summary>
	/// ボタンの追加
	/// </summary>
	public UnityEngine.UI.Button AddButton( string p_Text, int p_nTag, string p_StringValue = null ) {
		UnityEngine.UI.Button	a_Button	= this.CreateButton( p_nTag, p_StringValue );
		// Closure captures the button so the shared handler can read its tag.
		a_Button.onClick.AddListener( () => {
			this._onButtonDidPush( a_Button );
		 } );
		this.SetButtonText( a_Button, p_Text );
		this.AddContent( a_Button.gameObject );
		a_Button.transform.localScale	= Vector3.one;	// 何故か変なサイズになることがあるので
		return( a_Button );
	}

	private UnityEngine.UI.Button CreateButton( int p_nTag, string p_StringValue = null ) {
		if( m_prefDefaultButton == null ) {
			m_prefDefaultButton = (GameObject)Resources.Load( "GUI/DefaultButton" );
		}
		//// 生成
		UnityEngine.UI.Button a_Button	= GameObject.Instantiate( m_prefDefaultButton ).GetComponent<UnityEngine.UI.Button>();
		// Tag and string ride on a GeneralData component and are read back when clicked.
		GeneralData aGeneralData		= a_Button.gameObject.AddComponent<GeneralData>();
		aGeneralData.intValue			= p_nTag;
		aGeneralData.stringValue		= p_StringValue;
		return( a_Button );
	}

	public void SetButtonText( UnityEngine.UI.Button p_Button, string p_Text ) {
		// Requires a child named Text under the button prefab.
		UnityEngine.UI.Text a_Text	= p_Button.transform.FindChild( "Text" ).GetComponent<UnityEngine.UI.Text>();
		a_Text.text					= p_Text;
	}
	// ボタンが押されたら
	private void _onButtonDidPush( UnityEngine.UI.Button p_Button ) {
		// Buttonのイベント通知をする.
		if( onButtonDidPush != null ) {
			// Raised only if a listener is set.
			GeneralData aGeneralData	= p_Button.gameObject.GetComponent<GeneralData>();
			onButtonDidPush( p_Button, aGeneralData.intValue, aGeneralData.stringValue );
		}
	}

	public System.Action<UnityEngine.UI.Button, int, string> onButtonDidPush;		// ボタンが押されると呼ばれます

	// コンテンツの追加
	public void AddContent( GameObject p_Object ) {
		p_Object.transform.SetParent( container.transform );
		CalcContentsHeight();
	}

	// コンテンツの削除（ゲームオブジェクトの削除はここでは行わない）
	public void RemoveContent( GameObject p_Object ) {
		// Only detaches; the caller owns and destroys the object.
		p_Object.transform.parent		= null;
		CalcContentsHeight();
	}

	// コンテンツの再計算
	public void CalcContentsHeight() {
		if( m_nColumnNum == 0 ) {
			m_nColumnNum = 1;	// 0プロテクト
		}
		// Before Start the bar does not exist yet; Start recalculates once it is created.
		if( m_Bar == null ) { return; }
		// Rows by ceiling division: 7 children in 3 columns gives (7+2)/3 = 3 rows; with cell
		// height 50, contents height is 150.
		int aContentsNum = ((container.transform.childCount + (m_nColumnNum - 1)) / m_nColumnNum);
		m_fContentsHeight			= container.cellSize.y * aContentsNum;
		// Bar size is the visible fraction, e.g. view 200 over contents 500 gives 0.4; no content
		// gives a full bar. The bar shows only when contents exceed the view.
		if( m_fContentsHeight == 0.0f )	{ m_Bar.size = 1.0f; }
		else							{ m_Bar.size = (float)m_fContainerHeight / m_fContentsHeight; }
		ScrollBarVisible( m_fContentsHeight > m_fContainerHeight );
		ScrollBarForceUpdate();
	}

	public void Clear() {
		List<GameObject> aDelList = new List<GameObject>();
		// Children are deactivated and detached before recounting because Destroy takes effect
		// later in the frame and they would otherwise still be counted.
		for( int i = 0, iMax = container.transform.childCount; i < iMax; i++ ) {
			GameObject aObj = container.transform.GetChild( i ).gameObject;
			aDelList.Add( aObj );
			aObj.SetActive( false );
		}
		container.transform.DetachChildren();
		CalcContentsHeight();

		foreach( GameObject aObj in aDelList ) {
			GameObject.Destroy( aObj );
		}
	}

	/// <summary>
	/// 再配置を行う.
	/// </summary>
	public void Reposition() {
	}

	// Update is called once per frame
	void Update () {
	}
	void LateUpdate () {
		Vector3 aPos = container.transform.localPosition;
		// Clamps every frame, so anything that moves the container past the range is pulled back:
		// contents 500 and view 200 keep y within 0 to 300.
		if( m_fContainerHeight >= m_fContentsHeight ) {
			// ScrollViewの高さよりも全体の高さが小さかったら、強制的にY=0;
			aPos.y = 0.0f;
		}else{
			if( aPos.y < 0.0f ) {
				aPos.y = 0.0f;
			}
			if( aPos.y > m_fContentsHeight - m_fContainerHeight ) {
				aPos.y = m_fContentsHeight - m_fContainerHeight;
			}
		}
		container.transform.localPosition = aPos;

		// 移動したことにより、ScrollBarの位置を更新
		Vector3 aPosOffs = aPos - m_LastPos;
		m_LastPos = aPos;
		// Bar is refreshed only when y actually changed since the last frame.
		if( aPosOffs.y != 0.0f ) {
			ScrollBarForceUpdate();
		}
	}
}
