/*
 * Lists the helper cats in a grid of five per row and reports the tapped cat through a callback.
 * Init supplies the list and the callback. The Start coroutine clears the container, waits a frame
 * and then waits until the list is set. It places one card per cat from the top-left and finally
 * updates anchors and resets the scroll positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 219

public class HelperDraw : MonoBehaviour
{
	public UIWidget window;
	public UIScrollView scrollView;
	public UIGrid container;
    public UIPanel listSelectFramePanel;
	public GameObject prefCatInfoDraw;
	public UISprite titleBg;
	public UISprite listSelectFrame;

    private List<NCat> m_NCatList;

    private System.Action<NCat> m_Callback;

    private static string eTAG = "HelperDraw";

    public void Init(List<NCat> p_NCatList, System.Action<NCat> p_Callback)
    {
        m_NCatList = p_NCatList;
        m_Callback = p_Callback;
    }

    void onHelperButtonDidPush(UIButtonTween p_Sender)
    {
        string p_String = p_Sender.stringValue;
        int p_Int = p_Sender.intValue;
        TADebug.Log(eTAG, "onHelperButtonDidPush "+p_Sender.gameObject.GetInstanceID()+","+p_String+"/"+p_Int);
        // The callback is called without a null check, so Init must supply one before any card is
        // tapped.
        m_Callback((NCat)p_Sender.objValue);
    }


	// Use this for initialization
	IEnumerator Start ()
    {
		int a_nPanelHeight = PanelManager.instance.height;
        UIWidget a_NCatListWidget = container.GetComponent<UIWidget>();
        NGUITools.DestroyChildren(container.transform);
        yield return 0;

        // Nothing is laid out until Init has supplied the list.
        while ( m_NCatList == null ) { yield return 0; }
        Vector3 a_Pos = new Vector3(0.0f,0.0f,0.0f);
        int a_nDrawSizeX = 5;
        float a_fUnitWidth = 124f;
        float a_fUnitHeight = -180f;
        // The first column sits half a grid width left of center: -(5*124/2)+62 = -248, giving
        // columns at -248, -124, 0, 124 and 248.
        float a_fStartWidthPlus = -(a_nDrawSizeX * a_fUnitWidth / 2) + a_fUnitWidth / 2;
        float a_fWindowHeight = a_NCatListWidget.height;
        // The first row is half a unit below the widget's top edge: a height of 600 gives y = 300
        // - 90 = 210. Later rows step down by 180.
        float a_fHeightPlus = a_fWindowHeight / 2 + a_fUnitHeight / 2;
        a_Pos.x = a_fStartWidthPlus;
        a_Pos.y = a_fHeightPlus;


        // The cat icon cache is active only while the cards are built and is cleared right after.
        HotdogResourceManager.CatIcon_CacheStart();

        int a_nIdx = 0;
        foreach (NCat i_NCat in m_NCatList)
        {
            GameObject a_DrawObj = (GameObject)Instantiate(prefCatInfoDraw);
            GameUtils.AttachChild(container.gameObject, a_DrawObj, a_Pos);
            CatInfoDraw a_InfoDraw = a_DrawObj.GetComponent<CatInfoDraw>();
            CatInfoDraw.eOption a_CatInfoDrawOption = CatInfoDraw.eOption.Level | CatInfoDraw.eOption.DrawLevelLower;
            a_InfoDraw.Init(i_NCat, a_CatInfoDrawOption);
            // The list order is written back into each cat object, so the shared NCat instances
            // change.
            i_NCat.palaceIndex = a_nIdx;
            i_NCat.tmpDrawIndex = a_nIdx;
            a_InfoDraw.button.objValue = i_NCat;
            a_InfoDraw.button.onClickEventSet(this, "onHelperButtonDidPush", "helper", a_nIdx);
            a_nIdx++;

            a_Pos.x += a_fUnitWidth;
            // After every fifth card, x returns to the first column and y drops one row.
            if ((a_nIdx % a_nDrawSizeX) == 0)
            {
                a_Pos.x = a_fStartWidthPlus;
                a_Pos.y += a_fUnitHeight;
            }
        }

        HotdogResourceManager.CatIcon_CacheClear();
        container.GetComponent<UIWidget>().UpdateAnchors();

        scrollView.transform.localPosition = Vector3.zero;
        container.transform.localPosition = Vector3.zero;
	}

	
	// Update is called once per frame
	void Update ()
    {
        
    }

    void LateUpdate()
    {
    }
}
