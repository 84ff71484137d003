using UnityEngine;
using System.Collections.Generic;

public class CSVObject
{
	List<List<string>>	value;

	static private string eTAG = "CSVObject";

	static public CSVObject Create( string p_Text )
	{
		CSVObject obj = new CSVObject();
		obj.Init( p_Text );
		return ( obj );
	}

	private void Init( string p_Text )
	{
		//1行の行データごとに区切る
		value = new List<List<string>>();
		
		// This splits on '\r' and '\n', so CRLF leaves empty entries between them. Blank lines are dropped, so
		// indices skip them, and a comma inside a field always splits it.
		string[] text_row = p_Text.Split( new char[] { '\r', '\n' } );
		
		foreach( string row in text_row )
		{
			string row_dump = row.Trim();
			
			if(!string.IsNullOrEmpty(row_dump))
			{
				List<string> col_list = new List<string>( row_dump.Split(',') );
				value.Add(col_list);
			}
		}
	}

	public int LineCountGet()
	{
		return ( value.Count );
	}

	public int RowCountGet( int p_nLineNo )
	{
		// An out-of-range line logs an error and returns 0, or null in LineDataGet.
		if ( p_nLineNo < 0 || p_nLineNo >= value.Count )
		{
			TADebug.LogError( eTAG, "RowCountGet line no error. " + p_nLineNo );
			return ( 0 );
		}
		return ( value[ p_nLineNo ].Count );
	}
	
	public List<string> LineDataGet( int p_nLineNo )
	{
		if ( p_nLineNo < 0 || p_nLineNo >= value.Count )
		{
			TADebug.LogError( eTAG, "LineDataGet line no error. " + p_nLineNo );
			return ( null );
		}
		return ( value[ p_nLineNo ] );
	}
	
}
