/*
 * Drives a popup dialog made of NGUI widgets. The dialog sits on a parent panel above every other
 * panel there, shows up to two buttons laid out by type, and slides its window in from below over
 * a fading backdrop. A button press reads the tag stored on the touched object and passes it to a
 * delegate; with no delegate the dialog closes, slides out and destroys itself. A static list
 * tracks live dialogs so that those from an earlier scene can be destroyed on scene change. The
 * usual order is instantiate (Awake registers the dialog once ColdInit has run), AttachParent,
 * Init, Open; onOpened then unlocks input, and Close leads to onClosed, which destroys the object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Dialog : MonoBehaviour
{
	/// <summary>
	/// Used only as the log tag in FadeAreaAdjust.
	/// </summary>
	private static string eTAG = "DialogBase";
	/// <summary>
	/// Init uses this value to decide how many buttons stay active: NoButton keeps 0, OK keeps 1
	/// and the other three keep 2. ButtonLabelSpSetDefault reads the same value back through
	/// m_ButtonType.
	/// </summary>
	public enum eType
	{
		NoButton,	// ボタン無し
		OK,			// ボタン
		YesNo,		// ボタン 左:4　右:79
		RetryCancel,// ボタン 左:165 右:255
		NegativeYesNo,// ボタン Yes/左 No/右
	};

	// ボタンの色.
	public enum eColor
	{
		Blue,
		Red,
		Gray,
		Gold,
	}
	/// <summary>
	/// Indexed by (int)eColor, so this order must match the enum. Init gives slot 0 (the left or
	/// single button) index 0 and slot 1 (the right button) index 1.
	/// </summary>
	private static string[] c_ButtonColor = new string[]
	{
		"ui_button_b",
		"ui_button_r",
		"ui_button_g",
		"ui_button_gold",
	};

	// 最前面固定用に使用する特別なdepth値.
	public static int c_DepthAlwaysFront = 999;

	/// ボタン入力拒否。
	protected bool m_bInputDisable = false;

	/// ボタンが押された時のスロットの型
	public delegate void onDialogButtonDidPush(Dialog sender, string buttonTag);
	/// <summary>
	/// When this is set, onButtonDidPush passes the tag here and leaves closing to the handler;
	/// when it is null, the dialog closes itself.
	/// </summary>
	protected onDialogButtonDidPush m_Del;
	/// <summary>
	/// Write-only. Init overwrites it with its own p_Del argument.
	/// </summary>
	public onDialogButtonDidPush del { set { m_Del = value; } }

	//! 開く時/閉じる時に呼ばれる関数の型.
	public delegate void onDialogOpened(Dialog sender);
	/// <summary>
	/// Stored by Open and invoked in onOpened after input has been unlocked.
	/// </summary>
	protected onDialogOpened m_OpenDel = null;

	public delegate void onDialogClosed(Dialog sender);
	/// <summary>
	/// Stored by Close and invoked in onClosed just before Destroy.
	/// </summary>
	protected onDialogClosed m_CloseDel = null;
	public string memo;

	/// ダイアログボタンの基本タグ
	public const string eNone    = "none";
	/// <summary>
	/// Init writes these tags onto the buttons. onButtonDidPush reads them back from the touched
	/// object's GeneralData. CloseButton_Enable matches eClose.
	/// </summary>
	public const string eYes     = "yes";
	public const string eNo      = "no";
	public const string eOK      = "ok";
	public const string eCancel  = "cancel";
	public const string eClose   = "close";
	public const string eRetry   = "retry";


	// Widght
	public UIWidget fade;							//! フェード用
	/// <summary>
	/// Moved vertically by Open_Exec and Close, and horizontally by ScrollOut and ScrollIn.
	/// </summary>
	public GameObject window;						//! ウィンドウ
	public UIScrollView scrollView;					//! スクロールビュー
	public UIGrid contentGrid;						//! コンテンツ格納用グリッド
	public UISprite bodySprite;						//! 背景スプライト
    public UILabel titleLabel;						//! タイトルラベル
	public UILabel messageLabel;					//! メッセージラベル
	/// <summary>
	/// Read once, by HeightAdjust in Start.
	/// </summary>
	public bool fitDeviceHeight;					//! デバイスのスクリーン高さに合わせる

	/// <summary>
	/// Affects three things: the fade rect height, the open target Y (moved down by half the
	/// header) and the window height when fitDeviceHeight is set.
	/// </summary>
	public bool spaceHeader;						//! ヘッダー分、表示していないときスぺーシング設定 ヘッダーの高さは　c_HeaderHeight
	/// <summary>
	/// Only shortens the fade rect in FadeAreaAdjust.
	/// </summary>
	public bool spaceHeaderItemBox;					//! ヘッダー＋所持アイテムボタン表示していないときにスペーシング設定
	/// <summary>
	/// Raises and shortens the fade rect, moves the open target Y up by half the footer, and
	/// shortens the window when fitDeviceHeight is set.
	/// </summary>
	public bool spaceFooter;						//! フッター分、表示していない時にスペーシング設定 フッタの高さは　c_FotterHeiget
	public UIButtonTween[] buttons;					//! ボタン配列
	/// <summary>
	/// Added to both the off-screen Y and the open target Y. HeightAdjust fills it only while it is
	/// still 0.
	/// </summary>
	public float offsetY;							//! 移動先要素とのずれ
	/// <summary>
	/// Open_Exec waits this many seconds before animating; when it is 0 or less, it waits a single
	/// frame.
	/// </summary>
	public float delay;
	/// <summary>
	/// Captured in AttachParent as the window's resting Y and used as the base of the open target,
	/// so AttachParent should run before Open.
	/// </summary>
	[HideInInspector] public float orgWindowY;

	/// <summary>
	/// A value of 0 makes FadeAreaAdjust skip the rect setup. ScrollIn restores the fade to this
	/// value.
	/// </summary>
	public float fadeAlpha = 0.7f;	//! 開時の背景フェードの濃さ
	public GameObject[] etcObjects;					//! その他のオブジェクト

	/// <summary>
	/// These three arrays run parallel to buttons and are filled by the protected Init(). A slot is
	/// null when its named child component is not found.
	/// </summary>
	private UISprite[] buttonBgs;	//! ボタン画像
	private UILabel[] buttonLabels;	//! ボタン文言
	private UISprite[] buttonTexts;  //! ボタン文言(スプライト)


	/// <summary>
	/// True only from onOpened until the next Close or Open().
	/// </summary>
	[HideInInspector] protected bool m_bOpened = false;				//!< 開いている。

	/// <summary>
	/// Recorded in Awake. CloseAtSceneLoad destroys the dialog when this differs from the new
	/// scene; Scene.NULL exempts it.
	/// </summary>
	private defSystem.Scene m_CreatedScene;			//< シーンを跨がないための
	private bool m_bButtonExclusive = false;						//!< 排他するかを保持(閉じた時に解除するため)
	/// <summary>
	/// Set by OpenAndParentScrollOut. Open_Exec slides it out, and Close slides it back and clears
	/// it so the slide-in happens once.
	/// </summary>
	private Dialog m_PrevDialog = null;

	// 出ているダイアログリスト.
	private static List<Dialog> s_DialogList;
	/// <summary>
	/// Returns false before ColdInit has run. Destroyed Unity objects compare equal to null, so
	/// entries already destroyed do not count.
	/// </summary>
	public static bool isSomeOpened
	{
		get
		{
			if ( null == s_DialogList )
			{
				return false;
			}
			if ( s_DialogList.Count == 0 )
			{
				return false;
			}
			for ( int i = 0; i < s_DialogList.Count; i ++ )
			{
				if ( s_DialogList[ i ] != null)
				{
					return true;
				}
			}
			return false;
		}
	}

	// アタッチ先を親にくっつけた上で調整。
	public void AttachParent( Transform p_Parent )
	{
		// Read before anything moves the window, so this is the layout position.
		orgWindowY = window.transform.localPosition.y;

		// Cached here; the panel property returns null until AttachParent has run.
		m_Panel = this.gameObject.GetComponent<UIPanel>();

		UIPanel parentPanel;
		// With no parent given, the dialog goes under the PanelManager mask anchor and takes its
		// depth and order from the mask panel.
		if ( p_Parent == null )
		{
			p_Parent = PanelManager.instance.alignmanMask.gameObject.transform;
			parentPanel = PanelManager.instance.panelMask;
		}
		else
		{
			parentPanel = p_Parent.GetComponent<UIPanel>();
			if ( parentPanel == null )
			{
				// 親を漁って UIPanelが見つかったら使う（上手くいけばダイアログマスクが適用される）
				parentPanel = p_Parent.GetComponentInParent<UIPanel>();
			}
		}
		// Starting at -1 means that with no panels found the dialog ends at depth 0 after the
		// increment. Example: parent depth 3 and other panel depths 2, 5 and 999 give a maximum of
		// 5, because 999 is excluded, so the dialog gets depth 6.
		int nMaxDepth = -1;
		int nMaxSortingOrder = 0;
		if ( parentPanel != null )
		{
			// The sorting order is seeded from the parent and applied to the panel at once; it is
			// raised again below.
			nMaxSortingOrder = parentPanel.sortingOrder;
			m_Panel.sortingOrder = nMaxSortingOrder;
			nMaxDepth = parentPanel.depth;
		}

		// まず出ているパネル探す
		UIPanel[] panels = p_Parent.GetComponentsInChildren<UIPanel>();
		// Scans every panel under the parent, including nested ones, skipping the dialog's own
		// root.
		foreach ( var curPanel in panels )
		{
			// 自身のパネルは除く
			if ( curPanel.gameObject != gameObject )
			{
				// 最前面用の DepthAlwaysFrontが見つからないかつ見つかった場合は最大値になる
				if ( curPanel.depth > nMaxDepth  &&  curPanel.depth != c_DepthAlwaysFront )
				{
					nMaxDepth = curPanel.depth;
				}
				if ( curPanel.sortingOrder > nMaxSortingOrder )
				{
					nMaxSortingOrder = curPanel.sortingOrder;
				}
			}
		}

		// +1で補正
		nMaxDepth ++;
		// Both increments put the dialog one step above the highest panel found.
		nMaxSortingOrder ++;

		// 自身のパネルに設定し
		UIPanel ownpanel = gameObject.GetComponent<UIPanel>();
		if ( ownpanel != null )
		{
			ownpanel.depth = nMaxDepth;
			ownpanel.sortingOrder = nMaxSortingOrder;
			// 子パネルもできれば一緒にあげる
			panels = gameObject.GetComponentsInChildren<UIPanel>();
			// Child panels are offset rather than assigned, which keeps their order relative to
			// each other. Example: a child at depth 2 under a dialog at depth 6 becomes 8.
			foreach ( var curPanel in panels )
			{
				if ( curPanel != ownpanel )
				{
					curPanel.depth += nMaxDepth;
					curPanel.sortingOrder += nMaxSortingOrder;
				}
			}
		}

		// Reparenting happens after the scan, so the dialog's own child panels are left out of it
		// unless the dialog was already under p_Parent.
		gameObject.transform.parent = p_Parent;

		GameUtils.LayerSet( gameObject, p_Parent.gameObject.layer );

		// Resets the transform so the dialog sits at the parent's origin at unit scale.
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;

		// Clearing this releases the m_bWaitOpen loops in Open_Exec.
		m_bWaitOpen = false;
	}

	/// <summary>
	/// Dialogs are tracked only if this runs before their Awake. Calling it again drops every entry
	/// already tracked.
	/// </summary>
	public static void ColdInit()
	{
		s_DialogList = new List<Dialog>();
	}

	// ダイアログが属しているシーンが閉じられたときに破棄してあげるようにする
	public static void CloseAtSceneLoad( defSystem.Scene p_NewScene )
	{
		// Dead slots are first set to null instead of removed, so the index loop is not shifted.
		// Destroy is deferred, and when OnDestroy runs later the entry is already gone.
		for ( int i = 0;  i < s_DialogList.Count;  i ++ )
		{
			// シーン識別子あり かつ シーンが変わった場合は破棄
			if (  s_DialogList[ i ] != null  &&  s_DialogList[ i ].m_CreatedScene != defSystem.Scene.NULL  &&
				  s_DialogList[ i ].m_CreatedScene != p_NewScene )
			{
				Destroy( s_DialogList[ i ].gameObject );
				s_DialogList[ i ] = null;
			}
		}

		// nullの要素は削除しておく。
		int  j = 0;
		// The index is not advanced after a removal, so the element that shifted into slot j is
		// checked next.
		while ( j < s_DialogList.Count )
		{
			if ( null == s_DialogList[ j ] )
			{
				s_DialogList.RemoveAt( j );
				continue;
			}
			j ++;
		}
	}

	public UIPanel panel { get { return m_Panel; } }
	/// <summary>
	/// These look up the UIPanel on each access instead of using m_Panel, so they work before
	/// AttachParent.
	/// </summary>
	public int panelDepth { get { return gameObject.GetComponent<UIPanel>().depth; } set { gameObject.GetComponent<UIPanel>().depth = value; } }
	public int sortingOrder { get { return gameObject.GetComponent<UIPanel>().sortingOrder; } set { gameObject.GetComponent<UIPanel>().sortingOrder = value; } }

	// Use this for early initialization
	void Awake ()
	{
		// The dialog is registered only when ColdInit has already created the list.
		if ( s_DialogList != null )
		{
			s_DialogList.Add(this);
		}
		// DontCloseOnLoad can later overwrite this with Scene.NULL.
		m_CreatedScene = GameSystem.currentSceneNo;
	}

	void OnDestroy()
	{
		if ( s_DialogList.Contains(this) )
		{
			s_DialogList.Remove(this);
		}
	}

	/// <summary>
	/// Finds the children named "Label", "LabelSp" and "Background" under each button. This must
	/// run before the label and color setters, which index these arrays; the public Init calls it
	/// first.
	/// </summary>
	protected void Init()
	{
		if( buttons != null && buttons.Length > 0 )
		{
			int num = buttons.Length;
			buttonLabels = new UILabel[num];
			buttonTexts = new UISprite[num];
			buttonBgs = new UISprite[num];
			for( int i=0; i<num; i++ )
			{
				buttonLabels[i] = GameUtils.FindComponentByObjectName<UILabel>( buttons[i].gameObject, "Label" );
				buttonTexts[i] = GameUtils.FindComponentByObjectName<UISprite>( buttons[i].gameObject, "LabelSp" );
				buttonBgs[i] = GameUtils.FindComponentByObjectName<UISprite>( buttons[i].gameObject, "Background" );
			}
		}
	}

	protected void DontCloseOnLoad()
	{
		// Scene.NULL is the value that CloseAtSceneLoad skips.
		m_CreatedScene = defSystem.Scene.NULL;
	}
	
	/*
	* @param	p_bEnableCloseButton    true:右上のボタンを表示する
	*/
	public void Init(string p_Title, string p_Message, eType p_Type, bool p_bEnableCloseButton, onDialogButtonDidPush p_Del )
	{
		// Rebuilds the button component arrays on every call.
		Init();

		del = p_Del;
		m_ButtonType = p_Type;

		// タイトルとメッセージの設定
		if( string.IsNullOrEmpty(p_Title) ){
			// An empty or null title hides the label instead of setting it.
			titleLabel.gameObject.SetActive(false);
		}
		else{
			TitleSet(p_Title);
		}

		// An empty or null message hides the label in the same way.
		if( string.IsNullOrEmpty(p_Message) ){
			messageLabel.gameObject.SetActive(false);
		}
		else{
			MessageSet(p_Message);
		}

		// 閉じるボタンの表示非表示
		CloseButton_Enable(p_bEnableCloseButton);
		
		// ボタン作成とタグ付け
		if( buttons != null && buttons.Length > 0 )
		{
			// The count starts at the full array length and the switch narrows it. The colors
			// default to each label's current color.
			int nButtonCount = buttons.Length;
			string[] labels = new string[ nButtonCount ];
			string[] labelTexts = new string[ nButtonCount ];
			Color[] colors = new Color[ nButtonCount ];
			for( int i = 0; i < nButtonCount; i++)
			{
				colors[i] = Color.white;
				labels[i] = null;
				colors[i] = ( buttonLabels[i] != null ) ? buttonLabels[i].color : Color.white;
			}

			// 文字列フレーム
			switch( p_Type )
			{
			// Each case fixes the count, writes the tags and sets the backgrounds. Slot 0 is left
			// and slot 1 is right. YesNo puts yes on the left; NegativeYesNo swaps them, so yes
			// sits on the right with color index 1.
			case eType.NoButton:
				nButtonCount = 0;
				break;
			case eType.OK:
				nButtonCount = 1;
				colors[0] = Color.white;
				labels[0] = "btn_ok";
				buttons[0].stringValue = eOK;
				buttonBgs[ 0 ].spriteName = c_ButtonColor[ 0 ];
				// This sound plays during Init, not when the dialog opens.
				SoundHelper.instance.SePlay(SoundHelper.eNo.se_ui_ok);
				break;
			case eType.YesNo:
				nButtonCount = 2;
				labels[ 1 ] = "btn_no";
				colors[1] = Color.white;
				buttons[1].stringValue = eNo;
				buttonBgs[ 1 ].spriteName = c_ButtonColor[ 1 ];

				if( buttons.Length >= 2 )
				{
					labels[0] = "btn_yes";
					colors[0] = Color.white;
					buttons[0].stringValue = eYes;
					buttonBgs[ 0 ].spriteName = c_ButtonColor[ 0 ];
				}
				break;
			case eType.NegativeYesNo:
				nButtonCount = 2;
				labels[1] = "btn_yes";
				colors[1] = Color.white;
				buttons[1].stringValue = eYes;
				buttonBgs[ 1 ].spriteName = c_ButtonColor[ 1 ];

				if( buttons.Length >= 2 )
				{
					labels[ 0 ] = "btn_no";
					colors[0] = Color.white;
					buttons[0].stringValue = eNo;
					buttonBgs[ 0 ].spriteName = c_ButtonColor[0];
				}		
				break;
			case eType.RetryCancel:
				nButtonCount = 2;
				labels[ 0 ] = "btn_retry";
				labels[ 1 ] = "btn_cancel";
				buttons[ 0 ].stringValue = eRetry;
				buttons[ 1 ].stringValue = eCancel;
				buttonBgs[ 0 ].spriteName = c_ButtonColor[ 0 ];
				buttonBgs[ 1 ].spriteName = c_ButtonColor[ 1 ];
				break;
			// An unlisted type keeps every button active with its existing tag.
			default:
				break;
			}

			// ボタン無効化
			for( int i = 0; i < buttons.Length; i ++ )
			{
				// Example: OK with three buttons hides slots 1 and 2. This runs after
				// CloseButton_Enable, so a close-tagged button at an index at or beyond the count
				// ends up hidden either way.
				if(  i >= nButtonCount )
				{
					buttons[i].gameObject.SetActive(false);
				}
			}

			// カラー設定
			for( int i = 0; i < nButtonCount; i++)
			{
				// The colors are applied only to the buttons that stay active.
				if( buttonLabels[ i ] != null )
				{
					buttonLabels[ i ].color = colors[ i ];
				}
			}

			//
			// 文字列を設定
			//

			if	( 0 == nButtonCount )
			{
				// ボタンなし
				if( buttons != null )
				{
					// With NoButton, every button, including a close button, is hidden.
					for( int i = 0; i < buttons.Length; i++ )
					{
						buttons[ i ].gameObject.SetActive(false);
					}
				}
			}
			else if ( 1 == nButtonCount )
			{
				// ボタン一つの場合

				// ボタンのタグを設定
				if( buttons.Length >= 2 ) 
				{
					buttons[ 1 ].gameObject.SetActive(false);
				}

				// ボタンの表示位置を変更
				Vector3 trans = buttons[ 0 ].transform.localPosition;
				// A single button is centered by moving it to x 0; its Y is kept.
				trans.x = 0;
				buttons[ 0 ].transform.localPosition = trans;

				if( buttonLabels[ 0 ] != null )
				{
					// The labels are localization keys, and only their looked-up text is shown.
					buttonLabels[ 0 ].text = Localization.Get( labels[ 0 ] );
				}
			}
			else
			{
				// ボタン2つ以上の場合
				for( int i = 0; i < nButtonCount; i++ )
				{
					if( buttonLabels[ i ] != null )
					{
						buttonLabels[ i ].text = Localization.Get( labels[ i ] );
					}
				}
			}
		}

		// onClosed calls ButtonExclusive(false) only if ButtonExclusive(true) was called after
		// this reset.
		m_bButtonExclusive = false;
	}

	/// <summary>
	/// ウィンドウの高さを変更
	/// </summary>
	public void WindowHeightSet( int p_nHeight )
	{
		// Does nothing when the window has no UIWidget.
		UIWidget widget = window.GetComponent<UIWidget>();
		if( widget != null )
		{
			widget.height = p_nHeight;
		}
	}

	/// <summary>
	/// ボタンの排他設定
	/// </summary>
	public void ButtonExclusive(bool p_bExclusive)
	{
		// The flag is recorded so that onClosed removes the mask once, when the dialog closes.
		if( p_bExclusive)
		{
			UIButtonTween.MaskTarget_Add( buttons );
			m_bButtonExclusive = true;
		}
		else
		{
			UIButtonTween.MaskTarget_Remove( buttons );
			m_bButtonExclusive = false;
		}
	}

	/// <summary>
	/// 閉じるボタンのタグを列挙してその
	/// </summary>
	public void CloseButton_Enable( bool p_bEnableCloseButton )
	{
		// Shows or hides only the buttons whose GeneralData tag equals eClose; each button is
		// expected to carry GeneralData.
		foreach ( UIButtonTween button in buttons )
		{
			GeneralData data = button.GetComponent<GeneralData>();
			if ( data.stringValue == eClose )
			{
				button.gameObject.SetActive( p_bEnableCloseButton );
			}
		}
	}

	/// <summary>
	/// タイトルを設定
	/// </summary>
	public void TitleSet( string p_Title )
	{
		// def.Keyword_Conv is applied to the title before it is shown; MessageSet does the same
		// for the message.
		titleLabel.text = def.Keyword_Conv( p_Title );
	}

	/// <summary>
	/// メッセージ本文
	/// </summary>
	public void MessageSet( string p_Mesasge )
	{
		messageLabel.text = def.Keyword_Conv( p_Mesasge );
	}

	/// <summary>
	/// ボタン文言の設定
	/// </summary>
	public void ButtonLabelSet( int p_nButtonNo, string p_Text, eColor p_ButtonColor = eColor.Blue)
	{
		// The bound is checked against buttonLabels. A slot without a "Label" child gets neither
		// the text nor the color.
		if( p_nButtonNo >= 0 && p_nButtonNo < buttonLabels.Length )
		{
			if( buttonLabels[p_nButtonNo] != null )
			{
				buttonLabels[p_nButtonNo].text = p_Text;
				buttonBgs[p_nButtonNo].spriteName = c_ButtonColor[ (int)p_ButtonColor ];
			}
		}
	}

	// ボタンラベル(スプライト)を設定
	public void ButtonLabelSpSet( int p_nButtonNo , string p_LabelSpriteName )
	{
		// MakePixelPerfect resizes the sprite to the size of its new image.
		if( p_nButtonNo >= 0 && p_nButtonNo < buttonTexts.Length )
		{
			if( buttonTexts[ p_nButtonNo ] != null )
			{
				buttonTexts[ p_nButtonNo ].spriteName = p_LabelSpriteName;
				buttonTexts[ p_nButtonNo ].MakePixelPerfect();
			}
		}
	}


	// ボタンラベル(デフォルト)を設定
	public void ButtonLabelSpSetDefault()
	{
		// Slots that no case fills stay null and are passed on as they are. The NegativeYesNo
		// names are the YesNo names swapped, matching Init's swapped positions.
		string[] str = new string[]{ null, null };

		switch( m_ButtonType )
		{
		case eType.YesNo:
			str[ 0 ] = "ui_button_tx074";
			str[ 1 ] = "ui_button_tx075";
			break;
		case eType.NegativeYesNo:
			str[ 0 ] = "ui_button_tx075";
			str[ 1 ] = "ui_button_tx074";
			break;
		case eType.OK:
			str[ 0 ] = "ui_button_tx024";
			break;
		case eType.RetryCancel:
			str[ 0 ] = "ui_button_tx077";
			str[ 1 ] = "ui_button_tx076";
			break;
		default:
			break;
		}
		// Indices beyond buttonTexts, or slots whose sprite was not found, are skipped.
		ButtonLabelSpSet( 0 , str[ 0 ] );
		ButtonLabelSpSet( 1 , str[ 1 ] );
	}

	/// <summary>
	/// ボタン背景画像の色設定
	/// </summary>
	public void ButtonColorSet(int p_nButtonNo, eColor p_ButtonColor )
	{
		// The gate checks the label slot, so a button without a "Label" child keeps its background
		// color.
		if( p_nButtonNo >= 0 && p_nButtonNo < buttonLabels.Length )
		{
			if( buttonLabels[p_nButtonNo] != null )
			{
				buttonBgs[p_nButtonNo].spriteName = c_ButtonColor[ (int)p_ButtonColor ];
			}
		}
	}

	public void ButtonDelay_Set( float p_fDelay )
	{
		// Applies the delay to every non-null button.
		foreach ( UIButtonTween bt in buttons )
		{
			if ( bt != null )
			{
				bt.delay = p_fDelay;
			}
		}
	}

	//! コンテナのクリア
	public void Container_Clear()
	{
		// Does nothing when no grid is assigned.
		if( contentGrid != null )
		{
			GameUtils.RemoveChildAll( contentGrid.gameObject, false );
		}
	}
	/// <summary>
	/// コンテナ内にアイテムを入れる
	/// </summary>
	public void Container_Add( GameObject p_GameObject  )
	{
		// Adds a drag forwarder and a collider to the item's root only when none exists anywhere
		// in its children, so the item can drag the scroll view.
		UIDragScrollView scroll = p_GameObject.GetComponentInChildren<UIDragScrollView>();
		if( scroll == null )
		{
			scroll = p_GameObject.AddComponent<UIDragScrollView>();
		}

		// BoxCollider調整
		BoxCollider myCollider = p_GameObject.GetComponentInChildren<BoxCollider>();
		if( myCollider == null )
		{
			myCollider = p_GameObject.AddComponent<BoxCollider>();
		}

		GameUtils.AttachChild( contentGrid.gameObject, p_GameObject );
	}
	/// <summary>
	/// スクロールの位置更新
	/// </summary>
	public void Container_Reposition()
	{
		// When the grid holds less than one full line, it is padded with empty objects whose
		// colliders match the first child's size. Example: maxPerLine 4 with one child adds 3
		// dummies. The padding happens only if that child has a BoxCollider.
		int num = contentGrid.GetChildList().Count;
		if( num > 0 && num < contentGrid.maxPerLine )
		{
			int dummyNum = contentGrid.maxPerLine - num;
			GameObject childObject = contentGrid.GetChild(0).gameObject;
			BoxCollider bc = childObject.GetComponent<BoxCollider>();
			if( bc != null )
			{
				for ( int i=0; i< dummyNum; i++ )
				{
					GameObject dummyObj = new GameObject();
					BoxCollider dummyCollider = dummyObj.AddComponent<BoxCollider>();
					dummyCollider.size = bc.size;
					Container_Add( dummyObj );
				}
			}
		}
		contentGrid.Reposition();
		NGUITools.UpdateWidgetCollider( contentGrid.gameObject );
		scrollView.RestrictWithinBounds( true );
		scrollView.ResetPosition();

		// dummyCollider
		BoxCollider contentsGridCollider = contentGrid.GetComponent<BoxCollider>();
		if( contentsGridCollider != null )
		{
			Bounds gridBounds = NGUIMath.CalculateRelativeWidgetBounds( contentGrid.transform );
			contentsGridCollider.center = gridBounds.center;
			contentsGridCollider.size = gridBounds.size;
		}
	}

	/// <summary>
	/// スクロールビューのEnable設定
	/// </summary>
	public void ScrollView_Enable( bool p_bEnable )
	{
		// Hides the whole scroll view, whereas ScrollView_ScrollEnable keeps it visible and only
		// toggles the component.
		scrollView.gameObject.SetActive(p_bEnable);
	}

	/// <summary>
	/// スクロールビューのスクロールEnable設定
	/// </summary>
	public void ScrollView_ScrollEnable( bool p_bEnable )
	{
		scrollView.enabled = p_bEnable;
	}

	void FadeAreaAdjust()
	{
		// The fade is detached from its anchors and given a screen-centered rect. Example: a
		// 720x1280 screen with a header of 100 and a footer of 120 gives x -360, y -520, w 720, h
		// 1060.
		if( fadeAlpha != 0 )
		{
			TADebug.Log( eTAG, gameObject.name );

			Vector2 v = GameUtils.ScreenSize();
			fade.SetAnchor((GameObject)null);
			float x = -(v.x / 2);
			float y = -(v.y / 2);
			float w = v.x;
			float h = v.y;
			if( spaceHeader )
			{
				h -= def.c_HeaderHeight;
			}
			if( spaceHeaderItemBox )
			{
				h -= def.c_HeaderItemBoxHeight;
			}
			if( spaceFooter )
			{
				y += def.c_FooterHeight;
				h -= def.c_FooterHeight;
			}
			fade.SetRect( x, y, w, h );
		}
	}
	
	/// <summary>
	/// ダイアログを開く、親は引っ込める
	/// </summary>
	public virtual Dialog OpenAndParentScrollOut( Dialog p_ParentDialog, bool p_bAnim, onDialogOpened del )
	{
		// The parent is recorded before Open, so Open_Exec slides it out.
		m_PrevDialog = p_ParentDialog;
		Open( p_bAnim, del );
		return this;
	}


	/// <summary>
	/// ダイアログを開く
	/// </summary>
	public virtual Dialog Open() 
	{
		// Always animates, with no open callback.
		m_bOpened = false;
		Open(true,null);
		return this;
	}

	/// <summary>
	/// ダイアログを開く
	/// </summary>
	public virtual Dialog Open( bool p_bAnim, onDialogOpened del ) 
	{ 
		// Input stays locked until onOpened. The object is activated first because a coroutine
		// cannot start on an inactive object.
		m_bInputDisable = true;
		m_OpenDel = del;
		gameObject.SetActive(true);
		StartCoroutine("Open_Exec", p_bAnim);
		return this;
	}

	IEnumerator Open_Exec( bool p_bAnim )
	{
		// The window starts a full panel height below and ends at orgWindowY plus offsetY. The
		// header and footer shifts use integer halves, so an odd height such as 101 moves it by
		// 50.
		float duration = 0.4f;
		iTween.EaseType easetype = iTween.EaseType.easeOutBack;
		int viewSize = PanelManager.instance.height;

		// 出現時に加える補正値
		float fromY = -viewSize + offsetY;
		float toY = orgWindowY + offsetY;
		if( spaceHeader )
		{
			toY -= def.c_HeaderHeight / 2;
		}
		if( spaceFooter )
		{
			toY += def.c_FooterHeight / 2;
		}
		// The window is placed off screen before the first wait.
		window.transform.localPosition = new Vector3( 0, fromY, 0 );

		// SE
		if( p_bAnim )
		{
			SoundHelper.instance.SePlay( SoundHelper.eNo.se_popup_open );
		}

		// Delayがある場合は待つ
		if ( delay > 0 )
		{
			yield return new WaitForSeconds( delay );
		}
		else
		{
			yield return 0;	// waitいれないとパネルマスクが上手く動かない
		}

		// Both paths slide the parent out and wait 0.25s, set the fade and wait for m_bWaitOpen.
		// Only this path tweens, with easeOutBack over 0.4s ignoring time scale; iTween then sends
		// onOpened to this object.
		if( p_bAnim )
		{
			// 親が存在する場合はスクロールアウト
			if ( m_PrevDialog != null )
			{
				m_PrevDialog.ScrollOut();
				yield return new WaitForSeconds( 0.25f );	// アニメーション時間待つ
			}

			TweenAlpha.Begin( fade.gameObject, 0.2f, fadeAlpha );
			// Keeps the window off screen while the flag stays set. The flag is protected, and
			// AttachParent is one place that clears it.
			while ( m_bWaitOpen )
			{
				yield return 0;
			}
			iTween.MoveTo(window, iTween.Hash("y",toY, "easetype",easetype, "islocal",true, "time",duration, "oncomplete","onOpened", "oncompletetarget",this.gameObject,"ignoretimescale", true ) );
		}
		else
		{
			// 親が存在する場合はスクロールアウト
			if ( m_PrevDialog != null )
			{
				m_PrevDialog.ScrollOut();
				yield return new WaitForSeconds( 0.25f );	// アニメーション時間待つ
			}

			fade.alpha = fadeAlpha;

			while ( m_bWaitOpen )
			{
				yield return 0;
			}
			window.transform.localPosition = new Vector3( 0,toY,0);
			// Without animation, onOpened is called directly.
			onOpened();
		}
	}

	/// <summary>
	/// ダイアログを閉じる(アニメ付き)
	/// </summary>
	public virtual void Close()
	{
		Close(true, null);
	}

	public virtual void Close( bool p_bIsAnim, onDialogClosed del)
	{
		// Locks input at once to block repeat presses, then restores the parent before starting
		// its own exit.
		m_bOpened = false;
		InputDisable(true);

		// 親が存在する場合はスクロールイン
		if ( m_PrevDialog != null )
		{
			m_PrevDialog.ScrollIn();
			m_PrevDialog = null;
		}

		m_CloseDel = del;
		int viewSize = PanelManager.instance.height;
		// Moves the window to the same off-screen Y that Open_Exec starts from.
		float toY = -viewSize + offsetY;
		if( p_bIsAnim )
		{
			float duration = 0.4f;
			float formAlpha = fade.alpha;

			TweenAlpha alphatw = TweenAlpha.Begin( fade.gameObject, duration, 0.0f );
			// from and to are pinned so the fade runs from the current alpha down to 0.
			alphatw.from = formAlpha;
			alphatw.to = 0.0f;
			iTween.EaseType easetype = iTween.EaseType.easeInCirc;
			// onClosed is sent by iTween when the move finishes.
			iTween.MoveTo(window, iTween.Hash("y",toY, "easetype",easetype, "islocal",true, "time",duration, "oncomplete","onClosed", "oncompletetarget",this.gameObject,"ignoretimescale", true ) );

			SoundHelper.instance.SePlay( SoundHelper.eNo.se_popup_close );
		}
		else
		{
			fade.alpha = 0;
			Vector3 pos = window.transform.localPosition;
			pos.y = toY;
			window.transform.localPosition = pos;

			onClosed();
		}
	}

	public GeneralData currentButtonDataGet()
	{
		// Returns null outside a touch, and onButtonDidPush then falls back to eYes.
		if ( UICamera.currentTouch == null || UICamera.currentTouch.current == null )
		{
			return null;
		}

		GeneralData data = UICamera.currentTouch.current.GetComponent<GeneralData>();

		return data;
	}

	/// <summary>
	/// ボタンを押した際に呼ばれる関数
	/// </summary>
	public virtual void onButtonDidPush()
	{
		// Input lock first, then the tag is resolved, then the subclass can veto, then the press
		// goes to the delegate or to Close.
		if ( m_bInputDisable )
		{
			//おしっぱから会話系のダイアログが開いた場合、処理を止める
			return;
		}

		// This default applies when the pushed object has no GeneralData.
		string tag = eYes;
		GeneralData data = currentButtonDataGet();
		if ( data != null )
		{
			tag = data.stringValue;
		}

		if ( !onButtonWillPush( tag ) )
		{
			//おしっぱから会話系のダイアログが開いた場合、処理を止める ※マイルーム下
			return;
		}

		// With a delegate set, the dialog stays open unless the delegate closes it.
		if ( null != m_Del )
		{
			m_Del( this, tag );
		}
		else
		{
			Close();
		}
	}

		// ボタンが押されたときの処理（継承して実装される場合がありますので注意して変更してください）
	public virtual bool onButtonWillPush( string p_nButtonTag)
	{
		// The base never vetoes a press.
		return true;
	}


	//! 開いた直後に呼ばれるコールバック 継承クラスの先頭で必ずbase.onOpenedを呼んでください
	public virtual void onOpened()
	{
		m_bInputDisable = false;				// ボタン入力を許可。
		m_bOpened = true;

		// The tutorial callback fires before the per-call open delegate.
		if ( null != onTutoDialogOpened )
		{
			onTutoDialogOpened( this );
		}

		if ( null != m_OpenDel )
		{
			m_OpenDel( this );
		}
	}

	//! 閉じた直後に呼ばれるコールバック 継承クラスの先頭で必ずbase.onClosedを呼んでください 終了時Destroyなどはbase.onClosed内で行ってください
	public virtual void onClosed()
	{
		// The mask is removed first, then the callbacks run, then Destroy is called. Destroy is
		// deferred to the end of the frame, so the callbacks still see a live object.
		if ( m_bButtonExclusive )
		{
			ButtonExclusive(false);
		}

		if ( null != onTutoDialogClosed )
		{
			onTutoDialogClosed( this );
		}

		if ( null != m_CloseDel )
		{
			m_CloseDel( this );
		}

		Destroy ( gameObject );
	}

	/// <summary>
	/// ボタン入力多重防止用。
	/// </summary>
	public virtual void InputDisable( bool p_bDisable )
	{
		// Also forces the state of each button; null entries are skipped.
		m_bInputDisable = p_bDisable;
		foreach ( UIButtonTween button in buttons )
		{
			if(button == null){ continue; }
			if ( m_bInputDisable )
			{
				button.forceDisable( true );
			}
			else{
				button.forceEnable();
			}
		}
	}

	public void ScrollOut()
	{
		// Slides the window to local x 720 over 0.2s, keeping Y, and drops the fade to 1/255
		// rather than 0.
		float alpha = 1.0f/255.0f;

		Vector3 pos = window.transform.localPosition;
		pos.x = 720;
		
		TweenPosition windowtw = TweenPosition.Begin( window.gameObject, 0.2f, pos );
		windowtw.method = UITweener.Method.EaseOut;
		TweenAlpha alphatw = TweenAlpha.Begin( fade.gameObject, 0.2f, alpha );

	}

	public void ScrollIn()
	{
		Vector3 pos = window.transform.localPosition;
		pos.x = 0;
		
		TweenPosition windowtw = TweenPosition.Begin( window.gameObject, 0.2f, pos );
		// ScrollIn waits 0.2s before both tweens, then returns the window to x 0 and the fade to
		// fadeAlpha.
		windowtw.delay = 0.2f;
		windowtw.method = UITweener.Method.EaseOut;
		TweenAlpha alphatw = TweenAlpha.Begin( fade.gameObject, 0.2f,fadeAlpha );
		alphatw.delay = 0.2f;
	}

	/// <summary>
	/// ウィンドウの高さ調整
	/// </summary>
	void HeightAdjust()
	{
		// The window height becomes the panel height minus the header and footer. Example: 1280
		// with a header of 100 and a footer of 120 gives 1060 and an offset of -50+60=10, used
		// only if offsetY is still 0.
		if( fitDeviceHeight && window != null )
		{
			// デバイス基準に調整
			int viewSize = PanelManager.instance.height;
			int heightOffsetY = 0;
			if( spaceHeader)
			{
				viewSize -= def.c_HeaderHeight;
				heightOffsetY -= def.c_HeaderHeight / 2;
			}
			if( spaceFooter )
			{
				viewSize -= def.c_FooterHeight;
				heightOffsetY += def.c_FooterHeight / 2;
			}

			UIWidget widget = window.GetComponent<UIWidget>();
			if( widget != null )
			{
				widget.height = viewSize;
			}
			if( offsetY == 0 )
			{
				offsetY = heightOffsetY;
			}
		}
	}

	protected void Start()
	{
		// HeightAdjust may set offsetY, which Open_Exec and Close later read.
		HeightAdjust();
		FadeAreaAdjust();
	}

	// Update is called once per frame
	protected void Update()
	{
	}

	/// <summary>
	/// Public hooks that fire in onOpened and onClosed before the per-call delegates.
	/// </summary>
	public System.Action<Dialog>	onTutoDialogOpened;	//!< ダイアログ表示時コールバック
	public System.Action<Dialog>	onTutoDialogClosed;	//!< ダイアログ終了時コールバック

	/// <summary>
	/// Saved by Init so that ButtonLabelSpSetDefault can choose its sprites.
	/// </summary>
	private Dialog.eType		m_ButtonType;			//! ボタンの
	/// <summary>
	/// Open_Exec waits while this is true; AttachParent clears it.
	/// </summary>
	protected bool				m_bWaitOpen = false;	//! テクスチャ読込み前操作ロック

	private UIPanel				m_Panel = null;
}
