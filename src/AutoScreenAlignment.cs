/*
 * Pads a UIWidget's anchors so that its content stays inside the layout area computed by a parent
 * AutoScreenSize. Awake instantiates an optional screenMask as a child on the same layer. Calc
 * runs in Start and again every frame: it sets the top and bottom insets to the parent's offsetY
 * and, when the screen is wider than manualScreenWidth in UI units, splits the extra width evenly
 * between the left and right insets.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class AutoScreenAlignment : MonoBehaviour
{
	// ------------------------------------------------------------------------------
	private static string eTAG = "AutoScreenAlignment" ;

	public GameObject screenMask;	// 画面左右に表示するのもの
	
    // ------------------------------------------------------------------------------
    void Awake()
    {
    	if( screenMask != null )
    	{
	    	GameObject go = Object.Instantiate(screenMask) as GameObject;
	    	if( go != null )
	    	{
				GameUtils.LayerSet( go, gameObject.layer );
				GameUtils.AttachChild( gameObject, go );
			}
		}
    }
    
    // ------------------------------------------------------------------------------
	void Start ()
	{
		Calc();
	}
	
	// ------------------------------------------------------------------------------
	void Update ()
	{
		Calc();
	}

	// ------------------------------------------------------------------------------
	void Calc ()
    {
        // Without an AutoScreenSize above this object, the anchors are left untouched.
        AutoScreenSize	screensize = gameObject.GetComponentInParent<AutoScreenSize>() ;
        if( screensize != null )
        {
            // GetComponentInParent checks this object first, and RequireComponent guarantees a
            // UIWidget there, so this resolves to the widget's own component.
            UIWidget	panelw = GetComponentInParent<UIWidget>() ;
            UIRoot		uiroot = panelw.root ;
            
            // ここでは使わない
            if( uiroot != null )
            {
		        float aspect = (float)Screen.width/(float)Screen.height;
		        
		        // 多くの場合、Rootの高さを基準に比を求める//正直よくわからずあたりを持っている
		        float height = 1f/uiroot.transform.localScale.y * 2f;
				float width = height*aspect;

		        //  offsetが0以上、つまり縦長スマフォは横に余剰があるのでこっちで補正をかけてる
		        
		        UIWidget	w = gameObject.GetComponent<UIWidget>();
		        
		        w.bottomAnchor.absolute = (int)screensize.offsetY;
		        w.topAnchor.absolute = -(int)screensize.offsetY;
		        
		        if( width > screensize.manualScreenWidth )
		        {
		        	// Continuing that example with manualScreenWidth 640, each side is inset by
		        	// (2276 - 640) / 2, which is about 818.
		        	w.leftAnchor.absolute = (int)((width-screensize.manualScreenWidth)/2);
		        	w.rightAnchor.absolute = -(int)((width-screensize.manualScreenWidth)/2);
		        }
		        else
		        {
		        	w.leftAnchor.absolute = 0;
		        	w.rightAnchor.absolute = 0;
		        }
            }
        }
    }
}
