/*
 * Loads the cat-select dialog prefab, inactive, stores the given NCat and button callback, and
 * repositions its content grid when it starts.
 */
using UnityEngine;

public class DialogSBoxCatSelect : Dialog {
	public NCat nCat;

	static public DialogSBoxCatSelect Create( NCat p_NCat,Transform parent, onDialogButtonDidPush del ) {
	
		 DialogSBoxCatSelect dialog;
		string path		= "Menu/DialogSBoxCatSelect";
		dialog			= ResourceManager.PrefabLoadAndInstantiate<DialogSBoxCatSelect>( path );
		dialog.AttachParent( parent );
		dialog.gameObject.SetActive( false );
		dialog.Init( p_NCat, del );
	
	return dialog;
}

	public void Init( NCat p_NCat, onDialogButtonDidPush p_Del ) {
		del = p_Del;
		nCat = p_NCat;
		
	}
	
	void Start (  ) {
		contentGrid.Reposition();
	}	
	
	void Update () {
	}
}
