// スクリプトの共通定義
public class TAScriptSingleton {
	// スクリプトコマンドのコールバックに返すコード
	public class ERROR_CODE {
		/// <summary>
		/// The only code defined here, meaning no error.
		/// </summary>
		public const int NONE = 0;
	}
}
