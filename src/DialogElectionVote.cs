/*
 * Dialog where the player chooses how many vote tickets to spend on one cat in an election. Init
 * takes the earlier vote count and the available tickets, then moves every ticket straight into
 * the new vote. The plus and minus buttons shift tickets between the unspent pool and the new
 * vote, and the running total follows. On OK the new vote count is reported as the tag through
 * m_Del.
 */
using UnityEngine;
using System.Collections;

public class DialogElectionVote : Dialog
{
	public static string eTAG = "DialogElectionVote";

	public GameObject	catDetailRoot;
	public CatDetailDraw prefCatDetailDraw;
	public UILabel no;
	public UILabel totalVoteNum;
	public UILabel voteNum;
	public UIButtonTween plusButton;
	public UIButtonTween plus10Button;
	public UIButtonTween minusButton;
	public UIButtonTween minus10Button;

	bool				m_bError;
	CatDetailDraw		m_CatDetailDraw;
	NCat				m_NCat;
	int					m_nTotalVoteNum;
	int					m_nNewVoteNum;
	int					m_nTicketNum;
	int					m_nOrgTicketNum;
	bool				m_isTutorial;
	bool				m_bFirstVote;

	Dialog				m_DialogConfirm;
	public Dialog		dialogConfirm { get { return m_DialogConfirm; } }

	public System.Action onTutoVoted;

	/// <summary>
	/// Loads the prefab, parents it, keeps it inactive and initialises it. Create does not open the
	/// dialog.
	/// </summary>
	public static DialogElectionVote Create(NElection p_Election, NElectionVote p_Vote, NCat p_NCat, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		//ダイアログ作成.
		DialogElectionVote instance;
		string prefName = "Election/DialogElectionVote";
		instance = ResourceManager.PrefabLoadAndInstantiate<DialogElectionVote>(prefName);
		instance.AttachParent(parent);
		instance.gameObject.SetActive(false);
		instance.Init(p_Election, p_Vote, p_NCat, del);
		return instance;
	}

	public void Init(NElection p_Election, NElectionVote p_Vote, NCat p_NCat, Dialog.onDialogButtonDidPush p_Del)
	{
		// カット情報
		m_NCat = p_NCat;
		CharTable.Data    a_CatInfo = def.instance.catTable.tableList[m_NCat.charID];
		
		del = p_Del;
		m_bError = false;
		m_DialogConfirm = null;

		// A tutorial election is recognised by its uid and uses a fixed ticket count instead of
		// the player's own.
		m_isTutorial = p_Election.uid == def.c_ElectionTrainingUID;

		// キャラ情報
		m_CatDetailDraw = (CatDetailDraw)Instantiate(prefCatDetailDraw);
		m_CatDetailDraw.Init(m_NCat, -1, -1, false);
		m_CatDetailDraw.detailRoot.SetActive(false);
		m_CatDetailDraw.electionRoot.SetActive(false);
		GameUtils.AttachChild(catDetailRoot, m_CatDetailDraw.gameObject);
		
		titleLabel.text			= p_Election.title;
		no.text					= p_Election.times;
		messageLabel.text		= Localization.Get("dialog_election_vote_message_voteall");
		m_nTotalVoteNum			= 0;
		if (p_Vote != null)
		{
			m_nTotalVoteNum		= p_Vote.vote_num;
		}
		// A cat with no earlier votes gets a confirmation prompt on OK.
		m_bFirstVote			= (m_nTotalVoteNum == 0);

		if (m_isTutorial)
		{
			m_nTicketNum		= def.c_TutoVoteNum;
		}
		else
		{
			m_nTicketNum		= GameInfo.instance.myInfo.VoteN_Get();
		}
		// All tickets start on the new vote. With 5 earlier votes and 3 tickets, the total becomes
		// 8, the new vote 3 and the unspent pool 0. m_nOrgTicketNum keeps the 3 for the no-ticket
		// check in Start.
		m_nOrgTicketNum			= m_nTicketNum;
		m_nNewVoteNum			= m_nTicketNum;
		m_nTotalVoteNum			+= m_nTicketNum;
		m_nTicketNum			= 0;

		// 値を更新
		UpdateDraw();
	}

	/// <summary>
	/// 投票結果の更新.
	/// </summary>
	void UpdateDraw()
	{
		totalVoteNum.text = m_nTotalVoteNum.ToString();
		voteNum.text = string.Format("{0}", m_nNewVoteNum);
	}

	void OnDestroy()
	{
	}

	public void onVoteButtonDidPush(UIButtonTween p_Sender)
	{
		// stringValue must be a sign followed by digits, such as "+10", or int.Parse throws. Any
		// value that does not start with "+" counts as a decrease.
		int a_nVoteNum = int.Parse(p_Sender.stringValue.Substring(1));
		if (p_Sender.stringValue.StartsWith("+"))
		{
			// Adds are capped by the unspent tickets, so the pool never goes below zero.
			if (a_nVoteNum > m_nTicketNum)
			{
				a_nVoteNum = m_nTicketNum;
			}
			if (a_nVoteNum > 0)
			{
				m_nTicketNum -= a_nVoteNum;
				m_nNewVoteNum += a_nVoteNum;
				m_nTotalVoteNum += a_nVoteNum;
				// The tutorial callback fires only on an add that brings the new vote exactly to
				// the tutorial count.
				if (onTutoVoted != null && m_nNewVoteNum == def.c_TutoVoteNum)
				{
					// チュートリアルの条件達成
					this.onTutoVoted();
				}
			}
		}
		else
		{
			// Removals are capped by the new vote, so earlier votes cannot be taken back. With a
			// new vote of 3, "-10" moves 3 back to the pool and lowers the total by 3.
			if (a_nVoteNum > m_nNewVoteNum)
			{
				a_nVoteNum = m_nNewVoteNum;
			}
			if (a_nVoteNum > 0)
			{
				m_nTicketNum += a_nVoteNum;
				m_nNewVoteNum -= a_nVoteNum;
				m_nTotalVoteNum -= a_nVoteNum;
			}
		}
		UpdateDraw();
	}

	/// <summary>
	/// ボタンが押された.
	/// </summary>
	public override bool onButtonWillPush(string p_nButtonTag)
	{
		if (p_nButtonTag == eOK)
		{
			// A first vote is confirmed through a yes/no dialog, which dialogConfirm exposes until
			// it closes. Only Yes reports the count.
			if (m_bFirstVote)
			{
				m_DialogConfirm = DialogHelper.InstantMessageYesNo(Localization.Get("dialog_election_select_confirm"),
																   delegate(Dialog dialog, string btag)
																   {
																		dialog.Close(true, delegate(Dialog dialog_)
																		{
																			if (btag == eYes)
																			{
																				// １票でも入れたので投票
																				m_Del(this, m_nNewVoteNum.ToString());
																			}
																			m_DialogConfirm = null;
																		});
																   }
																   ,"Dialog/DialogM"
															       );
			}
			else
			{
				// １票でも入れたので投票
				m_Del(this, m_nNewVoteNum.ToString());
			}
			// OK returns false in both branches, and every other tag returns true.
			return false;
		}
		return true;
	}

	// Use this for initialization
	IEnumerator Start()
	{
		// キャラ情報
		CharTable.Data    a_CatInfo = def.instance.catTable.tableList[m_NCat.charID];

		// Input stays off until the dialog has opened.
		InputDisable(true);
		while (!m_bOpened)
		{
			yield return 0;
		}

		// With no tickets at the start, the player is offered the shop. When the shop closes, the
		// ticket count is read again, and if it is above zero the same setup as in Init is
		// repeated.
		if (m_nOrgTicketNum == 0)
		{
			string a_Msg = Localization.Get("dialog_election_select_no_ticket");

			DialogHelper.InstantMessageYesNo(a_Msg, this.transform,
			                            delegate (Dialog dialog, string tag)
			                            {
											dialog.Close(true, delegate(Dialog dialog_)
											{
												if (tag == eYes)
												{
													DialogShop a_Shop = DialogShop.Create(DialogShop.eKind.Item, true, null, delegate (Dialog shop, string shopTag)
													{
														shop.Close(true, delegate(Dialog shop_)
														{
															// 戻ってきてチケット.
															int a_nTicket = GameInfo.instance.myInfo.VoteN_Get();
															if (a_nTicket > 0)
															{
																m_nTicketNum = a_nTicket;
																m_nOrgTicketNum = m_nTicketNum;
																m_nNewVoteNum = m_nTicketNum;
																m_nTotalVoteNum += m_nTicketNum;
																m_nTicketNum = 0;
																UpdateDraw();
															}
														});
													}
													);
													a_Shop.Open();
												}
											});	
			                             }
			                             , null);
		}

		// The prompt is not awaited, so input comes back on as soon as it is shown.
		InputDisable(false);
	}

	// Update is called once per frame	
	void Update()
	{
	}
}
