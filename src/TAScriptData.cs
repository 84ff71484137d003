/*
 * Parses script text line by line into a flat list of Command objects and a table from label names
 * to command indices. Create fetches the text from an AssetBundle or from Resources and hands it
 * to CreateFromString, which trims each line and passes it to LineParse. Each @ line becomes a
 * Command with named parameters, at most one default parameter and the raw argument text under
 * _exp_; any other non-empty, non-comment line becomes a CommandText. Callers read parameters
 * through the typed Param accessors, which return the caller's default when a key is missing or
 * does not parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

//-----------------------------------------------------------------------
//  スクリプトデータ。書式は1行1命令:
//    @命令 [既定値] [名前=値 ...]  値に空白があれば "…" で囲む (例: @fuki name=猫 type=1 / @wait 0.5 / @cmd feauture param=Gacha)
//    *ラベル                        jump の飛び先 (@label ラベル と同じ)
//    @if 式 / @elif 式 / @else / @endif  式: success, true, false, dialogYes, dialogNo, eq|not name=変数 value=値
//    // で始まる行と空行は無視。それ以外の行は文章 (text)
//  命令名は eCmd の名前 (大文字小文字は区別しない)。@else/@elif の前には JumpEndif が入る
//-----------------------------------------------------------------------
public class TAScriptData
{
	public enum eCmd {
		none, end, text, textClear, wait, twait, upwait, ewait, label, jump,
		If, Elif, Else, Endif, JumpEndif, sel, btn,
		image, imageDispose, imagename, layer, move, movespeed, pose, eye, scaling, trans,
		xfade, fadein, fadeout, fadeReset, prio, front, fuki, font, nametagcolor, caret, mouse,
		action, effect, dialog, cmd, bgm, bgmStop, bgmTempo, bgmVolume, se, soundClip, soundClipDispose,
		bundle, bundleDispose, varDef, varSet, varAdd, clear
	}
	public enum eLayer { nothing, all, bg, bg2, c1, c2, c3, c4, item }
	// TAScriptManager.c_LayerPosTable の行順
	public enum ePos { center, outleft, left, nearleft, root, nearright, right, outright }
	// TAScriptManager.c_FukiPosTable の行順 (0 は座標の直接指定扱い)
	public enum eFukiPos { none, normal, low, high, bottom, upper, middle }
	public enum eAction { no, ban, doyo, jump, slidein, yokoyure }
	public enum eImageAlign { center, top, bottom }
	public enum eMode { normal }
	public enum ePose { no }
	public enum eScaling { no, hiki }

	public class Command
	{
		public eCmd m_Cmd;
		public string m_DefaultParam;
		public Dictionary<string, string> m_Params = new Dictionary<string, string>();
		public int m_ScriptLineNo;

		public bool ParamExist( string p_Name )
		{
			return m_Params.ContainsKey(p_Name);
		}
		public string ParamString( string p_Name, string p_Default = null )
		{
			string a_Value;
			return m_Params.TryGetValue(p_Name, out a_Value) ? a_Value : p_Default;
		}
		public int ParamInt( string p_Name, int p_Default )
		{
			int a_Value;
			// Parsing uses the invariant culture and integer style, so a value such as 0.5 fails
			// here and yields the default, while ParamFloat accepts it.
			return int.TryParse(ParamString(p_Name), NumberStyles.Integer, CultureInfo.InvariantCulture, out a_Value) ? a_Value : p_Default;
		}
		public float ParamFloat( string p_Name, float p_Default )
		{
			float a_Value;
			return float.TryParse(ParamString(p_Name), NumberStyles.Float, CultureInfo.InvariantCulture, out a_Value) ? a_Value : p_Default;
		}
		public bool ParamBool( string p_Name, bool p_Default )
		{
			switch( ParamString(p_Name) )
			{
			// Any other spelling, or a missing key, gives the default.
			case "on": case "true": case "True": case "1": return true;
			case "off": case "false": case "False": case "0": return false;
			}
			return p_Default;
		}
	}

	public class CommandText : Command
	{
		public string m_Text;
	}

	public List<Command> command = new List<Command>();
	/// <summary>
	/// Maps a label name to the index of its label command in command.
	/// </summary>
	public Dictionary<string, int> jumpTable = new Dictionary<string, int>();

	static string eTAG = "TAScriptData";
	/// <summary>
	/// Groups 1 and 2 capture name=value pairs, keeping a quoted value whole; group 3 captures a
	/// bare token. Example: name="a b" 3 gives name with value a b, and 3 as a bare token.
	/// </summary>
	static Regex c_ParamRegex = new Regex("(\\S+?)=(\"[^\"]*\"|\\S*)|(\"[^\"]*\"|\\S+)");

	// ファイル名で読み込み (バンドル指定があればそこから)
	public static TAScriptData Create( string p_Name, AssetBundle p_Bundle )
	{
		string a_Text = null;
		if( p_Bundle != null )
		{
			TextAsset a_Asset = (TextAsset)p_Bundle.LoadAsset(p_Name, typeof(TextAsset));
			if( a_Asset != null )
			{
				a_Text = a_Asset.text;
			}
		}
		if( a_Text == null )
		{
			// Resources is tried when there is no bundle or the bundle has no such asset.
			a_Text = ResourceManager.TextLoad(p_Name, false, true);
		}
		return CreateFromString(a_Text, p_Name);
	}

	public static TAScriptData CreateFromString( string p_Text, string p_Name = null )
	{
		TAScriptData a_Data = new TAScriptData();
		// Missing text yields an empty script object rather than null.
		if( p_Text == null )
		{
			TADebug.LogError( eTAG, "Script not found " + p_Name );
			return a_Data;
		}
		// Splitting on newline and then trimming each line also removes a trailing carriage
		// return. The line numbers passed on are 1-based.
		string[] a_Lines = p_Text.Split('\n');
		for( int i = 0 ; i < a_Lines.Length ; ++i )
		{
			a_Data.LineParse(a_Lines[i].Trim(), i + 1, p_Name);
		}
		return a_Data;
	}

	public static void Dispose( TAScriptData p_Data )
	{
		p_Data.command.Clear();
		p_Data.jumpTable.Clear();
	}

	private void LineParse( string p_Line, int p_nLineNo, string p_Name )
	{
		if( p_Line.Length == 0 || p_Line.StartsWith("//") )
		{
			return;
		}
		// Example: *start is rewritten to @label start before parsing.
		if( p_Line[0] == '*' )
		{
			p_Line = "@label " + p_Line.Substring(1);
		}
		if( p_Line[0] != '@' )
		{
			command.Add(new CommandText { m_Cmd = eCmd.text, m_Text = p_Line, m_ScriptLineNo = p_nLineNo });
			return;
		}

		int a_nSp = p_Line.IndexOfAny(new char[] { ' ', '\t' });
		// Example: @wait 0.5 gives the name wait and the rest 0.5; @end gives the name end and an
		// empty rest.
		string a_Name = a_nSp < 0 ? p_Line.Substring(1) : p_Line.Substring(1, a_nSp - 1);
		string a_Rest = a_nSp < 0 ? string.Empty : p_Line.Substring(a_nSp + 1).Trim();
		eCmd a_Cmd;
		// JumpEndif is rejected because the parser inserts it itself. Case is ignored, so @Wait
		// and @WAIT both map to wait.
		if( !Enum.TryParse(a_Name, true, out a_Cmd) || a_Cmd == eCmd.JumpEndif )
		{
			TADebug.LogError( eTAG, "Unknown command " + a_Name + " at " + p_Name + ":" + p_nLineNo );
			return;
		}

		Command a_Command = new Command { m_Cmd = a_Cmd, m_ScriptLineNo = p_nLineNo };
		// Keeps the whole argument text unsplit, for example an @if expression.
		a_Command.m_Params["_exp_"] = a_Rest;
		foreach( Match m in c_ParamRegex.Matches(a_Rest) )
		{
			if( m.Groups[1].Success )
			{
				a_Command.m_Params[m.Groups[1].Value] = m.Groups[2].Value.Trim('"');
			}
			else if( a_Command.m_DefaultParam == null )
			{
				// Only the first bare token becomes the default and later bare tokens are dropped;
				// for example, @wait 0.5 1 keeps 0.5.
				a_Command.m_DefaultParam = m.Groups[3].Value.Trim('"');
			}
		}

		// 真の分岐の終わりから Endif へ飛ぶ
		if( a_Cmd == eCmd.Else || a_Cmd == eCmd.Elif )
		{
			// Inserted just before the Else or Elif command, so a branch that ran reaches this
			// jump instead of running on into the next branch.
			command.Add(new Command { m_Cmd = eCmd.JumpEndif, m_ScriptLineNo = p_nLineNo });
		}
		if( a_Cmd == eCmd.label )
		{
			// The key is the name parameter if given, otherwise the default parameter. The value
			// is the index this label command is about to take, and a repeated name keeps the last
			// label.
			jumpTable[a_Command.ParamString("name", a_Command.m_DefaultParam)] = command.Count;
		}
		command.Add(a_Command);
	}
}
