/*
 * Loads the JSON array at resource path gacha/quiz_data and wraps each element in a Data row, kept
 * in file order in tableList. Data reads its fields by column position: ID at 0, the two premise
 * choices at 1 and 2, difficulty at 3, question at 4, answer texts at 5 to 10 and the correct
 * number at 11. Use Create, because Init is what builds tableList.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using obvitro.network;
using obvitro.consts;

public class QuizTable : BasicTable
{
	public List<Data> tableList;
	
	private static string eTAG = "QuizTable";
	
	public static QuizTable Create()
	{
		QuizTable ret = new QuizTable();
		ret.Init("quiz_data");
		return ret;
	}
	
	private void Init(string p_File)
	{
		tableList = new List<Data>();
		
		JSONObject jsonRoot = ResourceManager.JSONLoad("gacha/" + p_File, def.c_EnableTextAssetFromAssetBundle);
		// If the file does not load, tableList stays empty and only an error is logged.
		if( jsonRoot != null ) {
			for (int i = 0, max = jsonRoot.Count; i < max; i++)
			{
				Data t = new Data(jsonRoot[i]);
				try {
					tableList.Add(t);
				}
				catch (System.Exception ex) {
					TADebug.Log(eTAG, ex.ToString());
				}
			}
		}
		else {
			TADebug.LogError(eTAG, "QuizTable Error " + p_File);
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
		public string P_B		// 前提選択肢B
		{ get { return toString(1); }}
		public string P_A		// 前提選択肢A
		{ get { return toString(2); }}
		/// <summary>
		/// Column 3 goes through enumIndexGet with eDIFFICALTY_table.table, and the result is cast
		/// to the enum.
		/// </summary>
		public eDIFFICALTY DIFFICULTY	// 難易度
		{ get { return (eDIFFICALTY)enumIndexGet(eDIFFICALTY_table.table, 3); } }
		public string Q			// 質問文
		{ get { return toString(4); }}
		public string A			// 答えなさい
		{ get { return toString(5); }}
		public string A1		// 解答群１
		{ get { return toString(6); }}
		public string A2		// 解答群２
		{ get { return toString(7); }}
		public string A3		// 解答群３
		{ get { return toString(8); }}
		public string A4		// 解答群４
		{ get { return toString(9); }}
		public string A5		// 解答群５
		{ get { return toString(10); }}
		/// <summary>
		/// The correct number is returned as raw text, not parsed.
		/// </summary>
		public string ANSWER	// 正解番号
		{ get { return toString(11); }}
		/// <summary>
		/// Index 0 reads column 5 (A), and 1 to 5 read A1 to A5; for example, AGet(3) reads column
		/// 8, which is A3.
		/// </summary>
		public string AGet(int p_nIndex)
		{
			return toString(5 + p_nIndex);
		}
	}
}
