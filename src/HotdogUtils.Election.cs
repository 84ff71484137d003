/*
 * Coroutine that walks through the player's counted election votes and shows each one's results.
 * It fetches the vote ranking and the election list in one request. For each vote it then fetches
 * and decodes that election's result, finds the voted category, and shows the rank dialog, then
 * the reward dialog, and for an oshimen hit the cat detail dialog, before reporting receipt to the
 * server. Every wait reuses the one a_bWait flag: each step sets it and the step's callback clears
 * it. p_Callback learns whether any vote was shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using obvitro.network;

////////////////////////////////////////////////////////////////////////////////
// HotdogUtils : 投票開票
////////////////////////////////////////////////////////////////////////////////
public partial class HotdogUtils
{
	//========================================================================//
	// 開票済みの自分の投票ごとに、順位と推しメン結果を見せて受け取る.
	// p_Callback : 結果を見せたら true.
	//========================================================================//
	protected IEnumerator	ElectionResult_Exec( Action<bool> p_Callback )
	{
		bool	a_bWait = true;
		List<NElectionVote>	a_Votes = null;
		ResultElectionGet	a_Elections = null;
		TANetworkManager.instance.Get( TANetworkManager.instance.election_result_vote_get(), TANetworkManager.instance.election_get(),
				( Results results ) => {
					// On any other code both lists stay null and the loop below is skipped.
					if ( results.resCode == (int)TANetworkManager.eResCode.OK ){
						a_Votes = results.Get<ResultElectionResultVoteGet>().my_vote_ranking;
						a_Elections = results.Get<ResultElectionGet>();
					}
					a_bWait = false;
				},
				false );
		while ( a_bWait ){
			yield return 0;
		}

		bool	a_bShown = false;
		NMyInfo	a_MyInfo = GameInfo.instance.myInfo;
		if ( a_Votes != null ){
			foreach ( NElectionVote a_Vote in a_Votes ){
				NElection	a_Election = a_Elections.ElectionGet( a_Vote.election_uid );
				// A vote whose election is missing, or whose result has no entry for the voted
				// category, is skipped. It is not accepted and does not count as shown.
				if ( a_Election == null ){
					continue;
				}

				//----------------------------//
				// 開票結果（デコードは別スレッド）.
				//----------------------------//
				NElectionResult	a_Result = null;
				a_bWait = true;
				TANetworkManager.instance.Get( TANetworkManager.instance.election_result_get( a_Vote.election_uid ),
						( Results results ) => {
							if ( results.resCode == (int)TANetworkManager.eResCode.OK ){
								// The wait ends only in the decode callback, since decoding
								// finishes off the coroutine's own flow.
								results.Get<ResultElectionResultGet>().electionResult_Async( ( NElectionResult result ) => {
									a_Result = result;
									a_bWait = false;
								} );
							}
							else{
								a_bWait = false;
							}
						},
						false );
				while ( a_bWait ){
					yield return 0;
				}
				NElectionResultCat	a_ResultCat = null;
				if ( a_Result != null && a_Result.cat_results != null ){
					a_ResultCat = a_Result.cat_results.Find( ( c ) => c.cat_id == a_Vote.cat_id );
				}
				if ( a_ResultCat == null ){
					continue;
				}

				//----------------------------//
				// 順位.
				//----------------------------//
				a_bWait = true;
				DialogElectionVoteResult	a_Dialog = DialogElectionVoteResult.Create( a_Election, a_ResultCat, a_Vote, null,
						( Dialog dialog, string btag ) => {
							dialog.Close( true, ( Dialog dialog_ ) => {
								a_bWait = false;
							} );
						} );
				a_Dialog.Open();
				while ( a_bWait ){
					yield return 0;
				}

				//----------------------------//
				// 推しメンに入っていれば猫に推しんぼ. 規定回数で進化できる.
				//----------------------------//
				bool	a_bOshimen = false;
				bool	a_bEvo = false;
				// The oshimen effect needs the voted cat to still be owned and the player's
				// nickname to be in the category's oshimen list. Cat_OshimenAdd's result decides
				// whether the reward dialog shows evolution.
				if ( a_ResultCat.oshimen != null && a_MyInfo.cats.ContainsKey( a_Vote.cat_uid ) &&
					 a_ResultCat.oshimen.Exists( ( o ) => o.nickname == a_MyInfo.nickname ) ){
					a_bOshimen = true;
					a_bEvo = a_MyInfo.Cat_OshimenAdd( a_MyInfo.cats[ a_Vote.cat_uid ] );
				}
				a_bWait = true;
				DialogElectionVoteResultReward	a_Reward = DialogElectionVoteResultReward.Create( a_ResultCat.ranking, 0, 0, a_bEvo, a_bOshimen, null,
						( Dialog dialog, string btag ) => {
							dialog.Close( true, ( Dialog dialog_ ) => {
								a_bWait = false;
							} );
						} );
				a_Reward.Open();
				while ( a_bWait ){
					yield return 0;
				}

				// 推しメンなら猫に推しんぼが付く演出 (規定回数でレベルアップ).
				if ( a_bOshimen ){
					a_bWait = true;
					DialogCatDetail	a_Detail = DialogCatDetail.CreateWithOshimen( DialogCatDetail.eInfoType.ElectionReward, a_MyInfo.cats[ a_Vote.cat_uid ], true, false, null,
							( Dialog dialog, string btag ) => {
								dialog.Close( true, ( Dialog dialog_ ) => {
									a_bWait = false;
								} );
							} );
					a_Detail.Open();
					while ( a_bWait ){
						yield return 0;
					}
				}

				// 受け取りをサーバーに送信.
				TANetworkManager.instance.Get( TANetworkManager.instance.election_result_vote_accept( a_Vote.uid ), ( Results results ) => {}, false );
				a_bShown = true;
			}
		}
		// Saved once after all votes, since Cat_OshimenAdd may have changed the cat data.
		GameInfo.Save( false );
		p_Callback( a_bShown );
	}
}
