/*
 * Shows one cat's details in a dialog: a large icon, a profile panel, three equipped-item slots
 * and the icons of its reel set, with the mix chosen by eInfoType in Init. CreateWithOshimen loads
 * the prefab, parents it and leaves it inactive before Init fills it in. Once the dialog reports
 * opened, Start runs the oshimen effect or goes straight to the oshimen level-up, which updates
 * and saves player data and then shows DialogCatLevelUp. Item slot presses open DialogItemDetail
 * or a full-screen DialogItemList, whose callbacks attach or detach items, save and refresh the
 * slot icon.
 */
using UnityEngine;
using System.Collections;

public class DialogCatDetail : Dialog
{
	public static string eTAG = "DialogCatDetail";
	public enum eInfoType{
		BSCat,
		BSHelper,
		BOXCat,
		ResultCat,
		Regist,
		Vote,
		ElectionReward,
		InBattle,
	};

	public UILabel helperNickname;
	public UISprite title;
	public GameObject	catDetailRoot;
	public GameObject catIconLRoot;
	public GameObject itemRoot;

	public UITexture[] reelIcons;
	public UITexture[] itemIcons;
	public UIButtonTween[] itemButtons;

	public CatDetailDraw prefCatDetailDraw;
	public CatIconDrawL prefCatIconLDraw;
	public GameObject prefOshimenEffect;

	public System.Action onTutoItemListOpened;
	public System.Action onTutoItemDetailSetButtonDidPush;

	//━━━━━━━━━━━━━━━━━━━━

	DialogItemList m_DialogItemList;
	public DialogItemList dialogItemList {
		get {return m_DialogItemList;}
	}

	DialogItemDetail m_DialogItemDetail;
	public DialogItemDetail dialogItemDetail {
		get {return m_DialogItemDetail;}
	}

	DialogItemDetail.eButtonType m_ItemDetailType;

	NCat m_NCat;
	bool m_bError;
	bool m_bDrawLargeIcon;
	CatDetailDraw m_CatDetailDraw;
	AttrIconDraw m_AttrIconDraw;
	CatIconDrawL m_CatIconLDraw;

	bool m_bOshimenEffect = false;

	//=========================================================
	System.Collections.Generic.Dictionary<string, Texture2D> m_ReelTexture = null;

	//=========================================================
	public static DialogCatDetail Create(eInfoType p_Type, NCat p_NCat, bool p_bEnableRet, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		// Same as CreateWithOshimen with the oshimen effect turned off.
		return CreateWithOshimen(p_Type, p_NCat, false, p_bEnableRet, parent, del);
	}

	public static DialogCatDetail CreateWithOshimen(eInfoType p_Type, NCat p_NCat, bool p_bOshimenEffect, bool p_bEnableRet, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		string a_path = "Menu/DialogCatDetail";
		DialogCatDetail a = ResourceManager.PrefabLoadAndInstantiate<DialogCatDetail> (a_path);
		a.AttachParent(parent);
		// Deactivated before Init, so Start, which waits for the dialog to open, runs only once
		// the object is activated and sees the fields Init has set.
		a.gameObject.SetActive(false);
		a.Init(p_Type, p_NCat, p_bOshimenEffect, p_bEnableRet, del);
		return a;
	}

	public void Init(eInfoType p_Type, NCat p_NCat, bool p_bOshimenEffect, bool p_bEnableRet, Dialog.onDialogButtonDidPush p_Del)
	{
		m_NCat = p_NCat;
		m_bOshimenEffect = p_bOshimenEffect;

		// The cat's table row is read by charID; the reel set further down is chosen from this row
		// and the cat's rank.
		CharTable.Data catInfo = def.instance.catTable.tableList [p_NCat.charID];

		bool drawReel = false;
		bool drawItem = false;
		bool drawHelper = false;
		bool confirmAlternate = false;
		m_bDrawLargeIcon = false;
		string confirmText = "ui_button_tx024";

		// Each case picks which parts are shown. m_ItemDetailType decides what an empty item slot
		// does later: BS opens the item picker, INFO does nothing. Only BSHelper shows the helper
		// nickname. Regist, Vote and ElectionReward move the confirm button. BOXCat and BSCat keep
		// the default confirm text key.
		switch (p_Type) {
		case eInfoType.BOXCat:
			drawReel = true;
			drawItem = true;
			m_bDrawLargeIcon = true;
			m_ItemDetailType = DialogItemDetail.eButtonType.BS;
			break;
		case eInfoType.BSCat:
			drawReel = true;
			drawItem = true;
			m_bDrawLargeIcon = true;
			m_ItemDetailType = DialogItemDetail.eButtonType.BS;
			break;
		case eInfoType.BSHelper:
			drawReel = true;
			drawItem = true;
			m_bDrawLargeIcon = true;
			drawHelper = true;
			m_ItemDetailType = DialogItemDetail.eButtonType.INFO;
			confirmText = "ui_button_tx024";
			break;
		case eInfoType.ResultCat:
			drawReel = false;
			drawItem = true;
			m_bDrawLargeIcon = true;
			m_ItemDetailType = DialogItemDetail.eButtonType.INFO;
			confirmText = "ui_button_tx024";
			break;
		case eInfoType.Regist:
			drawReel = false;
			drawItem = true;
			m_bDrawLargeIcon = true;
			confirmAlternate = true;
			m_ItemDetailType = DialogItemDetail.eButtonType.INFO;
			confirmText = "ui_button_tx024";
			break;
		case eInfoType.Vote:
			drawReel = false;
			drawItem = true;
			m_bDrawLargeIcon = true;
			confirmAlternate = true;
			m_ItemDetailType = DialogItemDetail.eButtonType.INFO;
			confirmText = "ui_button_tx049";
			break;
		case eInfoType.ElectionReward:
			drawReel = false;
			drawItem = true;
			m_bDrawLargeIcon = true;
			confirmAlternate = true;
			m_ItemDetailType = DialogItemDetail.eButtonType.INFO;
			confirmText = "ui_button_tx024";
			break;
		case eInfoType.InBattle:
			drawReel = true;
			drawItem = true;
			m_bDrawLargeIcon = true;
			m_ItemDetailType = DialogItemDetail.eButtonType.INFO;
			confirmText = "ui_button_tx024";
			break;
		}

		// The first button gets its label from a text key; only Vote uses a different key from the
		// rest.
		this.buttons[0].buttonLabelSpSet (confirmText, true);

		del = p_Del;
		m_bError = false;

		// The second button is hidden when p_bEnableRet is false.
		if (!p_bEnableRet) {
			buttons[1].gameObject.SetActive(false);
		}

		//大アイコン
		if (m_bDrawLargeIcon )
		{
			//============================================
			//おしめんカウント減算

			int drawOshimenTimes = m_NCat.oshimenTimes;
			// During the effect the icon starts one count short, so the later Oshimen_Add(true)
			// brings it back to the stored value. For example, oshimenTimes 3 first shows 2, then
			// 3.
			if (m_bOshimenEffect)
			{
				drawOshimenTimes--;
			}
			m_CatIconLDraw = GameObject.Instantiate<CatIconDrawL>(prefCatIconLDraw);
			m_CatIconLDraw.Set(m_NCat.charID, m_NCat.charRank, m_NCat.sp, m_NCat.isKakera, drawOshimenTimes);
			m_CatIconLDraw.button.onClickEventSet(this, "onCatButtonDidPush", "cat");

			TANGUIUtil.DepthOffset(m_CatIconLDraw.gameObject, 4);
			GameUtils.AttachChild(catIconLRoot, m_CatIconLDraw.gameObject);
		}

		//猫プロフィール
		m_CatDetailDraw = GameObject.Instantiate<CatDetailDraw>(prefCatDetailDraw);
		// Passes -1 where DialogCatLevelUp passes a current level and exp.
		m_CatDetailDraw.Init(m_NCat, -1, -1, false);

		GameUtils.AttachChild(catDetailRoot, m_CatDetailDraw.gameObject);

		if (confirmAlternate)
		{
			// Only the x position changes, to -40; y and z are kept.
			const float centerPosition = -40f;
			Vector3 a_BtnPos = this.buttons[0].transform.localPosition;
			a_BtnPos.x = centerPosition;
			this.buttons[0].transform.localPosition = a_BtnPos;

		}

		// For helpers the title sprite, cost and exp are hidden. All three item buttons are
		// disabled, so onItemButtonDidPush cannot open the item dialogs.
		if (drawHelper)
		{
			this.helperNickname.text = p_NCat.helperNickname;
			this.title.enabled = false;
			m_CatDetailDraw.costRoot.gameObject.SetActive(false);
			m_CatDetailDraw.expRoot.SetActive(false);
			itemButtons[0].forceDisable();
			itemButtons[1].forceDisable();
			itemButtons[2].forceDisable();

		}
		else
		{
			this.helperNickname.enabled = false;
		}

		//アイテム
		if (drawReel)
		{
			// attachItemId holds item master IDs and takes precedence over attachItemUid, which
			// holds the player's item UIDs. Both are read for exactly three slots, and 0 means an
			// empty slot.
			if (p_NCat.attachItemId != null)
			{
				//プレゼント用
				for (int n = 0; n < 3; n++)
				{
					int itemid = p_NCat.attachItemId[n];
					if (itemid != 0)
					{
						this.itemIcons[n].mainTexture = HotdogResourceManager.ItemIcon_Load(itemid);
					}
				}
			}
			else if (p_NCat.attachItemUid != null)
			{
				//ヘルパー用
				for (int s = 0; s < 3; s++)
				{
					long iu = p_NCat.attachItemUid[s];
					if (iu != 0)
					{
						// A UID missing from the player's items is logged and set to 0 in the
						// cat's data. Later presses on that slot then treat it as empty instead of
						// failing the dictionary lookup in onItemButtonDidPush.
						if (GameInfo.instance.myInfo.items.ContainsKey(iu))
						{
							NItem NI = GameInfo.instance.myInfo.items[iu];
							this.itemIcons[s].mainTexture = HotdogResourceManager.ItemIcon_Load(NI.itemID);
						}
						else
						{
							TADebug.LogError(eTAG, "装備アイテムUIDエラー:"+ s +"/"+ iu);
							p_NCat.attachItemUid[s] = 0;	//ここで0にしておく
						}
					}
				}
			}
		}
		else
		{
			// With no slots drawn, the whole item area is hidden.
			this.itemRoot.SetActive(false);
		}

		// Cleared first so that OnDestroy disposes textures only when this Init has loaded them.
		m_ReelTexture = null;

		//リール
		if (drawItem)
		{
			// The reel set depends on rank, so one cat can show different reels at different
			// ranks.
			string reelSetName = catInfo.ReelSetName_Get(p_NCat.charRank);
			ReelSetTable.Data a_ReelSetData = def.instance.reelSetTable.tableByName [reelSetName];

			// The name-to-texture map loaded here is handed back to Texture_Dispose in OnDestroy.
			m_ReelTexture = def.instance.reelTable.Texture_Load ();

			System.Collections.Generic.List<string> a_RNameList = a_ReelSetData.ReelNameList ();
			int a_ReelMax = a_RNameList.Count;
			int i = 0;
			// Fills icons in order, up to whichever is shorter: the reel list or reelIcons. A name
			// with no texture is logged and its icon is left unchanged. For example, 4 reels and 6
			// icons fill icons 0 to 3, and the loop below disables 4 and 5.
			for (; i < a_ReelMax && i < this.reelIcons.Length; i++) {
				string a_ReelName = a_RNameList [i];

				if (!m_ReelTexture.ContainsKey (a_ReelName)) {
					TADebug.LogError (eTAG, "ReelNameError " + catInfo.ID + " / " + catInfo.DispName + " = " + a_ReelName);
				} else {
					this.reelIcons [i].mainTexture = m_ReelTexture [a_ReelName];

				}
			}
			//未使用リールは非表示
			for (; i < this.reelIcons.Length; i++) {
				this.reelIcons [i].enabled = false;
			}
		}

		//おしめんレベルアップ
		if (m_bOshimenEffect) {
			// Hidden while the effect plays; OshimenEffect_Exec or OshimenLevelUp_Exec shows it
			// again when finished.
			buttons [0].gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// おしめんエフェクト
	/// </summary>
	IEnumerator OshimenEffect_Exec()
	{
		// Plays the effect for two seconds, then adds the one oshimen that Init held back on the
		// icon. After half a second it either chains the level-up or re-enables the confirm
		// button. It relies on m_CatIconLDraw, which Init creates for every eInfoType case.
		FxDraw a_Fx = FxDraw.Create(this.prefOshimenEffect, this.transform, Vector3.zero, 25);
		TANGUIUtil.DepthOffset(a_Fx.gameObject, 32);

		//こんくらい
		yield return new WaitForSeconds(2f);
		GameObject.Destroy(a_Fx.gameObject);

		m_CatIconLDraw.Oshimen_Add(true);

		//ちょい待ち
		yield return new WaitForSeconds(0.5f);

		//レベルアップあるかもだから
		if (m_NCat.canLevelUpByOshimen)
		{
			// The confirm button stays hidden here; OshimenLevelUp_Exec enables it at the end.
			StartCoroutine(OshimenLevelUp_Exec());
		}
		else
		{
			buttons [0].gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// おしめんレベルアップ演出
	/// </summary>
	IEnumerator OshimenLevelUp_Exec()
	{
		CharTable.Data a_CharData = def.instance.catTable.tableList [m_NCat.charID];
		GrowData.Data a_GData     = def.instance.growDataManager.Get (GrowDataManager.eType.Cat, m_NCat.charID);

		// Player data is updated and saved before the animation values are read from m_NCat.
		if (m_NCat.canLevelUpByOshimen)
		{
			//レベルアップデータの更新
			GameInfo.instance.myInfo.Cat_LevelUpByOshimenTimes(m_NCat);
			//セーブ
			GameInfo.Save(false);
		}

		// The animation treats m_NCat.level as the reached level and level - 1 as the previous
		// one. Level 5, for example, animates from 4 to 5, with the gauge bounds from ExpGet(4, 0)
		// and ExpGet(5, 0).
		int a_nCurrentMaxExp = a_GData.ExpGet(m_NCat.level - 1, 0);
		int a_NeedExp = a_GData.ExpGet(m_NCat.level, 0);

		//ここから実際の演出
		GameInfo.stBattleResult.stLevelUp a_LevelUpCat = new GameInfo.stBattleResult.stLevelUp();
		a_LevelUpCat.NCat          = m_NCat;
		a_LevelUpCat.levelUpCount  = 1;
		a_LevelUpCat.currentLevel  = m_NCat.level - 1;
		// Exp is the same on both sides; only the level and the max-exp bounds differ.
		a_LevelUpCat.currentExp    = m_NCat.exp;
		a_LevelUpCat.currentMaxExp = a_nCurrentMaxExp;
		a_LevelUpCat.nextLevel     = m_NCat.level;
		a_LevelUpCat.nextExp       = m_NCat.exp;
		a_LevelUpCat.nextMaxExp    = a_NeedExp;
		a_LevelUpCat.sp = m_NCat.sp;

		// a_bWait is cleared only in the close callback, so the loop below holds until the
		// level-up dialog has fully closed.
		bool a_bWait = true;
		DialogCatLevelUp a_DialogLUp = DialogCatLevelUp.Create(a_LevelUpCat, null,
		(Dialog dialog, string buttonIndex) =>
		{
			CharTable.Data data = def.instance.catTable.tableList[m_NCat.charID];
			// Refreshes the profile to the new level and clears the icon's oshimen marks before
			// closing.
			m_CatDetailDraw.StatusUpdate(data, m_NCat.level, true);

			m_CatIconLDraw.Oshimen_Clear();

			dialog.Close(true,
				(Dialog dialog_)=>
				{
					a_bWait = false;
				}
			);
		}
		);
		a_DialogLUp.Open();
		while( a_bWait )
		{
			yield return 0;
		}
		// Re-enables the confirm button that Init hid when the effect was requested.
		buttons [0].gameObject.SetActive (true);
	}

	//=========================================================
	void OnDestroy()
	{
		//生成したリールテクスチャを破棄
		if (m_ReelTexture != null)
		{
			// Returns the reel textures loaded in Init; nulling the field keeps them from being
			// disposed twice.
			def.instance.reelTable.Texture_Dispose (m_ReelTexture);
			m_ReelTexture = null;
		}
	}

	public void onItemButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onItemButtonDidPush " + p_Sender.intValue);

		// The sender's intValue must be 0 to 2; it indexes this array and the cat's slot arrays.
		ItemListDraw.eItemFilter[] filter = {
			ItemListDraw.eItemFilter.Weapon,
			ItemListDraw.eItemFilter.Armer,
			ItemListDraw.eItemFilter.Accessory,
		};

		int a_nSlotNo 							= p_Sender.intValue;
		ItemListDraw.eItemFilter a_DialogType 	= filter [a_nSlotNo];

		//------------------------------------
		// DialogItemsDetail
		NItem a_NItem = null;
		// UIDs are checked before master IDs here, the reverse of Init. A UID is looked up among
		// the player's items, and a master ID gets a new NItem with count 1.
		if (m_NCat.attachItemUid != null) {
			long uid = m_NCat.attachItemUid [a_nSlotNo];
			if (uid != 0) {
				//UIDから引く
				a_NItem = GameInfo.instance.myInfo.items [uid];
			}
		} else if (m_NCat.attachItemId != null) {
			int id = m_NCat.attachItemId [a_nSlotNo];
			if (id != 0) {
				a_NItem = GameInfo.instance.myInfo.CreateNItem (id, 1, false);
			}
		}
		// A filled slot opens its item detail. An empty slot opens the picker only in BS mode and
		// does nothing in INFO mode.
		if (a_NItem != null)
		{
			this.m_DialogItemDetail = DialogItemDetail.CreateForCatItem(m_ItemDetailType, a_NItem, m_NCat, null,
				(Dialog dialog, string btag)=>{
					dialog.Close(true,
						(Dialog dialog_)=>{

					TADebug.Log(eTAG, "DialogItemDetail = " + btag);

					// Tags are handled after the detail dialog has closed. "change" opens the
					// picker for the same slot; "unset" detaches the item, saves and clears the
					// slot icon.
					if(btag == "change"){
						this.ItemSelectList_Open(a_DialogType, a_nSlotNo);
					}
					else if(btag == "unset"){
						GameInfo.instance.myInfo.Item_Detach(m_NCat.uid, a_NItem.uid);
						GameInfo.Save(false);

						this.itemIcons[a_nSlotNo].mainTexture = null;
					}

						//クローズだからnullでいいのかな
						this.m_DialogItemDetail = null;
						});
				});
			this.m_DialogItemDetail.Open();
		}
		else if(m_ItemDetailType == DialogItemDetail.eButtonType.BS)
		{
			this.ItemSelectList_Open(a_DialogType, a_nSlotNo);
		}
	}

	void ItemSelectList_Open(ItemListDraw.eItemFilter a_DialogType, int a_nSlotNo)
	{
		// The picker is filtered by slot type and by the cat's attribute and level, and is
		// parented to this dialog.
		obvitro.consts.eATTR a_Attr = def.instance.catTable.tableList[m_NCat.charID].Attr;
		m_DialogItemList = DialogItemList.CreateFullScreen(m_ItemDetailType, a_DialogType, obvitro.consts.eEFFECT.NONE, a_Attr, m_NCat.level, true, this.transform,
			(Dialog dialog, string tag)=>
			{
				dialog.Close(true,
					(Dialog dialog_)=>
					{
						//クローズだからnullでいいのかな
						this.m_DialogItemList = null;
					});
			},
			(DialogItemList dialog_, long itemUID)=>
			{
				// Attaches the item and saves, then takes the slot icon from the player's item
				// table. The tutorial hook runs only after the list has finished closing.
				GameInfo.instance.myInfo.Item_Attach(m_NCat.uid, a_nSlotNo, itemUID);
				GameInfo.Save(false);

				NItem a_NItem = GameInfo.instance.myInfo.items[itemUID];
				this.itemIcons[a_nSlotNo].mainTexture = HotdogResourceManager.ItemIcon_Load(a_NItem.itemID);

				//いつかのチュートリアルの為の大人の事情コールバック
				dialog_.Close(true,
					(Dialog dialog__)=>
					{
						//セットしたのはチュートリアルさんの指示だよデシ
						if(this.onTutoItemDetailSetButtonDidPush != null)
							this.onTutoItemDetailSetButtonDidPush();

						//これが正規の流れ
						//クローズだからnullでいいのかな
						this.m_DialogItemList = null;
					});
			}
		);
		// onTutoItemListOpened, if set, fires once opening completes.
		m_DialogItemList.Open(true, (Dialog dialog)=>{
			if(this.onTutoItemListOpened != null)
				this.onTutoItemListOpened();
		});
	}
	
	public void onConfirmButtonDidPush(UIButtonTween p_Sender)
	{
		// Forwards the button's stringValue as the tag to the dialog delegate.
		m_Del(this, p_Sender.stringValue);
	}

	public void onCloseButtonDidPush(UIButtonTween p_Sender)
	{
		m_Del(this, p_Sender.stringValue);
	}

	/// <summary>
	/// 猫のアイコンを押すと拡大表示
	/// </summary>
	/// <param name="p_Sender"></param>
	public void onCatButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onCatButtonDidPush " + p_Sender.intValue);

		//ここで拡大表示
		DialogCatDetailFull a_dlg = DialogCatDetailFull.Create(m_NCat.charID, m_NCat.charRank, null,
		(Dialog dialog, string btag)=>
		{
			dialog.Close();
		});
		a_dlg.Open();
	}
	//========================================
	IEnumerator Start()
	{
		// Input stays off until the dialog reports opened. The oshimen effect takes precedence
		// over a pending level-up. Both run as separate coroutines, so input is re-enabled right
		// away, not after they finish.
		this.InputDisable(true);
		while(!m_bOpened)
		{
			yield return 0;
		}

		//おしめんレベルアップ
		if (m_bOshimenEffect)
		{
			StartCoroutine(OshimenEffect_Exec());
		}
		else if(m_NCat.canLevelUpByOshimen)
		{
			StartCoroutine(OshimenLevelUp_Exec());
		}

		this.InputDisable(false);
	}

	void Update()
	{
	}

	//=========================================================
}
