/*
 * Shows the achievement list dialog. On start it fetches the achievement list and the user's
 * progress in one request, builds one DialogAchievementItem for each achievement that may be
 * shown, sorts the items and adds them to the dialog's container. Pressing an item's button sends
 * a claim request. On success the item is redrawn as received, the reward is added to the local
 * player info, an analytics event is sent and a message appears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using obvitro.network;
using System;

public class DialogAchievement : Dialog {
	/////////////////////////////////////////////////////
	// instance
	public static string eTAG = "DialogAchievement";
	
	/// <summary>
	/// Loads the prefab, attaches it to the parent and leaves it inactive. Init sets m_bWaitOpen,
	/// so the dialog does not open until Start has fetched and drawn the list.
	/// </summary>
	public static DialogAchievement Create(UnityEngine.Transform parent, onDialogButtonDidPush del)  {
		DialogAchievement instance = ResourceManager.PrefabLoadAndInstantiate<DialogAchievement>(
			"Menu/DialogAchievement");
		
		//BasePositionからのオフセットを加味したtransformになっていると思われるのでここで初期化
		instance.AttachParent(parent);
		instance.gameObject.SetActive(false);
		
		instance.Init(del);

		return instance;
	}

	/////////////////////////////////////////////////////
	// prefab
	public DialogAchievementItem prefDialogAchievementItem;
	
	// Use this for initialization
	public void Init(onDialogButtonDidPush p_Del)
	{
		//コールバック
		this.del = p_Del;


		m_bWaitOpen = true;
	}

	////////////////////////////////////////////////////

	public void onItemDidPush(UIButtonTween p_Sender)
	{
		int a_No = p_Sender.intValue;

		TADebug.Log(eTAG, "onItemDidPush"+a_No);
	}

	/////////////////////////////////////////////////////

	List<NAchievementUser> m_UserAchievementList;

	IEnumerator Start () {
		/////////////////////////////////////////////////////
		// ベース
		base.Start();
		
		bool a_bWait = true;
		Results a_Results = null;
		a_bWait = true;
		// Both requests go out in one Get. The callback keeps the results only on status 200, but
		// it always clears a_bWait, so the loop below also ends on failure, leaving a_Results
		// null.
		TANetworkManager.instance.Get(TANetworkManager.instance.achievement_get(),
			TANetworkManager.instance.achievement_user_get(),
			delegate (Results results) {
				TADebug.Log(eTAG, "HelperDrawInit_Exec Res = " +results.resCode);
				if(results.resCode == 200){
					a_Results = results;
				}
				a_bWait = false;
			}
		);
		while(a_bWait)	yield return 0;
		// A failed fetch reports eCancel through m_Del and stops before anything is drawn or
		// opened.
		if(a_Results == null){
			// キャンセル
			m_Del(this, eCancel);
			yield break;
		}

		InitDraw(a_Results);
		
		m_bWaitOpen = false;
		while(!m_bOpened)	yield return 0;
	}

	private void InitDraw(Results p_Results)
	{
		ResultAchievementGet r = p_Results.Get<ResultAchievementGet>();
		List<NAchievement> a_AList = r.achievements;
		
		ResultAchievementUserGet ru = p_Results.Get<ResultAchievementUserGet>();
		List<NAchievementUser> a_UAList = ru.user_achievements;

		List<DialogAchievementItem> a_AIList = new List<DialogAchievementItem>();
		int[] a_EventAchivementNoTable = {
			def.c_EventIANAchivementNo, 
			def.c_EventHellAchivementNo,
		};
		bool a_bEventIAN = HotdogUtils.instance.hasEvent(NEvent.eType.ichi_naru) != null?true:false;
		bool a_bEventHell = HotdogUtils.instance.hasEvent(NEvent.eType.hell) != null?true:false;

		Container_Clear();
		
		foreach(NAchievement a in a_AList){
			/////////////////////
			if(a.depend_uid0 != 0){
				// A dependency uid of zero means there is none. Otherwise the achievement is
				// skipped unless DependCheck passes, and both depend_uid0 and depend_uid1 must
				// pass.
				if(!ru.DependCheck(a.depend_uid0)){
					// 依存先がクリアしてないので表示しない
					continue;
				}
			}
			if(a.depend_uid1 != 0){
				if(!ru.DependCheck(a.depend_uid1)){
					// 依存先がクリアしてないので表示しない
					continue;
				}
			}
			
			/////////////////////
			NAchievementUser ua = ru.AchievementUserGet(a.uid);
			
			/////////////////////
			// 期間外の実績は
			if(!a_bEventIAN && a.uid == def.c_EventIANAchivementNo){
				// 一番成長イベントの実績だったので期間外なので表示しない
				bool a_bShow = (ua != null && ua.clear_date >0 && (!(ua.got_date > 0)));
				// Outside its event period, an event achievement stays listed only while it is
				// cleared but not yet received. For example, clear_date > 0 with got_date 0 shows
				// it so the reward can still be claimed, while got_date > 0 hides it.
				if(!a_bShow)	continue;
			}
			/////////////////////
			if(!a_bEventHell && a.uid == def.c_EventHellAchivementNo){
				// 絆イベントの実績だったので期間外なので表示しない
				bool a_bShow = (ua != null && ua.clear_date >0 && (!(ua.got_date > 0)));
				if(!a_bShow)	continue;
			}
			/////////////////////
			DialogAchievementItem a_item = Instantiate(prefDialogAchievementItem) as DialogAchievementItem;
			a_item.Init(a, ua);
			// The item is passed with the button, and onAcceptButtonDidPush casts objValue back to
			// it to learn which row was pressed.
			a_item.button.onClickEventSet(this, "onAcceptButtonDidPush", "accept", a_item);
			TANGUIUtil.DepthOffset(a_item.gameObject, 4);
			a_AIList.Add(a_item);
		}

		//------------------------------
		// ソート
		a_AIList.Sort((DialogAchievementItem a, DialogAchievementItem b) => {
			// Each item gets a rank: -1 if cleared but not received, 0 if not cleared or with no
			// user record, 1 if received. Ascending order puts claimable rows first and received
			// rows last. For example, a claimable a against a received b gives -1 - 1 = -2, so a
			// comes first.
			int aa = 0;
			if(a.achievementUser != null && a.achievementUser.clear_date > 0){
				if(a.achievementUser.got_date <= 0) {
					aa = -1;
				}else{
					aa = 1;
				}
			}
			int ba = 0;
			if(b.achievementUser != null && b.achievementUser.clear_date > 0){
				if(b.achievementUser.got_date <= 0){
					ba = -1;
				}else{
					ba = 1;
				}
			}
			// Within the same rank, the tutorial-completion achievement comes first, then the
			// event achievements, then the rest by ascending uid.
			if(aa == ba){
				bool a_bTutoA = a.achievement.uid == def.c_TutoCompAchievementNo;
				bool a_bTutoB = b.achievement.uid == def.c_TutoCompAchievementNo;
				if(a_bTutoA != a_bTutoB)	return a_bTutoA ? -1 : 1;
				// イベント居た場合
				bool a_bEventA = System.Array.IndexOf(a_EventAchivementNoTable, (int)a.achievement.uid) != -1;
				bool a_bEventB = System.Array.IndexOf(a_EventAchivementNoTable, (int)b.achievement.uid) != -1;
				if(a_bEventA != a_bEventB)	return a_bEventA ? -1 : 1;
				return (int)(a.achievement.uid - b.achievement.uid);
			}else{
				return aa - ba;
			}
		});

		//------------------------------
		foreach(DialogAchievementItem item in a_AIList){
			Container_Add(item.gameObject);
		}
		Container_Reposition();
		
		a_AIList = null;
	}

	private void onAcceptButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onAcceptButtonDidPush " + p_Sender.objValue);
		// 受け取り通信
		DialogAchievementItem p_Item = (DialogAchievementItem)p_Sender.objValue;
		StartCoroutine(Accept_Exec(p_Item));
	}

	/// <summary>
	/// Uses p_Item.achievementUser.uid, so it expects an item that has a user record.
	/// </summary>
	private IEnumerator Accept_Exec(DialogAchievementItem p_Item)
	{
		// 受け取り通信
		// 取得処理

		long a_UID = p_Item.achievementUser.uid;
		// 受け取り通信
		Results a_Results = null;
		bool a_bWait = true;
		TANetworkManager.instance.Get(TANetworkManager.instance.achievement_user_got(a_UID),
					delegate (Results results) {
						TADebug.Log(eTAG, "Accept_Exec Res = " +results.resCode);
						if(results.resCode == 200){
							a_Results = results;
						}
						a_bWait = false;
					}
		);
		while(a_bWait)	yield return 0;

		// A non-200 response ends the coroutine here and leaves the item and the player data
		// unchanged.
		if(a_Results == null)	yield break;
		
		ResultAchievementUserGot a_UG = a_Results.Get<ResultAchievementUserGot>();

		//------------------
		p_Item.achievementUser.got_date = a_UG.got_date;
		// Storing the server's got_date before ReInit makes the row redraw as received, which
		// hides its button and shows the got mark.
		p_Item.ReInit();

		// Only one of NItem or NCat is set, depending on the reward type. Each is added to the
		// local player info and logged by its table name.
		if(p_Item.NItem != null){
			GameInfo.instance.myInfo.Item_Add(p_Item.NItem);
			ItemTable.Data a_ItemData = def.instance.itemTable.table[p_Item.NItem.itemID];
			// 分析
			AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.BAR
												, AnalyzeHelper.eAction.ACHIEVEMENT
												, a_ItemData.Name
												, p_Item.NItem.num);
		}
		if(p_Item.NCat != null){
			GameInfo.instance.myInfo.Cat_Add(p_Item.NCat);
			CharTable.Data a_CatInfo = def.instance.catTable.tableList[p_Item.NCat.charID];
			// 分析
			AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.BAR
												, AnalyzeHelper.eAction.ACHIEVEMENT
												, a_CatInfo.Name
												, 1);
		}
		CommonUI.instance.header.DrawUpdate();
		//------------------
		//------------------
		// 実績開放コマンド
		HotdogUtils.instance.Achievement_UnlockCmd(p_Item.achievement.unlock_cmd);
		//------------------
		// 成功メッセージ
		string a_Msg = Localization.Get("dialog_achievement_got_success");
		DialogHelper.InstantMessage(
			a_Msg,
			(Dialog.onDialogButtonDidPush)null,
			null,
			null);
		
		yield return 0;
	}

	private void onItemButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onItemButtonDidPush "+p_Sender.intValue);
	}
	
	
	// Update is called once per frame
	void Update () {
	}
}
