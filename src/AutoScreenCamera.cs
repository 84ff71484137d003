/*
 * Positions a perspective UI camera along its local z so that its vertical field of view exactly
 * spans the UIRoot's height. In builds, the component removes itself when the UIRoot or Camera is
 * missing, or when the root fits neither width nor height, and otherwise computes the position
 * once in Start. In the editor, it recomputes every frame so that resolution changes show up live.
 */
using UnityEngine;


[ExecuteInEditMode]
public class AutoScreenCamera : MonoBehaviour {

	UIRoot	m_UIRoot;
	Camera	m_Camera;

    // ------------------------------------------------------------------------------
    void Awake()
    {
    }

	// Use this for initialization
	void Start ()
	{
        m_UIRoot = gameObject.GetComponentInParent<UIRoot>();
        m_Camera = gameObject.GetComponent<Camera>();
        if( m_UIRoot == null || m_Camera == null )
        {
        	Destroy(this);
        	return ;
        }
        
        // 必要ない
        if( !Application.isEditor )
        {
	        if( !m_UIRoot.fitHeight && !m_UIRoot.fitWidth )
	        {
	        	Destroy(this);
	        	return ;
	        }
	    }
	
	    CalcZ();
	}

	// Update is called once per frame
    void Update()
    {
	    if( Application.isEditor )
	    {
	    	CalcZ();
	    }
    }
    
    // ------------------------------------------------------------------------------
    void CalcZ()
    {
		// This is height over width, so a fit-width root's effective height is manualWidth scaled
		// by the screen's shape.
		float aspect = (float)Screen.height/(float)Screen.width;
		
		// 高さ的には、横長専用だからこれでOKでしょ。
		float h ;
		if( m_UIRoot.fitWidth )
		{
			h = (float)m_UIRoot.manualWidth*aspect;
		}
		else
		{
			h = m_UIRoot.manualHeight ;
		}
		
	    float	fov = m_Camera.fieldOfView;
		
		// FOVから、UIRootの大きさから距離を計算（HeightからFOVを計算してしまってもいいが、ローテーションとかまで実装することがないだろうからな）
		float	z = - ( h*0.5f ) / Mathf.Tan( fov*0.5f * Mathf.Deg2Rad );
		
        Vector3	pos = transform.localPosition;
        pos.z = z;
        transform.localPosition = pos;
    }
}
