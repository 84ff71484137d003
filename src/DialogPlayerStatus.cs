/*
 * Shows the player's status in a dialog. The static isEnable tracks whether the dialog is up: Init
 * raises it and onClosed lowers it. Init also places a new status draw under the root.
 */
using UnityEngine;

/// <summary>
/// プレイヤーステータス（ヘッダーのステータスボタンから）
/// </summary>
public class DialogPlayerStatus : Dialog
{
	public static bool isEnable = false;		//!< 表示中（閉じる側で下ろす）
	public static bool touchDisable = false;	//!< ステータスボタン無効

	public GameObject playerStatusDrawRoot;
	public PlayerStatusDraw prefPlayerStatusDraw;

	public static DialogPlayerStatus Create(Transform parent, onDialogButtonDidPush del)
	{
		DialogPlayerStatus newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogPlayerStatus>("Menu/DialogPlayerStatus");
		newDialog.AttachParent(parent);
		newDialog.gameObject.SetActive(false);

		newDialog.Init(del);
		return newDialog;
	}

	public void Init(onDialogButtonDidPush p_Del)
	{
		Init();
		del = p_Del;
		// Raised by Init and lowered only in onClosed, so a dialog that is created but never
		// closed leaves it set.
		isEnable = true;

		PlayerStatusDraw a_Draw = Object.Instantiate(prefPlayerStatusDraw);
		a_Draw.Init(PlayerStatusDraw.eKind.InSBox);
		GameUtils.AttachChild(playerStatusDrawRoot, a_Draw.gameObject);
		// The status draw's depth is shifted by 4.
		TANGUIUtil.DepthOffset(a_Draw.gameObject, 4);
	}

	public override void onClosed()
	{
		// Lowered before the base close runs.
		isEnable = false;
		base.onClosed();
	}
}
