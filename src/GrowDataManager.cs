/*
 * Creates a scene object holding three growth tables, for cats, the player and monsters, which
 * Init loads once. Get chooses a table by type and passes a type-specific guard multiplier with an
 * attack multiplier of 1.0. Only cats use the caller's character index, while player and monster
 * always use row 0.
 */
using UnityEngine;

public class GrowDataManager : MonoBehaviour
{
	public enum eType
	{
		Player,
		Cat,
		Monster
	};

	private GrowData m_Cat;
	private GrowData m_Player;
	private GrowData m_Monster;

	public GrowDataManager()
	{

	}

	public static void ColdInit()
	{

	}


	public static GrowDataManager Create()
	{
		GameObject t_GameObj = new GameObject("GrowDataManager");
		GrowDataManager t_MyScript = t_GameObj.AddComponent<GrowDataManager>();

		t_MyScript.Init();
		return t_MyScript;
	}

	private void Init()
	{
		m_Cat = GrowData.Create("texts/grow_cat_csv", def.c_EnableTextAssetFromAssetBundle);
		m_Player = GrowData.Create("texts/grow_player_csv", def.c_EnableTextAssetFromAssetBundle);
		m_Monster = GrowData.Create("texts/grow_monster_csv", def.c_EnableTextAssetFromAssetBundle);
	}

	public GrowData.Data Get(eType p_Type, int p_nCharID = 0)
	{
		GrowData t_Table = null;
		int t_nCharID = 0;
		float t_AttackMulti = 1.0f;
		float t_GuardMulti = 1.0f;

		if (p_Type == eType.Cat)
		{
			t_Table = m_Cat;
			t_nCharID = p_nCharID;
			t_GuardMulti = def.c_CatGuardMultiply;
		}
		else if (p_Type == eType.Player)
		{
			t_Table = m_Player;
			t_nCharID = 0;
			t_GuardMulti = def.c_PlayerGuardMultiply;
		}
		else if (p_Type == eType.Monster)
		{
			t_Table = m_Monster;
			t_nCharID = 0;
			t_GuardMulti = def.c_EnemyGuardMultiply;
		}

		if (t_nCharID < 0)
		{
			t_nCharID = 0;
		}
		// The index is clamped here and again inside DataGet; an id past the end picks the last
		// row.
		if (t_nCharID >= t_Table.LineNumGet())
		{
			t_nCharID = t_Table.LineNumGet() - 1;
		}

		GrowData.Data t_Data = t_Table.DataGet(t_nCharID, t_AttackMulti, t_GuardMulti);

		return t_Data;
	}

	void Start(){}
	void Update(){}
}
