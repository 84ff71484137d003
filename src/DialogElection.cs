/*
 * Runs the election list dialog. Init sets m_bWaitOpen, then Start fetches the elections and, on a
 * 200 response, rebuilds the rows in InitDraw before clearing m_bWaitOpen. Each row reports its
 * button presses to onItemButtonDidPush, which closes the shared header and opens a vote-select or
 * result dialog. That dialog's close callback reopens the header.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using obvitro.network;
using obvitro.consts;

using LitJson;

public class DialogElection : Dialog
{
	public static string eTAG = "DialogElection";

	public DialogElectionItem prefDialogElectionItem = null;

	/// <summary>
	/// This holds the row whose uid is c_ElectionTrainingUID, or null when that row was not added.
	/// </summary>
	DialogElectionItem m_TutoItem = null;
	public DialogElectionItem tutoItem
	{
		get{ return m_TutoItem; }
	}
	DialogElectionSelect m_DialogElectionSelect = null;
	public DialogElectionSelect dialogElectionSelect
	{
		get{ return m_DialogElectionSelect; }
	}
	public static DialogElection Create( Transform parent, onDialogButtonDidPush del )
	{
		DialogElection res = ResourceManager.PrefabLoadAndInstantiate< DialogElection >( "Election/DialogElection" );
		res.AttachParent( parent );
		res.gameObject.SetActive( false );
		res.Init( del );
		
		return res;
	}

	public void Init( onDialogButtonDidPush p_Del )
	{
		Init();
		del = p_Del;
		// m_bWaitOpen stays set until Start has the network reply.
		m_bWaitOpen = true;

	}

	public void onItemDidPush( UIButtonTween p_Sender )
	{
		int nIndex = p_Sender.intValue;
		TADebug.Log( eTAG, "onItemDidPush" + nIndex );
	}

	void OnDestroy()
	{
		
	}

	public override void onClosed ()
	{
		base.onClosed ();
	}

	IEnumerator Start()
	{
		base.Start();
		bool bWait = true;
		TANetworkManager.instance.Get(
			TANetworkManager.instance.election_get(),
			(obvitro.network.Results results)=>{

			TADebug.Log( eTAG, "HelperDrawInit_Exec Res = " + results.resCode );
			if( results.resCode == 200 )
			{
				InitDraw( results );
			}
			bWait = false;
			
			return;
		}, false );
		while(bWait){ yield return 0; }

		// This is cleared even after a failed request, and in that case the list keeps whatever it
		// already held.
		m_bWaitOpen = false;
		while( m_bOpened == false )
		{
			yield return 0;
		}
	}

	void InitDraw( obvitro.network.Results p_Results )
	{
		ResultElectionGet res = p_Results.Get<ResultElectionGet>();

		Container_Clear();

		// The reference is reset so that a stale row isn't kept after Container_Clear.
		m_TutoItem = null;

		// 選挙のArray情報取得
		int nElectionCnt = 0;
		foreach(NElection nElection in res.elections)
		{
			if( nElection.uid == def.c_ElectionTrainingUID )
			{
				// The training election is listed only while tutorial t010_2 is still needed.
				if( TutoHelper.instance.needTutorial (TutoHelper.eTuto.t010_2) == false ){ continue; }
			}
			DialogElectionItem item = GameObject.Instantiate( prefDialogElectionItem );
			item.Init( nElection, nElectionCnt, onItemButtonDidPush ); 
			item.name = "Election" + nElection.uid;	// 行を選挙で選べるように

			if( nElection.uid == def.c_ElectionTrainingUID )
			{
				m_TutoItem = item;
			}

			Container_Add( item.gameObject );

			// The counter only advances for rows that are added, so indices stay contiguous when
			// the training row is skipped.
			nElectionCnt++;
		}

		Container_Reposition();
	}

	void onItemButtonDidPush( DialogElectionItem p_Sender, string p_Cmd )
	{
		TADebug.Log ( eTAG, "onItemButtonDidPush " + p_Sender.title.text + "/" + p_Cmd );
		if( p_Cmd == DialogElectionItem.Vote )
		{
			CommonUI.instance.header.Close( false );
			long uid = p_Sender.data.uid;
			// The select dialog is kept in m_DialogElectionSelect until its close completes, when
			// the reference is cleared.
			m_DialogElectionSelect = DialogElectionSelect.Create( p_Sender.data, null,
			                                        (dialog, btag)=>{
				dialog.Close( true,( dialog_ )=>{ CommonUI.instance.header.Open( true ); m_DialogElectionSelect = null; } );
			} );
			m_DialogElectionSelect.OpenAndParentScrollOut( this, true, null );
		}
		else
		if( p_Cmd == DialogElectionItem.Inter )
		{
			CommonUI.instance.header.Close( false );
			long uid = p_Sender.data.uid;
			// Inter and Result both open DialogElectionResult by uid, with eKind.Inter or
			// eKind.Final respectively.
			DialogElectionResult der = DialogElectionResult.Create( uid, DialogElectionResult.eKind.Inter, null,
			                                     (dialog, btag)=>{
				dialog.Close( true,( dialog_ )=>{ CommonUI.instance.header.Open( true ); } );
			} );
			der.OpenAndParentScrollOut( this, true, null );
		}
		else
		if( p_Cmd == DialogElectionItem.Result )
		{
			CommonUI.instance.header.Close( false );
			long uid = p_Sender.data.uid;
			DialogElectionResult der = DialogElectionResult.Create( uid, DialogElectionResult.eKind.Final, null,
			                                     (dialog, btag)=>{
				dialog.Close( true,( dialog_ )=>{ CommonUI.instance.header.Open( true ); } );
			} );
			der.OpenAndParentScrollOut( this, true, null );
		}
	}

	// Update is called once per frame
	void Update()
	{
		base.Update();
	}
}
