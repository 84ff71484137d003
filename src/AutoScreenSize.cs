/*
 * Adjusts an NGUI UIRoot's manual width and height to the screen's aspect ratio and publishes the
 * padding offsets that AutoScreenAlignment reads. The root is taken from a parent or, failing
 * that, a child. The calculation reruns only when the screen size changes, and in the editor
 * Update drives it because Start does not run there.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AutoScreenSize : MonoBehaviour
{
	// ------------------------------------------------------------------------------
	public int manualScreenWidth = 640;
	public int manualScreenHeight = 1136;
	public float offsetX;
	public float offsetY;
	UIRoot m_Root;
	/// <summary>
	/// Starts at (0, 0), so the first CalcHeight always computes.
	/// </summary>
	Vector2 m_LastScreenSize;

	// ------------------------------------------------------------------------------
    void Awake()
    {
    }

	void OnDestroy()
	{
	}

	// ------------------------------------------------------------------------------
	// Editor中は、スタートが実行されない
	void Start ()
	{
		m_Root = gameObject.GetComponentInParent<UIRoot>();

		if (m_Root == null)
		{
			m_Root = gameObject.GetComponentInChildren<UIRoot>();
		}

		CalcHeight() ;
	}
	
	// ------------------------------------------------------------------------------
	void Update ()
	{
		// Editor中は、Updateを最初に実行する
		if (Application.isEditor)
		{
			if (m_Root == null)
			{
				Start();
			}
			else
			{
				CalcHeight();
			}
		}
	}

	// ------------------------------------------------------------------------------
	void CalcHeight ()
	{
		if( m_Root != null )
		{
			if (m_LastScreenSize.x == Screen.width && m_LastScreenSize.y == Screen.height)
			{
				return;
			}
			
			m_LastScreenSize.x = Screen.width;
			m_LastScreenSize.y = Screen.height;

	        // This is height over width, so portrait screens give values above 1 and the bands
	        // below compare against 1.5 and 16:9.
	        float aspect = (float)Screen.height/(float)Screen.width;
	        float	width, height;
	        
	        const float c_1280_720_aspect	= 1.5f;
	        const float c_16_9_aspect		= 1.7777778f; // 1920 / 1080
	        
	      // Shorter than 1.5: the height is fixed at 1.5 widths and the horizontal slack becomes
	      // offsetX. For example, with width 640 and a 768x1024 screen (aspect 1.333), the height
	      // is 960, the width 720 and offsetX 40.
	      if(aspect < c_1280_720_aspect)
	        {
	        	//	横幅は固定
	            height = (manualScreenWidth * c_1280_720_aspect);
	            width = height/aspect;
	        	offsetX = (width - manualScreenWidth)/2;
	        	offsetY = 0;
	        }
	        else if( aspect > c_16_9_aspect )
	        {
	        	//	高さは固定
	            width = manualScreenWidth;
	            height = (int)(width * aspect);
				offsetX = 0;
	        	offsetY = (height - width*c_16_9_aspect)/2;
	        }
	        else
	        {
	            // Between the two bands the width stays fixed, the height follows the aspect ratio
	            // and no padding is needed.
	            height = ((int)(manualScreenWidth * aspect));
	            width = (manualScreenWidth);
				offsetX = 0;
	        	offsetY = 0;
	        }
	        
			m_Root.manualWidth = (int)width;
			m_Root.manualHeight = (int)height;
		}
	}
}
