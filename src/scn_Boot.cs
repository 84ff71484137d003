using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class scn_Boot : SceneBase
{
	static string eTAG = "scn_Boot";
	public defSystem.Scene initScene;
	public GameObject tipsRoot;

	void Awake()
	{
		QualitySettings.vSyncCount = defSystem.c_VSYNC;
		Application.targetFrameRate = defSystem.c_FPS;
	}

	IEnumerator Start()
	{
		bool a_bWait = true;
		// Common setup must finish before the battle recovery check uses shared systems.
		def.CommonInit(defSystem.Scene.NOTICE, () => { a_bWait = false; });
		while(a_bWait)
			yield return 0;

		defSystem.Scene a_InitScene = initScene;
		a_bWait = true;
		// NULL means no battle to resume, so the scene chosen in the inspector is kept.
		// A resumed battle (or map) needs the bundles, so it is reached through DOWNLOAD.
		HotdogUtils.instance.BattleRecoverConfirm_Start((defSystem.Scene nextScene)=>{ if(nextScene!=defSystem.Scene.NULL){ scn_Download.nextScene = nextScene; a_InitScene = defSystem.Scene.DOWNLOAD; } a_bWait = false; });
		while(a_bWait)
			yield return 0;
		GameSystem.SceneLoad(a_InitScene);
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
}
