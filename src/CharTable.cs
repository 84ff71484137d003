/*
 * Loads a character table, either cat or monster data, from a JSON resource and indexes each row
 * by Name, by Label and in file order. Each Data row reads fixed columns, including per-rank pairs
 * of reel-set name and Rair. RandomChoose picks a uniformly random row whose rank-0 Rair matches,
 * and ListByRair lists matching IDs. Both walk tableList, which Init fills only with rows whose
 * Name and Label are unique.
 */
using UnityEngine;
using System.Collections.Generic;
using obvitro.consts;

public class CharTable : BasicTable {
	static string eTAG = "CharTable";
	
	public class Data: BasicTable{
		public Data(JSONObject p_JSON){
			data = p_JSON;	
		} 
		
		public int ID	{get { return toInt(0); }}
		public string Label {get { return toString(1); }}
		public string Name {get { return toString(2); }}
		public string DispName {get { return toString(3); }}
		public string About {get { return toString(4); }}
		public string Etc {get { return toString(5); }}
		public string FileName {get { return toString(6); }}
		public string IconFileName {get { return toString(7); }}
		
		/// <summary>
		/// Attr and GrowType are parsed through enumIndexGet with their lookup tables, so these
		/// columns hold values that those tables can resolve.
		/// </summary>
		public float ScrScale {get { return toFloat(9); }} 
		public eATTR Attr {get { return (eATTR)enumIndexGet(eATTR_table.table, 10); }}

		public string Cat {get { return toString(11); }}//＠付きパラメータ
		public int Sp {get { return toInt(13); }}

		public int AttackFast {get { return toInt(12); }}
		public int AttackTimes {get { return toInt(13); }}
		public int SellPrice {get { return toInt(14); }}
		
		public string Dummy_0 {get { return toString(15); }} 

		public string TextSkill {get { return toString(56); }} 
		public string TextFever {get { return toString(57); }} 
		public string TextContinue {get { return toString(58); }} 
		public string TextElection {get { return toString(59); }} 
		public string TextElectionTop {get { return toString(60); }} 
		public string TextCaption {get { return toString(61); }} 
		public string TextReelSpin {get { return toString(62); }} 
		public string TextCondition_Normal {get { return toString(63); }} 
		public string TextConditioN_Bad {get { return toString(64); }} 
		public string TextCondition_Worst {get { return toString(66); }}
		public string TextGetCat {get { return toString(68); }}

		//＠付きパラメータ
		
		public string Dummy_1 {get { return toString(16); }}

		public int LimitLevel {get { return toInt(18); }}
		public eGROWTYPE GrowType {get { return (eGROWTYPE)enumIndexGet(eGROWTYPE_table.table, 19); }}	// 成長タイプ
		public int HpRev {get { return toInt(21); }} //初期値補正		
		public int AttackRev {get { return toInt(22); }} //初期値補正	
		public int GuardRev {get { return toInt(23); }} //初期値補正	
		public int CoinRev {get { return toInt(24); }} //初期値補正	
		public int ExpRev {get { return toInt(25); }} //初期値補正	
		public int Turn {get { return toInt(26); }} //初期値補正	

		public float AgilityRev {get { return toFloat(27); }} //初期値補正		
		
		public string Dummy_2 {get { return toString(28); }}
		public string MainSkill {get { return toString(29); }} 
		public string MainAI {get { return toString(30); }} 

		public int Special { get { return toInt(48); } }
		
		/// <summary>
		/// Rank n reads its reel-set name at column 31+2n and its Rair at 32+2n; rank 7 reads
		/// columns 45 and 46.
		/// </summary>
		public string ReelSetName_Get(int p_nCharRank)
		{
			string result = toString(31 +  2 * p_nCharRank );
			return result;
		}

		public int ReelSetNum_Get()
		{
			int result = 0;
			// Counts consecutive non-empty reel-set names from rank 0, stopping at the first empty
			// name or at def.c_MaxMonsterReelNum; a gap hides every later rank.
			for (result = 0; result < def.c_MaxMonsterReelNum && !string.IsNullOrEmpty( ReelSetName_Get( result ) ); result++) ;

			return result;
		}

		string ReelSetName_0 {get { return toString(31); }} 
		int Rair_0 {get { return toInt(32); }}

		string ReelSetName_1 {get { return toString(33); }} 
		int Rair_1 {get { return toInt(34); }}

		string ReelSetName_2 {get { return toString(35); }} 
		int Rair_2 {get { return toInt(36); }}

		string ReelSetName_3 {get { return toString(37); }} 
		int Rair_3 {get { return toInt(38); }}

		string ReelSetName_4 {get { return toString(39); }} 
		int Rair_4 {get { return toInt(40); }}

		string ReelSetName_5 {get { return toString(41); }} 
		int Rair_5 {get { return toInt(42); }} 
		
		string ReelSetName_6 {get { return toString(43); }} 
		int Rair_6 {get { return toInt(44); }}	
		
		string ReelSetName_7 {get { return toString(45); }} 
		int Rair_7 {get { return toInt(46); }}

		public string LinesText_Get(int p_nIndex) {
			// Indices outside 0..12 return an empty string. Index 1 reads column 56 (TextSkill),
			// and each later index reads the next column.
			if (p_nIndex < 0 || p_nIndex >= 13)
				return string.Empty;
            
			string result = toString(56 + p_nIndex - 1);
			return result;
		}

		public int Rair_Get(int p_nCharRank)
		{
			int result = toInt( 32 + 2 * p_nCharRank );
			return result;
		}
	}

	public Dictionary<string, Data> tableByLabel;
	public Dictionary<string, Data> tableByName;
	public List<Data> tableList;
	
	public static CharTable CreateCatTable(){
		CharTable t = new CharTable();
		t.Init("cat_data");
		return t;
	}

    public static CharTable CreateMonsterTable()
    {
        CharTable t = new CharTable();
        t.Init("mon_data");
        return t;
    }

    private void Init(string p_File)
    {
        tableByLabel = new Dictionary<string, Data>();
		tableByName  = new Dictionary<string, Data>();
        tableList = new List<Data>();
		
        JSONObject _Data = ResourceManager.JSONLoad("texts/" + p_File, def.c_EnableTextAssetFromAssetBundle );
        if (_Data != null) { 
			
	        for (int i = _Data.Count, cnt = 0; cnt < i; cnt++)
	        {
	            Data dat = new Data(_Data[cnt]);
				
				// Name is checked before Label, and a rejected row goes into none of the three
				// collections, so they always hold the same rows.
				if( tableByName.ContainsKey( dat.Name ) )
                {
					TADebug.LogError( eTAG, "CharTable Duplicate Name " + dat.Name );
				}
				else if( tableByLabel.ContainsKey( dat.Label ) )
                {
					TADebug.LogError( eTAG, "CharTable Duplicate Label " + dat.Label );
				}
                else
                {
					tableByName.Add(dat.Name, dat);
					tableByLabel.Add(dat.Label, dat);
		            tableList.Add(dat);
				}
	        } 
		} else {
			TADebug.LogError( eTAG, "CharTable Error " + p_File);
		}
    }

	/// <summary>
	/// Collects every row with a nonzero ID whose checked rank has the given Rair, then picks one
	/// uniformly. The output rank is the rank at which the match was found.
	/// </summary>
	public bool RandomChoose(int p_nRair, bool p_bForCat, out int p_nCharID, out int p_nCharRank ){

		List<int> list = new List<int>();
		List<int> rankList = new List<int>();

		foreach( Data dat in tableList ){
			if( dat.ID == 0 ){
				} else {
				int num;											// SubMonster参照数
				// Both branches set num to 1, so only rank 0 is examined and each row adds at most
				// one candidate.
				if( p_bForCat ){
					num = 1;
				} else {
					num = 1;
				}
				for( int i = 0; i < num; i++ ){
					if( dat.Rair_Get(i) == p_nRair ){
						list.Add( dat.ID );
						rankList.Add(i);
					}
				}
			}
		} 
		// With no candidate, the error is logged and both outputs are 0.
		if( list.Count == 0 ){
			TADebug.LogError( eTAG, "CharTable RandomChoose Error Rair=" + p_nRair + " / ForCat=" + p_bForCat );
			p_nCharID = 0;
			p_nCharRank = 0;
            return false;
		}
		int _KariNo = UnityEngine.Random.Range(0, list.Count);
		p_nCharID = list[_KariNo];
		p_nCharRank = rankList[_KariNo];
		return true;
	}
	
	public List<int> ListByRair(int p_nRairity){
		List<int> list = new List<int>();

		foreach( Data dat in tableList ){
			// Unlike RandomChoose, this does not skip rows with ID 0.
			if( dat.Rair_Get(0) == p_nRairity ){
				list.Add( dat.ID );
			}
		} 
		
		return list;
	}
	
	
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
