/*
 * Runs the map scene: Start waits for common init, loads the map asset bundles, builds a banner
 * for each active event that has one, then shows either the world map or, when resuming a battle
 * or in debug mode, an area map directly. Area taps, battle confirmation, focus, scene changes and
 * script runs all come back through onEvent, which WorldMap and AreaMap receive as an OnEvent
 * delegate. m_EventDict and m_CurrentEventType are the shared state: event buttons and difficulty
 * dialogs set the current event type, and AreaOpen, BattleApply and the script cases read it to
 * choose event or main content. Area_Open and Area_Close run as coroutines that fade the area map
 * in and out and toggle the map buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using obvitro.network;

/// <summary>
/// マップシーン
/// </summary>
public class scn_Map : SceneBase
{
	/// <summary>
	/// Tag used both for TADebug log lines and for registering the debug GUI delegate in Awake.
	/// </summary>
	private const string eTAG = "scn_Map";

	/// <summary>
	/// Builds the scene's prefabs from layouts; it is created in Start only after the asset bundles
	/// finish loading, so Build and Get calls need Start to have passed that point.
	/// </summary>
	private PrefInstantiater m_Instantiator = null;
	/// <summary>
	/// Map number used for the asset bundle name, MapTable creation and areaOpenInfo lookups; Start
	/// takes it from GameInfo and falls back to def.c_DefaultMapNo when that is zero.
	/// </summary>
	private int m_nMapNo = 0;
	/// <summary>
	/// Looked up by the name "ToRoomButton" through the instantiator and may stay null, so every
	/// use checks it first.
	/// </summary>
	private UIButtonTween m_BarButton = null;
	private MapTable m_MapData = null;
	private WorldMap m_WorldMap = null;
	private AreaMap m_AreaMap = null;
	/// <summary>
	/// Names of the bundles loaded in Start; OnDestroy unloads this same list, and skips unloading
	/// when Start never got as far as setting it.
	/// </summary>
	private string[] m_AssetBundles = null;
	private Transform m_DialogParent = null;
	/// <summary>
	/// Coins charged for entering a priced area; AreaClose adds them back to the header and resets
	/// this to zero, and AreaSelect_Confirm clears it before each new selection.
	/// </summary>
	private int m_nCoinBack = 0;

	/// <summary>
	/// Holds an entry for each event type that has an active event and a banner name, built once in
	/// Start; its keys decide which event AreaOpen, BattleApply and the script cases use.
	/// </summary>
	private Dictionary<NEvent.eType, MapEvent> m_EventDict = null;
	/// <summary>
	/// Event type used by the next area open; Null means main content. Start copies it from
	/// GameInfo, the event buttons overwrite it, and opening a normal area resets it to Null.
	/// </summary>
	private NEvent.eType m_CurrentEventType = NEvent.eType.Null;
	/// <summary>
	/// Set by EventAreaOpen and cleared when a normal area is opened; BattleApply and the script
	/// cases use it to choose between event data and main map data.
	/// </summary>
	private bool m_isEventArea = false;
	/// <summary>
	/// Handle returned when the stamina update is started; OnDestroy passes it back to stop that
	/// update.
	/// </summary>
	private Coroutine m_EventStarminaCoroutine = null;
	/// <summary>
	/// Built in Start only when a stamina event (hell or raid) is active; its presence switches on
	/// the stamina check in AreaOpen and stamina use in BattleApply.
	/// </summary>
	private DialogEventStamina m_EventStamina = null;
	/// <summary>
	/// Pairs the server event data with its banner button; eventIcon stays null when the banner
	/// prefab did not load, so users of it check for null.
	/// </summary>
	private class MapEvent {
		public NEvent mapEvent = null;
		public UIButtonTween eventIcon = null;
	}

	/// <summary>
	/// イベント
	/// </summary>
	public enum eEvent
	{
		AreaOpen,					//!< 展開
		AreaClose,					//!< 格納
		BattleSettingOpen,			//!< パーティを開く
		BattleSettingClose,			//!< パーティを閉じる
		BattleApply,				//!< バトル進行確定
		BattleStart,				//!< バトル開始
		ButtonDogaga,				//!< ドガガサーチボタン VISIBLE 切り替え
		ButtonBar,					//!< バーボタン
		Focus,						//!< 選択フォーカス
		FocusZoom,					//!< 選択拡大フォーカス
		UnFocus,					//!< フォーカス解除
		SceneChange,				//!< シーン変更
		StartScript_Co,				//!< スタートシナリオスクリプト付き進行
		EndScript_Co,				//!< エンドシナリオスクリプト付き進行
		WorldMapInitialized,		//!< 日本地図の初期化完了
		ButtonEvent,				//!< イベント用のボタン表示要求用
	};

	/// <summary>
	/// イベント用コールバック
	/// </summary>
	/// <param name="p_Event">要求</param>
	/// <param name="p_nParam0">パラメータ０</param>
	/// <param name="p_nParam1">パラメータ１</param>
	/// <returns>戻り値</returns>
	public delegate object OnEvent(eEvent p_Event, int p_nParam0, object p_nParam1);

	/// <summary>
	/// Debug override for the soul event day; GetEventSoulDay honours it only for values 1 to 7.
	/// Being static, it keeps its value across loads of this scene.
	/// </summary>
	private static int s_nDebugEventSoulDay = 0;

#region SERIALIZE FIELDS


#endregion

	///
	/// ワールドマップの配置
	///
	static readonly PrefInstantiater.Layout[] c_Prefs
	= new PrefInstantiater.Layout[]
	{
	};

	///
	/// エリアマップ表示
	///
	static readonly PrefInstantiater.Layout c_AreaMapPref
	= new PrefInstantiater.Layout(
		"AreaMap",
		"Map/AreaMap",
		false,
		0,									// 配置先インデックス
		PanelManager.eLayer.Low,
		AlignManager.eAlign.Center,
		new Vector3(0.0f, 0.0f, 0.0f)
	);

	///
	/// ワールドマップ表示
	///
	static readonly PrefInstantiater.Layout c_WorldMapPref
	= new PrefInstantiater.Layout(
		"WorldMap",
		"Map/WorldMap",
		false,
		0,									// 配置先インデックス
		PanelManager.eLayer.Low,
		AlignManager.eAlign.Center,
		new Vector3(0.0f, 0.0f, 0.0f)
	);

	///
	/// イベントスタミナ表示
	///
	static readonly PrefInstantiater.Layout c_EventStaminaPref
	= new PrefInstantiater.Layout(
		"EventStamina",
		"Event/DialogEventStamina2",
		false,
		3,	// 配置先インデックス
		PanelManager.eLayer.Mid,
		AlignManager.eAlign.Top,
		new Vector3(-185.0f, -128.0f, 0.0f)
	);

#region PROPERTY
	/// <summary>
	/// マップデータを取得
	/// </summary>
	public MapTable mapData
	{
		get{ return m_MapData; }
	}
	/// <summary>
	/// ソウルイベントの日付をセット&ゲット
	/// </summary>
	public static int eventSoulDay
	{
		get { return s_nDebugEventSoulDay; }
		set { s_nDebugEventSoulDay = value; }
	}
#endregion // PROPERTY

	/// <summary>
	/// Awake呼び出し
	/// </summary>
	private void Awake()
	{
		// Adds the debug window drawer; OnDestroy removes the same delegate so it does not keep
		// drawing after the scene is gone.
		TADebug.GUIDrawDelegateAppend(eTAG, OnGUITest, 1);
	}

	/// <summary>
	/// 片付け
	/// </summary>
	private void OnDestroy()
	{
		TADebug.Log(eTAG, "OnDestroy");

		// Unload happens only when Start reached the point of naming the bundles.
		if (m_AssetBundles != null)
		{
			HotdogAssetBundleLoader.Unload(m_AssetBundles);
		}

		// Both the helper singleton and the handle are checked, so a scene that never started a
		// stamina update skips the stop call.
		if (HotdogUtils.instance != null && m_EventStarminaCoroutine != null)
		{
			HotdogUtils.instance.Event_Stamina_Update_Stop(m_EventStarminaCoroutine);
			m_EventStarminaCoroutine = null;
		}
		TADebug.GUIDrawDelegateRemove(OnGUITest);
	}

	/// <summary>
	/// シーン更新
	/// </summary>
	IEnumerator Start()
	{
		// Shared wait flag: each async call below clears it in its callback, and the loop yields
		// one frame at a time until that happens.
		bool bWait = true;

		//-------------------------------------------
		// シーンのアセットバンドルが用意できていなければ液晶を暗転して失敗終了する
		// 液晶暗転が行われていなければ
		// 液晶暗転と明転
		//-------------------------------------------
		def.CommonInit(defSystem.Scene.MAP, () => { bWait = false; });
		// Nothing else in the scene touches UI until CommonInit has reported back.
		while (bWait){ yield return null; }

		// Menu背景
		MenuBg.instance.Set(MenuBg.eType.Menu);

		m_DialogParent = PanelManager.instance.alignmanMid.alignCenter.transform;

		// A current map number of zero means no map has been chosen yet, so the default map is
		// used.
		if (GameInfo.instance.currentMapNo == 0)
		{
			m_nMapNo = def.c_DefaultMapNo;
		}
		else
		{
			m_nMapNo = GameInfo.instance.currentMapNo;
		}

		// イベント情報更新
		if (!GameInfo.instance.inBattle && TutoHelper.instance.isCompleted(TutoHelper.eTuto.t099))
		{
			// Start does not wait for this reply; only a 200 response replaces currentEventList,
			// and any other code leaves the existing list in place.
			TANetworkManager.instance.Get(TANetworkManager.instance.event_get(), (Results results) =>
				{
					if (results.resCode == 200)
					{
						var result = results.Get<ResultEventGet>();
						GameInfo.instance.currentEventList = result.events;
					}
				});
		}

		// 読み込むアセットバンドルのファイル名を取得
		string sMapName = string.Format(
			"map_{0:D3}",
			m_nMapNo
		);

		// シーンで利用するアセットバンドルを準備する
		m_AssetBundles = new string[]
		{
			"map",
			sMapName,
			"scn_texts",
			"event"
		};

		// The flag is reused for the bundle load; the callback clears it whatever stat says, so
		// the scene goes on after a failed load too.
		bWait = true;

		// アセットバンドルの読み込み・・・コルーチンを呼んで成功失敗だけをコールバックで受ける
		HotdogAssetBundleLoader.LoadAsync(m_AssetBundles,
			(bool stat) =>
			{
				bWait = false;
			}
		);
		while (bWait){ yield return null; }

		m_Instantiator = PrefInstantiater.Create();

		// Counts banners actually created, which fixes each one's vertical slot.
		int nCount = 0;

		// イベント参照
		NEvent currentEvent = null;
		{
			m_EventDict = new Dictionary<NEvent.eType, MapEvent>();

			m_EventStarminaCoroutine = null;
			NEvent staminaEvent = null;

			// Walks every NEvent.eType value in declaration order, so banner stacking and the
			// final currentEvent follow that order.
			foreach (NEvent.eType eType in System.Enum.GetValues(typeof(NEvent.eType)))
			{
				// イベントがあれば作る
				NEvent mapEvent = HotdogUtils.instance.hasEvent(eType);

				GameObject eventObj = null;
				string bannerName = null;
				string eventStringKey = null;
				bool stamina = false;

				// Only coin, soul, ichi_naru and hell get a banner name; hell and raid are flagged
				// as stamina events. Raid has no banner name, so it can drive the stamina display
				// but gets no entry in m_EventDict.
				switch(eType)
				{
					case NEvent.eType.coin:
						eventStringKey = "ToEventCoinButton";
						bannerName = "event/event_coin_icon";
						break;
					case NEvent.eType.soul:
						eventStringKey = "ToEventSoulButton";
						// The soul banner texture depends on GetEventSoulDay, which returns 1 to
						// 7, formatted as one digit, e.g. "event/event_soul_icon_3".
						bannerName = string.Format("event/event_soul_icon_{0:D1}", GetEventSoulDay());
						break;
					case NEvent.eType.ichi_naru:
						eventStringKey = "ToEventIANButton";
						bannerName = string.Format("event/event_bonbon_icon", GetEventSoulDay());
						break;
					case NEvent.eType.hell:
						eventStringKey = "ToEventHellButton";
						bannerName = "event/event_hell_icon";
						stamina = true;
						break;
					case NEvent.eType.raid:
						stamina = true;
						break;
				}
				// During a battle resume nothing is registered here, so m_EventDict stays empty
				// and no stamina display is built.
				if (mapEvent != null && !GameInfo.instance.inBattle)
				{
					if (stamina)
					{
						// With several stamina events active, the one later in enum order is the
						// one kept.
						staminaEvent = mapEvent;
					}

					if (bannerName != null)
					{
						MapEvent mapE = new MapEvent();
						mapE.mapEvent = mapEvent;
						eventObj = ResourceManager.PrefabLoadAndInstantiate("Map/ToEventBanner", Vector3.zero, PanelManager.instance.alignmanMid.alignTop.transform);

						if (eventObj != null)
						{
							UIButtonTween eventButton = eventObj.GetComponent<UIButtonTween>();
							eventButton.onClickEventSet(this, "onButtonDidPush", eventStringKey);

							bool bWaitT = true;
							UITexture tex = eventObj.GetComponentInChildren<UITexture>();
							// The texture load is awaited inside the loop, so each banner has its
							// texture before the next banner is created.
							ResourceManager.TextureLoadAsync(bannerName, "png", 0,
								(Texture2D tef, int tag) =>
								{
									tex.mainTexture = tef;
									bWaitT = false;
								}, true);
							while (bWaitT) yield return null;

							// Banners stack downward from the top-aligned anchor at x 180: the
							// first at y -220, the second at -350, the third at -480.
							Vector3 pos = new Vector3( 180.0f, -130.0f * nCount - 220, 0f);
							eventButton.transform.localPosition = pos;
							mapE.eventIcon = eventButton;

							nCount++;
						}
						// The entry is stored even when the banner prefab failed, leaving
						// eventIcon null; later code checks eventIcon before touching it.
						m_EventDict[eType] = mapE;
						// currentEvent ends up as the last registered event in enum order and is
						// handed to WorldMap.Init.
						currentEvent = mapEvent;
					}
				}
			}

			// The current type comes from GameInfo, not from the loop, so it can name a type with
			// no entry in m_EventDict; later ContainsKey checks cover that case.
			m_CurrentEventType = GameInfo.instance.currentEventType;
			// ここまでデフォルトイベント設定

			// スタミナ表示
			if (staminaEvent != null)
			{
				// Starts the periodic stamina update and builds the stamina dialog on the Mid
				// layer, top aligned, bound to the stamina event.
				m_EventStarminaCoroutine = HotdogUtils.instance.Event_Stamina_Update_Start(staminaEvent);
				m_EventStamina = m_Instantiator.Build<DialogEventStamina>(c_EventStaminaPref);
				m_EventStamina.Init(staminaEvent, true);
			}
		}

		{
			if (GameInfo.instance.inBattle && GameInfo.instance.currentMapData == null)
			{
				// Battle state with no map data to return to is discarded here.
				GameInfo.instance.BattleDelete();
			}
		}

		{
			// Three ways in: a "debug" init param opens the current area directly from freshly
			// created map data; a battle resume with an area number opens that area, reusing
			// GameInfo's map data when present; otherwise the world map is built and wired to
			// onEvent.
			if ((string)initParam == "debug")
			{
				m_nMapNo = GameInfo.instance.currentMapNo;
				m_MapData = MapTable.Create(m_nMapNo);
				GameInfo.instance.MapChange(m_nMapNo, m_MapData);
				m_MapData = GameInfo.instance.currentMapData;
				// MapChange stores the data in GameInfo, and the scene reads it back from
				// currentMapData so both refer to what GameInfo holds.
				Area_Open(GameInfo.instance.currentAreaNo, m_MapData.areaList[GameInfo.instance.currentAreaNo]);
			}
			else if (GameInfo.instance.inBattle && GameInfo.instance.currentAreaNo != 0)
			{
				if (GameInfo.instance.currentMapData == null)
				{
					m_MapData = MapTable.Create(m_nMapNo);
					GameInfo.instance.MapChange(m_nMapNo, m_MapData);
				}
				m_MapData = GameInfo.instance.currentMapData;
				Area_Open(GameInfo.instance.currentAreaNo, m_MapData.areaList[GameInfo.instance.currentAreaNo]);
				CommonUI.instance.header.DiaCoinButton_Enable(false);
			}
			else
			{
				m_MapData = MapTable.Create(m_nMapNo);
				GameInfo.instance.MapChange(m_nMapNo, m_MapData);

				m_Instantiator.Build(c_WorldMapPref);
				m_WorldMap = m_Instantiator.Get<WorldMap>("WorldMap");
				// WorldMap reports area taps, focus requests and its own initialization back
				// through this delegate.
				m_WorldMap.Init(m_nMapNo, m_MapData, currentEvent, new OnEvent(onEvent));
				CommonUI.instance.header.DiaCoinButton_Enable(true);
			}
		}
		{
			m_BarButton = m_Instantiator.Get<UIButtonTween>("ToRoomButton");
			if (m_BarButton != null)
			{
				m_BarButton.onClickEventSet(this, "onButtonDidPush", "ToRoomButton");
			}
		}

		CommonUI.instance.header.Open(false);
		CommonUI.instance.footer.Open(false, false);

		CommonUI.instance.header.DiaCoinButton_Enable(true);
		CommonUI.instance.header.ItemSlot_Enable(true);
		CommonUI.instance.header.ItemSlot_Close(false, true);
		CommonUI.instance.header.ItemSlot_PleaseEnable(false);

		// パーティの現在の状態に応じて状態を更新
		if (!GameInfo.instance.inBattle)
		{
			// The party is applied only outside battle, so a resumed battle keeps its party state.
			GameInfo.instance.Party_Apply();
		}
		CommonUI.instance.header.StatusButton_Disable(false);
		CommonUI.instance.footer.ButtonEnable(true);

		{
			// スクロールを閉じている場合は地図表示もしない

			if (m_CurrentEventType == NEvent.eType.coin && m_EventDict.ContainsKey(NEvent.eType.coin) && GameInfo.instance.isEventBattleEnd)
			{
				CommonUI.instance.footer.Close(true);

				onEvent(eEvent.ButtonBar, 0, null);
				onEvent(eEvent.ButtonDogaga, 0, null);
				onEvent(eEvent.ButtonEvent, 0, null);

				if (m_WorldMap != null)
				{
					m_WorldMap.gameObject.SetActive(false);
				}

				// Event content here always uses area 1 of the map table, as the event buttons do.
				int nAreaNo = 1;
				MapTable.AreaData areaData = m_MapData.areaList[nAreaNo];

				// フェードアウトしておく
				PanelManager.instance.fadeOver.FadeOut(Color.black, 0f, true);

				bool bEventWait = true;

				// Start waits for EventAreaOpen's callback, which fires once the event area data
				// request has answered, and only then fades in over 0.5 seconds.
				EventAreaOpen(areaData.ID, () =>
					{
						bEventWait = false;
					});

				// イベント起動して呼ばれるのを待つ
				while (bEventWait) yield return null;

				// フェードイン
				PanelManager.instance.fadeOver.FadeIn(Color.black, 0.5f);
			}
		}

		{
			// チュートリアル実行中は、チュートリアル1ステージにカーソルを合わせる
			if (GameInfo.instance.inBattle)
			{
			}
			else if (TutoHelper.instance.needTutorial(TutoHelper.eTuto.t002))
			{
				// チュートリアル実行中は、初期ステージにカーソルを合わせる
				onEvent(eEvent.AreaOpen, def.c_DefaultAreaNo, m_MapData.areaList[def.c_DefaultAreaNo]);
			}
			else
			{
				// ログインチェック
				bool bNeedLogin = HotdogUtils.instance.Login_Check();

				// 実績
				// ログインが必要でないなら
				if (!bNeedLogin)
				{
					// バトルしてみた実績を確認
					if (!GameInfo.instance.myInfo.Achievement_Check(def.c_TutoCompAchievementNo) && TutoHelper.instance.isCompleted(TutoHelper.eTuto.t099))
					{
						// Grants the tutorial-completion achievement, only when it is not already
						// held and tutorial t099 is done; the result is ignored.
						HotdogUtils.instance.Achievement_Arrival(def.c_TutoCompAchievementNo, (bool stat) =>
							{
							}, false);
					}
				}

				// Heal rate is a percentage read from the lp_heal event parameter; zero falls back
				// to 67.
				float fHealRate = HotdogUtils.instance.EventParam_Get(NEvent.eType.lp_heal);

				if (fHealRate == 0.0f)
				{
					// 古いデータや初期値は67%で
					fHealRate = 67.0f;
				}

				// Raises each non-kakera cat's sp to at least the heal-rate share of spMax and
				// never lowers it; e.g. rate 67 and spMax 150 give floor(100.5) = 100, so sp 40
				// becomes 100 and sp 120 stays.
				foreach (NCat cat in GameInfo.instance.myInfo.cats.Values)
				{
					// かけらでない
					if (!cat.isKakera)
					{
						// 規定値を計算
						int nDefaultSp = Mathf.FloorToInt(fHealRate * cat.spMax / 100.0f);

						// 規定値より少ないなら処理
						if (cat.sp < nDefaultSp)
						{
							cat.sp = nDefaultSp;
						}
					}
				}
			}
		}

		// Update and OnUpdate return early until this is set at the very end of Start.
		m_bInitialized = true;
	}

	/// <summary>
	/// 外部クラスへのコールバック集
	/// </summary>
	/// <param name="p_nEvent">イベントタイプ</param>
	/// <param name="p_nParam0">パラメータ０</param>
	/// <param name="p_nParam1">パラメータ１</param>
	/// <returns>戻り値</returns>
	private object onEvent(eEvent p_nEvent, int p_nParam0 = 0, object p_nParam1 = null)
	{
		object result = null;

		switch (p_nEvent)
		{
			case eEvent.AreaOpen:
			{
				int nAreaNo = p_nParam0;
				MapTable.AreaData areaData = (MapTable.AreaData)p_nParam1;

				if (areaData.Event)
				{
					// For an event area with no event type selected, the first type in enum order
					// that has an entry in m_EventDict is picked.
					if (m_CurrentEventType == NEvent.eType.Null)
					{
						foreach (NEvent.eType eType in System.Enum.GetValues(typeof(NEvent.eType)))
						{
							if (m_EventDict.ContainsKey(eType))
							{
								m_CurrentEventType = eType;
								break;
							}
						}
					}

					// If the selected event is no longer active, the tap is refused with the
					// condition dialog.
					if (HotdogUtils.instance.hasEvent(m_CurrentEventType) == null)
					{
						SoundHelper.instance.SePlay(SoundHelper.eNo.se_ui_noactive);

						AreaSelect_Cond(m_nMapNo, nAreaNo, areaData, false);
					}
					else
					{
						bool isStarminaLeft = true;
						// eventInfo is null when the current type has no entry, which also
						// disables the stamina check below.
						GameInfo.EventInfo eventInfo = m_EventDict.ContainsKey(m_CurrentEventType) ? GameInfo.instance.EventInfoGet(m_EventDict[m_CurrentEventType].mapEvent.event_no) : null;

						// スタミナチェック
						if (m_EventStamina != null && eventInfo != null && eventInfo.nStamina <= 0 && m_EventStamina.CurrentEventInfro == eventInfo)
						{
							// バトル不可能状態
							isStarminaLeft = false;
						}

						if (m_EventDict.ContainsKey(m_CurrentEventType) && isStarminaLeft)
						{
							// For the soul event the arrival values are rebuilt from the day and
							// the chosen difficulty in nLoopNum: day 3 with difficulty 2 gives now
							// 3 and max (3-1)*5+1+2 = 13.
							if (m_CurrentEventType == NEvent.eType.soul)
							{
								eventInfo.nEventNowArrival = GetEventSoulDay();
								eventInfo.nEventMaxArrival = (eventInfo.nEventNowArrival - 1) * 5 + 1 + (eventInfo.nLoopNum);
							}

							// イベント開催
							EventAreaOpen(areaData.ID);
						}
						else if (m_EventStamina != null)
						{
                            // Out of stamina with a stamina display present, the tap is forwarded
                            // to that display's button handler with a null sender.
                            m_EventStamina.onButtonDidPush(null);
						}
						else
						{
							SoundHelper.instance.SePlay(SoundHelper.eNo.se_ui_noactive);

							AreaSelect_Cond(m_nMapNo, nAreaNo, areaData, false);
						}
					}
				}
				else
				{
					// A normal area leaves event mode and points battle settings at the main
					// table; EventAreaOpen points them at the event table instead.
					m_isEventArea = false;
					m_CurrentEventType = NEvent.eType.Null;

					def.instance.battleSetTable = def.instance.battleSetTableMain;

					MapTable.eAREASTAT openStat = GameInfo.instance.myInfo.areaOpenInfo[m_nMapNo][nAreaNo];
					bool isTutorialLock = false;

					// チュートリアル進行中
					// 実績がまだ到達していないなら
					// バトル第１エリアのシナリオ数より、指定エリアのシナリオ数が大きければ
					// 開催条件を満たしていても開かせない
					if (!TutoHelper.instance.isCompleted(TutoHelper.eTuto.t099) && m_nMapNo == 1)
					{
						int nTutoCompScCount = GameInfo.instance.currentMapData.areaList[def.c_TutoCompAreaNo].Senario;
						int nScCount = GameInfo.instance.currentMapData.areaList[nAreaNo].Senario;

						// 最初数は０始まり、１クリックなら１になるので
						// ここでも調整される
						if (nScCount <= nTutoCompScCount)
						{
							int nClearCount = GameInfo.instance.myInfo.AreaClearCount_Get(m_nMapNo, nAreaNo);
							
							// １回でもクリアしているなら、チュートリアルロックする
							if (nClearCount > 0)
							{
								openStat = MapTable.eAREASTAT.LOCKED;
								isTutorialLock = true;
							}
						}
					}

					// OPENED and CLEARED go to the confirm step; LOCKED and AVAILABLE show the
					// reason dialog; any other state does nothing.
					switch (openStat)
					{
						case MapTable.eAREASTAT.OPENED:
						case MapTable.eAREASTAT.CLEARED:
						{
							SoundHelper.instance.SePlay(SoundHelper.eNo.se_ui_ok);

							AreaSelect_Confirm(m_nMapNo, nAreaNo, areaData);
						}
						break;

						case MapTable.eAREASTAT.LOCKED:
						case MapTable.eAREASTAT.AVAILABLE:
						{
							SoundHelper.instance.SePlay(SoundHelper.eNo.se_ui_noactive);

							AreaSelect_Cond(m_nMapNo, nAreaNo, areaData, isTutorialLock);
						}
						break;
					}
				}
			}
			break;

			case eEvent.AreaClose:
			{
				// Refunds coins charged on entering this area before closing it; zero means
				// nothing was charged.
				if (m_nCoinBack != 0)
				{
					CommonUI.instance.header.Coin_Add(m_nCoinBack, 0);
					m_nCoinBack = 0;
				}
				Area_Close();
			}
			break;

			case eEvent.BattleSettingOpen:
			break;

			case eEvent.BattleSettingClose:
			break;

			case eEvent.BattleApply:
			{
				// Party, items, server update and area start run only when not already in battle;
				// BattleStart with the point below runs in both cases.
				if (!GameInfo.instance.isInBattle())
				{
					GameInfo.instance.Party_Apply();
					GameInfo.instance.DurationItem_Init();

					// Sends the user's state to the server before battle; no reply is handled
					// here.
					TANetworkManager.instance.GetSecret(TANetworkManager.instance.user_modify_at_battle(GameInfo.instance.myInfo));

					if (m_isEventArea)
					{
						if (m_EventDict.ContainsKey(m_CurrentEventType))
						{
							NEvent mapEvent = m_EventDict[m_CurrentEventType].mapEvent;
							GameInfo.instance.AreaStart_Event(mapEvent.event_type, mapEvent.event_no, mapEvent.event_param);

							// スタミナの減少
							GameInfo.EventInfo eventInfo = GameInfo.instance.EventInfoGet(mapEvent.event_no);
							if (m_EventStamina != null)
							{
								// Spends one stamina only when the stamina display exists.
								eventInfo.StaminaUse(1, mapEvent.reward_item_num_3);
							}

							// The analytics count is the loop number, or for the coin event the
							// current arrival.
							int nLoopCount = eventInfo.nLoopNum;
							if (m_CurrentEventType == NEvent.eType.coin)
							{
								nLoopCount = eventInfo.nEventNowArrival;
							}

							// 各イベント解析
							AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.MAP, AnalyzeHelper.eAction.EVENT_START, mapEvent.title, nLoopCount);
						}
					}
					else
					{
						GameInfo.instance.AreaStart_Main();
					}

					// レイドイベントは常に冒険してもポイントはリセット
					NEvent raidEvent = HotdogUtils.instance.hasEvent(NEvent.eType.raid);
					if (raidEvent != null)
					{
						// ポイント初期化
						GameInfo.EventInfo eventInfo = GameInfo.instance.EventInfoGet(raidEvent.event_no);
						eventInfo.nPoint = 0;
					}
				}
				// p_nParam0 carries the point number for this request.
				int nPoint = p_nParam0;
				GameInfo.instance.BattleStart(nPoint);
			}
			break;

			case eEvent.BattleStart:
			{
				// Background music carries on into battle only for the hell event.
				if (m_CurrentEventType != NEvent.eType.hell)
				{
					SoundHelper.instance.BgmStop();
				}
				onEvent(eEvent.SceneChange, (int)defSystem.Scene.BATTLE);

				// Scenario key is area * 100 + point, e.g. area 4 point 7 gives 407.
				int nSenarioKey = GameInfo.instance.currentAreaNo * 100 + GameInfo.instance.currentPointNo;
				AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.BATTLE, AnalyzeHelper.eAction.BATTLE_START, GameInfo.instance.currentMapNo.ToString(), nSenarioKey);
			}
			break;

			case eEvent.ButtonBar:
			{
				if (m_BarButton != null)
				{
					// A non-zero p_nParam0 shows, zero hides; ButtonDogaga and ButtonEvent use the
					// same convention.
					m_BarButton.gameObject.SetActive(p_nParam0 != 0 ? true : false);
				}
			}
			break;

			case eEvent.ButtonDogaga:
			{
				if (m_EventDict.ContainsKey(NEvent.eType.dogaga) && m_EventDict[NEvent.eType.dogaga].eventIcon != null)
				{
					// The dogaga icon shows only when both the show request and the Dogaga feature
					// are on.
					m_EventDict[NEvent.eType.dogaga].eventIcon.gameObject.SetActive(p_nParam0 != 0 && GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.Dogaga));
				}
			}
			break;

			case eEvent.ButtonEvent:
			{
				// Shows or hides every event banner and the stamina display together.
				if (m_EventDict != null)
				{
					foreach (KeyValuePair<NEvent.eType, MapEvent> dict in m_EventDict)
					{
						if (dict.Value.eventIcon != null)
						{
							dict.Value.eventIcon.gameObject.SetActive(p_nParam0 != 0 ? true : false);
						}
					}
				}

				// スタミナボタンもオフ
				if (m_EventStamina != null)
				{
					m_EventStamina.gameObject.SetActive(p_nParam0 != 0 ? true : false);
				}
			}
			break;

			case eEvent.Focus:
			{
				int nAreaNo = p_nParam0;
				// Focus and FocusZoom differ only in scale; these cases and UnFocus need
				// m_WorldMap, which only Start's world map branch builds.
				m_WorldMap.Focus(nAreaNo, WorldMap.c_MapScale);
			}
			break;

			case eEvent.FocusZoom:
			{
				int nAreaNo = p_nParam0;
				m_WorldMap.Focus(nAreaNo, WorldMap.c_MapScaleAfterSelect);
			}
			break;

			case eEvent.UnFocus:
			{
				m_WorldMap.UnFocus();
			}
			break;

			case eEvent.SceneChange:
			{
				defSystem.Scene eNext = (defSystem.Scene)p_nParam0;

				GameSystem.SceneMove(eNext, () => { }, null);
			}
			break;

			case eEvent.StartScript_Co:
			{
				if (!m_isEventArea)
				{
					// Mode 0 runs the start script and mode 1 the end script; main scripts are
					// keyed by area, event scripts by event number. In event mode with no entry,
					// nothing starts and null is returned.
					result = StartCoroutine(HotdogUtils.instance.ScenarioScript_Exec(
						GameInfo.instance.currentMapNo,
						GameInfo.instance.currentAreaNo,
						GameInfo.instance.currentPointNo,
						0,
						onScriptCommandCallback)
					);
				}
				else if (m_EventDict.ContainsKey(m_CurrentEventType))
				{
					result = StartCoroutine(HotdogUtils.instance.ScenarioEventScript_Exec(
						GameInfo.instance.currentMapNo,
						m_EventDict[m_CurrentEventType].mapEvent.event_no,
						GameInfo.instance.currentPointNo,
						0,
						onScriptCommandCallback)
					);
				}
			}
			break;

			case eEvent.EndScript_Co:
			{
				if (!m_isEventArea)
				{
					result = StartCoroutine(HotdogUtils.instance.ScenarioScript_Exec(
						GameInfo.instance.currentMapNo,
						GameInfo.instance.currentAreaNo,
						GameInfo.instance.currentPointNo,
						1,
						onScriptCommandCallback)
					);
				}
				else if (m_EventDict.ContainsKey(m_CurrentEventType))
				{
					result = StartCoroutine(HotdogUtils.instance.ScenarioEventScript_Exec(
						GameInfo.instance.currentMapNo,
						m_EventDict[m_CurrentEventType].mapEvent.event_no,
						GameInfo.instance.currentPointNo,
						1,
						onScriptCommandCallback)
					);
				}
			}
			break;

			case eEvent.WorldMapInitialized:
			{
				TutoHelper.eTuto eTutoNext = TutoHelper.eTuto.Dummy;

				// Only tutorial t015 is run when the world map reports it is ready; Dummy means no
				// tutorial.
				if (TutoHelper.instance.needTutorial(TutoHelper.eTuto.t015))
				{
					eTutoNext = TutoHelper.eTuto.t015;
				}

				// チュートリアル進行の必要がある場合はイベントがオープンしたGUIのイベントを走らせる
				if (eTutoNext != TutoHelper.eTuto.Dummy)
				{
					HotdogUtils.instance.TutorialScript_Exec(eTutoNext, (int stat) =>
					{
						// Stops the script engine once the tutorial script reports it has
						// finished.
						HotdogUtils.instance.ScriptStop();
					}, onScriptCommandCallback, PanelManager.instance.alignmanScript);
				}
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// イベントの開催
	/// </summary>
	/// <param name="p_nAreaId">DBのAreaId</param>
	private void EventAreaOpen(int p_nAreaId, System.Action p_CallBack = null)
	{
		// Without an entry for the current event type this returns at once, and p_CallBack is not
		// invoked.
		if (!m_EventDict.ContainsKey(m_CurrentEventType))
		{
			return;
		}

		// 現在活きているイベントを取得
		NEvent neventEnabled =  m_EventDict[m_CurrentEventType].mapEvent;

		m_isEventArea = true;

		// イベント作成
		int nEventNo     = neventEnabled.event_no;
		string eventParm = neventEnabled.event_param;

		// イベントエリア作成
		HotdogUtils.instance.MapTable_EventCreate_Start(m_nMapNo, nEventNo, eventParm,
			(MapTable.AreaData p_AreaData) =>
			{
				if (p_AreaData != null)
				{
					// 設定テーブルをイベント用テーブル参照に切り替える
					def.instance.battleSetTable = def.instance.battleSetTableEvent;

					AreaSelect_Confirm(m_nMapNo, p_nAreaId, p_AreaData);
				}

				if (p_CallBack != null)
				{
					p_CallBack.Invoke();
				}
			}
		);
	}

	/// <summary>
	/// 選択可能確認
	/// </summary>
	/// <param name="p_nMapNo">No.</param>
	/// <param name="p_nAreaNo">No.</param>
	private void AreaSelect_Confirm(int p_nMapNo, int p_nAreaNo, MapTable.AreaData p_AreaData)
	{
		string title = string.Empty;
		string text = string.Format(
			"{0}",
			p_AreaData.DispName
		);

		// イベントエリアは作成済みのポイントのまま
		if (p_AreaData.pointList == null)
		{
			p_AreaData.PointLoad();
		}

		int nNeedCoin = p_AreaData.Price;
		m_nCoinBack = 0;

		Dialog dlg = DialogHelper.CreateCustom(
			"Map/DialogMapArea",
			title,
			text,
			Dialog.eType.OK,
			true,
			m_DialogParent,
			(Dialog dialog, string buttonIndex) =>
		{
			dialog.Close(true, (Dialog dialog_) =>
			{
				if (buttonIndex == "ok")
				{
					// Priced areas go through the coin-shortage dialog; only on success are coins
					// charged, recorded for refund and the area opened.
					if (nNeedCoin > 0)
					{
						DialogHelper.InstantNotenough(DialogShop.eKind.Coin, nNeedCoin, m_DialogParent,
							(bool stat) =>
							{
								if (stat)
								{
									m_nCoinBack = nNeedCoin;
									CommonUI.instance.header.Coin_Use(nNeedCoin);
									Area_Open(p_nAreaNo, p_AreaData);
								}
						});
					} else
					{
						Area_Open(p_nAreaNo, p_AreaData);
					}
				}
			});
		}
		);
		// The DialogMapArea prefab must provide etcObjects at indices 0, 1, 2, 5, 6 and 7.
		UISprite spBg = dlg.etcObjects[0].GetComponent<UISprite>();
		UITexture texBg = dlg.etcObjects[1].GetComponent<UITexture>();
		CatIconDraw icon = dlg.etcObjects[2].GetComponent<CatIconDraw>();
		GameObject goNeed = dlg.etcObjects[5];
		UILabel lbNeedSub = dlg.etcObjects[6].GetComponent<UILabel>();
		UILabel lbBoss = dlg.etcObjects[7].GetComponent<UILabel>();

		if (nNeedCoin > 0)
		{
			lbNeedSub.text = nNeedCoin.ToString();
		} else
		{
			goNeed.SetActive(false);
		}

		// Background texture and sprite are collapsed to zero height and alpha, and the icon and
		// boss label hidden, leaving only name and price.
		texBg.height = 0;
		texBg.alpha = 0.0f;

		spBg.height = 0;
		spBg.alpha = 0.0f;

		icon.gameObject.SetActive(false);
		lbBoss.enabled = false;

		dlg.scrollView.RestrictWithinBounds(true);

		if (nNeedCoin > 0)
		{
			dlg.delay = 0.25f;
			dlg.Open();
		} else
		{
			Area_Open(p_nAreaNo, p_AreaData);
		}
	}

	/// <summary>
	/// 選択前提条件表示
	/// </summary>
	/// <param name="p_nMapNo">No.</param>
	/// <param name="p_nAreaNo">No.</param>
	/// <param name="p_bByTutorial">チュートリアル用の文言に変換するならtrue</param>
	private void AreaSelect_Cond(int p_nMapNo, int p_nAreaNo, MapTable.AreaData p_AreaData, bool p_bByTutorial)
	{
		string key = null;
		int nLevel = p_AreaData.Level;
		int nDepend0 = p_AreaData.Depend0;
		int nDepend1 = p_AreaData.Depend1;
		int nDepend2 = p_AreaData.Depend2;
		int nDepend3 = p_AreaData.Depend3;

		// Every non-zero dependency must be CLEARED on this map; zero marks an unused slot.
		bool isDependAreaCleared = true;
		if (nDepend0 != 0 && GameInfo.instance.myInfo.areaOpenInfo[m_nMapNo][nDepend0] != MapTable.eAREASTAT.CLEARED)
		{
			isDependAreaCleared = false;
		}
		if (nDepend1 != 0 && GameInfo.instance.myInfo.areaOpenInfo[m_nMapNo][nDepend1] != MapTable.eAREASTAT.CLEARED)
		{
			isDependAreaCleared = false;
		}
		if (nDepend2 != 0 && GameInfo.instance.myInfo.areaOpenInfo[m_nMapNo][nDepend2] != MapTable.eAREASTAT.CLEARED)
		{
			isDependAreaCleared = false;
		}
		if (nDepend3 != 0 && GameInfo.instance.myInfo.areaOpenInfo[m_nMapNo][nDepend3] != MapTable.eAREASTAT.CLEARED)
		{
			isDependAreaCleared = false;
		}
		bool isLevelOK = true;
		// A required level of zero means no level requirement.
		if (nLevel != 0 && GameInfo.instance.myInfo.level < nLevel)
		{
			isLevelOK = false;
		}

		string text;
		// Message order: tutorial lock first, then unmet dependencies, then level (with area name
		// and required level), else the generic message.
		if (p_bByTutorial)
		{
			key = Localization.Get("scn_map_cant_play_by_tutorial");
			text = key;
		}
		else if (!isDependAreaCleared)
		{
			key = Localization.Get("scn_map_cant_play_yet");
			text = key;
		}
		else if(!isLevelOK)
		{
			key = string.Format(
				Localization.Get("scn_map_not_enough_level"),
				p_AreaData.Level
			);
			text = string.Format("{0}\n\n{1}", p_AreaData.DispName, key);
		}
		else
		{
			key = Localization.Get("scn_map_cant_play_now");
			text = key;
		}

		string title = string.Empty;

		// Shown without buttons or a parent; any callback just closes it.
		Dialog dlg = DialogHelper.CreateCustom(
			"Map/DialogMapLocked",
			title,
			text,
			Dialog.eType.NoButton,
			true,
			null,
			(Dialog dialog, string buttonIndex) =>
			{
				dialog.Close(true, (Dialog dialog_) =>
				{
				});
			}
		);

		dlg.delay = 0.25f;
		dlg.Open();
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	private void Update()
	{
		if (!m_bInitialized)
		{
			return;
		}
	}
	
	/// <summary>
	/// 更新処理（UI用）
	/// </summary>
	public override void OnUpdate()
	{
		if (!m_bInitialized)
		{
			return;
		}
	}

	/// <summary>
	/// 更新処理（UI用後）
	/// </summary>
	public override void OnLateUpdate()
	{
	}

	/// <summary>
	/// FixedUpdate
	/// </summary>
	public override void OnFixedUpdate()
	{
	}

	/// <summary>
	/// ボタンが押された
	/// </summary>
	/// <param name="p_Sender">呼び出し元ボタンオブジェクトのUIButtonTween</param>
	public void onButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onEventButtonDidPush");

		// The stringValue set through onClickEventSet chooses the action.
		string senderString = p_Sender.stringValue;
		switch (senderString)
		{
			case "ToRoomButton":
			{
				TADebug.Log(eTAG, "ToRoomButton");
				onEvent(eEvent.SceneChange, (int)defSystem.Scene.ROOM);
			}
			break;

			case "ToDogargaButton":
			{
				TADebug.Log(eTAG, "ToDogargaButton");
			}
			break;

			case "ToEventCoinButton":
			{
				TADebug.Log(eTAG, "ToEventCoinButton");

				if (m_EventDict.ContainsKey(NEvent.eType.coin))
				{
					// 初見かどうか
					GameInfo.EventInfo eventInfo = GameInfo.instance.EventInfoGet(m_EventDict[NEvent.eType.coin].mapEvent.event_no);
					// First tap on the coin banner (nLoopNum 0) opens the help modal and sets
					// nLoopNum to 1, so the next tap opens area 1 as the coin event; if touch is
					// disabled it leaves without change.
					if (eventInfo.nLoopNum == 0)
					{
						// アクセスできないならもどる
						if (DialogPlayerStatus.touchDisable)
						{
							break;
						}

						// ヘルプモーダルを起動
						HotdogUtils.instance.Help_OpenModal(() =>
							{
							}, HotdogUtils.instance.hasEvent(NEvent.eType.coin));

						eventInfo.nLoopNum = 1;
					}
					else
					{
						m_CurrentEventType = NEvent.eType.coin;

						int nAreaNo = 1;
						MapTable.AreaData areaData = mapData.areaList[nAreaNo];
						onEvent(eEvent.AreaOpen, nAreaNo, areaData);
					}
				}
			}
			break;

			case "ToEventSoulButton":
			{
				TADebug.Log(eTAG, "ToEventSoulButton");

				if (m_EventDict.ContainsKey(NEvent.eType.soul))
				{
					// The dialog coroutine starts first, but the current type is set right away,
					// so the later AreaOpen runs as the soul event.
					EventSoulSelect();
					m_CurrentEventType = NEvent.eType.soul;
				}
			}
			break;

			case "ToEventIANButton":
			{
				TADebug.Log(eTAG, "ToEventIANButton");

				if (m_EventDict.ContainsKey(NEvent.eType.ichi_naru))
				{
					EventIANSelect();
					m_CurrentEventType = NEvent.eType.ichi_naru;
				}
			}
			break;

			case "ToEventHellButton":
			{
				TADebug.Log(eTAG, "ToEventHellButton");

				if (m_EventDict.ContainsKey(NEvent.eType.hell))
				{
					EventHellSelect();
					m_CurrentEventType = NEvent.eType.hell;
				}
			}
			break;
		}
	}

	/// <summary>
	/// ソウルイベント選択
	/// </summary>
	void EventSoulSelect()
	{
		StartCoroutine(EventSoulSelect_Exec());
	}

	/// <summary>
	/// Maps dialog tags veryeasy to veryhard onto 0 to 4; any other tag leaves -1 and no area
	/// opens. The choice is stored in the soul event's nLoopNum before area 1 is opened.
	/// </summary>
	IEnumerator EventSoulSelect_Exec()
	{
		bool bWait = true;

		// 難易度
		int nEventDiff = -1;

		Dialog dlg_Difficult = DialogSoulDifficult.Create(
			null,
			(Dialog dialog, string buttonTag) =>
			{
				dialog.Close(true, (Dialog dialog_) =>
				{
					switch (buttonTag)
					{
						case "veryeasy":
						{
							nEventDiff = 0;
						}
						break;

						case "easy":
						{
							nEventDiff = 1;
						}
						break;

						case "normal":
						{
							nEventDiff = 2;
						}
						break;

						case "hard":
						{
							nEventDiff = 3;
						}
						break;

						case "veryhard":
						{
							nEventDiff = 4;
						}
						break;
					}

					bWait = false;

				});
			});

		dlg_Difficult.Open();

		while (bWait)
		{
			yield return null;
		}

		// マッチング
		if (nEventDiff >= 0)
		{
			GameInfo.EventInfo soulEventInfo = GameInfo.instance.EventInfoGet(m_EventDict[NEvent.eType.soul].mapEvent.event_no);
			soulEventInfo.nLoopNum = nEventDiff;
			int nAreaNo = 1;
			MapTable.AreaData areaData = mapData.areaList[nAreaNo];
			onEvent(eEvent.AreaOpen, nAreaNo, areaData);
		}
	}

	/// <summary>
	/// ソウルイベントの曜日とってくる
	/// </summary>
	/// <returns></returns>
	int GetEventSoulDay()
	{
		// Gives a day number from 1 to 7 from the day count: count 0 gives (0+3)%7+1 = 4, count 4
		// gives 1.
		int nDayNow = GameUtils.DayCountFromEpocTime(GameUtils.Now());
		int day = (nDayNow + 3) % 7 + 1;
		
		if (s_nDebugEventSoulDay > 0 && s_nDebugEventSoulDay < 8)
		{
			return eventSoulDay;
		}

		return day;
	}

	void EventIANSelect()
	{
		StartCoroutine(EventIANSelect_Exec());
	}

	/// <summary>
	/// Button tags carry the difficulty as a number parsed with int.Parse; "close" leaves -1 so no
	/// area opens.
	/// </summary>
	IEnumerator EventIANSelect_Exec()
	{
		bool bWait = true;

		// 難易度
		int nDifficult = -1;

		// 鈴リン難易度選択ダイアログ
		DialogEventIAN dlg_Difficult = DialogEventIAN.Create(
			null,
			(Dialog dialog, string buttonTag) =>
			{
				dialog.Close(true, (Dialog dialog_) =>
				{
					bWait = false;
					if (buttonTag != "close")
					{
						nDifficult = int.Parse(buttonTag);
					}
				});
			});

		dlg_Difficult.Open();

		while (bWait)
		{
			yield return null;
		}

		// マッチング
		if (nDifficult >= 0)
		{
			GameInfo.EventInfo eventInfo = GameInfo.instance.EventInfoGet(m_EventDict[NEvent.eType.ichi_naru].mapEvent.event_no);
			eventInfo.nLoopNum = nDifficult;
			int nAreaNo = 1;
			MapTable.AreaData areaData = mapData.areaList[nAreaNo];
			onEvent(eEvent.AreaOpen, nAreaNo, areaData);
		}
	}

	/// <summary>
	/// 地獄イベント選択
	/// </summary>
	void EventHellSelect()
	{
		StartCoroutine(EventHellSelect_Exec());
	}

	/// <summary>
	/// Uses the same difficulty dialog and 0 to 4 mapping as the soul event, storing the choice on
	/// the hell event's info.
	/// </summary>
	IEnumerator EventHellSelect_Exec()
	{
		bool bWait = true;

		// 難易度
		int nEventDiff = -1;

		Dialog dlg_Difficult = DialogSoulDifficult.Create(
			null,
			(Dialog dialog, string buttonTag) =>
			{
				dialog.Close(true, (Dialog dialog_) =>
				{
					switch (buttonTag)
					{
						case "veryeasy":
						{
							nEventDiff = 0;
						}
						break;

						case "easy":
						{
							nEventDiff = 1;
						}
						break;

						case "normal":
						{
							nEventDiff = 2;
						}
						break;

						case "hard":
						{
							nEventDiff = 3;
						}
						break;

						case "veryhard":
						{
							nEventDiff = 4;
						}
						break;
					}

					bWait = false;
				});
			});

		dlg_Difficult.Open();

		while (bWait)
		{
			yield return null;
		}

		// マッチング
		if (nEventDiff >= 0)
		{
			GameInfo.EventInfo hellEventInfo = GameInfo.instance.EventInfoGet(m_EventDict[NEvent.eType.hell].mapEvent.event_no);
			hellEventInfo.nLoopNum = nEventDiff;
			int nAreaNo = 1;
			MapTable.AreaData areaData = mapData.areaList[nAreaNo];
			onEvent(eEvent.AreaOpen, nAreaNo, areaData);
		}
	}

	/// <summary>
	/// エリアマップ表示
	/// </summary>
	/// <param name="p_nAreaNo">No.</param>
	/// <param name="p_AreaData">エリアデータ</param>
	void Area_Open(int p_nAreaNo, MapTable.AreaData p_AreaData)
	{
		StartCoroutine(Area_Open_Exec(p_nAreaNo, p_AreaData));
	}
	/// <summary>
	/// Hides footer and buttons, waits a frame, blocks touch, zooms toward the area unless
	/// returning from an event battle, builds the area map, fades it in over 0.4 seconds, then
	/// hides the world map and restores touch.
	/// </summary>
	IEnumerator Area_Open_Exec(int p_nAreaNo, MapTable.AreaData p_AreaData)
	{
		CommonUI.instance.footer.Close(true);
		onEvent(eEvent.ButtonBar, 0);
		onEvent(eEvent.ButtonDogaga, 0);
		onEvent(eEvent.ButtonEvent, 0);

		yield return new WaitForEndOfFrame();

		if (m_WorldMap != null)
		{
			TouchDisable.isDisable = true;
			// エリアに向かって
			if (!GameInfo.instance.isEventBattleEnd)
			{
				onEvent(eEvent.FocusZoom, p_nAreaNo);
				yield return new WaitForSeconds(0.3f);
			}

			// AreaInit runs only with a world map; the resume and debug paths rely on GameInfo
			// already holding the area.
			GameInfo.instance.AreaInit(p_nAreaNo, m_CurrentEventType);
		} else
		{
			TouchDisable.isDisable = true;
		}

		CommonUI.instance.header.DiaCoinButton_Enable(false);

		// A "debug" init param builds the area map in view-only mode.
		bool bDebugViewOnly = ((string)initParam == "debug");
		// The area map gets its own instantiator, separate from m_Instantiator.
		PrefInstantiater a_Instantiater = PrefInstantiater.Create();
		m_AreaMap = a_Instantiater.Build<AreaMap>(c_AreaMapPref);
		m_AreaMap.Init(m_nMapNo, p_nAreaNo, p_AreaData, m_CurrentEventType, new OnEvent(onEvent), bDebugViewOnly);

		m_AreaMap.panel.alpha = 0.0f;
		var a_Size = GameUtils.ScreenSize();
		// Sizes the panel to the full screen before fading it in.
		m_AreaMap.panel.SetRect(0,0, a_Size.x, a_Size.y);			
		TweenAlpha TA = TweenAlpha.Begin(m_AreaMap.panel.gameObject, 0.4f, 1.0f);
		yield return new WaitForSeconds(0.4f);

		if (m_WorldMap != null)
		{
			m_WorldMap.gameObject.SetActive(false);
		}
		TouchDisable.isDisable = false;
	}

	/// <summary>
	/// マップを閉じる
	/// </summary>
	void Area_Close()
	{
		if (m_AreaMap == null)
		{
			return;
		}

		StartCoroutine(Area_Close_Exec());
	}
	IEnumerator Area_Close_Exec()
	{
		// Remembers the touch state and restores it at the end, so a block set elsewhere is kept.
		bool a_KeepTouch = TouchDisable.isDisable;
		TouchDisable.isDisable = true;

		if (m_WorldMap != null)
		{
			m_WorldMap.gameObject.SetActive(true);

			onEvent(eEvent.UnFocus);
		}

		m_AreaMap.Destroy();

		// AreaMapの表示を戻して
		// マップが出ている間に消えるようDestroyはかなり待って呼ぶ
		TweenAlpha TA = TweenAlpha.Begin(m_AreaMap.panel.gameObject, 0.4f, 0.0f);
		// Waits 1.1 seconds, well past the 0.4 second fade, before destroying the area map object.
		yield return new WaitForSeconds(1.1f);

		Destroy(m_AreaMap.gameObject);
		m_AreaMap = null;

		// Restores footer, bar button, dogaga icon and event banners hidden by Area_Open.
		CommonUI.instance.footer.Open(true, false);
		if (m_BarButton != null)
		{
			m_BarButton.gameObject.SetActive(true);
		}

		onEvent(eEvent.ButtonDogaga, 1);
		onEvent(eEvent.ButtonEvent, 1);

		TouchDisable.isDisable = a_KeepTouch;
	}

	/// <summary>
	/// スクリプトコマンドコールバック
	/// </summary>
	/// <param name="p_ScriptCommand">呼び出し元</param>
	/// <param name="p_Command">コマンド</param>
	/// <param name="p_Param">パラメータ文字列</param>
	/// <param name="p_Callback">終了したら返すコールバック</param>
	private void onScriptCommandCallback(TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, System.Action<int> p_Callback)
	{
		TADebug.Log(eTAG, "Cmd = " + p_Command + " / " + p_Param);

		// 共通処理
		if (HotdogUtils.instance.onScriptCommandCallback(p_ScriptCommand, p_Command, p_Param, p_Callback))
		{
			return;
		}

		// Unless a command takes over the callback, p_Callback gets 0 right away, unknown commands
		// included.
		bool bCallback = false;

		switch (p_Command)
		{
			//-------------------------------------------
			case "footerBarButton_focus":
			{
				UIButtonTween target = CommonUI.instance.footer.buttons["bar"];

				// A parameter of "1" turns the focus on; anything else turns it off.
				HotdogUtils.instance.Tutorial_ButtonFocus(target, p_Param == "1" ? true : false, 8);
			}
			break;

			case "footerBarButton_wait":
			{
				UIButtonTween target = CommonUI.instance.footer.buttons["bar"];

				// Hands the callback to the tutorial wait so the script resumes only after the bar
				// button is pressed.
				HotdogUtils.instance.Tutorial_ButtonWait(target, p_Callback);
				bCallback = true;
			}
			break;
		}
		if (!bCallback && p_Callback != null)
		{
			p_Callback.Invoke(0);
		}
	}

#region GUITEST
	/// <summary>
	/// Position and size of the debug window, updated as it is dragged.
	/// </summary>
	private Rect m_TestWinRect = new Rect(0f, 80f, 340f, 580f);
	private Vector2 m_TestScrollPos = new Vector2(0f, 0f);
	private float m_DbgTimeScale = 1f;
	private float m_DbgTimeScaleLast = 1f;

	/// <summary>
	/// デバッグＧＵＩ
	/// </summary>
	public void OnGUITest(int p_nWindowID)
	{
		// GUI.Window returns the moved rect, which is stored so the window keeps its position next
		// frame.
		m_TestWinRect = GUI.Window(p_nWindowID, m_TestWinRect, OnGUITestWindow, "Room");
	}

	/// <summary>
	/// デバッグＧＵＩ
	/// </summary>
	public void OnGUITestWindow(int p_nWindowID)
	{
		m_TestScrollPos = GUILayout.BeginScrollView(m_TestScrollPos,
			GUILayout.Width(320f),
			GUILayout.Height(500f)
		);

		GUILayout.BeginVertical("box");

		// Sets the player level to the current area's required level and redraws the header.
		if (GUILayout.Button("プレイヤーレベル自動設定"))
		{
			if (GameInfo.instance.currentMapData != null)
			{
				int nAreaNo = GameInfo.instance.currentAreaNo;
				int nLevel = GameInfo.instance.currentMapData.areaList[nAreaNo].Level;
				GameInfo.instance.myInfo.level = nLevel;
				CommonUI.instance.header.DrawUpdate();
			}
		}

		if (GUILayout.Button("AllOpen"))
		{
			// Opens or closes all areas of map 1, then reloads the map scene to show the change.
			GameInfo.instance.myInfo.AreaOpenInfo_dbgAllOpen(1);
			GameSystem.SceneMove(defSystem.Scene.MAP, () => { }, null);
		}
		
		if (GUILayout.Button("AllClose"))
		{
			GameInfo.instance.myInfo.AreaOpenInfo_dbgAllClose(1);
			GameSystem.SceneMove(defSystem.Scene.MAP, () => { }, null);
		}
		
		if (GUILayout.Button("Dump"))
		{
			SceneBase s = FindObjectOfType<SceneBase>();
			scn_Title t = FindObjectOfType<scn_Title>();
			GameObject r = GameObject.Find("scn_Room");

			Debug.Log("Dump = " + s + ", " + t + ", " + r);
		}
		
		if (GUILayout.Button("Change"))
		{
			GameSystem.SceneMove(defSystem.Scene.TITLE, () => { }, null);
		}
		
		if (GUILayout.Button("Reboot"))
		{
			GameSystem.SceneMove(defSystem.Scene.REBOOT, () => { }, null);
		}
		
		if (GUILayout.Button("チュートリアル\u3000アイテム使用\u3000リセット"))
		{
			TutoHelper.instance.Reset(TutoHelper.eTuto.t019);
		}

		GUILayout.EndVertical();
		GUILayout.EndScrollView();

		// The drag area covers the whole window.
		GUI.DragWindow(new Rect(0, 0, m_TestWinRect.width, m_TestWinRect.height));
	}
#endregion
}
