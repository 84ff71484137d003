/*
 * Lets the player cast election votes for their cats. Start fetches the player's existing votes.
 * InitDraw then fills the slot list, one slot per vote plus empty slots up to vote_cat_num, and
 * the owned-cat list, which is told the cat UIDs and cat IDs already voted. Tapping a filled slot
 * adds votes to that cat. Tapping an owned cat checks for a free slot, then shows its detail and
 * the vote dialog. An accepted vote goes to the server, is taken from the player's vote stock and
 * saved, and the slots are redrawn. The training election skips the server. m_Votes, m_VotedUID
 * and m_VotedCatID are shared by all these steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using obvitro.network;

public class DialogElectionSelect : Dialog
{
	public static string eTAG = "DialogElectionSelect";

	/// <summary>
	/// The first entry of the cat list, set when the list finishes building; null while the list is
	/// empty or not yet built.
	/// </summary>
	public CatInfoDraw tutoCaInfoDraw {
		get {
			return m_TutoCatInfoDraw;
		}
	}
	
	public TANGUIScrollContainer voteContainer;		// Voteリスト一覧
	public TANGUIScrollContainer catContainer;		// Catリスト一覧
	public CatVoteDraw prefCatVoteDraw;
	public UIWidget sboxCatListDrawRoot;
	public SBoxCatListDraw prefSBoxCatListDraw;
	public CatInfoDraw prefCatInfoDraw;
	public List<CatVoteDraw> m_CatVoteDraw;
	
	public UISprite voteSelectFrame;				// 投票済みのCatUI
	public UISprite catSelectFrame;					// 投票可能のCatUI
	public UISprite voteOutSelectFrame;				// 投票済みのCatUI 外panel
	public UISprite catOutSelectFrame;				// 投票可能のCatUI 外panel
	
	public UILabel noCatLabel;
	
	private SBoxCatListDraw m_SBoxCatListDraw;
	private NElection m_Election;
	/// <summary>
	/// The player's votes for this election, taken from the server and extended by Vote_Add.
	/// </summary>
	private List<NElectionVote> m_Votes;
	/// <summary>
	/// Cat UIDs of the filled slots; its count is the number of used slots, compared against
	/// vote_cat_num.
	/// </summary>
	private List<long> m_VotedUID;
	/// <summary>
	/// Distinct cat IDs among the votes, passed to the cat list together with the UIDs.
	/// </summary>
	private List<int> m_VotedCatID;

	private CatInfoDraw m_TutoCatInfoDraw;
	
	//---
	
	private DialogCatDetail m_DialogCatDetail;
	private DialogElectionVote m_DialogElectionVote;

	public DialogCatDetail dialogCatDetail
	{
		get
		{
			return m_DialogCatDetail;
		}
	}

	public DialogElectionVote dialogElectionVote
	{
		get
		{
			return m_DialogElectionVote;
		}
	}
	
	/*--------------------------------------
	 * [Create] Open時に Dialogを生成する場合
	 * create now
	 *-------------------------------------*/
	public static DialogElectionSelect Create(NElection p_Election,
	                                         Transform parent,
	                                         onDialogButtonDidPush del)
	{
		DialogElectionSelect a = ResourceManager.PrefabLoadAndInstantiate<DialogElectionSelect>("Election/DialogElectionSelect");
		a.AttachParent(parent);
		a.gameObject.SetActive(false);
		a.Init(p_Election, del);

		return a;
	}
	
	public void Init(NElection p_Election,
	                 onDialogButtonDidPush p_Del)
	{
		del = p_Del;
		m_Election = p_Election;
		// The title stays empty until the vote list arrives.
		titleLabel.text = null;
				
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

		// Vote Get
		TANetworkManager.instance.Get(TANetworkManager.instance.election_vote_get(m_Election.uid), delegate (Results results)
		                              {
			TADebug.Log(eTAG, "HelperDrawInit_Exec Res = " + results.resCode);
			if (results.resCode == 200)
			{
				InitDraw(results);
			}
			else
			{
				// On any code other than 200, m_Del is called with eCancel and nothing is drawn.
				m_Del(this, eCancel);
			}
			a_bWait = false;
		}, false);
		// Unlike the result dialog, the open-wait flag is released without waiting for the
		// response. The loop below then runs until the dialog is open and the response has been
		// handled.
		m_bWaitOpen = false;

		while (!m_bOpened || a_bWait)
			yield return 0;
	}
	
	void InitDraw(Results p_Results)
	{
		titleLabel.text = m_Election.title + " " + m_Election.times;
		// The message is formatted with the number of cats that can be voted for.
		messageLabel.text = string.Format(Localization.Get("dialog_election_select_message"), m_Election.vote_cat_num);

		ResultElectionVoteGet tmpRes = p_Results.Get<ResultElectionVoteGet>();
		// InitDrawVote must run before InitDrawCat, because it builds the voted UID and ID lists
		// that InitDrawCat hands to the cat list.
		m_Votes = tmpRes.votes;
		
		// 投票済みの一覧
		InitDrawVote(m_Votes);
		
		// ユーザ持ちのCat全てを一覧
		InitDrawCat();
	}
	
	void InitDrawVote(List<NElectionVote> p_Votes)
	{
		NMyInfo tmpMyInfo = GameInfo.instance.myInfo;
		// Both lists are rebuilt from scratch on every call, so a redraw after Vote_Add recounts
		// the used slots.
		m_VotedUID = new List<long>();
		m_VotedCatID = new List<int>();
		
		int tmpCount = 0;
		voteContainer.Clear();
		foreach (NElectionVote tmpVote in p_Votes)
		{
			// Each slot passes itself as the button's object value, so onCatButtonDidPush can
			// route the tap back to it.
			CatVoteDraw tmpD = Instantiate(prefCatVoteDraw);
			tmpD.Init(tmpVote);
			TANGUIUtil.DepthOffset(tmpD.gameObject,16);
			// ボタン移譲
			tmpD.button.onClickEventSet(this, "onCatButtonDidPush", "vote", tmpD);
			voteContainer.Add(tmpD.gameObject);
			
			// 知っているCatリスト
			m_VotedUID.Add(tmpVote.cat_uid);
			// UIDs are added once per vote, but each cat ID is added only once.
			if (m_VotedCatID.Contains(tmpVote.cat_id) == false)
			{
				m_VotedCatID.Add(tmpVote.cat_id);
			}
			
			tmpCount++;
		}
		
		// 投票可能枠一覧
		for (int i = m_VotedUID.Count; i < m_Election.vote_cat_num; i++)
		{
			// Empty slots fill the rest up to vote_cat_num, e.g. 5 allowed with 2 votes gives 3
			// empty slots; at or above the limit none are added.
			CatVoteDraw tmpD = Instantiate(prefCatVoteDraw);
			// A null vote draws an empty slot, which shares the same "vote" button handler.
			tmpD.Init(null);
			TANGUIUtil.DepthOffset(tmpD.gameObject,16);
			// ボタン移譲
			tmpD.button.onClickEventSet(this, "onCatButtonDidPush", "vote", tmpD);
			voteContainer.Add(tmpD.gameObject);
			
			tmpCount++;
		}
		
		voteContainer.Reposition();
	}
	
	void InitDrawCat()
	{
		NMyInfo tmpMyInfo = GameInfo.instance.myInfo;

		// 選挙用 CircleBonusVote計算
		tmpMyInfo.Election_CatBonusVoteSet(m_Election.uid);
		
		// Bonus votes for this election are computed before the list is built; the icon cache
		// started here is cleared in the rebuild callback.
		HotdogResourceManager.CatIcon_CacheStart();
		// 一覧進化用
		m_SBoxCatListDraw = Instantiate(prefSBoxCatListDraw);
		// The list's panel takes this dialog's sorting order and a depth one above the dialog's
		// scroll panel.
		m_SBoxCatListDraw.scrollView.GetComponent<UIPanel>().sortingOrder = GetComponent<UIPanel>().sortingOrder;
		TANGUIUtil.DepthOffset(m_SBoxCatListDraw.gameObject, 4);
		m_SBoxCatListDraw.scrollView.panel.depth = this.scrollView.panel.depth + 1;
		GameUtils.AttachChild(sboxCatListDrawRoot.gameObject, m_SBoxCatListDraw.gameObject);
		NGUITools.MarkParentAsChanged(m_SBoxCatListDraw.gameObject);
		
		bool tmpCheckWalk = false;
		
		m_SBoxCatListDraw.Init(GameInfo.instance.myInfo,
		                       sboxCatListDrawRoot,
                               delegate(CatInfoDraw p_CatInfoDraw) {
				TADebug.Log(eTAG,"m_SBoxCatListDraw CatSelected " + p_CatInfoDraw.m_NCat.charID);
                CatInfoDraw tmpD = p_CatInfoDraw;

				// Cats whose table entry has a nonzero Special value get only a message instead of
				// the vote flow.
				CharTable.Data tableData = def.instance.catTable.tableList[tmpD.m_NCat.charID];
				if (tableData.Special != 0)
				{
					Dialog tmpDialog = DialogHelper.InstantMessage(Localization.Get("dialog_election_not"), (Dialog.onDialogButtonDidPush)null, null, null);
				}
				else
				{
					onVoteNew(tmpD);
				}
			},
			null,
			tmpCheckWalk);
		
		// The rebuild receives the voted UIDs and IDs. Its callback shows the empty-list label
		// when no item remains, and records the first item for the tutorial accessor.
		SBoxCatListDraw.eOption tmpOption = SBoxCatListDraw.eOption.BgDraw | SBoxCatListDraw.eOption.Paging | SBoxCatListDraw.eOption.ForElectionVote;
		m_SBoxCatListDraw.ReInitForElectionVote(tmpOption,
		                                      m_VotedUID,
		                                      m_VotedCatID,
		                                      delegate(List<SBoxItemDraw> p_NCatList) {
					noCatLabel.enabled = p_NCatList.Count <= 0;
					
					m_TutoCatInfoDraw = null;
					if (p_NCatList.Count > 0)
					{
						m_TutoCatInfoDraw = p_NCatList[0].catInfoDraw;
					}
					HotdogResourceManager.CatIcon_CacheClear();
			});
	}
	
	
	/// <summary>
	/// 投票したCatを一覧から一時的に除外する
	/// </summary>
	void Vote_Add(NElectionVote p_Vote, CatInfoDraw p_Draw)
	{
		// Appends the vote and redraws the slots. Then it zeroes the cat's bonus vote and drops
		// the cat from the owned-cat list.
		m_Votes.Add(p_Vote);
		
		// 投票 反映
		InitDrawVote(m_Votes);
		// ボーナスVoteは 消す
		p_Draw.BonusVote_Set(0);

		// リストから一時的に Cat除外
		m_SBoxCatListDraw.DrawItem_Remove(p_Draw.m_NCat);
	}
	
	/*
	 * 投票済みの Cat または 投票可能の Cat ボタンが押された時に 発動
	 */
	void onCatButtonDidPush(UIButtonTween p_Sender)
	{
		// The button's string value picks the sender type: "vote" carries a CatVoteDraw and "cat"
		// a CatInfoDraw; any other value does nothing.
		TADebug.Log(eTAG, "onCatButtonDidPush " + p_Sender.stringValue + " / " + p_Sender.objValue);
		
		if (p_Sender.stringValue == "vote")
		{
			// 投票済 or 投票可能 の Cat
			CatVoteDraw tmpD = (CatVoteDraw)p_Sender.objValue;
			onVoteAdd(tmpD);
		}
		else if (p_Sender.stringValue == "cat")
		{
			// 一覧のCatが押された時
			CatInfoDraw tmpD = (CatInfoDraw)p_Sender.objValue;

			CharTable.Data tableData = def.instance.catTable.tableList[tmpD.m_NCat.charID];
			if (tableData.Special != 0)
			{
				Dialog tmpDialog = DialogHelper.InstantMessage(Localization.Get("dialog_election_not"), (Dialog.onDialogButtonDidPush)null, null, null);
			}
			else
			{
				onVoteNew(tmpD);
			}
		}
	}
	
	/// <summary>
	/// 投票済み の投票可能 Cat が押された時
	/// </summary>
	void onVoteAdd(CatVoteDraw a_Draw)
	{
		// Cat が入っている packageboxだったら 当然投票できない
		if (a_Draw.catInfoDraw != null && a_Draw.catInfoDraw.m_NCat != null)
		{
			// Only a slot holding a cat opens the vote dialog; taps on empty slots are ignored
			// here.
			m_DialogElectionVote = DialogElectionVote.Create(m_Election, a_Draw.data, a_Draw.catInfoDraw.m_NCat, null,
				                                                   delegate(Dialog dialog, string btag)
					{
						dialog.Close(true, dialog_ =>
					             {
							if (btag != eCancel)
							{
								int tmpVoteNum;
								// The button tag is the vote count. Cancel, a non-number or 0
								// leave tmpVoteNum at 0, and nothing is sent.
								Int32.TryParse(btag, out tmpVoteNum);
								if (tmpVoteNum != 0)
								{
									// The bonus is added to the amount sent, but only tmpVoteNum
									// is taken from the stock, e.g. 10 chosen plus a 3 bonus sends
									// 13 and uses 10.
									int tmpBonus = a_Draw.catInfoDraw.m_NCat.tmpBonusVote;
									
									TANetworkManager.instance.Get(TANetworkManager.instance.election_vote_set(this.m_Election, a_Draw.data, a_Draw.catInfoDraw.m_NCat, tmpVoteNum + tmpBonus),
												             delegate(Results results)
													{
												if (results.resCode == 200)
												{
													ResultElectionVoteSet tmpRes = results.Get<ResultElectionVoteSet>();
													NElectionVote tmpVote = tmpRes.vote;
													GameInfo.instance.myInfo.VoteN_Use(tmpVoteNum);
													// Records this election on the cat's palace slot
													// before saving.
													GameInfo.instance.myInfo.Palace_ElectionUID_Set(a_Draw.catInfoDraw.m_NCat.palaceIndex, m_Election.uid);
													
													GameInfo.Save();
													
													NCat tmpCat = a_Draw.catInfoDraw.m_NCat;
													// This UID may already be in the list from the first
													// vote, so it is added only when missing.
													if (m_VotedUID.Contains(tmpCat.uid) == false)
													{
														m_VotedUID.Add(tmpCat.uid);
													}
													// The slot shows the vote count returned by the
													// server, then the confirm dialog opens.
													a_Draw.data.vote_num = tmpVote.vote_num;

													// 最新の投票数でUI更新
													a_Draw.UpdateVote();
													
													m_DialogElectionVote = null;
													DialogElectionVoteConfirm tmpDialog = DialogElectionVoteConfirm.Create(tmpCat.charID,
													                                                                       tmpCat.charRank,
													                                                                       null,
													                                                                       delegate(Dialog dh, string dtag)
														{
															CharTable.Data tableData = def.instance.catTable.tableList[tmpCat.charID];
															// The analytics event reports the chosen votes
															// without the bonus.
															AnalyzeHelper.instance.SendEvent(AnalyzeHelper.eScreen.ELECTION,
															                                 AnalyzeHelper.eAction.ELECTION_VOTE,
															                                 tableData.Name,
															                                 tmpVoteNum);

															dh.Close(true, dh_ =>
															{
															});
														});
													                                                                       tmpDialog.Open();
												}
											}, false);
								}
							}
							});
					});
			m_DialogElectionVote.Open();
		}
	}
	
	/// <summary>
	/// 投票枠があれば 投票済み
	/// </summary>
	void onVoteNew(CatInfoDraw p_Draw)
	{
				
		// The slots are full when the used count reaches vote_cat_num, e.g. 5 of 5; then only a
		// message is shown.
		if (m_VotedUID.Count >= m_Election.vote_cat_num)
		{
			// 枠なしのため 枠がない旨を伝える
			DialogHelper.InstantMessage(Localization.Get("dialog_election_select_full"),
			                        delegate (Dialog dialog, string btag)
			                        {
				dialog.Close();
			},
			null, null);
		}
		else
		{
			// The detail dialog comes first. Only its eOK button leads on to the vote dialog,
			// which opens with no existing vote.
			m_DialogCatDetail = DialogCatDetail.Create(DialogCatDetail.eInfoType.Vote, p_Draw.m_NCat, true, null,
				                                             delegate (Dialog dialog, string btag)
				{
					dialog.Close(true, dialog_ =>
					             {
						if (btag == eOK)
						{
							m_DialogElectionVote = DialogElectionVote.Create(m_Election, null, p_Draw.m_NCat, null, 
							                                                       delegate(Dialog vd, string bvd)
									{
										vd.Close(true, vd_ =>
										{
											if (bvd != eCancel)
											{
												int tmpVoteNum;
												Int32.TryParse(bvd, out tmpVoteNum);
												if (tmpVoteNum != 0)
												{
													// 新規投票枠 追加設定
													NElectionVote tmpVote = null;
													// Finds the first existing vote for the same cat ID,
													// so the server call and the list update replace
													// that vote rather than add a second entry.
													foreach (NElectionVote tmpV in m_Votes)
													{
														if (tmpV.cat_id == p_Draw.m_NCat.charID)
														{
															tmpVote = tmpV;
															break;
														}
													}

													// ボーナスVoteも 別に追加
													int tmpBonus = p_Draw.m_NCat.tmpBonusVote;

													// チュートリアルの場合は特別な処理
													if(m_Election.uid != def.c_ElectionTrainingUID)
													{
														// The training election is handled locally; every
														// other election goes through the server.
														TANetworkManager.instance.Get(TANetworkManager.instance.election_vote_set(this.m_Election, tmpVote, p_Draw.m_NCat, tmpVoteNum + tmpBonus),
														             delegate(Results results)
																{
															if (results.resCode == 200)
															{
																ResultElectionVoteSet tmpRes = results.Get<ResultElectionVoteSet>();
																
																// 投票できる値を 記録
																GameInfo.instance.myInfo.VoteN_Use(tmpVoteNum);
																GameInfo.instance.myInfo.Palace_ElectionUID_Set(p_Draw.m_NCat.palaceIndex, m_Election.uid);
																GameInfo.Save();

																NElectionVote tmpResVote = tmpRes.vote;
																// The old vote for this cat ID is removed before the
																// server's vote is added, keeping one entry per cat
																// ID in m_Votes.
																if (tmpVote != null)
																{
																	m_Votes.Remove(tmpVote);
																}
																Vote_Add(tmpResVote, p_Draw);
																
																DialogElectionVoteConfirm tmpDialog = DialogElectionVoteConfirm.Create(p_Draw.m_NCat.charID,
																                                                                       p_Draw.m_NCat.charRank,
																                                                                       null,
																                                                                       delegate(Dialog dh, string dtag)
																	{																
																		dh.Close(true, dh_ =>
																		 {
																						});
																});

																tmpDialog.Open();
															}
														}, false);
													}
													else
													{
														// チュートリアルの入力させる場合の処理
														ResultElectionVoteSet tmpRes = new ResultElectionVoteSet("election_vote_set");
														// The training vote is built locally with the fixed
														// c_TutoVoteNum and UID 0. The vote stock is not
														// used and nothing is saved.
														NElectionVote tmpResVote = new NElectionVote();
														tmpResVote.vote_num = def.c_TutoVoteNum;
														tmpResVote.cat_id = p_Draw.m_NCat.charID;
														tmpResVote.cat_rank = p_Draw.m_NCat.charRank;
														tmpResVote.cat_uid = p_Draw.m_NCat.uid;
														tmpResVote.election_uid = m_Election.uid;
														tmpResVote.palace_index = p_Draw.m_NCat.palaceIndex;
														tmpResVote.uid = 0;
														tmpRes.vote = tmpResVote;
														Vote_Add(tmpResVote, p_Draw);
													}
												}
											}
										});
									});
							
							m_DialogElectionVote.Open();
						}
					});
			});
			m_DialogCatDetail.Open();
		}
	}
	
	void Update()
	{
	}
}
