/*
 * Shows a 5x5 bingo card whose opened cells come from a 25-bit flag word, read either from the
 * daily bingo state in GameInfo or, for an event type, from that event's bingo state. Init builds
 * one item for each cell whose bit is clear. A random pick (or an item press) runs Mekuri_Exec,
 * which records the cell, sets its bit, checks the column, row and diagonals through it and the
 * full card, plays effects and collects rewards keyed by bonus kind. BonusGet_Exec shows those
 * rewards in a DialogBingoBonus and calls m_Del with eClose once that dialog closes. Start waits
 * for the dialog to open, then either shows a message and closes or runs AlreadyCompleted_Exec,
 * depending on the day-changed flag and completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogBingo : Dialog
{
	#region Inspecter
	public UITexture pictureTex;
	public TANGUIScrollContainer container;
	public DialogBingoItem prefBingoItem;
	public GameObject prefMekuriAnim;
	public GameObject prefBingoAnim;
	public GameObject prefCompAnim;
	public UIButtonTween bingoButton;
	#endregion

	/// <summary>
	/// Bit i set means cell i has been opened; the cell sits at row i/5, column i%5. Only bits 0–24
	/// belong to the card.
	/// </summary>
	int m_nMekuriFlag;
	/// <summary>
	/// Read once in Init for the daily card and passed to every GameInfo.Bingo_Update, so the
	/// update uses the same moment as the read.
	/// </summary>
	long m_Now;
	/// <summary>
	/// Set from the stored bingo state, or forced true by the caller; Start treats false as "no
	/// turn allowed now".
	/// </summary>
	bool m_bDayChanged;
	/// <summary>
	/// Non-null selects the event bonus tables and event state everywhere in this class; null means
	/// the daily card.
	/// </summary>
	GameInfo.EventInfo m_EventInfo;
	NEvent.eType m_EventType;
	List<DialogBingoItem> m_MekuriList;

	const string eTAG = "DialogBingo";

	/// <summary>
	/// Hell events load a separate prefab, which must also carry a DialogBingo. The object stays
	/// inactive and Init runs before Start, so Start sees the loaded state.
	/// </summary>
	public static DialogBingo Create(bool p_bForceExec, Transform parent, NEvent.eType p_EventType, onDialogButtonDidPush del)
	{
		DialogBingo dialog = null;
		if( p_EventType == NEvent.eType.hell ) {
			dialog = ResourceManager.PrefabLoadAndInstantiate<DialogBingo>("Menu/DialogBingoEvent");
		}
		else {
			dialog = ResourceManager.PrefabLoadAndInstantiate<DialogBingo>("Menu/DialogBingo");
		}
		dialog.AttachParent(parent);
		dialog.gameObject.SetActive(false);
		dialog.Init(p_bForceExec, p_EventType, del);

		return dialog;
	}

	public void Init(bool p_bForceExec, NEvent.eType p_EventType, onDialogButtonDidPush p_Del)
	{
		m_Del = p_Del;

		//	定数
		const int c_PosX = -200;
		const int c_PosY = 200;
		const int c_PosXOffset = 100;
		const int c_PosYOffset = -100;
		const int c_LineItemCount = 5;

		m_EventInfo = null;
		m_EventType = NEvent.eType.Null;

		// If hasEvent finds nothing, m_EventInfo stays null and m_bDayChanged stays false, so
		// unless forced Start shows the day error message.
		if( p_EventType == NEvent.eType.Null ) {
			m_Now = GameUtils.UnixTime();	//	現在の時刻

			//	めくり情報を取得
			m_nMekuriFlag = GameInfo.instance.Bingo_Get(m_Now, out m_bDayChanged);
		}
		else {
			m_bDayChanged = false;
			NEvent ev = HotdogUtils.instance.hasEvent(p_EventType);
			if( ev != null ) {
				m_EventInfo = GameInfo.instance.EventInfoGet(ev.event_no);
				m_nMekuriFlag = m_EventInfo.Bingo_Get(out m_bDayChanged);
				m_EventType = p_EventType;
			}
		}
		// Forcing bypasses the day check, so Start does not take the error branch.
		if( p_bForceExec ) {
			m_bDayChanged = true;
		}

		int posX = c_PosX;
		int posY = c_PosY;

		m_MekuriList = new List<DialogBingoItem>();
		// Cells are placed left to right from (-200,200), 100 apart; after every fifth cell x
		// resets and y drops by 100. For example, i=7 is row 1, column 2, at (0,100). Opened cells
		// get no object but still advance the position, so the grid stays aligned.
		for( int i=0; i<25; i++ ) {
			if( (m_nMekuriFlag & (1 << i)) == 0 ) {
				DialogBingoItem item = GameObject.Instantiate(prefBingoItem) as DialogBingoItem;
				item.Init(i);

				//	押せないようにしておく
				item.button.enabled = false;

				m_MekuriList.Add(item);

				TANGUIUtil.DepthOffset(item.gameObject, 8);
				GameUtils.AttachChild(container.gameObject, item.gameObject, new Vector3(posX, posY, 0));
			}
			else {
				//	はずれ
			}
			posX += c_PosXOffset;
			if((i+1) % c_LineItemCount == 0) {
				posX = c_PosX;
				posY += c_PosYOffset;
			}
		}
	}

	public void onRandomButtonDidPush(UIButtonTween p_Sender)
	{
		// Random.Range with ints excludes the upper bound, so r is a valid list index.
		if( m_MekuriList != null && m_MekuriList.Count > 0 ) {
			int r = Random.Range(0, m_MekuriList.Count);
			this.StartCoroutine(Mekuri_Exec(m_MekuriList[r]));
		}
	}

	//	ボタンが押されたら
	void onItemDidPush(UIButtonTween p_Sender)
	{
		DialogBingoItem item = (DialogBingoItem)p_Sender.objValue;
		this.StartCoroutine(Mekuri_Exec(item));
	}

	//	めくり発生
	IEnumerator Mekuri_Exec(DialogBingoItem p_Item)
	{
		// Blocks touch input for the whole effect sequence; BonusGet_Exec turns it back on.
		TouchDisable.isDisable = true;

		//	めくり情報を更新
		if( m_EventInfo != null ) {
			m_EventInfo.Bingo_Update(p_Item.index);
		}
		else {
			GameInfo.instance.Bingo_Update(p_Item.index, m_Now);
		}
		// The bit is set before the checks below, so the line and completion checks include this
		// cell.
		m_nMekuriFlag |= (1 << (p_Item.index&31));

		//	ビンゴコンプリートチェック
		bool a_bCompleted = isCompleted();

		//	めくり演出
		Vector3 posBak = p_Item.transform.localPosition;
		// Single bit for this cell only, used to test whether a diagonal passes through it.
		int nMekuriFlag = (1 << p_Item.index);

		//
		//	ビンゴチェック
		//
		bool a_bV = true;
		// Column check covers bits col, col+5, …, col+20. For example, index 12 gives column 2 and
		// checks bits 2, 7, 12, 17 and 22. Both the column and the row always contain the new
		// cell.
		int pos = p_Item.index % 5;
		for( int i=0; i<5; i++ ) {
			if( (m_nMekuriFlag & (1 << (i*5+pos))) == 0 ) {
				//	未達成なので中断
				a_bV = false;
				break;
			}
		}
		bool a_bH = true;
		// Row start is index/5*5, so index 12 checks bits 10–14.
		pos = (p_Item.index / 5) * 5;
		for( int i=0; i<5; i++ ) {
			if( (m_nMekuriFlag & (1 << (pos+i))) == 0 ) {
				//	未達成なので中断
				a_bH = false;
				break;
			}
		}
		// Main diagonal is bits 0, 6, 12, 18, 24 (step 6).
		bool a_bL = true;
		pos = 0;
		for( int i=0; i<5; i++ ) {
			if( (m_nMekuriFlag & (1 << (pos))) == 0 ) {
				//	未達成なので中断
				a_bL = false;
				break;
			}
			pos += 6;
		}
		// A full diagonal counts only if the new cell lies on it, so a diagonal completed on an
		// earlier turn is not rewarded again.
		if( a_bL ) {
			a_bL = false;
			pos = 0;
			for( int i=0; i<5; i++ ) {
				if( nMekuriFlag == (1 << (pos)) ) {
					a_bL = true;
					break;
				}
				pos += 6;
			}
		}
		bool a_bR = true;
		// Anti-diagonal is bits 4, 8, 12, 16, 20 (step 4); cell 12 lies on both diagonals.
		pos = 4;
		for( int i=0; i<5; i++ ) {
			if( (m_nMekuriFlag & (1 << (pos))) == 0 ) {
				//	未達成なので中断
				a_bR = false;
				break;
			}
			pos += 4;
		}
		if( a_bR ) {
			a_bR = false;
			pos = 4;
			for( int i=0; i<5; i++ ) {
				if( nMekuriFlag == (1 << (pos)) ) {
					a_bR = true;
					break;
				}
				pos += 4;
			}
		}


		//	ボーナスリスト
		Dictionary<DialogBingoBonus.eKind, object> a_BonusItemList = new Dictionary<DialogBingoBonus.eKind, object>();

		//	こちらはめくったものに当選応じた
		a_BonusItemList.Add(DialogBingoBonus.eKind.Dairy, CreateBonusItem(p_Item.index));

		//	下記が成立していたらそのボーナスを追加する
		if( a_bV ) {
			a_BonusItemList.Add(DialogBingoBonus.eKind.BingoV, CreateAlignedBonusItem());
		}
		if( a_bH ) {
			a_BonusItemList.Add(DialogBingoBonus.eKind.BingoH, CreateAlignedBonusItem());
		}
		if( a_bL ) {
			a_BonusItemList.Add(DialogBingoBonus.eKind.BingoL, CreateAlignedBonusItem());
		}
		if( a_bR ) {
			a_BonusItemList.Add(DialogBingoBonus.eKind.BingoR, CreateAlignedBonusItem());
		}

		if( a_bCompleted ) {
			//	完成したのでボーナスを追加
			a_BonusItemList.Add(DialogBingoBonus.eKind.Complete, CreatePerfectBonusItem());
		}

		//	めくり演出
		FxDraw fx = FxDraw.Create(prefMekuriAnim, container.transform, posBak, 24);
		TANGUIUtil.DepthOffset(fx.gameObject, 12);

		//	フレーム後に見えなくする
		yield return 0;

		// Destroyed one frame after the flip effect starts, so the effect is drawn before the cell
		// disappears.
		GameObject.Destroy(p_Item.gameObject);

		//	1秒待つ
		yield return new WaitForSeconds(1.0f);

		//
		//	ビンゴ演出
		//
		bool a_bEff = false;
		// One bingo effect plays for each line, 1 s apart, followed by 1 s more. A full card means
		// the last cell's row is full, so a_bCompleted implies a_bH and the complete effect is
		// always reached inside this block.
		if( a_bV || a_bH || a_bL || a_bR ) {
			if( a_bV ) {
				FxDraw fxB = FxDraw.Create(prefBingoAnim, container.transform, Vector3.zero, 24);
				TANGUIUtil.DepthOffset(fxB.gameObject, 12);
				a_bEff = true;
			}
			if( a_bH ) {
				if( a_bEff ) {
					yield return new WaitForSeconds(1.0f);
				}
				a_bEff = true;
				FxDraw fxB = FxDraw.Create(prefBingoAnim, container.transform, Vector3.zero, 24);
				TANGUIUtil.DepthOffset(fxB.gameObject, 12);
			}
			if( a_bL ) {
				if( a_bEff ) {
					yield return new WaitForSeconds(1.0f);
				}
				a_bEff = true;
				FxDraw fxB = FxDraw.Create(prefBingoAnim, container.transform, Vector3.zero, 24);
				TANGUIUtil.DepthOffset(fxB.gameObject, 12);
			}
			if( a_bR ) {
				if( a_bEff ) {
					yield return new WaitForSeconds(1.0f);
				}
				a_bEff = true;
				FxDraw fxB = FxDraw.Create(prefBingoAnim, container.transform, Vector3.zero, 24);
				TANGUIUtil.DepthOffset(fxB.gameObject, 12);
			}

			if( a_bEff ) {
				yield return new WaitForSeconds(1.0f);
			}

			if( a_bCompleted ) {
				//	コンプリート演出
				FxDraw fxD = FxDraw.Create(prefCompAnim, container.transform, Vector3.zero, 24);
				TANGUIUtil.DepthOffset(fxD.gameObject, 12);
				yield return new WaitForSeconds(3.0f);
			}
		}

		int a_nBitCount = 0;
		// Counts opened cells across all 32 bits for analytics; only bits 0–24 are set by this
		// class.
		for( int i=0; i<32; i++ ) {
			if( (m_nMekuriFlag & (1 << i)) != 0 ) {
				a_nBitCount++;
			}
		}

		AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.BAR, AnalyzeHelper.eAction.BINGO, a_bCompleted ? "comp" : "notcomp", a_nBitCount);

		//	結果を表示する
		this.StartCoroutine(BonusGet_Exec(a_BonusItemList));
	}

	/// <summary>
	/// Daily-card path for a card Start finds already complete on a new day. It calls Bingo_Update
	/// with -1 and grants only the complete bonus.
	/// </summary>
	IEnumerator AlreadyCompleted_Exec()
	{
		TouchDisable.isDisable = true;

		GameInfo.instance.Bingo_Update(-1, m_Now);

		Dictionary<DialogBingoBonus.eKind, object> a_BonusItemList = new Dictionary<DialogBingoBonus.eKind, object>();
		a_BonusItemList.Add(DialogBingoBonus.eKind.Complete, CreatePerfectBonusItem());

		//	コンプリート演出
		FxDraw fxD = FxDraw.Create(prefCompAnim, transform, Vector3.zero, 24);
		TANGUIUtil.DepthOffset(fxD.gameObject, 12);
		yield return new WaitForSeconds(3.0f);

		//	結果を表示する
		this.StartCoroutine(BonusGet_Exec(a_BonusItemList));
	}

	//	ビンゴボーナス取得処理
	IEnumerator BonusGet_Exec(Dictionary<DialogBingoBonus.eKind, object> p_BonusItemList)
	{
		// Touch is turned back on here so the bonus dialog can be operated.
		TouchDisable.isDisable = false;
		bool a_bWait = true;
		// The bonus dialog's button closes it, and the close callback clears a_bWait, which
		// releases the loop below.
		DialogBingoBonus a_Dialog = DialogBingoBonus.Create(p_BonusItemList, m_EventInfo, null, (d, btag) => {
			d.Close(true, (d_) => {
				a_bWait = false;
			});
		});
		a_Dialog.Open();

		while(a_bWait)	yield return 0;

		//	結果画面を閉じる
		m_Del(this, eClose);

		//	ゲームインフォを再登録
		CommonUI.instance.header.DrawUpdate();
	}

	//	使用するアイテム/カットのリストを生成
	object CreateBonusItem_Common(BonusTable.Data p_Data)
	{
		// Type "CAT" produces a cat via CreateNCatKakera; any other type string becomes an NItem
		// of that type. The amount comes from LottoNum.
		string a_Type = p_Data.Type;
		int a_Num = p_Data.LottoNum();

		//	NCatを生成して返す
		if( a_Type == "CAT" ) {
			return HotdogUtils.CreateNCatKakera(p_Data.Name, a_Num, true);
		}

		//	NItemを生成して返す
		return HotdogUtils.CreateNItem(a_Type, p_Data.Name, a_Num, true);
	}

	//	1枠毎のボーナスを生成する
	object CreateBonusItem(int p_nIndex)
	{
		// The row index comes from the stored bingo state for this cell. The daily table is read
		// first and replaced by the event table when an event is active.
		int nBonusIndex = GameInfo.instance.Bingo_ItemIndexGet(p_nIndex);
		BonusTable.Data a_Data = def.instance.bonusTable.table[BonusTable.BINGO_DAY][nBonusIndex];
		if( m_EventInfo != null ) {
			nBonusIndex = m_EventInfo.Bingo_ItemIndexGet(p_nIndex);
			a_Data = def.instance.bonusTable.table[BonusTable.EVENT_BINGO_DAY][nBonusIndex];
		}

		return CreateBonusItem_Common(a_Data);
	}

	//	BINGO成立ボーナスアイテムを作る
	object CreateAlignedBonusItem()
	{
		List<BonusTable.Data> dataList = def.instance.bonusTable.table[BonusTable.BINGO_BINGO];
		if( m_EventInfo != null ) {
			dataList = def.instance.bonusTable.table[BonusTable.EVENT_BINGO_BINGO];
		}

		//	抽選してボーナスアイテムを取得する
		int a_Count = dataList.Count;
		// Uniform pick over the selected table, which must be non-empty.
		int r = UnityEngine.Random.Range(0, a_Count);
		BonusTable.Data a_Data = dataList[r];

		return CreateBonusItem_Common(a_Data);
	}

	//	全面成立ボーナスアイテムを作る
	object CreatePerfectBonusItem()
	{
		List<BonusTable.Data> dataList = def.instance.bonusTable.table[BonusTable.BINGO_COMPLETE];
		if( m_EventInfo != null ) {
			dataList = def.instance.bonusTable.table[BonusTable.EVENT_BINGO_COMPLETE];
		}

		//	抽選してボーナスアイテムを取得する
		int a_Count = dataList.Count;
		// Same uniform pick, from the complete-bonus tables.
		int r = UnityEngine.Random.Range(0, a_Count);
		BonusTable.Data a_Data = dataList[r];

		return CreateBonusItem_Common(a_Data);
	}

	//	ビンゴが完成したかチェックする
	bool isCompleted()
	{
		// Counts down from 25 for each set bit among 0–24, so the result is true only when all 25
		// cells are open.
		int nCompletedFragCount = 25;
		for( int i=0; i<25; i++ ) {
			if( (m_nMekuriFlag & (1 << i)) != 0 ) {
				nCompletedFragCount--;
			}
		}
		return nCompletedFragCount == 0;
	}

	IEnumerator Start()
	{
		//	ビンゴ画像を取得する
		HotdogResourceManager.BingoImage_LoadAsync(1, (tex) => {
			pictureTex.mainTexture = tex;
		});

		while (!m_bOpened) yield return 0;

		bool a_bCompleted = isCompleted();

		// New day and already complete: event cards show a message and close, daily cards grant
		// the complete bonus. New day and incomplete falls through, leaving the card for the
		// player.
		if( m_bDayChanged && a_bCompleted ) {
			if( m_EventInfo != null ) {
				//	コンプリート済み
				string a_Msg = Localization.Get("dialog_bingo_bonus_completed");
				DialogHelper.InstantMessage(a_Msg, (d, btag) => {
					//	閉じて終了
					d.Close();
					m_Del(this, eClose);
				});
			}
			else {
				//	めくりが成立していた
				this.StartCoroutine(AlreadyCompleted_Exec());
			}
		}
		else if(!m_bDayChanged) {
			//	不正だった
			string a_Msg = Localization.Get("dialog_bingo_error_day");
			// Event cards replace the day error with a next-bingo message built from GetNextBingo,
			// or with the completed message.
			if( m_EventInfo != null ) {
				if( !a_bCompleted ) {
					a_Msg = string.Format(Localization.Get("dialog_free_gacha_next_item_message"), m_EventInfo.GetNextBingo());
				}
				else {
					a_Msg = Localization.Get("dialog_bingo_bonus_completed");
				}
			}
			DialogHelper.InstantMessage(a_Msg, (d, btag) => {
				//	閉じて終了
				d.Close();
				m_Del(this, eClose);
			});
		}
	}
}
