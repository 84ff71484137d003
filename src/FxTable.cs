/*
 * Loads effect definitions from "texts/fx_data" into a dictionary. Each Data row exposes fixed
 * columns such as category, file, sound names and a command string.
 */
using UnityEngine;
using System.Collections.Generic;

public class FxTable : BasicTable {
	static string eTAG = "FxTable";
	

	public class Data: BasicTable{
		public Data(JSONObject p_JSON){
			data = p_JSON;	
		} 
		
		public string Category {get { return toString(1); }}
		public string Label {get { return toString(2); }}
		/// <summary>
		/// The dictionary key is this Name column, not Label, so lookups must use the name.
		/// </summary>
		public string Name {get { return toString(3); }}
		public string Etc {get { return toString(4); }}
		public string Range {get { return toString(5); }}
		public string File {get { return toString(6); }}
		public string SE0 {get { return toString(8); }}
		public string SE1 {get { return toString(9); }}
		public string CMD {get { return toString(10); }}

	}

	public Dictionary<string, Data> table;

    public static FxTable Create()
    {
        FxTable t = new FxTable();
        t.Init("fx_data");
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
                // A repeated Name makes Dictionary.Add throw; the exception is logged and the
                // first row is kept.
                try
                {
                    table.Add(dat.Name, dat);
                }catch(System.Exception e)
                {
                    TADebug.Log(eTAG, e.ToString());
                }
				
	        } 
		} else {
			TADebug.LogError( eTAG, "FxTable Error " + p_File);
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
