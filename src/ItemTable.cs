/*
 * Loads the item definitions from the "texts/item_data" JSON resource and indexes every row twice,
 * by numeric ID and by name, so callers can look an item up either way. Each row is wrapped in a
 * Data object whose properties read their column through the BasicTable helpers on every access,
 * and derived flags such as the equip, stack and evolution rules are computed from those columns.
 * CreateItemTable builds a table and fills it through the private Init.
 */
using UnityEngine;
using System.Collections.Generic;
using obvitro.consts;

// アイテムのテーブル (列は eITEM)
public class ItemTable : BasicTable {
	static string eTAG = "ItemTable";

	public class Data: BasicTable{
		/// <summary>
		/// Keeps the JSON row as the backing data without parsing it, so each property below reads
		/// its column again each time it is used.
		/// </summary>
		public Data(JSONObject p_JSON){
			data = p_JSON;
		}

		public int ID {get { return toInt(eITEM.ID); }}
		public string Name {get { return toString(eITEM.NAME); }}
		public string Dispname {get { return toString(eITEM.DISPNAME); }}
		public string Evo {get { return toString(eITEM.EVO); }}			// 進化先のアイテム名
		public string Caption {get { return toString(eITEM.CAPTION); }}
		public eITEMSTTYPE Str_type {get { return (eITEMSTTYPE)enumIndexGet(eITEMSTTYPE_table.table, eITEM.STR_TYPE); }}
		public int Str_value {get { return toInt(eITEM.STR_VALUE); }}
		public string Filename {get { return toString(eITEM.FILENAME); }}
		public eITEMTYPE Type {get { return (eITEMTYPE)enumIndexGet(eITEMTYPE_table.table, eITEM.TYPE); }}
		public int Rair {get { return toInt(eITEM.RAIR); }}
		public int Price {get { return toInt(eITEM.PRICE); }}
		public int Sell {get { return toInt(eITEM.SELL); }}
		public int Use_level {get { return toInt(eITEM.USE_LEVEL); }}
		public eEFFECT Effect_type {get { return (eEFFECT)enumIndexGet(eEFFECT_table.table, eITEM.EFFECT_TYPE); }}
		public int Effect_value {get { return toInt(eITEM.EFFECT_VALUE); }}
		public int Effect_turn {get { return toInt(eITEM.EFFECT_TURN); }}
		public string Skill {get { return toString(eITEM.SKILL); }}

		// 猫に装備する武具
		public bool canEquipToCat {get { return Type == eITEMTYPE.WEAPON || Type == eITEMTYPE.ARMER || Type == eITEMTYPE.ACCS; }}
		// プレイヤーのアイテム枠に装備できる
		public bool canEquipToItemBox {get { return toBool(eITEM.EQUIPPLAYER); }}
		/// <summary>
		/// An item can evolve only when its EVO column names a target; a null or empty value means
		/// it cannot.
		/// </summary>
		public bool canEvolution {get { return !string.IsNullOrEmpty(Evo); }}
		// 強化タイプがあれば強化できる
		public bool canLevelUp {get { return (int)Str_type != 0; }}
		public bool isSozai {get { return Type == eITEMTYPE.ATOM_LV || Type == eITEMTYPE.ATOM_EVO; }}
		// ダイヤ・コイン・チケット・鍵
		public bool isSpecialItem {get { return Type >= eITEMTYPE.DIA && Type <= eITEMTYPE.KEY; }}
		// 武具は1つずつ (強化レベルを持つ)
		public bool isStackable {get { return !canEquipToCat; }}

		// 属性ごとの装備可否 (SEXY が EQUIPATTR_0)。NONE は制限なし
		public bool canEquipAttr(eATTR p_Attr){
			if( p_Attr == eATTR.NONE ){
				return true;
			}
			// The EQUIPATTR columns sit side by side starting with the first attribute after NONE,
			// so attribute value k reads column EQUIPATTR_0 + k - 1; value 1 reads EQUIPATTR_0 and
			// value 3 reads EQUIPATTR_0 + 2.
			return toBool(eITEM.EQUIPATTR_0 + (int)p_Attr - 1);
		}
	}

	/// <summary>
	/// Both dictionaries hold the same Data objects, and a row is added to both or to neither, so
	/// the two indexes stay in step.
	/// </summary>
	public Dictionary<int, Data> table;
	public Dictionary<string, Data> tableByName;

	public static ItemTable CreateItemTable(){
		ItemTable t = new ItemTable();
		t.Init("item_data");
		return t;
	}

	private void Init(string p_File)
	{
		table = new Dictionary<int, Data>();
		tableByName = new Dictionary<string, Data>();

		JSONObject _Data = ResourceManager.JSONLoad("texts/" + p_File, def.c_EnableTextAssetFromAssetBundle );
		if (_Data != null) {
			for (int i = _Data.Count, cnt = 0; cnt < i; cnt++)
			{
				Data dat = new Data(_Data[cnt]);
				// A row that repeats an earlier ID or an earlier name is logged and dropped from
				// both indexes, so the first occurrence in the file wins.
				if( table.ContainsKey( dat.ID ) || tableByName.ContainsKey( dat.Name ) )
				{
					TADebug.LogError( eTAG, "ItemTable Duplicate " + dat.ID + " " + dat.Name );
				}
				else
				{
					table.Add(dat.ID, dat);
					tableByName.Add(dat.Name, dat);
				}
			}
		} else {
			// On a failed load the dictionaries stay empty rather than null, so later lookups fail
			// by key instead of by null reference.
			TADebug.LogError( eTAG, "ItemTable Error " + p_File);
		}
	}

	// 名前からID (無ければ -1)
	public int ItemIDGet(string p_Name){
		Data dat;
		// A null name is rejected before the dictionary lookup, which would otherwise throw; null
		// and unknown names both log and fall through to -1.
		if( p_Name != null && tableByName.TryGetValue( p_Name, out dat ) ){
			return dat.ID;
		}
		TADebug.LogError( eTAG, "ItemIDGet Error " + p_Name );
		return -1;
	}

	// 種類・装備属性 (NONE=全て)・レア度 (0=全て) で名前を探す
	public List<string> FindItemName(eITEMTYPE p_Type, eATTR p_Attr, int p_nRair){
		List<string> list = new List<string>();
		foreach( Data dat in table.Values ){
			// Example: FindItemName(WEAPON, NONE, 0) returns every weapon name, while a rarity of
			// 3 keeps only rows whose RAIR column is exactly 3; order follows table.Values.
			if( dat.Type == p_Type && dat.canEquipAttr( p_Attr ) && ( p_nRair == 0 || dat.Rair == p_nRair ) ){
				list.Add( dat.Name );
			}
		}
		return list;
	}
}
