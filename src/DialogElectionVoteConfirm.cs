/*
 * Confirmation dialog that shows a cat's election text and its trimmed image, then reports
 * whichever close button was pressed.
 */
using UnityEngine;
using System.Collections;

public class DialogElectionVoteConfirm : Dialog
{
	public static string eTAG = "DialogElectionVoteConfirm";
	
	public UITexture	catTex;

	public static DialogElectionVoteConfirm Create(int p_nCatID, int p_nRank, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		//ダイアログ作成.
		DialogElectionVoteConfirm instance;
		string prefName = "Election/DialogElectionVoteConfirm";
		instance = ResourceManager.PrefabLoadAndInstantiate<DialogElectionVoteConfirm>(prefName);
		instance.AttachParent(parent);
		instance.gameObject.SetActive(false);
		instance.Init(p_nCatID, p_nRank, del);
		return instance;
	}

	public void Init(int p_nCatID, int p_nRank, Dialog.onDialogButtonDidPush p_Del)
	{
		// キャラ画像情報
		CharTable.Data a_CharInfo = def.instance.catTable.tableList[p_nCatID];

		del = p_Del;

		messageLabel.text = def.Keyword_Conv(a_CharInfo.TextElection);

		// キャラの画像
		HotdogResourceManager.CatImageTrim_LoadAsync(p_nCatID, p_nRank, false,
			delegate (Texture2D tex, Rect trimRect)
			{
				catTex.mainTexture = tex;
				// The image arrives asynchronously, and the trim rectangle is applied only when a
				// texture was loaded.
				if (catTex.mainTexture != null)
				{
					catTex.uvRect = trimRect;
				}
			}
		);
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// ボタンが押された.
	/// </summary>
	public void onCloseButtonDidPush(UIButtonTween p_Sender)
	{
		// The pressed button's stringValue is passed on as the tag.
		m_Del(this, p_Sender.stringValue);
	}

	// Use this for initialization
	IEnumerator Start()
	{
		// Input is blocked until the dialog has opened.
		InputDisable(true);
		while (!m_bOpened)
		{
			yield return 0;
		}
		InputDisable(false);
	}

	// Update is called once per frame	
	void Update()
	{
	}
}
