/*
 * Fills a cat's profile panel from the character table and its growth data. Init resolves the
 * level and EXP, sets the texts, and calls StatusUpdate for the four stat numbers.
 * StatusDiff_Popup compares two levels and pops the gain beside each stat that changed.
 */
using UnityEngine;

/// <summary>
/// 猫のプロフィール（名前・レベル・ステータス・必殺・選挙・EXP・コスト）
/// </summary>
public class CatDetailDraw : MonoBehaviour
{
	public UILabel		nameLabel;
	public UILabel		captionLabel;
	public LevelDraw	levelDraw;
	public NumberDraw	lifeLabel;
	public NumberDraw	attackLabel;
	public NumberDraw	guardLabel;
	public NumberDraw	costLabel;
	public UIWidget		costRoot;
	public GameObject	detailRoot;		// 必殺
	public UILabel		skillLabel;
	public GameObject	electionRoot;	// 選挙
	public UILabel		electionLabel;
	public GameObject	expRoot;
	public ExpGageDraw	expGageDraw;

	// 桁数 (上限) は NumberDraw.Init で決まる: Start 前の NumberSet が 0 に切られないよう先に初期化
	void Awake()
	{
		foreach( NumberDraw draw in new[] { lifeLabel, attackLabel, guardLabel, costLabel } ){
			draw.Init();
		}
	}

	/// <summary>
	/// p_nLevel, p_nExp が -1 なら猫の現在値を使う。p_bKakera : 魂（EXP なし）
	/// </summary>
	public void Init( NCat p_NCat, int p_nLevel, int p_nExp, bool p_bKakera )
	{
		// charID indexes the table list directly.
		CharTable.Data data = def.instance.catTable.tableList[p_NCat.charID];
		int level = ( p_nLevel < 0 ) ? p_NCat.level : p_nLevel;
		int exp = ( p_nExp < 0 ) ? p_NCat.exp : p_nExp;

		nameLabel.text = data.DispName;
		captionLabel.text = def.Keyword_Conv( data.About );
		skillLabel.text = def.Keyword_Conv( data.TextSkill );
		electionLabel.text = def.Keyword_Conv( data.TextElection );
		// Drawn without animation, since this is the first fill.
		StatusUpdate( data, level, false );

		// A soul has no EXP, so its gauge root is hidden and left unset.
		expRoot.SetActive( !p_bKakera );
		if( !p_bKakera ){
			expGageDraw.Set( exp, p_NCat.expMax, false, null );
		}
	}

	public void StatusUpdate( CharTable.Data p_Data, int p_nLevel, bool p_bAnim )
	{
		// Stats come from the growth curve for this cat's ID at the given level, with the table's
		// per-stat revision values; cost uses 0 for its revision.
		GrowData.Data growData = def.instance.growDataManager.Get( GrowDataManager.eType.Cat, p_Data.ID );
		levelDraw.Set( p_nLevel, p_bAnim );
		lifeLabel.NumberSet( growData.HpGet( p_nLevel, p_Data.HpRev ), p_bAnim );
		attackLabel.NumberSet( growData.AttackGet( p_nLevel, p_Data.AttackRev ), p_bAnim );
		guardLabel.NumberSet( growData.GuardGet( p_nLevel, p_Data.GuardRev ), p_bAnim );
		costLabel.NumberSet( growData.CostGet( p_nLevel, 0 ), p_bAnim );
	}

	// レベル間のステータス上昇をポップ表示
	public void StatusDiff_Popup( CharTable.Data p_Data, int p_nLevelFrom, int p_nLevelTo )
	{
		GrowData.Data g = def.instance.growDataManager.Get( GrowDataManager.eType.Cat, p_Data.ID );
		// Each gain is the stat at the target level minus the stat at the starting level, on the
		// same curve.
		DiffPopup( lifeLabel, g.HpGet( p_nLevelTo, p_Data.HpRev ) - g.HpGet( p_nLevelFrom, p_Data.HpRev ) );
		DiffPopup( attackLabel, g.AttackGet( p_nLevelTo, p_Data.AttackRev ) - g.AttackGet( p_nLevelFrom, p_Data.AttackRev ) );
		DiffPopup( guardLabel, g.GuardGet( p_nLevelTo, p_Data.GuardRev ) - g.GuardGet( p_nLevelFrom, p_Data.GuardRev ) );
		DiffPopup( costLabel, g.CostGet( p_nLevelTo, 0 ) - g.CostGet( p_nLevelFrom, 0 ) );
	}
	private void DiffPopup( NumberDraw p_Draw, int p_nDiff )
	{
		// 増減０以外のものはポップ演出
		if( p_nDiff != 0 ){
			// A zero change gets no popup. A gain of 5 shows "+5" in yellow, placed 140 units left
			// of the number.
			PopUpDraw.Create( string.Format( "{0:+#}", p_nDiff ), Color.yellow, p_Draw.gameObject, new Vector3( -140, 0, 0 ), 16 );
		}
	}
}
