/*
 * Loads the miscellaneous parameter table into a dictionary keyed by each row's name in column 0.
 * Values start at column 2 and are read by value index through Str, Int and Float. Other tables
 * use these rows as lookups for drop rates and similar settings.
 */
using UnityEngine;
using System.Collections.Generic;


// 雑多なテーブル
public class EtcTable : BasicTable {
	static string eTAG = "EtcTable";
	
	public class Data: BasicTable{
		public Data(JSONObject p_JSON){
			data = p_JSON;	
		} 
		
		public string Name {get { return toString(0); }}
		
		/// <summary>
		/// Value index i maps to data column 2+i, so index 0 is the first value after the name and
		/// column 1.
		/// </summary>
		public string Str(int p_nIndex){
			return toString(2 + p_nIndex);
		}
		public int Int(int p_nIndex){
			return toInt(2 + p_nIndex);
		}
		public float Float(int p_nIndex){
			return toFloat(2 + p_nIndex);
		}
		public int Num {
			get {
				// The number of value columns, so a loop up to Num stays within the row.
				return data.Count - 2;
			}
		}
	}

	public Dictionary<string, Data> table;

    public static EtcTable CreateTable()
    {
        EtcTable t = new EtcTable();
        t.Init("etcparam_data");
        return t;
    }

    private void Init(string p_File)
    {
        table = new Dictionary<string, Data>();
		
        JSONObject _Data = ResourceManager.JSONLoad("texts/" + p_File, def.c_EnableTextAssetFromAssetBundle );
        if (_Data != null) { 
			
	        for (int i = _Data.Count, cnt = 0; cnt < i; cnt++)
	        {
	            Data dat = new Data(_Data[cnt]);
                // A repeated name makes Dictionary.Add throw; the exception is logged and the
                // first row with that name is kept.
                try
                {
                    table.Add(dat.Name, dat);
                }catch(System.Exception e)
                {
                    TADebug.Log(eTAG, e.ToString());
                }
				
	        } 
		} else {
			TADebug.LogError( eTAG, "EtcTable Error " + p_File);
		}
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
