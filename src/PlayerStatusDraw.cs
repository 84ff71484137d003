/*
 * Shows the player's nickname, pay rank, level, exp gauge and four party stats. Init picks the
 * mode and must be called before Start runs. In InSBox mode, Start computes stats with
 * BattleCharWork.Create_Player and draws them once without animation. In LevelUp mode, it draws
 * the pre-level values, waits one second and pops up nonzero stat differences. It then animates to
 * the post-level values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerStatusDraw : MonoBehaviour
{
	public enum eKind
	{
		InSBox = 0,
		LevelUp,
	}
	private static string eTAG = "PlayerStatusDraw";

	public UIWidget			window;
	public UILabel			nicknameLabel;
	public HDCDraw			hdcDraw;
	public LevelDraw		levelDraw;
	public ExpGageDraw		expGageDraw;
	public NumberDraw		lifeLabel;
	public NumberDraw		costLabel;
	public NumberDraw		attackLabel;
	public NumberDraw		guardLabel;

	eKind m_Type;
	/// <summary>
	/// Used only in LevelUp mode, and set only by the two-argument Init.
	/// </summary>
	GameInfo.stBattleResult.stLevelUp m_LevelUp;

	public void Init( eKind p_Type )
	{
		m_Type = p_Type;
	}

	public void Init( eKind p_Type, GameInfo.stBattleResult.stLevelUp p_LevelUp )
	{
		m_Type = p_Type;
		m_LevelUp = p_LevelUp;
	}

	/// <summary>
	/// プレイヤーステータスの更新
	/// p_bAnim = false : 演出なしで最終の値を表示
	/// p_bAnim = true 	: パラメータ増減の過程を演出付きで表示
	/// </summary>
	public void PartyStatus_Update( int p_nLevel, int p_nHDC, float p_nLife, float p_nAttack, float p_nGuard, int p_nCost, int p_nExp, int p_nExpMax, bool p_bAnim )
	{
		NMyInfo a_MyInfo = GameInfo.instance.myInfo;

		// 切り捨て表示にしているのでここで値を加工しておく
		int a_nLife   = (int)p_nLife;
		int a_nAttack = (int)p_nAttack;
		int a_nGuard  = (int)p_nGuard;
		int a_nCost	  = p_nCost;

		// 数値系は p_bAnim でなめらか表示をするかしないの切り替え
		lifeLabel.NumberSet( a_nLife, p_bAnim );
		attackLabel.NumberSet( a_nAttack, p_bAnim );
		guardLabel.NumberSet( a_nGuard, p_bAnim );
		costLabel.NumberSet( a_nCost, p_bAnim );

		// ニックネームはアニメ無
		nicknameLabel.text = a_MyInfo.nickname;
		// レア度の描画
		hdcDraw.Set( p_nHDC );

		// 同じくレベルとかEXPゲージは必要ならやってあんげしてちょう。
		levelDraw.Set( p_nLevel, p_bAnim );

		int		  a_nCurExp    = p_nExp;
		int		  a_nCurMaxExp = p_nExpMax;
		// The last argument is null, so nothing is passed there when the gauge finishes.
		expGageDraw.Set( a_nCurExp, a_nCurMaxExp, p_bAnim, null );
	}

	// Use this for initialization
	IEnumerator Start ()
	{
		NMyInfo a_MyInfo = GameInfo.instance.myInfo;
		int	a_nHDC 	= a_MyInfo.payRank;

		// If Init was never called, m_Type keeps its default of InSBox.
		if( m_Type == eKind.InSBox )
		{
			BattleCharWork a_Player = BattleCharWork.Create_Player(); // プレイヤーパラメータ算出ロジック
			PartyStatus_Update( a_Player.nLevel, a_nHDC, a_Player.hpMax, a_Player.attack, a_Player.guard, a_MyInfo.cost, a_MyInfo.exp, a_MyInfo.needExp, false );
		}
		else
		if( m_Type == eKind.LevelUp )
		{
			BattleCharWork a_Player0 = BattleCharWork.Create_Player(m_LevelUp.currentLevel); // プレイヤーパラメータ算出ロジック
			BattleCharWork a_Player1 = BattleCharWork.Create_Player(m_LevelUp.nextLevel); // プレイヤーパラメータ算出ロジック
			PartyStatus_Update( m_LevelUp.currentLevel, a_nHDC, a_Player0.hpMax, a_Player0.attack, a_Player0.guard, m_LevelUp.currentCost, m_LevelUp.currentExp, m_LevelUp.currentMaxExp, false );
			// Gives the "before" values a moment on screen before the popups and the animated
			// update.
			yield return new WaitForSeconds( 1.0f );
			int a_nDepthOffset = 16;
			Vector3 a_Offset = new Vector3( -140, 0f, 0f ); // このパネル用の演出では描画対象はZ原点から引かれるためずらしを計算に含めて値は揃える
			int a_nCost0 = m_LevelUp.currentCost;
			int a_nCost1 = m_LevelUp.nextCost;
			// Custom format "{0:+#}" shows a difference of 5 as "+5".
			int a_nDiff = a_nCost1 - a_nCost0;
			if( a_nDiff != 0 )
			{
				// パーティ総コストの上がり幅が0以外のものはポップ演出
				PopUpDraw.Create( string.Format("{0:+#}", a_nDiff), Color.yellow, costLabel.gameObject, a_Offset, a_nDepthOffset );
			}

			// Differences are taken after int truncation, so an attack going from 10.4 to 10.9
			// shows no popup.
			int a_nAtatck0 = (int)a_Player0.attack;
			int a_nAtatck1 = (int)a_Player1.attack;
			a_nDiff = a_nAtatck1 - a_nAtatck0;
			if( a_nDiff != 0 )
			{
				// 増減０以外のものはポップ演出
				PopUpDraw.Create( string.Format("{0:+#}", a_nDiff), Color.yellow, attackLabel.gameObject, a_Offset, a_nDepthOffset );
			}

			int a_nGuard0 = (int)a_Player0.guard;
			int a_nGuard1 = (int)a_Player1.guard;
			a_nDiff = a_nGuard1 - a_nGuard0;
			if( a_nDiff != 0 )
			{
				// 増減０以外のものはポップ演出
				PopUpDraw.Create( string.Format("{0:+#}", a_nDiff), Color.yellow, guardLabel.gameObject, a_Offset, a_nDepthOffset );
			}

			int a_nHp0 = a_Player0.hpMax;
			int a_nHp1 = a_Player1.hpMax;
			a_nDiff = a_nHp1 - a_nHp0;
			if( a_nDiff != 0 )
			{
				// 増減０以外のものはポップ演出
				PopUpDraw.Create( string.Format("{0:+#}", a_nDiff), Color.yellow, lifeLabel.gameObject, a_Offset, a_nDepthOffset );
			}

			// Only this second update animates, counting from the values drawn by the first one.
			PartyStatus_Update( m_LevelUp.nextLevel, a_nHDC, a_Player1.hpMax, a_Player1.attack, a_Player1.guard, m_LevelUp.nextCost, m_LevelUp.nextExp, m_LevelUp.nextMaxExp, true );
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
