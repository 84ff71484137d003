/*
 * Shows the soul-box kakera list and levels up the cats the player selects. Init builds a
 * KakeraListDraw and sets a flag so that LateUpdate fixes the child panel order once. A cat that
 * can level up is leveled through Cat_LevelUp and the game is saved. A kakera cat then plays the
 * mix effect and a get-cat dialog; any other cat shows a level-up dialog. Both paths refresh the
 * row and report the cat through m_onCatInfoChanged. A cat that cannot level up opens a view-only
 * detail dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogKakeraList : Dialog {

    public UIWidget kakeraListRoot;
    public GameObject retButtonRoot;

    public KakeraListDraw prefKakeraListDraw;
    public GameObject prefMixEffect;
    public CatIconDraw prefCatIconDraw;

    KakeraListDraw m_KakeraListDraw = null;
    public KakeraListDraw kakeraListDraw { get { return m_KakeraListDraw; } }

    public static string eTAG = "DialogKakeraList";

    public System.Action<Dialog> onTutoMixEffectEnd;

    bool m_bResetPanelOrder = false;
    System.Action<NCat> m_onCatInfoChanged;

    public static DialogKakeraList Create( NMyInfo p_MyInfo, bool p_bEnableReturn, Transform parent, onDialogButtonDidPush del, System.Action<NCat> p_onCatInfoChanged )
    {
        DialogKakeraList  dialog;
		string  prefabName  = "Menu/DialogKakeraList";

        dialog = ResourceManager.PrefabLoadAndInstantiate<DialogKakeraList>(prefabName);
		dialog.AttachParent( parent );
		dialog.gameObject.SetActive( false );
        dialog.Init( p_MyInfo, p_bEnableReturn, del, p_onCatInfoChanged );

        return dialog;
    }

    public void Init( NMyInfo p_MyInfo, bool p_bEnableReturn, onDialogButtonDidPush p_Del, System.Action<NCat> p_onCatInfoChanged )
    {
        Init();
        del = p_Del;
        m_onCatInfoChanged = p_onCatInfoChanged;

        if( !p_bEnableReturn ){
            retButtonRoot.SetActive( false );
        }

        m_KakeraListDraw = Instantiate<KakeraListDraw>( prefKakeraListDraw );
        m_KakeraListDraw.Init(
			KakeraListDraw.eKind.SoulBox, p_MyInfo,
			kakeraListRoot,
			onButtonDidPush,
			onKakeraDidSelect
        );
		GameUtils.AttachChild( kakeraListRoot.gameObject, m_KakeraListDraw.gameObject );
        // Handled in LateUpdate rather than here.
        m_bResetPanelOrder = true;
    }

    void onButtonDidPush( string p_Tag )
    {
        m_Del( this, p_Tag );
    }

    void onKakeraDidSelect( KakeraListDrawItemL p_Sender, NCat p_NCat )
    {
        if( p_NCat.canLevelUp ){
            // ﾚﾍﾞﾙｱｯﾌﾟ可能
            bool    a_bKakera = p_NCat.isKakera;
            int     a_nFromEXP = p_NCat.exp;
            int     a_nFromEXPNext = p_NCat.expMax;
            int     a_nFromLevel = p_NCat.level;

            int     a_nLevelUpCount = GameInfo.instance.myInfo.Cat_LevelUp( p_NCat );
            // Saves right after the level-up, before any dialog or effect is shown.
            GameInfo.Save( false );

            SoundHelper.instance.SePlay( SoundHelper.eNo.jin_levelup );

            string  a_sCatName  = def.instance.catTable.tableList[ p_NCat.charID ].DispName;
            if( a_bKakera ){
                // The kakera path calls onTutoMixEffectEnd each time it runs and does not clear
                // it.
                MixEffect_Start( p_NCat, delegate() {
                    p_Sender.ReInitForCat();
                    if( m_onCatInfoChanged != null ) m_onCatInfoChanged( p_NCat );
                    if( onTutoMixEffectEnd != null ){
                        onTutoMixEffectEnd( this );
                    }
				});

            }else{
                    // 上がったあとのﾚﾍﾞﾙ
                    int     a_nToLevel = p_NCat.level;
                    // "current" fields hold the values before the level-up, and "next" fields are
                    // read from p_NCat after it.
                    GameInfo.stBattleResult.stLevelUp levelUpInfo = new GameInfo.stBattleResult.stLevelUp();
                            levelUpInfo.NCat         = p_NCat;
                            levelUpInfo.levelUpCount = a_nLevelUpCount;
                            levelUpInfo.currentLevel = a_nFromLevel;
                            levelUpInfo.currentExp   = a_nFromEXP;
                            levelUpInfo.currentMaxExp= a_nFromEXPNext;
                            levelUpInfo.nextLevel    = a_nToLevel;
                            levelUpInfo.nextExp      = p_NCat.exp;
                            levelUpInfo.nextMaxExp   = p_NCat.expMax;
                            levelUpInfo.sp           = 0;

                    DialogCatLevelUp a_Dialog = DialogCatLevelUp.Create( levelUpInfo, null, delegate( Dialog dialog, string buttonIndex ) {
                            dialog.Close(true, delegate(Dialog dialog_){
                                p_Sender.ReInitForCat();
                                if( m_onCatInfoChanged != null ) m_onCatInfoChanged( p_NCat );
                                // The row refresh, cat-changed notice, badge update and
                                // achievement checks run only after the level-up dialog has fully
                                // closed.
                                BadgeClear();
                                HotdogUtils.instance.EventBonbonAchievement_Check();
                                HotdogUtils.instance.EventHellAchievement_Check();
                            });
                    });
                    a_Dialog.Open();
            }

        }else{
            // ﾚﾍﾞﾙｱｯﾌﾟ出来ない(= 鑑賞モード)
            DialogCatDetail a_Dialog = DialogCatDetail.Create(
				DialogCatDetail.eInfoType.BOXCat, p_NCat, true, null,
				delegate( Dialog dialog, string btag )
				{
					dialog.Close();
				}
			);
            a_Dialog.Open();
        }
    }
    void BadgeClear()
    {
        // ﾊﾞｯｼﾞｸﾘｱ
        CommonUI.instance.footer.buttons[ "box" ].BroadcastMessage("BadgeUpdate", SendMessageOptions.DontRequireReceiver);
    }

    //---------------------------------------------------------------------------
    // ﾐｯｸｽｴﾌｪｸﾄｽﾀｰﾄ
    //---------------------------------------------------------------------------
    public void MixEffect_Start( NCat p_NCat, System.Action p_Callback )
	{
        StartCoroutine( MixEffect_Exec(p_NCat,p_Callback) );
    }
    //---------------------------------------------------------------------------
    // ﾐｯｸｽｴﾌｪｸﾄ
    //---------------------------------------------------------------------------
    IEnumerator MixEffect_Exec( NCat p_NCat, System.Action p_Callback )
    {
        // ﾊｲﾃｨ
        CharTable.Data  a_CharData  = def.instance.catTable.tableList[ p_NCat.charID ];
        string          a_Name      = a_CharData.DispName;
        string          a_Serif     = a_CharData.TextGetCat;

        // 操作禁止
        TouchDisable.isDisable = true;

        // 見えなくしておく
        panel.alpha = 0.0f;
        // The header and footer are hidden during the effect and reopened at the end.
        CommonUI.instance.header.Close( false );
        CommonUI.instance.footer.Close( false );
        
        // ｴﾌｪｸﾄ再生
        FxDraw  a_FX = FxDraw.Create( prefMixEffect, PanelManager.instance.alignmanHigh.alignCenter.transform, new Vector3( 0, 0, 0 ), 24 );
        Transform   a_Obj1  = GameUtils.FindChildRecursive( a_FX.transform, "Null_01" );
        Transform   a_Obj2  = GameUtils.FindChildRecursive( a_FX.transform, "Null_02" );

        CatIconDraw  a_IconDraw  = Instantiate<CatIconDraw>( prefCatIconDraw );
        a_IconDraw.Set( p_NCat.charID, p_NCat.charRank, 0, true );
		GameUtils.AttachChild( a_Obj1.gameObject, a_IconDraw.gameObject );

        GameObject a_FullImage = new GameObject();
        UITexture  a_FullTex   = a_FullImage.AddComponent<UITexture>();
		GameUtils.AttachChild( a_Obj2.gameObject, a_FullImage );

        // The texture loads asynchronously and may arrive at any time during the wait. It is sized
        // only when it is non-null.
        HotdogResourceManager.CatImageTrim_LoadAsync( p_NCat.charID, p_NCat.charRank, p_NCat.isKakera, delegate(Texture2D tex, Rect trim) {         // 強くなるのでｶｯﾄ済ﾃｸｽﾁｬ
            a_FullTex.mainTexture = tex;
            if ( tex != null ){
                a_FullTex.MakePixelPerfect();
                a_FullTex.MarkAsChanged();
            }
		});

        

        // 一定時間待ち
        yield return new WaitForSeconds(8.0f);
        TouchDisable.isDisable = false;

        // ｷｬﾗｶｰﾄﾞ生成
        bool    a_bKeepDisableAll = UIButtonTween.disableAll;
        UIButtonTween.disableAll = false;       // [MSGﾎﾞｯｸｽ表示時など、一時的にｱﾆﾒｰｼｮﾝｴﾌｪｸﾄが無効になることがある] 気をつけましょう!! 万が一無効になっていた場合はｱｯﾌﾟさせる

        // The coroutine stays here until the get-cat dialog has closed and cleared a_bWait.
        bool a_bWait = true;
        DialogIconMessage a_Dialog = DialogIconMessage.CreateForCatGet(p_NCat.charID, p_NCat.charRank,p_NCat.sp,p_NCat.isKakera,a_Name,a_Serif,null, delegate(Dialog dialog, string btag) {
		        dialog.Close(true, delegate(Dialog dialog_){
                    BadgeClear();
                    a_bWait = false;
                });
        });
        a_Dialog.Open();
        while( a_bWait ){
            yield return 0;
        }

        // ｴﾌｪｸﾄ終了
        GameObject.Destroy( a_FX.gameObject );
        UIButtonTween.disableAll = a_bKeepDisableAll;          // ﾌﾗｸﾞを戻す

        // 見えるように
        panel.alpha = 1.0f;
        CommonUI.instance.header.Open( false );
        CommonUI.instance.footer.Open( false, false );

        // 完了を通知
        p_Callback();
    }

    IEnumerator Start()
    {
        base.Start();         // 停止させるためにHotdogDialog側で追加
        yield return 0;
    }

    void Update() {
    }

    void LateUpdate ()
    {
        // Runs once after Init sets the flag. Each child panel's depth is raised by this panel's
        // depth, and its sorting order is copied; a child at depth 2 under a panel at depth 10
        // moves to 12.
        if( m_bResetPanelOrder ){
            UIPanel     a_MyPanel   = GetComponent<UIPanel>();
            UIPanel[]   a_Panels    = GetComponentsInChildren<UIPanel>();
            foreach( var a_Panel in a_Panels ){
                if( a_Panel == a_MyPanel ) continue;
                a_Panel.depth         += a_MyPanel.depth;
                a_Panel.sortingOrder   = a_MyPanel.sortingOrder;
            }
            m_bResetPanelOrder = false;
        }
    }
}
