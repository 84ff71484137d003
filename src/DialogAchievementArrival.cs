/*
 * Shows the dialog for a reached milestone, which is one row of the level-up bonus table. Start
 * looks up the row, puts its title into the localized message and waits for the dialog to open. It
 * then plays an effect and a sound and, after one second, shows the button.
 */
using UnityEngine;
using System.Collections;
using obvitro.network;

// レベルアップ達成ダイアログ
public class DialogAchievementArrival : Dialog {
	/////////////////////////////////////////////////////
	// instance
	public static string eTAG = "DialogAchievementArrival";
	
	/// <summary>
	/// Dialog shown when a level milestone is reached. The uid is the ID of its row in the level-up bonus table.
	/// </summary>
	public static DialogAchievementArrival Create(int p_AchievementUID, UnityEngine.Transform parent, onDialogButtonDidPush del)  {
		DialogAchievementArrival instance = ResourceManager.PrefabLoadAndInstantiate<DialogAchievementArrival>(
			"Menu/DialogAchievementArrival");
		
		//BasePositionからのオフセットを加味したtransformになっていると思われるのでここで初期化
		instance.AttachParent(parent);
		instance.gameObject.SetActive(false);
		
		instance.Init(p_AchievementUID, del);

		return instance;
	}
	
	/////////////////////////////////////////////////////
	int m_AchievementUID;
	
	// Use this for initialization
	public void Init(int p_AchievementUID, onDialogButtonDidPush p_Del)
	{
		//コールバック
		this.del = p_Del;
		
		m_AchievementUID = p_AchievementUID;

		m_bWaitOpen = true;
	}

	/////////////////////////////////////////////////////
	public TANGUIScrollContainer scrollContainer;
	public GameObject effectRoot;
	public GameObject prefEffect;
	/////////////////////////////////////////////////////

	IEnumerator Start()
	{
		// Touch input stays disabled from here until the button reappears at the end, so the
		// dialog cannot be dismissed during the effect.
		TouchDisable.isDisable = true;
		
		base.Start();
		
		//ボタンは非表示とする。
		buttons[0].gameObject.SetActive(false);
		
		//タイトルを描画
		if(GameInfo.instance.c_LevelUpBonusTable == null){ GameInfo.instance.LevelUpBonusTable_Init(); }
		// The table is built on first use just above, and the row is matched by comparing nID with
		// the uid given to Create.
		GameInfo.LevelUpBonus a_LevelUpBonusData = GameInfo.instance.c_LevelUpBonusTable.Find(data => data.nID == m_AchievementUID);
		
		string a_Title = a_LevelUpBonusData.title;
		MessageSet(string.Format(Localization.Get("dialog_achievement_arrival_message"), a_Title));

		m_bWaitOpen = false;
		while(!m_bOpened)	yield return 0;
		
		
		// The effect is created only after the dialog reports that it has opened, so it plays on a
		// visible dialog.
		FxDraw a_FxDraw = FxDraw.Create(prefEffect, effectRoot.transform, Vector3.zero, 24);
		TANGUIUtil.DepthOffset(a_FxDraw.gameObject, 16);
		
		// ＳＥ
		SoundHelper.instance.SePlay(SoundHelper.eNo.jin_levelup);

		// 間
		yield return new WaitForSeconds(1.0f);
		
		//ボタン表示
		buttons[0].gameObject.SetActive(true);
		
		// Touch is turned back on only after the one-second pause and after the button is shown.
		TouchDisable.isDisable = false;
	}	
	
	// Update is called once per frame
	void Update () {
	}
}
