/*
 * Sets up the book-selection scene once shared initialization has finished, and exposes a debug
 * window for jumping to other scenes. Start waits for CommonInit's callback, then sets the menu
 * background, builds the prefab layout, opens the header, closes the footer and stops the BGM. It
 * then registers a HotdogPress handler that moves to ROOM and runs Login_Check. Awake and
 * OnDestroy add and remove the debug GUI delegate, and script commands go to HotdogUtils first.
 */
using System;
using UnityEngine;

public class scn_Book : SceneBase
{
	const string eTAG = "scn_Book";
	PrefInstantiater m_Instantiator;
	/// <summary>
	/// Holds no layouts, so Build in Start is given an empty array.
	/// </summary>
	static PrefInstantiater.Layout[] c_Prefs = new PrefInstantiater.Layout[]{		};


	Rect m_TestWinRect = new Rect(0f, 80f, 340f, 580f);
	Vector2 m_TestScrollPos = new Vector2(0f, 0f);
	float m_DbgTimeScale = 1.0f;
	float m_DbgTimeScaleLast = 1.0f;
	void Awake()
	{
		// Paired with GUIDrawDelegateRemove in OnDestroy, so the scene's GUI delegate is taken out
		// when the scene is destroyed.
		TADebug.GUIDrawDelegateAppend(eTAG, OnGUITest);
	}

	void OnDestroy()
	{
		TADebug.Log(eTAG, "OnDestroy");
		TADebug.GUIDrawDelegateRemove(OnGUITest);
	}

	System.Collections.IEnumerator Start()
	{					
		bool a_bWait = true;
		def.CommonInit(defSystem.Scene.BOOK, () => { a_bWait = false; });
		while(a_bWait) yield return 0;
		MenuBg.instance.Set(MenuBg.eType.BookSelect);
		
		m_Instantiator = PrefInstantiater.Create();
		m_Instantiator.Build(c_Prefs);

		CommonUI.instance.header.Open(false);
		CommonUI.instance.header.DiaCoinButton_Enable(true);
		CommonUI.instance.header.ItemSlot_Enable(false);
		CommonUI.instance.header.ItemSlot_Close(false);
		CommonUI.instance.header.ItemSlot_PleaseEnable(false);

		CommonUI.instance.footer.Close(false);

		SoundHelper.instance.BgmStop();

		HotdogUtils.instance.HotdogPress(()=>{
			GameSystem.SceneMove(defSystem.Scene.ROOM, ()=>{});
		});
		HotdogUtils.instance.Login_Check();

		// Set last, so Update and OnUpdate return early until every step above has run.
		m_bInitialized = true;
	}
	
	void Update()
	{		
		if(m_bInitialized == false)
			return;
	}
	public override void OnUpdate()
	{
		if(m_bInitialized == false)
			return;
	}
	public override void OnLateUpdate()
	{
		
	}
	public override void OnFixedUpdate()
	{
		
	}

    void onScriptCommandCallback(TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, Action<int> p_Callback)
	{
		TADebug.Log(eTAG, "Cmd = " + p_Command + " / " + p_Param);
		// When HotdogUtils reports the command as handled, this method returns and leaves the
		// callback to it.
		if(HotdogUtils.instance.onScriptCommandCallback(p_ScriptCommand, p_Command, p_Param, p_Callback))
			return;


		bool bCallback = false;
		
		switch(p_Command)
		{
		}

		// The switch has no cases, so bCallback stays false and any non-null callback is called
		// with 0.
		if(!bCallback)
		{
			if(p_Callback != null)
				p_Callback(0);
		}
	}

	#region Test
	public void OnGUITest(int p_nWindowID)
	{
		m_TestWinRect = GUI.Window(p_nWindowID, m_TestWinRect, OnGUITestWindow, "Room");
	}
	
	public void OnGUITestWindow(int p_nWindowID)
	{
		m_TestScrollPos = GUILayout.BeginScrollView(m_TestScrollPos, GUILayout.Width(320f), GUILayout.Height(500f));
	
		GUILayout.BeginVertical("box");
		{
			if(GUILayout.Button("Change"))
			{
				GameSystem.SceneMove(defSystem.Scene.TITLE, ()=>{});
			}

			if(GUILayout.Button("Reboot"))
			{
				GameSystem.SceneMove(defSystem.Scene.REBOOT, ()=>{});
			}			
		}
		GUILayout.EndVertical();
		
		GUILayout.EndScrollView();


		// The drag area covers the whole window, so it can be dragged from any point.
		GUI.DragWindow(new Rect(0f, 0f, m_TestWinRect.width, m_TestWinRect.height));
	}
	#endregion	
}
