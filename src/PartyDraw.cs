/*
 * Builds the party slot grid from myInfo.party. Each uid becomes a real cat or an empty
 * placeholder, drawn by a CatInfoDraw cloned from the prefab. Each draw is wired for clicks, drag
 * and drop, and kept in m_DrawList at its slot index. The slot methods index that list, so they
 * need Init or ReInit first and a slot number below the party length. PartyStatus_Update
 * recomputes the life, attack, guard and cost totals from GameInfo after the build and after each
 * Cat_Set. A click passes the slot's NCat to the Init callback and fires the tutorial hook once.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartyDraw : MonoBehaviour
{
	public enum eType
	{
		OnlyPlayerCat = 0,			/// プレイヤーが作れる試験と闘技場のパーティ.
		OnlyPlayerCatNoEdit,
		OnlyPlayerCatWithHelper,	/// プレイヤーが選択できて、チャレンジャー役が使える闘技場パーティ.
	};

	static string eTAG = "PartyDraw";

	public UIWidget	window;
	public UILabel	lifeLabel;        /// 味方全体のライフ表示.
	public UIWidget	costRoot;
	public UILabel	costLabel;        /// 味方全体のコスト表示.
	public UILabel	attackLabel;      /// 味方全体の攻撃力表示.
	public UILabel	guardLabel;       /// 味方全体の防御力表示.
	public UIGrid	container;        /// 子猫一覧格納場所.
	public UISprite	selectFrame;
	public UISprite	listSelectFrame;
	public UIButtonTween retButton;	/// 戻る.
	public UIButtonTween changeButton;	/// 編成ボタン.
	public UISprite changeButtonLabelSp;
	public GameObject sortButtonRoot;

	public CatInfoDraw prefCatInfoDraw;

	int m_nPlayerMaxCost;
	int m_nCurrentCost;

	/// <summary>
	/// Read only inside ReInit, so changing dragDropEnabled later takes effect on the next rebuild.
	/// </summary>
	bool m_bEnableDragDrop;
	public TADragDropItem.OnDDStart		onDragDropStart;
	public TADragDropItem.OnDDMove		onDragDropMove;
	public TADragDropItem.OnDDRelease	onDragDropRelease;
	public TADragDropItem.OnDDCancel	onDragDropCanceled;

	/// <summary>
	/// Init does not set this, so dropReceiverEnabled must be set before Init for the receivers to
	/// be enabled.
	/// </summary>
	bool m_bEnableDropReceiver;
	public TADropReceiver.OnDropEnter	onDropEnter;
	public TADropReceiver.OnDropOver	onDropOver;
	public TADropReceiver.OnDropOut		onDropOut;

	/// <summary>
	/// Index equals party slot number. DrawCacheSet can replace an entry.
	/// </summary>
	List<CatInfoDraw>	m_DrawList; /// パーティ猫一覧格納場所.
	System.Action<NCat>	m_Callback;

	public System.Action onTutoCatSelected;

	eType m_Type;

	public int playerMaxCost
	{
		get{ return m_nPlayerMaxCost; }
	}

	public int currentCost
	{
		get{ return m_nCurrentCost; }
	}

	public bool dragDropEnabled
	{
		get{ return m_bEnableDragDrop; }
		set{ m_bEnableDragDrop = value; }
	}

	public bool dropReceiverEnabled
	{
		get{ return m_bEnableDropReceiver; }
		set{ m_bEnableDropReceiver = value; }
	}

	/// <summary>
	/// プレイヤーのパーティ情報を構築する.
	/// </summary>
	public void Init(eType p_Type, System.Action<NCat> p_Callback, bool p_bEnableDragDrop)
	{
		m_Callback = p_Callback;
		m_Type = p_Type;
		m_bEnableDragDrop = p_bEnableDragDrop;
		ReInit ();
	}

	/// <summary>
	/// 再初期化.
	/// </summary>
	public void ReInit()
	{
		// Clears the old slot drawings so a rebuild does not stack new ones on top.
		NGUITools.DestroyChildren (container.transform);
		NMyInfo p_MyInfo = GameInfo.instance.myInfo;
		List<NCat> p_CatDataList = new List<NCat>();
		int a_nSlotCnt = 0;
		foreach(long a_uid in p_MyInfo.party)
		{
			// A slot counts as filled only if its uid is nonzero, exists in cats and has a nonzero
			// charID. Otherwise a placeholder keeps the slot count equal to the party length. For
			// party [12, 0, 99] with 99 missing from cats, this gives a real cat, an empty slot
			// and an empty slot.
			if( a_uid != 0 && p_MyInfo.cats.ContainsKey( a_uid ) && p_MyInfo.cats[ a_uid ].charID != 0 )
			{
				p_CatDataList.Add (p_MyInfo.cats [a_uid]);
			}
			else
			{
				p_CatDataList.Add( p_MyInfo.CreateNCat_Empty( -1, a_nSlotCnt ) );
			}
			a_nSlotCnt++;
		}
		m_nPlayerMaxCost = p_MyInfo.cost;
		// キャッシュ用のリスト作りだし.
		m_DrawList = new List<CatInfoDraw>();
		// あとで作るのでここでキャッシュ使いたいスタートでアトラスを引いとく.
		// 今のところアトラス変えないので、最初に1回のみ
		HotdogResourceManager.CatIcon_CacheStart ();
		a_nSlotCnt = 0;
		foreach (NCat a_Data in p_CatDataList)
		{
			CatInfoDraw a_DrawComp = Instantiate( prefCatInfoDraw ) as CatInfoDraw;
			GameUtils.AttachChild( container.gameObject, a_DrawComp.gameObject );
			CharTable.Data a_TableData = def.instance.catTable.tableList[ a_Data.charID ];
			CatInfoDraw.eOption a_Option = CatInfoDraw.eOption.Sp | CatInfoDraw.eOption.Cost | CatInfoDraw.eOption.Level | CatInfoDraw.eOption.DrawLevelLower;
			a_DrawComp.Init( a_Data, a_Option );
			a_DrawComp.button.objValue = a_Data;
			// The handler is named by string together with the tag "party" and the slot number, so
			// onPartyButtonDidPush must keep that exact name.
			a_DrawComp.button.onClickEventSet( this, "onPartyButtonDidPush", "party", a_nSlotCnt );
			a_Data.tmpValueMake( a_nSlotCnt, a_nSlotCnt );

			//キャッシュ用のリストに追加.
			m_DrawList.Add( a_DrawComp );

			a_DrawComp.dragDropEnable( onDragDropStart, onDragDropMove, onDragDropRelease, onDragDropCanceled );
			// Drag is first enabled with the callbacks, then turned off when drag is off or the
			// cat's uid is 0.
			if( m_bEnableDragDrop == false || a_Data.uid == 0)
			{
				a_DrawComp.dragDropDisable();
			}
			// The tags are set even when drag or drop is disabled, so any event names this view as
			// the source along with the slot and the draw.
			a_DrawComp.dragDrop.stringValue = "PartyDraw";
			a_DrawComp.dragDrop.intValue = a_nSlotCnt;
			a_DrawComp.dragDrop.objValue = a_DrawComp;

			if( m_bEnableDropReceiver )
			{
				a_DrawComp.dropReceiverEnable( onDropEnter, onDropOver, onDropOut );
			}
			a_DrawComp.dropReceiver.stringValue = "PartyDraw";
			a_DrawComp.dropReceiver.intValue = a_nSlotCnt;
			a_DrawComp.dropReceiver.objValue = a_DrawComp;

			a_nSlotCnt++;
		}
		// あとで作るのでここで開放しとく.
		HotdogResourceManager.CatIcon_CacheClear ();

		PartyStatus_Update();

		// Reposition runs before the grid may be destroyed below, so the slot positions are final
		// first.
		container.Reposition();

		if( m_bEnableDragDrop )
		{
			// グリッドがTable状態を復帰した際に、リポジションするのでドロップ受付できない
			Destroy (container);
			container = null;
		}

		// 編集不可
		if (m_Type == eType.OnlyPlayerCatNoEdit) {
			changeButton.gameObject.SetActive(false);
		}

		UpdateChangeButton();
	}

	public void DrawCacheSet( int p_nSlotNo, CatInfoDraw p_CatInfoDraw )
	{
		m_DrawList[p_nSlotNo] = p_CatInfoDraw;
	}

	/// <summary>
	/// ステータス部分の値を更新.
	/// </summary>
	public void PartyStatus_Update()
	{
		// Only the totals for life, attack and guard take the helper-party flag. Cost does not.
		bool a_bIsHelpParty = (m_Type == eType.OnlyPlayerCatWithHelper);
		// ステータス表示更新
		lifeLabel.text  = GameInfo.instance.AllHP_Culc (null, a_bIsHelpParty).ToString ();
		attackLabel.text  = GameInfo.instance.AllAttack_Culc (null, a_bIsHelpParty).ToString ();
		guardLabel.text  = GameInfo.instance.AllGuard_Culc (null, a_bIsHelpParty).ToString ();
		m_nCurrentCost = GameInfo.instance.AllCost_Culc(null);
		// Shows current over max cost, for example "12/30".
		costLabel.text  = string.Format("{0}/{1}",m_nCurrentCost,m_nPlayerMaxCost);
	}

	void UpdateChangeButton()
	{
	}

	///	ボタンがおされた時の判定.パーティ編成から.
	void onPartyButtonDidPush( UIButtonTween p_Sender ){
		string	a_String	= p_Sender.stringValue;
		int	a_nVal	= p_Sender.intValue;
		TADebug.Log( eTAG, "onPartyButtonDidPush " + p_Sender.gameObject.GetInstanceID( ) + "," + a_String + "/" + a_nVal );
		if( m_Callback != null )
		{
			m_Callback( (NCat)p_Sender.objValue );
		}
		// Cleared after one call, so the tutorial hook fires only on the first click after it is
		// set.
		if( onTutoCatSelected != null )
		{
			onTutoCatSelected();
			onTutoCatSelected = null;
		}
	}

	/// <summary>
	/// 編成ボタンのラベル画像を変更
	/// </summary>
	public void ChangeButtonLabel_Set(string p_SpriteName)
	{
		changeButtonLabelSp.spriteName = p_SpriteName;
		changeButtonLabelSp.MakePixelPerfect();
	}

	///	選択開始.
	public void Select_Start()
	{
		listSelectFrame.enabled = true;
		selectFrame.enabled = false;
	}

	///	選択終了.(窓ごと消されて、見えなくされる事をある為、イベント送信なし.)
	public void Select_End()
	{
		listSelectFrame.enabled = false;
		selectFrame.enabled = false;
	}

	/// 一瞬止める.
	public void Select_Pause()
	{
		listSelectFrame.enabled = false;
	}
	
	///	クリックしているスロットの表示更新.
	public void Select_Slot( int p_nSlotNo )
	{
		selectFrame.enabled = true;
		// Reparents the frame under the slot drawing, placed 8 units up, so the frame follows that
		// slot.
		selectFrame.transform.parent = m_DrawList[p_nSlotNo].transform;
		selectFrame.transform.localPosition = new Vector3( 0, 8, 0 );
	}

	///	スロットの選択(表示)解除.
	public void Unselect_Slot( int p_nSlotNo )
	{
		selectFrame.enabled = false;
	}

	///	指定したスロットの猫情報を取得.
	public NCat Cat_Get( int p_nSlotNo )
	{
		// Reads the NCat held by the draw, so it reflects the latest Cat_Set.
		return (m_DrawList[p_nSlotNo].m_NCat);
	}
	
	///	指定した猫情報の構築と表示.
	public void Cat_Set( int p_nSlotNo, NCat p_NCat ){
		// Uses the same option flags as ReInit, then updates the button's value and the totals so
		// the click callback and the labels match the new cat.
		m_DrawList[p_nSlotNo].Init(p_NCat,CatInfoDraw.eOption.Sp | CatInfoDraw.eOption.Cost | CatInfoDraw.eOption.Level | CatInfoDraw.eOption.DrawLevelLower);
		m_DrawList [p_nSlotNo].button.objValue = p_NCat;
		PartyStatus_Update ();
	}
	
	///	指定したスロットを取得.
	public CatInfoDraw DrawGet( int p_nSlot ){
		return (m_DrawList[p_nSlot]);
	}


		
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
}
