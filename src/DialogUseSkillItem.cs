/*
 * Fills one row of the skill dialog for an equipment slot: item icon, name, level, type, remaining
 * turns and skill text. An empty slot is shown as a masked, disabled row with a slot-specific
 * message. A locked battle-skill feature adds a disabled overlay to a filled row.
 */
using UnityEngine;

public class DialogUseSkillItem : MonoBehaviour {

	public UIWidget	background;

	public GameObject	itemIconRoot;
	public GameObject	skillRoot;
	public GameObject	nameRoot;
	public UILabel		nameLabel;
	public UILabel		remainTurnLabel;
	public UILabel		skillNameLabel;
	public UILabel		skillDetailLabel;
	public UILabel		levelLabel;
	public GameObject	typeRoot;
	public UISprite		typeIcon;
	public UISprite		typeName;
	public UIButtonTween	button;

	public ItemIconDraw		prefItemIconDraw;

	public GameObject disableSkill;		// バトルスキル無効用

	public UILabel notSetLabel;			// 武器なしつけるところない用

	public GameObject mask;		// 武器なしつけるところない用

	int		m_nIndex;
	NItem	m_NItem;
	
	public void Init(int p_nIndex, NItem p_NItem, int p_nRemainTurn, NMyInfo p_NMyInfo)
	{
		// A null item or item ID 0 counts as empty, and the method returns before m_NItem and
		// m_nIndex are stored.
		if ( p_NItem == null || p_NItem.itemID == 0 ){
			itemIconRoot.SetActive(false);
			nameLabel.gameObject.SetActive(false);
			remainTurnLabel.gameObject.SetActive(false);
			skillRoot.gameObject.SetActive(false);
			skillDetailLabel.gameObject.SetActive(false);
			//ボタンが押せないように指定
			button.forceDisable();
			
			mask.SetActive(true);
			notSetLabel.gameObject.SetActive(true);

			// Slot 0 is the weapon, 1 the armor and 2 the accessory, matching the three messages.
			if(p_nIndex == 0)
			{
				notSetLabel.text = "武器がセットされていません";
			}
			else if(p_nIndex == 1)
			{
				notSetLabel.text = "防具がセットされていません";
			}
			else if(p_nIndex == 2)
			{
				notSetLabel.text = "アクセサリがセットされていません";
			}
			return;
		}

		m_NItem = p_NItem;
		m_nIndex = p_nIndex;
		
		ItemTable.Data Data = def.instance.itemTable.table[p_NItem.itemID];
		ItemIconDraw icon = GameObject.Instantiate(prefItemIconDraw) as ItemIconDraw;
		icon.Init(p_NItem.itemID, 1);
		TANGUIUtil.DepthOffset(icon.gameObject, 10);
		GameUtils.AttachChild(itemIconRoot, icon.gameObject);

		nameLabel.text = Data.Dispname;

		// Slot 2 is always labeled passive; other slots show a yellow ready label at 0 remaining
		// turns and otherwise show the turn count in white.
		if(m_nIndex == 2){
			remainTurnLabel.text = "パッシブ";
			remainTurnLabel.color = Color.white;
		}
		else if(p_nRemainTurn == 0){
			remainTurnLabel.text = "発動可能";
			remainTurnLabel.color = Color.yellow;
		}
		else{
			remainTurnLabel.text = string.Format("残り{0}ターン", p_nRemainTurn);
			remainTurnLabel.color = Color.white;
		}



		string skillName = Data.Skill;
		// The item's skill is looked up by name; an unknown name hides the skill section instead
		// of failing.
		if(def.instance.skillTable.tableByName.ContainsKey(skillName)){
			SkillTable.Data skillData = def.instance.skillTable.tableByName[skillName];
			skillNameLabel.text = string.Format(Localization.Get("dialog_use_skill_item_skillname"), skillData.Dispname);
			skillDetailLabel.text = def.Keyword_Conv(skillData.Caption);
		}
		else{
			skillRoot.gameObject.SetActive(false);
			skillDetailLabel.gameObject.SetActive(false);
		}

		levelLabel.text = string.Format("`L{0}", p_NItem.mixLevel);

		// The item type's enum value indexes both the icon and the type name sprite tables.
		typeIcon.spriteName = def.c_ItemTypeIconName[(int)Data.Type];
		typeIcon.MakePixelPerfect();
		
		typeName.spriteName = def.c_ItemTypeName[(int)Data.Type];
		typeName.MakePixelPerfect();

		// =============================
		// バトルスキルを開放できるか
		if(!GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.BattleSkill)
		   && p_NItem.itemID != 0)
		{// 無効
			// With the battle-skill feature locked, the row is still filled but covered by the
			// disabled overlay and the mask.
			disableSkill.SetActive(true);
			mask.SetActive(true);
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
