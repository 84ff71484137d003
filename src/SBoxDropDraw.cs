/*
 * Keeps a drag-and-drop panel's buttons and labels in step with the values it is given. Set swaps
 * the garden button background and the centre icon for garden or palace mode. Page_Set and
 * CatNum_Set store their counts and rewrite an "x/y" label. Start tags the two drop receivers with
 * the strings "garden" and "sell".
 */
using UnityEngine;

// ドラッグ＆ドロップ描画管理
public class SBoxDropDraw : MonoBehaviour {
	// 園 or 城
	public enum eMode { Garden, Palace };

	// インスペクター
	public UIButtonTween gardenButton;
	public UIButtonTween sellButton;

	public UIButtonTween prevButton;
	public UIButtonTween nextButton;
	public UILabel pageNumLabel;

	public UILabel catNumLabel;

	public UISprite gardenIcon;

	public TADropReceiver gardenDropReceiver;
	public TADropReceiver sellDropReceiver;

	public SelectFrameDraw gardenSelectFrameDraw;
	public SelectFrameDraw sellSelectFrameDraw;

	// データ
	private int m_nPageNo;
	private int m_nPageMax;

	private int m_nCatNum;
	private int m_nSlotNum;

	// ボタン画像
	static string[] c_GardenLeftButton = new string[]{"ui_icon_palace", "ui_icon_garden"};
	static string[] c_GardenCenterButton = new string[]{"ui_picture_garden", "ui_picture_palace"};


	public void Set(eMode p_Mode){
		// The enum value indexes both sprite arrays, so Garden (0) takes the first entry and
		// Palace (1) the second; a new mode needs an entry in each array.
		gardenButton.buttonBgSpSet(c_GardenLeftButton[(int)p_Mode]);
		gardenIcon.spriteName = c_GardenCenterButton[(int)p_Mode];
	}

	// 現在のページ番号設定
	public void Page_Set(int p_nCurrentPageNo, int p_nPageMax) {
		m_nPageNo = p_nCurrentPageNo;
		m_nPageMax = p_nPageMax;
		PageNo_Update();
	}

	// 現在のページ番号表示更新
	void PageNo_Update() {
		// The page number is zero-based and shown one-based, and the max is treated as the last
		// index: page 0 with max 2 shows "1/3".
		pageNumLabel.text = string.Format("{0}/{1}", m_nPageNo + 1, m_nPageMax + 1);
	}

	// スロット数表示設定
	public void CatNum_Set(int p_nCatNum, int p_nSlotNum) {
		m_nCatNum = p_nCatNum;
		m_nSlotNum = p_nSlotNum;

		CatNum_Update();
	}

	// スロット数表示更新
	void CatNum_Update() {
		// Counts are shown as given, without the +1 used for pages: 3 cats in 5 slots shows "3/5".
		catNumLabel.text = string.Format("{0}/{1}", m_nCatNum, m_nSlotNum);
	}

	// Use this for initialization
	void Start () {
		// These strings are what a drop handler can read from the TADropReceiver an item lands on,
		// to tell the garden target from the sell target.
		gardenDropReceiver.stringValue = "garden";
		sellDropReceiver.stringValue = "sell";
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
