/*
 * Draws one character card: icon, attribute background and frame, a switchable number readout,
 * cost, level, a bonus vote badge and an optional exp meter. Each of these is shown or hidden
 * according to eOption flags. Init is the central entry point: it stores the NCat and the flags,
 * falls back to InitEmpty for character ID 0, and otherwise fills every widget; ReInit,
 * InitForResult and InitForPalaceEnt all go through it. Number_Update rewrites the readout from
 * m_NumberType and runs every frame when autoUpdate is on, while Update also hides visibleRoot
 * whenever the card's world y is outside ±1.5.
 */
using UnityEngine;
using obvitro.consts;
using System;

public class CatInfoDraw : MonoBehaviour
{

	/// <summary>
	/// These are bit flags combined with |. Each isX helper tests one bit with &amp; and &gt; 0,
	/// which works because every value is positive.
	/// </summary>
	[Flags]
	public enum eOption
	{
		Sp					= 0x00000001,
		Cost				= 0x00000002,
		Level				= 0x00000004,
		DrawLevelLower		= 0x00000008,
		DrawPlaceFrame		= 0x00000010,
		Exp					= 0x00000020,
		ExpForResult		= 0x00000040,
		ForElectionVote		= 0x00000080,
	}

	/// <summary>
	/// Selects which statistic Number_Update shows in the sp label slot; Sp is also the default
	/// branch there.
	/// </summary>
	public enum eNumberType
	{
		Sp,
		Attack,
		Guard,
		Hp,
		Rair,
	}
	
	// UI
	public	UIWidget	rootWD;
	public	GameObject	visibleRoot;
	public	UISprite	palleceFrame;
	public	UISprite	attrBG;
	public	UISprite	attrFrame;
	public	UITexture	charIcon;
	public	GameObject	costRoot;
	public	UILabel		costLabel;
	public	GameObject	levelRoot;
	public	UILabel		levelLabel;
	public	GameObject	spRoot;
	public	UILabel		spLabel;
	public	UISprite	spIcon;

	public	UIButtonTween	button;
	public	SelectFrameDraw	selectFrame;
	
	public	GameObject	expIconMeterRoot;
	public	IconMeterDraw	prefSoulIconMeterDraw;
	private	IconMeterDraw	m_ExpIconMeterDraw;
	public	TADragDropItem	dragDrop;
	public	TADropReceiver	dropReceiver;
	public	UILabel			messageLabel;

	// value refarence
	[NonSerialized]
	public NCat m_NCat;
	
	/// <summary>
	/// The level last written to the label. LevelUpdate compares against it to decide whether to
	/// play the punch animation.
	/// </summary>
	private	int		m_nLastLevel;
	private	eOption	m_Option;
	private	eNumberType	m_NumberType;

	public	GameObject	voteRoot;
	public	UILabel		voteNum;

	/// <summary>
	/// State for VisibleCheck: whether visibleRoot is currently on, and how many Update calls have
	/// passed so far.
	/// </summary>
	private	bool	m_bLastEnable = true;
	private	bool	m_bAutoUpdate = false;
	private	int		m_nFrameCount = 0;

	private bool isSp()					{ return (m_Option & eOption.Sp)				> 0; }
	private bool isCost()				{ return (m_Option & eOption.Cost)				> 0; }
	private bool isLevel()				{ return (m_Option & eOption.Level)				> 0; }
	private bool isDrawLevelLower()		{ return (m_Option & eOption.DrawLevelLower)	> 0; }
	private bool isExp()				{ return (m_Option & eOption.Exp)				> 0; }
	private bool isExpForResult()		{ return (m_Option & eOption.ExpForResult)		> 0; }
	private bool isDrawPalaceFrame()	{ return (m_Option & eOption.DrawPlaceFrame)	> 0; }
	private bool isForElectionVote()	{ return (m_Option & eOption.ForElectionVote)	> 0; }

	public bool autoUpdate
	{
		get{return m_bAutoUpdate;}
		set{m_bAutoUpdate = value;}
	}

	//-----------------------------------------------------------------
	public void ReInit(NCat p_NCat)
	{
		// Reuses the stored flags, so a Cost bit that Init cleared because isKakera was set stays
		// cleared.
		Init(p_NCat, m_Option);
	}

	//-----------------------------------------------------------------
	public void NumberType_Set(eNumberType p_NumberType)
	{
		m_NumberType = p_NumberType;
		Number_Update();
	}

	//-----------------------------------------------------------------
	// 数値更新 毎フレーム行うには重いけど、if文で判定するより速いかなぁ
	// 仮に判定した場合はm_bAutoUpdateの有無で判定を更新しました。
	public void Number_Update()
	{
		// With isKakera set, only the sp value and its icon change; the label colour and the cost
		// label keep whatever they held before.
		if(m_NCat.isKakera == true)
		{
			spLabel.text = string.Format("{0}", m_NCat.sp);
			spIcon.spriteName = "ui_icon_sp_k";
			spIcon.MakePixelPerfect();
		}
		else
		{
			int			nNum		= 0;
			string		spriteName	= null;
			Color		col			= Color.white;
			CharTable.Data data = def.instance.catTable.tableList[m_NCat.charID];
			GrowData.Data growData = def.instance.growDataManager.Get(GrowDataManager.eType.Cat, m_NCat.charID);
			// For example, Attack shows ui_icon_attack with growData.AttackGet(level, tmpAttack)
			// in white. Only Sp tints the label, using spCondition as the index into
			// c_SpConditionColor.
			switch(m_NumberType)
			{
			case eNumberType.Attack:
				spriteName = "ui_icon_attack";
				nNum = growData.AttackGet(m_NCat.level, (int)m_NCat.tmpAttack);
				break;
			
			case eNumberType.Guard:
				spriteName = "ui_icon_defense";
				nNum = growData.GuardGet(m_NCat.level, (int)m_NCat.tmpGuard);
				break;
			
			case eNumberType.Hp:
				spriteName = "ui_icon_life";
				nNum = growData.HpGet(m_NCat.level, m_NCat.tmpHpRev);
				break;
			
			case eNumberType.Rair:
				spriteName = "ui_icon_rare_on";
				nNum = data.Rair_Get(m_NCat.charRank);
				break;
			
			case eNumberType.Sp:
			default:
				spriteName = "ui_icon_sp";
				nNum = m_NCat.sp;
				NCat.eSPCondition			SPCondition	= m_NCat.spCondition;
				col = def.c_SpConditionColor[(int)SPCondition];
				break;
			}
			
			spIcon.spriteName = spriteName;
			spIcon.MakePixelPerfect();
			spLabel.text = string.Format("{0}", nNum);
			spLabel.color = col;
			costLabel.text = m_NCat.Cost_Get().ToString();
		}
		
		// The readout is built even when the Sp flag is off; the flag only decides whether spRoot
		// is visible.
		spRoot.SetActive(isSp());
	}
	
	
	//-----------------------------------------------------------------
	public	void	Init(NCat p_NCat, eOption p_Option)
	{
		m_NCat = p_NCat;
		// m_Option is stored before the empty check because PalaceFrame_Update, called from
		// InitEmpty, reads it.
		m_Option = p_Option;

		// Null check
		if(m_NCat.charID == 0)
		{
			InitEmpty();
			return;
		}

		p_NCat.tmpSelected = false;

		CharTable.Data data = def.instance.catTable.tableList[p_NCat.charID];
		
		// パレスフレーム
		PalaceFrame_Update();
		
		// アイコン
		charIcon.mainTexture = HotdogResourceManager.CatIcon_Load(m_NCat.charID, p_NCat.charRank, false);
		charIcon.enabled = true;

		attrFrame.spriteName = def.c_AttrIconName[(int)data.Attr];
		
		if(m_NCat.isKakera == true)
		{
			charIcon.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			attrBG.spriteName = def.c_AttrCatIconBgSpName[(int)data.Attr];
			
			attrFrame.enabled = false;
		}
		else
		{
			attrBG.spriteName = def.c_AttrBgName[(int)data.Attr];

			attrFrame.enabled = true;
		}
		m_nLastLevel = p_NCat.level;
		
		// The Cost bit is cleared from m_Option itself, so the costRoot.SetActive call below hides
		// cost for these cards.
		if(m_NCat.isKakera == true)
		{
			// 条件除去
			m_Option &= ~eOption.Cost;
		}
		
		//初期は体力表示
		NumberType_Set(eNumberType.Sp);
		costRoot.SetActive(isCost());

		// 経験値ゲージ
		if(m_ExpIconMeterDraw == null)
		{
			// The meter is created once per component and reused by later Init calls; its depth is
			// offset by 4 before it is attached.
			m_ExpIconMeterDraw = GameObject.Instantiate(prefSoulIconMeterDraw) as IconMeterDraw;
			TANGUIUtil.DepthOffset(m_ExpIconMeterDraw.gameObject, 4);
			GameUtils.AttachChild(expIconMeterRoot, m_ExpIconMeterDraw.gameObject);
		}
		
		// Whatever this branch decides, expIconMeterRoot is set inactive again after it, so only
		// the meter's num value lasts from here.
		if(isExp() || isExpForResult())
		{
			if(!isExpForResult())
			{
				expIconMeterRoot.SetActive(true);
				m_ExpIconMeterDraw.num = p_NCat.exp;
			}
			else
			{
			}
		}
		else
		{
			expIconMeterRoot.SetActive(false);
		}
		

		// レベル表示はどうしても下側に表示させたい
		expIconMeterRoot.SetActive(false);
		levelRoot.SetActive(isLevel());
		// Passing the level it was just given, with animation off, writes the label without a
		// punch.
		LevelUpdate(m_nLastLevel, false);

		int y = (int)levelRoot.transform.localPosition.y;
		// Cost follows the level row's height. With DrawLevelLower both rows move to y = -22;
		// otherwise cost copies the level root's current y, so a level row at 30 puts both rows at
		// 30.
		if(isDrawLevelLower())
		{
			y = -22;
		}

		Vector3 pos = levelRoot.transform.localPosition;
		pos.y = y;
		levelRoot.transform.localPosition = pos;

		Vector3 pos2 = costRoot.transform.localPosition;
		pos2.y = y;
		costRoot.transform.localPosition = pos2;


		// ファンクラブ投票者情報

		if(isForElectionVote())
		{
			// Only vote cards show the stored bonus; passing zero hides the badge.
			BonusVote_Set(m_NCat.tmpBonusVote);
		}
		else
		{
			BonusVote_Set(0);
		}
	}
	
	
	//-----------------------------------------------------------------
	public	void	InitForResult(NCat p_NCat, int p_nIndex, GameInfo.stBattleResult.stLevelUp p_LCat)
	{
		// Init fills the meter with p_NCat.exp; the lines below replace that with
		// p_LCat.currentExp and keep the meter's root hidden.
		eOption option = eOption.Sp | eOption.Cost | eOption.Level | eOption.Exp;
		
		// 初期化
		Init(p_NCat, option);
		
		// 経験値ゲージ
		if(m_ExpIconMeterDraw == null)
		{
			m_ExpIconMeterDraw = GameObject.Instantiate(prefSoulIconMeterDraw) as IconMeterDraw;
			TANGUIUtil.DepthOffset(m_ExpIconMeterDraw.gameObject, 4);
			GameUtils.AttachChild(expIconMeterRoot, m_ExpIconMeterDraw.gameObject);
		}
		
		expIconMeterRoot.SetActive(false);
		m_ExpIconMeterDraw.num = p_LCat.currentExp;
	}
	
	//資料館
	//-----------------------------------------------------------------
	public	void	InitForPalaceEnt(NCat p_NCat, int p_nIndex)
	{
		eOption option = eOption.Sp | eOption.Cost | eOption.Level;
		
		// 初期化
		Init(p_NCat, option);
	}
	
	//-----------------------------------------------------------------
	public 	void	InitEmpty()
	{
		PalaceFrame_Update();
		attrFrame.enabled = false;
		spRoot.SetActive(false);
		costRoot.SetActive(false);
		levelRoot.SetActive(false);
		expIconMeterRoot.SetActive(false);
		charIcon.enabled = false;
		charIcon.mainTexture = null;
		// Uses the first attribute background name for the empty slot.
		attrBG.spriteName = def.c_AttrBgName[0];

		BonusVote_Set(0);
	}


	//-----------------------------------------------------------------
	void	LevelUpdate(int p_nLevel, bool p_bEnhanceAnim)
	{
		levelLabel.text = string.Format("{0}", p_nLevel);
		
		// The punch only plays when animation is requested and the level differs from the last one
		// drawn; m_nLastLevel is updated either way.
		if(p_bEnhanceAnim == true && p_nLevel != m_nLastLevel)
		{
			iTween.PunchScale(levelLabel.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 1f), "time", 0.5f));
		}
		
		m_nLastLevel = p_nLevel;
	}


	//-----
	public	void	ExpUpdate(GameInfo.stBattleResult.stLevelUp p_LCat, Action p_Callback)
	{
	}

	//-----------------------------------------------------------------
	public	void	PalaceFrame_Update()
	{
		// パレスフレーム
		palleceFrame.enabled = isDrawPalaceFrame();
	}
	
	//-----------------------------------------------------------------
	public	void	InitGardenAdd()
	{
	}

	public void BonusVote_Set(int p_nBonusVoteNum)
	{
		// Any nonzero count shows the badge with a plus sign, so 3 becomes "+3".
		if(p_nBonusVoteNum == 0)
		{
			voteRoot.gameObject.SetActive(false);
		}
		else
		{
			voteRoot.gameObject.SetActive(true);
			voteNum.text = string.Format("+{0}", p_nBonusVoteNum);
		}
	}


	//-----------------------------------------------------------------
	// Dragdrop api
	public	void	dragDropEnable(TADragDropItem.OnDDStart ddStart, TADragDropItem.OnDDMove ddMove, TADragDropItem.OnDDRelease ddRelease, TADragDropItem.OnDDCancel ddCancel)
	{
		// Enabling assigns all four callbacks and replaces any earlier ones; the parameterless
		// overload only re-enables, keeping the callbacks already set.
		dragDrop.enabled = true;

		dragDrop.onDragDropStart = ddStart;
		dragDrop.onDragDropMove = ddMove;
		dragDrop.onDragDropRelease = ddRelease;
		dragDrop.onDragDropCanceled = ddCancel;
	}
	public	void	dragDropEnable()
	{
		dragDrop.enabled = true;
	}
	public	void	dragDropDisable()
	{
		dragDrop.enabled = false;
	}

	//-----------------------------------------------------------------
	// Dragdrop api
	public	void	dropReceiverEnable(TADropReceiver.OnDropEnter onDropEnter, TADropReceiver.OnDropOver onDropOver, TADropReceiver.OnDropOut onDropOut)
	{
		// Drops follow the same pattern: the three callbacks are replaced here, while the
		// parameterless overload keeps the existing ones.
		dropReceiver.enabled = true;

		dropReceiver.onDropEnter = onDropEnter;
		dropReceiver.onDropOver = onDropOver;
		dropReceiver.onDropOut = onDropOut;
	}
	public	void	dropReceiverEnable()
	{
		dropReceiver.enabled = true;
	}
	public	void	dropReceiverDisable()
	{
		dropReceiver.enabled = false;
	}


	// selectFrame
	public	void	SelectFrameVisible(bool p_bVisible)
	{
		selectFrame.visible = p_bVisible;

	}
	
	//-----------------------------------------------------------------
	void	Start()
	{
	}

	void	Update()
	{
		VisibleCheck();

		// Refreshing every frame keeps the readout in step with changes to the NCat, at the cost
		// of recomputing stats each frame.
		if(m_bAutoUpdate)
		{
			Number_Update();
		}
	}

	//----
	//　ドラッグスクロール時の可視判定
	void	VisibleCheck()
	{

		// The first five calls return early, while the count runs from 0 to 4, so visibility is
		// first checked on the sixth Update.
		if(m_nFrameCount++ < 5)
		{
			return;
		}

		// Hiding needs world y strictly outside ±1.5 and showing needs it strictly inside, so at
		// exactly 1.5 or -1.5 the current state is kept.
		if(m_bLastEnable)
		{
			if(transform.position.y > 1.5f || transform.position.y < -1.5f)
			{
				visibleRoot.SetActive(false);
				m_bLastEnable = false;
			}
		}
		else
		{
			if(transform.position.y < 1.5f)
			{
				if(transform.position.y > -1.5f)
				{
					visibleRoot.SetActive(true);
					m_bLastEnable = true;
				}
			}
		}
	}
}
