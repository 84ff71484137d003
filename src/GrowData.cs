/*
 * Loads per-character growth tables from a CSV and returns stats indexed by level. Create builds a
 * GrowData, and Init reads the CSV in blocks of five lines. Each block becomes one Data row
 * holding cost, HP, attack, guard and experience lists. DataGet picks a row by character index,
 * clamped into range, and stores the attack and guard multipliers on that row. Each Get method
 * clamps the level into its list and scales the value by a percentage bonus.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GrowData
{
	public List<Data> table;

	public GrowData()
	{

	}

	/** tag name */
	private static string eTAG = "GrowData";

	/** setup */
	public static GrowData Create(string p_FilePath, bool p_bEnableAssetBundle)
	{
		GrowData t_MyScript = new GrowData();
		t_MyScript.Init(p_FilePath, p_bEnableAssetBundle);
		return t_MyScript;
	}

	protected void Init(string p_FilePath, bool p_bEnableAssetBundle)
	{
		table = new List<Data>();

		CSVObject t_CSV = ResourceManager.CSVLoad(p_FilePath, p_bEnableAssetBundle);

		if (t_CSV != null)
		{
			int t_nLine = t_CSV.LineCountGet();

			// Steps by five because each record spans five consecutive CSV lines; with 10 lines,
			// records start at 0 and 5.
			for (int i = 0; i < t_nLine; i += 5)
			{
				Data t_Data = new Data(t_CSV, i);
				try
				{
					table.Add(t_Data);
				}
				catch (Exception e)
				{
					TADebug.LogError(eTAG, e.ToString() + " = " + i);
				}
			}
		}
		else
		{
			TADebug.LogError(eTAG, "GrowData Error " + p_FilePath);
		}
	}


	public Data DataGet(int p_nCharID, float p_AttackMulti, float p_GuardMulti)
	{
		int t_nCharID = p_nCharID;

		if (t_nCharID < 0)
		{
			t_nCharID = 0;
		}
		if (t_nCharID >= table.Count)
		{
			t_nCharID = table.Count - 1;
		}

		Data t_Data = table[t_nCharID];
		// The multipliers are written onto the shared row in the table, so they stay on that row
		// until the next DataGet for the same index.
		t_Data.Multiply(p_AttackMulti, p_GuardMulti);

		return t_Data;
	}

	public int LineNumGet()
	{
		return table.Count;
	}

	public class Data : BasicTable
	{
		public List<int> cost;
		public List<int> hpRev;
		public List<int> attackRev;
		public List<int> guardRev;
		public List<int> exp;

		private float m_AttackMulti = 1.0f;
		private float m_GuardMulti = 1.0f;

		public Data(CSVObject p_CSV, int p_nLineOffset)
		{
			cost = str2int(p_CSV.LineDataGet(p_nLineOffset));
			hpRev = str2int(p_CSV.LineDataGet(p_nLineOffset + 1));
			attackRev = str2int(p_CSV.LineDataGet(p_nLineOffset + 2));
			guardRev = str2int(p_CSV.LineDataGet(p_nLineOffset + 3));
			exp = str2int(p_CSV.LineDataGet(p_nLineOffset + 4));
		}

		public void Multiply(float p_AttackMulti, float p_GuardMulti)
		{
			m_AttackMulti = p_AttackMulti;
			m_GuardMulti = p_GuardMulti;
		}

		public int CostGet(int p_nLevel, int p_nRevPercent)
		{
			int t_nLevel = p_nLevel;

			if (t_nLevel < 0)
			{
				t_nLevel = 0;
			}
			if (t_nLevel >= cost.Count)
			{
				t_nLevel = cost.Count - 1;
			}

			// Example: cost 200 with a 50 percent bonus gives 200 * 150 / 100 = 300; a bonus below
			// -100 gives a negative value, which is raised to 0 below.
			int t_nRes = (int)(cost[t_nLevel] * (100+p_nRevPercent) / 100.0f);
			
  			if (t_nRes <= 0)
  			{
				t_nRes = 0;
			}
			

			return t_nRes;
		}

		public int HpGet(int p_nLevel, int p_nRevPercent)
		{
			int t_nLevel = p_nLevel;

			if (t_nLevel < 0)
			{
				t_nLevel = 0;
			}
			if (t_nLevel >= hpRev.Count)
			{
				t_nLevel = hpRev.Count - 1;
			}

			// Unlike cost and experience, a negative result is returned unclamped.
			int t_nRes = (int)(hpRev[t_nLevel] * (100+p_nRevPercent) / 100.0f);

			return t_nRes;
		}

		public int AttackGet(int p_nLevel, int p_nRevPercent)
		{
			int t_nLevel = p_nLevel;

			if (t_nLevel < 0)
			{
				t_nLevel = 0;
			}
			if (t_nLevel >= attackRev.Count)
			{
				t_nLevel = attackRev.Count - 1;
			}

			int t_nRes = (int)(attackRev[t_nLevel] * (100+p_nRevPercent) / 100.0f);
			// The multiplier is applied after truncating the percentage result, so both steps
			// round toward zero.
			t_nRes = (int)(t_nRes * m_AttackMulti);

			return t_nRes;
		}

		public int GuardGet(int p_nLevel, int p_nRevPercent)
		{
			int t_nLevel = p_nLevel;

			if (t_nLevel < 0)
			{
				t_nLevel = 0;
			}
			if (t_nLevel >= guardRev.Count)
			{
				t_nLevel = guardRev.Count - 1;
			}
			int t_nRes = (int)(guardRev[t_nLevel] * (100+p_nRevPercent) / 100.0f);
			t_nRes = (int)(t_nRes * m_GuardMulti);

			return t_nRes;
		}

		public int ExpGet(int p_nLevel, int p_nRevPercent)
		{
			int t_nLevel = p_nLevel;

			if (t_nLevel < 0)
			{
				t_nLevel = 0;
			}
			if (t_nLevel >= exp.Count)
			{
				t_nLevel = exp.Count - 1;
			}

			int t_nRes = (int)(exp[t_nLevel] * (100+p_nRevPercent) / 100.0f);
			
			if (t_nRes <= 0)
			{
				t_nRes = 0;
			}
			

			return t_nRes;
		}

		/// <summary>
		/// Levels run from 0 up to this value, counted from the cost row.
		/// </summary>
		public int LevelMaxGet()
		{
			return cost.Count - 1;
		}

		private List<int> str2int(List<string> p_CSV)
		{
			List<int> t_Result = new List<int>();

			foreach (string t_Str in p_CSV)
			{
				int t_Val;
				// A cell that fails to parse is stored as 0 and keeps its column position.
				int.TryParse(t_Str, out t_Val);

				t_Result.Add(t_Val);
			}

			return t_Result;
		}

	}
}
