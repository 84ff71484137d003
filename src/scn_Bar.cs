/*
 * Drives the bar menu scene. Start is a coroutine that waits for common scene setup and the
 * background, then builds buttons from the c_Prefs layout table and shows each one only when its
 * feature is enabled; some features are unlocked from scenario progress on map 1. It then either
 * auto-starts a pending tutorial script, or, when Login_Check is false, fetches update flags and
 * the event list to show badges. Event buttons and banners come from an asset bundle that is
 * loaded only while they are set up. All button clicks reach onButtonDidPush, keyed by the string
 * value given to onClickEventSet, and m_bInitialized blocks the update callbacks until Start
 * finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using obvitro.network;

public class scn_Bar : SceneBase
{
    /// <summary>
    /// Position and size of the draggable debug window that OnGUITest and OnGUITestWindow draw.
    /// </summary>
    private Rect m_TestWinRect = new Rect(0f, 80f, 340, 580);
    private Vector2 m_TestScrollPos = new Vector2(0, 0);
    private float m_DbgTimeScale = 1.0f;
    private float m_DbgTimeScaleLast = 1.0f;
	/// <summary>
	/// Used as the TADebug log tag and when the debug GUI delegate is registered; the Dump button
	/// also looks up a GameObject by this name.
	/// </summary>
	private const string eTAG = "scn_Bar";

    private PrefInstantiater m_Instantiator;

	// マップ開始ボタン
	private UIButtonTween m_MapButton;
	// 選挙ボタン
	private UIButtonTween m_VoteButton;
	// 実績ボタン
	private UIButtonTween m_AchieveButton;
	// ビンゴボタン
	private UIButtonTween m_BingoButton;
	// プレゼントボタン
	private UIButtonTween m_PresentButton;
	// WelcomeBonusボタン
	private UIButtonTween m_WelcomeButton;

	/// <summary>
	/// Counts the auto-positioned event buttons placed so far. SetEventButton derives each button's
	/// slot from it and then increments it, and Start resets it to 0 before the event loop.
	/// </summary>
	private int m_EventButtonCount;

	//==========================================================================
    private static PrefInstantiater.Layout[] c_Prefs = {
        new PrefInstantiater.Layout(
             "RoomButton",
             "Bar/RoomButton",
             false,
             0,
             PanelManager.eLayer.Mid,
             AlignManager.eAlign.Top,
             new Vector3(240.0f, -180.0f, 0.0f)
                               ),
        new PrefInstantiater.Layout(
             "VoteButton",
             "Bar/VoteButton",
             false,
             0,
             PanelManager.eLayer.Mid,
             AlignManager.eAlign.Top,
			 new Vector3(-240.0f, -180.0f, 0.0f)
                               ),
        new PrefInstantiater.Layout(
             "AchieveButton",
             "Bar/AchieveButton",
             false,
             0,
             PanelManager.eLayer.Mid,
             AlignManager.eAlign.Top,
			 new Vector3(-240.0f, -300.0f, 0.0f)
                               ),
        new PrefInstantiater.Layout(
             "BingoButton",
             "Bar/BingoButton",
             false,
             0,
             PanelManager.eLayer.Mid,
             AlignManager.eAlign.Top,
			 new Vector3(240.0f, -300.0f, 0.0f)
                               ),
        new PrefInstantiater.Layout(
             "PresentButton",
             "Bar/PresentButton",
             false,
             0,
             PanelManager.eLayer.Mid,
             AlignManager.eAlign.Top,
			 new Vector3(-240.0f, -420.0f, 0.0f)
                               ),
        new PrefInstantiater.Layout(
            "WelcomeButton",
            "Bar/WelcomeButton",
            false,
            0,
            PanelManager.eLayer.Mid,
            AlignManager.eAlign.Top,
            new Vector3(240.0f, -420.0f, 0.0f)
                              ),
        new PrefInstantiater.Layout(
            "EventCoinButton",
            "Map/ToEventCoinButton",
            false,
            0,
            PanelManager.eLayer.Mid,
            AlignManager.eAlign.Top,
            new Vector3(-240.0f, -540.0f, 0.0f)
                              ),
        new PrefInstantiater.Layout(
            "EventBingoButton",
            "Map/ToEventBanner",
            false,
            0,
            PanelManager.eLayer.Mid,
            AlignManager.eAlign.Top,
            new Vector3(-240.0f, -540.0f, 0.0f)
                              ),
        new PrefInstantiater.Layout(
            "EventDescButton",
            "Map/ToEventBanner",
            false,
            0,
            PanelManager.eLayer.Mid,
            AlignManager.eAlign.Top,
            new Vector3(0f, -920.0f, 0.0f)
                              )
    };

    //==========================================================================
    void Awake()
    {
        // OnDestroy removes a new delegate built from the same instance method, which is equal to
        // this one under delegate equality.
        TADebug.GUIDrawDelegateAppend(eTAG, new TADebug.guiDrawDelegate(OnGUITest));
    }

    //--------------------------------------------------------------------------
    void OnDestroy()
    {
        TADebug.Log(eTAG, "OnDestroy");
        TADebug.GUIDrawDelegateRemove(new TADebug.guiDrawDelegate(OnGUITest));
    }

    //--------------------------------------------------------------------------
    IEnumerator Start()
    {
        // Each asynchronous step follows the same pattern: the callback clears bWait and the
        // coroutine yields one frame at a time until it does, so the steps run strictly in order.
        bool bWait = true;
		def.CommonInit(defSystem.Scene.BAR, () => { bWait = false; });
        while (bWait == true) { yield return 0; }

        bWait = true;
		MenuBg.instance.Set(MenuBg.eType.Bar, 0.0f, (tex, tag) => {bWait = false;});
        while (bWait == true) { yield return 0; }

        // Prefabの生成.
        m_Instantiator = PrefInstantiater.Create();
        // Build creates every layout in c_Prefs. The Get calls below look objects up by each
        // layout's first string, so those keys must match.
        m_Instantiator.Build(c_Prefs);

		// マップ開始
		m_MapButton = m_Instantiator.Get<UIButtonTween>("RoomButton");
		m_MapButton.onClickEventSet(this, "onButtonDidPush", "RoomButton");
		// Every button starts hidden, and the feature checks below turn on only those that apply.
		m_MapButton.gameObject.SetActive(false);

		// 選挙
		m_VoteButton = m_Instantiator.Get<UIButtonTween>("VoteButton");
		m_VoteButton.onClickEventSet(this, "onButtonDidPush", "VoteButton");
		m_VoteButton.gameObject.SetActive(false);

		// 実績
		m_AchieveButton = m_Instantiator.Get<UIButtonTween>("AchieveButton");
		m_AchieveButton.onClickEventSet(this, "onButtonDidPush", "AchieveButton");
		m_AchieveButton.gameObject.SetActive(false);

		// ビンゴ
		m_BingoButton = m_Instantiator.Get<UIButtonTween>("BingoButton");
		m_BingoButton.onClickEventSet(this, "onButtonDidPush", "BingoButton");
		m_BingoButton.gameObject.SetActive(false);

		// プレゼントボックス
		m_PresentButton = m_Instantiator.Get<UIButtonTween>("PresentButton");
		m_PresentButton.onClickEventSet(this, "onButtonDidPush", "PresentButton");
		m_PresentButton.gameObject.SetActive(false);

		// WelcomeBonus
		m_WelcomeButton = m_Instantiator.Get<UIButtonTween>("WelcomeButton");
		m_WelcomeButton.onClickEventSet(this, "onButtonDidPush", "WelcomeButton");
		m_WelcomeButton.gameObject.SetActive(false);

		//-----------------------------------------------------------------

		// ヘッダ設定
		CommonUI.instance.header.Open(false);
		// The header shows the dia/coin button but no item slot, and the footer is opened as well.
		CommonUI.instance.header.DiaCoinButton_Enable(true);
		CommonUI.instance.header.ItemSlot_Enable(false);
		CommonUI.instance.header.ItemSlot_Close(false);
		CommonUI.instance.header.ItemSlot_PleaseEnable(false);
		CommonUI.instance.footer.Open(true, false);

		// --------------------------------------------
		// 遊びに来たボタンの表示は必ず表示する.
		m_MapButton.gameObject.SetActive(true);

		// 投票
		if (GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.Election) == true)
		{
			m_VoteButton.gameObject.SetActive(true);
		}
		else if (TutoHelper.instance.isCompleted(TutoHelper.eTuto.t099) == true)
		{
			// This branch runs when Election is not yet enabled but tutorial t099 is complete.
			// nNowScenario becomes the highest Senario among the cleared, non-event areas of map
			// 1.
			int nMapNo = 1;
			int nNowScenario = 0;
			{
				// マップ情報の取得
				MapTable mapData = GameInfo.instance.currentMapData;
				// The cached map data is reused only when it belongs to map 1; otherwise map 1's
				// table is created.
				if ((mapData == null) || (GameInfo.instance.currentMapNo != nMapNo))
				{
					mapData = MapTable.Create(nMapNo);
				}
				// シナリオ番号を設定
				foreach (MapTable.AreaData a in mapData.areaList)
				{
					MapTable.eAREASTAT stat = GameInfo.instance.myInfo.AreaOpenInfo_Get(nMapNo, a.ID);
					if (stat == MapTable.eAREASTAT.CLEARED)
					{
						if ((nNowScenario < a.Senario) && (a.Event == false))
						{
							nNowScenario = a.Senario;
						}
					}
				}
			}

			// The thresholds are cumulative: a highest cleared scenario of 9 enables Election and
			// BattleFever but not ItemMix or BattleHelper. Of these four features, only Election
			// turns on a button here.
			if (nNowScenario >= 6) 
			{
				GameInfo.instance.myInfo.Feauture_Enable(NMyInfo.eFeauture.Election);
				m_VoteButton.gameObject.SetActive(true);
			}
			if (nNowScenario >= 8) 
			{
				GameInfo.instance.myInfo.Feauture_Enable(NMyInfo.eFeauture.BattleFever);
			}
			if (nNowScenario >= 10) 
			{
				GameInfo.instance.myInfo.Feauture_Enable(NMyInfo.eFeauture.ItemMix);
			}
			if (nNowScenario >= 12) 
			{
				GameInfo.instance.myInfo.Feauture_Enable(NMyInfo.eFeauture.BattleHelper);
			}
		}
		if (GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.Achievement) == true)
		{
			m_AchieveButton.gameObject.SetActive(true);	
		}
		if (GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.Bingo) == true) {
			m_BingoButton.gameObject.SetActive (true);

			// Bingoの通知バッヂを表示するか調べる.
			long now = GameUtils.UnixTime ();
			bool bDayChanged;
			// The bingo button gets its notification badge only when Bingo_Get sets bDayChanged to
			// true for the current time.
			GameInfo.instance.Bingo_Get (now, out bDayChanged);
			if (bDayChanged == true) {
				m_BingoButton.BroadcastMessage ("BadgeDisp");
			}
		}
		if (GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.Present) == true) 
		{
			m_PresentButton.gameObject.SetActive (true);	
		}
		// Holds bAvailable from the welcome check so the welcome badge can be shown at the end of
		// Start, after the event buttons are placed.
		bool bWelcomeButtonUpdated = false;
		if (GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.WelcomeBonus) == true)
		{
			int nDays;
			bool bAvailable;
			if (HotdogUtils.instance.WelcomeBonus_isEffect(false, out nDays, out bAvailable) == true) {
				m_WelcomeButton.gameObject.SetActive(true);
				bWelcomeButtonUpdated = bAvailable;
			}
		}

		// チュートリアル関係.
		TutoHelper.eTuto autoStartTutorial = TutoHelper.eTuto.Dummy;

		// At most one tutorial is handled per visit, checked in the order t011, t010, t017. A
		// pending t011 is only marked complete, so neither t010 nor t017 starts on that visit.
		if (TutoHelper.instance.needTutorial(TutoHelper.eTuto.t011) == true) 
		{
			// 通知チュートリアル終わったことにしてチュートリアル開始.
			TutoHelper.instance.Completed(TutoHelper.eTuto.t011);
		} 
		else if (TutoHelper.instance.needTutorial(TutoHelper.eTuto.t010) == true) 
		{
			autoStartTutorial = TutoHelper.eTuto.t010;
		} 
		else if (TutoHelper.instance.needTutorial(TutoHelper.eTuto.t017) == true) 
		{
			autoStartTutorial = TutoHelper.eTuto.t017;
		}

		// TutoHelperで未完了確定のチュートリアルが（一度も）実行されようとしているなら、
		// ※選挙やガチャのチュートリアルは、遷移のたびに未完了判定になるため
		//   これらを再び開始してしまうと、シナリオを2回みたことになってしまう.
		bool achiveTry = false;
		// When a tutorial script runs, the update check and the achievement checks after setup are
		// skipped. The script's finish callback stops the script, and onScriptCommandCallback lets
		// it drive this scene's buttons.
		if (autoStartTutorial != TutoHelper.eTuto.Dummy) 
		{
			achiveTry = false;
			HotdogUtils.instance.TutorialScript_Exec (
				autoStartTutorial,
				(stat) => {
					HotdogUtils.instance.ScriptStop();
				},
				onScriptCommandCallback,
				PanelManager.instance.alignmanScript);
		}
		else if (HotdogUtils.instance.Login_Check() == false)
		{
			// チュートリアルもなかったし.
			// 更新反応を取得する.
			achiveTry = true;
			// One request fetches two results. The update flags set badges on the present,
			// achievement and vote buttons, and the event list is stored only when the response
			// code is 200.
			TANetworkManager.instance.Get ( TANetworkManager.instance.bar_someupdate_check() ,  TANetworkManager.instance.event_get(), (Results results) => {
				// 新UIの案内.
				ResultBarSomeUpdateCheckGet p = results.Get<ResultBarSomeUpdateCheckGet> ();
				if (p.is_update_present > 0) {
					m_PresentButton.BroadcastMessage ("BadgeDisp", SendMessageOptions.DontRequireReceiver);
				}
				if (p.is_update_achievement > 0) {
					m_AchieveButton.BroadcastMessage ("BadgeDisp", SendMessageOptions.DontRequireReceiver);
				}
				if (p.is_update_election > 0) {
					m_VoteButton.BroadcastMessage ("BadgeDisp", SendMessageOptions.DontRequireReceiver);
				}

				if ( results.resCode == 200 ) 
				{
					ResultEventGet b = results.Get<ResultEventGet> ();
					GameInfo.instance.currentEventList = b.events;
				}

			}, true);
		}

		// ---------------------------------------------
		// イベントボタンの表示.
		// イベント種別ごとに異なるアセットバンドル
		string [] assetBundles = new string[] {
			"event",
		};

		bWait = true;
		// The event bundle stays loaded while every event texture below is requested and applied,
		// and is unloaded after the loop.
		HotdogAssetBundleLoader.LoadAsync (assetBundles, (stat) => {bWait = false;});
		while( bWait == true )
		{
			yield return 0;
		}

		// ユーザが保持しているイベントボタンを表示していく.
		m_EventButtonCount = 0;
		bool BingoSet = false;
		// Walks every NEvent type. coin uses its own auto-positioned button, while ichi_naru and
		// hell share one bingo button and one description banner, so only the first active one of
		// them is shown. soul and dogaga get no button.
		foreach(NEvent.eType t in System.Enum.GetValues(typeof(NEvent.eType))){

			NEvent e = HotdogUtils.instance.hasEvent(t);
			bool isEvent = (e != null)? true : false;
			switch (t) {
			case NEvent.eType.coin:
				// Passing isEvent lets SetEventButton hide the coin button when that event is
				// absent, in which case it takes no slot.
				SetEventButton ("EventCoinButton", "onButtonDidPush", "EventCoinButton", isEvent,true);
				break;
			case NEvent.eType.soul:
				break;
			case NEvent.eType.dogaga:
				break;
			case NEvent.eType.ichi_naru:
				if (BingoSet == false && isEvent == true ){
					BingoSet = true;
					SetEventButton ("EventBingoButton", "onButtonDidPush", "EventIANBingoButton", true,true);
					// Each texture load is awaited before the next one starts: the bingo icon is
					// 104 by 104, and the banner is 600 by 200 with a remaining-time label.
					yield return StartCoroutine (LoadEventTexture ("EventBingoButton", "event/event_bonbon_bingo", 104, 104, null));

					// The description banner is not auto-positioned, so it keeps its layout
					// position of (0, -920).
					SetEventButton("EventDescButton", "onButtonDidPush", "EventIANButton",true,false);
					yield return StartCoroutine (LoadEventTexture ("EventDescButton", "event/event_bonbon_banner", 600, 200, RemTimeSet (e.end_date)));
				}
				break;
			case NEvent.eType.hell:
				if ( BingoSet == false && isEvent == true )
				{
					BingoSet = true;
					SetEventButton ("EventBingoButton", "onButtonDidPush", "EventHellBingoButton", true,true);
					yield return StartCoroutine (LoadEventTexture ("EventBingoButton", "event/event_hell_bingo", 104, 104, null));

					SetEventButton("EventDescButton", "onButtonDidPush", "EventHellDescButton",true,false);
					yield return StartCoroutine (LoadEventTexture ("EventDescButton", "event/event_hell_banner", 600, 200, RemTimeSet (e.end_date)));
				}
				break;
			default:
				break;
			}

		}

		// イベント専用ビンゴが見つからなかった場合は当該部品を非表示にしておく.
		if (BingoSet == false) {
			// With p_bIsEvent false, both shared parts are hidden and the method and key arguments
			// are not read.
			SetEventButton ("EventBingoButton", null, null, false,false);
			SetEventButton ("EventDescButton", null, null, false,false);
		}

		HotdogAssetBundleLoader.Unload (assetBundles, true);

		if (bWelcomeButtonUpdated == true) {
			m_WelcomeButton.BroadcastMessage("BadgeDisp");
		}
			
		// 準備完了.
		m_bInitialized = true;
		// Waits one frame after setup is marked complete, then runs the event achievement checks,
		// but only on the path that made the update request.
		yield return 0;


		if (achiveTry == true) 
		{
			// アチーブメント.シーンに遷移後に実施している.
			HotdogUtils.instance.EventBonbonAchievement_Check ();

			HotdogUtils.instance.EventHellAchievement_Check ();
		}


    }
    //-------------------------------------------------------------------------
    private void Update()
    {
        // Returns early until Start has set m_bInitialized.
        if (m_bInitialized == false)
        {
            // 初期化が終わっていないのでupdateはしない
            return;
        }
    }
    //--------------------------------------------------------------------------
    public override void OnUpdate()
    {
        // Same gate for the per-frame hook from SceneBase.
        if (m_bInitialized == false)
        {
            // 初期化が終わっていないのでupdateはしない
            return;
        }
    }
    //--------------------------------------------------------------------------
    public override void OnLateUpdate()
    {
    }
    //--------------------------------------------------------------------------
    public override void OnFixedUpdate()
    {
    }

    //==========================================================================
    //指定ボタンが押されたコールバック
    public void onButtonDidPush(UIButtonTween p_Sender)
    {
        TADebug.Log(eTAG, "onButtonDidPush");

        // stringValue is the key given to onClickEventSet in Start or SetEventButton, so every
        // case label must match one of those keys; any other key does nothing.
        string strKey = p_Sender.stringValue;
        switch (strKey)
        {
            case "RoomButton":
			// The BGM crossfade starts before the scene move is requested.
			SoundHelper.instance.BgmPlay_CrossFade (SoundHelper.eNo.bgm_realworld);
			GameSystem.SceneMove(defSystem.Scene.ROOM, 
				()=>
				{
				});
                break;

            case "VoteButton":
			{
				// Clears the badge that Start or the update check may have shown before the
				// election scene opens.
				p_Sender.BroadcastMessage("BadgeClear");

				SoundHelper.instance.BgmPlay_CrossFade (SoundHelper.eNo.bgm_election);
				GameSystem.SceneMove(defSystem.Scene.ELECTION, 
					()=>
					{
					});
                break;
			}

            case "AchieveButton":
			{
				p_Sender.BroadcastMessage("BadgeClear");
				// Clears the badge, then opens the achievement view without leaving the scene.
				HotdogUtils.instance.Achievement(
					() =>
					{
					});
				break;
			}

            case "BingoButton":
			{
				p_Sender.BroadcastMessage("BadgeClear");
				HotdogUtils.instance.Bingo(() => {});
				break;
			}

            case "PresentButton":
			{
				p_Sender.BroadcastMessage("BadgeClear");
				HotdogUtils.instance.PresentBox(
					() => {});
				break;
			}
            case "WelcomeButton":
			{
				p_Sender.BroadcastMessage("BadgeClear");
				HotdogUtils.instance.WelcomeBonus(false, () => {});
				break;
			}
			case "EventCoinButton":
			{
				// hasEvent returns the active event of that type, which can be null when the event
				// is absent.
				HotdogUtils.instance.Help_OpenModal(() => {},HotdogUtils.instance.hasEvent(NEvent.eType.coin));
				break;
			}
			case "EventIANButton":
			{
				HotdogUtils.instance.Help_OpenModal(() => {},HotdogUtils.instance.hasEvent(NEvent.eType.ichi_naru));
				break;
			}
			case "EventIANBingoButton":
			{
				// Event bingo buttons open the same bingo entry as the normal button, but with the
				// event type passed in.
				HotdogUtils.instance.Bingo(NEvent.eType.ichi_naru,() => {});
				break;
			}
			case "EventIANLinkButton":
			{
				break;
			}
			case "EventHellBingoButton":
			{
				HotdogUtils.instance.Bingo(NEvent.eType.hell,() => {});
				break;
			}
			case "EventHellDescButton":
			{
				HotdogUtils.instance.Help_OpenModal(() => {},HotdogUtils.instance.hasEvent(NEvent.eType.hell));
				break;
			}

        }
    }
	// ------------------------------------------------------
	// スクリプト実行時のコールバック.
	// バーでは汎用リソース獲得時に表示を最新化する為に必要.
	private void onScriptCommandCallback(TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, Action<int> p_Callback)
	{
		TADebug.Log(eTAG, "Cmd = " + p_Command + " / " + p_Param);

		// Shared commands go to HotdogUtils first; when it returns true, nothing else here runs.
		if (HotdogUtils.instance.onScriptCommandCallback (p_ScriptCommand, p_Command, p_Param, p_Callback) == true) {
			return;
		}

		// bReqCallback marks the _wait commands, which pass p_Callback on to Tutorial_ButtonWait.
		// Every other command, including unknown ones, gets p_Callback called right away with
		// ERROR_CODE.NONE.
		bool bReqCallback = false;

		switch (p_Command)
		{
			case "electionButton_Focus":
				{
					var target = m_VoteButton;
					// A p_Param of "1" turns the focus on; any other value passes false.
					HotdogUtils.instance.Tutorial_ButtonFocus( target, (p_Param == "1") );
				}
				break;
			case "electionButton_wait":
				{
					var target = m_VoteButton;
					HotdogUtils.instance.Tutorial_ButtonWait( target, p_Callback);
					bReqCallback = true;
				}
				break;
			case "achieveButton_focus":
				{
					var target = m_AchieveButton;
					HotdogUtils.instance.Tutorial_ButtonFocus( target, (p_Param == "1") );
				}
				break;
			case "bingoButton_focus":
				{
					var target = m_BingoButton;
					HotdogUtils.instance.Tutorial_ButtonFocus( target, (p_Param == "1") );
				}
				break;
			case "welcomeButton_focus":
				{
					var target = m_WelcomeButton;
					HotdogUtils.instance.Tutorial_ButtonFocus( target, (p_Param == "1") );
				}
				break;
			case "presentButton_focus":
				{
					var target = m_PresentButton;
					HotdogUtils.instance.Tutorial_ButtonFocus( target, (p_Param == "1") );
				}
				break;
			case "footerItemButton_focus":
				{
					// Footer buttons are looked up by the keys "item" and "map" in the footer's
					// button table.
					var target = CommonUI.instance.footer.buttons ["item"];
					HotdogUtils.instance.Tutorial_ButtonFocus( target, (p_Param == "1") );
				}
				break;
			case "footerItemButton_wait":
				{
					var target = CommonUI.instance.footer.buttons ["item"];
					HotdogUtils.instance.Tutorial_ButtonWait( target, p_Callback);
					bReqCallback = true;
				}
				break;
			case "footerMapButton_focus":
				{
					var target = CommonUI.instance.footer.buttons ["map"];
					HotdogUtils.instance.Tutorial_ButtonFocus( target, (p_Param == "1") );
				}
				break;
			case "footerMapButton_wait":
				{
					var target = CommonUI.instance.footer.buttons ["map"];
					HotdogUtils.instance.Tutorial_ButtonWait( target, p_Callback);
					bReqCallback = true;
				}
				break;
		}

		if (bReqCallback == false)
		{
			if (p_Callback != null)
			{
				p_Callback(TAScriptSingleton.ERROR_CODE.NONE);
			}
		}
		return;
	}
		
	/// <summary>
	/// Looks up a button built from c_Prefs and does nothing if it is missing. With p_bIsEvent
	/// false the button is hidden and takes no slot. Otherwise its click goes to p_Method with
	/// p_StringKey, and with p_bAutoPos it takes the next slot in a two-column grid.
	/// </summary>
	private void SetEventButton(string p_PrefKey, string p_Method, string p_StringKey ,bool p_bIsEvent, bool p_bAutoPos){
		var btn = m_Instantiator.Get<UIButtonTween> (p_PrefKey);
		if (btn != null) {
			if (p_bIsEvent == false) {
				// アイコン無しの際は、ボタン自体を表示しない.
				btn.gameObject.SetActive (false);
			} else {
				btn.onClickEventSet (this, p_Method, p_StringKey);

				if (p_bAutoPos == true) {
					// 自動で位置を決定して設定する.
					// ウェルカムボタンが空いている可能性があるので、その分は調整する
					int offset = 0;
					// When the welcome button is hidden, only the first event button moves up one
					// row into the welcome slot, so it lands at (240, -420).
					if(m_WelcomeButton.gameObject.activeSelf == false && m_EventButtonCount == 0 )
					{
						offset = 1;
					}

					// Even counts go in the right column and odd counts in the left, two per row
					// from y = -540 downward in steps of 120. Count 0 gives (240, -540), count 1
					// gives (-240, -540), and count 2 gives (240, -660).
					float x = 240 * ( ( (  m_EventButtonCount + 1 ) % 2) * 2 - 1 );
					float y = -540 - ( m_EventButtonCount / 2) * 120 + ( offset * 120 );      
					Vector3 pos = new Vector3 (x, y, 0.0f);
					btn.transform.localPosition = pos;
					m_EventButtonCount++;
				}
			}
		}
	}
	/// <summary>
	/// Builds a banner label from the event's end time, using days if there are any, otherwise
	/// hours, otherwise minutes. With 2 days and 5 hours left it gives あと2日. Once the end time is
	/// reached it returns an empty string.
	/// </summary>
	private string RemTimeSet( long p_EndTime ){
		string str = string.Empty;
		long now = GameUtils.UnixTime();
		if (now < p_EndTime) {
			var t = GameUtils.TimeCountFromEpocTime (p_EndTime - now);
			if(t.Days > 0){
				str = "あと"+ (t.Days) + "日";
			}
			else if(t.Hours > 0){
				str = "あと"+ (t.Hours) + "時間";
			}
			else {
				str = "あと" + t.Minutes + "分";
			}
		}
		return str;
	}
	//イベントボタンにテクスチャを割り振る.
	private IEnumerator LoadEventTexture(string p_PrefKey, string p_fileName, float p_fW, float p_fH, string p_Label){
		// Stops at once when the key is null or no object was built for it.
		if (p_PrefKey == null){
			yield break;
		}

		// イベントボタンのGameObject探す
		GameObject loadObject = m_Instantiator[p_PrefKey];
		if (loadObject == null) {
			yield break;
		}

		// イラストのUITexture探す
		UITexture loadTexture = loadObject.GetComponentInChildren<UITexture>();

		// テクスチャ貼る前に大きさ調整
		if (p_fW != 0.0f && p_fH != 0.0f) {
			// Centers the texture on the button's origin and resizes the BoxCollider to match, so
			// 600 by 200 spans -300 to 300 and -100 to 100. A width or height of zero keeps the
			// prefab's size.
			loadTexture.SetRect(-p_fW/2.0f, -p_fH/2.0f, p_fW, p_fH);

			// 触れる範囲も調整
			var boxCollider = m_Instantiator.Get<BoxCollider> (p_PrefKey);
			boxCollider.size = new Vector3 (p_fW, p_fH, 0.0f);
		}


		// ラベルのテキスト設定
		if (p_Label != null) {
			// Passing true also finds an inactive label, which is then activated. When p_Label is
			// null, the label is left as it is.
			var label = loadObject.GetComponentInChildren<UILabel> (true);
			label.gameObject.SetActive (true);
			label.text = p_Label;
		}
		// ロード
		bool bWait = true;
		// The coroutine does not finish until the loaded texture has been assigned, so a caller
		// that yields on it sees the image in place.
		ResourceManager.TextureLoadAsync(
			p_fileName,
			"png",
			0,
			(tex,tag) => 
			{
				loadTexture.mainTexture = tex;
				bWait = false;
			}, true
		);

		while(bWait){
			yield return 0;
		}
		yield break;
	}

    //==========================================================================
    public void OnGUITest(int p_nWindowID)
    {
        // Draws the debug window and stores the returned rect, which keeps a dragged position
        // across frames.
        this.m_TestWinRect = GUI.Window(p_nWindowID, m_TestWinRect, OnGUITestWindow, "Room");
    }
    public void OnGUITestWindow(int p_nWindowID)
    {
        m_TestScrollPos = GUILayout.BeginScrollView(m_TestScrollPos, GUILayout.Width(320.0f), GUILayout.Height(500.0f));

        GUILayout.BeginVertical("box");

        // Debug shortcut back to the title scene.
        if (GUILayout.Button("Change") == true)
        {
            GameSystem.SceneMove(defSystem.Scene.TITLE,
                () =>
                {
                });
        }

        if (GUILayout.Button("Dump") == true)
        {
            // Logs what is currently found for a SceneBase, a scn_Title and an object named by
            // eTAG.
            var mono = GameObject.FindObjectOfType<SceneBase>();
            var sceneTitle = GameObject.FindObjectOfType<scn_Title>();
            var obj = GameObject.Find(eTAG);

            Debug.Log("Dump = " + mono + ", " + sceneTitle + ", " + obj);
        }


        GUILayout.EndVertical();

        GUILayout.EndScrollView();

        // The drag rect covers the whole window, so it can be dragged from any point inside it.
        GUI.DragWindow(new Rect(0, 0, m_TestWinRect.width, m_TestWinRect.height));
    }
}
