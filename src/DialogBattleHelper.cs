/*
 * Shows the list of helper cats to choose from. Start sizes the window to the panel height,
 * fetches the helpers over the network and waits for the reply. If no result is parsed, it reports
 * eCancel. Otherwise it adds one list item per cat, each wired to onItemButtonDidPush, then clears
 * m_bWaitOpen. Choosing a cat stores it as the helper, saves, and reports DialogBattleConfirm.eOK.
 */
using UnityEngine;
using System.Collections;
using obvitro.network;

public class DialogBattleHelper : Dialog
{
	public static string eTAG = "DialogBattleHelper"; // Editor 로깅용

	public DialogItemListItemL prefDialogItemListItemL;


	/*
	 * Public
	 */
	public static DialogBattleHelper Create(Transform parent, onDialogButtonDidPush del)
	{
		DialogBattleHelper p = ResourceManager.PrefabLoadAndInstantiate<DialogBattleHelper>("Menu/DialogBattleHelper");
		p.AttachParent(parent);
		p.gameObject.SetActive(false);
		p.Init(del);
		return p;
	}

	public void Init(onDialogButtonDidPush p_Del)
	{
		del   = p_Del;
		m_bWaitOpen = true;
	}

	/// <summary>
	/// Only logs the pushed value.
	/// </summary>
	public void onItemDidPush(UIButtonTween p_Sender) {
		int n = p_Sender.intValue;
		TADebug.Log(eTAG, "onItemDidPush" + n);
	}



	void OnDestroy() {
	}

	/*
	 * Private
	 */
	IEnumerator Start()
	{
		window.GetComponent<UIWidget>().height = PanelManager.instance.height;

		bool bWait = true;
		ResultHelperGet result = null;

		TADebug.TimeStart();
		TANetworkManager.instance.Get(TANetworkManager.instance.helper_get(), delegate(Results results) {
			TADebug.Log(eTAG, "HelperDrawInit_Exec Rap0 = " + TADebug.TimeRap());

			// Only a 200 response is parsed; any other code leaves result null, which leads to the
			// cancel below.
			if(results.resCode == 200) {
				result = results.Get<ResultHelperGet>();
				foreach(NCat cat in result.cats) {
					cat.InitAsHelper ();
				}
			}
			bWait = false;
		});

		while(bWait) {
			yield return 0;
		}
		while(bWait) {
			yield return 0;
		}

		if(result == null) {
			m_Del(this, DialogBattleHelper.eCancel);
			yield break;
		}

		Container_Clear();

		foreach(NCat cat in result.cats) {
			DialogItemListItemL ele = (DialogItemListItemL)Instantiate(prefDialogItemListItemL);
			ele.InitForHelper(cat);

			// The cat rides on the button as objValue and is read back by onItemButtonDidPush.
			ele.okButton.onClickEventSet(this, "onItemButtonDidPush", "helper", cat);

			TANGUIUtil.DepthOffset (ele.gameObject, 4);

			Container_Add(ele.gameObject);
		}

		Container_Reposition();

		m_bWaitOpen = false;

		while(!m_bOpened) {
			yield return 0;
		}
	}

	void onItemButtonDidPush(UIButtonTween p_Sender) {
		TADebug.Log(eTAG, "onItemButtonDidPush " + p_Sender.objValue);
		NCat cat = (NCat)p_Sender.objValue;

		GameInfo.instance.helper = cat;
		GameInfo.Save(false);
		m_Del(this, DialogBattleConfirm.eOK);
	}

	private void Update() {

	}
}
