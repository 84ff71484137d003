/*
 * Fills one ranking row for an election cat: a rank badge or numbered label, background, name,
 * vote count, cat icon and an IconMeterDraw filled from the cat table entry. The two short Init
 * overloads feed the main Init. Only the overload taking a result cat allows the large first-place
 * icon.
 */
using UnityEngine;

public class DialogElectionResultItem : MonoBehaviour
{
	public static string eTAG = "DialogElectionResultItem";
	
	public UISprite background;
	
	/*----------------
	 * UI.
	 *--------------*/
	public UIButtonTween button;
	
	public UISprite rankingSp;
	public UILabel rankingLabel;
	
	public UILabel nameLabel;
	public UILabel messageLabel;
	public UILabel voteNumLabel;
	
	public AttrNameIconDraw prefAttrNameIconDraw;
	public GameObject attrNameIconDrawRoot;
	AttrNameIconDraw m_AttrNameIconDraw;
	
	public CatIconDraw prefCatIconDraw;
	public GameObject catIconRoot;
	CatIconDraw m_CatIconDraw;
	
	public IconMeterDraw prefRairIconMeterDraw;
	public GameObject rairIconMeterDrawRoot;
	IconMeterDraw m_RairIconMeterDraw;

	public IconMeterDraw prefRankIconMeterDraw;
	public GameObject rankIconMeterDrawRoot;
	IconMeterDraw m_RankIconMeterDraw;
	
	public CatIconDrawL prefCatIconDrawL;
	public GameObject catIconDrawLRoot;
	CatIconDrawL m_CatIconDrawL;

	
	/// <summary>
	/// Vote-based rows never draw the large icon; the ranking comes from the result cat, while the
	/// ID and vote count come from the vote.
	/// </summary>
	public void Init(NElectionVote p_Vote, NElectionResultCat p_Cat)
	{
		Init(p_Vote.cat_id, p_Cat.ranking, p_Vote.vote_num, false);
	}

	public void Init(NElectionResultCat p_Cat)
	{
		Init(p_Cat.cat_id, p_Cat.ranking, p_Cat.vote_num, true);
	}

	public void Init(int p_nCatID, int p_nRanking, int p_nVoteNum, bool p_bLargeIconDraw)
	{
		// IDs past the end of the cat table fall back to entry 1, e.g. ID 60 with a 60-entry table
		// becomes 1.
		if (p_nCatID >= def.instance.catTable.tableList.Count)
		{
			p_nCatID = 1; // 旧データ
		}
		CharTable.Data tmpTableDat = def.instance.catTable.tableList[p_nCatID];
		
		// RankingUI
		if (p_nRanking <= 3)
		{
			// 1~3位
			rankingSp.spriteName = def.c_RankIcon[p_nRanking];
			// Rankings up to 3 pick the icon and background by the ranking value itself, and the
			// numbered label is hidden.
			rankingLabel.enabled = false;
			background.spriteName = def.c_RankBg[p_nRanking];
		}
		else
		{
			// Rankings above 3 hide the icon and show a localized label on background index 4,
			// e.g. ranking 7 formats 7 into the text.
			rankingSp.enabled = false;
			rankingLabel.enabled = true;
			rankingLabel.text = string.Format(Localization.Get("dialog_election_result_item_ranking"), p_nRanking);
			background.spriteName = def.c_RankBg[4];
		}
		
		// Level and rank stay 0 for every icon and for the meter below.
		int tmpLV = 0;
		int rank = 0;
		// The large icon and the cat's election-top message are used only for first place, and
		// only when the caller allows it and the large prefab is assigned. Otherwise the small
		// icon and the attribute icon are drawn.
		if (p_nRanking == 1 && p_bLargeIconDraw && prefCatIconDrawL != null)
		{
			m_CatIconDrawL = Instantiate<CatIconDrawL>(prefCatIconDrawL);
			m_CatIconDrawL.Set(p_nCatID, tmpLV, tmpTableDat.Sp, false, rank);
			TANGUIUtil.DepthOffset(m_CatIconDrawL.gameObject,8);
			GameUtils.AttachChild(catIconDrawLRoot, m_CatIconDrawL.gameObject);
			
			messageLabel.text = def.Keyword_Conv(tmpTableDat.TextElectionTop);
		}
		else
		{
			m_CatIconDraw = Instantiate<CatIconDraw>(prefCatIconDraw);
			m_CatIconDraw.Set(p_nCatID, tmpLV, tmpTableDat.Sp, false);
			TANGUIUtil.DepthOffset(m_CatIconDraw.gameObject,8);
			GameUtils.AttachChild(catIconRoot, m_CatIconDraw.gameObject);
			
			m_AttrNameIconDraw = Instantiate<AttrNameIconDraw>(prefAttrNameIconDraw);
			m_AttrNameIconDraw.attr = tmpTableDat.Attr;
			TANGUIUtil.DepthOffset(m_AttrNameIconDraw.gameObject, 8);
			GameUtils.AttachChild(attrNameIconDrawRoot, m_AttrNameIconDraw.gameObject);
		}
		
		nameLabel.text = tmpTableDat.Name;
		voteNumLabel.text = p_nVoteNum.ToString();
		
		// The meter is added to every row whichever icon was chosen, using the Rair_Get value for
		// level 0.
		m_RairIconMeterDraw = Instantiate<IconMeterDraw>(prefRairIconMeterDraw);
		m_RairIconMeterDraw.num = tmpTableDat.Rair_Get(tmpLV);
		TANGUIUtil.DepthOffset(m_RairIconMeterDraw.gameObject, 8);
		GameUtils.AttachChild(rairIconMeterDrawRoot, m_RairIconMeterDraw.gameObject);
	}
	
	void Start ()
	{
	}
	
	void Update ()
	{
	}
}
