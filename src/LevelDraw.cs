using UnityEngine;

public class LevelDraw : MonoBehaviour
{
	private static string eTAG = "LevelDraw";

	public UILabel levelLabel;

	private int m_nLastLevel;

	// Use this for initialization
	void Awake ()
	{
		// -1 marks "no level shown yet", so the first animated Set jumps straight to its value.
		m_nLastLevel = -1;
	}

	/// <summary>
	/// レベル表示を設定する。
	/// p_bAnim = false : 前回のレベルから変化していたとしても、一切の演出なしで最終レベル値を表示する。
	/// p_bAnim = true  : 前回のレベルから値に変化があれば、その過程も表示する。
	/// 										ただし前回値の設定がList通してない場合は表示なし。
	/// </summary>
	public void Set(int p_nLevel, bool p_bAnim)
	{
		if( p_bAnim )
		{
			StartCoroutine( CountUp( p_nLevel ) );
		}
		else
		{
			LevelUpdate( p_nLevel );
		}
	}

	// カウントアップ処理
	System.Collections.IEnumerator CountUp(int p_nLevel)
	{
		int a_nLevel = m_nLastLevel;
		if( a_nLevel == -1 )
		{
			// 前回の設定値がなければ途中経過は表示しない
			a_nLevel = p_nLevel;
		}
		// Counts upward only; if the new level is lower than the last one, the loop never runs and
		// the label is left unchanged.
		while( a_nLevel <= p_nLevel )
		{
			LevelUpdate( a_nLevel );
			iTween.PunchScale (levelLabel.gameObject, iTween.Hash ("amount", new Vector3(1.2f, 1.2f, 1f), "time", 0.5f));
			// Each step waits 0.5 s, so going from level 3 to 5 shows 3, 4, 5 over about 1.5 s.
			yield return new WaitForSeconds( 0.5f );
			a_nLevel++;
		}
		yield break;
	}

	// レベル表示をカスタム
	private void LevelUpdate(int p_nLevel){
		levelLabel.text = string.Format( "`L{0}", p_nLevel );
		m_nLastLevel = p_nLevel;
	}

	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	
	}
}
