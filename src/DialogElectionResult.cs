/*
 * Shows an election's per-cat ranking in a dialog, and opens a dialog with a cat's oshimen list
 * when its row is tapped. Create and Init prepare the dialog before it is shown. Start fetches the
 * result from the server, and InitDraw_Exec unpacks it into m_ElectionResult and builds the rows.
 * The index stored on each row's button is later used to look up the tapped cat in that same list.
 */
using UnityEngine;
using System;
using System.Collections;
using obvitro.network;

public class DialogElectionResult : Dialog
{
	public static string eTAG = "DialogElectionResult";

	public UISprite titleSp;
	public UILabel electionTitleLabel;

	/*--------------------------------------
	 * [Create] Open時に Dialogを生成する場合
	 * create now
	 *-------------------------------------*/
	public static DialogElectionResult Create(long p_ElectionUID, eKind p_Kind, Transform parent, onDialogButtonDidPush del)
	{
		DialogElectionResult a = ResourceManager.PrefabLoadAndInstantiate<DialogElectionResult>("Election/DialogElectionResult");
		a.AttachParent(parent);
		a.gameObject.SetActive(false);
		a.Init(p_ElectionUID, p_Kind, del);

		return a;
	}

	public enum eKind
	{
		Inter,
		Final
	}
	
	public DialogElectionResultItem prefDialogElectionResultItem;
	public DialogElectionResultItem prefDialogElectionResultWinnerItem;
	
	private long m_ElectionUID;
	private NElectionResult m_ElectionResult;
	
	private eKind m_Kind;
	
	public void Init(long p_ElectionUID, eKind p_Kind, onDialogButtonDidPush p_Del)
	{
		del = p_Del;
		m_ElectionUID = p_ElectionUID;
		m_Kind = p_Kind;
		
		// Holds the base dialog's open-wait flag until Start has the server response; Start clears
		// it.
		m_bWaitOpen = true;
		
		// Only the interim kind swaps the title sprite and pins the content grid's pivot to the
		// top; the final kind keeps the prefab's setup.
		if (m_Kind == eKind.Inter)
		{
			titleSp.spriteName = "ui_plate_tx034";
			titleSp.MakePixelPerfect();
			
			UIWidget tmpW = contentGrid.GetComponent<UIWidget>();
			tmpW.pivot = UIWidget.Pivot.Top;
		}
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
		// The network callback clears this whatever the response code, so a failed request still
		// ends the wait, with no rows drawn.
		bool a_bWait = true;

		// 結果 Get
		TANetworkManager.instance.Get(TANetworkManager.instance.election_result_get(m_ElectionUID), delegate (Results results)
		                              {
			TADebug.Log(eTAG, "HelperDrawInit_Exec Res = " + results.resCode);
			if (results.resCode == 200)
			{
				InitDraw(results);
			}
			a_bWait = false;
		}, false);
		
		while (a_bWait)
			yield return 0;

		// Released only after the response is handled; the coroutine then keeps running until the
		// base dialog reports it has opened.
		m_bWaitOpen = false;
		
		while (!m_bOpened)
			yield return 0;
	}
	
	void InitDraw(Results p_Results)
	{
		StartCoroutine(InitDraw_Exec(p_Results));
	}
	
	IEnumerator InitDraw_Exec(Results p_Results)
	{
		ResultElectionResultGet tmpRes = p_Results.Get<ResultElectionResultGet>();
		m_ElectionResult = null;
		bool a_bWait = true;
		
		// The result is unpacked asynchronously and the loop below waits for the callback; a null
		// result leaves the dialog without rows.
		tmpRes.electionResult_Async(delegate (NElectionResult result)
		                            {
			m_ElectionResult = result;
			a_bWait = false;
		});
		
		while (a_bWait)
			yield return 0;
		
		if (m_ElectionResult != null)
		{
			// Only a ranking-1 cat in a final result gets the winner prefab; in an interim result
			// first place uses the normal row.
			bool tmpIsFinal = m_Kind == eKind.Final;
			// Title and times are joined by one space and every backslash is removed, e.g. title
			// "Spring" and times 3 give "Spring 3".
			electionTitleLabel.text = string.Format("{0} {1}", m_ElectionResult.title, m_ElectionResult.times).Replace("\\", string.Empty);
			
			Container_Clear();
			
			int tmpCount = 0;
			foreach (NElectionResultCat tmpCat in m_ElectionResult.cat_results)
			{
				DialogElectionResultItem tmpItem;
				if (tmpCat.ranking == 1 && tmpIsFinal)
				{
					// 1位
					tmpItem = Instantiate(prefDialogElectionResultWinnerItem);
				}
				else
				{
					tmpItem = Instantiate(prefDialogElectionResultItem);
				}
				tmpItem.Init(tmpCat);
				// The row's position in cat_results becomes the button's int value, so
				// onItemButtonDidPush indexes straight back into the same list.
				tmpItem.button.onClickEventSet(this, "onItemButtonDidPush", "cat", tmpCount);
				TANGUIUtil.DepthOffset(tmpItem.gameObject, 4);
				Container_Add(tmpItem.gameObject);		
				
				tmpCount++;
			}
			Container_Reposition();
		}
	}
	
	void onItemButtonDidPush(UIButtonTween p_Sender)
	{
		TADebug.Log(eTAG, "onItemButtonDidPush " + p_Sender.intValue);
		int tmpIndex = p_Sender.intValue;
		// Opens the tapped cat's oshimen dialog over this one; its button handler only closes it.
		DialogElectionResultOshimen tmpDialog = DialogElectionResultOshimen.Create(m_ElectionResult.cat_results[tmpIndex].oshimen,
		                                                                    null,
		 																	delegate(Dialog dialog, string btag)
			{
				dialog.Close(true, dialog_ =>
				             {
				});
			});
		tmpDialog.OpenAndParentScrollOut(this, true, null);
	}
	
	void Update()
	{
		
	}
}
