using UnityEngine;
using System.Collections.Generic;
using obvitro.network;

/// <summary>
/// リールセットデータ
/// 
///	システムでは
///	eREELCMD OFFENCE, MENT, HP_HEAL, SP_RECOVER, FEVER, CRITICAL, EVADE1-9
///	を扱わなければいけない
///	
///	以下はリールにセットされたデータから元に戻るためには、このテーブルを参照して効果に変換する必要があります。
///	<!--
///		y = 横 0-4
///		x = 縦 0-2
///	-->
///	<ReelSet id="01" label="SET_01" name="reelSet_01" disp_name="">
///		<Reel value01="OFFENCE_01" />
///		<Reel value01="OFFENCE_02" />
///		<Reel value01="OFFENCE_12" />
///		<Reel value01="OFFENCE_13" />
///		<Reel value01="OFFENCE_14" />
///		
///		<Reel value01="HP_HEAL_01" />
///		<Reel value01="EXP_BOOST_20" />
///		<Reel value01="OFFENCE_33" />
///		<Reel value01="OFFENCE_34" />
///		<Reel value01="OFFENCE_35" />
///		
///		<Reel value01="MENT_01" />
///		<Reel value01="MENT_02" />
///		<Reel value01="MENT_12" />
///		<Reel value01="MENT_13" />
///		<Reel value01="MENT_14" />
///	</ReelSet>
/// </summary>
public class ReelSetTable : BasicTable
{
	public Dictionary<string, Data> tableByName;
	public List<Data> tableList;

	private static string eTAG = "ReelSetTable";
	
	public static ReelSetTable CreateTable ()
	{
		ReelSetTable ret = new ReelSetTable();
		ret.Clear();
		ret.Init ("rset_data");
		// The second file appends to the same tables; Clear runs only once before both loads.
		ret.Init ("erset_data");	// 既に詰められている＋既存のフォーム形式は保つの実装
		return ret;
	}

	/// <summary>
	/// 中身を空に詰める
	/// </summary>
	private void Clear()
	{
		tableByName = new Dictionary<string, Data>();
		tableList = new List<Data>();
	}
	
	private void Init(string p_File)
	{
		JSONObject jsonRoot = ResourceManager.JSONLoad("texts/" + p_File, def.c_EnableTextAssetFromAssetBundle);
		if( jsonRoot != null ) {
			for (int i = 0, max = jsonRoot.Count; i < max; i++)
			{
				Data t = new Data(jsonRoot[i]);
				
				// A duplicate name is logged and skipped; the first entry is kept.
				if(tableByName.ContainsKey(t.Name)){
					TADebug.LogError (eTAG, "NameError:" + t.Name);
					continue;
				}
				tableByName.Add (t.Name, t);
				tableList.Add (t);
			}
		}
		else {
			TADebug.LogError(eTAG, "ReelSetTable Error " + p_File);
		}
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
					// A blank label falls back to the ID, e.g. ID 7 gives "reelSetTable_07".
					value = string.Format("reelSetTable_{0:D2}", ID);
				}
				return value; 
			}
		}
		public string Name
		{ get { return toString(2); }}
		public string DispName
		{ get { return toString(3); }}
		
		public string ReelName(int p_nReelNo)
		{ return toString(8 + p_nReelNo); }
		
		public List<string> ReelNameList()
		{
			List<string> ret = new List<string>();
			for(int i = 0; i < def.c_PictureNumPerReel; i++) {
				string n = ReelName(i);
				// The list stops at the first blank entry, even if later columns are filled.
				if(string.IsNullOrEmpty(n)) {
					break;
				}
				ret.Add (n);
			}
			return ret;
		}
	}
}
