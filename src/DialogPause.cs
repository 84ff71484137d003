/*
 * Loads the pause dialog, attaches it under the parent and keeps it hidden until it is opened,
 * storing the button delegate.
 */
using UnityEngine;

/// <summary>
/// バトルのポーズ（yes:続ける、no:撤退、close:閉じる）
/// </summary>
public class DialogPause : Dialog
{
	public static DialogPause Create(Transform parent, onDialogButtonDidPush del)
	{
		DialogPause newDialog = ResourceManager.PrefabLoadAndInstantiate<DialogPause>("Menu/DialogPause");
		newDialog.AttachParent(parent);
		newDialog.gameObject.SetActive(false);

		newDialog.Init();
		newDialog.del = del;
		return newDialog;
	}
}
