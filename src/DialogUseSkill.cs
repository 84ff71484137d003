/*
 * Builds a dialog with one row for each of the three equipment slots and reports which row was
 * pressed. Init instantiates a row for each item, including a null one, passes it the slot index
 * and remaining turns, and wires its button to onItemDidPush with that index. A press is forwarded
 * to the dialog delegate as the index text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogUseSkill : Dialog {

	public DialogUseSkillItem prefUseSkillItem;

	NMyInfo m_MyInfo;
	
	private bool	m_bError;

	public static string eTAG = "DialogUseSkill";

	public static DialogUseSkill Create(NItem p_Item0, NItem p_Item1, NItem p_Item2, int[] p_nRemainTurn, NMyInfo p_MyInfo, Transform parent, onDialogButtonDidPush del){

		DialogUseSkill dlg = ResourceManager.PrefabLoadAndInstantiate<DialogUseSkill>("Game/DialogUseSkill");
		dlg.AttachParent(parent);
		// The dialog is left inactive after Create.
		dlg.gameObject.SetActive(false);
		
		dlg.Init(p_Item0, p_Item1, p_Item2, p_nRemainTurn, p_MyInfo, del);

		return dlg;
	}


	public void Init(NItem p_Item0, NItem p_Item1, NItem p_Item2, int[] p_nRemainTurn, NMyInfo p_MyInfo, onDialogButtonDidPush p_Del)
	{
		del = p_Del;
		m_MyInfo = p_MyInfo;
		m_bError = false;
		List<NItem> nitems = new List<NItem>(){p_Item0, p_Item1, p_Item2};
		
		int index = 0;
		foreach(NItem it in nitems)
		{
			DialogUseSkillItem d= Object.Instantiate(prefUseSkillItem)as DialogUseSkillItem;
			
			// p_nRemainTurn needs at least three entries, one per slot.
			d.Init(index, it, p_nRemainTurn[index], m_MyInfo);

			d.button.onClickEventSet(this, "onItemDidPush", "item", index);
			TANGUIUtil.DepthOffset(d.gameObject, 8);
			GameUtils.AttachChild(contentGrid.gameObject, d.gameObject);

			++index;
		}
		
		contentGrid.Reposition();
	}



	void onItemDidPush(UIButtonTween p_Sender) {
		TADebug.Log(eTAG, "onItemDidPush " + p_Sender.stringValue + "/" + p_Sender.intValue);
		m_Del(this, p_Sender.intValue.ToString());
	}






	// Use this for initialization
	IEnumerator Start () {
		yield  return  null;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
