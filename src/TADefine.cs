// 共通定義
public class TADefine {
	// TADebug.GUIDrawDelegateAppend の表示レベル
	public class eGUIDepth {
		public const int Debug = 1;
	}

	public enum Error {
	}
}
