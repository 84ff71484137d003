/*
 * Fills one ranked cat row. It sets a ranking sprite or text, a cat icon built from a prefab, the
 * name and attribute from the cat table, a rarity meter for the given rank, and the vote count.
 */
using UnityEngine;
using obvitro.consts;
using obvitro.network;

public class DialogElectionCatItem : MonoBehaviour
{
	public static string eTAG = "DialogElectionCatItem";

	public UISprite rankingSp = null;
	public UILabel rankingLabel = null;
	public GameObject catIconRoot;
	public UILabel nameLabel = null;
	public AttrNameIconDraw attrNameIconDraw = null;
	public IconMeterDraw rairIconMeterDraw = null;
	public UILabel voteNumLabel = null;

	public CatIconDraw prefCatIconDraw = null;

	static string[] c_RankingSpName = new string[]
	{
		"ui_rank_00", "ui_rank_01", "ui_rank_02", "ui_rank_03"
	};
	
	public void Init( int p_nRanking, int p_nCatID, int p_nRank, int p_nVoteNum )
	{
		// Rankings up to 3 index c_RankingSpName directly, so 1 gives "ui_rank_01". Above 3, the
		// text label is used and the sprite is hidden.
		if( p_nRanking <=  3 )
		{
			rankingSp.spriteName = c_RankingSpName[(p_nRanking)];
			rankingLabel.enabled = false;
		}
		else
		{
			rankingLabel.text = string.Format ( Localization.Get("dialog_election_cat_item_ranking"), p_nRanking );
			rankingSp.enabled = false;
		}

		CharTable.Data CatInfo = def.instance.catTable.tableList[p_nCatID];

		CatIconDraw icon = Instantiate( prefCatIconDraw );
		icon.Set( p_nCatID, p_nRank, CatInfo.Sp, false );
		GameUtils.AttachChild( catIconRoot, icon.gameObject );

		nameLabel.text = CatInfo.DispName;
		attrNameIconDraw.attr = CatInfo.Attr;
		// The rarity meter value comes from the table entry for the given rank.
		rairIconMeterDraw.num = CatInfo.Rair_Get( p_nRank );
		voteNumLabel.text = p_nVoteNum.ToString();

	}

	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
