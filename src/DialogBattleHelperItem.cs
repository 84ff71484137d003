/*
 * Fills one row of election results. Ranks up to 3 use an icon sprite and the background at that
 * rank. Any other rank hides the icon, shows a localized rank label and uses background index 4.
 * The name and vote count are then written.
 */
using UnityEngine;

public class DialogBattleHelperItem : MonoBehaviour
{
	public static string eTAG = "DialogBattleHelperItem"; // Editor 로깅용

	public UISprite rankingSp;
	public UILabel rankingLabel;
	public UISprite background;
	public UILabel nameLabel;
	public UILabel voteNumLabel;
	
	
	/*
	 * Public
	 */

	// 등록
	public void Init(NElectionResultOshimen p_Men) {
		int nRanking  = p_Men.oshimen_ranking;
		// The rank itself is the array index, so rank 2 uses c_RankIcon[2]; a rank of 0 or below
		// also takes this branch.
		if(nRanking <= 3) {
			rankingSp.spriteName = def.c_RankIcon[nRanking];
			rankingLabel.enabled = false;
			background.spriteName = def.c_RankBg[nRanking];
		} else {
			rankingSp.enabled = false;
			rankingLabel.enabled = true;
			rankingLabel.text = string.Format(Localization.Get("dialog_election_result_item_ranking"), nRanking);
			background.spriteName = def.c_RankBg[4];
		}

		nameLabel.text = p_Men.nickname;
		voteNumLabel.text = p_Men.vote_num.ToString();
	}



	// Use this for initialization
	void Start () {

	}

	private void Update() {

	}
}
