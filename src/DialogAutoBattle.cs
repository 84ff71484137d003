/*
 * Lets the player choose the battle auto mode. Each button carries a string value, and
 * onAutoButtonDidPush maps that value to a PlayerInfo auto type and then passes it on to the
 * callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;	// Dict

public class DialogAutoBattle : Dialog {
	/////////////////////////////////////////////////////
	// instance
	public static string eTAG = "DialogAutoBattle";
	
	public static DialogAutoBattle Create(UnityEngine.Transform parent, onDialogButtonDidPush del)  {
		DialogAutoBattle instance = ResourceManager.PrefabLoadAndInstantiate<DialogAutoBattle>(
			"Menu/DialogAutoBattle");
		
		//BasePositionからのオフセットを加味したtransformになっていると思われるのでここで初期化
		instance.AttachParent(parent);
		instance.gameObject.SetActive(false);
		
		instance.Init(del);
		return instance;
	}
	
	// Use this for initialization
	public void Init(onDialogButtonDidPush p_Del)
	{
		//コールバック
		this.del = p_Del;
		m_bWaitOpen = true;
	}
	
	/////////////////////////////////////////////////////

	public void onAutoButtonDidPush()
	{
		// With no button data the value defaults to eYes, which matches no case, so the auto type
		// is not set but the callback still receives eYes.
		string a_No = eYes;
		GeneralData a_gd = currentButtonDataGet();
		if(a_gd != null){
			a_No = a_gd.stringValue;
		}
		TADebug.Log(eTAG, "onButtonDidPush"+a_No);
		// Cancel and close only report back. An unrecognised string also leaves the auto type
		// unchanged.
		if(a_No == eCancel || a_No == eClose){
		}else{
			switch(a_No)
			{
			case "full":
				PlayerInfo.instance.BattleAutoTypeSet(PlayerInfo.eBattleAuto.FULL);
				break;
			case "semi01":
				PlayerInfo.instance.BattleAutoTypeSet(PlayerInfo.eBattleAuto.SEMI01);
				break;
			case "semi02":
				PlayerInfo.instance.BattleAutoTypeSet(PlayerInfo.eBattleAuto.SEMI02);
				break;
			case "manual":
				PlayerInfo.instance.BattleAutoTypeSet(PlayerInfo.eBattleAuto.MANUAL);
				break;
			}
		}
		// The callback runs for every value, including cancel and close, whenever m_Del is set.
		if(m_Del != null){
			m_Del(this, a_No);
		}
	}
	/////////////////////////////////////////////////////

	IEnumerator Start () {
		/////////////////////////////////////////////////////
		// ベース
		base.Start();
		
		// There is nothing to load, so the dialog may open right away.
		m_bWaitOpen = false;
		while(!m_bOpened)	yield return 0;
	}
	
	// Update is called once per frame
	void Update () {
	}


}
