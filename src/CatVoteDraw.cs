using UnityEngine;

public class CatVoteDraw : MonoBehaviour {
	public UIButtonTween button;
	public GameObject catInfoRoot;
	public UILabel voteNum;
	public CatInfoDraw prefCatInfoDraw;
	[HideInInspector]
	public NElectionVote data = null;
	
	private CatInfoDraw m_CatInfoDraw;
	public CatInfoDraw catInfoDraw{
		get{ return m_CatInfoDraw; }
	}


	public void Init( NElectionVote p_Data )
	{
		data = p_Data;
		// The icon's own button is forced disabled with a white disabled tint, so clicks go to
		// this entry's button instead.
		CatInfoDraw nCatInfoDraw = Object.Instantiate( prefCatInfoDraw ) as CatInfoDraw;
		nCatInfoDraw.button.buttonDisableColorSet( Color.white );
		nCatInfoDraw.button.forceDisable();
		TANGUIUtil.DepthOffset( nCatInfoDraw.gameObject, 16 );
		GameUtils.AttachChild( catInfoRoot, nCatInfoDraw.gameObject );
		if( data != null ){
			bool nbError = false;
			NCat nNCat = null;
			try
			{
				// The dictionary indexer throws on a missing uid; the catch treats that as a cat
				// no longer owned.
				nNCat = GameInfo.instance.myInfo.cats[ data.cat_uid ];
			}
			catch( System.Exception )
			{
				nNCat = GameInfo.instance.myInfo.CreateNCat( p_Data.cat_id, p_Data.cat_rank );
				nbError = true;
			}
			nCatInfoDraw.Init( nNCat, CatInfoDraw.eOption.Sp | CatInfoDraw.eOption.Cost | CatInfoDraw.eOption.Level );
			voteNum.text = data.vote_num.ToString();
			if( nbError ){
				button.forceDisable();
				nCatInfoDraw.messageLabel.text = Localization.Get( "cat_vote_draw_sold" );
				nCatInfoDraw.messageLabel.color = new Color( 1f, 90f / 255f, 0f );
				nCatInfoDraw.messageLabel.enabled = true;
			}
		} else {
			nCatInfoDraw.InitEmpty();
			voteNum.text = null;
		}
		m_CatInfoDraw = nCatInfoDraw;
	}
	public void UpdateVote()
	{
		if( data != null ){
			voteNum.text = data.vote_num.ToString();
		} else {
			voteNum.text = null;
		}
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
