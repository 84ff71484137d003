/*
 * Wraps a skill row with an optional item that can level up, so that the effect values and the
 * turn count read from the shared row can be raised by that item and a mix level. The constructors
 * decide once whether an item applies. The getters then recompute on every read and add nothing
 * when no item is held.
 */
using System;
using obvitro.consts;
using Random = UnityEngine.Random;


//-----------------------------------------------------------------------
// 
//  スキル情報
// 
//-----------------------------------------------------------------------
public class SkillItemData : SkillTable.Data
{
	SkillTable.Data m_SkillData;
	/// <summary>
	/// Null whenever no item applies; every getter checks it before using the mix level.
	/// </summary>
	ItemTable.Data m_ItemData = null;
	int m_nMixLevel = 0;

	// コンストラクタ
	public SkillItemData( SkillTable.Data p_Data )
	{
		// 渡されたデータで初期化
		data = p_Data.data;

		// アイテムデータの設定をスキップ
		m_ItemData = null;
		m_nMixLevel = 0;
	}

	// コンストラクタ
	public SkillItemData( SkillTable.Data p_Data, int p_nItemID, int p_nMixLevel )
	{
		// 渡されたデータで初期化
		data = p_Data.data;

		// アイテムの情報
		if( p_nItemID > 0 )
		{
			// アイテムの情報を取得
			m_ItemData = def.instance.itemTable.table[p_nItemID];
			// 混合レベルをセット
			m_nMixLevel = p_nMixLevel;

			// レベルアップ可能なアイテムかチェック
			if( !m_ItemData.canLevelUp )
			{
				// できない場合はアイテムの情報をクリア
				m_ItemData = null;
				m_nMixLevel = 0;
			}
		}
		else
		{
			// アイテムの情報をクリア
			m_ItemData = null;
			m_nMixLevel = 0;
		}
	}
	

	//-----------------------------------------------------------------------
	// 効果値
	public float Effect_value
	{
		get 
		{
			// This float property hides the base string Effect_value, so code holding a
			// SkillTable.Data reference still reads the raw string.
			float fResult = toFloat( eSKILL.EFFECT_VALUE );
			
			if( m_ItemData != null )
			{
				if( m_ItemData.Str_type == eITEMSTTYPE.VALUE )
				{
					// The bonus scales with mix level: a base of 10, a Str_value of 2 and a mix
					// level of 3 give 16. Effect_value2 adds the same bonus.
					fResult += m_ItemData.Str_value * m_nMixLevel;
				}
			}

			return fResult;
		}
	}
	
	//-----------------------------------------------------------------------
	// 効果値２
	public float Effect_value2
	{
		get 
		{
			float fResult = toFloat( eSKILL.EFFECT_VALUE2 );
			
			if( m_ItemData != null )
			{
				if( m_ItemData.Str_type == eITEMSTTYPE.VALUE )
				{
					fResult += m_ItemData.Str_value * m_nMixLevel;
				}
			}
			
			return fResult;
		}
	}

	//-----------------------------------------------------------------------
	// 残りターン
	public override int Need_turn
	{
		get 
		{
			int fResult = toInt( 15 );
			
			if( m_ItemData != null )
			{
				if( m_ItemData.Str_type == eITEMSTTYPE.TURN )
				{
					// The bonus comes in steps rather than scaling: mix level 5 to 8 adds
					// Str_value once, and 9 or more adds it twice. A base of 6 with a Str_value of
					// -2 at level 9 gives 2.
					if( m_nMixLevel >= 5 )
					{
						fResult += m_ItemData.Str_value;
					}

					if( m_nMixLevel >= 9 )
					{
						fResult += m_ItemData.Str_value;
					}

					// The floor at zero applies only inside the turn-item branch.
					if( fResult < 0 )
					{
						fResult = 0;
					}
				}
			}
			
			return fResult;
		}
	}
}
