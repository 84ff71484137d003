/*
 * Shows an enemy's HP bar, turn counter and attribute icon. Init relies on Awake having recorded
 * the bar's full width, and each UpdateHp passes the previous HP so GageUtil can animate from it.
 */
using System;
using UnityEngine;
using obvitro.consts;

public class EnemyGage : MonoBehaviour
{
	public Transform pivot;
	public UISprite attrIcon;
	public UISprite bar;			// HP伸縮
	public UISprite barSub;			// 減ったHP
	public UILabel count;

	private int m_nHpMax;
	private int m_nHpLast;

	/// <summary>
	/// Full bar width, taken in Awake before any HP scaling changes it.
	/// </summary>
	private int m_nGageW;
	private int m_nTurnMax;

	private static String[] c_AttrIcon =
	{
		"slot_tribu_00",
		"slot_tribu_01",
		"slot_tribu_02",
		"slot_tribu_03",
		"slot_tribu_04",
		"slot_tribu_05",
		"slot_tribu_06",
		"slot_tribu_07",
	}; 

	private void Awake()
	{
		m_nGageW = bar.width;
	}

	//--------------------------------------------------------------
	/*!
	 * @brief	初期化
	 * @parma[in]	p_nHpMax	最大HP
	 * @parma[in]	p_nTurnMax	最大ターン
	 * @parma[out]	nothing
	 */
	//--------------------------------------------------------------
	public void Init(int p_nHpMax, int p_nTurnMax, eATTR p_Attr)
	{
		m_nHpMax  = p_nHpMax;
		m_nHpLast = m_nHpMax;

		m_nTurnMax = p_nTurnMax;
		
		UpdateHp(m_nHpMax, false);
		UpdateTurn(p_nTurnMax);
		UpdateAttr(p_Attr);
	}

	public void UpdateAttr(eATTR p_Attr)
	{
		// The attribute's numeric value indexes the eight sprite names, so values outside 0 to 7
		// throw.
		attrIcon.spriteName = c_AttrIcon[(int)p_Attr];
	}


	public void UpdateHp(int p_nHp, bool p_bIsAnim = true)
	{
		GageUtil.Update(bar, barSub, p_nHp, m_nHpMax, m_nHpLast, m_nGageW, p_bIsAnim, Color.clear, Color.clear);
		m_nHpLast = p_nHp;
	}

	public void UpdateTurn(int p_nTurn)
	{
		count.text = string.Format("{0}", p_nTurn);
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
