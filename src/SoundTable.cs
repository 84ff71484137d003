/*
 * Loads the sound table JSON into a list of SoundData rows kept in file order, with each row
 * exposing its columns by fixed index. Create is the entry point; a failed load is logged and
 * leaves the list empty.
 */
using UnityEngine;
using System.Collections.Generic;



//-----------------------------------------------------------------------
// 
//  音のテーブル
// 
//-----------------------------------------------------------------------
public class SoundTable : BasicTable
{
	public class SoundData : BasicTable
	{
		public SoundData( JSONObject p_JSON )
		{
			data = p_JSON;
		}

		public int ID {
			get { return toInt(0); }
		}
		public string Name {
			get { return toString(1); }
		}
		public string FileName {
			get { return toString(2); }
		}
		public int Track {
			get { return toInt(3); }
		}
		public int Priority {
			get { return toInt(4); }
		}
		public string Comment {
			get { return toString(5); }
		}
	}

	public List<SoundData> tableList;


	// Static member
	static string eTAG = "SoundTable";

	// 音のテーブルを作成
	public static SoundTable Create()
	{
		SoundTable rTable = new SoundTable();
		rTable.Init();
		return rTable;
	}

	//-----------------------------------------------------------------------
	// 初期化
	//-----------------------------------------------------------------------
	private void Init()
	{
		string sTableName = "sound_table_data";

		// テーブルの生成
		tableList = new List<SoundData>();
		
		JSONObject jdata = ResourceManager.JSONLoad("texts/" + sTableName, def.c_EnableTextAssetFromAssetBundle );
		if( jdata != null )
		{
			int nDataCount = jdata.Count;
			for( int i = 0 ; i < nDataCount ; ++i )
			{
				SoundData data = new SoundData(jdata[i]);
				try 
				{
					// Rows are kept by position, not by ID, so finding a sound by ID or by name
					// means scanning the list.
					tableList.Add(data);
				} 
				catch ( System.Exception ex ) 
				{
					TADebug.Log( eTAG, ex.ToString() );
				}
			}
		}
		else 
		{
			TADebug.LogError( eTAG, "SoundTable Error " + sTableName );
		}
	}

	void Start ()
	{
	}

	void Update ()
	{
	}
}
