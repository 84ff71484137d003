/*
 * A battle setup dialog that shows the party above either a helper list or the player's own cat
 * list. Init builds the three sub-draws and sizes both lists to the panel height. Start sets up
 * the party, waits for opening, warns when the SP check fails and switches to Helper mode. On the
 * first switch to Helper mode, the helper list is fetched over the network, and the dialog reports
 * cancel if that fails. It then opens the header item slots. Choosing a helper leads through cat
 * detail, boost and confirm dialogs before OK is reported. In CatList mode a party slot and a
 * listed cat can be swapped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using obvitro;
using obvitro.network;
using System;

[Obsolete]
public class DialogBattleSetting : Dialog
{
	enum eMode{
		Helper,
		CatList,
	}
	/// <summary>
	/// Decides what a tap on a party cat does: in Helper mode it shows details, and in CatList mode
	/// it selects a slot for swapping.
	/// </summary>
	private eMode	m_Mode;

	[SerializeField]	public	UIWidget ContentRoot;			//!< ダイアログのウインドウ
	[SerializeField]	public	UIWidget partyDrawRoot;
	[SerializeField]	public	UIWidget helperDrawRoot;
	[SerializeField]	public	UIWidget catListDrawRoot;

	public static string eTAG = "DialogBattleSetting";

	PrefInstantiater		m_PrefInstantiater;
	PartyDraw				m_PartyDraw;
	HelperDraw				m_HelperDraw;
	CatListDraw				m_CatListDraw;
	/// <summary>
	/// Cleared in Init and set by Mode_Change_Exec after the first initialization, so each list is
	/// built only once per dialog.
	/// </summary>
	bool					m_bCatListDrawInitilized;
	bool					m_bHelperDrawInitilized;

	/// <summary>
	/// -1 means no party slot is selected; it is reset on every entry to CatList mode.
	/// </summary>
	int						m_nSelectedParty;
	int						m_nSelectedHelper;

	/// <summary>
	/// Set by the list initializers; Start reports eCancel when it is true after the helper list
	/// loads.
	/// </summary>
	bool					m_bError;


	/// <summary>
	/// プリファブを設定
	/// </summary>
	private static PrefInstantiater.Layout	c_PartyPrefs		= new PrefInstantiater.Layout( "party", "Menu/PartyDraw", false, 0);
	private static PrefInstantiater.Layout	c_HelperPrefs		= new PrefInstantiater.Layout( "helper", "Menu/HelperDraw", false, 0);
	private static PrefInstantiater.Layout	c_CatInfoPrefs		= new PrefInstantiater.Layout( "catinfo", "Menu/CatInfoDraw", false, 0);
	private static PrefInstantiater.Layout	c_CatListPrefs		= new PrefInstantiater.Layout( "catList", "Menu/CatListDraw", false, 0);

	/// <summary>
	/// 生成
	/// </summary>
	public static DialogBattleSetting Create( Transform parent, onDialogButtonDidPush del)
	{
		DialogBattleSetting dialog = ResourceManager.PrefabLoadAndInstantiate<DialogBattleSetting>("Menu/DialogBattleSetting");
		dialog.AttachParent( parent);
		dialog.gameObject.SetActive( false);

		dialog.Init(del);
		return dialog;
	}

	/// <summary>
	/// Closes the header item slots and restores their enabled state before the base close handling
	/// runs.
	/// </summary>
	public override void onClosed()
	{
		CommonUI.instance.header.ItemSlot_Close( false, true);
		CommonUI.instance.header.ItemSlot_Enable( true);
		CommonUI.instance.header.ItemSlot_PleaseEnable( false);
		base.onClosed();
	}

	public void Init(onDialogButtonDidPush p_Del)
	{
		del			= p_Del;
		m_PrefInstantiater		= PrefInstantiater.Create();

		int panelHeight = PanelManager.instance.height;
		var rootWidget = window.GetComponent<UIWidget>();
		rootWidget.height = panelHeight;

		{
			Vector3 pos = new Vector3( 0f, 0f, 0f);
			m_PartyDraw		= m_PrefInstantiater.Build<PartyDraw>( "party", c_PartyPrefs, partyDrawRoot.transform, pos);
		}

		{
			Vector3 pos = new Vector3( 0f, 0f, 0f);
			m_HelperDraw	= m_PrefInstantiater.Build<HelperDraw>( "helper", c_HelperPrefs, helperDrawRoot.transform, pos);
			// The list fills the panel minus 476 units: a 1136-unit panel gives a 660-unit list
			// window.
			m_HelperDraw.window.height = -476 + panelHeight;
			m_HelperDraw.scrollView.GetComponent<UIPanel>().sortingOrder = GetComponent<UIPanel>().sortingOrder;
			m_bHelperDrawInitilized = false;
		}

		{
			Vector3 pos = new Vector3( 0f, 0f, 0f);
			m_CatListDraw = m_PrefInstantiater.Build<CatListDraw>( "list", c_CatListPrefs, catListDrawRoot.transform, pos);
			m_CatListDraw.window.height = -476 + panelHeight;
			m_CatListDraw.scrollView.GetComponent<UIPanel>().sortingOrder = GetComponent<UIPanel>().sortingOrder;
			m_bCatListDrawInitilized = false;
		}

		m_Mode = eMode.Helper;
		// The dialog starts in Helper mode with the cat list hidden; the helper data itself is
		// fetched later from Start.
		this.m_CatListDraw.gameObject.SetActive( false);

		m_bError = false;
	}


	private IEnumerator PartyDrawInit_Exec()
	{
		m_PartyDraw.changeButton.onClickEventSet( this, "onChangeButtonDidPush", "change", 0);
		// The back button carries eClose as its string, which onCloseButtonDidPush passes to the
		// callback as the tag.
		m_PartyDraw.retButton.onClickEventSet( this, "onCloseButtonDidPush", eClose, 0);
		m_PartyDraw.Init( PartyDraw.eType.OnlyPlayerCat, onCatButtonDidPush, false);

		yield return 0;
	}

	private IEnumerator HelperDrawInit_Exec()
	{
		// Waits one frame before reading the panels, so the freshly built helper draw has its
		// components ready.
		yield return 0;
		UIPanel parentPanel = GetComponent<UIPanel>();
		UIPanel helperScrollPanel = m_HelperDraw.scrollView.GetComponent<UIPanel>();
		// The list sits one depth above this dialog and its selection frame two above, so the
		// frame draws over the list.
		helperScrollPanel.depth = parentPanel.depth + 1;
		m_HelperDraw.listSelectFramePanel.depth = parentPanel.depth + 2;
		m_HelperDraw.listSelectFramePanel.sortingOrder = helperScrollPanel.sortingOrder;

		{
			bool bComp = false;
			bool bWait = true;

			TADebug.TimeStart();
			// bWait is cleared on any response, but bComp is set only for code 200, so the loop
			// below ends even when the request fails.
			TANetworkManager.instance.Get( TANetworkManager.instance.helper_get(), (obvitro.network.Results results)=>
			{
				TADebug.Log(eTAG, "HelperDrawInit_Exec Rap0 = " + TADebug.TimeRap());
				if( results.resCode == 200)
				{
					ResultHelperGet res = results.Get<ResultHelperGet>();

					TADebug.Log(eTAG, "HelperDrawInit_Exec Rap1 = " + TADebug.TimeRap());
					m_HelperDraw.Init( res.cats, onHelperDialogDidPush);
					TADebug.Log(eTAG, "HelperDrawInit_Exec Rap2 = " + TADebug.TimeRap());

					bComp = true;
				}
				bWait = false;
			}, false);

			while( bWait)
			{
				yield return 0;
			}

			// Any response other than 200 leaves m_bError set; Start then cancels the dialog.
			m_bError = !bComp;
			TADebug.Log(eTAG, "HelperDrawInit_Exec RapE = " + TADebug.TimeRap());
        }
	}

	private IEnumerator CatListDrawInit_Exec()
	{
		UIPanel parentPanel = GetComponent<UIPanel>();
		UIPanel catListScrollPanel = m_CatListDraw.scrollView.GetComponent<UIPanel>();
		catListScrollPanel.depth = parentPanel.depth + 1;
		m_CatListDraw.listSelectFramePanel.depth = parentPanel.depth + 2;
		m_CatListDraw.listSelectFramePanel.sortingOrder = catListScrollPanel.sortingOrder;

		CatInfoDraw.eOption catInfoDrawOption = CatInfoDraw.eOption.Sp | CatInfoDraw.eOption.Cost | CatInfoDraw.eOption.DrawLevelLower;

		CatListDraw.eListType listType = CatListDraw.eListType.Palace;
		CatListDraw.eOption option =	CatListDraw.eOption.EmptySlot;
		// Lists the palace cats with empty slots shown; taps go to onCatListButtonDidPush.
		m_CatListDraw.Init( listType, option, catInfoDrawOption, GameInfo.instance.myInfo, onCatListButtonDidPush, true);

		m_bError = false;
		TADebug.Log(eTAG, "HelperDrawInit_Exec RapE = " + TADebug.TimeRap());
		yield return 0;
	}

	private void onCatButtonDidPush( NCat p_NCat)
	{
		if( m_Mode == eMode.Helper)
		{
			// A cat with uid 0 opens no detail dialog.
			if( p_NCat.uid == 0)
			{
				return;
			}
			CommonUI.instance.header.Close( true);
			CommonUI.instance.header.ItemSlot_Open( false);
			DialogCatDetail dialog = DialogCatDetail.Create( DialogCatDetail.eInfoType.BSCat, p_NCat, true, transform,
			(dialog_,btag)=>{
				dialog_.Close(true,(dialog__)=>{
					CommonUI.instance.header.Open(true);
					CommonUI.instance.header.ItemSlot_Open( false, onHeaderItemButtonDidPush);
				});
			});
			dialog.Open();
		}
		else if( m_Mode == eMode.CatList)
		{
			int index = p_NCat.partyIndex;
			// Tapping slot 2 with nothing selected selects it and starts list selection. Tapping
			// slot 3 next moves the selection. Tapping slot 2 again ends selection.
			if( m_nSelectedParty == -1 || m_nSelectedParty != index)
			{
				m_nSelectedParty = index;
				m_PartyDraw.Select_Slot( index);
				m_PartyDraw.Select_Pause();
				m_CatListDraw.Select_Start();
			}
			else
			{
				m_CatListDraw.Select_End();
				m_PartyDraw.Select_Start();
				m_nSelectedParty = -1;
			}
		}
	}

	private void onCatListButtonDidPush( NCat p_NCat1)
	{
		TADebug.Log(eTAG, "onCatListButtonDidPush");
		// A list tap does nothing until a party slot has been chosen.
		if( m_nSelectedParty == -1)
		{
			// 不正
			return;
		}

		int index0	= m_nSelectedParty;
		int index1	= (int)p_NCat1.palaceIndex;
		int swapIndex = m_nSelectedParty;
		int tmpIndex  = p_NCat1.tmpDrawIndex;

		NCat ncat0	= m_PartyDraw.Cat_Get( swapIndex);
		// Cat_Exchange checks the swap against the party's current and maximum cost. Its third
		// argument is true only when both cats are already in the party.
		NMyInfo.eExchangeResult result = GameInfo.instance.myInfo.Cat_Exchange( ncat0, p_NCat1, ncat0.isParty && p_NCat1.isParty, m_PartyDraw.currentCost, m_PartyDraw.playerMaxCost);

		if( result == NMyInfo.eExchangeResult.OK)
		{
			// 交換
			m_PartyDraw.Cat_Set( swapIndex, p_NCat1);
			m_CatListDraw.Cat_Set( tmpIndex, ncat0);
			m_CatListDraw.Select_End();
			m_PartyDraw.Select_Start();
			m_nSelectedParty = -1;
		}
		else
		{
			// On failure the result code is turned into a message, and the selection stays as it
			// was.
			string msg = NMyInfo.ExchangeResult_Message( result);
			
			DialogHelper.InstantMessage( msg, (dialog,tag)=>{
				dialog.Close();
			}, null, null);

			return;
		}
	}

	private void onHelperDialogDidPush( NCat p_Sender)
	{
		// Without passing the party SP check, choosing a helper only shows a message.
		if( !GameInfo.instance.myInfo.Party_SPCheck())
		{
			DialogHelper.InstantMessage( Localization.Get("dialog_battle_setting_no_sp"), (dialog,btag)=>{
				dialog.Close();
			}, null, null);
			return;
		}
		
		// The header is hidden while the detail dialog is open, and every close path below opens
		// it again.
		CommonUI.instance.header.Close( true);
		CommonUI.instance.header.ItemSlot_Open( false);
		DialogCatDetail dialog = DialogCatDetail.Create( DialogCatDetail.eInfoType.BSHelper, p_Sender, true, transform,
		(dialog_,tag)=>{
			dialog_.Close(true, (dialog__)=>{
				if( tag == eOK){

					CommonUI.instance.header.Open(true);
					CommonUI.instance.header.ItemSlot_Close(false);
					CommonUI.instance.header.ItemSlot_Enable( false);
					// 武将詳細の ok
					{
						// ブースト
						DialogBoost dialogBoost = DialogBoost.Create( transform,
						(boostDialog,boostTag, betLevel)=>{
							// Cancelling the boost returns to the setup with the item slots open.
							if( boostTag == eCancel){

								CommonUI.instance.header.Open(true);
								CommonUI.instance.header.ItemSlot_Open(true, onHeaderItemButtonDidPush);
								boostDialog.Close(true, null);
						}else{
						
							boostDialog.Close(true, (boostDialog_)=>{
								// The bet level is stored before the confirm dialog opens, because
								// the coin cost below is computed from it.
								GameInfo.instance.betLevel = betLevel;
								
								GameInfo.instance.helper = p_Sender;
								DialogBattleConfirm confirmDialog = DialogBattleConfirm.Create( transform,
								(confirmDialog_,confirmTag)=>{
									confirmDialog_.Close(true, (a_ConfirmDialog_)=>{
										if( confirmTag == eYes)
										{
											// Coins are spent only after the player confirms.
											// m_Del then receives eOK with the helper and bet
											// level already set in GameInfo.
											int coinNum = def.instance.BoostBet_CoinNum( GameInfo.instance.betLevel);
											CommonUI.instance.header.Coin_Use( coinNum, true);
											GameInfo.instance.helper = p_Sender;
												CommonUI.instance.header.ItemSlot_Enable( false);
												CommonUI.instance.header.ItemSlot_Close( true, true);
												CommonUI.instance.header.ItemSlot_PleaseEnable( false);
												m_Del.Invoke( this, eOK);
											}
											else
											{
												// Declining clears the chosen helper, so no helper
												// stays set when the player backs out.
												GameInfo.instance.helper = null;
												CommonUI.instance.header.Open(true);
												CommonUI.instance.header.ItemSlot_Open(true, onHeaderItemButtonDidPush);
											}
									});
								});
								confirmDialog.Open();
							});
							}
						});
						dialogBoost.Open();
					}
				}else{

					CommonUI.instance.header.Open(true);
					CommonUI.instance.header.ItemSlot_Open(false, onHeaderItemButtonDidPush);
				}

			});
		});
		dialog.Open();
	}

	private void onHeaderItemButtonDidPush( int p_nIndex, HeaderItem p_HeaderItem)
	{
        TADebug.Log(eTAG, "onHeaderItemButtonDidPush " + p_nIndex);
        long itemUid = GameInfo.instance.myInfo.ItemBox_Get( p_nIndex);

		// A uid of 0 means the slot is empty: an item list is shown for filling it. Choosing an
		// item attaches it, saves and updates the header slot.
		if( itemUid == 0)
		{
			DialogItemList dialog = DialogItemList.Create( DialogItemDetail.eButtonType.BS, ItemListDraw.eItemFilter.ConsumeForItemBox,
				obvitro.consts.eEFFECT.NONE, obvitro.consts.eATTR.NONE, 0, true, null,
				(dialog_,tag)=>{
					dialog_.Close(true,(dialog__)=>{
					});
				}, (sender,uid)=>{
				TADebug.Log(eTAG, "itemChanged " + uid );
				GameInfo.instance.myInfo.ItemBox_Attach( p_nIndex, uid);
				GameInfo.Save(false);
				CommonUI.instance.header.ItemSlot_Set( p_nIndex, uid);
				sender.Close();
			});
			dialog.Open();
		}
		else
		{
			// 詳細
			NItem item = GameInfo.instance.myInfo.items[ itemUid];
			// A filled slot opens the detail view of the item already in it.
			DialogItemDetail dialog = DialogItemDetail.CreateForItemBox( DialogItemDetail.eButtonType.BS, item, p_nIndex, null, 
			(dialog_,btag)=>{
				dialog_.Close(true,(dialog__)=>{
				});
			});
			dialog.Open();
		}
    }


	private void onChangeButtonDidPush( UIButtonTween p_Sender)
	{
		eMode nextMode;
		// Switches between the two modes. Leaving CatList ends both selections first so that no
		// slot stays highlighted.
		if( m_Mode == eMode.Helper)
		{
			nextMode = eMode.CatList;
		}
		else
		{
			m_PartyDraw.Select_End();
			m_CatListDraw.Select_End();
			nextMode = eMode.Helper;
		}
		StartCoroutine( Mode_Change_Exec( nextMode));
	}

	private void onCloseButtonDidPush( UIButtonTween p_Sender)
	{
		// The button's string value becomes the callback tag, for example eClose from the back
		// button.
		m_Del( this, p_Sender.stringValue);
	}

	IEnumerator Start()
	{
		// The party draw must be set up before the dialog opens, because its buttons are wired
		// here.
		yield return StartCoroutine( PartyDrawInit_Exec());
		while( !m_bOpened)
		{
			yield return 0;
		}
		// Failing the SP check only warns here; setup continues.
		if( !GameInfo.instance.myInfo.Party_SPCheck())
		{
			DialogHelper.InstantMessage( Localization.Get("dialog_battle_setting_no_sp"), (dialog,btag)=>{
				dialog.Close();
			}, null, null);
		}

		yield return StartCoroutine( Mode_Change_Exec( eMode.Helper));
		// An error reports eCancel but does not stop the coroutine, so the item slots below still
		// open.
		if( m_bError)
		{
			m_Del( this, eCancel);
		}

		CommonUI.instance.header.ItemSlot_Open( false, onHeaderItemButtonDidPush);
		CommonUI.instance.header.ItemSlot_Enable( false);
		CommonUI.instance.header.ItemSlot_PleaseEnable( true);
		yield return 0;
	}

	IEnumerator Mode_Change_Exec( eMode p_Mode)
	{
		// The mode changes before initialization finishes, so taps during the network wait already
		// follow the new mode.
		m_Mode = p_Mode;
		if( p_Mode == eMode.Helper)
		{
			if( !m_bHelperDrawInitilized)
			{
				yield return StartCoroutine( HelperDrawInit_Exec());
				m_bHelperDrawInitilized = true;
			}
			m_HelperDraw.gameObject.SetActive( true);
			m_CatListDraw.gameObject.SetActive( false);

			m_PartyDraw.ChangeButtonLabel_Set( "ui_button_tx039");
			m_PartyDraw.Select_End();

		}
		else
		{
			if( !m_bCatListDrawInitilized)
			{
				yield return StartCoroutine( CatListDrawInit_Exec());
				m_bCatListDrawInitilized = true;
			}
			m_CatListDraw.gameObject.SetActive( true);
			m_HelperDraw.gameObject.SetActive( false);

			m_PartyDraw.ChangeButtonLabel_Set( "ui_button_tx035");
			m_PartyDraw.Select_Start();

			// Entering CatList always starts with no slot selected.
			m_nSelectedParty = -1;
		}
	}

	void Update()
	{
	}
}
