/*
 * Shows a cat's image full size with its caption. The texture is loaded asynchronously, a tap on
 * the screen or the text toggles the caption area, and the texture is destroyed with the dialog.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 猫図鑑(ガチャで出たら反映されるはず)から、イメージ画像をフルスクリーン表示します
/// テキストは上に出る
/// </summary>
public class DialogCatDetailFull : Dialog
{
	public static string eTAG = "DialogCatDetailFull";

	public UITexture	catTex;
	public UIButtonTween textButton;
	public GameObject	textRoot;

	public UIDragScrollTouch screenTouch;	
	public UIDragScrollTouch textTouch;	
	
	public static DialogCatDetailFull Create(int p_nCatCharID, int p_nCatRank, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		string a_path = "Menu/DialogCatDetailFull";
		DialogCatDetailFull a = ResourceManager.PrefabLoadAndInstantiate<DialogCatDetailFull> (a_path);
		a.AttachParent (parent);
		a.gameObject.SetActive (false);
		a.Init (p_nCatCharID, p_nCatRank, del);
		return a;
	}
	
	public void Init(int p_nCatCharID, int p_nCatRank, Dialog.onDialogButtonDidPush p_Del)
	{
		del = p_Del;

		//画像セット
		CharTable.Data a_catInfo = def.instance.catTable.tableList [p_nCatCharID];
		this.messageLabel.text = def.Keyword_Conv(a_catInfo.TextCaption);

		// The texture arrives later through this callback; OnDestroy destroys whatever texture is
		// set at that point.
		HotdogResourceManager.CatImage_LoadAsync(p_nCatCharID, p_nCatRank, false, (tex) =>
		{
			this.catTex.mainTexture = tex;
			this.catTex.MakePixelPerfect();
		});


		//スクロールタッチ
		textTouch.onClick  = onClick;
		// Both touch areas share one handler, and each tap flips whether textRoot is active.
		screenTouch.onClick  = onClick;
	}

	void onClick( GameObject p_Sender )
	{
		textRoot.SetActive( !textRoot.activeSelf );
	}

	void OnDestroy()
	{
		//テクスチャUnloadで良いだろうか
		if (this.catTex != null && this.catTex.mainTexture != null)
		{
			GameObject.Destroy(this.catTex.mainTexture);
			this.catTex.mainTexture = null;
		}
	}

	// Use this for initialization
	IEnumerator Start ()
	{
		//1フレ待たないとメッセージサイズ取れんぞ
		yield return 0;
		//逆にメッセージ下に来て2フレかかっている？
		yield return 0;

		// After two frames the label's laid-out size is available, and its BoxCollider is fitted
		// to that size and centre.
		BoxCollider a_BC = this.messageLabel.GetComponent<BoxCollider>();
		a_BC.size = this.messageLabel.localSize;
		a_BC.center = this.messageLabel.localCenter;

		//プレハブの初期化が終わるまで動かないでね
		while(!m_bOpened)
		{
			yield return 0;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

}
