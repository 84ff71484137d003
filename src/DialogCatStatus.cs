/*
 * Builds a dialog that shows one cat's stats: an info panel, a detail panel, icon grids of
 * attribute affinities, and a grid of six rows of computed attack or guard values. Create loads
 * the prefab, attaches it hidden and calls Init, which instantiates each child view from a prefab
 * field and parents it under its root object. The affinity lists taken from the cat's table
 * attribute fill the icon grids and feed Attack_Culc. Guard_Culc fills its rows without them. Each
 * row index also picks the reel sprite in DialogCatStatusItem.
 */
using UnityEngine;
using System.Collections.Generic;
using obvitro.consts;

using LitJson;

public class DialogCatStatus : Dialog
{
	public GameObject catInfoDrawRoot = null;
	public GameObject catDetailDrawRoot = null;
	public UIGrid catStatusItemRoot = null;
	public UIGrid[] attrIconRoot;
	public DialogCatStatusItem prefCatStatusItem = null;
	public CatInfoDraw prefCatInfoDraw = null;
	public CatDetailDraw prefCatDetailDraw = null;
	public AttrIconDraw prefAttrIconDraw = null;

	DialogCatStatusItem m_CatStatusItem = null;

	CatInfoDraw m_CatInfoDraw = null;
	CatDetailDraw m_CatDetailDraw = null;

	NCat m_NCat = null;

	/// <summary>
	/// The dialog is left inactive after Init, so nothing shows until it is opened.
	/// </summary>
	public static DialogCatStatus Create( NCat p_NCat, bool p_bEnableRet, Transform parent, onDialogButtonDidPush del )
	{
		DialogCatStatus res = ResourceManager.PrefabLoadAndInstantiate< DialogCatStatus >( "Menu/DialogCatStatus" );
		res.AttachParent( parent );
		res.gameObject.SetActive( false );
		res.Init( p_NCat, p_bEnableRet, del );

		return res;
	}

	public void Init( NCat p_NCat, bool p_bEnableRet, onDialogButtonDidPush p_Del )
	{
		m_Del = p_Del;

		m_NCat = p_NCat;

		// The table entry is indexed by the cat's charID, and its Attr drives the affinity lookup
		// below.
		var charTable = def.instance.catTable.tableList[p_NCat.charID];

		m_CatInfoDraw = Instantiate( prefCatInfoDraw );
		CatInfoDraw.eOption opt = 
				CatInfoDraw.eOption.Cost |
				CatInfoDraw.eOption.Level |
				CatInfoDraw.eOption.Exp;

		m_CatInfoDraw.Init( p_NCat, opt );
		TANGUIUtil.DepthOffset( m_CatInfoDraw.gameObject, 4 );
		GameUtils.AttachChild( catInfoDrawRoot, m_CatInfoDraw.gameObject );

		m_CatDetailDraw = Instantiate( prefCatDetailDraw );
		m_CatDetailDraw.Init( p_NCat, -1, -1, false );
		TANGUIUtil.DepthOffset( m_CatDetailDraw.gameObject, 4 );
		GameUtils.AttachChild( catDetailDrawRoot, m_CatDetailDraw.gameObject );

		var AttrAffinity = def.instance.attrTable.CollectAttrAffinity( charTable.Attr );
		
		// List i fills grid attrIconRoot[i], so attrIconRoot must hold at least as many grids as
		// there are affinity lists.
		for( int i=0; i<AttrAffinity.Count; ++i )
		{
			UIGrid grid = attrIconRoot[i];
			
			List<eATTR> aries = AttrAffinity[i];
			
			for(int j=0; j<aries.Count; j++)
			{
				AttrIconDraw icon = (AttrIconDraw)GameObject.Instantiate( prefAttrIconDraw );
				icon.attr = aries[j];
				TANGUIUtil.DepthOffset( icon.gameObject, 4 );
				GameUtils.AttachChild( grid.gameObject, icon.gameObject );
				// Icons are shrunk to 70% in x and y, with z left at 1.
				icon.transform.localScale = new Vector3( 0.7F, 0.7F, 1.0F );
			}
			
			grid.Reposition();
		}

		BattleCharWork bcw = BattleCharWork.Create_Player();

		var dicReel = ReelTable.CreateTable().tableByName;
		// Rows 0 to 2 run Attack_Culc and rows 3 to 5 run Guard_Culc, each with its own reel name.
		// The same index i goes to the row item, where it selects one of six sprites.
		for( int i=0; i<6; i++ )
		{
			// There are four values per row, one for each value label on DialogCatStatusItem.
			int[] nAffinityArray = new int[4];

			switch(i)
			{
			case 0:
				Attack_Culc( "攻撃", AttrAffinity, ref nAffinityArray ); break;
			case 1:
				Attack_Culc( "強打", AttrAffinity, ref nAffinityArray ); break;
			case 2:
				Attack_Culc( "クリティカル", AttrAffinity, ref nAffinityArray ); break;
			case 3:
				Guard_Culc( "防御", AttrAffinity, ref nAffinityArray ); break;
			case 4:
				Guard_Culc( "優れた防御", AttrAffinity, ref nAffinityArray ); break;
			case 5:
				Guard_Culc( "ウルトラ防御", AttrAffinity, ref nAffinityArray ); break;
			}

			var item = Instantiate( prefCatStatusItem );
			item.Init ( i,
			           nAffinityArray[0], nAffinityArray[1], nAffinityArray[2], nAffinityArray[3] );
			TANGUIUtil.DepthOffset( item.gameObject, 4 );
			GameUtils.AttachChild( catStatusItemRoot.gameObject, item.gameObject );
		}
		// The grid is laid out once, after all six rows have been attached.
		catStatusItemRoot.Reposition();

	}

	/// <summary>
	/// The reel's Attack_Rev is parsed and shifted by 100, so "120" gives 20. For each of the four
	/// slots, the attribute value of the cat's tmpAttr against the first attribute of
	/// p_AttrAffinity[i] is shifted the same way. Both offsets and tmpAttack go into
	/// AttackRate_Culc, and the rate then scales bcw.attack. p_AttrAffinity needs at least four
	/// non-empty lists, and the reel name must exist in the table.
	/// </summary>
	public void Attack_Culc( string p_ReelName, List<List<eATTR>> p_AttrAffinity, ref int[] p_nAffinityValue )
	{
		BattleCharWork bcw = BattleCharWork.Create_Player();

		var dicReel = ReelTable.CreateTable().tableByName;
		var RealData = dicReel[p_ReelName];
		int nCattack_rev = int.Parse(RealData.Attack_Rev) - 100;

		for( int i=0; i<p_nAffinityValue.Length; i++ )
		{
			int nCatAttr_rev = def.instance.attrTable.Attr_Get( m_NCat.tmpAttr, p_AttrAffinity[i][0] ) - 100;
			float fCatAttack_rate = GameInfo.instance.AttackRate_Culc( BattleCharWork.eCulcType.Cat,
				                                                m_NCat.tmpAttack, 0, nCattack_rev, nCatAttr_rev, 0 );

			p_nAffinityValue[i] = GameInfo.instance.CatAttack_Culc( bcw.attack,
				                                                fCatAttack_rate, 1, 1 );
		}
	}

	/// <summary>
	/// The reel's Guard_Rev is shifted by 100 as in Attack_Culc. No attribute affinity enters this
	/// calculation, so every slot gets the result of the same arguments: tmpGuard, that offset and
	/// bcw.guard.
	/// </summary>
	public void Guard_Culc( string p_ReelName, List<List<eATTR>> p_AttrAffinity, ref int[] p_nAffinityValue )
	{
		BattleCharWork bcw = BattleCharWork.Create_Player();
		
		var dicReel = ReelTable.CreateTable().tableByName;
		var RealData = dicReel[p_ReelName];
		int nCatguard_rev = int.Parse(RealData.Guard_Rev) - 100;

		for( int i=0; i<p_nAffinityValue.Length; i++ )
		{
			float fCatGuard_rate = GameInfo.instance.GuardRate_Culc( BattleCharWork.eCulcType.Cat, 
				                                              m_NCat.tmpGuard, 0, nCatguard_rev, 0 );
			p_nAffinityValue[i] = GameInfo.instance.CatGuard_Culc( bcw.guard, fCatGuard_rate, 1 );
		}
	}

	// Use this for initialization
	void Start()
	{
		base.Start ();
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
