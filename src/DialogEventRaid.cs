/*
 * Raid event dialog. Init builds an event stamina widget under staminaRoot and fills in the
 * enemy's name, level and HP gauge from the event's stored progress. Start then only clears
 * m_bWaitOpen and waits for the open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogEventRaid : Dialog
{
	public static string eTAG = "DialogEventRaid";
	public UIWidget			staminaRoot;
	public UITexture		backGround;
	public UILabel			nameLabel;
	public UILabel			hpLabel;
	public UISprite			bar;

	/// <summary>
	/// Layout used to build the stamina widget under the key "EventStamina" at the centre of the
	/// mask layer.
	/// </summary>
	static PrefInstantiater.Layout		c_EventStaminaPref = new PrefInstantiater.Layout("EventStamina", "Event/DialogEventStamina2", false, 0, PanelManager.eLayer.Mask, AlignManager.eAlign.Center, Vector3.zero);

	int						m_nEnemyID;
	int						m_nEnemyLevel;
	int						m_nEnemyMaxHP;
	int						m_nEnemyHP;

	PrefInstantiater		m_PrefInstantiater;
	DialogEventStamina		m_EventStamina;

	public static DialogEventRaid Create(NEvent p_Event, int p_MaxHP, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		//ダイアログ作成.
		DialogEventRaid instance;
		string prefName = "Menu/DialogEventRaid";
		instance = ResourceManager.PrefabLoadAndInstantiate<DialogEventRaid>(prefName);
		instance.AttachParent(parent);
		instance.gameObject.SetActive(false);
		instance.Init(p_Event, p_MaxHP, del);
		return instance;
	}
	
	public void Init(NEvent p_Event, int p_MaxHP, Dialog.onDialogButtonDidPush p_Del)
	{
		del						= p_Del;
		m_bWaitOpen				= true;

		// Emblem体力表示
		m_PrefInstantiater		= PrefInstantiater.Create();

		Vector3			a_vPos = new Vector3(0f, 0f, 0f);
		m_EventStamina = m_PrefInstantiater.Build<DialogEventStamina>("EventStamina",
			c_EventStaminaPref, staminaRoot.transform, a_vPos);

		m_EventStamina.Init(p_Event, false);

		// The enemy ID is the sum of nEventNowArrival and nEventMaxArrival, and its level is
		// nClearNum. Current HP is the passed maximum less nLoopNum.
		GameInfo.EventInfo			a_EventInfo = GameInfo.instance.EventInfoGet(p_Event.event_no);

		// 倒すべき敵ＩＤ
		m_nEnemyID				= a_EventInfo.nEventNowArrival + a_EventInfo.nEventMaxArrival;

		// 敵のレベルはクリア回数
		m_nEnemyLevel			= a_EventInfo.nClearNum;

		// 最大ＨＰ
		m_nEnemyMaxHP			= p_MaxHP;

		// 現HP
		m_nEnemyHP				= m_nEnemyMaxHP - a_EventInfo.nLoopNum;

		// UI描画
		nameLabel.text			= def.instance.monsterTable.tableList[m_nEnemyID].DispName + " Lv " + m_nEnemyLevel;
		// With a maximum of 100 and nLoopNum of 30, the label reads "HP  70/100".
		hpLabel.text			= "HP  " + m_nEnemyHP + "/" + m_nEnemyMaxHP;
		// The bar is filled by the ratio of current to maximum HP across the bar's width.
		GageUtil.Update(bar, null, m_nEnemyHP, m_nEnemyMaxHP, m_nEnemyMaxHP, bar.width, false, Color.clear, Color.clear);

		// テクスチャ表示
		string		a_Key = "event_raid_" + m_nEnemyID;

		Texture2D	a_Tex = null;
		if (a_Tex != null)
		{
			backGround.mainTexture = a_Tex;
		}
	}

	public void onChangeButtonDidPush(UIButtonTween p_Sender)
	{
	}

	// Use this for initialization
	new IEnumerator Start()
	{
		base.Start();

		// The content is already built in Init, so the wait flag is cleared at once.
		m_bWaitOpen = false;
		while (!m_bOpened)
		{
			yield return 0;
		}
	}

	// Update is called once per frame	
	void Update()
	{
	}
}
