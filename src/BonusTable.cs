/*
 * Loads ten bonus tables from JSON resources under "gacha/" and keeps each one as a list of rows
 * keyed by its file name. Each row gives a weight (Rate) and a count range. LottoNum draws a count
 * within the range, and LottoTable picks one row from a named table with probability proportional
 * to its Rate.
 */
using UnityEngine;
using System.Collections.Generic;

using obvitro.consts;

public class BonusTable : BasicTable
{
    static string eTAG = "BonusTable";

	/// <summary>
	/// These names serve both as resource file names and as keys into table.
	/// </summary>
	public static string WELCOME = "bonus_welcome_data";
	public static string DAYRY_0 = "bonus_dairy_0_data";
	public static string DAYRY_1 = "bonus_dairy_1_data";
	public static string DAYRY_2 = "bonus_dairy_2_data";
	
	public static string BINGO_DAY      = "bonus_bingo_day_data";
	public static string BINGO_BINGO    = "bonus_bingo_hybrid_data";
	public static string BINGO_COMPLETE = "bonus_bingo_complete_data";
	
	public static string EVENT_BINGO_DAY      = "event_bingo_day_data";
	public static string EVENT_BINGO_BINGO    = "event_bingo_hybrid_data";
	public static string EVENT_BINGO_COMPLETE = "event_bingo_complete_data";
	
	
	
	public class Data : BasicTable
    {
		public Data(JSONObject p_JSON) {data = p_JSON;}
		
		public string Type {get { return toString(1); } }
		public string Message {get { return toString(2); } }
		public string Name {get { return toString(3); } }
		public int Rank {get { return toInt(4); } }
		public int Kakera {get { return toInt(5); } }
		public int NumLow {get { return toInt(6); } }
		public int NumHigh {get { return toInt(7); } }
		public int Rate {get { return toInt(8); } }
		public int Hdc {get { return toInt(9); } }
		public int Multiply {get { return toInt(10); } }

		/// <summary>
		/// Returns NumLow when the range is empty or NumHigh is 0. Otherwise the +1 makes NumHigh
		/// reachable, since the integer Random.Range excludes its maximum; for example, 2..5 yields
		/// 2, 3, 4 or 5.
		/// </summary>
		public int LottoNum(){
			if( NumLow == NumHigh || NumHigh == 0 ){
				return NumLow;
			}
            int _Num = UnityEngine.Random.Range(NumLow, NumHigh + 1);
			return _Num; 
		}
	}
	
	public Dictionary<string, List<Data>> table;
	
	// ========================================

    public static void ColdInit()
    {
    }

    public static BonusTable CreateTable()
    {
        BonusTable table = new BonusTable();
        table.Init();
        return table;
    }

    private void Init(){
		table = new Dictionary<string, List<Data>>();

		Load( DAYRY_0 );
		Load( DAYRY_1 );
		Load( DAYRY_2 );
		Load( WELCOME );
		Load( BINGO_DAY );
		Load( BINGO_BINGO );
		Load( BINGO_COMPLETE );
		
		Load( EVENT_BINGO_DAY );
		Load( EVENT_BINGO_BINGO );
		Load( EVENT_BINGO_COMPLETE );
    }

	/// <summary>
	/// A missing resource is logged but still stores an empty list under its name, so lookups by
	/// that name find no rows instead of failing.
	/// </summary>
	private List<Data> Load(string p_File){
		List<Data> table = new List<Data>();
		
		JSONObject _Data = ResourceManager.JSONLoad("gacha/" + p_File, def.c_EnableTextAssetFromAssetBundle );
        if (_Data != null) { 
			for (int i = _Data.Count, cnt = 0; cnt < i; cnt++)
			{
				Data dat = new Data(_Data[cnt]);
                try
                {
				    table.Add(dat);
                }catch(System.Exception e)
                {
                    TADebug.Log(eTAG, e.ToString());
                }
			} 
		} else {
			TADebug.LogError( eTAG, "BonusTable Error " + p_File);
		} 
		
		// Dictionary.Add throws if the same file is loaded twice; Init loads each name once.
		this.table.Add(p_File, table);

		return table;
	}
	
	Data LottoTable(string p_FileName)
    {
		List<Data> table = this.table[p_FileName]; 

		int _MaxLotto = 0;
		foreach(Data dat in table)
        {
			_MaxLotto += dat.Rate;
		}
		// Picks an integer below the total weight and walks running totals; for example, rates 3
		// and 1 give the first row for rolls 0..2 and the second for roll 3.
		int _Lotto = UnityEngine.Random.Range(0, _MaxLotto);
		_MaxLotto = 0;
		foreach(Data dat in table)
        {
			_MaxLotto += dat.Rate;
			if( _Lotto < _MaxLotto ){
				return dat;
			}
		}
		
		// Reached when all rates are 0, because Random.Range(0,0) returns 0 and no running total
		// exceeds it.
		return table[0];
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
