/*
 * Loads the map table JSON into an ordered list of Info rows. Each row reads its columns by fixed
 * index, such as required level, price and the enabled and secret flags. Create builds and loads
 * the table in one call; ColdInit does nothing.
 */
using System.Collections.Generic;
using UnityEngine;


//-----------------------------------------------------------------------
// 
//  地図情報のテーブル
// 
//-----------------------------------------------------------------------
public class WorldMapTable : BasicTable
{
	public class Info : BasicTable
	{
		public Info( JSONObject p_JSON )
		{
			data = p_JSON;
		}

		public int ID
		{
			get { return toInt(0); }
		}
		public string Label
		{
			get { return toString(1); }
		}
		public string Name
		{
			get { return toString(2); }
		}
		public string DispName
		{
			get { return toString(3); }
		}
		public string Caption
		{
			get { return toString(4); }
		}
		public string Etc
		{
			get { return toString(5); }
		}
		public int NeedLevel
		{
			get { return toInt(6); }
		}
		public int Price
		{
			get { return toInt(7); }
		}
		public bool isEnabled
		{
			get { return toBool(8); }
		}
		public bool isSecret
		{
			get { return toBool(9); }
		}
		public string FileName
		{
			get { return toString(10); }
		}
	}

	public List<Info> mapList;

	/// <summary>
	/// Leaves mapList null; use Create, which runs Init, to get a loaded table.
	/// </summary>
	public WorldMapTable()
	{
	}


	// Static member
	static string eTAG = "MapTable";

	// マップテーブルを作成
	public static WorldMapTable Create()
	{
		WorldMapTable rTable = new WorldMapTable();
		rTable.Init();
		return rTable;
	}

	//-----------------------------------------------------------------------
	/// <summary>
	/// マップテーブルの事前初期化
	/// </summary>
	//-----------------------------------------------------------------------
	public static void ColdInit()
	{
	}

	//-----------------------------------------------------------------------
	/// <summary>
	/// マップテーブルの初期化
	/// </summary>
	//-----------------------------------------------------------------------
	private void Init()
	{
		string sMapTableName = "maptable_data";

		// マップテーブルの生成
		mapList = new List<Info>();

		// マップテーブルの読み込み
		JSONObject jData = ResourceManager.JSONLoad("texts/" + sMapTableName, def.c_EnableTextAssetFromAssetBundle);
		if( jData != null )
		{
			int nDataCount = jData.Count;
			for( int i = 0 ; i < nDataCount ; ++i )
			{
				Info data = new Info(jData[i]);
				// There is no duplicate check: rows are appended in file order, so list position
				// follows the JSON and not the ID.
				mapList.Add(data);
			}
		}
		else 
		{
			TADebug.LogError( eTAG, "MapTables Error" );
			// On a failed load the list holds one null entry, so Count is 1 and callers indexing
			// mapList must check for null.
			mapList.Add( null );
		}
	}

	void Start ()
	{
	}

	void Update ()
	{
	}
}
