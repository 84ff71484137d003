/*
 * Fills one oshimen row with its rank badge or numbered label, background, nickname and vote
 * count.
 */
using UnityEngine;

public class DialogElectionResultOshimenItem : MonoBehaviour
{
	public static string eTAG = "DialogElectionResultOshimenItem";
	
	public UISprite rankingSp;
	public UILabel rankingLabel;
	
	public UISprite background;
	
	public UILabel nameLabel;
	
	public UILabel voteNumLabel;
	
	public void Init(NElectionResultOshimen p_Men)
	{
		// Rankings up to 3 use the icon and background at that index. Higher ones show the
		// localized label on background 4, e.g. ranking 5 formats 5 into the text.
		int tmpRanking = p_Men.oshimen_ranking;
		// RankingUI
		if (tmpRanking <= 3)
		{
			// 1~3位
			rankingSp.spriteName = def.c_RankIcon[tmpRanking];
			rankingLabel.enabled = false;
			background.spriteName = def.c_RankBg[tmpRanking];
		}
		else
		{
			rankingSp.enabled = false;
			rankingLabel.enabled = true;
			rankingLabel.text = string.Format(Localization.Get("dialog_election_result_item_ranking"), tmpRanking);
			background.spriteName = def.c_RankBg[4];
		}
		
		nameLabel.text = p_Men.nickname;
		voteNumLabel.text = p_Men.vote_num.ToString();
	}
	
	void Start ()
	{
	}
	
	void Update ()
	{
	}
}
