/*
 * Runs the room scene. After common init and loading the menu_bg bundle, it builds four buttons
 * from a layout table and keeps them hidden while an optional tutorial script runs. It then opens
 * the header and shows the buttons that the player's features allow. Next it may run a second
 * tutorial, and when news or login bonus is enabled it fetches news, login, login bonus and event
 * data in one request. Script commands from the tutorials go to HotdogUtils first and are handled
 * here otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class scn_Room : SceneBase {

	const string eTAG = "scn_Room";

	/// <summary>
	/// Layout table passed to PrefInstantiater.Build. The first string of each entry is the key
	/// that Start passes to Get, so a renamed key must be matched there. BarButton is
	/// centre-aligned, and the other three are top-aligned at x = ±240.
	/// </summary>
	private static PrefInstantiater.Layout[] c_Prefs = new PrefInstantiater.Layout[]
	{
		new PrefInstantiater.Layout("BarButton",
									"Room/BarButton",
									false,
									0,
									PanelManager.eLayer.Mid,
									AlignManager.eAlign.Center,
									new Vector3(-6f, -111f, 0f)),
		new PrefInstantiater.Layout("ConfigButton",
									"Room/ConfigButton",
									false,
									0,
									PanelManager.eLayer.Mid,
									AlignManager.eAlign.Top,
									new Vector3(240f, -180f, 0f)),
		new PrefInstantiater.Layout("NewsButton",
									"Room/NewsButton",
									false,
									0,
									PanelManager.eLayer.Mid,
									AlignManager.eAlign.Top,
									new Vector3(-240f, -180f, 0f)),
		new PrefInstantiater.Layout("HotdogButton",
									"Room/HotdogButton",
									false,
									0,
									PanelManager.eLayer.Mid,
									AlignManager.eAlign.Top,
									new Vector3(-240f, -300f, 0f)),
	};

	private PrefInstantiater m_Instantiator;
	/// <summary>
	/// Holds the "BarButton" instance; its clicks go to onBarButtonDidPush.
	/// </summary>
	private UIButtonTween m_MapButton;
	private UIButtonTween m_ConfigButton;
	private UIButtonTween m_NewsButton;
	private UIButtonTween m_HotdogButton;

	// 起動直後に呼ばれるイベント
	void Awake()
	{
		TADebug.GUIDrawDelegateAppend(eTAG, OnGUITest, 1);
	}

	// ゲームオブジェクトが破棄される時に呼ばれるイベント
	void OnDestroy()
	{
		TADebug.Log(eTAG, "OnDestroy");
		TADebug.GUIDrawDelegateRemove(OnGUITest);
	}

	// 最初のフレーム更新の前に呼ばれるイベントです。
	IEnumerator Start ()
	{
		// CommonInit signals completion through a callback, and the coroutine polls this flag each
		// frame until it fires.
		bool a_bWait = true;
		def.CommonInit(defSystem.Scene.ROOM, ()=>{
			a_bWait = false;
		});
		while(a_bWait){ yield return 0;}

		a_bWait = true;
		// The loader's status is ignored, so the scene continues whether or not the load
		// succeeded. The bundle is unloaded below, once MenuBg and the buttons are set up.
		HotdogAssetBundleLoader.LoadAsync("menu_bg", (bool stat)=>{
			a_bWait = false;
		});
		while(a_bWait){ yield return 0;}

		///////////////////////////////////
		// このシーン用
		///////////////////////////////////
		SoundHelper.instance.BgmPlay(SoundHelper.eNo.bgm_title);
		MenuBg.instance.Set(MenuBg.eType.Room, 0, null);

		m_Instantiator = PrefInstantiater.Create();
		m_Instantiator.Build(c_Prefs);
		// Each button is wired by method name and then hidden, so nothing can be pressed until the
		// tutorial check and the header setup have finished.
		m_MapButton = m_Instantiator.Get<UIButtonTween>("BarButton");
		m_MapButton.onClickEventSet(this, "onBarButtonDidPush", "BarButton", 0);
		m_MapButton.gameObject.SetActive(false);
		m_ConfigButton = m_Instantiator.Get<UIButtonTween>("ConfigButton");
		m_ConfigButton.onClickEventSet(this, "onConfigButtonDidPush", "ConfigButton", 0);
		m_ConfigButton.gameObject.SetActive(false);
		m_NewsButton = m_Instantiator.Get<UIButtonTween>("NewsButton");
		m_NewsButton.onClickEventSet(this, "onNewsButtonDidPush", "NewsButton", 0);
		m_NewsButton.gameObject.SetActive(false);
		m_HotdogButton = m_Instantiator.Get<UIButtonTween>("HotdogButton");
		m_HotdogButton.onClickEventSet(this, "onHotdogButtonDidPush", "HotdogButton", 0);
		m_HotdogButton.gameObject.SetActive(false);

		HotdogAssetBundleLoader.Unload("menu_bg", true);

		// From here the per-frame methods no longer return early, although Start keeps running
		// below.
		m_bInitialized = true;

		a_bWait = true;
		// TutorialScript_Exec returns whether the tutorial runs. If it does, the map button is
		// disabled and the header and footer are closed until the end callback stops the script,
		// re-enables the button and releases the wait. Otherwise the flag is cleared and Start
		// goes straight on.
		if(HotdogUtils.instance.TutorialScript_Exec(TutoHelper.eTuto.t001, (int stat) => {
			HotdogUtils.instance.ScriptStop();
			m_MapButton.enabled = true;
			a_bWait = false;
		}, onScriptCommandCallback)){
			// チュートリアル専用態勢
			m_MapButton.enabled = false;
			CommonUI.instance.header.Close(false);
			CommonUI.instance.footer.Close(false);
			while(a_bWait){ yield return 0;}
		}
		else{
			a_bWait = false;
		}

		///////////////////////////////////
		// 共通UI
		///////////////////////////////////
		CommonUI.instance.header.Open(false);
		// Header and footer are configured only after any first tutorial has ended.
		CommonUI.instance.header.DiaCoinButton_Enable(true);
		CommonUI.instance.header.ItemSlot_Enable(false);
		CommonUI.instance.header.ItemSlot_Close(false, true);
		CommonUI.instance.header.ItemSlot_PleaseEnable(false);
		CommonUI.instance.footer.Close(false);

		///////////////////////////////////
		// このシーン用
		///////////////////////////////////

		m_MapButton.gameObject.SetActive(true);
		// The map button is always shown, while config, news and hotdog depend on the player's
		// feature flags.
		if(GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.ConfigAtRoom)) m_ConfigButton.gameObject.SetActive(true);
		if(GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.News)) m_NewsButton.gameObject.SetActive(true);
		if(GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.Hotdog)) m_HotdogButton.gameObject.SetActive(true);

		// Dummy means no tutorial. Only t012 is checked, so a_Tuto ends up either Dummy or t012.
		TutoHelper.eTuto a_Tuto = TutoHelper.eTuto.Dummy;
		if(TutoHelper.instance.needTutorial(TutoHelper.eTuto.t012)){
			a_Tuto = TutoHelper.eTuto.t012;
		}
		if(a_Tuto != TutoHelper.eTuto.Dummy){
			a_bWait = true;
			HotdogUtils.instance.TutorialScript_Exec(a_Tuto, (int stat) => {
				HotdogUtils.instance.ScriptStop();
				a_bWait = false;
			}, onScriptCommandCallback, PanelManager.instance.alignmanScript);
			while(a_bWait){ yield return 0;}
		}

		// 最新の情報を取る
		bool a_bComp = false;
		obvitro.network.ResultLoginBonusCheck a_LBC = null;
		obvitro.network.ResultNewsGet a_News = null;
		obvitro.network.ResultEventGet a_Event = null;
		if( GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.News) ||
			GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.LoginBonus))
		{
			a_bWait = true;
			// One Get call carries five requests with a single results callback. The three results
			// used later are read from that shared Results object.
			obvitro.network.TANetworkManager.instance.Get(
				obvitro.network.TANetworkManager.instance.news_get(),
				obvitro.network.TANetworkManager.instance.user_login(),
				obvitro.network.TANetworkManager.instance.user_modify_at_login(GameInfo.instance.myInfo),
				obvitro.network.TANetworkManager.instance.login_bonus_check(),
				obvitro.network.TANetworkManager.instance.event_get(),
				(obvitro.network.Results results)=>{
				if(results.resCode == 200){
					a_LBC = results.Get<obvitro.network.ResultLoginBonusCheck>();
					a_News = results.Get<obvitro.network.ResultNewsGet>();
					a_Event = results.Get<obvitro.network.ResultEventGet>();
					a_bComp = true;
				}
				a_bWait = false;
			}, true);
			while(a_bWait){ yield return 0;}
		}

		if(a_bComp){
			// Runs only after a successful fetch: keywords are applied, the dia total is cleared
			// for the server and saved, then the fetched event list replaces the current one.
			def.Keyword_Apply();
			GameInfo.instance.myInfo.Dia_TotalClearForServer();
            GameInfo.Save(false);

			GameInfo.instance.currentEventList = a_Event.events;

			if(GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.News)){
				// ニュース更新確認
				a_bWait = true;
				HotdogUtils.instance.News(a_News, (bool stat) => {
					a_bWait = false;
				});
				while(a_bWait){ yield return 0;}
			}

			// ログインボーナスチェック
			if(GameInfo.instance.myInfo.Feauture_isEnable(NMyInfo.eFeauture.LoginBonus)){
				a_bWait = true;
				HotdogUtils.instance.LoginBonus(a_LBC, (bool stat) => {
					a_bWait = false;
				});
				while(a_bWait){ yield return 0;}
			}
		}

		// Reached on every path at the end of Start, whether or not the fetch ran or succeeded.
		HotdogUtils.instance.Sp_Update_Now();
	}

	/// <summary>
	/// Handles commands from the tutorial scripts. When HotdogUtils takes a command and returns
	/// true, this method returns without calling p_Callback. Otherwise "hotdogButton" and
	/// "tuto_00_arrow" are handled here, and every command that reaches the end, known or not, gets
	/// p_Callback(0) so the script can move on.
	/// </summary>
	void onScriptCommandCallback(TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, System.Action<int> p_Callback)
	{
		TADebug.Log(eTAG, "Cmd = " + p_Command + " / " + p_Param);
		if(HotdogUtils.instance.onScriptCommandCallback(p_ScriptCommand, p_Command, p_Param, p_Callback)){
			return;
		}
		switch(p_Command){
		case "hotdogButton":
		{
			m_MapButton.enableIdle = true;
			m_MapButton.gameObject.SetActive(true);
		}
		break;
		case "tuto_00_arrow":
			// Param "1" starts the finger pointer on the map button, and any other value ends it.
			if(p_Param == "1"){
				TutoHelper.instance.FingerPointer_Start(m_MapButton.gameObject, PanelManager.instance.alignmanMid.alignCenter.gameObject, 8, 0, 0);
			}
			else{
				TutoHelper.instance.FingerPointer_End();
			}
			break;
		}

		if(p_Callback != null){
			p_Callback(0);
		}
	}

	void Update()
	{
		if(!m_bInitialized){
			return;
		}
	}

	//シーン更新時
	public override void OnUpdate ()
	{
		if(!m_bInitialized){
			return;
		}
	}

	public override void OnLateUpdate ()
	{
	}

	public override void OnFixedUpdate ()
	{
	}

	// ボタン押した時
	public void onBarButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onBarButtonDidPush");
		SoundHelper.instance.SePlay(SoundHelper.eNo.se_ui_ok);
		// The default destination is BAR. While tutorial t002 is still needed, the button leads to
		// MAP with a different BGM instead.
		defSystem.Scene next = defSystem.Scene.BAR;
		if(TutoHelper.instance.needTutorial(TutoHelper.eTuto.t002)){
			next = defSystem.Scene.MAP;
			SoundHelper.instance.BgmPlay_CrossFade(SoundHelper.eNo.bgm_parallelworld);
		}
		else{
			SoundHelper.instance.BgmPlay_CrossFade(SoundHelper.eNo.bgm_bar);
		}
		GameSystem.SceneMove(next, ()=>{});
	}

	public void onConfigButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onConfigButtonDidPush");
		HotdogUtils.instance.Config(()=>{});
	}

	public void onNewsButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onNewsButtonDidPush");
		// The callback ignores its status, so nothing follows when the news view ends.
		HotdogUtils.instance.News(true, (bool stat)=>{});
	}

	public void onHotdogButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onHotdogButtonDidPush");
		GameSystem.SceneMove(defSystem.Scene.BOOK, ()=>{});
	}

	// 仮テスト用ウィンドウ関連
	Rect m_TestWinRect = new Rect(0, 80, 340, 580);
	/// <summary>
	/// GUI.Window returns the dragged rectangle, and storing it keeps the debug window's position
	/// between frames.
	/// </summary>
	Vector2 m_TestScrollPos = new Vector2(0, 0);
	float m_DbgTimeScale = 1.0f;
	float m_DbgTimeScaleLast = 1.0f;

	public void OnGUITest(int p_nWindowID)
	{
		m_TestWinRect = GUI.Window(p_nWindowID, m_TestWinRect, OnGUITestWindow, "Room");
	}

	public void OnGUITestWindow(int p_nWindowID)
	{
		m_TestScrollPos = GUILayout.BeginScrollView(m_TestScrollPos, GUILayout.Width(320), GUILayout.Height(500));
		GUILayout.BeginVertical("box");
		if(GUILayout.Button("Change")){
			GameSystem.SceneMove(defSystem.Scene.TITLE, ()=>{});
		}

		if(GUILayout.Button("Dump")){
			// Logs the SceneBase found, any scn_Title, and the object named by eTAG, so a leftover
			// scene object shows up in the output.
			var a_Scene = GameObject.FindObjectOfType<SceneBase>();
			var a_Title = GameObject.FindObjectOfType<scn_Title>();
			var a_Obj = GameObject.Find(eTAG);
			Debug.Log("Dump = " + a_Scene + ", " + a_Title + ", " + a_Obj);
		}

		if(GUILayout.Button("Dialog OK")){
			Dialog a_Dialog = DialogHelper.Create(
				"title",
				"message",
				Dialog.eType.OK,
				true,
				null,
				(Dialog dialog, string buttonTag)=>{
					// The button tag is logged only in Close's completion callback, after the
					// dialog has closed.
					dialog.Close(true, (Dialog dialog_)=>{
						TADebug.Log(eTAG, "Dialog=" + buttonTag);
					});
				},
				null
			);
			a_Dialog.ButtonLabelSet(0, "OK", Dialog.eColor.Blue);
			a_Dialog.Open();
		}

		if(GUILayout.Button("DialogYesNo")){
			Dialog a_Dialog = DialogHelper.Create(
				"title",
				"message",
				Dialog.eType.YesNo,
				true,
				null,
				(Dialog dialog, string buttonTag)=>{
					dialog.Close(true, (Dialog dialog_)=>{
						TADebug.Log(eTAG, "DialogYesNo=" + buttonTag);
					});
				},
				null
			);
			// Button index 0 is labelled No and index 1 Yes.
			a_Dialog.ButtonLabelSet(0, "No", Dialog.eColor.Blue);
			a_Dialog.ButtonLabelSet(1, "Yes", Dialog.eColor.Blue);
			a_Dialog.Open();
		}

		if(GUILayout.Button("DialogWebView High")){
			// The "High" variant passes a null parent, while the "Middle" variant below parents
			// the dialog under alignmanMid.
			DialogWebView a_Dialog = DialogWebView.Create(
				"http://yahoo.co.jp/",
				true,
				true,
				null,
				(Dialog dialog, string buttonTag)=>{
					dialog.Close(true, (Dialog dialog_)=>{
						TADebug.Log(eTAG, "Dialog=" + buttonTag);
					});
				}
			);
			a_Dialog.Open();
		}

		if(GUILayout.Button("DialogWebView Middle")){
			Transform parent = PanelManager.instance.alignmanMid.transform;
			DialogWebView a_Dialog = DialogWebView.Create(
				"http://yahoo.co.jp/",
				true,
				true,
				parent,
				(Dialog dialog, string buttonTag)=>{
					dialog.Close(true, (Dialog dialog_)=>{
						TADebug.Log(eTAG, "Dialog=" + buttonTag);
					});
				}
			);
			a_Dialog.Open();
		}

		if(GUILayout.Button("Change")){
			GameSystem.SceneMove(defSystem.Scene.TITLE, ()=>{});
		}
		// Goes through the REBOOT scene, which tears down objects and reloads scn_Title.
		if(GUILayout.Button("Reboot")){
			GameSystem.SceneMove(defSystem.Scene.REBOOT, ()=>{});
		}
		GUILayout.EndVertical();
		GUILayout.EndScrollView();

		GUI.DragWindow(new Rect(0, 0, m_TestWinRect.width, m_TestWinRect.height));
	}
}
