/*
 * Shows the player's paid and free dia counts in two labels. The counts are read from
 * GameInfo.myInfo once, in Init, so they don't change while the dialog is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using obvitro.network;
using obvitro.consts;

using LitJson;

public class DialogDiaConfirm : Dialog
{
	public UILabel payedNumLabel = null;
	public UILabel freeNumLabel  = null;

	public static string eTAG = "DialogDiaConfirm";

	public static DialogDiaConfirm Create( Transform parent, onDialogButtonDidPush del )
	{
		DialogDiaConfirm res = ResourceManager.PrefabLoadAndInstantiate<DialogDiaConfirm>( "Menu/DialogDiaConfirm" );
		res.AttachParent( parent );
		res.gameObject.SetActive( false );
		res.Init( del );
		
		return res;
	}

	public void Init( onDialogButtonDidPush p_Del )
	{
		del = p_Del;

		int nPayedNum = GameInfo.instance.myInfo.nDiaPayed;
		int nFreeNum  = GameInfo.instance.myInfo.nDiaFree;

		payedNumLabel.text = nPayedNum.ToString();
		freeNumLabel.text  = nFreeNum.ToString();

	}
	
	void OnDestroy()
	{
		
	}
	
	/// <summary>
	/// The coroutine only yields each frame until the dialog has been opened.
	/// </summary>
	IEnumerator Start()
	{
		while( m_bOpened == false )
		{
			yield return 0;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
