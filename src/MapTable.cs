/*
 * Loads one map's area list eagerly from map_NNN/map_NNN_data together with its drop-rate CSV,
 * while each area's point list is read only when PointLoad is called on that area. Areas copy
 * their columns into fields once in the constructor, whereas points read their JSON row through
 * properties on every access. PointData also picks which battle setting a point uses, by weighted
 * random draw among candidates that exist in a BattleSetTable. Create is the entry point, and NNN
 * is the map number padded to three digits.
 */
using UnityEngine;
using System.Collections.Generic;
using obvitro.consts;

//-----------------------------------------------------------------------
// 
//  1マップのエリアとポイントのテーブル
//  map_NNN/map_NNN_data (エリア, eAREA), map_NNN/map_NNN_AA_data (ポイント, ePOINT),
//  map_NNN/map_NNN_drop_csv (ソウルドロップ率)。リストの添字がエリア番号・ポイント番号
// 
//-----------------------------------------------------------------------
public class MapTable
{
	// 保存データに int で入るので順番は変えないこと
	public enum eAREASTAT { LOCKED, SECRET, AVAILABLE, NEW_OPEN, OPENED, CLEARED }
	public enum eMAPSTAT { SECRET, OPENED }

	public class AreaData : BasicTable
	{
		public int ID;
		public string Label;
		public string Name;
		public string DispName;
		public int Senario;
		public int OpenOrder;
		public string Feature;
		public int BG;
		public string Etc;
		public int BX;
		public int BY;
		public bool isStart;
		public bool isDisabled;
		public bool Event;
		public int Price;
		public int Level;
		public int Depend0;
		public int Depend1;
		public int Depend2;
		public int Depend3;
		public List<PointData> pointList;
		public int dbgCanGetExp;

		/// <summary>
		/// Kept so that PointLoad can build the path of this area's point file.
		/// </summary>
		private int m_nMapNo;

		public AreaData( int p_nMapNo, JSONObject p_JSON )
		{
			m_nMapNo = p_nMapNo;
			data = p_JSON;
			ID = toInt(eAREA.ID);
			Label = toString(eAREA.LABEL);
			Name = toString(eAREA.NAME);
			DispName = toString(eAREA.DISPNAME);
			Senario = toInt(eAREA.SENARIO);
			OpenOrder = toInt(eAREA.OPEN_ORDER);
			Feature = toString(eAREA.FEATURE);
			BG_SetByType(toString(eAREA.BG));
			Etc = toString(eAREA.ETC);
			BX = toInt(eAREA.BX);
			BY = toInt(eAREA.BY);
			isStart = toBool(eAREA.START);
			isDisabled = toBool(eAREA.DISABLED);
			Event = toBool(eAREA.EVENT);
			Price = toInt(eAREA.OPEN_PRICE);
			Level = toInt(eAREA.OPEN_LEVEL);
			Depend0 = toInt(eAREA.OPEN_DEPEND0);
			Depend1 = toInt(eAREA.OPEN_DEPEND1);
			Depend2 = toInt(eAREA.OPEN_DEPEND2);
			Depend3 = toInt(eAREA.OPEN_DEPEND3);
		}

		// 背景を種類名 (草原…) で設定
		public void BG_SetByType( string p_Type )
		{
			// BG stores the position of the type name in eBGTYPE_table.table; an unknown name
			// gives IndexOf -1, which Mathf.Max turns into 0.
			BG = Mathf.Max(0, eBGTYPE_table.table.IndexOf(p_Type));
		}

		// ポイントの読み込み (重いので必要なときに)
		public void PointLoad()
		{
			// The list is replaced on every call, so a second call reloads the file, and after a
			// load error it stays an empty list rather than null.
			pointList = new List<PointData>();
			// Example: map 1, area 5 reads map_001/map_001_05_data.
			JSONObject jData = ResourceManager.JSONLoad(string.Format("map_{0:D3}/map_{0:D3}_{1:D2}_data", m_nMapNo, ID), def.c_EnableMapTextAssetFromAssetBundle);
			if( jData == null )
			{
				TADebug.LogError( eTAG, "PointLoad Error " + m_nMapNo + "/" + ID );
				return;
			}
			for( int i = 0 ; i < jData.Count ; ++i )
			{
				pointList.Add(new PointData(jData[i]));
			}
		}
	}

	public class PointData : BasicTable
	{
		public PointData( JSONObject p_JSON )
		{
			data = p_JSON;
		}

		public string Name {get { return toString(ePOINT.NAME); }}
		public int BG {get { return toInt(ePOINT.BG); }}			// -1 はエリアの背景
		public int Next {get { return toInt(ePOINT.NEXT); }}		// 0 は最終ポイント
		public bool isFirst {get { return toBool(ePOINT.FIRST); }}	// クリア前は第1候補の戦闘
		public string SoulDrop {get { return toString(ePOINT.SOUL_DROP); }}
		public string SoulDropSub {get { return toString(ePOINT.SOUL_RARITY); }}
		public int BonusExp {get { return toInt(ePOINT.BONUS_EXP); }}
		public string BonusItem {get { return toString(ePOINT.BONUS_ITEM); }}

		// 戦闘設定の候補 n (0..3)。抽選率は次の列
		public string Bset( int p_nIndex )
		{
			// Candidate columns alternate name and rate, so candidate n's name sits 2n columns
			// after BSET_0; candidate 2 reads BSET_0 + 4.
			return toString(ePOINT.BSET_0 + 2 * p_nIndex);
		}

		// イベント報酬 m (0..9) の名前と数
		public string EventItem( int p_nIndex )
		{
			return toString(ePOINT.EVENT_BONUS_ITEM00 + 2 * p_nIndex);
		}
		public int EventItemNum( int p_nIndex )
		{
			// Each count column directly follows its name column, so item 3's count is at
			// EVENT_BONUS_ITEM00 + 7.
			return toInt(ePOINT.EVENT_BONUS_ITEM00 + 2 * p_nIndex + 1);
		}

		// 戦闘設定名を決める: 初回戦闘はクリアまで第1候補、他は候補から率で抽選
		public string BsetGet( BattleSetTable p_Table, bool p_bFirst, bool p_bComplete )
		{
			// The first battle of a point that is not yet complete always uses candidate 0,
			// without checking it against the table.
			if( p_bFirst && !p_bComplete )
			{
				return Bset(0);
			}
			List<string> names = new List<string>();
			List<int> rates = new List<int>();
			int total = 0;
			// Only candidates whose names exist in the table take part, and each weight is at
			// least 1, so a zero or missing rate still gives a small chance.
			for( int i = 0 ; i < 4 ; ++i )
			{
				if( p_Table.battleSetList.ContainsKey(Bset(i)) )
				{
					total += Mathf.Max(1, toInt(ePOINT.BSET_0R + 2 * i));
					names.Add(Bset(i));
					// rates holds running totals; two valid candidates with rates 30 and 70 give
					// totals 30 and 100.
					rates.Add(total);
				}
			}
			// If no candidate exists in the table, candidate 0's name is returned as it is.
			if( names.Count == 0 )
			{
				return Bset(0);
			}
			// r lies in 0 to total - 1, so with totals 30 and 100 the values 0..29 pick the first
			// candidate and 30..99 the second.
			int r = Random.Range(0, total);
			for( int i = 0 ; i < names.Count ; ++i )
			{
				if( r < rates[i] )
				{
					return names[i];
				}
			}
			return names[0];
		}

		// イベント用の戦闘設定表にある候補 (無ければ null)
		public string EventBsetGet( BattleSetTable p_Table )
		{
			// Returns the first candidate in column order that the table knows; rates play no part
			// here.
			for( int i = 0 ; i < 4 ; ++i )
			{
				if( p_Table.battleSetList.ContainsKey(Bset(i)) )
				{
					return Bset(i);
				}
			}
			return null;
		}
	}

	public List<AreaData> areaList;
	public CSVObject kakeraDropRate;
	public CSVObject EventkakeraDropRate;

	// シナリオ順のエリア
	public List<AreaData> areaListByScenario
	{
		get
		{
			List<AreaData> list = new List<AreaData>(areaList);
			// Sorts a copy, so areaList itself keeps file order, where the list index is the area
			// number; equal Senario values fall back to OpenOrder.
			list.Sort((a, b) => a.Senario != b.Senario ? a.Senario.CompareTo(b.Senario) : a.OpenOrder.CompareTo(b.OpenOrder));
			return list;
		}
	}

	static string eTAG = "MapTable";

	public static MapTable Create( int p_nMapNo )
	{
		MapTable rTable = new MapTable();
		rTable.Init(p_nMapNo);
		return rTable;
	}

	private void Init( int p_nMapNo )
	{
		areaList = new List<AreaData>();
		JSONObject jData = ResourceManager.JSONLoad(string.Format("map_{0:D3}/map_{0:D3}_data", p_nMapNo), def.c_EnableMapTextAssetFromAssetBundle);
		if( jData != null )
		{
			for( int i = 0 ; i < jData.Count ; ++i )
			{
				areaList.Add(new AreaData(p_nMapNo, jData[i]));
			}
		}
		else
		{
			TADebug.LogError( eTAG, "MapTable Error " + p_nMapNo );
		}
		// The drop-rate CSV is loaded whether or not the area list loaded.
		kakeraDropRate = ResourceManager.CSVLoad(string.Format("map_{0:D3}/map_{0:D3}_drop_csv", p_nMapNo), def.c_EnableMapTextAssetFromAssetBundle);
	}
}
