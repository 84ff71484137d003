/*
 * Draws one row of the achievement list. Init stores the achievement and the user's progress,
 * fills the title and condition labels, draws the reward icon, name and count, and then calls
 * ReInit to set the claim state. The reward is a cat when item_type is "CAT" and an item
 * otherwise, and the matching NItem or NCat is exposed so the dialog can add it to the player on
 * claim. ReInit is called again after got_date changes to redraw the row.
 */
using UnityEngine;

// 達成実績アイテム
public class DialogAchievementItem  : MonoBehaviour  {
	/////////////////////////////////////////////////////
	// prefab
	public UISprite background;
	public UILabel titleLabel;
	public UILabel condLabel;
	public UILabel nameLabel;
	public UILabel numLabel;
	public UISprite gotSp;
	public GameObject iconDrawRoot;
	public UIButtonTween button;

	/////////////////////////////////////////////////////
	public static string eTAG = "DialogAchievementItem";
	/////////////////////////////////////////////////////
	// 実績
	public ItemIconDraw prefItemIconDraw;
	public CatIconDraw prefCatIconDraw;
	
	ItemIconDraw m_ItemIconDraw;
	CatIconDraw m_CatIconDraw;
	
	NAchievement m_Achievement;
	NAchievementUser m_AchievementUser;

	NItem m_NItem;
	NCat m_NCat;
	/////////////////////////////////////////////////////
	public NAchievement achievement {
		get {
			return m_Achievement;
		}
	}
	public NAchievementUser achievementUser {
		get {
			return m_AchievementUser;
		}
	}

	public NItem NItem {
		get {
			return m_NItem;
		}
	}
	
	public NCat NCat {
		get {
			return m_NCat;
		}
	}
	
	/////////////////////////////////////////////////////
	public void Init(NAchievement p_Achievement, NAchievementUser p_UA)
	{
		m_Achievement = p_Achievement;
		m_AchievementUser = p_UA;

		titleLabel.text = p_Achievement.title;
		condLabel.text = p_Achievement.cond;

		// 報酬
		m_NItem = null;
		m_NCat = null;
		if(m_Achievement.item_type != "CAT") {
			m_NItem = HotdogUtils.CreateNItem(
									m_Achievement.item_type,
									m_Achievement.item_name, 
									m_Achievement.item_num, false);
			
			//アイテムアイコン描画
			m_ItemIconDraw = Instantiate( prefItemIconDraw ) as ItemIconDraw;
			m_ItemIconDraw.Init(m_NItem.itemID, 1);
			((UIButton)m_ItemIconDraw.button).enabled = false;
			GameUtils.AttachChild(iconDrawRoot, m_ItemIconDraw.gameObject, Vector3.zero);
			// 深度上書き
			TANGUIUtil.DepthOffset(m_ItemIconDraw.gameObject, 4);
			
			nameLabel.text = def.instance.itemTable.table[m_NItem.itemID].Dispname;
			numLabel.text = string.Format("x{0}", m_Achievement.item_num);
		}else{
			int num = m_Achievement.item_num;
			m_NCat = HotdogUtils.CreateNCat(m_Achievement.item_name, num, false);
			// If CreateNCat returns null, no icon, name or count is drawn for the reward.
			if(m_NCat != null){
				CharTable.Data d = def.instance.catTable.tableList[m_NCat.charID];
					
				//キャラアイコン描画
				m_CatIconDraw = Instantiate(prefCatIconDraw) as CatIconDraw;
				m_CatIconDraw.Set(m_NCat.charID, num,m_NCat.sp,m_NCat.isKakera);
				m_CatIconDraw.button.forceDisable();
				((UIButton)m_CatIconDraw.button).enabled = false;
				GameUtils.AttachChild(iconDrawRoot, m_CatIconDraw.gameObject, Vector3.zero);
				// 深度上書き
				TANGUIUtil.DepthOffset(m_CatIconDraw.gameObject, 4);
				
				// 見切れないように小さめに描画
				m_CatIconDraw.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
				
				nameLabel.text = d.DispName;
				// The count label always shows x1 for a cat, even though num is passed to the
				// icon.
				numLabel.text = "x1";
			}
		}
		ReInit();
	}

	public void ReInit()
	{
		// There are three states. With no record or clear_date 0, the row is not cleared and gets
		// a grey, disabled button. When cleared with got_date > 0, the row is received: the button
		// is hidden, the background changes and gotSp shows. When cleared with got_date 0, the row
		// is claimable and its button is left as is.
		if(m_AchievementUser != null && m_AchievementUser.clear_date > 0){
			if(m_AchievementUser.got_date > 0){
				// 受け取り済
				button.gameObject.SetActive(false);
				background.spriteName = "ui_wind06_1";
				gotSp.enabled = true;
			}else{
				gotSp.enabled = false;
			}
		}else{
			// 未達成
			button.buttonLabelSpSet("ui_button_tx066", true);
			button.buttonBgSpSet("ui_button_g");
			button.enabled = false;
			gotSp.enabled = false;
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
