/*
 * Lists the oshimen entries of one election cat, one row each, in list order. Create and Init
 * store the list and hold the open-wait flag. Start builds the rows, then clears the flag and
 * waits for the dialog to open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogElectionResultOshimen : Dialog
{
	public static string eTAG = "DialogElectionResultOshimen";
	
	/*--------------------------------------
	 * [Create] Open時に Dialogを生成する場合
	 * create now
	 *-------------------------------------*/
	public static DialogElectionResultOshimen Create(List<NElectionResultOshimen> p_Oshimen,
	                                                 Transform parent,
	                                                 onDialogButtonDidPush del)
	{
		DialogElectionResultOshimen a = ResourceManager.PrefabLoadAndInstantiate<DialogElectionResultOshimen>("Election/DialogElectionResultOshimen");
		a.AttachParent(parent);
		a.gameObject.SetActive(false);
		a.Init(p_Oshimen, del);

		return a;
	}

	public DialogElectionResultOshimenItem prefDialogElectionResultOshimenItem;
	
	List<NElectionResultOshimen> m_Oshimen;
	
	public void Init(List<NElectionResultOshimen> p_Oshimen, onDialogButtonDidPush p_Del)
	{
		del = p_Del;
		// The list is kept by reference and read only when Start runs.
		m_Oshimen = p_Oshimen;

		m_bWaitOpen = true;
	}
	
	public void onItemDidPush(UIButtonTween p_Sender)
	{
		int tmpIndex = p_Sender.intValue;
		TADebug.Log(eTAG, "onItemDidPush" + tmpIndex);
	}
	
	//---------------------------------------------------------------
	void OnDestroy()
	{
		
	}
	
	IEnumerator Start()
	{
		window.GetComponent<UIWidget>().height = PanelManager.instance.height;
		bool a_bWait = true;

		// 絞り込みを待つ
		a_bWait = false;
		while (a_bWait)
			yield return 0;
		
		// 描画
		Container_Clear();
		foreach (NElectionResultOshimen tmpMen in m_Oshimen)
		{
			DialogElectionResultOshimenItem tmpItem = Instantiate(prefDialogElectionResultOshimenItem);
			tmpItem.Init(tmpMen);
			TANGUIUtil.DepthOffset(tmpItem.gameObject, 4);
			Container_Add(tmpItem.gameObject);			
		}
		Container_Reposition();

		// Released only after every row has been added and repositioned.
		m_bWaitOpen = false;
		
		while (!m_bOpened)
			yield return 0;
	}
	
	void onItemButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onItemButtonDidPush " + p_Sender.intValue);
	}
	
	void Update()
	{
	}
}
