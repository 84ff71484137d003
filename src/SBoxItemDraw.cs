/*
 * Shows one palace slot. Init stores the palace data, options and indexes, then sets the
 * construction and grade-up widgets through State_Change. It places a cat card through CatSet and
 * loads a background named from the palace grade, calling the init callback once the texture has
 * been assigned. The cat card's button forwards to the pushed callback, and the construction
 * timer's expiry raises onBuildFinished.
 */
using UnityEngine;
using System;

public class SBoxItemDraw : MonoBehaviour {
	private const string eTAG = "SBoxItemDraw";

	/// <summary>
	/// Values combine with bitwise OR; NormalDraw is zero, meaning no flags, and the code tests a
	/// flag with &amp; against zero.
	/// </summary>
	[Flags]
	public enum eOption{
		NormalDraw = 0,
		ForSBox = 1 << 0,
		ForElectionVote = 1 << 1,
	}

	// インスペクター
	public GameObject 	catInfoDrawRoot;
	public GameObject 	gradeIconDrawMeterRoot;
	public UIButtonTween gradeupButton;
	public UITexture	backgroundTex;
	public GameObject 	constDrawRoot;
	public UIButtonTween constButton;
	public TimeDraw 	constTime;
	public GameObject 	pictRoot;
	public CatInfoDraw prefCatInfoDraw;
	public IconMeterDraw prefGradeIconMeterDraw;

	// 管理
	private CatInfoDraw m_CatInfoDraw;
	private IconMeterDraw m_GradeIconMeterDraw;

	// データ
	public CatInfoDraw catInfoDraw { get{ return m_CatInfoDraw; }}
	public stPalace palace { get{ return m_Palace; }}
	public NCat NCat{ get{ return m_NCat; }}

	private stPalace m_Palace;

	private eOption m_Option;
	private int m_nPalaceIndex;
	private int m_nDrawIndex;

	private System.Action< CatInfoDraw > m_onCatIconDidPushed;

	private NCat m_NCat;

	public Action< SBoxItemDraw > onBuildFinished;

	// 初期化
	public  void Init(eOption p_Option, stPalace p_Palace, int p_nPalaceIndex, int p_nDrawIndex, Action< CatInfoDraw > p_onCatIconDidPushed, Action p_InitEndCallback){
		m_Option = p_Option;

		m_Palace = p_Palace;
		m_nPalaceIndex = p_nPalaceIndex;
		m_nDrawIndex = p_nDrawIndex;
		m_onCatIconDidPushed = p_onCatIconDidPushed;

		State_Change(false);

		CatSet(m_Palace.catUid);
		Bg_Load(p_InitEndCallback);
	}

	// cat
	public void ReInitCatInfo(){
		// Reuses the current card and cat, so CatSet must have run first.
		m_CatInfoDraw.ReInit(m_NCat);
	}

	// 状態変化
	public void State_Change( bool p_bBgChange ) {
		// With ForElectionVote set, the grade-up button and the construction widgets are hidden
		// whatever the palace state. Otherwise a palace that is building shows the countdown, and
		// an idle one shows grade-up only when canBuild allows it.
		if((m_Option & eOption.ForElectionVote) == 0)
		{
			if( m_Palace.isBuilding() ){
				// 建築中
				constTime.Init(GameUtils.UnixTimeToDateTime(m_Palace.buildFinishTime));
				constTime.expireDelegate = onTimerExpired;

				constDrawRoot.SetActive(true);
				constTime.gameObject.SetActive(true);
				gradeupButton.gameObject.SetActive(false);
			} else {
				constDrawRoot.SetActive(false);
				constTime.gameObject.SetActive(false);
				// The expiry handler is cleared once the palace is no longer building, so the idle
				// timer cannot raise onBuildFinished.
				constTime.expireDelegate = null;

				if( m_Palace.canBuild() ){
					gradeupButton.gameObject.SetActive(true);
				} else {
					gradeupButton.gameObject.SetActive(false);
				}
			}
		} else {
			gradeupButton.gameObject.SetActive(false);
			constDrawRoot.SetActive(false);
		}

		if( p_bBgChange ){
			// The refresh passes an empty callback, so Bg_Load's completion does nothing here.
			Bg_Load(()=>{ } );
		}
	}

	// 背景読み込み
	void Bg_Load(Action p_InitEndCallback ){
		// D2 pads the grade to two digits: grade 3 loads "pic_palace_03" and grade 12 loads
		// "pic_palace_12".
		string file = string.Format("pic_palace_{0:D2}", m_Palace.grade);

		HotdogResourceManager.MenuBg_LoadAsync(file, (Texture2D tex) =>{
			backgroundTex.mainTexture = tex;
			// The callback runs only after the texture is assigned, so Init's caller hears back
			// once the background is in place; a null callback is skipped.
			if(p_InitEndCallback != null){
				p_InitEndCallback();
			}
		},"png");
	}

	// cat
	public void CatSet(long p_CatUID){
		// The card shown so far is this slot's own; CatRemove only detaches it, so it is
		// destroyed here.
		if( m_CatInfoDraw != null ){
			GameObject.Destroy(m_CatInfoDraw.gameObject);
		}
		CatRemove();
		// A catUid of 0 marks an empty slot, which gets an empty NCat built for this palace index
		// instead of a lookup in the cats table.
		if( p_CatUID == 0 ){
			// 空きスロット
			m_NCat = GameInfo.instance.myInfo.CreateNCat_Empty(m_nPalaceIndex, -1);
		} else {
			// キャット
			m_NCat = GameInfo.instance.myInfo.cats[p_CatUID];
		}

		// These are the card options for every slot; the election-vote flag is added only when
		// this slot has it.
		CatInfoDraw.eOption option = CatInfoDraw.eOption.Sp | CatInfoDraw.eOption.Cost | CatInfoDraw.eOption.Level | CatInfoDraw.eOption.Exp;
		if( (m_Option & eOption.ForElectionVote) != 0 ){
			option |= CatInfoDraw.eOption.ForElectionVote;
		}

		// A new draw is instantiated on every call; the previous one was destroyed above.
		m_CatInfoDraw = GameObject.Instantiate(prefCatInfoDraw) as CatInfoDraw;
		m_CatInfoDraw.Init(m_NCat, option);
		m_CatInfoDraw.autoUpdate = true;
		// The handler is given by name as a string, together with the card itself as a value.
		m_CatInfoDraw.button.onClickEventSet(this, "onCatInfoButtonDidPush", "cat", m_CatInfoDraw);
		TANGUIUtil.DepthOffset(m_CatInfoDraw.gameObject, 4);

		// Hands the new card to the overload, which attaches it under catInfoDrawRoot and takes
		// m_NCat from the card.
		CatSet(m_CatInfoDraw);
	}

	/// <summary>
	/// Adopts a card that already exists. The previous card is only detached, so its caller keeps
	/// responsibility for it.
	/// </summary>
	public void CatSet(CatInfoDraw p_Draw){
		CatRemove();

		m_CatInfoDraw = p_Draw;
		m_NCat = p_Draw.m_NCat;

		GameUtils.AttachChild(catInfoDrawRoot, m_CatInfoDraw.gameObject);
	}

	/// <summary>
	/// Clearing the parent leaves the card object alive; whoever holds it must reparent or destroy
	/// it.
	/// </summary>
	public void CatRemove(){
		if( m_CatInfoDraw != null )
		{
			m_CatInfoDraw.transform.parent = null;
			m_CatInfoDraw = null;
		}

		m_NCat = null;
	}

	// フルで使う用 ---

	// 建造タイマ
	public void onTimerExpired(){
		TADebug.Log(eTAG, "onBuildFinished " + m_Palace.catUid);
		if(onBuildFinished != null){
			onBuildFinished(this);
		}
	}

	// ------------

	private void onCatInfoButtonDidPush(UIButtonTween p_Sener){
		// Passes the card held now, which may be one adopted through the CatSet overload.
		if(m_onCatIconDidPushed != null){
			m_onCatIconDidPushed(m_CatInfoDraw);
		}
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	}
}
