/*
 * Shows a cat's detail view and passes its buttons on to the caller. Init chooses which buttons
 * are visible from the info type and the return flag, then builds a CatDetailDraw for the cat. The
 * sell, list and mix handlers each forward the pressed button's stringValue to m_Del. Start blocks
 * input until the dialog has finished opening.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogKakeraDetail : Dialog {

    NCat m_NCat  = null;

    public enum eInfoType {
        SBOX,
        GACHA,
    };
    bool m_bError = false;

    CatDetailDraw m_CatDetailDraw = null;
    public GameObject catDetailRoot;
    public CatDetailDraw prefCatDetailDraw;

    public static string eTAG = "DialogKakeraDetail";

	void OnDestroy()
    {
	}

    public static DialogKakeraDetail Create( eInfoType p_Type, NCat p_NCat, bool p_bEnableRet, Transform parent, onDialogButtonDidPush del )
    {
        DialogKakeraDetail dialog;
		string prefabName = "Menu/" + "DialogKakeraDetail";
		
        dialog = ResourceManager.PrefabLoadAndInstantiate<DialogKakeraDetail>(prefabName);
		
		dialog.AttachParent (parent);
		dialog.gameObject.SetActive (false);
        dialog.Init( p_Type, p_NCat, p_bEnableRet, del);

        return dialog;
    }

    public void Init(eInfoType p_Type, NCat p_NCat, bool p_bEnableRet, onDialogButtonDidPush p_Del)
    {
        m_NCat = p_NCat;
        CharTable.Data  a_CharData = def.instance.catTable.tableList[ p_NCat.charID ];
        // SBOX leaves the buttons as the prefab sets them. GACHA hides buttons 0 and 2 and gives
        // button 1 a new label sprite.
        switch( p_Type ){
        case eInfoType.SBOX:    
            break;
        case eInfoType.GACHA:
            buttons[0].gameObject.SetActive( false );       // 売却
            buttons[2].gameObject.SetActive( false );       // 合成
            buttons[1].buttonLabelSpSet( "ui_button_tx024", true );      // 一覧へ
            break;
        }
        del         = p_Del;
        m_bError    = false;

        // Exactly one of buttons 3 and 4 is hidden: button 4 when returning is disabled, and
        // button 3 when it is enabled.
        if( p_bEnableRet == false ){
            buttons[4].gameObject.SetActive( false );
        }else{
            buttons[3].gameObject.SetActive( false );
        }

        m_CatDetailDraw = Instantiate<CatDetailDraw>( prefCatDetailDraw );
		m_CatDetailDraw.Init( p_NCat, -1, -1,false );
		GameUtils.AttachChild( catDetailRoot, m_CatDetailDraw.gameObject );
    }

    /// <summary>
    /// All three handlers pass the button's stringValue as the tag, so the caller tells the buttons
    /// apart by that value.
    /// </summary>
    public void onSellButtonDidPush(UIButtonTween p_Sender)
    {
        m_Del(this , p_Sender.stringValue );
    }
    public void onListButtonDidPush(UIButtonTween p_Sender)
    {
        m_Del( this, p_Sender.stringValue );
    }
    public void onMixButtonDidPush(UIButtonTween p_Sender)
    {
        m_Del( this, p_Sender.stringValue );
    }

    IEnumerator Start()
    {
        // Input stays disabled from the first frame until m_bOpened is set.
        InputDisable( true );
        while( m_bOpened == false ){
            yield return 0;
        }
        InputDisable( false );
    }
    void Update()
    {
    }
}
