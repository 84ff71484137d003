/*
 * Shows a cat reaching a new level. Init draws the profile at the old level with the exp gauge
 * already at the new values. Once the dialog opens, Start plays a particle and waits one second.
 * It then writes the message, switches the stats to the new level, animates the gauge, pops up the
 * stat differences and plays the level-up sound.
 */
using UnityEngine;
using System.Collections;

public class DialogCatLevelUp : Dialog
{
	public static string eTAG = "DialogCatLevelUp";

	public GameObject	catDetailRoot;
	public UISprite title;
	public CatIconDraw prefCatIconDraw;
	public CatDetailDraw prefCatDetailDraw;
	public GameObject prefParticle;

	GameInfo.stBattleResult.stLevelUp m_LCat;
	bool m_bError;
	bool m_bDrawLevelUpMessage;
	CatDetailDraw m_CatDetailDraw;
	
	//=========================================================
	public static DialogCatLevelUp Create(GameInfo.stBattleResult.stLevelUp p_LCat, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		string a_path = "Menu/DialogCatLevelUp";
		DialogCatLevelUp a = ResourceManager.PrefabLoadAndInstantiate<DialogCatLevelUp> (a_path);
		a.AttachParent(parent);
		a.gameObject.SetActive(false);
		a.Init(p_LCat, del);
		return a;
	}

	public void Init(GameInfo.stBattleResult.stLevelUp p_LCat, Dialog.onDialogButtonDidPush p_Del)
	{
		m_LCat = p_LCat;
		NCat p_NCat = m_LCat.NCat;
		CharTable.Data catInfo = def.instance.catTable.tableList[p_NCat.charID];

		// Init always sets this, so Start's message branch runs every time.
		m_bDrawLevelUpMessage = true;

		del = p_Del;
		m_bError = false;

		//猫プロフィール
		m_CatDetailDraw = GameObject.Instantiate<CatDetailDraw>(prefCatDetailDraw);
		m_CatDetailDraw.Init(p_NCat, p_LCat.currentLevel, p_LCat.currentExp, false);
		m_CatDetailDraw.expGageDraw.Init ();
		// Set here with the flag false, and again in Start with true after the delay.
		m_CatDetailDraw.expGageDraw.Set (p_LCat.nextExp, p_LCat.nextMaxExp, false, null);
		GameUtils.AttachChild(catDetailRoot, m_CatDetailDraw.gameObject);

		// Left empty so the message appears only after the particle delay in Start.
		messageLabel.text = null;
	}

	void OnDestroy()
	{
	}

	public void onCloseButtonDidPush(UIButtonTween p_Sender)
	{
		m_Del(this, p_Sender.stringValue);
	}
	
	//========================================
	IEnumerator Start()
	{
		CharTable.Data a_CatInfo = def.instance.catTable.tableList[m_LCat.NCat.charID];

		// Input is blocked through the open wait and the one-second delay, so no button press
		// lands before the stats update.
		this.InputDisable(true);
		while(!m_bOpened)
		{
			yield return 0;
		}

		if (m_bDrawLevelUpMessage)
		{
			FxDraw a_FxDraw = FxDraw.Create(prefParticle,this.messageLabel.transform,new Vector3(0f, 0f,0f),24);
			a_FxDraw.DepthOffset(32);
			yield return new WaitForSeconds(1);
			messageLabel.text = string.Format(Localization.Get("dialog_catlevelup_message"), a_CatInfo.DispName);
			//現在のレベルのステータスを更新
			m_CatDetailDraw.StatusUpdate(a_CatInfo, m_LCat.nextLevel, true);
			m_CatDetailDraw.expGageDraw.Set (m_LCat.nextExp, m_LCat.nextMaxExp, true, null);
			// Pops up the stat difference between the two levels, for example 4 to 5 when coming
			// from the oshimen path in DialogCatDetail.
			m_CatDetailDraw.StatusDiff_Popup(a_CatInfo, m_LCat.currentLevel, m_LCat.nextLevel);

			SoundHelper.instance.SePlay( SoundHelper.eNo.jin_levelup );
			
		}

		this.InputDisable(false);
	}

	void Update()
	{
	}

	//=========================================================
}
