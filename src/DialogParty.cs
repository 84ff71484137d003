/*
 * Runs a party-editing dialog in which the player drags cat cards between a party panel and a
 * paged palace cat list. Create instantiates the prefab, hides it and calls Init. The Start
 * coroutine then builds the party draw, list draw and drop area through PrefInstantiater, waits
 * for the dialog to open, opens the header item slot and may run a tutorial script. Drag callbacks
 * from both panels share three fields: the item being dragged, the item over an accepted receiver,
 * and that receiver. DragCompleted and CatDraw_Exchange read these fields to exchange cats, remove
 * one from the party, or reject the drop.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// del, m_Del, m_bWaitOpen, m_bOpened, eClose, eCancel, eYes and base.Start are not declared here
/// and are used as members of the Dialog base.
/// </summary>
public class DialogParty : Dialog
{
	/// <summary>
	/// Tag passed to every TADebug.Log call in this class.
	/// </summary>
	public static string eTAG = "DialogParty";

	/// <summary>
	/// Each layout pairs a key with a prefab path. The keys "party", "partycat" and "dropDraw"
	/// match the first argument of the Build calls in PartyPageInit_Exec.
	/// </summary>
	static PrefInstantiater.Layout	c_PartyPrefs = new PrefInstantiater.Layout("party",		"Menu/PartyDraw", false, 0);
	static PrefInstantiater.Layout	c_PartyCatListPrefs = new PrefInstantiater.Layout("partycat",	"Menu/CatListDraw", false, 0);
	static PrefInstantiater.Layout	c_PartyDropDrawPrefs = new PrefInstantiater.Layout("dropDraw",	"Menu/PartyDropDraw", false, 0);
	static PrefInstantiater.Layout	c_CatInfoPrefs = new PrefInstantiater.Layout("catinfo",		"Menu/CatInfoDraw", false, 0);

	/// <summary>
	/// Background texture name that Bg_Set loads as a jpg.
	/// </summary>
	static string	c_BgName		= "ui_bg_garden";

	/// <summary>
	/// Inspector-assigned roots: the three draw roots become parents of the built components, and
	/// partyCatDrawRoot's height also sets the list window height.
	/// </summary>
	public UIWidget		ContentRoot;
	public GameObject	partyPageRoot = null;
	public UIWidget		partyDrawRoot;
	public UIWidget		partyCatDrawRoot;
	public UIWidget		partyDropDrawRoot;	
	public GameObject	prefGardenEffect;
	public GameObject	prefSellEffect;

	/// <summary>
	/// Only eMode.None is ever assigned in this class.
	/// </summary>
	eMode			m_Mode = eMode.None;

	PrefInstantiater		m_PrefInstantiater;
	PartyDraw				m_PartyDraw;
	CatListDraw				m_PalaceCatListDraw;
	PartyDropDraw			m_PartyDropDraw;

	/// <summary>
	/// Set in onDDStart to the card that started a drag, and cleared when the drag ends or is
	/// cancelled; onDDCancel reads it to tell whether the drag came from the party.
	/// </summary>
	TADragDropItem			m_CurrentDraggingItem;
	/// <summary>
	/// Non-null only while a drag hovers over a receiver that onDREnter accepted, so onDDRelease
	/// treats null as a drop on nothing.
	/// </summary>
	TADragDropItem			m_CurrentDragItem;
	/// <summary>
	/// Receiver paired with m_CurrentDragItem; DragCompleted treats null as "dropped outside any
	/// card" and clears the party slot.
	/// </summary>
	TADropReceiver			m_CurrentDropReceiver;
	/// <summary>
	/// Stored by Place_Change and read by the parameterless CatNum_Get.
	/// </summary>
	CatListDraw.eListType 	m_ListType;

	public	UITexture 		background;

	/// <summary>
	/// Flags copied in Init; m_bCloseItemBoxAtEnd decides whether OnDisable restores the header
	/// item slot.
	/// </summary>
	bool					m_bCloseItemBoxAtEnd;
	bool					m_bEnableRetButton;
	bool					m_bError;

	/// <summary>
	/// Set by the "drag_wait" tutorial command. CatDraw_Exchange invokes it at most once, then
	/// clears it, after a list cat is placed into the party.
	/// </summary>
	System.Action			onTutoCatMoved;

	/// <summary>
	/// The dialog is deactivated right after instantiation so its Start coroutine does not begin
	/// until it is activated again. Init runs before that, so the flags and m_PrefInstantiater
	/// exist when Start uses them.
	/// </summary>
	public static DialogParty Create(
		bool p_bCloseItemBoxAtEnd,
		bool p_bEnableRetButton,
		Transform				parent,
		Dialog.onDialogButtonDidPush del
	)
	{
		var a_Dialog = ResourceManager.PrefabLoadAndInstantiate<DialogParty>("SBox/DialogParty");

		a_Dialog.AttachParent(parent);
		a_Dialog.gameObject.SetActive(false);

		a_Dialog.Init(p_bCloseItemBoxAtEnd, p_bEnableRetButton, del);

		return(a_Dialog);
	}

	/// <summary>
	/// Set when the application quits so OnDisable skips touching CommonUI while objects are being
	/// torn down.
	/// </summary>
	bool	m_bQuitting = false;
	void OnApplicationQuit()
	{
		m_bQuitting = true;
	}

	/// <summary>
	/// Reverses the header changes made in Start, which disabled the slot and requested enabling.
	/// It only does so when the caller asked for the item box to be closed at the end.
	/// </summary>
	public	void OnDisable()
	{
		if (m_bQuitting)
			return;

		if (m_bCloseItemBoxAtEnd)
		{
			CommonUI.instance.header.ItemSlot_Close(false, true);
			CommonUI.instance.header.ItemSlot_Enable(true);
			CommonUI.instance.header.ItemSlot_PleaseEnable(false);
		}
	}

	/// <summary>
	/// Prepares state before Start runs. m_bWaitOpen is set true here, and Start clears it only
	/// after the page is built; Start then waits for m_bOpened.
	/// </summary>
	public void Init(
		bool p_bCloseItemBoxAtEnd,
		bool p_bEnableRetButton,
		Dialog.onDialogButtonDidPush p_Del
	)
	{
		del = p_Del;

		m_PrefInstantiater = PrefInstantiater.Create();

		m_Mode = eMode.None;

		m_bEnableRetButton			= p_bEnableRetButton;
		m_bCloseItemBoxAtEnd		= p_bCloseItemBoxAtEnd;
		m_bError					= false;

		m_bWaitOpen = true;
	}

	/// <summary>
	/// Builds the page in a fixed order. The party draw and the list draw get the same drag and
	/// drop handlers, so either can be the source or the target. The handlers tell them apart by
	/// their stringValue: "PartyDraw" or "CatListDraw".
	/// </summary>
	IEnumerator PartyPageInit_Exec()
	{
		Vector3 cPartyPos = new Vector3(0,0,0);
		m_PartyDraw = m_PrefInstantiater.Build<PartyDraw>("party", c_PartyPrefs, partyDrawRoot.transform, cPartyPos);

		m_PartyDraw.dragDropEnabled		= true;
		m_PartyDraw.onDragDropStart		= onDDStart;
		m_PartyDraw.onDragDropMove		= onDDMove;
		m_PartyDraw.onDragDropRelease	= onDDRelease;
		m_PartyDraw.onDragDropCanceled	= onDDCancel;	// ドラッグ中にパーティから外れた時の処理

		m_PartyDraw.dropReceiverEnabled	= true;
		m_PartyDraw.onDropEnter			= onDREnter;
		m_PartyDraw.onDropOver			= onDROver;
		m_PartyDraw.onDropOut			= onDROut;

		// The return button is bound by method name with eClose as its value, so
		// onCloseButtonDidPush receives eClose as p_Sender.stringValue.
		m_PartyDraw.changeButton.gameObject.SetActive(false);
		if (m_bEnableRetButton)
		{
			m_PartyDraw.retButton.gameObject.SetActive(true);
			m_PartyDraw.retButton.onClickEventSet(this, "onCloseButtonDidPush", eClose);
		}
		else
		{
			m_PartyDraw.retButton.gameObject.SetActive(false);
		}

		// 城のルームリストの準備
		Vector3 cPartyCatListPos = new Vector3(0,0,0);
		m_PalaceCatListDraw = m_PrefInstantiater.Build<CatListDraw>("partycat", c_PartyCatListPrefs, partyCatDrawRoot.transform, cPartyCatListPos);
		NGUITools.MarkParentAsChanged(m_PalaceCatListDraw.gameObject);

		m_PalaceCatListDraw.dragDropEnabled		= true;
		m_PalaceCatListDraw.onDragDropStart		= onDDStart;
		m_PalaceCatListDraw.onDragDropMove		= onDDMove;
		m_PalaceCatListDraw.onDragDropRelease	= onDDRelease;
		m_PalaceCatListDraw.onDragDropCanceled	= onDDCancel;

		m_PalaceCatListDraw.dropReceiverEnabled	= true;
		m_PalaceCatListDraw.onDropEnter			= onDREnter;
		m_PalaceCatListDraw.onDropOver			= onDROver;
		m_PalaceCatListDraw.onDropOut			= onDROut;

		m_PalaceCatListDraw.onGardenAdd			= onGardenAdd;

		// Copies the dialog panel's sorting order so the scroll panel renders in the same layer as
		// the dialog.
		m_PalaceCatListDraw.scrollView.GetComponent<UIPanel>().sortingOrder =
			this.GetComponent<UIPanel>().sortingOrder;

		// WindowとScrolPanelのDepthを入れ替え、Depthを制御する
		UIPanel 	a_ParentPanel = this.GetComponent<UIPanel>();
		UIPanel		a_CatListScrollPanel = m_PalaceCatListDraw.scrollView.GetComponent<UIPanel>();
		// Scroll panel depth is the dialog depth plus 1 and the selection frame depth is plus 2.
		// For example, a dialog depth of 10 gives 11 and 12, so the frame draws above the list.
		a_CatListScrollPanel.depth = a_ParentPanel.depth + 1;
		m_PalaceCatListDraw.window.height = this.partyCatDrawRoot.height;	// 一応Clipping　と 参照領域を制限するのみ

		// List選択Objectを親のパネルより下にする
		m_PalaceCatListDraw.listSelectFramePanel.depth = a_ParentPanel.depth + 2;
		m_PalaceCatListDraw.listSelectFramePanel.sortingOrder = a_CatListScrollPanel.sortingOrder;

		// The Init calls, list set-up and drop area creation happen only after the end of the
		// frame in which the prefabs were built.
		yield return new WaitForEndOfFrame();

		// Both the party draw and the list report card taps to onPartyCatListButtonDidPush, which
		// opens the detail dialog.
		m_PartyDraw.Init(PartyDraw.eType.OnlyPlayerCat, onPartyCatListButtonDidPush, true);
		GardenCatList_Update();

		// ドロップエリアを表示する
		Vector3 cDropDrawPos = new Vector3(0,0,0);
		m_PartyDropDraw = m_PrefInstantiater.Build<PartyDropDraw>("dropDraw", c_PartyDropDrawPrefs, partyDropDrawRoot.transform, cDropDrawPos);

		m_PartyDropDraw.prevButton.onClickEventSet(this, "onCustomButtonDidPush", "prev");
		m_PartyDropDraw.nextButton.onClickEventSet(this, "onCustomButtonDidPush", "next");

		// Moves the list's sort button under the party draw. MarkParentAsChanged makes NGUI
		// widgets re-find their panel after the reparent.
		GameUtils.AttachChild(m_PartyDraw.sortButtonRoot, m_PalaceCatListDraw.sortButton.gameObject);
		NGUITools.MarkParentAsChanged(m_PalaceCatListDraw.sortButton.gameObject);

		// Loads the background and reinitialises the list. When that finishes, the drop area's
		// page indicator is updated.
		Place_Change(CatListDraw.eListType.Palace);

		m_bError = false;

		TADebug.Log(eTAG, "PartyPageInit_Exec RapE = " + TADebug.TimeRap());

		yield return 0;
	}

	/// <summary>
	/// Initialises the palace list with paging and sorting, excluding kakera cats. HalfAtParty
	/// draws cats already in the party half-transparent, matching the 0.5 alpha that
	/// CatDraw_Exchange sets when a list cat joins the party.
	/// </summary>
	void GardenCatList_Update()
	{
		CatListDraw.eListType a_ListType =
			CatListDraw.eListType.Palace;
		CatListDraw.eOption a_Option =
			CatListDraw.eOption.Page | CatListDraw.eOption.Sort | CatListDraw.eOption.KakeraExclude
			| CatListDraw.eOption.HalfAtParty	// パーティー内のネコを半透明表示
		;

		CatInfoDraw.eOption a_InfoOption =
			CatInfoDraw.eOption.Sp
		|	CatInfoDraw.eOption.Cost
		|	CatInfoDraw.eOption.Level
		|	CatInfoDraw.eOption.DrawLevelLower
		;

		m_PalaceCatListDraw.Init(
			a_ListType
		,	a_Option
		,	a_InfoOption
		,	GameInfo.instance.myInfo
		,	onPartyCatListButtonDidPush
		,	true
		);
	}

	/// <summary>
	/// Reloads the list with its current type. The completion callback is empty, so unlike
	/// Place_Change it leaves the page indicator unchanged.
	/// </summary>
	void GardenCatList_ReInit()
	{
		// リストの準備
		m_PalaceCatListDraw.ReInit(m_PalaceCatListDraw.listType, delegate()
		{
		});
	}

	void Cat_Selled(NCat p_NCat)
	{
	}

	/// <summary>
	/// Records the list type, starts the background load and reloads the list. The page indicator
	/// and counts are refreshed only in the ReInit completion callback, once the page data exists.
	/// </summary>
	void Place_Change(CatListDraw.eListType p_ListType)
	{
		m_ListType = p_ListType;

		int a_nParam = 0;
		a_nParam += GameInfo.instance.myInfo.palaceNum;

		Bg_Set();

		m_PalaceCatListDraw.ReInit(m_ListType, delegate()
		{
			Page_Update();
			CatNum_Update();
			m_PartyDropDraw.Page_Set(m_PalaceCatListDraw.Page_CurrentPageNoGet(), m_PalaceCatListDraw.Page_MaxGet());
		});

	}

	/// <summary>
	/// Loads asynchronously; the background texture changes only when the callback fires.
	/// </summary>
	void Bg_Set()
	{
		HotdogResourceManager.MenuBg_LoadAsync(
			c_BgName, 
			(Texture2D tex) => {background.mainTexture = tex;}
		,	"jpg"
		);
	}

	/// <summary>
	/// The prev and next buttons carry "prev" and "next" as stringValue. The indicator is refreshed
	/// only when Page_Prev or Page_Next returns true.
	/// </summary>
	void onCustomButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onButtonDidPush " + p_Sender.stringValue + "/" + p_Sender.intValue);

		switch (p_Sender.stringValue)
		{
		case "prev":
			if (m_PalaceCatListDraw.Page_Prev())
			{
				m_PartyDropDraw.Page_Set(m_PalaceCatListDraw.Page_CurrentPageNoGet(), m_PalaceCatListDraw.Page_MaxGet());
			}
			break;
		case "next":
			if (m_PalaceCatListDraw.Page_Next())
			{
				m_PartyDropDraw.Page_Set(m_PalaceCatListDraw.Page_CurrentPageNoGet(), m_PalaceCatListDraw.Page_MaxGet());
			}
			break;
		}
	}

	/// <summary>
	/// Called by the list draw; refreshes current and maximum page numbers on the drop area.
	/// </summary>
	void onGardenAdd()
	{
		m_PartyDropDraw.Page_Set(m_PalaceCatListDraw.Page_CurrentPageNoGet(), m_PalaceCatListDraw.Page_MaxGet());
	}

	void	onPartyCatListButtonDidPush(NCat p_NCat1)
	{
		TADebug.Log(eTAG, "onPartyCatListButtonDidPush");

		CatDetailDialog_Open(p_NCat1);
	}

	/// <summary>
	/// tmpDrawIndex is an index into the party draw when the cat is in the party, and into the list
	/// draw otherwise.
	/// </summary>
	CatInfoDraw CatInfoDraw_Get(NCat p_NCat)
	{
		CatInfoDraw	a_Draw;
		if (p_NCat.isParty)
		{
			a_Draw = m_PartyDraw.DrawGet(p_NCat.tmpDrawIndex);
		}
		else
		{
			a_Draw = m_PalaceCatListDraw.DrawGet(p_NCat.tmpDrawIndex);
		}

		return(a_Draw);
	}

	/// <summary>
	/// Null cats and uid 0 are ignored, so empty slots open nothing. For kakera, the tag is handled
	/// after the detail dialog has closed. For other cats, the dialog stays open during a sale and
	/// closes only after a successful one. In both cases a sale first checks Cat_canSell and shows
	/// the result message instead when selling is not allowed.
	/// </summary>
	void CatDetailDialog_Open(NCat p_NCat)
	{
		if (p_NCat == null || p_NCat.uid == 0)	{	return;	}

		if (p_NCat.isKakera)
		{
			var	a_Dialog = DialogKakeraDetail.Create(
				DialogKakeraDetail.eInfoType.SBOX,
				p_NCat,
				false,
				null,
				delegate(Dialog dialog, string btag)
				{
					dialog.Close(
					true,
					delegate(Dialog dialog_)
					{
						if (btag == "sell")
						{
							// 売却不可リスト
							NMyInfo.eExchangeResult	a_Result = GameInfo.instance.myInfo.Cat_canSell(p_NCat);
							if (a_Result != NMyInfo.eExchangeResult.OK)
							{
								string	a_Message = NMyInfo.ExchangeResult_Message(a_Result);

								DialogHelper.InstantMessage(
									a_Message,
									(Dialog dialogS, string btagS)=>
									{
										dialogS.Close(true, delegate(Dialog dialogS_)
											{
											}
										);
									}
								);
							}
							else
							{
								DialogHelper.InstantCatSell(p_NCat, delegate(bool stat)
								{
									if (stat)
									{
										CatNum_Update();

										CatInfoDraw	a_Draw = CatInfoDraw_Get(p_NCat);
										// The card is replaced by an empty placeholder that keeps
										// the sold cat's palace, party and draw indices.
										CatDraw_ToEmpty(a_Draw, p_NCat.palaceIndex, p_NCat.partyIndex, p_NCat.tmpDrawIndex);
									}
								});
							}
						}
						else if (btag == "list")
						{
							// The "list" tag opens the kakera list; its change callback does
							// nothing, so this dialog is not refreshed afterwards.
							var	a_DialogList = DialogKakeraList.Create(
								GameInfo.instance.myInfo,
								true,
								null,
								delegate(Dialog dialogL, string btagL)
								{
									dialogL.Close();
								},
								delegate(NCat p_NCatChanged)
								{
									// nop;
								}
							);
							a_DialogList.Open();
						}
					});
				}
			);
			a_Dialog.Open();
		}
		else
		{
			var	a_Dialog = DialogCatDetail.Create(
				DialogCatDetail.eInfoType.BOXCat,
				p_NCat,
				false,
				null,
				delegate(Dialog dialog, string btag)
				{
					if (btag == "sell")
					{
						// 売却不可リスト
						NMyInfo.eExchangeResult	a_Result = GameInfo.instance.myInfo.Cat_canSell(p_NCat);
						if (a_Result != NMyInfo.eExchangeResult.OK)
						{
							string	a_Message = NMyInfo.ExchangeResult_Message(a_Result);

							DialogHelper.InstantMessage(
								a_Message,
								(Dialog dialogS, string btagS)=>
								{
									dialogS.Close(true, delegate(Dialog dialogS_)
										{
										}
									);
								}
							);
						}
						else
						{
							DialogHelper.InstantCatSell(p_NCat, delegate(bool stat)
							{
								if (stat)
								{
									CatNum_Update();

									CatInfoDraw	a_Draw = CatInfoDraw_Get(p_NCat);
									CatDraw_ToEmpty(a_Draw, p_NCat.palaceIndex, p_NCat.partyIndex, p_NCat.tmpDrawIndex);


									dialog.Close(
									true,
									delegate(Dialog dialog_)
									{
									});
								}
							});
						}
					}
					else
					{
						// Any tag other than "sell" simply closes the detail dialog.
						dialog.Close(
						true,
						delegate(Dialog dialog_)
						{
						});
					}
				}
			);
			a_Dialog.Open();
		}
	}

	/// <summary>
	/// Registered with the header item slot in Start. Picking an item attaches it to box slot
	/// p_nIndex, saves the game without the flag, updates the header slot and closes the list.
	/// </summary>
	void onHeaderItemButtonDidPush(int p_nIndex, HeaderItem p_HeaderItem)
	{
		TADebug.Log(eTAG, "onHeaderItemButtonDidPush " + p_nIndex);

		var a_Dialog = DialogItemList.Create(
			DialogItemDetail.eButtonType.USE_IN_MENU,
			ItemListDraw.eItemFilter.ConsumeForItemBox,
			obvitro.consts.eEFFECT.NONE,
			obvitro.consts.eATTR.NONE,
			0,
			false,
			null,
			delegate(Dialog dialog, string tag)
			{
				dialog.Close(
				true,
				delegate(Dialog dialog_)
				{
				});
			},
			delegate(DialogItemList sender, long uid)
			{
				TADebug.Log(eTAG, "itemChanged " + uid);

				GameInfo.instance.myInfo.ItemBox_Attach(p_nIndex, uid);
				GameInfo.Save(false);

				CommonUI.instance.header.ItemSlot_Set(p_nIndex, uid);

				sender.Close();
			}
		);
		a_Dialog.Open();
	}

	/// <summary>
	/// The party is packed to remove gaps before the caller's delegate runs, so the caller sees
	/// contiguous party slots.
	/// </summary>
	void onCloseButtonDidPush(UIButtonTween p_Sender)
	{
		GameInfo.instance.myInfo.Party_Pack();	// 空きを詰める

		m_Del(this, p_Sender.stringValue);
	}

	/// <summary>
	/// Waits a frame before running the base Start. It then clears the special party and discards
	/// any earlier draws and instantiated prefabs, so the page is always built from scratch.
	/// m_bWaitOpen is released only after PartyPageInit_Exec has finished.
	/// </summary>
	IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		base.Start();

		// テスト中のキャラクターの選択をクリアしておく
		yield return 0;
		GameInfo.instance.SpecialParty_Clear();

		m_PartyDraw			= null;
		m_PalaceCatListDraw	= null;
		m_PrefInstantiater.RemoveAll();

		yield return StartCoroutine(PartyPageInit_Exec());

		m_bWaitOpen = false;

		// Polls every frame until the base dialog reports it is open.
		while (!m_bOpened)
		{
			yield return 0;
		}

		// エラーの場合キャンセルする
		if (m_bError)
		{
			m_Del(this, eCancel);
		}

		// These header settings are undone in OnDisable when m_bCloseItemBoxAtEnd is true.
		CommonUI.instance.header.ItemSlot_Open(false, onHeaderItemButtonDidPush, false);
		CommonUI.instance.header.ItemSlot_Enable(false);
		CommonUI.instance.header.ItemSlot_PleaseEnable(true);

		// Dummy means "no tutorial"; only t006 is checked, and the script runs only if it is still
		// needed.
		TutoHelper.eTuto	a_Tuto = TutoHelper.eTuto.Dummy;
		if (TutoHelper.instance.needTutorial(TutoHelper.eTuto.t006))
		{
			a_Tuto = TutoHelper.eTuto.t006;
		}

		if (a_Tuto != TutoHelper.eTuto.Dummy)
		{
			HotdogUtils.instance.TutorialScript_Exec(
			a_Tuto
			, delegate(int stat)
			  {
					HotdogUtils.instance.ScriptStop();
			  }
			, onScriptCommandCallback
			, PanelManager.instance.alignmanScript
			);
		}

	}	// Start()

	/// <summary>
	/// Shared commands are handled first by HotdogUtils; if it reports handling, nothing else runs.
	/// For the focus commands here, a parameter of "1" turns the highlight on and anything else
	/// turns it off. The script callback is called immediately unless a_bContinue is set; the two
	/// wait commands set it and defer the callback until the awaited event.
	/// </summary>
	void onScriptCommandCallback(TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, System.Action<int> p_Callback)
	{
		TADebug.Log(eTAG, "Cmd = " + p_Command + " / " + p_Param);

		if (HotdogUtils.instance.onScriptCommandCallback(p_ScriptCommand, p_Command, p_Param, p_Callback))
		{
			return;
		}

		bool	a_bContinue = false;

		switch (p_Command)
		{
		case "party_focus":
			UIWidget a_PartyDrawFocus = m_PartyDraw.listSelectFrame;
			HotdogUtils.instance.Tutorial_WidgetFocus(a_PartyDrawFocus, p_Param == "1");
			break;
		case "palace_focus":
			UIWidget a_PalaceFocusWidget = m_PalaceCatListDraw.listSelectFrame;
			HotdogUtils.instance.Tutorial_WidgetFocus(a_PalaceFocusWidget, p_Param == "1");
			break;
		case "party_cat_focus":
			// Party slot 1 is the slot the tutorial highlights; it is also the only slot left
			// accepting drops in "drag_wait".
			CatInfoDraw a_PartyCatInfoDraw = m_PartyDraw.DrawGet(1);
			a_PartyCatInfoDraw.SelectFrameVisible(p_Param == "1");
			break;
		case "palace_cat_focus":
			// The list card is found by the command's "name" parameter, defaulting to an empty
			// string.
			string a_PalaceCatName = p_ScriptCommand.ParamString("name", string.Empty);
			CatInfoDraw a_PalaceCatInfoDraw = m_PalaceCatListDraw.DrawGet(a_PalaceCatName);
			a_PalaceCatInfoDraw.SelectFrameVisible(p_Param == "1");
			break;
		// Disables dragging on party slots 0 through 4 and drop receiving on every slot except 1.
		// The only possible move is therefore a drop from the list onto slot 1, which triggers
		// onTutoCatMoved and resumes the script.
		case "drag_wait":
			a_bContinue = true;

			for (int cnt=0; cnt<5; cnt++)
			{
				CatInfoDraw dragDisableDraw = m_PartyDraw.DrawGet(cnt);
				if (cnt != 1)
				{
					dragDisableDraw.dropReceiverDisable();
				}
				dragDisableDraw.dragDropDisable();
			}

			onTutoCatMoved = delegate()
			{
				p_Callback(0);
			};
			break;
		case "retButton_focus":
			UIButtonTween a_RetButton = m_PartyDraw.retButton;
			HotdogUtils.instance.Tutorial_ButtonFocus(a_RetButton, p_Param == "1");
			break;
		case "retButton_wait":
			UIButtonTween a_RetButtonWait = m_PartyDraw.retButton;
			// The button-wait helper receives the callback itself, so the script resumes when the
			// return button is pressed.
			HotdogUtils.instance.Tutorial_ButtonWait(a_RetButtonWait, p_Callback);
			a_bContinue = true;
			break;
		case "party_cost_focus":
			HotdogUtils.instance.Tutorial_WidgetFocus(m_PartyDraw.costRoot, p_Param == "1");
			break;
		}

		if (!a_bContinue && p_Callback != null)
		{
			p_Callback(0);
		}
	}

	void Update()
	{

	}
		
	/// <summary>
	/// The card is reparented to the touch aligner's centre while dragging. MarkParentAsChanged
	/// makes NGUI re-resolve the card's panel after the move.
	/// </summary>
	void onDDStart(TADragDropItem p_DragItem)
	{
		TADebug.Log(eTAG, "onDDStart");

		CatInfoDraw a_CatInfoDraw = p_DragItem.GetComponent<CatInfoDraw>();

		// パーティネコを、アタッチ先のオブジェクトを変えて、倒しとく（OnDragの中で、Pivot指定では反映されないみたい？）
		p_DragItem.ParentChange(PanelManager.instance.alignmanTouch.alignCenter.transform);
		NGUITools.MarkParentAsChanged(a_CatInfoDraw.gameObject);

		m_CurrentDraggingItem = p_DragItem;
	}

	void onDDMove(TADragDropItem p_DragItem, Vector2 p_Delta)
	{

	}

	/// <summary>
	/// m_CurrentDragItem is non-null only if the item was released over a receiver that onDREnter
	/// accepted; otherwise the item is rejected and returns.
	/// </summary>
	void onDDRelease(TADragDropItem p_DragItem, TADropReceiver p_DropSurface)
	{
		TADebug.Log(
			eTAG,
			"onDDRelease = " +
			p_DragItem.stringValue + "(" + p_DragItem.intValue + ") / " +
			p_DropSurface.stringValue + "(" + p_DropSurface.intValue + "), " + m_CurrentDragItem
		);

		if (m_CurrentDragItem != null)
		{
			TADebug.Log(eTAG, "DROPPED");

			var	a_DragInfo	= p_DragItem.objValue as CatInfoDraw;
			var a_DropInfo	= p_DropSurface.objValue as CatInfoDraw;

			// Dragging a party card onto the list card of the same cat would remove it from the
			// party. When partyNum is 1 or less this is rejected, so the party never becomes
			// empty.
			if (	p_DragItem.stringValue == "PartyDraw"
				 &&	p_DropSurface.stringValue == "CatListDraw"
				 &&	a_DragInfo.m_NCat == a_DropInfo.m_NCat			// 交換なら
				 &&	GameInfo.instance.myInfo.partyNum <= 1 )		// そして、人数1のパーティー
			{
				p_DragItem.DropRejected();

				string	a_Message = Localization.Get("dialog_battle_setting_no_member");
				return;
			}
			else
			{
				DragCompleted();
			}
		}
		else
		{
			TADebug.Log(eTAG, "CANCELED");

			p_DragItem.DropRejected();
		}

		m_CurrentDraggingItem	= null;
	}

	/// <summary>
	/// Handles a drag that leaves the party. If the party has one member or fewer, a message is
	/// shown and the card is rejected when it closes. Otherwise a yes/no prompt names the cat. On
	/// yes, the cat is removed through Cat_RemoveFromParty if a receiver was entered, or by
	/// clearing its slot. On no, the card is returned. In every path the three drag fields are
	/// cleared.
	/// </summary>
	void onDDCancel(TADragDropItem p_DragItem)
	{
		TADebug.Log(eTAG, "onDDCancel");

		TADebug.Log(eTAG, "CANCELED");
		TADebug.Log(eTAG, "m_CurrentDragItem Set NULL 772");

		// 実態としては、ドラッグアンドドロップ中にカンセルしてきたパターン

		// パーティからはぐれたパターン
		if (m_CurrentDraggingItem != null && m_CurrentDraggingItem.stringValue == "PartyDraw")
		{
			if (GameInfo.instance.myInfo.partyNum <= 1)
			{
				string	a_Message = Localization.Get("dialog_battle_setting_no_member");

				DialogHelper.InstantMessage(
					a_Message
				,	delegate(Dialog dialog, string btag)
					{
						dialog.Close(
							true
						,	delegate(Dialog dialog_)
							{
								p_DragItem.DropRejected();

								if (m_CurrentDropReceiver != null)
								{
									var a_DropInfo	= m_CurrentDropReceiver.objValue as CatInfoDraw;
									a_DropInfo.SelectFrameVisible(false);
								}

								m_CurrentDraggingItem	= null;
								m_CurrentDragItem		= null;
								m_CurrentDropReceiver	= null;
							}
						);
					}
				,	null
				,	PanelManager.instance.alignmanTouch.transform
				);

				return;
			}
			else
			{
				CatInfoDraw			a_CatInfoDraw = p_DragItem.objectValue<CatInfoDraw>();
				NCat				a_NCat = a_CatInfoDraw.m_NCat;
				// charID indexes the character table to get the name shown in the removal prompt.
				CharTable.Data		a_CharTableData = def.instance.catTable.tableList[a_NCat.charID];
				string				a_Message = string.Format(Localization.Get("dialog_party_cat_remove"), a_CharTableData.DispName);

				DialogHelper.InstantMessageYesNo( a_Message ,PanelManager.instance.alignmanTouch.transform
					, delegate(Dialog dialog, string btag)
					{
						dialog.Close(
						true,
						delegate(Dialog dialog_)
						{
							if( btag == eYes){

								if (m_CurrentDropReceiver != null)
								{
									Cat_RemoveFromParty(m_CurrentDraggingItem);

									m_CurrentDraggingItem	= null;
									m_CurrentDragItem		= null;
									m_CurrentDropReceiver	= null;
								}
								else
								{							
									PartyDraw_Clear(p_DragItem);
									m_PartyDraw.PartyStatus_Update();
									m_CurrentDraggingItem	= null;
									m_CurrentDragItem		= null;
									m_CurrentDropReceiver	= null;
								}

							}else{
								m_CurrentDraggingItem	= null;
								m_CurrentDragItem		= null;
								m_CurrentDropReceiver	= null;
								p_DragItem.PositionReset(false);
							}
					
						}
						);
					}
				);
			}
			return;
		}
		else	// パーティに入っていないネコからのキャンセル（きっと交換してかもしくは入ってないんでしょうね）
		{
			m_CurrentDraggingItem	= null;
			m_CurrentDragItem		= null;
			m_CurrentDropReceiver	= null;
			p_DragItem.PositionReset(false);
		}
	}

	/// <summary>
	/// Accepts the receiver and shows its selection frame. A list card dropped on another list card
	/// is refused, which leaves m_CurrentDragItem null so the release is rejected. Receivers are
	/// expected to be "PartyDraw" or "CatListDraw", since only those set a selection frame.
	/// </summary>
	void onDREnter(TADropReceiver p_Sender, TADragDropItem p_DragItem)
	{
		TADebug.Log(eTAG, "onDREnter " + p_DragItem);

		TADebug.Log(eTAG, "m_CurrentDragItem Set 790");

		SelectFrameDraw	a_SelectFrame = null;
		bool			a_bPermit = true;
		switch (p_Sender.stringValue)
		{
		case "PartyDraw":
			var a_CatInfoDraw = p_Sender.objectValue<CatInfoDraw>();
			a_SelectFrame = a_CatInfoDraw.selectFrame;
			break;
		case "CatListDraw":
			// 左のカット一覧での交換処理は事故が起きやすいので、ドラッグは制限する
			if (p_DragItem.stringValue == "CatListDraw")
			{
				a_bPermit = false;
			}
			else
			{
				var a_CatInfoDraw2 = p_Sender.objectValue<CatInfoDraw>();
				a_SelectFrame = a_CatInfoDraw2.selectFrame;
			}
			break;
		}

		if (a_bPermit)
		{
			m_CurrentDragItem		= p_DragItem;
			m_CurrentDropReceiver	= p_Sender;
			a_SelectFrame.visible	= true;
		}
		else
		{
			m_CurrentDragItem		= null;
			m_CurrentDropReceiver	= null;
		}
	}

	void onDROver(TADropReceiver p_Sender, TADragDropItem p_DragItem)
	{
		TADebug.Log(eTAG, "onDROver " + p_Sender + ", " + p_DragItem);
	}

	/// <summary>
	/// Does nothing if there is no accepted drag, or while m_CurrentDragItem.isHolding is true.
	/// Otherwise it hides the receiver's frame and clears the target.
	/// </summary>
	void onDROut(TADropReceiver p_Sender, TADragDropItem p_DragItem)
	{
		TADebug.Log(eTAG, "onDROut " + p_Sender + ", " + p_DragItem);

		// 既にドラッグが終わっているなら、戻さない
		if (m_CurrentDragItem == null)	{ return; }

		// アイテムがドラッグされている間は戻さない
		if (m_CurrentDragItem.isHolding)	{ return; }

		SelectFrameDraw	a_SelectFrame = null;
		switch (p_Sender.stringValue)
		{
		case "PartyDraw":
			var a_CatInfoDraw = p_Sender.objectValue<CatInfoDraw>();
			a_SelectFrame = a_CatInfoDraw.selectFrame;
			break;
		case "CatListDraw":
			var a_CatInfoDraw2 = p_Sender.objectValue<CatInfoDraw>();
			a_SelectFrame = a_CatInfoDraw2.selectFrame;
			break;
		}
		a_SelectFrame.visible = false;

		TADebug.Log(eTAG, "m_CurrentDragItem Set NULL 876");

		m_CurrentDragItem		= null;
		m_CurrentDropReceiver	= null;
	}

	/// <summary>
	/// Requires m_CurrentDragItem to be set. With a receiver, the exchange flags come from the
	/// string values of the drag item and the receiver. Without one, the dragged party card is
	/// cleared from the party. The receiver's frame is hidden afterwards.
	/// </summary>
	void DragCompleted()
	{
		var	a_DropAreaWidget	 = m_CurrentDragItem.objectValue<CatInfoDraw>();
		SelectFrameDraw a_Select = null;

		if (m_CurrentDropReceiver != null)
		{
			TADebug.Log(eTAG, "DragCompleted " + m_CurrentDropReceiver.stringValue);

			switch (m_CurrentDropReceiver.stringValue)
			{
			case "PartyDraw":
			case "CatListDraw":
				var a_DropInfoWidget = m_CurrentDropReceiver.objectValue<CatInfoDraw>();
				a_Select = a_DropInfoWidget.selectFrame;

				CatDraw_Exchange(m_CurrentDragItem.stringValue == "PartyDraw", m_CurrentDropReceiver.stringValue == "PartyDraw");
				break;
			}
		}
		else
		{
			PartyDraw_Clear(m_CurrentDragItem);
			m_PartyDraw.PartyStatus_Update();
		}

		if (a_Select != null)
		{
			a_Select.visible = false;
		}
	}

	/// <summary>
	/// Replaces the party card's cat with an empty NCat that keeps the same partyIndex and has
	/// palaceIndex -1. It disables dragging on the slot, returns the card to its start and accepts
	/// the drop. It then removes the cat from the party data and, if the cat's list card is on the
	/// current page, restores it to full opacity and makes it draggable.
	/// </summary>
	void PartyDraw_Clear(TADragDropItem p_DragItem)
	{
		var			a_CatInfoDraw	= (CatInfoDraw)p_DragItem.objValue;
		NCat		a_NCat			= a_CatInfoDraw.m_NCat;
		NCat		a_NCatNew		= GameInfo.instance.myInfo.CreateNCat_Empty();
		a_NCatNew.palaceIndex		= -1;
		a_NCatNew.partyIndex		= a_NCat.partyIndex;
		a_CatInfoDraw.ReInit(a_NCatNew);
		a_CatInfoDraw.dragDropDisable();
		a_CatInfoDraw.button.objValue = a_NCatNew;
		p_DragItem.PositionReset(false);
		p_DragItem.DropAccepted();

		GameInfo.instance.myInfo.Party_Remove(a_NCat.partyIndex);

		var	a_CatInfoDraw2		= m_PalaceCatListDraw.DrawGet(a_NCat);
		if (a_CatInfoDraw2 != null)
		{
			a_CatInfoDraw2.rootWD.alpha	= 1.0f;
			a_CatInfoDraw2.dragDropEnable();
		}
	}

	void CatNum_Get(
		out int p_nCatNum,
		out int p_nCatMaxNum
	)
	{
		CatNum_Get(m_ListType, out p_nCatNum, out p_nCatMaxNum);
	}

	/// <summary>
	/// The list type is not used. The count is myInfo.palaceNum and the maximum is the size of
	/// myInfo.palace.
	/// </summary>
	void CatNum_Get(
		CatListDraw.eListType	p_ListType,
		out int p_nCatNum,
		out int p_nCatMaxNum
	)
	{
		// 城
		p_nCatNum	= GameInfo.instance.myInfo.palaceNum;
		p_nCatMaxNum = GameInfo.instance.myInfo.palace.Count;
	}

	void Page_Update()
	{
		m_PartyDropDraw.Page_Set(m_PalaceCatListDraw.Page_CurrentPageNoGet(), m_PalaceCatListDraw.Page_MaxGet());
	}

	void CatNum_Update()
	{
		int a_nCatNum;
		int a_nMaxCatNum;
		CatNum_Get(out a_nCatNum, out a_nMaxCatNum);
	}

	/// <summary>
	/// Fakes a drop of the party card onto the cat's own list card. If that card is not on the
	/// current page, the receiver stays null and DragCompleted clears the slot. If it is,
	/// CatDraw_Exchange(true, false) sees the same NCat on both sides, skips Cat_Exchange and
	/// removes the party entry. With isParty read before the removal, it then takes the branch that
	/// empties the slot.
	/// </summary>
	void Cat_RemoveFromParty(TADragDropItem p_DragItem)
	{
		var			a_CatInfoDraw	= p_DragItem.objectValue<CatInfoDraw>();
		NCat		a_NCat			= a_CatInfoDraw.m_NCat;

		m_CurrentDragItem		= p_DragItem;
		m_CurrentDropReceiver	= null;
		var a_CatListWidget		= m_PalaceCatListDraw.DrawGet(a_NCat);
		if (a_CatListWidget != null)
		{
			m_CurrentDropReceiver = a_CatListWidget.GetComponent<TADropReceiver>();
		}

		DragCompleted();
	}

	/// <summary>
	/// Creates an empty NCat with the given indices, binds it to the card and its button, and
	/// stores the card in the list's page cache at p_nDrawIndex.
	/// </summary>
	void CatDraw_ToEmpty(CatInfoDraw p_CatInfoDraw, int p_nPalaceIndex, int p_nPartyIndex, int p_nDrawIndex)
	{
		NCat a_NCat = GameInfo.instance.myInfo.CreateNCat_Empty(p_nPalaceIndex, p_nPartyIndex);
		a_NCat.tmpDrawIndex = p_nDrawIndex;

		p_CatInfoDraw.m_NCat = a_NCat;
		p_CatInfoDraw.button.objValue = a_NCat;
		p_CatInfoDraw.InitEmpty();

		p_CatInfoDraw.dragDropDisable();

		m_PalaceCatListDraw.Page_DrawCacheSet(p_nDrawIndex, p_CatInfoDraw);
	}

	/// <summary>
	/// Cat_Exchange runs for party-to-party moves (without a cost check), for a party card dropped
	/// on a different non-party list cat, and for any drag from the list. The remaining case, a
	/// party card on a party cat's list card, just removes the dragged cat from the party with an
	/// OK result. Cost checks compare the party draw's current cost against myInfo.cost.
	/// </summary>
	void CatDraw_Exchange(bool p_bDragFromParty, bool p_bDropToParty)
	{
		CatInfoDraw	a_DraggingWidget	= m_CurrentDragItem.objectValue<CatInfoDraw>();
		CatInfoDraw	a_DroppingWidget	= m_CurrentDropReceiver.objectValue<CatInfoDraw>();

		NCat		a_NCat				= a_DraggingWidget.m_NCat;
		NCat		a_NCatChange		= a_DroppingWidget.m_NCat;

		// Party flags and indices are captured before any data change, so the branches below
		// follow the state at the time of the drop.
		bool		a_NCatIsParty		= a_NCat.isParty;
		bool		a_NCatChangeIsParty	= a_NCatChange.isParty;
		int			a_NCatPartyIndex	= a_NCat.partyIndex;
		int			a_NCatChangePartyIndex = a_NCatChange.partyIndex;

		NMyInfo.eExchangeResult a_Result;
		// パーティーからパーティーへの交換か、引数ペインから引数ペインへの交換なら
		if (
			(p_bDragFromParty && p_bDropToParty)
		 ||	(p_bDragFromParty && (a_NCat != a_NCatChange) && !a_NCatChange.isParty)		// 引数から基地内への移動
		 ||	(!p_bDragFromParty)
		)
		{
			a_Result = GameInfo.instance.myInfo.Cat_Exchange(
				a_NCat,
				a_NCatChange,
				p_bDragFromParty && p_bDropToParty,	// パーティー内の交換の場合は、コストチェック無し
				m_PartyDraw.currentCost,	// UI上は、選んで居る状態≒ドラッグ中。
				GameInfo.instance.myInfo.cost
			);
		}
		else
		{
			// 入れ替えでは無い場合は、ドラッグで外されたリストにネコが登録されているので削除する
			// （とはいえ、ここの上で左から左の前提で話をしてるわけだから、
			// 　左からの入れ替えはここにくることがないはず＞＜
			a_Result = NMyInfo.eExchangeResult.OK;
			GameInfo.instance.myInfo.Party_Remove(a_NCat.partyIndex);
		}

		if (a_Result == NMyInfo.eExchangeResult.OK)
		{
			// The drag item's start parent and position, plus the identifying values of both
			// components on the dragged card, are saved before any swap overwrites them.
			Transform		a_NCatChangeSourceParent	= m_CurrentDragItem.dragStartParent;
			Vector3			a_NCatChangeSourcePos		= m_CurrentDragItem.dragStartPos;
			TADropReceiver	a_NCatSourceReceiver		= m_CurrentDragItem.GetComponent<TADropReceiver>();
			TADragDropItem	a_NCatChangeDragDrop		= m_CurrentDropReceiver.GetComponent<TADragDropItem>();
			// 交換のため入れ替え用の情報を確保しておく

			string			a_NCatSourceDragStringValue	= m_CurrentDragItem.stringValue;
			int				a_NCatSourceDragIntValue	= m_CurrentDragItem.intValue;
			object			a_NCatSourceDragObjValue	= m_CurrentDragItem.objValue;

			string			a_NCatSourceDropStringValue	= a_NCatSourceReceiver.stringValue;
			int				a_NCatSourceDropIntValue	= a_NCatSourceReceiver.intValue;
			object			a_NCatSourceDropObjValue	= a_NCatSourceReceiver.objValue;

			// Party to party: the two cards trade parents and positions, and their drag and
			// receiver stringValue and intValue are swapped so each card carries the values of the
			// slot it now occupies.
			if (a_NCatIsParty)
			{
				if (p_bDropToParty)
				{
					// 交換
					a_DraggingWidget.transform.parent		= a_DroppingWidget.transform.parent;
					a_DraggingWidget.transform.localPosition= a_DroppingWidget.transform.localPosition;
					NGUITools.MarkParentAsChanged(a_DraggingWidget.gameObject);

					a_DroppingWidget.transform.parent		= a_NCatChangeSourceParent;
					a_DroppingWidget.transform.localPosition= a_NCatChangeSourcePos;
					NGUITools.MarkParentAsChanged(a_DroppingWidget.gameObject);
					
					m_CurrentDragItem.stringValue			= a_NCatChangeDragDrop.stringValue;
					m_CurrentDragItem.intValue				= a_NCatChangeDragDrop.intValue;
					a_NCatSourceReceiver.stringValue		= m_CurrentDropReceiver.stringValue;
					a_NCatSourceReceiver.intValue			= m_CurrentDropReceiver.intValue;

					a_NCatChangeDragDrop.stringValue		= a_NCatSourceDragStringValue;
					a_NCatChangeDragDrop.intValue			= a_NCatSourceDragIntValue;
					m_CurrentDropReceiver.stringValue		= a_NCatSourceDropStringValue;
					m_CurrentDropReceiver.intValue			= a_NCatSourceDropIntValue;
				}
				else if (a_NCatChangeIsParty)
				{
					// pattern A-2 // スワップ入れ替え
					// 入れ替えパターンにNULLが紛れ込んでいたため見直しを行う
					var a_NCatEmpty = GameInfo.instance.myInfo.CreateNCat_Empty();
					a_NCatEmpty.palaceIndex		= -1;
					a_NCatEmpty.partyIndex		= a_NCatPartyIndex;
					a_DraggingWidget.ReInit(a_NCatEmpty);
					a_DraggingWidget.dragDropDisable();
					a_DraggingWidget.button.objValue = a_NCatEmpty;
					m_CurrentDragItem.PositionReset(false);
					var a_DraggingWidgetInList	= m_PalaceCatListDraw.DrawGet(a_NCat);
					if (a_DraggingWidgetInList != null)
					{
						a_DraggingWidgetInList.rootWD.alpha	= 1.0f;
						a_DraggingWidgetInList.dragDropEnable();
					}
				}
				else
				{
					// pattern A-1 //　使わない猫との入れ替え
					a_DraggingWidget.ReInit(a_NCatChange);
					m_CurrentDragItem.PositionReset(false);
					a_DraggingWidget.button.objValue = a_NCatChange;
					var a_NCatChangeDrawInList	= m_PalaceCatListDraw.DrawGet(a_NCatChange);
					if (a_NCatChangeDrawInList != null)
					{
						a_NCatChangeDrawInList.rootWD.alpha	= 0.5f;
						a_NCatChangeDrawInList.dragDropDisable();
					}
					var a_DraggingWidgetInList = m_PalaceCatListDraw.DrawGet(a_NCat);
					if (a_DraggingWidgetInList != null)
					{
						a_DraggingWidgetInList.rootWD.alpha	= 1.0f;
						a_DraggingWidgetInList.dragDropEnable();
					}
				}
			}
			else
			{
				// 左は半透明になり、戻す				
				a_DraggingWidget.rootWD.alpha = 0.5f;
				a_DraggingWidget.dragDropDisable();

				m_CurrentDragItem.PositionReset(false);
				
				// 左から右にドラッグされた ==> B
				a_DroppingWidget.ReInit(a_NCat);
				a_DroppingWidget.rootWD.alpha = 1.0f;
				a_DroppingWidget.dragDropEnable();
				a_DroppingWidget.button.objValue = a_NCat;
				
				// 右のうるさいやつを復活させる
				var a_CatInfoDraw2		= m_PalaceCatListDraw.DrawGet(a_NCatChange);
				if (a_CatInfoDraw2 != null)
				{
					a_CatInfoDraw2.rootWD.alpha = 1.0f;
					a_CatInfoDraw2.dragDropEnable();
				}

				if (onTutoCatMoved != null)
				{
					onTutoCatMoved();
					onTutoCatMoved = null;
				}
			}

			// On success the drop is accepted, the shared drag state is cleared and the party
			// status is refreshed.
			TADebug.Log(eTAG, "m_CurrentDragItem Set NULL 1283");
			m_CurrentDragItem.DropAccepted();
			m_CurrentDragItem		= null;
			m_CurrentDropReceiver	= null;

			m_PartyDraw.PartyStatus_Update();
		}
		else
		{
			// On failure the item is held under the receiver while the result message shows. A
			// local copy is used because the shared fields may change before the dialog closes.
			// Closing the dialog restores the parent, rejects the drop and clears the state.
			TADragDropItem	a_DragDromItem = m_CurrentDragItem;

			a_DragDromItem.DropHold();
			a_DragDromItem.ParentTmp_Change(m_CurrentDropReceiver.transform);

			string	a_Message = NMyInfo.ExchangeResult_Message(a_Result);

			DialogHelper.InstantMessage(
				a_Message,
				delegate(Dialog dialog, string tag)
				{
					dialog.Close(
						true,
						delegate(Dialog dialog_)
						{
							if (a_DragDromItem != null)
							{
								a_DragDromItem.ParentTmp_Restore();
								a_DragDromItem.DropRejected();
							}

							TADebug.Log(eTAG, "m_CurrentDragItem Set NULL 1312");

							m_CurrentDragItem		= null;
							m_CurrentDropReceiver	= null;
						}
					);
				}
			);

		}
	}

	/// <summary>
	/// Mode values for the dialog.
	/// </summary>
	enum eMode
	{
		None		= -1,
		Party		= 0,
		CatList		= 1,
		ItemList	= 2,
	}
}
