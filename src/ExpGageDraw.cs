/*
 * Draws an experience bar by setting the sprite width to the full width times a rate from 0 to 1,
 * either at once or tweened over 0.5 s from the current rate. ExpUpdate chains tweens to show
 * level-ups: fill the bar, report the level, empty it, and finally grow it to the new level's
 * rate. Each new call first stops any running tweens.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 経験値ゲージ。gage の幅を 経験値/最大 の割合で伸ばす。
/// </summary>
public class ExpGageDraw : MonoBehaviour
{
	private const float c_AnimTime = 0.5f;

	public UISprite gage;

	private int m_nGageWidth = 0;	// 満タン時の幅
	private float m_fRate = 0;

	public void Init()
	{
		m_nGageWidth = gage.width;
		RateApply( 0 );
	}

	public void Set( int p_nExp, int p_nExpMax, bool p_bAnim, Action p_OnFinish = null )
	{
		// For example, 30 of 120 exp gives 0.25, so a 200-wide bar draws 50 wide; a max of 0 or
		// less gives an empty bar.
		float rate = ( p_nExpMax > 0 ) ? Mathf.Clamp01( (float)p_nExp / p_nExpMax ) : 0;
		StopAllCoroutines();
		if( p_bAnim && gameObject.activeInHierarchy ){
			StartCoroutine( Anim( rate, p_OnFinish ) );
		}
		else{
			RateApply( rate );
			if( p_OnFinish != null ){ p_OnFinish(); }
		}
	}

	// レベルアップを挟みながらゲージを伸ばす。レベルが上がるたびに p_OnLevelUp(新レベル)
	public void ExpUpdate( GameInfo.stBattleResult.stLevelUp p_LUp, Action<int> p_OnLevelUp, Action p_OnFinish )
	{
		StopAllCoroutines();
		if( gameObject.activeInHierarchy ){
			StartCoroutine( ExpUpdate_Exec( p_LUp, p_OnLevelUp, p_OnFinish ) );
			return;
		}
		// No coroutine can run while the object is inactive, so the final level is reported only
		// once and the bar jumps straight to its end state.
		if( p_LUp.levelUpCount > 0 ){ p_OnLevelUp( p_LUp.nextLevel ); }
		Set( p_LUp.nextExp, p_LUp.nextMaxExp, false, p_OnFinish );
	}
	IEnumerator ExpUpdate_Exec( GameInfo.stBattleResult.stLevelUp p_LUp, Action<int> p_OnLevelUp, Action p_OnFinish )
	{
		for( int i = 1; i <= p_LUp.levelUpCount; i++ ){
			yield return StartCoroutine( Anim( 1, null ) );
			// Levels in between count up from currentLevel; with currentLevel 5, two level-ups and
			// nextLevel 7, the callback gets 6 and then 7.
			p_OnLevelUp( ( i == p_LUp.levelUpCount ) ? p_LUp.nextLevel : p_LUp.currentLevel + i );
			RateApply( 0 );
		}
		float rate = ( p_LUp.nextMaxExp > 0 ) ? Mathf.Clamp01( (float)p_LUp.nextExp / p_LUp.nextMaxExp ) : 0;
		yield return StartCoroutine( Anim( rate, null ) );
		if( p_OnFinish != null ){ p_OnFinish(); }
	}

	IEnumerator Anim( float p_fRate, Action p_OnFinish )
	{
		float from = m_fRate;
		for( float t = 0; t < c_AnimTime; t += Time.deltaTime ){
			RateApply( Mathf.Lerp( from, p_fRate, t / c_AnimTime ) );
			yield return 0;
		}
		RateApply( p_fRate );
		if( p_OnFinish != null ){ p_OnFinish(); }
	}

	private void RateApply( float p_fRate )
	{
		// Captures the full width even if Init was never called. At rate 0 the sprite is hidden.
		if( m_nGageWidth == 0 ){ m_nGageWidth = gage.width; }
		m_fRate = p_fRate;
		gage.width = (int)( m_nGageWidth * p_fRate );
		gage.enabled = p_fRate > 0;
	}
}
