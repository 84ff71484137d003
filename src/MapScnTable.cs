/*
 * Parses a JSON array of scenario rows and keeps only those that match one area, point and timing
 * and whose clear count rule fits, turning each kept row into script lines in a StringBuilder. A
 * single MapScnTable instance serves as a cursor: its data is pointed at each row in turn so the
 * BasicTable readers can be used on it. Build returns null when the text is empty, fails to parse,
 * or no row produces any line.
 */
using System.Text;
using obvitro.consts;

//-----------------------------------------------------------------------
//  マップシナリオ表 (列は eMAPSCN) からスクリプト (TAScriptData の書式) を作る。
//  エリア・ポイント・タイミングが一致し、クリア回数が TIMES と同じ (REPEAT ならそれ以上) の行を順に:
//  TYPE があれば「@TYPE TEXT」の命令、無ければ NAME/WAKU の吹き出し、IMAGE の画像 (LAYOUT の層, X/Y)、TEXT の文章
//-----------------------------------------------------------------------
public class MapScnTable : BasicTable
{
	public static string Build( int p_nMapNo, int p_nAreaNo, int p_nPointNo, int p_nTiming, int p_nClearCount, string p_Text )
	{
		JSONObject a_Json = string.IsNullOrEmpty(p_Text) ? null : JSONObject.Create(p_Text);
		if( a_Json == null )
		{
			return null;
		}

		StringBuilder a_Script = new StringBuilder();
		// Reused for every row, so no per-row allocation is made.
		MapScnTable a_Row = new MapScnTable();
		for( int i = 0 ; i < a_Json.Count ; ++i )
		{
			a_Row.data = a_Json[i];
			int a_nTimes = a_Row.toInt(eMAPSCN.TIMES);
			// Example: with TIMES 2 and REPEAT set, clear counts 2, 3 and 4 all match; without
			// REPEAT only 2 matches, and a count of 1 never does.
			if( a_Row.toInt(eMAPSCN.AREA) != p_nAreaNo || a_Row.toInt(eMAPSCN.POINT) != p_nPointNo || a_Row.toInt(eMAPSCN.TIMING) != p_nTiming
			 || !( p_nClearCount == a_nTimes || ( a_Row.toBool(eMAPSCN.REPEAT) && p_nClearCount > a_nTimes ) ) )
			{
				continue;
			}

			string a_Type = a_Row.toString(eMAPSCN.TYPE);
			string a_Text = a_Row.toString(eMAPSCN.TEXT);
			// A row with a TYPE becomes one command line only; its name, image and text columns
			// are not used.
			if( a_Type.Length > 0 )
			{
				a_Script.AppendFormat("@{0} {1}\n", a_Type, a_Text);
				continue;
			}
			string a_Name = a_Row.toString(eMAPSCN.NAME);
			if( a_Name.Length > 0 )
			{
				a_Script.AppendFormat("@fuki name=\"{0}\" type={1}\n", a_Name, a_Row.toInt(eMAPSCN.WAKU));
			}
			string a_Image = a_Row.toString(eMAPSCN.IMAGE_FILE);
			// IMAGE_FILE wins; IMAGE is read only when IMAGE_FILE is empty.
			if( a_Image.Length == 0 )
			{
				a_Image = a_Row.toString(eMAPSCN.IMAGE);
			}
			if( a_Image.Length > 0 )
			{
				float a_fScale;
				string a_Layer = a_Row.toString(eMAPSCN.LAYOUT);
				a_Script.AppendFormat("@layer {0} px={1} py={2}\n", a_Layer, a_Row.toInt(eMAPSCN.X), a_Row.toInt(eMAPSCN.Y));
				a_Script.AppendFormat("@image src={0} layer={1}\n", HotdogResourceManager.ScriptCharNameToAssetBundleFileName(a_Image, out a_fScale), a_Layer);
			}
			if( a_Text.Length > 0 )
			{
				// Embedded newlines become spaces so that one row's text stays on one script line.
				a_Script.Append(a_Text.Replace("\n", " ")).Append('\n');
			}
		}
		return a_Script.Length > 0 ? a_Script.ToString() : null;
	}
}
