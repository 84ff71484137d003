/****************************************************/
/* 会戦リーチ画面により付与されるカードクラス
 * ホームに存在している
 */
/****************************************************/
using UnityEngine;

public class RevivalCard : MonoBehaviour {

	//変数宣言
	static string eTAG = "RevivalCard";

	public UILabel countLabel;

	//カードオブジェクトを作る
	public static RevivalCard Create() {
		// Builds a bare GameObject holding only this component; countLabel is not assigned here.
		GameObject obj = new GameObject();
		RevivalCard RevivalCard = obj.AddComponent<RevivalCard>();
		return (RevivalCard);
	}

	public void Init(){
		CountUpdate();
	}

	//カードの数を更新する
	public void CountUpdate() {
		TADebug.Log(eTAG, "countUpdate card:"+GameInfo.instance.revivalCard);
		// A positive card count shows the object and writes the count into countLabel; a count of
		// exactly 0 hides the whole object; a negative count changes nothing.
		if (GameInfo.instance.revivalCard > 0){
			this.gameObject.SetActive(true);
			countLabel.gameObject.SetActive(true);
			countLabel.text = GameInfo.instance.revivalCard.ToString();
		}else if(GameInfo.instance.revivalCard == 0){
			this.gameObject.SetActive(false);
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
