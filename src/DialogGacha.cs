/*
 * Shows a scrollable list of gacha entries and runs each purchase press through a balance check,
 * an optional top-up shop and a confirmation dialog before the draw coroutine starts. Start waits
 * for the dialog to open, fetches the gacha table from the network into the shared
 * def.instance.gachaTable, then DrawItemInit builds one DialogGachaItem per enabled entry and
 * wires its buttons back to onItemDidPush with the entry ID. onItemDidPush reads the pay type,
 * currency name, needed count and icon from the pressed button and either shows a shortage prompt
 * or goes on to Confirm, or to ConfirmQuiz for entries named with "クイズ". Update refreshes the
 * ticket labels every frame, and MixEffect_Exec plays a cat-get effect and message before running
 * its callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using obvitro.network;
using UnityEngine;

/// <summary>
/// ガチャダイアログ
/// </summary>
public partial class DialogGacha : Dialog
{
	public static string eTAG = "DialogGacha";

	/// <summary>
	/// Cloned once per enabled gacha entry each time DrawItemInit rebuilds the list.
	/// </summary>
	public DialogGachaItem prefDialogGachaItem;

	public CatIconDraw prefCatIconDraw;

	public ItemIconDraw prefItemIconDraw;

	/// <summary>
	/// Hidden in Start; pressing it only sets m_bConfirm through onConfirmButtonDidPush.
	/// </summary>
	public UIButtonTween confirmButton;

	public UIAtlas atlas;

	public UILabel itemTicketNumLabel;

	public UILabel itemTicketNameLabel;

	public UILabel catTicketNumLabel;

	public UILabel catTicketNameLabel;

	public UnityEngine.GameObject prefRareEffect;

	public UnityEngine.GameObject prefCatGetEffect;

	/// <summary>
	/// Cleared by Init and set true only by onConfirmButtonDidPush.
	/// </summary>
	private bool m_bConfirm;

	/// <summary>
	/// Last ticket count written to itemTicketNumLabel; Init sets it to -1 so the first
	/// TicketNumUpdate writes the label unless the count is itself -1.
	/// </summary>
	private int m_nItemTicketNum;

	private int m_nCatTicketNum;

	/// <summary>
	/// Event number of the active hell-type event, or 0 when there is none; DrawItemInit sets it,
	/// and the POINT check and each item's Init read it.
	/// </summary>
	private int m_nCurrentEventNo;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="parent"></param>
	/// <param name="del"></param>
	/// <returns></returns>
	public static DialogGacha Create(Transform parent, Dialog.onDialogButtonDidPush del)
	{
		DialogGacha dialogGacha = ResourceManager.PrefabLoadAndInstantiate<DialogGacha>("Menu/DialogGacha");
		dialogGacha.AttachParent(parent);
		// Kept inactive so Unity does not run Start before Init has stored the callback.
		dialogGacha.gameObject.SetActive(false);
		dialogGacha.Init(del);
		return dialogGacha;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="p_Del"></param>
	public void Init(Dialog.onDialogButtonDidPush p_Del)
	{
		this.del = p_Del;
		this.m_bConfirm = false;
		// The -1 sentinels make TicketNumUpdate treat the labels as stale.
		this.m_nItemTicketNum = -1;
		this.m_nCatTicketNum = -1;
	}

	/// <summary>
	/// アイテムボタンを押したとき
	/// </summary>
	/// <param name="p_Sender"></param>
	public void onItemDidPush(UIButtonTween p_Sender)
	{
		int a_nNeedNum;
		int gachaId = p_Sender.intValue;
		TADebug.Log(DialogGacha.eTAG, "onItemDidPush" + gachaId);
		GachaTable.Data data = def.instance.gachaTable.table[gachaId];
		string name = data.Name;
		// The button data holds four strings: slot 0 is the currency name shown to the player,
		// slot 1 the pay type code, slot 2 the needed count as text, slot 3 the icon sprite name.
		string payName = p_Sender.generalData.stringArrayValue[0];
		string paytype = p_Sender.generalData.stringArrayValue[1];
		string num_str = p_Sender.generalData.stringArrayValue[2];
		string iconName = p_Sender.generalData.stringArrayValue[3];
		// A count that fails to parse becomes 0, so every balance check below passes; for example
		// "abc" gives Coin_Get() < 0, which is false.
		int.TryParse(num_str, out a_nNeedNum);
		// Starts true, so a pay type matching no branch goes straight to purchase.
		bool bPayable = true;
		if (paytype == "COIN")
		{
			if (CommonUI.instance.header.Coin_Get() < a_nNeedNum)
			{
				bPayable = false;
				string message = Localization.Get("dialog_shop_item_notenough_coin");
				// Declining just closes the prompt. Accepting opens the coin shop, and when the
				// shop closes the coin balance is read again, so Confirm runs only if the purchase
				// covered the cost: need 300, had 100, bought up to 500, then Confirm.
				DialogHelper.InstantMessageYesNo(message, base.transform, delegate(Dialog dialog, string tag)
				{
					dialog.Close(true, delegate(Dialog dialog_)
					{
						if (tag == Dialog.eYes)
						{
							DialogShop dialogShop = DialogShop.Create(DialogShop.eKind.Coin, true, null, delegate(Dialog shop, string shopTag)
							{
								shop.Close(true, delegate(Dialog shop_)
								{
									if (CommonUI.instance.header.Coin_Get() >= a_nNeedNum)
									{
										Confirm(data, name, paytype, payName, num_str, iconName);
									}
								});
							});
							dialogShop.Open();
						}
					});
				});
			}
		}
		else if (paytype == "DIA" || paytype == "DIA_C")
		{
			int a_nDiaNum = CommonUI.instance.header.Dia_Get();
			// DIA_C compares against the paid dia count only, not the header's dia total.
			if (paytype == "DIA_C")
			{
				a_nDiaNum = GameInfo.instance.myInfo.nDiaPayed;
			}
			if (a_nDiaNum < a_nNeedNum)
			{
				bPayable = false;
				string message2 = string.Format(Localization.Get("dialog_shop_coin_notenough_dia"));
				// Built with a null parent and opened explicitly, unlike the coin prompt above.
				DialogHelper.Create(null, message2, Dialog.eType.YesNo, false, null, delegate(Dialog dialog, string btag)
				{
					dialog.Close(true, delegate(Dialog dialog_)
					{
						if (btag == Dialog.eYes)
						{
							DialogShop dialogShop2 = DialogShop.Create(DialogShop.eKind.Dia, true, null, delegate(Dialog shop, string shopTag)
							{
								shop.Close(true, delegate(Dialog shop_)
								{
									// Balance is re-read after the shop closes, using the same
									// paid-only rule for DIA_C.
									a_nDiaNum = CommonUI.instance.header.Dia_Get();
									if (paytype == "DIA_C")
									{
										a_nDiaNum = GameInfo.instance.myInfo.nDiaPayed;
									}
									if (a_nDiaNum >= a_nNeedNum)
									{
										Confirm(data, name, paytype, payName, num_str, iconName);
									}
								});
							});
							dialogShop2.Open();
						}
					});
				}).Open();
			}
		}
		else if (paytype == "GACHA_N")
		{
			// Ticket pay types compare against the matching ticket count; a shortage only shows a
			// message, with no shop.
			if (GameInfo.instance.myInfo.nGachaN < a_nNeedNum)
			{
				bPayable = false;
				string message3 = string.Format(Localization.Get("dialog_gacha_no_gacha_ticket"), payName);
				DialogHelper.InstantMessage(message3, delegate(Dialog dialog, string btag)
				{
					dialog.Close();
				}, null, null);
			}
		}
		else if (paytype == "GACHA_R")
		{
			if (GameInfo.instance.myInfo.nGachaR < a_nNeedNum)
			{
				bPayable = false;
				string message4 = string.Format(Localization.Get("dialog_gacha_no_gacha_ticket"), payName);
				DialogHelper.InstantMessage(message4, delegate(Dialog dialog, string btag)
				{
					dialog.Close();
				}, null, null);
			}
		}
		else if (paytype == "GACHA_S")
		{
			if (GameInfo.instance.myInfo.nGachaS < a_nNeedNum)
			{
				bPayable = false;
				string message5 = string.Format(Localization.Get("dialog_gacha_no_gacha_ticket"), payName);
				DialogHelper.InstantMessage(message5, delegate(Dialog dialog, string btag)
				{
					dialog.Close();
				}, null, null);
			}
		}
		else if (paytype == "FREE")
		{
			bPayable = true;
		}
		else if (paytype == "POINT" && GameInfo.instance.EventInfoGet(m_nCurrentEventNo).nPoint < a_nNeedNum)
		{
			bPayable = false;
			string message6 = string.Format(Localization.Get("dialog_gacha_no_gacha_ticket"), payName);
			DialogHelper.InstantMessage(message6, delegate(Dialog dialog, string btag)
			{
				dialog.Close();
			}, null, null);
		}
		// The shortage paths set this false and continue from their own callbacks, so this direct
		// purchase runs only when the balance already covered the cost.
		if (bPayable)
		{
			if (data.Name.StartsWith("クイズ"))
			{
				ConfirmQuiz(data);
			}
			else
			{
				Confirm(data, name, paytype, payName, num_str, iconName);
			}
		}
	}

	/// <summary>
	/// ダイヤクリスタル詳細
	/// </summary>
	/// <param name="p_Sender"></param>
	public void onDiaConfirmDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(DialogGacha.eTAG, "onDiaConfirmDidPush");
		DialogDiaConfirm dialogDiaConfirm = DialogDiaConfirm.Create(null, delegate(Dialog dialog, string btag)
		{
			dialog.Close();
		});
		dialogDiaConfirm.Open();
	}

	/// <summary>
	/// 確認ダイアログを表示
	/// </summary>
	/// <param name="a_Data"></param>
	/// <param name="a_GachaName"></param>
	/// <param name="p_PayType"></param>
	/// <param name="a_PayName"></param>
	/// <param name="a_nNum"></param>
	/// <param name="a_IconName"></param>
	private void Confirm(GachaTable.Data a_Data, string a_GachaName, string p_PayType, string a_PayName, string a_nNum, string a_IconName)
	{
		// A free draw whose cooldown has not passed shows the next free time and never reaches the
		// confirmation dialog.
		if (p_PayType == "FREE" && !GameInfo.instance.CheckFreeGacha())
		{
			string message = string.Format(Localization.Get("dialog_free_gacha_next_item_message"), GameInfo.instance.GetNextFreeGacha());
			Dialog okDialog = DialogHelper.Create(null, message, Dialog.eType.OK, false, null, delegate(Dialog dialog, string btag)
			{
				dialog.Close();
			}, null);
			okDialog.Open();
		}
		else
		{
			DialogGachaConfirm dialogGachaConfirm = DialogGachaConfirm.Create(a_GachaName, a_PayName, a_nNum, a_IconName, null, delegate(Dialog dialog, string btag)
			{
				dialog.Close(true, delegate(Dialog dialog_)
				{
					if (btag == Dialog.eYes)
					{
						// The draw starts only after the confirm dialog has finished closing and
						// only for the Yes tag.
						StartCoroutine(Gacha_Exec(a_Data, p_PayType, a_PayName, a_nNum));
					}
				});
			});
			dialogGachaConfirm.Open();
		}
	}

	/// <summary>
	/// クイズ確認
	/// </summary>
	/// <param name="a_Data"></param>
	private void ConfirmQuiz(GachaTable.Data a_Data)
	{
		// When Gacha_canQuiz is false the quiz is refused with a notice.
		if (!GameInfo.instance.Gacha_canQuiz())
		{
			string message = Localization.Get("dialog_gacha_already_play_quiz");
			Dialog okDialog = DialogHelper.Create(null, message, Dialog.eType.OK, false, null, delegate(Dialog dialog, string btag)
			{
				dialog.Close();
			}, null);
			okDialog.Open();
		}
		else if (GameInfo.instance.GachaQuiz_CorrentNum() == 0)
		{
			Dialog dialog2 = DialogHelper.CreateCustom("menu/DialogQuizConfirm", null, delegate(Dialog dialog, string btag)
			{
				dialog.Close(true, delegate(Dialog dialog_)
				{
					if (btag == Dialog.eYes)
					{
						StartCoroutine(Quiz_Exec(a_Data));
					}
				});
			});
			dialog2.Open();
		}
		else
		{
			StartCoroutine(Quiz_Exec(a_Data));
		}
	}

	/// <summary>
	/// クイズ
	/// </summary>
	/// <param name="a_Data"></param>
	/// <returns></returns>
	private IEnumerator Quiz_Exec(GachaTable.Data a_Data)
	{
		bool a_bWait = true;
		DialogQuiz a_Quiz = DialogQuiz.Create(null, delegate(Dialog dialog, string btag)
		{
			// Any tag other than eClose is parsed as an integer and passed to Gacha_RateUp; a
			// non-numeric tag gives 0.
			if (btag != Dialog.eClose)
			{
				int result;
				int.TryParse(btag, out result);
				GameInfo.instance.Gacha_RateUp(result);
			}
			dialog.Close(true, delegate(Dialog dialog_)
			{
				a_bWait = false;
			});
		});
		a_Quiz.Open();
		// Polls once per frame until the quiz dialog's close callback clears the flag.
		while (a_bWait)
		{
			yield return 0;
		}
		// The list is rebuilt after the quiz so the items are initialised again.
		DrawItemInit();
	}

	/// <summary>
	/// アイコン生成
	/// </summary>
	/// <param name="p_SpriteName"></param>
	/// <returns></returns>
	public UnityEngine.GameObject IconMake(string p_SpriteName)
	{
		UnityEngine.GameObject gameObject = new UnityEngine.GameObject();
		// A depth of int.MaxValue draws the sprite in front of its siblings in the same panel.
		UISprite uISprite = NGUITools.AddSprite(gameObject, atlas, p_SpriteName, 2147483647);
		uISprite.MakePixelPerfect();
		return gameObject;
	}

	/// <summary>
	/// 猫ドローアイコンを押したとき
	/// </summary>
	/// <param name="p_Draw"></param>
	/// <param name="p_Tag"></param>
	private void onCatIconDidTouch(CatIconDraw p_Draw, object p_Tag)
	{
		// p_Tag must be an NCat; any other type makes the cast throw.
		NCat ncat = (NCat)p_Tag;
		TADebug.Log(DialogGacha.eTAG, "onCatIconDidTouch " + ncat.charID);
		if (ncat.isKakera)
		{
			DialogKakeraDetail dialogKakeraDetail = DialogKakeraDetail.Create(DialogKakeraDetail.eInfoType.GACHA, ncat, false, null, delegate(Dialog dialog, string btag)
			{
				dialog.Close(true, delegate(Dialog dialog_)
				{
				});
			});
			dialogKakeraDetail.Open();
		}
		else
		{
			DialogCatDetail dialogCatDetail = DialogCatDetail.Create(DialogCatDetail.eInfoType.ResultCat, ncat, false, null, delegate(Dialog dialog, string btag)
			{
				dialog.Close(true, delegate(Dialog dialog_)
				{
				});
			});
			dialogCatDetail.Open();
		}
	}

	/// <summary>
	/// アイコンを押したとき
	/// </summary>
	/// <param name="p_Sender"></param>
	private void onIconDidTouch(UIButtonTween p_Sender)
	{
		TADebug.Log(DialogGacha.eTAG, "onIconDidTouch " + p_Sender.stringValue);
		// Only buttons tagged "item" open a detail dialog, and their objValue must be an NItem.
		if (p_Sender.stringValue == "item")
		{
			NItem nItem = (NItem)p_Sender.objValue;
			DialogItemDetail dialogItemDetail = DialogItemDetail.Create(DialogItemDetail.eButtonType.INFO, nItem.itemID, null, delegate(Dialog dialog, string btag)
			{
				dialog.Close(true, delegate(Dialog dialog_)
				{
				});
			});
			dialogItemDetail.Open();
		}
	}

	/// <summary>
	/// 確認を押したとき
	/// </summary>
	/// <param name="p_Sender"></param>
	public void onConfirmButtonDidPush(UIButtonTween p_Sender)
	{
		m_bConfirm = true;
	}

	/// <summary>
	/// 特定商取引法ボタンを押したとき
	/// </summary>
	/// <param name="p_Sender"></param>
	public void onTokuteiButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(DialogGacha.eTAG, "onTokteiButtonDidPush");
		GameUtils.OpenURL(def.c_TokuteiURL, true, false, null);
	}

	/// <summary>
	/// 購読者登録ボタンを押したとき
	/// </summary>
	/// <param name="p_Sender"></param>
	public void onKoudokuButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(DialogGacha.eTAG, "onKoudokuButtonDidPush");
		GameUtils.OpenURL(def.c_KoudokuURL, true, false, null);
	}

	/// <summary>
	/// 終了時に呼ばれる
	/// </summary>
	private void OnDestroy()
	{
	}

	/// <summary>
	/// 最初に呼ばれる
	/// </summary>
	private IEnumerator Start()
	{
		// Stretches the window to the full panel height before content is added.
		window.GetComponent<UIWidget>().height = (int)PanelManager.instance.height;
		confirmButton.gameObject.SetActive(false);
		Container_Clear();
		// Waits for m_bOpened before requesting data.
		while (!m_bOpened)
		{
			yield return 0;
		}
		bool a_bWait = true;
		// The callback replaces the shared gacha table and then releases the wait below, so
		// DrawItemInit sees the fetched data.
		TANetworkManager.instance.Get(TANetworkManager.instance.gacha_get(), delegate(Results results)
		{
			ResultGachaGet r = results.Get<ResultGachaGet>();
			def.instance.gachaTable.UpdateTable(r);
			a_bWait = false;
		}, true);
		while (a_bWait)
		{
			yield return 0;
		}
		DrawItemInit();
		itemTicketNameLabel.text = def.Keyword_Conv("%TICKET_GACHA_N%");
		catTicketNameLabel.text = def.Keyword_Conv("%TICKET_GACHA_R%");
		// Counted once per dialog instance, after the list has been requested.
		GameInfo.instance.gachaViewCount++;
	}

	/// <summary>
	/// アイテムドロー初期化
	/// </summary>
	private void DrawItemInit()
	{
		// Extra vertical gap between items; at 0 the items touch.
		int c_nInterval = 0;
		m_nCurrentEventNo = 0;
		NEvent nEvent = HotdogUtils.instance.hasEvent(NEvent.eType.hell);
		if (nEvent != null)
		{
			m_nCurrentEventNo = nEvent.event_no;
		}
		// Cleared before the async load so the old items go even if the bundle arrives later.
		Container_Clear();
		HotdogAssetBundleLoader.LoadAsync("gacha", delegate
		{
			UnityEngine.Vector3 v = new UnityEngine.Vector3(0f, 0f, 0f);
			// The iteration order of the table's values sets the top-to-bottom order of the list.
			foreach (GachaTable.Data value in def.instance.gachaTable.table.Values)
			{
				if (value.Enabled)
				{
					DialogGachaItem newItem = UnityEngine.Object.Instantiate(prefDialogGachaItem);
					newItem.name = "Gacha" + value.ID;
					newItem.Init(value, m_nCurrentEventNo);
					newItem.button.onClickEventSet(this, "onItemDidPush", "image", value.ID);
					newItem.buttonTicket.onClickEventSet(this, "onItemDidPush", "ticket", value.ID);
					newItem.buttonDiaCoin.onClickEventSet(this, "onItemDidPush", "diaCoin", value.ID);
					newItem.buttonEventPoint.onClickEventSet(this, "onItemDidPush", "eventPoint", value.ID);
					newItem.buttonDiaOnly.onClickEventSet(this, "onItemDidPush", "diaCoin", value.ID);
					newItem.buttonDiaConf.onClickEventSet(this, "onDiaConfirmDidPush", "diaConf", value.ID);
					Container_Add(newItem.gameObject);
					// Each item is centred half its height below the running cursor, then the
					// cursor moves down the other half. With heights 200 and 160 the first sits at
					// -100 and the second at -280, leaving v.y at -360. Integer division drops odd
					// remainders: a height of 201 moves the cursor 200.
					v.y -= (newItem.rootWidget.height + c_nInterval) / 2;
					newItem.transform.localPosition = v;
					v.y -= (newItem.rootWidget.height + c_nInterval) / 2;
				}
			}
			// Scroll position is reset only after every item is placed, then the bundle is
			// unloaded.
			scrollView.ResetPosition();
			HotdogAssetBundleLoader.Unload("gacha", true);
		});
	}

	/// <summary>
	/// チケット枚数更新
	/// </summary>
	private void TicketNumUpdate()
	{
		int nGachaN = GameInfo.instance.myInfo.GachaN_Get();
		int nGachaR = GameInfo.instance.myInfo.GachaR_Get();
		int nGachaS = GameInfo.instance.myInfo.GachaS_Get();
		// Labels are rewritten only when a count changes, not on every frame.
		if (nGachaN != m_nItemTicketNum)
		{
			itemTicketNumLabel.text = string.Format("x{0}", nGachaN);
			m_nItemTicketNum = nGachaN;
		}
		if (nGachaR != m_nCatTicketNum)
		{
			catTicketNumLabel.text = string.Format("x{0}", nGachaR);
			m_nCatTicketNum = nGachaR;
		}
	}

	/// <summary>
	/// ミックス猫獲得時エフェクト実行
	/// </summary>
	public void MixEffect_Start(NCat p_NCat, Action p_Callback)
	{
		StartCoroutine(MixEffect_Exec(p_NCat, p_Callback));
	}

	/// <summary>
	/// ミックス猫獲得時エフェクト
	/// </summary>
	/// <param name="p_NCat"></param>
	/// <param name="p_Callback"></param>
	/// <returns></returns>
	private IEnumerator MixEffect_Exec(NCat p_NCat, Action p_Callback)
	{
		// tableList is indexed by the cat's charID.
		CharTable.Data a_CharData = def.instance.catTable.tableList[p_NCat.charID];
		string a_Name = a_CharData.DispName;
		string a_Serif = a_CharData.TextGetCat;
		// Input is blocked while the effect plays and unblocked once the timed loop ends.
		TouchDisable.isDisable = true;
		FxDraw a_FX = FxDraw.Create(prefCatGetEffect, PanelManager.instance.alignmanHigh.alignCenter.transform, new UnityEngine.Vector3(0f, 0f, 0f), 24);
		Transform a_Obj1 = GameUtils.FindChildRecursive(a_FX.transform, "Null_01");
		Transform a_Obj2 = GameUtils.FindChildRecursive(a_FX.transform, "Null_02");
		UnityEngine.GameObject a_FullImage = new UnityEngine.GameObject();
		UITexture a_FullTex = a_FullImage.AddComponent<UITexture>();
		GameUtils.AttachChild(a_Obj2.gameObject, a_FullImage);
		// The texture loads asynchronously and may arrive after a skip; a null texture is assigned
		// without resizing.
		HotdogResourceManager.CatImageTrim_LoadAsync(p_NCat.charID, p_NCat.charRank, p_NCat.isKakera, delegate(Texture2D tex, Rect trim)
		{
			a_FullTex.mainTexture = tex;
			if (tex != null)
			{
				a_FullTex.MakePixelPerfect();
				a_FullTex.MarkAsChanged();
			}
		});
		// Runs for up to 8 seconds; a touch or left-click skips only once 1 second has passed,
		// about 60 frames at 60 fps.
		for (float a_RemainTime = 8f; a_RemainTime >= 0f; a_RemainTime -= UnityEngine.Time.deltaTime)
		{
			if (a_RemainTime <= 7f && ((UnityEngine.Input.touchCount > 0) || UnityEngine.Input.GetMouseButton(0)))
			{
				a_FX.AnimState_Set("Root", "skip");
				break;
			}
			yield return 0;
		}
		TouchDisable.isDisable = false;
		bool a_bWait = true;
		// After the effect, a message dialog is shown, and the effect is destroyed and the
		// callback run only once that dialog has closed.
		DialogIconMessage a_Dialog = DialogIconMessage.CreateForCatGet(p_NCat.charID, p_NCat.charRank, p_NCat.sp, p_NCat.isKakera, a_Name, a_Serif, null, delegate(Dialog dialog, string btag)
		{
			dialog.Close(true, delegate(Dialog dialog_)
			{
				a_bWait = false;
			});
		});
		a_Dialog.Open();
		while (a_bWait)
		{
			yield return 0;
		}
		UnityEngine.Object.Destroy(a_FX.gameObject);
		p_Callback();
	}

	/// <summary>
	/// 毎フレーム呼ばれる
	/// </summary>
	private void Update()
	{
		// Runs every frame, but labels change only when counts differ.
		TicketNumUpdate();
	}
}
