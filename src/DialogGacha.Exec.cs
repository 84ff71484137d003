/*
 * Pays the gacha cost, draws the results and shows them as icons until the player confirms. The
 * payment type selects which balance is reduced. Each cat result plays its effect and waits for it
 * to end before the cat is added, while items are added at once. The player's data is saved once
 * after all results, and the list is redrawn when confirmation ends the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャダイアログ：抽選の実行
/// </summary>
public partial class DialogGacha
{
	/// <summary>
	/// 支払い → 抽選 → 獲得した猫・アイテムの表示。確認ボタンで一覧に戻る。
	/// </summary>
	private IEnumerator Gacha_Exec(GachaTable.Data a_Data, string p_PayType, string a_PayName, string a_nNum)
	{
		TADebug.Log(DialogGacha.eTAG, "Gacha_Exec " + a_Data.Name + " " + a_PayName + " " + a_nNum);
		int a_nNeedNum;
		// An unparsable count leaves a_nNeedNum at 0, so nothing is charged.
		int.TryParse(a_nNum, out a_nNeedNum);
		NMyInfo a_MyInfo = GameInfo.instance.myInfo;

		// 支払い
		switch (p_PayType)
		{
			case "COIN":	CommonUI.instance.header.Coin_Use(a_nNeedNum);		break;
			case "DIA":		CommonUI.instance.header.Dia_Use(a_nNeedNum);		break;
			// Takes the count from the paid diamonds alone.
			case "DIA_C":	CommonUI.instance.header.Dia_Add(0, -a_nNeedNum);	break;	// 有償ダイヤのみ
			case "GACHA_N":	a_MyInfo.GachaN_Use(a_nNeedNum);	break;
			case "GACHA_R":	a_MyInfo.GachaR_Use(a_nNeedNum);	break;
			case "GACHA_S":	a_MyInfo.GachaS_Use(a_nNeedNum);	break;
			case "POINT":	GameInfo.instance.EventInfoGet(m_nCurrentEventNo).PointUse(a_nNeedNum);	break;
			case "FREE":	GameInfo.instance.SetNextFreeGacha();	break;
		}
		GameInfo.instance.gachaExecCount++;

		// 抽選（連コンボ数だけ。ポイントのまとめ引きは支払った単位の数だけ）
		int a_nTimes = Mathf.Max(1, a_Data.Times) * (p_PayType == "POINT" ? a_nNeedNum / def.c_EventGachaPoint : 1);
		List<GachaRateTable.Data> a_Results = a_Data.rateTable.Lotto(a_nTimes, GameInfo.instance.Gacha_RateGet());
		Container_Clear();
		foreach (GachaRateTable.Data a_Rate in a_Results)
		{
			string a_Kind = a_Rate.TYPE.ToString();
			if (a_Kind == "CAT")
			{
				NCat a_NCat = a_MyInfo.CreateNCat(a_Rate.ITEM_ID, a_Rate.ITEM_RANK);
				CatIconDraw a_CatIcon = Instantiate(prefCatIconDraw);
				a_CatIcon.Set(a_NCat.charID, a_NCat.charRank, a_NCat.sp, a_NCat.isKakera);
				a_CatIcon.Button_Enable(a_NCat, onCatIconDidTouch);
				Container_Add(a_CatIcon.gameObject);

				bool a_bWait = true;
				MixEffect_Start(a_NCat, () => {
					a_bWait = false;
				});
				// Draws run one after another, because each cat waits for its effect to finish.
				while (a_bWait)
				{
					yield return 0;
				}
				// Added only after its effect has finished.
				a_MyInfo.Cat_Add(a_NCat);
			}
			else
			{
				NItem a_NItem = HotdogUtils.CreateNItem(a_Kind, a_Rate.ITEM_NAME, a_Rate.NUM, true);
				// A result that makes no item is skipped and gets no icon.
				if (a_NItem == null)
				{
					continue;
				}
				a_MyInfo.Item_Add(a_NItem);
				ItemIconDraw a_ItemIcon = Instantiate(prefItemIconDraw);
				a_ItemIcon.Init(a_NItem.itemID, a_NItem.num);
				a_ItemIcon.button.objValue = a_NItem;
				a_ItemIcon.button.onClickEventSet(this, "onIconDidTouch", "item");
				Container_Add(a_ItemIcon.gameObject);
			}
		}
		Container_Reposition();
		// One save covers all the draws.
		GameInfo.Save(true);
		CommonUI.instance.header.DrawUpdate();

		// 確認ボタンで一覧に戻る
		m_bConfirm = false;
		confirmButton.gameObject.SetActive(true);
		confirmButton.onClickEventSet(this, "onConfirmButtonDidPush", "confirm");
		// The results stay on screen until m_bConfirm turns true.
		while (!m_bConfirm)
		{
			yield return 0;
		}
		confirmButton.gameObject.SetActive(false);
		// Redraws the gacha list.
		DrawItemInit();
	}
}
