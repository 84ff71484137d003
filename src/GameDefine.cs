// ゲーム定義
public class GameDefine {
	// マップ番号
	public enum MapType {
		Normal = 1,		// メインストーリー
	}
}
