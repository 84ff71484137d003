using UnityEngine;

/// <summary>
/// ガチャ確認ダイアログ
/// </summary>
public class DialogGachaConfirm : Dialog
{
	public UILabel message0L;

	public UISprite icon;

	public UILabel message0R;

	public UILabel message1;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="p_GachaName"></param>
	/// <param name="a_PayType"></param>
	/// <param name="p_nNum"></param>
	/// <param name="p_IconName"></param>
	/// <param name="parent"></param>
	/// <param name="del"></param>
	/// <returns></returns>
	public static DialogGachaConfirm Create(string p_GachaName, string a_PayType, string p_nNum, string p_IconName, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		// Instantiated hidden, like DialogGacha, until Open is called.
		DialogGachaConfirm dialogGachaConfirm = ResourceManager.PrefabLoadAndInstantiate<DialogGachaConfirm>("Menu/DialogGachaConfirm");
		dialogGachaConfirm.AttachParent(parent);
		dialogGachaConfirm.gameObject.SetActive(false);
		dialogGachaConfirm.Init(p_GachaName, a_PayType, p_nNum, p_IconName, del);
		return dialogGachaConfirm;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="p_GachaName"></param>
	/// <param name="a_PayType"></param>
	/// <param name="p_nNum"></param>
	/// <param name="p_IconName"></param>
	/// <param name="p_Del"></param>
	private void Init(string p_GachaName, string a_PayType, string p_nNum, string p_IconName, Dialog.onDialogButtonDidPush p_Del)
	{
		m_Del = p_Del;
		// For any cost other than FREE, the pay name, icon and amount are filled in and the
		// paid-draw message is used.
		if (a_PayType != "FREE")
		{
			message0L.text = a_PayType;
			icon.spriteName = p_IconName;
			message0R.text = p_nNum;
			message1.text = string.Format(Localization.Get("dialog_gacha_confirm"), p_GachaName);
		}
		else
		{
			// For a FREE draw the cost widgets are hidden, not just emptied, and the free-draw
			// message is shown instead.
			message0L.enabled = false;
			message0R.enabled = false;
			icon.enabled = false;
			message1.text = string.Format(Localization.Get("dialog_free_gacha_confirm"), p_GachaName);
		}
	}

	/// <summary>
	/// 最初に呼ばれる
	/// </summary>
	private void Start()
	{
	}

	/// <summary>
	/// 毎フレーム呼ばれる
	/// </summary>
	private void Update()
	{
	}
}
