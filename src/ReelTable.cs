/*
 * Loads reel effect rows from texts/reel_data into three indexes: by Label, by Name and in file
 * order. Each Data wraps one JSON row and reads its columns by position. Label falls back to a
 * generated name when the column is empty. Texture_Load builds a Name-keyed map of icon textures
 * for rows that have an icon. Texture_Dispose destroys those textures and empties the map, so each
 * loaded map should be passed to it when it is no longer needed.
 */
using UnityEngine;
using System.Collections.Generic;
using obvitro.network;
using obvitro.consts;


/// <summary>
/// リール効果データ
/// 
/// 詳細
/// "label" は、本データの参照ID
/// "icon" は、キャチタル上から表示されるアイコン
/// "reel" は、リールの種類
/// "reel_value" は、本リールにおいて効果の差分が発生に影響
/// "reel_unit" は、本リールが望む影響を誰に行ったものか表すパラメータ
/// "attack"は、攻撃方法（効果が発動するときの攻撃方法の指定のように読み取った方が良い）
/// "effect"は、効果の内容
/// "effect_param"は、効果における引数（バフのタイプやパーセント等が入る。詳細は、利用場所を参照）
/// "modifier_sp_rate"は、sp 発動発生量の規定プラスパラメータ
/// "modifier_fever_rate"は、fever 発動発生量の規定プラスパラメータ
/// 
/// (*) 
/// fever などの値変化が発生するタイプの場合は、ここで1回調整する。
/// 
/// その他　;
/// eREELCMD ではそれぞれのリールが何を意味するか
/// eBUFF ではそれぞれのバフ挙動が何を意味するか
/// をC#側で呼び出し元の種類によって場合分けして、調整する。
/// ＝＝＝
/// 
/// 
/// </summary>
public class ReelTable : BasicTable
{
	// common
	public Dictionary<string, Data> tableByLabel;
	public Dictionary<string, Data> tableByName;
	public List<Data> tableList;

	private static string eTAG = "ReelSetTable";

	public static ReelTable CreateTable ()
	{
		ReelTable ret = new ReelTable();
		ret.Init ("reel_data");
		return ret;
	}
	
	private void Init(string p_File)
	{
		// All three collections are created fresh here, so calling Init again would drop rows
		// loaded earlier.
		tableByLabel = new Dictionary<string, Data>();		
		tableByName = new Dictionary<string, Data>();
		
		tableList = new List<Data>();
		
		JSONObject jsonRoot = ResourceManager.JSONLoad("texts/" + p_File, def.c_EnableTextAssetFromAssetBundle);
		// When the file does not load, the three collections stay empty and only an error is
		// logged.
		if( jsonRoot != null ) {
			for (int i = 0, max = jsonRoot.Count; i < max; i++)
			{
				Data t = new Data(jsonRoot[i]);
				
				// Dictionary.Add throws on a duplicate key, and nothing here catches it, so the
				// load stops and the exception leaves CreateTable. Because Label is added first, a
				// row with a duplicate Name is left in tableByLabel but not in the other two.
				tableByLabel.Add(t.Label, t);
				tableByName.Add(t.Name, t);
				tableList.Add(t);
			}
		}
		else {
			TADebug.LogError(eTAG, "ReelTable Error " + p_File);
		}
	}
	
	public Dictionary<string, Texture2D> Texture_Load()
	{
		Dictionary<string, Texture2D> ret = new Dictionary<string, Texture2D>();
		foreach(Data data in tableList) {
			if(!string.IsNullOrEmpty(data.Icon)) {
				// Icons load from the Reel folder as png files.
				Texture2D tex = ResourceManager.TextureLoad("Reel/" + data.Icon, "png", true);
				// Keyed by Name rather than Label; Init has already made names unique.
				ret.Add (data.Name, tex);
			}
		}
		
		return ret;
	}
	
	public void Texture_Dispose(Dictionary<string, Texture2D> p_TextureList)
	{
		// Each texture is destroyed before the map is cleared, so no entry points at a destroyed
		// object afterwards.
		foreach(Texture2D t in p_TextureList.Values) {
			GameObject.Destroy (t);
		}
		p_TextureList.Clear();		
	}
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
	
	public class Data : BasicTable
	{
		public Data(JSONObject p_JSON)
		{ data = p_JSON; }

		public int ID
		{ get { return toInt(0); }}
		public string Label
		{ get { 
				string value = toString(1);
				if(string.IsNullOrEmpty(value)) {
					// For example, ID 7 gives "reelTable_07", and ID 123 gives "reelTable_123",
					// because D2 only pads to at least two digits.
					value = string.Format("reelTable_{0:D2}", ID);
				}
				return value; 
			}
		}
		public string Name
		{ get { return toString(2); }}
		public string DispName
		{ get { return toString(3); }}
		public string Icon
		{ get { return toString(4); }}
		public eREELCMD Reel
		{ get { return (eREELCMD)enumIndexGet(eREELCMD_table.table, 5); } }
		public string ReelValue
		{ get { return toString(6); }}
		public eUNIT ReelUnit
		{ get { return (eUNIT)enumIndexGet(eUNIT_table.table, 7); } }
		public string Attack_Rev
		{ get { return toString(8); }}
		public string Guard_Rev
		{ get { return toString(9); }}
		public string Effect
		{ get { return toString(10); }}
		public string EffectParam
		{ get { return toString(11); }}
		public int Sp
		{ get { 
				string value = toString(12);
				if(string.IsNullOrEmpty (value)) {
					return 0;
				}
				// An empty column gives 0, but any other text must be a valid integer, or
				// int.Parse throws a FormatException.
				int ret = int.Parse(value);
				return ret; 
			}
		}
		public int Fever
		{ get { 
				// Same rule as Sp: empty gives 0, and anything else goes through int.Parse.
				string value = toString(13);
				if(string.IsNullOrEmpty (value)) {
					return 0;
				}
				int ret = int.Parse(value);
				return ret; 
			}
		}
	}
}
