/*
 * Runs the confirmation screen shown before a battle: it builds the party and helper panels,
 * checks the party, commits the boost bet and reports the chosen button through m_Del. Create
 * loads the prefab and keeps it inactive, then Init builds both panels under their root widgets
 * and applies feature locks. The Start coroutine later initializes the panels, clears m_bWaitOpen,
 * waits for the base dialog to open, hooks up the header item slots and runs at most one pending
 * tutorial. Item slots and cats open child dialogs whose fields are non-null only while open.
 * Tutorial script commands reach the dialog through onScriptCommandCallback and can leave one-shot
 * hooks in the onTuto fields, which the dialog paths call once and then clear.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Confirmation dialog whose panels, child dialogs and tutorial hooks are described in the file
/// overview.
/// </summary>
public class DialogBattleConfirm : Dialog
{
	public static string eTAG = "DialogBattleConfirm"; // Editor 로깅용

	/// <summary>
	/// 전투 구성 UI를 담는 영역 - 헤더부터 최하단 전투개시 버튼 직전까지
	/// </summary>
	public UIWidget ContentRoot;

	/// <summary>
	/// 편성 UI를 담는 영역
	/// </summary>
	public UIWidget partyDrawRoot;

	/// <summary>
	/// 헬퍼 UI를 담는 영역
	/// </summary>
	public UIWidget helperDrawRoot;

	/*
	 * 프리팹 인스턴스
	 */
	private PrefInstantiater	m_PrefInstantiater;			// iOS에서는 Prefab이 없으므로 runtime에서 깊숙한 곳까지 Instantiate해주어야 한다.
	/// <summary>
	/// Built by m_PrefInstantiater in Init and kept for the dialog's lifetime; tutorial commands
	/// reach into them for buttons and draws.
	/// </summary>
	private PartyDraw			m_PartyDraw;
	private HelperConfirmDraw	m_HelperConfirmDraw;
	/*
	 * 기타 등등
	 */
	private int     			m_nBetLevel;
	/// <summary>
	/// Mirrors the helper panel's checkbox: it is passed into HelperConfirmDraw.Init and updated by
	/// onCheckboxChanged.
	/// </summary>
	private bool				m_bSkipChecked;

	/*
	 * DialogBattleConfirm 이 만들어내는 다른 다이얼로그 녀석들
	 */
	private DialogItemList		m_DialogItemList;
	/// <summary>
	/// Non-null only while that child dialog is open, because each close callback sets it back to
	/// null; tutorial commands test these to decide which dialog to target.
	/// </summary>
	private DialogItemDetail	m_DialogItemDetail;
	private DialogCatDetail		m_DialogCatDetail;

	/// <summary>
	/// Holds 0 until the battle button copies the helper panel's bet level here.
	/// </summary>
	public int betLevel {
		get {
			return m_nBetLevel;
		}
	}

	/*
	 * 각종 튜토리얼을 위한 Callback
	 */
	private Action onTutoHeaderItemSlotDidPush;
	/// <summary>
	/// One-shot tutorial hooks that script commands set; the item box paths call each one once and
	/// then null it.
	/// </summary>
	private Action onTutoItemDetailSetButtonDidPush;
	private Action onTutoItemListOpened;


	/// <summary>
	/// Reset in Init; when Start finds it true after opening, it reports eCancel through m_Del.
	/// </summary>
	private bool m_bError;

	/// <summary>
	/// The first argument of each layout is the same key that Init passes to Build.
	/// </summary>
	static PrefInstantiater.Layout c_PartyPrefs		= new PrefInstantiater.Layout( "party"	, "Menu/PartyDraw"			, false, 0 );
	static PrefInstantiater.Layout c_HelperPrefs	= new PrefInstantiater.Layout( "helper"	, "Menu/HelperConfirmDraw"	, false, 0 );
	static PrefInstantiater.Layout c_CatInfoPrefs	= new PrefInstantiater.Layout( "catinfo", "Menu/CatInfoDraw"		, false, 0 );


	/// <summary>
	/// The object is deactivated before Init, so the Start coroutine does not run until the dialog
	/// is made active later.
	/// </summary>
	public static DialogBattleConfirm Create(Transform parent, onDialogButtonDidPush del)
	{
		DialogBattleConfirm p = ResourceManager.PrefabLoadAndInstantiate<DialogBattleConfirm>("Menu/DialogBattleConfirm");
		p.AttachParent(parent);
		p.gameObject.SetActive(false);
		p.Init(del);
		return p;
	}

	public void Init(onDialogButtonDidPush p_Del)
	{
		del = p_Del;
		m_nBetLevel = 0;
		m_bSkipChecked    = false;

		m_PrefInstantiater = PrefInstantiater.Create();

		// Both panels are built with a zero scale vector; the helper panel's localScale is then
		// reset to one, while the party panel keeps whatever Build gives it.
		Vector3 partyScale = new Vector3(0f, 0f, 0f);
		m_PartyDraw = m_PrefInstantiater.Build<PartyDraw>("party", c_PartyPrefs, partyDrawRoot.transform, partyScale);
		// A locked BattleParty feature leaves the party visible but disables its change button.
		if (!GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.BattleParty)) {
			m_PartyDraw.changeButton.forceDisable();
		}

		Vector3 helperScale = new Vector3(0f, 0f, 0f);
		m_HelperConfirmDraw = m_PrefInstantiater.Build<HelperConfirmDraw>("helper", c_HelperPrefs, helperDrawRoot.transform, helperScale);
		m_HelperConfirmDraw.transform.localScale = UnityEngine.Vector3.one;
		// Locked helper or boost features hide only the matching backgrounds, by setting alpha to
		// 0; the panel's widgets stay in place.
		if (!GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.BattleHelper)) {
			m_HelperConfirmDraw.helperBackground.alpha = 0.0f;
		}
		if (!GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.BattleExpBoost)) {
			m_HelperConfirmDraw.betBackground.alpha = 0.0f;
		}

		if (!GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.BattleCancel)) {
			// With the BattleCancel feature locked, the dialog's first button is force-disabled.
			buttons[0].forceDisable();
		}


		GameInfo.instance.SpecialParty_Clear();

		m_bError = false;
		// Start clears this flag after both panels finish initializing, and only then waits for
		// m_bOpened.
		m_bWaitOpen = true;
	}


	/// <summary>
	/// Called from Start: it hides the return button, wires the change button and sets up the party
	/// draw. The cat callback opens the detail dialog.
	/// </summary>
	IEnumerator PartyDrawInit_Exec()
	{
		m_PartyDraw.retButton.gameObject.SetActive(false);
		// The handler is bound by its method name as a string, so renaming onChangeButtonDidPush
		// breaks this binding.
		m_PartyDraw.changeButton.onClickEventSet(this, "onChangeButtonDidPush", "change");

		m_PartyDraw.Init(PartyDraw.eType.OnlyPlayerCatWithHelper, onCatButtonDidPush, false);
		yield return 0;
	}


	/// <summary>
	/// Used by both the party and helper panels, so pressing any shown cat opens its detail view.
	/// </summary>
	private void onCatButtonDidPush(NCat p_NCat)
	{
		TADebug.Log(eTAG, "onPartyCatListButtonDidPush");
		CatDetailDialog_Open(p_NCat);
	}

	private void CatDetailDialog_Open(NCat p_NCat)
	{
		// A null cat or uid 0 marks an empty slot, and no dialog opens for it.
		if (null == p_NCat || 0 == p_NCat.uid)
			return;

		DialogCatDetail.eInfoType eInfoType = DialogCatDetail.eInfoType.BSCat;
		if (p_NCat.isHelper) {
			eInfoType = DialogCatDetail.eInfoType.BSHelper;
		}

		// The field is cleared only after the close animation ends; tutorial commands rely on it
		// being non-null while the detail is shown.
		m_DialogCatDetail = DialogCatDetail.Create(eInfoType, p_NCat, true, null, delegate(Dialog dialog, string btag) {
			dialog.Close(true, delegate(Dialog dialog_) {
				m_DialogCatDetail = null;
			});
		});
		m_DialogCatDetail.Open();
	}

	/// <summary>
	/// This coroutine ends after one frame whatever happens. The real end of helper setup is
	/// p_OnInitEnd, which the draw calls, so Start waits on that separately.
	/// </summary>
	IEnumerator HelperDrawInit_Exec(Action p_OnInitEnd)
	{
		NCat rNCat = GameInfo.instance.helper;
		// draw를 Init 시킨다.
		m_HelperConfirmDraw.Init(rNCat, m_bSkipChecked, onCatButtonDidPush, onCheckboxChanged, p_OnInitEnd);
		TADebug.Log(eTAG, "HelperDrawInit_Exec RapE = " + TADebug.TimeRap());

		yield return 0;
	}

	public void onCloseButtonDidPush(UIButtonTween p_Sender) {
		m_Del(this, p_Sender.stringValue);
	}

	/// <summary>
	/// Scrolls this dialog out while the party dialog is open; once that closes, it rebuilds the
	/// party draw so edits show, then scrolls back in.
	/// </summary>
	public void onChangeButtonDidPush(UIButtonTween p_Sender)
	{
		ScrollOut();
		DialogParty dialog = DialogParty.Create(false, true, null, delegate(Dialog dialog_, string btag) {
			dialog_.Close(true, delegate(Dialog dialog__) {
				m_PartyDraw.ReInit();
				ScrollIn();
			});
		});
		dialog.spaceFooter = false;
		dialog.Open();
	}

	public void onCheckboxChanged(bool p_bChecked)	{
		m_bSkipChecked = p_bChecked;
	}

	/// <summary>
	/// The SP check runs first and the cost check only if SP passes, so only one message shows. On
	/// failure nothing is stored and no coins are spent. On success the bet level is copied, its
	/// coin price is looked up and spent through the header, the game is saved, and the button's
	/// tag is reported.
	/// </summary>
	public void onBattleButtonDidPush(UIButtonTween p_Sender)
	{
		string strFailMsg = null;

		// 편성 가능 체크
		// 코스트 초과?
		if(!GameInfo.instance.myInfo.Party_SPCheck()) {
			strFailMsg = Localization.Get("dialog_battle_confirm_notenough_sp");
		} else if(!GameInfo.instance.myInfo.Party_CostCheck()) {
			strFailMsg = Localization.Get("dialog_battle_confirm_notenough_cost");
		}

		if(strFailMsg != null) {
			DialogHelper.InstantMessage(strFailMsg, (Dialog.onDialogButtonDidPush)null);
			return;
		}

		// Bet !!
		m_nBetLevel = m_HelperConfirmDraw.betLevel;
		// The bet level is stored in GameInfo first because the coin lookup on the next line reads
		// it back from there.
		GameInfo.instance.betLevel = m_nBetLevel;
		int nConsumeCoinNum = def.instance.BoostBet_CoinNum(GameInfo.instance.betLevel);
		CommonUI.instance.header.Coin_Use(nConsumeCoinNum, true);

		GameInfo.Save(false);

		m_Del(this, p_Sender.stringValue);
	}



	/// <summary>
	/// An item box value of 0 means the slot is empty, so an empty slot opens the item list to fill
	/// it and a filled slot opens that item's detail.
	/// </summary>
	void onHeaderItemButtonDidPush(int p_nIndex, HeaderItem p_HeaderItem)
	{
		TADebug.Log(eTAG, "onHeaderItemButtonDidPush " + p_nIndex);

		long s = GameInfo.instance.myInfo.ItemBox_Get(p_nIndex);
		if(s == 0) {
			ItemBox_Set(p_nIndex);
		} else {
			ItemBox_Detail(p_nIndex, s);
		}
	}
	/// <summary>
	/// Opens the item list filtered to consumables allowed in the item box. A picked uid of 0 is
	/// ignored. Otherwise the item is attached, saved and shown in the header if the box accepts
	/// it, or a warning shows; the list closes either way. The detail-set tutorial hook then fires
	/// for any nonzero pick.
	/// </summary>
	private void ItemBox_Set(int p_nSlotNo)
	{
		m_DialogItemList = DialogItemList.Create(DialogItemDetail.eButtonType.BS, ItemListDraw.eItemFilter.ConsumeForItemBox, obvitro.consts.eEFFECT.NONE, obvitro.consts.eATTR.NONE, 0, true, null, delegate(Dialog dialog, string tag) {
			dialog.Close(true, delegate(Dialog dialog_) {
				m_DialogItemList = null;
			});
		}, delegate(DialogItemList sender, long uid) {
			TADebug.Log(eTAG, "itemChanged " + uid);

			if (uid != 0) {
				if (GameInfo.instance.myInfo.ItemBox_canMoreAttach(uid)) {
					GameInfo.instance.myInfo.ItemBox_Attach(p_nSlotNo, uid);
					GameInfo.Save(false);
					CommonUI.instance.header.ItemSlot_Set(p_nSlotNo, uid);
					sender.Close();
				} else {
					string strMessage = Localization.Get("dialog_battle_confirm_itembox_no_more_attach");
					DialogHelper.InstantMessage(strMessage, (Dialog.onDialogButtonDidPush)null);
					sender.Close();
				}
				if(onTutoItemDetailSetButtonDidPush != null) {
					onTutoItemDetailSetButtonDidPush();
					onTutoItemDetailSetButtonDidPush = null;
				}
			}
		});
		// This tutorial hook fires as soon as the list is created, before Open; the list-opened
		// hook waits for Open's completion callback.
		if(onTutoHeaderItemSlotDidPush != null) {
			onTutoHeaderItemSlotDidPush();
			onTutoHeaderItemSlotDidPush = null;
		}

		m_DialogItemList.Open(true, delegate(Dialog dialog) {
			if(onTutoItemListOpened != null) {
				onTutoItemListOpened();
				onTutoItemListOpened = null;
			}
		});
	}

	/// <summary>
	/// Looks up the slot's item by uid. When the detail closes, the "change" tag reopens the item
	/// list for the same slot, and "unset" clears the slot to 0 in both the header and the item
	/// box.
	/// </summary>
	private void ItemBox_Detail(int p_nSlotNo, long p_ItemUID)
	{
		NItem item = GameInfo.instance.myInfo.items[p_ItemUID];

		m_DialogItemDetail = DialogItemDetail.CreateForItemBox(DialogItemDetail.eButtonType.BS, item, p_nSlotNo, null, delegate(Dialog dialog, string btag) {
			dialog.Close(true, (Dialog dialog_) => {
				TADebug.Log(eTAG, "DialogItemDetail btag = " + btag);
				if (btag == "change") {
					ItemBox_Set(p_nSlotNo);
				}
				else if (btag == "unset") {
					CommonUI.instance.header.ItemSlot_Set(p_nSlotNo, 0);
					GameInfo.instance.myInfo.ItemBox_Attach(p_nSlotNo, 0);
				}
			});

			// Cleared as soon as a button is pressed, before the close animation finishes.
			m_DialogItemDetail = null;
		});

		m_DialogItemDetail.Open();
	}

	/*
	 * Private
	 */
	IEnumerator Start()
	{
		// Touch stays off for the whole opening sequence, including any tutorial, and is turned
		// back on only at the end.
		TouchDisable.isDisable = true;

		yield return new WaitForEndOfFrame();

		base.Start();

		// 편성 UI 초기화
		yield return StartCoroutine(PartyDrawInit_Exec());

		// 헬퍼 UI 초기화
		bool bWait = true;
		// bWait is cleared by the helper draw's end callback, so the loop below holds until the
		// helper panel is fully ready.
		yield return StartCoroutine(HelperDrawInit_Exec(() => { bWait = false; }));
		while(bWait) {
			yield return 0;
		}

		// Clearing this lets the base dialog start opening; the loop below waits until it has
		// finished.
		m_bWaitOpen = false;

		while(!m_bOpened) {
			yield return 0;
		}

		if (m_bError) {		// Queue에 의한 경우인데 초기에 날라가는 경우... -_-;;
			m_Del(this, DialogBattleConfirm.eCancel);
		}


		// The header item slots are opened with onHeaderItemButtonDidPush as the press handler,
		// then marked PleaseEnable(true) but Enable(false).
		CommonUI.instance.header.ItemSlot_Open(false, new Action<int, HeaderItem>(onHeaderItemButtonDidPush), false);
		CommonUI.instance.header.ItemSlot_PleaseEnable(true);
		CommonUI.instance.header.ItemSlot_Enable(false);

		// Only the first needed tutorial in this fixed order is picked. The script's end callback
		// sets tuto back to Dummy, so the loop runs that one script once. A status of -1 closes
		// the dialog and moves to the map scene.
		TutoHelper.eTuto tuto = TutoHelper.eTuto.Dummy;

		if(TutoHelper.instance.needTutorial(TutoHelper.eTuto.t003)) {
			tuto = TutoHelper.eTuto.t003;
		} else if(TutoHelper.instance.needTutorial(TutoHelper.eTuto.t007)) {
			tuto = TutoHelper.eTuto.t007;
		} else if (TutoHelper.instance.needTutorial(TutoHelper.eTuto.t022)) {
			tuto = TutoHelper.eTuto.t022;
		} else if (TutoHelper.instance.needTutorial(TutoHelper.eTuto.t004)) {
			tuto = TutoHelper.eTuto.t004;
		} else if(TutoHelper.instance.needTutorial(TutoHelper.eTuto.t005)) {
			tuto = TutoHelper.eTuto.t005;
		}
		while(tuto != TutoHelper.eTuto.Dummy)
		{
			bWait = true;
			HotdogUtils.instance.TutorialScript_Exec(tuto, delegate(int stat) {
				HotdogUtils.instance.ScriptStop();

				tuto = TutoHelper.eTuto.Dummy;
				bWait = false;
				if(stat == -1) {
					this.Close();
					GameSystem.SceneMove(defSystem.Scene.MAP, delegate() {}, null);
				}
			}, 
				onScriptCommandCallback, PanelManager.instance.alignmanScript);
			while(bWait) {
				yield return 0;
			}
		}
		yield return 0;
		
		// 오픈 완료 시점
		TouchDisable.isDisable = false;
	}

	/// <summary>
	/// Shared commands are handled first by HotdogUtils. The rest are matched by name: focus
	/// commands highlight a target when p_Param is "1". Wait commands set bWait and pass p_Callback
	/// to a hook that fires later; every other command completes at once with p_Callback(0).
	/// </summary>
	void onScriptCommandCallback(TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, System.Action<int> p_Callback)
	{
		TADebug.Log(eTAG, "Cmd = " + p_Command + " / " + p_Param);
		if(HotdogUtils.instance.onScriptCommandCallback(p_ScriptCommand, p_Command, p_Param, p_Callback))
			return;

		bool bWait = false;
		switch(p_Command) {
		case "battleButton_focus":
			// Both battleButton commands use the dialog's second button, buttons[1].
			UIButtonTween battleButton = buttons[1];
			HotdogUtils.instance.Tutorial_ButtonFocus(buttons[1], p_Param == "1", 8, 0, 40);
			break;
		case "battleButton_wait":
			UIButtonTween battleButton_ = buttons[1];
			HotdogUtils.instance.Tutorial_ButtonWait(battleButton_, p_Callback);
			bWait = true;
			break;
		case "partyButton_focus":
			UIButtonTween partyChangeButton = m_PartyDraw.changeButton;
			HotdogUtils.instance.Tutorial_ButtonFocus(partyChangeButton, p_Param == "1", 8);
			break;
		case "partyButton_wait":
			UIButtonTween partyChangeButton_ = m_PartyDraw.changeButton;
			HotdogUtils.instance.Tutorial_ButtonWait(partyChangeButton_, p_Callback);
			bWait = true;
			break;
		case "betButton_focus":
			UIButtonTween betChangeButton = m_HelperConfirmDraw.betButton;
			HotdogUtils.instance.Tutorial_ButtonFocus(betChangeButton, p_Param == "1", 8);
			break;
		case "betButton_wait":
			UIButtonTween betChangeButton_ = m_HelperConfirmDraw.betButton;
			HotdogUtils.instance.Tutorial_ButtonWait(betChangeButton_, p_Callback);
			bWait = true;
			break;
		case "itembox_focus":
			CommonUI.instance.header.ItemSlot_TutoSelectFrame(p_Param == "1");
			break;
		case "itembox_item_focus":
			// Without a slot parameter, the first empty header slot is used, or slot 0 if none is
			// empty. For example, with slots 0 and 1 filled and slot 2 empty, nSlot becomes 2.
			// When p_Param is "1", that slot is emptied before the focus.
			int nSlot = p_ScriptCommand.ParamInt("slot", -1);
			if(nSlot == -1) {
				nSlot = CommonUI.instance.header.ItemSlot_EmptyGet();
				if(nSlot == -1) {
					nSlot = 0;
				}
			}
			if(p_Param == "1") {
				GameInfo.instance.myInfo.ItemBox_Attach(nSlot, 0);
				CommonUI.instance.header.ItemSlot_Set(nSlot, 0);
			}
			HeaderItem headerItem = CommonUI.instance.header.ItemSlot_DrawGet(nSlot);
			UIButtonTween headerItem_ = headerItem.button;
			HotdogUtils.instance.Tutorial_ButtonFocus(headerItem_, p_Param == "1", 12);
			break;
		case "itembox_item_select_wait":
			bWait = true;
			onTutoHeaderItemSlotDidPush = delegate() {
				if(p_Callback != null) {
					p_Callback(0);
				}
			};
			break;
		case "itemlist_open_wait":
			bWait = true;
			// If a cat detail is open, the hook goes to it, because its own item list is the one
			// the player opens.
			if (m_DialogCatDetail != null) {
				m_DialogCatDetail.onTutoItemListOpened = delegate() {
					if(p_Callback != null) {
						p_Callback(0);
					}
				};
			} else {
				onTutoItemListOpened = delegate() {
					if(p_Callback != null) {
						p_Callback(0);
					}
				};
			}
			break;
		case "itemlist_item_focus":
			string name = p_ScriptCommand.ParamString("name");
			// Chooses the cat detail's item list when a cat detail is open, and otherwise this
			// dialog's own list.
			DialogItemList dialogItemList = m_DialogCatDetail != null ? m_DialogCatDetail.dialogItemList : m_DialogItemList;
			DialogItemListItem itemListItem = dialogItemList.itemListDraw.DrawGetByItemName(name);
			HotdogUtils.instance.Tutorial_ButtonFocus(itemListItem.button, p_Param == "1", 12, 0, 0, itemListItem);
			break;
		case "itemlist_item_touch_wait":
			bWait = true;
			DialogItemList dialogItemList_ = m_DialogCatDetail != null ? m_DialogCatDetail.dialogItemList : m_DialogItemList;
			dialogItemList_.itemListDraw.onTutoDialogItemDetailOpened = delegate(DialogItemDetail sender) {
				if(p_Callback != null) {
					p_Callback(0);
				}
				// Keeps the detail dialog that was opened so that the itemdetail commands can
				// target its buttons[0].
				m_DialogItemDetail = sender;
			};
			break;
		case "itemdetail_button_focus":
			// With no detail dialog or no first button, focus is called with null and false.
			if(m_DialogItemDetail == null || m_DialogItemDetail.buttons[0] == null) {
				HotdogUtils.instance.Tutorial_ButtonFocus(null, false, 8);
			} else {
				HotdogUtils.instance.Tutorial_ButtonFocus(m_DialogItemDetail.buttons[0], p_Param == "1", 12, 0, 0, m_DialogItemDetail.buttons[0]);
			}
			break;
		case "itemdetail_button_wait":
			bWait = true;
			if(m_DialogCatDetail != null) {
				m_DialogCatDetail.onTutoItemDetailSetButtonDidPush = delegate() {
					HotdogUtils.instance.Tutorial_ButtonFocus(m_DialogItemDetail.buttons[0], false, 8);
					if(p_Callback != null) {
						p_Callback(0);
					}
				};
			} else {
				onTutoItemDetailSetButtonDidPush = delegate() {
					HotdogUtils.instance.Tutorial_ButtonFocus(m_DialogItemDetail.buttons[0], false, 8);
					if(p_Callback != null) {
						p_Callback(0);
					}
				};
			}
			break;
		case "cat_focus":
			// Focuses the first cat in the party and detaches whatever sits in its first item
			// slot, so that slot is empty for the steps that follow.
			CatInfoDraw catDraw = m_PartyDraw.DrawGet(0);
			HotdogUtils.instance.Tutorial_ButtonFocus(catDraw.button, p_Param == "1", 12, 0, 0, catDraw);
			NCat rNCat = catDraw.m_NCat;
			Int64 n641ItemUID = rNCat.attachItemUid[0];
			if(n641ItemUID != 0) {
				GameInfo.instance.myInfo.Item_Detach(rNCat.uid, n641ItemUID);
			}
			break;
		case "cat_select_wait":
			bWait = true;
			m_PartyDraw.onTutoCatSelected = delegate() {
				if(p_Callback != null) {
					p_Callback(0);
				}
			};
			break;
		case "cat_itemslot_all_focus" :
			HotdogUtils.instance.Tutorial_WidgetFocus(m_DialogCatDetail.itemRoot.GetComponent<UIWidget>(), p_Param == "1", 12, 0, 0, m_DialogCatDetail.itemRoot);
			break;
		case "cat_itemslot_focus" :
			HotdogUtils.instance.Tutorial_ButtonFocus(m_DialogCatDetail.itemButtons[0], p_Param == "1", 12, 0, 0, m_DialogCatDetail.itemButtons[0]);
			break;
		case "catdetail_ok_button_focus":
			if(m_DialogCatDetail == null || m_DialogCatDetail.buttons[0] == null) {
				HotdogUtils.instance.Tutorial_ButtonFocus(null, false, 8);
			} else {
				HotdogUtils.instance.Tutorial_ButtonFocus(m_DialogCatDetail.buttons[0], p_Param == "1", 12, 0, 0, m_DialogCatDetail.buttons[0]);
			}
			break;
		case "catdetail_ok_button_wait":
			bWait = true;
			m_DialogCatDetail.onTutoDialogClosed = delegate(Dialog dialog) {
				if(p_Callback != null) {
					p_Callback(0);
				}
			};
			break;
		case "party_cost_focus":
			HotdogUtils.instance.Tutorial_WidgetFocus(m_PartyDraw.costRoot, p_Param == "1", 8);
			break;
		}

		// Non-wait commands finish here at once; wait commands leave p_Callback to the hooks set
		// above.
		if(!bWait && p_Callback != null) {
			p_Callback(0);
		}
	}

	private void Update() {

	}
}
