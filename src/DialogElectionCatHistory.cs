/*
 * Shows one cat's election history. Init stores the cat ID and sets m_bWaitOpen. Start requests
 * the history, then fills the title from the cat table and the message from the history entries.
 * If the response is not 200, eCancel goes to the delegate and the dialog never finishes opening.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using obvitro.network;
using obvitro.consts;

using LitJson;

public class DialogElectionCatHistory : Dialog
{
	public static string eTAG = "DialogElectionCatHistory";

	public TANGUIScrollContainer scrollContainer = null;

	public static DialogElectionCatHistory Create( int p_nCatID, Transform parent, onDialogButtonDidPush del )
	{
		DialogElectionCatHistory res = ResourceManager.PrefabLoadAndInstantiate< DialogElectionCatHistory >( "Election/DialogElectionCatHistory" );
		res.AttachParent( parent );
		res.gameObject.SetActive( false );
		res.Init( p_nCatID, del );
		
		return res;
	}

	int m_nCatID;
	public void Init( int p_nCatID, onDialogButtonDidPush p_Del )
	{
		del = p_Del;

		m_bWaitOpen = true;

		m_nCatID = p_nCatID;
	}

	void OnDestroy()
	{
	}

	IEnumerator Start()
	{
		base.Start();
		bool bWait = true;
		Results rs = null;
		bWait = true;
		TANetworkManager.instance.Get(
			TANetworkManager.instance.election_cat_history_get( m_nCatID, 5 ),
			(obvitro.network.Results results)=>{
			
			TADebug.Log( eTAG, "ElectionCatHistory Res = " + results.resCode );
			if( results.resCode == 200 )
			{
				rs = results;
			}
			bWait = false;
			
			return;
		}, false );
		while(bWait){ yield return 0;  }

		// A null rs means the response was not 200.
		if( rs == null )
		{
			m_Del( this, Dialog.eCancel );
			yield break;
		}

		CharTable.Data CatInfo = def.instance.catTable.tableList[m_nCatID];
		titleLabel.text = CatInfo.DispName;

		ResultElectionCatHistoryGet r = rs.Get<ResultElectionCatHistoryGet>();
		var Histories = r.histories;
		
		string strText = string.Empty;
		foreach( var History in Histories )
		{
			// Each entry formats its title and ranking through the localized template, followed by
			// a blank line.
			strText += string.Format( Localization.Get("dialog_election_cat_history"), History.title, History.ranking ) + "\n\n";
		}

		// なしの場合の表示
		if( string.IsNullOrEmpty (strText ) )
		{
			strText = Localization.Get("dialog_election_cat_history_none");
		}
		messageLabel.text = strText;

		m_bWaitOpen = false;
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
