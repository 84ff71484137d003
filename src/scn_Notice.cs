/*
 * Shows a notice scene. It waits for common initialisation and for sound to be ready, then blocks
 * touch and shows each picture prefab for one second in turn. It then marks the Riyoukiyaku
 * confirmation on the player and moves to the title scene. A debug GUI window is registered in
 * Awake and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class scn_Notice : SceneBase {
	public Font ttFont;
	public UIAtlas uiAtlas;

	public GameObject[] prefPictures;

	// 仮テスト用ウィンドウ関連
	Rect m_TestWinRect = new Rect(0, 80, 340, 580);
	Vector2 m_TestScrollPos = new Vector2(0, 0);
	float m_DbgTimeScale = 1.0f;
	float m_DbgTimeScaleLast = 1.0f;

	static string eTAG = "scn_Notice";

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
		bool a_bWait = true;
		// CommonInit reports completion through a callback, so the flag lets this coroutine poll
		// once per frame until it fires.
		def.CommonInit(defSystem.Scene.NOTICE, ()=>{
			a_bWait = false;
		});
		while(a_bWait){ yield return 0;}
		while(!SoundHelper.instance.isReady){ yield return 0;}

		TouchDisable.Create(PanelManager.instance.uiRoot.transform);

		// Set before the pictures play, so the per-frame methods stop returning early from here
		// on.
		m_bInitialized = true;

		// Null slots are skipped without delay, so three non-null prefabs keep the scene up for
		// about three seconds after initialisation.
		foreach(var a_Pref in prefPictures){
			if(a_Pref == null){
				continue;
			}
			var a_Obj = GameObject.Instantiate(a_Pref);
			GameUtils.AttachChild(PanelManager.instance.alignmanMid.gameObject, a_Obj);
			yield return new WaitForSeconds(1.0f);

			Destroy(a_Obj);
		}
		// The confirmation is written only when it is not already set.
		if(!PlayerInfo.instance.isRiyoukiyakuConfirmed()){
			PlayerInfo.instance.RiyoukiyakuConfirmed();
		}

		GameSystem.SceneMove(defSystem.Scene.TITLE, ()=>{});
	}

	void Update()
	{
		if(!m_bInitialized){
			return;
		}
	}

	// シーン更新時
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

	public void OnGUITest(int p_nWindowID)
	{
		// GUI.Window returns the dragged rectangle, and storing it keeps the window's position
		// from frame to frame.
		m_TestWinRect = GUI.Window(p_nWindowID, m_TestWinRect, OnGUITestWindow, "Test");
	}

	public void OnGUITestWindow(int p_nWindowID)
	{
		m_TestScrollPos = GUILayout.BeginScrollView(m_TestScrollPos, GUILayout.Width(320), GUILayout.Height(500));
		GUILayout.BeginVertical("box");
		GUILayout.EndVertical();
		GUILayout.EndScrollView();

		GUI.DragWindow(new Rect(0, 0, m_TestWinRect.width, m_TestWinRect.height));
	}
}
