// テキスト中のキーワード置換（def.Keyword_Conv と同じ処理）
public static class KeywordManager {
	/// <summary>
	/// Passes the string straight to def.Keyword_Conv and returns that call's result.
	/// </summary>
	public static string Conv(string p_Str)
	{
		return def.Keyword_Conv(p_Str);
	}
}
