/*
 * Builds the per-cat battle display from a prefab and fills its icon, attribute sprites, LP text
 * and three equipment slots. CatBattle reads pivot, lpLabel, lpObj and faceAnim from it and calls
 * its condition-icon methods, where icon 0 shows attack and icon 1 shows guard. The first two
 * counters in BattleCharWork.itemTurnRemain are counted down here. When a slot's counter reaches
 * zero, a particle effect is spawned once next to the cat icon.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CatDraw : MonoBehaviour {

	public Transform pivot;
	public UISprite attrBg;
	public UISprite attrIcon;
	public UITexture catIcon;
	public UIButtonTween catButton;
	public UIButtonTween[] itemButtons;
	public UISprite[] conditionIcons;
	public UILabel dbgLabel;
	public actionLabel actionLabel;			// 攻撃処理に使われるラベル
	[HideInInspector]
	public int charID;
	[HideInInspector]
	public int index;

	/// <summary>
	/// アピール攻撃用
	/// </summary>
	public GameObject skillTribu;

	/// <summary>
	/// Tag passed to the debug logger.
	/// </summary>
	static string eTAG = "CatDraw";

	public static CatDraw Create(NCat p_NCatData, CharTable.Data p_CharData, int p_nIndex, int p_nLp){
		// The prefab is loaded and instantiated before Init fills it.
		CatDraw instance = ResourceManager.PrefabLoadAndInstantiate<CatDraw>("Game/CatDraw");
		instance.Init(p_NCatData, p_CharData, p_nIndex, p_nLp);
		return instance;
	}

	public UILabel lpLabel;
	public GameObject lpObj;

	public Animator faceAnim;

	[NonSerialized]
	public List<NItem> nitemLists;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="p_CharData"></param>
	void Init(NCat p_NCatData, CharTable.Data p_CharData, int p_nIndex, int p_nLp) {
		// Null character data leaves an empty slot, and the else branch hides every part of it.
		if( p_CharData != null ){
			charID		= p_CharData.ID;
			index		= p_nIndex;
			catIcon.mainTexture = HotdogResourceManager.CatIcon_Load(charID, p_NCatData.charRank, p_NCatData.isKakera);

			attrBg.spriteName	= def.c_AttrBgName[ (int)p_CharData.Attr ];

			attrIcon.spriteName = def.c_AttrIconName[ (int)p_CharData.Attr ];

			// With an LP of zero or less, the prefab's label text is kept.
			if(p_nLp >0 )
			{
				lpLabel.text =  p_nLp.ToString();
			}

			// An empty helper nickname selects reading items by unique ID from the player's own
			// item list; otherwise items are built from item IDs.
			bool bHelperNickname = string.IsNullOrEmpty(p_NCatData.helperNickname);
			nitemLists = new List<NItem>();

			// Each pass adds exactly one entry, so in this branch nitemLists ends with three
			// entries aligned with the slot index, with null marking an empty or unresolved slot.
			// itemButtons and conditionIcons need at least three entries.
			for(int i=0; i < 3; ++i)
			{
				bool isSet;
				if(bHelperNickname)
				{//UID指定
					isSet = p_NCatData.attachItemUid[i] != 0;
					if(isSet)
					{
						long itemUid = p_NCatData.attachItemUid[i];
						if(GameInfo.instance.myInfo.items.ContainsKey(itemUid))
						{
							nitemLists.Add(GameInfo.instance.myInfo.items[itemUid]);
						}
						else
						{//通常起こり得ないがフリでnullにしておく
							TADebug.LogError(eTAG, "cat item error ");
							// A UID missing from the player's items is logged and kept as null, so
							// later slots keep their index.
							nitemLists.Add(null);
						}
					}
					else
					{
						nitemLists.Add(null);
					}
				}
				else
				{//ID指定
					isSet = p_NCatData.attachItemId[i] != 0;
					if(isSet){
						// A new item object is created from the ID instead of being looked up in
						// the player's items.
						nitemLists.Add(GameInfo.instance.myInfo.CreateNItem(p_NCatData.attachItemId[i], 1, false));
					}
					else{
						nitemLists.Add(null);
					}
				}

				// アイテムがセットされていない場合は、非表示
				itemButtons[i].gameObject.SetActive(isSet);
				conditionIcons[i].gameObject.SetActive(false);
			}
		}
		else {
			lpObj.SetActive(false);
			attrBg.enabled = false;
			attrIcon.enabled = false;
			catIcon.enabled = false;
			foreach(UIButtonTween but in itemButtons)
			{
				but.gameObject.SetActive(false);
			}
			foreach(UISprite con in conditionIcons)
			{
				con.gameObject.SetActive(false);
			}
		}

		if(!def.c_bDebugInfoDraw){
			dbgLabel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 攻撃バフがアピールに変化する処理
	/// p_Workの残りアクションを確認し演出が必要かなら再生する
	/// </summary>
	/// <returns><c>true</c>, アピール変化, <c>false</c> no change.</returns>
	/// <param name="p_Work">P_ work.</param>
	public bool IsAppealAttackItem(BattleCharWork p_Work)
	{
		// Only the first two slots are checked; the first one with a remaining turn count of 0
		// makes this return true.
		for(int i=0; i<2; ++i)
		{
			if(p_Work.itemTurnRemain[i] == 0)
			{// 攻撃なら演出差し替え
				// The effect is created once and cached in skillTribu, so later calls just return
				// true.
				if(skillTribu == null)
				{//まだ生成してない
					TADebug.Log(eTAG, "エフェクト表示");
					// 技エフェクト表示
					Transform pos = catIcon.transform;
					Vector3 plus = new Vector3(-34, 35, 0);
					// The attribute's enum value selects the particle prefab name.
					string eventName = "P_battle_skill_tribu0"+((int)p_Work.charInfo.Attr);
					skillTribu = ResourceManager.PrefabLoadAndInstantiate("Particle/"+eventName, plus, pos, false);
					// デプス設定
					Renderer[] rendrs = skillTribu.GetComponentsInChildren<Renderer>();
					foreach(Renderer rend in rendrs)
					{
						// Every renderer in the effect gets sorting order 24 so the particles are
						// drawn at that layer.
						rend.sortingOrder = 24;
					}
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 残りターンを数えてカット演出を再生するか判断する
	/// </summary>
	/// <param name="p_Work"></param>
	public void ItemRemainTurn_Check(BattleCharWork p_Work)
	{
		for(int i=0; i<2; ++i)
		{

			// Only positive counters are decremented, so a counter stops at 0. For example, {1, 3}
			// becomes {0, 2}, and the check then spawns the effect for slot 0; its return value is
			// not used here.
			if(p_Work.itemTurnRemain[i] > 0)
			{
				p_Work.itemTurnRemain[i]--;

				IsAppealAttackItem(p_Work);
			}
		}
	}

	/// <summary>
	/// ターン終了時に、アイコンを消すために使う
	/// </summary>
	/// <param name="p_Cond"></param>
	public void ConditionIcon_Set(CatBattle p_Cat, BattleCharWork.eCOND p_Cond)
	{
		// Icons are written through p_Cat.draw, not through this instance.
		CatDraw draw = p_Cat.draw;
		string BASE_NAME = "slot_icon_";// Resources/GUI/Common/Sheet2/slot_icon_atk_down.png
		// Conditions other than attack and guard change nothing.
		switch(p_Cond)
		{
			case BattleCharWork.eCOND.AttackUp:
				{
					BattleCharWork.eCOND cond = BattleCharWork.eCOND.AttackUp;
					float active_value = p_Cat.work.condActiveValue_Get(cond);
					float item_value = p_Cat.work.condItemValue_Get(cond);
					// The active and item values are summed and only the sign counts: 0.2 and -0.3
					// give -0.1, so the down icon is shown, while exactly 0 hides the icon.
					float value = active_value + item_value;
					
					if(value > 0)
					{
						draw.conditionIcons[0].gameObject.SetActive(true);
						draw.conditionIcons[0].spriteName = BASE_NAME+"atk_up";
					}
					else if(value < 0)
					{
						draw.conditionIcons[0].gameObject.SetActive(true);
						draw.conditionIcons[0].spriteName = BASE_NAME+"atk_down";
					}
					else
					{
						draw.conditionIcons[0].gameObject.SetActive(false);
					}
				}
				break;
			case BattleCharWork.eCOND.GuardUp:
				{
					BattleCharWork.eCOND cond = BattleCharWork.eCOND.GuardUp;
					float active_value = p_Cat.work.condActiveValue_Get(cond);
					float item_value = p_Cat.work.condItemValue_Get(cond);
					float value = active_value + item_value;
					
					if(value > 0)
					{
						draw.conditionIcons[1].gameObject.SetActive(true);
						draw.conditionIcons[1].spriteName = BASE_NAME+"def_up";
					}
					else if(value < 0)
					{
						draw.conditionIcons[1].gameObject.SetActive(true);
						draw.conditionIcons[1].spriteName = BASE_NAME+"def_down";
					}
					else
					{
						draw.conditionIcons[1].gameObject.SetActive(false);
					}
				}
				break;
		}
	}

	/// <summary>
	/// ターン終了時に、しらべてアイコンを消すために使う
	/// </summary>
	public void ConditionIcon_Reset(CatBattle p_Cat, BattleCharWork.eCOND p_Cond)
	{
		// Only attack and guard have icons; other conditions are ignored.
		switch(p_Cond)
		{
			case BattleCharWork.eCOND.AttackUp:
				p_Cat.draw.conditionIcons[0].gameObject.SetActive(false);
				break;
			case BattleCharWork.eCOND.GuardUp:
				p_Cat.draw.conditionIcons[1].gameObject.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// 全てのアイコンを消す
	/// </summary>
	/// <param name="p_Cat"></param>
	public void ConditionIcon_AllReset(CatBattle p_Cat)
	{
		// All icons of this instance are hidden, whatever p_Cat is.
		foreach(UISprite spr in conditionIcons)
		{
			spr.gameObject.SetActive(false);
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
