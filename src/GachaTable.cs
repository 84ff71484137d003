/*
 * Holds gacha definitions in a dictionary keyed by ID, filled either from the bundled JSON
 * resource through Create or from a server result through UpdateTable, and each fill replaces the
 * whole dictionary. Each Data row keeps its fields as a positional JSON array that its properties
 * read back by fixed index. Each row also builds its own rate table from its table number when it
 * is constructed.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaTable : BasicTable
{
    public enum eNAME { NORMAL = 1, RARE, SRARE }
    public Dictionary<int, Data> table;
    private static GachaTable s_Instance = null;
	private static string eTAG = "GachaTable";

	public static void ColdInit()
	{
		s_Instance = null;
	}

    public static GachaTable	Create()
    {
		GachaTable cRet			= new GachaTable();
        // Loads the resource "gacha/gacha_data" because Init adds the folder prefix.
        cRet.Init				("gacha_data");
        return cRet;
    }

    private void				Init(string p_File)
    {
        table			= new Dictionary<int, Data>();

        // The constant flag passed here decides whether the text asset comes from an asset bundle.
        JSONObject tableJson	= ResourceManager.JSONLoad("gacha/"+p_File, def.c_EnableTextAssetFromAssetBundle);
        if (tableJson != null)
        {
            int tableCnt	= tableJson.Count;
            for (int i = 0; i < tableCnt; i++)
            {
                Data data		= new Data(tableJson[i]);
                try
                {
                    // Add throws on a duplicate ID, so the first row with that ID is kept and
                    // later ones are only logged.
                    table.Add(data.ID, data);
                }
                catch (System.Exception e)
                {
                    TADebug.Log(eTAG, e.ToString());
                }
            }
        }
        else
        {
            // A missing resource still leaves table as an empty dictionary rather than null.
            TADebug.LogError(eTAG, "GachaTable Error " + p_File);
        }
    }

	public void					UpdateTable(obvitro.network.ResultGachaGet p_Data)
	{
		// The table is replaced before the null check, so a null result clears every entry instead
		// of keeping the old ones.
		table			= new Dictionary<int, Data>();

		if (p_Data != null)
		{
			foreach ( obvitro.network.ResultGachaGet.Gacha _data in p_Data.gachas )
			{
				Data data	= new Data( _data );
				try
				{
					table.Add(data.ID, data);
				}
				catch (System.Exception e)
				{
					TADebug.Log(eTAG, e.ToString());
				}
			}
		}
	}

    public class Data : BasicTable
    {
		public GachaRateTable	rateTable;

        public Data(JSONObject p_JSON)
        {
            data		= p_JSON;

			// TableNo reads slot 9 of data, so data must be assigned before this line.
			rateTable	= GachaRateTable.Create(TableNo);
        }
		public Data(obvitro.network.ResultGachaGet.Gacha p_Gacha )
		{
			data		= new JSONObject();

			// Pads the array to 28 empty slots so that indexed assignment works for slots 0 to 27;
			// slots 4 and 15 are never filled from the server data.
			for ( int i = 0; i < 28; i++ )
			{
				data.Add(new JSONObject());
			}

			data[ 0 ]	= JSONObject.Create( p_Gacha.uid );
			data[ 1 ]	= JSONObject.Create( p_Gacha.enabled );
			data[ 2 ]	= JSONObject.Create( p_Gacha.disp_order );
			data[ 3 ]	= JSONObject.CreateStringObject( p_Gacha.name );
			data[ 5 ]	= JSONObject.CreateStringObject( p_Gacha.image );
			data[ 6 ]	= JSONObject.Create( p_Gacha.image_num );
			data[ 7 ]	= JSONObject.CreateStringObject( p_Gacha.effect );
			data[ 8 ]	= JSONObject.CreateStringObject( p_Gacha.caption );
			data[ 9 ]	= JSONObject.Create( p_Gacha.table );
			data[ 10 ]	= JSONObject.Create( p_Gacha.times );
			data[ 16 ]	= JSONObject.Create( p_Gacha.bonus );
			data[ 17 ]	= JSONObject.Create( p_Gacha.bonus_date_s );
			data[ 18 ]	= JSONObject.Create( p_Gacha.bonus_date_e );
			data[ 19 ]	= JSONObject.Create( p_Gacha.date_s );
			data[ 20 ]	= JSONObject.Create( p_Gacha.date_e );
			data[ 21 ]	= JSONObject.Create( p_Gacha.wd0 );
			data[ 22 ]	= JSONObject.Create( p_Gacha.wd1 );
			data[ 23 ]	= JSONObject.Create( p_Gacha.wd2 );
			data[ 24 ]	= JSONObject.Create( p_Gacha.wd3 );
			data[ 25 ]	= JSONObject.Create( p_Gacha.wd4 );
			data[ 26 ]	= JSONObject.Create( p_Gacha.wd5 );
			data[ 27 ]	= JSONObject.Create( p_Gacha.wd6 );

			// Slots 11 to 14 hold the price fields that Coin, Dia, TicketType and TicketNum read.
			data[ 11 ]	= JSONObject.Create( p_Gacha.coin );
			data[ 12 ]	= JSONObject.Create( p_Gacha.dia );
			data[ 13 ]	= JSONObject.CreateStringObject( p_Gacha.ticket_type );
			data[ 14 ]	= JSONObject.Create( p_Gacha.ticket_num );

			// Uses the same value that was stored in slot 9, matching what the JSON constructor
			// gets through TableNo.
			rateTable	= GachaRateTable.Create( p_Gacha.table );
		}
		public int ID
		{
			get { return toInt(0); }
		}
		public bool Enabled
		{
			get { return toBool(1); }
		}
		public string Name
		{
			get { return toString(3); }
		}
		public string Image
		{
			get { return toString(5); }
		}
		public int Image_num
		{
			get { return toInt(6); }
		}
		public string Effect
		{
			get { return toString(7); }
		}
		public string Caption
		{
			get { return toString(8); }
		}
		public int TableNo
		{
			get { return toInt(9); }
		}
		public int Times
		{
			get { return toInt(10); }
		}
		public int Bonus
		{
			get { return toInt(16); }
		}
		public string Bonus_Date_s
		{
			get { return toString(17); }
		}
		public string Bonus_Date_e
		{
			get { return toString(18); }
		}
		public string Date_s
		{
			get { return toString(19); }
		}
		public string Date_e
		{
			get { return toString(20); }
		}
		/// <summary>
		/// The day index is added to 21, so 0 to 6 map to slots 21 to 27; for example 3 reads slot
		/// 24, and any nonzero value there means true.
		/// </summary>
		public bool WeekDay( int p_nWD )
		{
			int i		= toInt(21 + p_nWD);
			return (i != 0);
		}


		public int Coin
		{
			get { return toInt(11); }
		}
		public int Dia
		{
			get { return toInt(12); }
		}
		public string TicketType
		{
			get { return toString(13); }
		}
		public int TicketNum
		{
			get { return toInt(14); }
		}
    }
}
