/*
 * Shows the outcome of a battle as a dialog. Create instantiates the prefab and keeps it inactive
 * while Init stores the result type, result data and callback, so Start reads them only after
 * activation. Start picks the title sprite and the visible button groups for Clear, Continue or
 * the remaining give-up case. It fills the item container with treasure-box icons on staggered
 * delays, totals event points, and fills the grid of levelled-up cats. It then waits until the
 * dialog reports opened before touch input is re-enabled. Clicks on icons come back by method name
 * to onItemButtonDidPush and onCatButtonDidPush, which open detail dialogs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトルの結果
/// </summary>
public class DialogBattleResult : Dialog
{
	[SerializeField] public TANGUIScrollContainer itemContainer;
	[SerializeField] public UISprite titleSp;
	[SerializeField] public GameObject conquestRoot;
	[SerializeField] public GameObject continueRoot;
	[SerializeField] public GameObject continueCardRoot;
	[SerializeField] public GameObject giveupRoot;

	[SerializeField] public GameObject itemRoot;
	[SerializeField] public GameObject expcoinRoot;
	[SerializeField] public UILabel expLabel;
	[SerializeField] public UILabel coinLabel;

	[SerializeField] public GameObject catRoot;
	[SerializeField] public UIGrid catContainer;
	[SerializeField] public UILabel continueDiaLabel0;
	[SerializeField] public UILabel continueDiaLabel1;
	[SerializeField] public GameObject clearButtonRoot;
	[SerializeField] public GameObject continueButtonRoot;
	[SerializeField] public GameObject giveupButtonRoot;



	[SerializeField] public GameObject prefConquest;
	[SerializeField] public ItemIconDraw prefItemIcon;
	[SerializeField] public CatIconDraw prefCatIconDraw;
	[SerializeField] public CatInfoDraw prefCatIcon;
	[SerializeField] public UILabel eventPointLabel;

	/// <summary>
	/// Written by Init and read by Start; Start uses them to build every part of the dialog.
	/// </summary>
	private GameInfo.eBattleResultType	m_Type;
	private GameInfo.stBattleResult		m_Result;

	public static string eTAG = "DialogBattleResult";

	/// <summary>
	/// 生成
	/// </summary>
	public static DialogBattleResult Create( GameInfo.eBattleResultType p_Type, GameInfo.stBattleResult p_Result, Transform parent, Dialog.onDialogButtonDidPush del)
	{
		DialogBattleResult dialog = ResourceManager.PrefabLoadAndInstantiate<DialogBattleResult>("Game/DialogBattleResult");
		dialog.AttachParent( parent);
		// Deactivated before Init so that Unity does not run Start until m_Type and m_Result hold
		// real values.
		dialog.gameObject.SetActive( false);
		dialog.Init( p_Type, p_Result, del);
		return dialog;
	}

	public void Init( GameInfo.eBattleResultType p_Type, GameInfo.stBattleResult p_Result, onDialogButtonDidPush p_Del)
	{
		m_Del = p_Del;
		m_Type = p_Type;
		m_Result = p_Result;
	}


	private void onItemButtonDidPush( UIButtonTween p_Sender)
	{
		// The tag string is the one given to onClickEventSet in Start: "item" buttons carry the
		// item ID in intValue, and "kakera" buttons carry an NCat in objValue.
		if( p_Sender.stringValue == "item")
		{
			int itemID = p_Sender.intValue;
		
			DialogItemDetail dialog = DialogItemDetail.Create( DialogItemDetail.eButtonType.INFO, itemID, null,
			(dialog_,tag)=>{
				// The close callback is empty, so closing the detail dialog leaves this result
				// dialog as it is.
				dialog_.Close( true,(dialog__)=>{
				});
			});
			dialog.Open();
		}
		else if( p_Sender.stringValue == "kakera")
		{
			NCat ncat = (NCat)p_Sender.objValue;
			DialogKakeraDetail dialog = DialogKakeraDetail.Create( DialogKakeraDetail.eInfoType.GACHA, ncat, true, null,
			(dialog_,btag)=>{
				dialog_.Close(true,(dialog__)=>{
				});
			});
			dialog.Open();
		}
	}

	private void onCatButtonDidPush( UIButtonTween p_Sender)
	{
		int catID = p_Sender.intValue;
		TADebug.Log( eTAG, "onCatButtonDidPush " + catID);
		// objValue is assigned in Start before the click handler is wired, so it holds the
		// levelled-up NCat for this icon.
		NCat ncat = (NCat)p_Sender.objValue;
		DialogCatDetail dialog = DialogCatDetail.Create( DialogCatDetail.eInfoType.ResultCat, ncat, true, null, 
		(dialog_,btag)=>{
			dialog_.Close();
		});
		dialog.Open();
    }

    void OnDestroy()
    {
    }
	private IEnumerator Start()
	{
		base.Start();

		// Touch stays disabled for the whole build and is enabled again only at the end of each
		// branch below, after the dialog has opened.
		TouchDisable.isDisable = true;
		// On Clear all three button groups start hidden; clearButtonRoot is shown later, after the
		// experience update has started.
		if( m_Type == GameInfo.eBattleResultType.Clear)
		{
			titleSp.spriteName = "ui_plate_tx025";
			titleSp.MakePixelPerfect();
			this.clearButtonRoot.SetActive( false);
			this.continueButtonRoot.SetActive( false);
			this.giveupButtonRoot.SetActive( false);
			FxDraw fx = FxDraw.Create( this.prefConquest, conquestRoot.transform, Vector3.zero, 24);
			TANGUIUtil.DepthOffset( fx.gameObject, 12);
			this.continueRoot.SetActive( false);
			this.giveupRoot.SetActive( false);
			this.continueCardRoot.SetActive( false);
		}
		else
		{
			if( m_Type == GameInfo.eBattleResultType.Continue)
			{
				giveupRoot.SetActive( false);
			
				// Owning a revival card switches both the continue panel (continueCardRoot instead
				// of continueRoot) and the button (btn_3 instead of btn_0).
				if( GameInfo.instance.HaveRevivalCard){
					continueRoot.SetActive( false);
					continueCardRoot.SetActive(true);
				}else{
					continueRoot.SetActive( true);
					continueCardRoot.SetActive(false);
				}
				titleSp.spriteName = "ui_plate_tx028";
				continueButtonRoot.SetActive( true);
				if( GameInfo.instance.HaveRevivalCard){
					continueButtonRoot.transform.FindChild( "btn_0").gameObject.SetActive( false);
					continueButtonRoot.transform.FindChild( "btn_3").gameObject.SetActive( true);
				}else{
					continueButtonRoot.transform.FindChild( "btn_0").gameObject.SetActive( true);
					continueButtonRoot.transform.FindChild( "btn_3").gameObject.SetActive( false);
				}
				clearButtonRoot.SetActive( false);
				giveupButtonRoot.SetActive( false);
				catRoot.gameObject.SetActive( false);
			}
			else
			{
				// Any type other than Clear or Continue falls into the give-up layout.
				giveupRoot.SetActive( true);
				continueRoot.SetActive( false);
				continueCardRoot.SetActive(false);
				titleSp.spriteName = "ui_plate_tx029";
				clearButtonRoot.SetActive( false);
				continueButtonRoot.SetActive( false);
				giveupButtonRoot.SetActive( true);
				catRoot.gameObject.SetActive( false);
			}
			titleSp.MakePixelPerfect();
		}

		// Each icon opens 0.2 s after the previous one, starting at 2.0 s: the third entry gets
		// 2.4 s.
		float changeDelay = 2.0f;
		itemContainer.Clear();
		int c_EventPointItemID = 235;
		int eventAllPoint = 0;
		List<Transform> itemList = new List< Transform>();
		int index = 0;
		foreach( int itemID in m_Result.itemIDList)
		{
			// itemValueList is read by the same index as itemIDList, so the two lists must be the
			// same length or longer for values.
			int itemValue = m_Result.itemValueList[ index];
			// IDs under 10000 are plain items, and all other IDs encode a cat.
			if( itemID < 10000 )
			{
				ItemIconDraw draw = Instantiate( prefItemIcon);
				draw.button.onClickEventSet( this, "onItemButtonDidPush", "item", itemID);
				TANGUIUtil.DepthOffset( draw.gameObject, 8);
				// Only on Clear is this item shown with a point count. The count is taken from
				// currentEventPoints at the same index as the item and is 0 if that list is null
				// or too short. Such icons go in through AddPos instead of Add.
				if( itemID == c_EventPointItemID && m_Type == GameInfo.eBattleResultType.Clear){
					int pointNum = 0;
					if(GameInfo.instance.currentEventPoints != null && index < GameInfo.instance.currentEventPoints.Count){
						pointNum = GameInfo.instance.currentEventPoints[ index];
						eventAllPoint += pointNum;
					}
					draw.InitAsTreasureBox( itemID, pointNum, changeDelay);
					itemContainer.AddPos( draw.gameObject);
				}else{
					draw.InitAsTreasureBox( itemID, 1, changeDelay);
					itemContainer.Add( draw.gameObject);
				}

				itemList.Add( draw.transform);
			}
			else
			{
				// For example, 10023 gives cat 23, and the entry's value becomes the sp passed to
				// CreateNCatKakera.
				int catID = itemID % 10000;
				int sp		= itemValue;
				NCat newCat = GameInfo.instance.myInfo.CreateNCatKakera( catID, sp);
				CatIconDraw draw = Instantiate( prefCatIconDraw);
				draw.SetAsTreasureBox( newCat.charID, newCat.charRank, newCat.sp, newCat.isKakera, changeDelay);
				draw.button.onClickEventSet( this, "onItemButtonDidPush", "kakera", newCat);
				TANGUIUtil.DepthOffset( draw.gameObject, 8);
				itemContainer.Add( draw.gameObject);
				// The cat icon is scaled to 0.67 so it sits among the item icons.
				draw.transform.localScale = new Vector3( 0.67f, 0.67f, 1.0f);
				itemList.Add( draw.transform);
			}
			changeDelay += 0.2f;
			index++;
		}
		itemContainer.Reposition();

		// The label is shown only when at least one point was added. The item row then moves up 30
		// units to make room.
		if( eventAllPoint > 0){
			eventPointLabel.gameObject.SetActive( true);
			string pointName = string.Format( Localization.Get("event_point_name_" + GameInfo.instance.currentEventDataNo));
			eventPointLabel.text = string.Format( Localization.Get("event_point_get"), pointName, eventAllPoint);
			itemContainer.transform.localPosition += new Vector3( 0f, 30f, 0f);
		}else{
			eventPointLabel.gameObject.SetActive( false);
		}

		// Experience and coins come straight from the result data, with no animation.
		expLabel.text = m_Result.exp.ToString();
		coinLabel.text = m_Result.coin.ToString();

		// キャラクターちゃん
		List<CatInfoDraw> drawList = new List< CatInfoDraw>();
		index = 0;
		// The grid is cleared first, so repeated builds do not stack icons.
		TANGUIUtil.Container_Clear( catContainer, true);
		if( m_Result.levelUpCats != null){
		foreach( GameInfo.stBattleResult.stLevelUp levelupCat in m_Result.levelUpCats){
			NCat levelupNCat = levelupCat.NCat;
			int catID = levelupNCat.charID;
			int catRank = levelupNCat.charRank;
			CatInfoDraw draw = Instantiate( prefCatIcon);
			drawList.Add( draw);
			draw.InitForResult( levelupNCat, index, levelupCat);
			// objValue is set so that onCatButtonDidPush can read the NCat back from the button.
			draw.button.objValue = levelupNCat;
			draw.button.onClickEventSet( this, "onCatButtonDidPush", "cat", catID);
			TANGUIUtil.DepthOffset( draw.gameObject, 8);
			TANGUIUtil.Container_Add( catContainer, draw.gameObject);
			index++;
		}
		}

		TANGUIUtil.Container_Reposition( catContainer, null);

		// Waits one frame at a time until m_bOpened is true, so the steps below run only on an
		// opened dialog.
		while( !m_bOpened)
		{
			yield return 0;
		}

		if( m_Type == GameInfo.eBattleResultType.Clear)
		{
			int a_nWaitNum = 0;
			// After 1.5 s the header experience update starts with levelUpPlayer. 0.2 s later the
			// clear button appears and touch is enabled, without waiting for the update's
			// callback.
			yield return new WaitForSeconds(1.5f);
			a_nWaitNum++;

			CommonUI.instance.header.ExpUpdate(m_Result.levelUpPlayer, () => {
				a_nWaitNum--;
			});

            yield return new WaitForSeconds(0.2f);
            clearButtonRoot.SetActive( true);
            TouchDisable.isDisable = false;
        }
        else
        {
            while (!m_bOpened)
            {
                yield return 0;    
            }
            TouchDisable.isDisable = false;
        }
        yield break;
	}

	/// <summary>
	/// Forwards to the base Dialog update every frame.
	/// </summary>
	private void Update()
	{
		base.Update();
	}
}
