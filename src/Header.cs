using UnityEngine;
using System;
using System.Collections.Generic;

public class Header : MonoBehaviour
{
	/// <summary>
	/// Parent and vertical reference for the floating HP-change labels made by HP_Add and
	/// HP_Add_GetLabel.
	/// </summary>
	[SerializeField]public Transform pivot = null;

	//UI
	[SerializeField]public UILabel diaNumLabel = null;		// ダイア所持数ラベル
	[SerializeField]public UILabel coinNumLabel = null;		// コイン所持数ラベル
	[SerializeField]public UILabel userNameLabel = null;	// ユーザー名

	[SerializeField]public HDCDraw hdcRankDraw = null;	// DSCランク表示用

	[SerializeField]public UILabel levelNumLabel = null;	// LEVEL表示

	[SerializeField]public ExpGageDraw expGageDraw = null;		// ExpGage

	[SerializeField]public UILabel lifeNumLabel = null;		// ライフ数値ラベル
	[SerializeField]public UISprite lifeGage = null;		// ライフゲージ
	[SerializeField]public UISprite lifeGageRed = null;		// バーストゲージ

	[SerializeField]public UIButtonTween itemButton = null;		// アイテム
	[SerializeField]public UIButtonTween diaShopButton = null;	// ダイア追加
	[SerializeField]public UIButtonTween coinShopButton = null;	// コイン追加
	[SerializeField]public UIButtonTween statusButton = null;	// ステータス
	[SerializeField]public UIButtonTween helpButton = null;		// ヘルプ

	[SerializeField]public Transform headAnimRoot = null;
	//アイテムスロット
	[SerializeField]public Transform itemAnimRoot = null;
	[SerializeField]public UIButtonTween itemOpenButton = null;
	[SerializeField]public UISprite itemOpenArrow = null;
	// アイテムスロットコンテナ
	[SerializeField]public UIGrid itemContainer = null;
	// アイテムスロット補助
	[SerializeField]public GameObject itemPleaseRoot = null;
	// 各プレハブ
	[SerializeField]public UIWidget outerFrame = null;	// 外枠

	//チュートリアルでの外枠フレーム
	[SerializeField]
	public UISprite tutoSelectFrameItemBox = null;
	
	//プレハブ
	[SerializeField]public GameObject prefItem = null;

	// 指定するとここに結果が通知される
	[HideInInspector]public Action onOpened = null;				// Open完了すると呼ばれます
	[HideInInspector]public Action onClosed = null;				// Close完了すると呼ばれます
	[HideInInspector]public Action<GameObject> onButtonDidPush = null;
	[HideInInspector]public Action<int/*SlotNo*/, HeaderItem> onItemButtonDidPush = null;
	
	private static string eTAG = "Header";
	public int nDia { get { return m_nDiaFree + m_nDiaPayed; } }
	private int m_nDiaFree;
	private int m_nDiaPayed;
	public int nCoin { get { return m_nCoinFree + m_nCoinPayed; } }
	private int m_nCoinFree;
	private int m_nCoinPayed;
	private int m_nHP;
	private int m_nHPMax;
	/// <summary>
	/// HP shown by the previous HP_Apply, handed to GageUtil.Update as the starting value.
	/// </summary>
	private int m_nHPLast;
	/// <summary>
	/// Width of lifeGage captured in HP_Init and passed to GageUtil.Update as the width reference.
	/// </summary>
	private int m_nHPGageWidth;
	private int m_nLevel;
	private int m_nExp;
	private int m_nExpLast;
	private int m_nExpMax;
	/// <summary>
	/// Normal sprite of the slot toggle button: index 0 while closed, index 1 while open.
	/// </summary>
	private static string[] c_ItemOpenButton = new string[]{
		"ui_button_item_1",
		"ui_button_item_2"
	};
	private bool m_bHeaderOpened = false;
	private bool m_bItemSlotOpened = false;
	public Action<float> m_CallBack = null;  //UpdateCallback
	/// <summary>
	/// Index in this list equals the slot number and the index into myInfo.itemBox.
	/// </summary>
	private List<HeaderItem> itemSlot;

	private bool m_bAfterDrawApply = false;
	/// <summary>
	/// Add methods draw only while this is false; setting it back to false redraws every value with
	/// animation through DrawApply(true).
	/// </summary>
	public bool afterDrawApply {
		get { return m_bAfterDrawApply; }
		set {
			m_bAfterDrawApply = value;
			if( m_bAfterDrawApply == false ){
				DrawApply(true);
			}
		}
	}

	// Use this for initialization
	void Awake()
	{
	}
	void Start()
	{
	}
	// Update is called once per frame
	void Update(){}

	//初期化
	public void Init()
	{
		// Each value is loaded from myInfo and drawn without animation, so the widgets match saved
		// data before the bar is shown.
		m_bHeaderOpened = false;
		m_bItemSlotOpened = false;
		
		Dia_Init();
		Dia_Load();
		Dia_Apply(false);
		
		Coin_Init();
		Coin_Load();
		Coin_Apply(false);
		
		HP_Init();
		HP_Load();
		HP_Apply(false);
		
		Level_Init();
		Level_Load();
		Level_Apply(false);
		
		Exp_Init();
		Exp_Load();
		Exp_Apply(false);

		UserName_Apply();
		
		ItemSlot_Init();
		ItemSlot_Load();
		ItemSlot_Close(false);
		
		// Unity keeps this GameObject when a new scene loads, so the same header and slot
		// instances persist.
		DontDestroyOnLoad(gameObject);
		
		//初期状態はClose
		Close(false);
	}

	//Opne/Close
	public void Open(bool isAnimation)
	{
		// Activated before the tween so the slide-in is visible; onHeaderClosed deactivates it
		// again.
		headAnimRoot.gameObject.SetActive(true);
		if (isAnimation) {
			iTween.MoveTo(headAnimRoot.gameObject, iTween.Hash("y", 0, "time", 0.75f, "islocal", true,
			                                                      "easetype", iTween.EaseType.easeInOutElastic,
			                                                      "oncomplete", "onHeaderOpened", "oncompletetarget", this.gameObject));
		} else {
			Vector3 pos = headAnimRoot.localPosition;
			pos.y = 0;
			headAnimRoot.localPosition = pos;
			onHeaderOpened();
		}
		ButtonEnable( true );
	}
	/// <summary>
	/// iTween invokes this by name through "oncomplete" on this GameObject, so the name must match
	/// the string.
	/// </summary>
	public void onHeaderOpened()
	{
		m_bHeaderOpened = true;
	}
	public void Close(bool isAnimation)
	{
		if (isAnimation) {
			iTween.MoveTo(headAnimRoot.gameObject, iTween.Hash("y", 200, "time", 0.50f, "islocal", true,
			                                                      "easetype", iTween.EaseType.linear,
			                                                      "oncomplete", "onHeaderClosed", "oncompletetarget", this.gameObject));
		} else {
			Vector3 pos = headAnimRoot.localPosition;
			pos.y = 200;
			headAnimRoot.localPosition = pos;
			onHeaderClosed();
		}
	}
	public void onHeaderClosed()
	{
		m_bHeaderOpened = false;
		headAnimRoot.gameObject.SetActive(false);
	}
	//ボタン操作 disable, enableするボタン
	public void ButtonEnable( bool p_bEnable )
	{
	}
	private void ButtonEnable( UIButtonTween p_Button, bool p_bEnable )
	{
		// Switching to false first means a true value always passes through a disable-to-enable
		// transition.
		p_Button.enabled = false;
		p_Button.enabled = p_bEnable;
		Color col = Color.white;
		
		if ( !p_bEnable ) {
			col = Color.gray;
		}
		p_Button.buttonColorSet( col );
	}
	public void UserName_Apply()
	{
		string name = GameInfo.instance.myInfo.nickname;
		userNameLabel.text = name;
	}
	public void PayRank_Apply()
	{
		int payRank = GameInfo.instance.myInfo.payRank;
		hdcRankDraw.Set(payRank);
	}
	//ダイアモンド関係
	private void Dia_Init()
	{
	}
	public void Dia_InitAtComm(int p_nDiaFree, int p_nDiaPayed)
	{
		Dia_Set(p_nDiaFree, p_nDiaPayed, false);
		Dia_Apply(false);
	}
	public int Dia_Get()
	{
		return m_nDiaFree + m_nDiaPayed;
	}
	public void Dia_Apply(bool p_bAnim = true)
	{
		// Only the label is capped at def.c_DiaMaxDisp; Dia_Get and Dia_isEnough still use the
		// real sum.
		int diaNum = Dia_Get();

		//表示できる最大値皿スタっていた場合は見た目を最大値にする
		if(diaNum > def.c_DiaMaxDisp) {
			diaNum = def.c_DiaMaxDisp;
		}

		diaNumLabel.text = diaNum.ToString();
	}
	/// <summary>
	/// Stores both parts without drawing; Dia_InitAtComm follows it with Dia_Apply(false).
	/// </summary>
	public void Dia_Set(int p_nDiaFree, int p_nDiaPayed, bool p_bAnim = true)
	{
		m_nDiaFree = p_nDiaFree;
		m_nDiaPayed = p_nDiaPayed;
	}
	/// <summary>
	/// myInfo performs the change, then both parts are copied back so these fields mirror it;
	/// negative arguments subtract.
	/// </summary>
	public void Dia_Add(int p_nAddFree, int p_nAddPayed, bool p_bAnim = true)
	{
		GameInfo.instance.myInfo.Dia_Add(p_nAddFree, p_nAddPayed);
		m_nDiaPayed = GameInfo.instance.myInfo.nDiaPayed;
		m_nDiaFree = GameInfo.instance.myInfo.nDiaFree;
		if (m_bAfterDrawApply == false) {
			Dia_Apply(p_bAnim);
		}
	}
	/// <summary>
	/// Paid diamonds are spent first and the rest comes from free ones. Example: paid 3, free 10,
	/// use 5 gives Dia_Add(-2, -3), leaving free 8, paid 0. The total is not checked here;
	/// Dia_isEnough does that.
	/// </summary>
	public void Dia_Use(int p_nDiaNum, bool p_bAnim = true)
	{
		int uFree = 0;
		int uPayed = 0;
		uPayed = p_nDiaNum;
		if (uPayed > m_nDiaPayed) {
			//不足分をFreeから消費
			uFree = p_nDiaNum - m_nDiaPayed;
			uPayed = m_nDiaPayed;
		}
		Dia_Add(-uFree, -uPayed, p_bAnim);
	}
	public bool Dia_isEnough(int p_nNeedDia)
	{
		return (m_nDiaPayed + m_nDiaFree) >= p_nNeedDia;
	}
	public void Dia_Reset()
	{
		m_nDiaFree = 0;
		m_nDiaPayed = 0;
	}

	/// <summary>
	/// Overwrites local values with myInfo, which Dia_Add and Dia_Use keep current.
	/// </summary>
	public void Dia_Load()
	{
		m_nDiaFree = GameInfo.instance.myInfo.nDiaFree;
		m_nDiaPayed = GameInfo.instance.myInfo.nDiaPayed;
	}

	//コイン
	private void Coin_Init()
	{
	}
	public void Coin_InitAtComm(int p_nCoinFree, int p_nCoinPayed)
	{
		Coin_Set(p_nCoinFree, p_nCoinPayed);
		Coin_Apply(false);
	}
	public int Coin_Get()
	{
		return m_nCoinFree + m_nCoinPayed;
	}
	public void Coin_Apply(bool p_bAnim = true)
	{
		int coinNum = Coin_Get();
		
		//表示できる最大値皿スタっていた場合は見た目を最大値にする
		if(coinNum > def.c_CoinMaxDisp) {
			coinNum = def.c_CoinMaxDisp;
		}

		coinNumLabel.text = coinNum.ToString();
	}
	public void Coin_Set(int p_nCoinFree, int p_nCoinPayed)
	{
		m_nCoinFree = p_nCoinFree;
		m_nCoinPayed = p_nCoinPayed;
	}
	public void Coin_Add(int p_nAddFree, int p_nAddPayed, bool p_bAnim = true)
	{
		GameInfo.instance.myInfo.Coin_Add(p_nAddFree, p_nAddPayed);
		m_nCoinPayed = GameInfo.instance.myInfo.nCoinPayed;
		m_nCoinFree = GameInfo.instance.myInfo.nCoinFree;
		if (m_bAfterDrawApply == false) {
			Coin_Apply(p_bAnim);
		}
	}
	/// <summary>
	/// Same paid-first split as Dia_Use. Example: paid 0, use 4 gives uFree 4, uPayed 0.
	/// </summary>
	public void Coin_Use(int p_nCoinNum, bool p_bAnim = true)
	{
		int uFree = 0;
		int uPayed = 0;
		uPayed = p_nCoinNum;
		if (uPayed > m_nCoinPayed) {
			//不足分をFreeから消費
			uFree = p_nCoinNum - m_nCoinPayed;
			uPayed = m_nCoinPayed;
		}
		Coin_Add(-uFree, -uPayed, p_bAnim);
	}
	//購入可能か??
	public bool Coin_isEnough(int p_nNeedCoin)
	{
		return (m_nCoinPayed + m_nCoinFree) >= p_nNeedCoin;
	}
	public void Coin_Reset()
	{
		m_nCoinFree = 0;
		m_nCoinPayed = 0;
	}
	public void Coin_Load()
	{
		m_nCoinFree = GameInfo.instance.myInfo.nCoinFree;
		m_nCoinPayed = GameInfo.instance.myInfo.nCoinPayed;
	}
	//ダイア、コイン
	[Obsolete]public void DiaCoinButton_Enable( bool p_bEnable )
	{
		// The parameter is overwritten, so both shop buttons are hidden whatever is passed.
		p_bEnable = false;
		diaShopButton.gameObject.SetActive( p_bEnable );
		coinShopButton.gameObject.SetActive( p_bEnable );
	}
	//ステータス
	public void StatusButton_Disable( bool p_bDisable )
	{
		// OnButtonDidPush reads this static flag and ignores "status" and "help" taps while it is
		// true.
		DialogPlayerStatus.touchDisable = p_bDisable;
	}
	// Level
	public void Level_Init()
	{
	}
	public void Level_InitAtComm()
	{
	}
	/// <summary>
	/// Draws m_nLevel and, when animated, briefly punches the label scale to 1.2.
	/// </summary>
	public void Level_Apply(bool p_bAnim)
	{
		levelNumLabel.text = string.Format("`L{0}", m_nLevel);

		if (p_bAnim) {
			iTween.PunchScale( levelNumLabel.gameObject,
			                  iTween.Hash("amount",new Vector3(1.2f,1.2f,1f),"time",0.5f));
		}
	}
	public void Level_Set(int p_nLevel, bool p_bAnim = true)
	{
		// Zeroing first lets Level_Add apply the 0..def.c_LevelMax clamp to the new value and then
		// draw it.
		m_nLevel = 0;
		Level_Add(p_nLevel, p_bAnim);
	}
	public void Level_Add(int p_nAdd, bool p_bAnim = true)
	{
		m_nLevel += p_nAdd;
		if (m_nLevel < 0) {
			m_nLevel = 0;
		}
		if (m_nLevel > def.c_LevelMax) {
			m_nLevel = def.c_LevelMax;
		}
		if (m_bAfterDrawApply == false) {
			Level_Apply(p_bAnim);
		}
	}
	public int Level_Get()
	{
		return m_nLevel;
	}
	public void Level_Load()
	{
		m_nLevel = GameInfo.instance.myInfo.level;
	}
	/// <summary>
	/// Writes to myInfo and saves through GameInfo.Save(false); Level_Reset uses this to persist
	/// level 1 without redrawing.
	/// </summary>
	public void Level_Save()
	{
		GameInfo.instance.myInfo.level = m_nLevel;
		GameInfo.Save(false);
	}
	public void Level_Reset()
	{
		m_nLevel = 1;
		Level_Save();
	}
	
	// Exp
	public void Exp_Init()
	{
	}
	public void Exp_InitAtComm()
	{
	}
	/// <summary>
	/// Records the drawn value in m_nExpLast; Exp_Load and Exp_Reset set it to -1.
	/// </summary>
	public void Exp_Apply(bool p_bAnim)
	{
		expGageDraw.Set(m_nExp, m_nExpMax, p_bAnim, null);
		m_nExpLast = m_nExp;
	}
	/// <summary>
	/// Result is clamped to 0..m_nExpMax, where m_nExpMax comes from myInfo.needExp in Exp_Load.
	/// </summary>
	public void Exp_Add(int p_nExp, bool p_bAnim = true)
	{
		m_nExp += p_nExp;
		if (m_nExp < 0) {
			m_nExp = 0;
		}
		if (m_nExp > m_nExpMax) {
			m_nExp = m_nExpMax;
		}
		if (m_bAfterDrawApply == false) {
			Exp_Apply(p_bAnim);
		}
	}
	public void Exp_Set(int p_nExp, bool p_bAnim = true)
	{
		m_nExp = 0;
		Exp_Add(p_nExp, p_bAnim);
	}
	public void ExpUpdate(GameInfo.stBattleResult.stLevelUp p_LUp, Action p_OnFinish )
	{// 経験値やレベルに変化がある場合に呼びます

		// expGageDraw drives the gauge; each level it reports is applied through Level_Set with
		// animation.
		expGageDraw.ExpUpdate(p_LUp, (int p_Lv) => {
			Level_Set(p_Lv, true);			// レベルのみを更新したい
			},()=>{
				// p_OnFinish is called without a null check, so callers must pass a delegate.
				p_OnFinish();				// 終了を呼び返す
				}
			);
	}
	public int Exp_Get()
	{
		int expNum = 0;
		
		return expNum;
	}
	public void Exp_Load()
	{
		m_nExp = GameInfo.instance.myInfo.exp;
		// m_nExpMax is taken from needExp, so exp and max must be reloaded together after a level
		// change.
		m_nExpLast = -1;
		m_nExpMax = GameInfo.instance.myInfo.needExp;
	}
	public void Exp_Save()
	{
		GameInfo.instance.myInfo.exp = m_nExp;
		GameInfo.Save(false);
	}
	public void Exp_Reset()
	{
		m_nExp = 0;
		m_nExpLast = -1;
		Exp_Save();
	}
	
	// HP
	public void HP_Init()
	{
		// Read from the widget before any HP_Apply, then used as the gauge's width reference.
		m_nHPGageWidth = lifeGage.width;
		HP_Load();
	}
	public void HP_InitAtComm()
	{
	}
	public void HP_Apply(bool p_bAnim)
	{
		lifeNumLabel.text = string.Format("{0}/{1}", m_nHP, m_nHPMax);
		// Gray and red are passed for the second gauge; m_nHPLast is updated afterwards so the
		// next call starts from this value.
		GageUtil.Update(lifeGage, lifeGageRed, m_nHP, m_nHPMax, m_nHPLast, m_nHPGageWidth, p_bAnim, Color.gray, Color.red);
		m_nHPLast = m_nHP;
	}
	public void HP_Set(int p_nHP, bool p_bAnim = true)
	{
		m_nHP = 0;
		HP_Add(p_nHP, p_bAnim);
	}
	/// <summary>
	/// Draws even when afterDrawApply is true.
	/// </summary>
	public void HP_Full(bool p_bAnim = true)
	{
		m_nHP = m_nHPMax;
		HP_Apply(p_bAnim);
	}
	/// <summary>
	/// Caps the maximum at def.c_HPMax and pulls current HP down to it, but redraws nothing.
	/// </summary>
	public void HPMax_Set(int p_nHPMax)
	{
		m_nHPMax = p_nHPMax;
		if (m_nHPMax > def.c_HPMax) {
			m_nHPMax = def.c_HPMax;
		}
		if (m_nHP > m_nHPMax) {
			m_nHP = m_nHPMax;
		}
	}
	
	public void HP_Add(int p_nAdd, bool p_bAnim = true)
	{
		m_nHP += p_nAdd;
		if (m_nHP < 0) {
			m_nHP = 0;
		}
		if (m_nHP > m_nHPMax) {
			m_nHP = m_nHPMax;
		}
		if (m_bAfterDrawApply == false) {
			HP_Apply(p_bAnim);
		}
	}

	/// <summary>
	/// Shows a floating change label and updates m_nHP with the 0..m_nHPMax clamp, but does not
	/// redraw the gauge or number label.
	/// </summary>
	public void HP_Add(int p_nAdd, CatBattle p_Cat, bool p_bZero_X = false ){
		int tField = 32;
		Vector3 pos = p_Cat.draw.transform.localPosition;
		// Losses, or a forced call, center the label at x 0 and use size 48 instead of 32.
		if( p_nAdd < 0 || p_bZero_X ){		// にゃんこが被弾して減る場合はX座標を0に修正する
			pos.x = 0;
			tField = 48;
		}
		
		// Adds the cat's y to the header pivot's y, then moves it relative to the mid-bottom
		// anchor, 14 units lower.
		float yofs = pos.y + CommonUI.instance.header.pivot.localPosition.y;
		pos.y = PanelManager.instance.alignmanMid.alignBottom.transform.localPosition.y + yofs - 14;

		actionLabel label = actionLabel.Create( CommonUI.instance.header.pivot, pos, tField , string.Empty );
		if( tField == 48 ){
			// For size 48 the label is widened to 48*6+6 = 294 and made two lines tall plus line
			// spacing.
			label.label.width = tField*6+6;
			label.label.height = tField*2 + label.label.spacingY*(label.label.maxLineCount+1);
		}
		label.transform.localPosition = pos;
		// The text coroutine runs on this Header, so it stops if the header is deactivated or
		// destroyed.
		StartCoroutine(label.CatHPChangeText(p_nAdd, true));
		
		m_nHP += p_nAdd;
		if (m_nHP < 0) {
			m_nHP = 0;
		}
		if (m_nHP > m_nHPMax) {
			m_nHP = m_nHPMax;
		}
	}
	/// <summary>
	/// Same as the CatBattle HP_Add overload, but returns the created label so the caller can
	/// control it.
	/// </summary>
	public actionLabel HP_Add_GetLabel(int p_nAdd, CatBattle p_Cat, bool p_bZero_X = false ){
		int tField = 32;
		Vector3 pos = p_Cat.draw.transform.localPosition;
		if( p_nAdd < 0 || p_bZero_X ){		// にゃんこが被弾して減る場合はX座標を0に修正する
			pos.x = 0;
			tField = 48;
		}
		
		float yofs = pos.y + CommonUI.instance.header.pivot.localPosition.y;
		pos.y = PanelManager.instance.alignmanMid.alignBottom.transform.localPosition.y + yofs - 14;

		// ラベルがフォントサイズに合わせて大きくならないので対応する
		actionLabel label = actionLabel.Create( CommonUI.instance.header.pivot, pos, tField , string.Empty );
		if( tField == 48 ){
			label.label.width = tField*6+6;
			label.label.height = tField*2 + label.label.spacingY*(label.label.maxLineCount+1);
		}
		label.transform.localPosition = pos;
		StartCoroutine(label.CatHPChangeText(p_nAdd, true));
		
		m_nHP += p_nAdd;
		if (m_nHP < 0) {
			m_nHP = 0;
		}
		if (m_nHP > m_nHPMax) {
			m_nHP = m_nHPMax;
		}
		
		return label;
	}
	//何%残っているか
	public int HP_RemainRate()
	{
		// Floors the percentage. Example: HP 37 of 120 gives 30.83, which is returned as 30.
		int ret = (int)Mathf.FloorToInt( ((float)m_nHP) / ((float)m_nHPMax) * 100.0f );
		return ret;		
	}
	public int HP_Get()
	{
		return m_nHP;
	}
	public int HPMax_Get()
	{
		return m_nHPMax;
	}
	public void HP_Load()
	{
		m_nHPMax = GameInfo.instance.myInfo.hpMax;
		m_nHP = GameInfo.instance.myInfo.hp;
		m_nHPLast = m_nHP;
	}
	/// <summary>
	/// HP never drops below 0 in the Add methods, so in practice this means HP is exactly 0.
	/// </summary>
	public bool isPlayerDead { get { return m_nHP <= 0; } }
	public void HP_Save()
	{
		GameInfo.instance.myInfo.hp = m_nHP;
		GameInfo.Save(false);
	}
	/// <summary>
	/// Sets the saved HP to max and saves, but m_nHP stays as it is until HP_Load.
	/// </summary>
	public void HP_Reset()
	{
		GameInfo.instance.myInfo.hp = m_nHPMax;
		GameInfo.Save(false);
	}
	
	//アイテムスロット関係
	public void ItemSlot_Init()
	{
		int slotNum = 0;
		// A missing myInfo or itemBox leaves zero slots.
		if( (GameInfo.instance.myInfo != null) && (GameInfo.instance.myInfo.itemBox != null) ) {
			//GameInfoからの取得
			slotNum = GameInfo.instance.myInfo.itemBox.Count;
		}
		
		itemSlot = new List<HeaderItem>();
		
		for (int i = 0; i < slotNum; i++) {
			// One prefab instance per itemBox entry, parented under the grid container.
			GameObject nItem = (GameObject)Instantiate(prefItem);
			GameUtils.AttachChild(itemContainer.gameObject, nItem);
			HeaderItem nHeaderItem = nItem.GetComponent<HeaderItem>();
			// Lowers the item's depth offset by 8 so it draws in front of the frame.
			TANGUIUtil.DepthOffset(nHeaderItem.gameObject, -8);	// 枠よりも前に持ってくる
			// Each button sends tag "item" with its slot index, which OnButtonDidPush reads as
			// intValue.
			nHeaderItem.button.onClickEventSet(this, "OnButtonDidPush", "item", i);
			itemSlot.Add(nHeaderItem);
		}
		ItemSlot_Apply(false);
		
		// The grid lays out its children again only when Reposition is called, so this follows the
		// instantiation.
		itemContainer.Reposition();
		itemPleaseRoot.SetActive(false);
	}
	public void ItemSlot_InitAtComm()
	{
	}
	/// <summary>
	/// Redraws every slot from myInfo.itemBox; itemSlot must have at least that many entries.
	/// </summary>
	public void ItemSlot_Apply(bool p_bAnim)
	{
		int slotNum = GameInfo.instance.myInfo.itemBox.Count;
		for (int i = 0; i < slotNum; i++) {
			long itemUID = GameInfo.instance.myInfo.itemBox[i];
			ItemSlot_Set(i, itemUID);
		}
	}
	public void ItemSlot_Set(int p_nSlot, long p_nItemUID)
	{
		NMyInfo myInfo = GameInfo.instance.myInfo;
		// A UID of 0 empties the slot; any other value makes the code reread the UID from itemBox
		// at that slot.
		if (p_nItemUID == 0) {
			itemSlot[p_nSlot].Clear();
		}
		else {
			long itemUID = myInfo.itemBox[p_nSlot];
			NItem nItem = null;
			Texture2D itemTex = null;
			if (itemUID != 0) {
				if (myInfo.items.ContainsKey(itemUID)) {
					nItem = myInfo.items[itemUID];
					itemTex = HotdogResourceManager.ItemIcon_Load(nItem.itemID);
				}
				else {
					// An unknown UID is only logged; the slot then gets a blank NItem and a null
					// icon.
					TADebug.LogError(eTAG, "Header item UID error " + itemUID);
				}
			}
			
			if (nItem == null) {
				nItem = new NItem();
			}
			itemSlot[p_nSlot].Set(nItem, itemTex);
		}
	}
	public NItem ItemSlot_Get(int p_nSlot)
	{
		return itemSlot[p_nSlot].NItem;
	}
	public UIButtonTween ItemSlot_ButtonGet(string p_ItemName)
	{
		int ofs = 0;
		
		UIButtonTween t_Button = null;
		// Assumes the container's buttons come back in slot order, one per slot, so the slot index
		// can index this array.
		UIButtonTween[] buttons = CommonUI.instance.header.itemContainer.GetComponentsInChildren<UIButtonTween>();
		
		// アイテムを取得
		int t_nSlotNo = GameInfo.instance.myInfo.ItemBox_IndexGet(p_ItemName);
		// ItemBox_IndexGet returns -1 when no slot holds the named item, and then null is
		// returned.
		if(t_nSlotNo != -1) {
			t_Button = buttons[t_nSlotNo];
		}
		return t_Button;
	}
	
	public void ItemSlot_Use(int p_nSlot)
	{
		// An empty slot skips consumption; either way the slot ends cleared through
		// ItemSlot_Set(p_nSlot, 0).
		NItem nItem = itemSlot[p_nSlot].NItem;
		if (nItem != null) {
			GameInfo.instance.myInfo.itemBox[p_nSlot] = 0;
			itemSlot[p_nSlot].Clear();
			GameInfo.instance.myInfo.Item_Use(nItem.uid, 1);
		}
		
		// Also runs for an empty slot, where it just clears the slot view again.
		ItemSlot_Set(p_nSlot, 0);
	}
	public void ItemSlot_Load()
	{
		
	}
	public void ItemSlot_Save()
	{
		
	}
	public void ItemSlot_Reset()
	{
		
	}
	//Opne/Close
	public void ItemSlot_Open(bool p_bIsAnim)
	{
		ItemSlot_Open0(p_bIsAnim);
	}
	public void ItemSlot_Open(bool p_bIsAnim, Action<int, HeaderItem> p_onItemDidPush, bool p_bForceOverwriteAction = false)
	{
		// An existing handler is kept unless forced, so a nested open does not replace the
		// caller's handler.
		if (onItemButtonDidPush == null || p_bForceOverwriteAction) {
			onItemButtonDidPush = p_onItemDidPush;
		}
		ItemSlot_Open0(p_bIsAnim);
	}
	private void ItemSlot_Open0(bool p_bIsAnim)
	{
		itemAnimRoot.gameObject.SetActive(true);
		if (p_bIsAnim) {
			iTween.MoveTo(itemAnimRoot.gameObject, iTween.Hash("y", 0, "time", 0.5f, "delay", 0.01f, "islocal", true,
			                                                      "easetype", iTween.EaseType.easeOutElastic,
			                                                      "oncomplete", "onItemSlotOpened", "oncompletetarget", this.gameObject));
		} else {
			// Even without animation a zero-time tween is used, so onItemSlotOpened still comes
			// from iTween after the 0.01 s delay.
			iTween.MoveTo(itemAnimRoot.gameObject, iTween.Hash("y", 0, "time", 0f, "delay", 0.01f, "islocal", true,
			                                                      "easetype", iTween.EaseType.linear,
			                                                      "oncomplete", "onItemSlotOpened", "oncompletetarget", this.gameObject));
		}
		// Switches to the "open" sprite and flips the arrow; ItemSlot_Close restores both.
		itemOpenButton.uiButton.normalSprite = c_ItemOpenButton[1];
		itemOpenArrow.flip = UIBasicSprite.Flip.Vertically;
	}
	public void onItemSlotOpened()
	{
		TADebug.Log(eTAG, "onItemSlotOpened");
		m_bItemSlotOpened = true;
	}
	public void ItemSlot_Close(bool p_bIsAnim, bool p_bActionClear = true)
	{
		// The default clears the item handler; the toggle button passes false so a handler
		// survives closing and reopening.
		if (p_bActionClear) {
			onItemButtonDidPush = null;
		}

		// Local y of the hidden slot panel.
		int ypos = 80;	// 生成するのをやめた場合はbaseArea.heightで設定し直す
		if (p_bIsAnim) {
			iTween.MoveTo(itemAnimRoot.gameObject, iTween.Hash("y", ypos, "time", 0.25f, "islocal", true,
			                                                      "easetype", iTween.EaseType.easeOutCirc,
			                                                      "oncomplete", "onItemSlotClosed", "oncompletetarget", this.gameObject));
		} else {
			Vector3 pos = itemAnimRoot.localPosition;
			pos.y = ypos;
			itemAnimRoot.localPosition = pos;
			onItemSlotClosed();
		}
		// uiButton is null-checked here but not in ItemSlot_Open0.
		if (itemOpenButton.uiButton != null) {
			itemOpenButton.uiButton.normalSprite = c_ItemOpenButton[0];
		}
		itemOpenArrow.flip = UIBasicSprite.Flip.Nothing;
	}
	public void onItemSlotClosed()
	{
		TADebug.Log(eTAG, "onItemSlotClosed");
		itemAnimRoot.gameObject.SetActive(false);
		m_bItemSlotOpened = false;
	}
	public void ItemSlot_Enable(bool p_bEnable)
	{
		if (itemButton == null) {return;}
		if (p_bEnable) {
			itemButton.forceEnable();
			itemOpenArrow.color = Color.white;
		}
		else {
			itemButton.forceDisable();
			itemOpenArrow.color = Color.gray;
		}
	}
	public void ItemSlot_PleaseEnable(bool p_bEnable)
	{
		itemPleaseRoot.SetActive(p_bEnable);
	}
	public void ItemSlot_TutoSelectFrame(bool p_bEnable)
	{
		tutoSelectFrameItemBox.gameObject.SetActive(p_bEnable);
	}
	public HeaderItem ItemSlot_DrawGet(int p_nSlotNo)
	{
		return itemSlot[p_nSlotNo];
	}
	public int ItemSlot_EmptyGet()
	{
		for (int i = 0; i < def.c_ItemSlotNum; i++) {
			// Returns the first slot whose item is missing or has uid 0 or less, else -1. It
			// counts to def.c_ItemSlotNum, so itemSlot needs at least that many entries.
			if ((itemSlot[i].NItem == null) || (itemSlot[i].NItem.uid <= 0)) {
				return i;
			}
		}
		return -1;
	}
	
	// ボタン処理
	public void OnButtonDidPush(UIButtonTween p_Sender)
	{
		// stringValue on the sender selects the action; unmatched tags do nothing.
		TADebug.Log(eTAG, "OnButtonDidPush " + p_Sender.name);

		string btag = p_Sender.stringValue;
		
		switch(btag) {
		case "status":
			TADebug.Log(eTAG, "ステータス");
			// The status dialog opens only when StatusButton_Disable has not blocked taps; its
			// close handler clears DialogPlayerStatus.isEnable.
			if(DialogPlayerStatus.touchDisable) {
				return;
			}
			DialogPlayerStatus dpStatus = DialogPlayerStatus.Create(null,
			                                                        (Dialog dialog, string p_btag) => {
				DialogPlayerStatus.isEnable = false;
				dialog.Close();
			});
			dpStatus.Open();
			break;
		case "dia":
			TADebug.Log(eTAG, "ダイア追加");
			DialogShop dsDia  = DialogShop.Create(DialogShop.eKind.Dia, true, null, (Dialog dialog, string tag) => {
				dialog.Close();
			});
			dsDia.Open();
			break;
		case "coin":
			TADebug.Log(eTAG, "コイン追加");
			DialogShop dsCoin = DialogShop.Create(DialogShop.eKind.Coin, true, null, (Dialog dialog, string tag) => {
				dialog.Close();
			});
			dsCoin.Open();
			break;
		case "itemSlot":
			// Ignored until the BattleUseItem feature is enabled for the player.
			if( !GameInfo.instance.myInfo.Feauture_isEnable( NMyInfo.eFeauture.BattleUseItem ) ) { return; }
			TADebug.Log(eTAG, "アイテムスロット");
			// Because the flag flips only when the tween completes, a tap during a slide toggles
			// based on the previous state.
			if (m_bItemSlotOpened) {
				ItemSlot_Close(true, false);
			}
			else {
				ItemSlot_Open(true);
			}
			break;
		case "item":
			TADebug.Log(eTAG, "アイテム " + p_Sender.intValue);
			// A registered handler gets the slot index and the HeaderItem stored in objValue by
			// HeaderItem.Set; otherwise an item detail dialog opens.
			if (onItemButtonDidPush != null) {
				onItemButtonDidPush(p_Sender.intValue, (HeaderItem)p_Sender.objValue);
			}
			else {
				HeaderItem itemSlot = (HeaderItem)p_Sender.objValue;
				if (itemSlot == null) {return;}
				// Slots with no item, or an itemID of 0, open nothing.
				if ( itemSlot.NItem != null && itemSlot.NItem.itemID != 0 ) {
					int slotNo = (int)p_Sender.intValue;
					DialogItemDetail di = DialogItemDetail.CreateForItemBox(DialogItemDetail.eButtonType.INFO, itemSlot.NItem, slotNo, null, (Dialog dialog, string tag) => {
						dialog.Close(true,
						             (Dialog dialog_) => {
						});
					});
					di.Open();
				}
			}
			break;
		case "help":
			TADebug.Log(eTAG, "HELP ");
			if(DialogPlayerStatus.touchDisable) {
				return;
			}

			HotdogUtils.instance.Help_OpenModal(()=>{},null);
			break;
		}
	}
	/// <summary>
	/// Reloads every value from myInfo and redraws it without animation, including pay rank, which
	/// Init never draws.
	/// </summary>
	public void DrawUpdate()
	{
		HP_Load();
		Exp_Load();
		Level_Load();
		Coin_Load();
		Dia_Load();
		ItemSlot_Load();
		
		DrawApply(false);
	}
	/// <summary>
	/// Draws every value regardless of afterDrawApply; the setter of that flag calls it with
	/// animation.
	/// </summary>
	private void DrawApply(bool p_bAnim)
	{
		HP_Apply(p_bAnim);
		Exp_Apply(p_bAnim);
		Level_Apply(p_bAnim);
		Coin_Apply(p_bAnim);
		Dia_Apply(p_bAnim);
		ItemSlot_Apply(p_bAnim);
		UserName_Apply();
		PayRank_Apply();
	}
	
}
