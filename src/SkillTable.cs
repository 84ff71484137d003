/*
 * Loads a JSON skill list into lookups by ID and by name, wrapping each row in a Data object. Its
 * properties read columns, either by eSKILL key or by fixed index, through the BasicTable helpers.
 * The properties hold no copies; each call goes back to the stored row. The two factories differ
 * only in the file they pass to Init, so player and enemy skills share one row layout.
 */
using System;
using System.Collections.Generic;
using obvitro.consts;
using Random = UnityEngine.Random;


//-----------------------------------------------------------------------
// 
//  スキルのテーブル
// 
//-----------------------------------------------------------------------
public class SkillTable
{
	public class Data : BasicTable
	{
		/// <summary>
		/// Leaves data unset; SkillItemData's constructors fill it from another row.
		/// </summary>
		public Data()
		{
		}
		public Data( JSONObject p_JSON )
		{
			data = p_JSON;
		}

		public int ID
		{
			get
			{
				return toInt( eSKILL.ID );
			}
		}
		
		public string Label {
			get { return toString(eSKILL.LABEL); }
		}

		public string Name {
			get { return toString(eSKILL.NAME); }
		}
		public string Dispname {
			get { return toString(eSKILL.DISPNAME); }
		}
		public string Caption {
			get { return toString(eSKILL.CAPTION); }
		}
		public string Etc {
			get { return toString(eSKILL.ETC); }
		}
		public string Dummy_0 {
			get { return toString(6); }
		}

		public eEFFECT Effect_type {
			get { return (eEFFECT)enumIndexGet(eEFFECT_table.table, eSKILL.EFFECT_TYPE); }
		}
		
		public string Effect_value {
			get { return toString(eSKILL.EFFECT_VALUE); }
		}

		public eUNIT Effect_unit {
			get { return (eUNIT)enumIndexGet(eUNIT_table.table, eSKILL.EFFECT_UNIT); }
		}

		public string Dummy_1 {
			get { return toString(10); }
		}
		
		public eEFFECT Effect_type2 {
			get { return (eEFFECT)enumIndexGet(eEFFECT_table.table, eSKILL.EFFECT_TYPE2); }
		}
		
		public string Effect_value2 {
			get { return toString(eSKILL.EFFECT_VALUE2); }
		}
		
		public eUNIT Effect_unit2 {
			get { return (eUNIT)enumIndexGet(eUNIT_table.table, eSKILL.EFFECT_UNIT2); }
		}

		public string Dummy_2 {
			get { return toString(14); }
		}

		/// <summary>
		/// Virtual so that SkillItemData can add item turn bonuses; Effect_value and Effect_value2
		/// are hidden there instead, not overridden.
		/// </summary>
		public virtual int Need_turn
		{
			get { return toInt(15); }
		}

		public int Effect_turn
		{
			get { return toInt(16); }
		}

		public string Effect_target {
			get { return toString(17); }
		}
		
		public string Effect_range {
			get { return toString(18); }
		}
		
		public eFILTER Filter0 {
			get { return (eFILTER)enumIndexGet(eFILTER_table.table, 19); }
		}
		
		public eFILTER Filter1 {
			get { return (eFILTER)enumIndexGet(eFILTER_table.table, 20); }
		}

		public string Dummy_3 {
			get { return toString(21); }
		}

		public eUSERANGE Target_range {
			get { return (eUSERANGE)enumIndexGet(eUSERANGE_table.table, eSKILL.TARGET_RANGE); }
		}

		public bool Attr_check( eATTR p_Attr )
		{
			// Attributes occupy consecutive columns from 23: an eATTR of value 1 reads column 23,
			// and value 10 reads column 32. Attr_value reads the same column as a float.
			return toBool( 23 + (int)p_Attr - 1 );
		}

		public float Attr_value( eATTR p_Attr )
		{
			return toFloat( 23 + (int)p_Attr - 1 );
		}

		public string Dummy_4 {
			get { return toString(33); }
		}

		public string Attr_revice {
			get { return toString(34); }
		}
		
		public string Attr_revice_unit {
			get { return toString(35); }
		}
		
		public string Dummy_5 {
			get { return toString(36); }
		}

		public string Sfx_name {
			get { return toString(37); }
		}
	}
	public Dictionary<int, Data> table;
	public Dictionary<string , Data > tableByName;

	// Static member
	static string eTAG = "SkillTable";

	// スキルテーブルを作成
	public static SkillTable CreateSkillTable()
	{
		SkillTable rSkillTable = new SkillTable();
		// Init must run before table or tableByName are used; both are null until then.
		rSkillTable.Init( "skill_data" );
		return rSkillTable;
	}

	// エネミースキルテーブルを作成
	public static SkillTable CreateEnemySkillTable()
	{
		SkillTable rSkillTable = new SkillTable();
		rSkillTable.Init( "eskill_data" );
		return rSkillTable;
	}

	//-----------------------------------------------------------------------
	// 初期化
	//-----------------------------------------------------------------------
	protected void Init( string p_File )
	{
		table = new Dictionary<int, Data>();
		tableByName = new Dictionary<string, Data>();
		
		// A null result leaves both dictionaries empty rather than null, so lookups after a failed
		// load simply miss.
		JSONObject jdata = ResourceManager.JSONLoad("texts/" + p_File, def.c_EnableTextAssetFromAssetBundle );
		if( jdata != null )
		{
			int nDataCount = jdata.Count;
			for( int i = 0 ; i < nDataCount ; ++i )
			{
				Data data = new Data(jdata[i]);
				try 
				{
					// Dictionary.Add throws on a duplicate key, and the row is then logged and
					// skipped. The order matters: a duplicate ID keeps the row out of both maps,
					// while a duplicate or null name leaves it in table only.
					table.Add(data.ID, data);
					tableByName.Add(data.Name, data);
				} 
				catch ( Exception ex ) 
				{
					TADebug.Log( eTAG, ex.ToString() );
				}
			}
		}
		else 
		{
			TADebug.LogError( eTAG, "SkillTable/ESkillTable Error " + p_File );
		}
	}
}
