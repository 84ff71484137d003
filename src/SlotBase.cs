using UnityEngine;

public class SlotBase : MonoBehaviour {
	//スキル加算に利用
	const float c_fAddInterval_Def = 0.001f ;
	const float c_fAddTimeMax      = 0.5f ;
	/// <summary>
	/// The value is 499.
	/// </summary>
	const int   c_nAddMax          = 500 - 1 ;

	//static
	static string eTAG	= "SlotBase";

	//Inspectorからの参照用
	public Transform	pivot;
	public UILabel		label;
	public UILabel		labelCoinNum;
	public UILabel		labelExpNum;
	public UIButtonTween  pauseButton ;	//ポーズ＋名前表示を行う

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//経験値の増加（増加した変更点の演出つき）
	public void Exp_Add(int p_nExp, bool p_bAnim = false)
	{
		TADebug.Log(eTAG, "add_exp:" + p_nExp);

		if (p_bAnim) {
			//演出する場合
		}
		else {
			//一瞬で
			int		nNum;
			int.TryParse(this.labelExpNum.text, out nNum);	// 小計の無いバトル (デバッグのバトルセット) ではラベルが設定されない: 0 から
			nNum			+= p_nExp;
			this.labelExpNum.text = nNum.ToString();
		}
	}

	//コインの増加（増加した変更点の演出なし。ただしあとで演出つくるかも）
	public void Coin_Add(int p_nCoin, bool p_bAnim = false)
	{
		if (p_bAnim) {
			//演出する場合
		}
		else {
			//一瞬で
			this.labelCoinNum.text = p_nCoin.ToString();
		}
	}


	//# 初期化
	public void Init()
	{
		label.text = string.Empty ;
	}
}
