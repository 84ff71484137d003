/*
 * Fills one list item with a cat or its kakera, or with a helper cat. InitForCat stores the NCat
 * and creates the cat icon and two badge draws under their roots. It then calls ReInitForCat,
 * which rebuilds every label, meter, badge and info sprite from that stored NCat and the cat
 * table. ReInitForCat depends on m_NCat, m_Draw and both badge draws, so InitForCat must run
 * first. InitForHelper takes a separate path: it builds an icon that opens a detail dialog when
 * pushed. Update hides root while the item's world y is outside ±1.5 and shows it again when it
 * comes back.
 */
using UnityEngine;

/// <summary>
/// カケラ一覧表示アイテムL.
/// </summary>
public class KakeraListDrawItemL : MonoBehaviour
{
	public static string eTAG = "KakeraListDrawItemL";
	public UIButtonTween button;
	public GameObject root;
	public GameObject nameRoot, catIconRoot, itemIconRoot, attrNameRoot;
	public GameObject rairIconMeterRoot, rankIconMeterRoot, itemTypeRoot;
	public GameObject soulIconMeterRoot, bonusLabelRoot, levelRoot;
	public GameObject badgeDrawRoot, soulBadgeDrawRoot, needSoulNumRoot;
	public UILabel nameLabel;
	public AttrNameIconDraw attrNameIconDraw;
	public IconMeterDraw rankIconMeterDraw;
	public IconMeterDraw rairIconMeterDraw;
	public IconMeterDraw soulIconMeterDraw;
	public UILabel numLabel, bonusLabel, levelLabel, needNumLabel;
	public UISprite itemTypeIcon, itemTypeName, catLoveIcon, infoSp;
	public CatIconDraw prefCatIconDraw;
	public ItemIconDraw prefItemIconDraw;
	public BadgeNumberDraw prefBadgeNumberDraw;
	BadgeNumberDraw m_BadgeNumberDraw;
	BadgeNumberDraw m_CanLevelupBadgeDraw;
	NCat m_NCat;
	CatIconDraw m_Draw;
	/// <summary>
	/// Starts true to match a root that is shown, so VisibleCheck calls SetActive only when the
	/// state flips.
	/// </summary>
	bool m_bLastEnable = true;
	public UIButtonTween okButton;	// 決定ボタン.

	/// <summary>
	/// 子猫画像表示初期化
	/// </summary>
	/// <param name="p_NCat">子猫.</param>
	/// <param name="p_TitleLabel">ex:完成</param>
	public void InitForCat(NCat p_NCat,string p_TitleLabel = null){
		m_NCat = p_NCat;
		if(p_TitleLabel!=null){
			bonusLabel.text = p_TitleLabel;
		}else{
			bonusLabelRoot.SetActive(false);
		}
		// Kept in m_Draw so that ReInitForCat can call Set on the same icon without creating a new
		// one.
		m_Draw = Instantiate (prefCatIconDraw) as CatIconDraw;
		TANGUIUtil.DepthOffset (m_Draw.gameObject, 8);	// シェイダーを使用するのでオフセットを加える
		GameUtils.AttachChild (catIconRoot, m_Draw.gameObject);
		
		// バッジ表示
		m_BadgeNumberDraw = Instantiate (prefBadgeNumberDraw) as BadgeNumberDraw;
		TANGUIUtil.DepthOffset (m_BadgeNumberDraw.gameObject,16);	//シェイダーを使用するのでオフセット
		GameUtils.AttachChild (soulBadgeDrawRoot,m_BadgeNumberDraw.gameObject);

		m_CanLevelupBadgeDraw = Instantiate (prefBadgeNumberDraw) as BadgeNumberDraw;
		// ReInitForCat sets this second badge's number to 1 or 0 from canLevelUp.
		m_CanLevelupBadgeDraw.asExclamation = true;
		TANGUIUtil.DepthOffset(m_CanLevelupBadgeDraw.gameObject,4);	// シェイダーを使用するのでオフセットを加える
		GameUtils.AttachChild(badgeDrawRoot,m_CanLevelupBadgeDraw.gameObject);
		ReInitForCat();
	}

	/// <summary>
	/// カケラ一覧表示最初にキャッシュとして表示される画像を毎回再生成
	/// </summary>
	/// キャッシュ毎回動くアイコンとかには使えそう。
	public void ReInitForCat(){

		int p_ID 		= m_NCat.charID;
		int p_Rank 		= m_NCat.charRank;
		int p_nUseSoul 	= m_NCat.exp;// NCatなのに使っていない子猫の魂の保持場所
		int p_nNeedSoul = m_NCat.expMax;	// NCatなのに使っていない必要な魂の数の保持場所
		int p_nLevel	= m_NCat.level;	// NCatなのに使っていない
		bool p_isKakera = m_NCat.isKakera;
		
		// Integer division truncates. For a unit of 10, exp 25 and expMax 30 give a needed count
		// of 3, a usable count of 2 and a remainder of 5.
		int p_nNeedNum 	= p_nNeedSoul / def.c_NeedSoulNumForCat;
		int p_nCanUseNum 	= p_nUseSoul / def.c_NeedSoulNumForCat;
		int p_SoulRemainder = p_nUseSoul % def.c_NeedSoulNumForCat;
		
		// The table list is indexed directly by charID.
		CharTable.Data tableData = def.instance.catTable.tableList[p_ID];
		
		// キャットアイコン
		m_Draw.Set(p_ID, p_Rank, p_nUseSoul,p_isKakera);
		// キャット名称
		nameLabel.text = tableData.DispName;
		// 属性アイコン
		attrNameIconDraw.attr = tableData.Attr;
		// カテゴリアイコン
		if(p_isKakera){
			// A kakera shows no rank icons. A cat shows charRank+1, so rank 0 shows one icon.
			rankIconMeterDraw.num = 0;
		}else{
			rankIconMeterDraw.num = p_Rank+1;
		}
		rairIconMeterDraw.num = tableData.Rair_Get(p_Rank);
		// キャットレベル
		if(p_isKakera){
			levelRoot.SetActive(false);
		}else{
			levelRoot.SetActive(true);
			levelLabel.text = string.Format("`L{0}",p_nLevel);
		}
		// カケラ用IconMeter
		soulIconMeterDraw.num = p_SoulRemainder;
		needNumLabel.text = p_nNeedNum.ToString();

		if(p_isKakera == true){
			catLoveIcon.enabled = false;
		}else{
			catLoveIcon.enabled = true;
		}

			
		m_BadgeNumberDraw.number = p_nCanUseNum;

		// レベルアップ可能をバッジや音符で示したい。

		// レベルアップできるところは青い！を出したい。

		if(m_NCat.canLevelUp == true){
			// バッジは！をだす。
			m_CanLevelupBadgeDraw.number = 1;
			// With canLevelUp set, the sprite depends on isKakera. Otherwise it is the level-max
			// sprite, or null when the cat is not at max level.
			if(m_NCat.isKakera){
				infoSp.spriteName = "ui_icon_lvup_01";
			}else{
				infoSp.spriteName = "ui_icon_lvup_02";
			}
		}else{
			// バッジは！を非表示にしたい。
			m_CanLevelupBadgeDraw.number = 0;
			if(m_NCat.isLevelMax == true){
				infoSp.spriteName = "ui_icon_lvup_03";
			}else{
				infoSp.spriteName = null;
			}
		}

		// A null or empty name hides the sprite instead of drawing an empty one.
		if(string.IsNullOrEmpty(infoSp.spriteName)){
			infoSp.enabled = false;
		}else{
			infoSp.enabled = true;
			// The sprites can differ in size, so the widget is resized to the chosen sprite.
			infoSp.MakePixelPerfect();
		}

		// アイテムアイコン非表示
		itemIconRoot.SetActive(false);
		// アイテムタイプアイコン非表示
		itemTypeRoot.SetActive(false);
		// ボーナスラベル非表示
		bonusLabelRoot.SetActive(false);
		// ＯＫボタン非表示
		okButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// 協力者子猫表示初期化
	/// </summary>
	/// <param name="p_HelperNCat">協力者</param>
	public void InitForHelper(NCat p_HelperNCat)
	{
		// The icon here is local and not stored in m_Draw, so ReInitForCat does not apply to
		// helper items.
		int p_ID 		= p_HelperNCat.charID;
		int p_Rank 		= p_HelperNCat.charRank;
		int p_nLevel	= p_HelperNCat.level;
		string p_Name	= p_HelperNCat.helperNickname;
		
		CharTable.Data tableData = def.instance.catTable.tableList[p_ID];
		
		CatIconDraw a_Draw;
		a_Draw = Instantiate (prefCatIconDraw) as CatIconDraw;
		// Passes spMax where ReInitForCat passes exp. The helper NCat is also given to
		// Button_Enable and comes back as the tag in onCatIconDidPush.
		a_Draw.Set(p_ID, p_Rank, p_HelperNCat.spMax,false);
		a_Draw.Button_Enable(p_HelperNCat, onCatIconDidPush);
		TANGUIUtil.DepthOffset (a_Draw.gameObject, 8);	// シェイダーを使用するのでオフセットを加える
		GameUtils.AttachChild (catIconRoot, a_Draw.gameObject);
		nameLabel.text = p_Name;
		attrNameIconDraw.attr = tableData.Attr;
		// Unlike ReInitForCat, the raw rank is shown with no +1.
		rankIconMeterDraw.num = p_Rank;
		rairIconMeterDraw.num = tableData.Rair_Get(p_Rank);
		levelLabel.text = string.Format("`L{0}", p_nLevel);
		soulIconMeterDraw.num  = p_HelperNCat.exp;
		bonusLabelRoot.SetActive(false);itemIconRoot.SetActive(false);itemTypeRoot.SetActive(false);bonusLabelRoot.SetActive(false);rairIconMeterRoot.SetActive(false);
		// Disables the item's own button, so only the cat icon reacts to a push.
		button.enabled = false;
	}

	/// <summary>
	/// 決定ボタンを表示するか？
	/// </summary>
	/// <param name="p_bVisible"> true : 表示.</param>
	public void OKButtonVisible(bool p_bVisible)
	{
		// ReInitForCat hides okButton, so call this after it to show the button.
		okButton.gameObject.SetActive (p_bVisible);
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		VisibleCheck ();
	}

	/// <summary>
	/// 可視チェック：ScrollViewの範囲内にあるか.
	/// チェック範囲は手動.
	/// </summary>
	void VisibleCheck()
	{
		if (m_bLastEnable) {
			// The bounds are strict on both sides. At exactly y = 1.5, a shown root stays shown
			// and a hidden root stays hidden.
			if(transform.position.y > 1.5f || transform.position.y < -1.5f){
				root.SetActive (false);
				m_bLastEnable = false;
			}
		} else {
			if(transform.position.y > -1.5f && transform.position.y < 1.5f){
				root.SetActive (true);
				m_bLastEnable = true;
			}
		}
	}

	/// <summary>
	/// A single shared handler for the detail dialog that closes it on any button.
	/// </summary>
	static Dialog.onDialogButtonDidPush ans = delegate(Dialog dialog, string btag) {
		dialog.Close();
	};
	void onCatIconDidPush(CatIconDraw p_Draw, object p_Tag)
	{
		// The tag is the helper NCat given to Button_Enable in InitForHelper.
		NCat a_NCat = (NCat)p_Tag;
		DialogCatDetail dlg = DialogCatDetail.Create(
			DialogCatDetail.eInfoType.BSHelper, a_NCat, true, null,
			ans
			);
		dlg.Open ();
	}
}
