/*
 * Fills one election row and decides which of three buttons to show from the election's times and
 * result flag. Each button sends its command string back through the Action given to Init.
 * DialogElection acts on these commands.
 */
using UnityEngine;
using System.Collections;
using obvitro.network;
using obvitro.consts;

using System;

public class DialogElectionItem : MonoBehaviour
{
	public UIButtonTween buttonResult = null;
	public UIButtonTween buttonInter = null;
	public UIButtonTween buttonVote = null;
	public UILabel title = null;
	public UILabel no = null;
	public UILabel period = null;
	public UILabel description = null;
	public UISprite nowOnSp = null;
	public UISprite finishSp = null;
	public UISprite pleaseWaitSp = null;

	NElection m_Data = null;
	public NElection data
	{
		get{ return m_Data; }
	}
	int m_nIndex;
	Action<DialogElectionItem,string> m_Del = null;

	public static string eTAG = "DialogElectionItem";
	
	public const string Vote = "vote";
	public const string Result = "result";
	public const string Inter = "inter";
	
	public void Init ( NElection p_Data, int p_nIndex, Action<DialogElectionItem, string> p_Del )
	{
		m_Data = p_Data;
		m_nIndex = p_nIndex;
		m_Del = p_Del;

		title.text = p_Data.title;
		no.text = p_Data.times;
		description.text = p_Data.desc;
		// The training election shows a fixed localized text instead of its start and end dates.
		if( p_Data.uid != def.c_ElectionTrainingUID )
		{
			DateTime start = GameUtils.UnixTimeToDateTime( p_Data.start_date );
			DateTime end = GameUtils.UnixTimeToDateTime( p_Data.end_date );
			string strTemplate = Localization.Get("dialog_election_item_period");
			string str =  string.Format( strTemplate, start.ToString ("M月d日 HH:mm"), end.ToString ("M月d日 HH:mm") );
			period.text = str;
		}
		else
		{
			period.text = Localization.Get ("dialog_election_item_trainnig");
		}


		// 結果を見る
		bool bResult = false;
		// 中間発表を見る
		bool bInter = false;
		// 投票する
		bool bVote = false;

		bool bNowOn = false;
		bool bFinish = false;
		bool bVoteCenter = false;
		bool bDescription = false;
		bool bDescFinishCase = false;

		// Here are the cases. If it is past the end date, the row is finished and shows either
		// Result (when has_result is non-zero) or the please-wait sprite. Before the start date,
		// only the description shows. While running, Vote always shows, plus Inter when a result
		// exists; with no result, Vote is centered alone.
		if( p_Data.current_time >= p_Data.end_date )
		{
			if( p_Data.has_result != 0 )
			{
				// result data get.
				bResult = true;
			}
			else
			{
				// 開催情報取得中
				bDescFinishCase = true;
			}
			bFinish = true;
		}
		else
		if( p_Data.current_time < p_Data.start_date )
		{
			bDescription = true;
		}
		else
		{
			if( p_Data.has_result != 0 )
			{
				bInter = true;
				bVote = true;
				bNowOn = true;
			}
			else
			{
				bVote = true;
				bNowOn = true;
				bVoteCenter = true;
			}
		}
		
		// All three buttons are wired with their command as the tag, but only the active ones can
		// be pressed.
		buttonResult.onClickEventSet( this, "onButtonDidPush", Result, m_nIndex );
		buttonInter.onClickEventSet( this, "onButtonDidPush", Inter, m_nIndex );
		buttonVote.onClickEventSet( this, "onButtonDidPush", Vote, m_nIndex );
		
		nowOnSp.enabled = bNowOn;
		finishSp.enabled = bFinish;
		
		buttonResult.gameObject.SetActive( bResult );
		buttonInter .gameObject.SetActive( bInter  );
		buttonVote  .gameObject.SetActive( bVote   );
		   
		description .enabled = bDescription;
		pleaseWaitSp.enabled = bDescFinishCase;

		if( bVoteCenter == true )
		{
			// Only x is reset to 0, which centers the lone Vote button and keeps its y and z.
			Vector3 p = buttonVote.transform.localPosition;
			p.x = 0;
			buttonVote.transform.localPosition = p;
		}
	}

	void onButtonDidPush( UIButtonTween p_Sender )
	{
		if( m_Del != null )
		{
			// The pressed button's stringValue, which is Vote, Result or Inter, is passed on as
			// the command.
			m_Del( this, p_Sender.stringValue );
		}
	}

	void OnDestroy()
	{
		
	}

	IEnumerator Start()
	{
		yield return 0;
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
