/*
 * Shows or hides the target marker and restarts its scale and alpha tweens each time it appears.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ターゲット標識コントローラ
/// </summary>
public class EnemyTarget : MonoBehaviour
{
	private List<UITweener> m_TS;

	//-------------------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	//-------------------------------------------------
	public void Init()
	{
		// Must run before Visible, whose loop over this list throws while it is null; only tweens
		// present under this object at call time are collected.
		m_TS = new List<UITweener>();
		TweenScale[] TS = this.GetComponentsInChildren<TweenScale>();
		TweenAlpha[] TA = this.GetComponentsInChildren<TweenAlpha>();

		m_TS.AddRange(TS);
		m_TS.AddRange(TA);
	}
	
	//--/Access
	//-------------------------------------------------
	/// <summary>
	/// 表示
	/// </summary>
	//-------------------------------------------------
	public void Visible(bool p_bVisible)
	{
		gameObject.SetActive(p_bVisible);
		foreach (UITweener ts in m_TS)
		{
			ts.enabled = p_bVisible;
			if (p_bVisible)
			{
				ts.ResetToBeginning();
				ts.PlayForward();
			}
		}
	}

	//	開始
	void Start()
	{
	}

	//	更新
	void Update()
	{
	}
}
