/*
 * Fades whichever renderer sits on this object, MaterialColorSet for 3D or UISprite for UI, by
 * lerping between two colors each frame. FadeIn runs from a given color to clear and then hides
 * the renderer. FadeOut runs from the current color to a target and hides afterwards unless
 * sustain is set. FadeSkip and Clear end a running fade on the next Update.
 */
using UnityEngine;

public class Fade : MonoBehaviour
{
    MaterialColorSet m_MCS;
	bool m_bFade;
	Color m_Color;
	Color m_FromColor;
	Color m_ToColor;
	float m_fDuration;
	float m_fTime;
	bool m_bSustain;

    //3Dオブジェクト用
	MeshRenderer m_Rederer;

    //2DUI用
    UISprite m_Sprite;

	public bool isFading
	{
		get{ return( m_bFade ); }
	}

	void Awake()
	{
		m_bFade = false;
		m_Color = Color.clear;
		m_bSustain = false;

        //3D
		m_MCS = GetComponent<MaterialColorSet>();
		m_Rederer = GetComponent<MeshRenderer>();

		if ( m_Rederer != null )
		{
			m_Rederer.enabled = false;
		}

        //2DUI
        m_Sprite = GetComponent<UISprite>();

        if (m_Sprite != null)
        {
            m_Sprite.enabled = false;
        }
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( m_bFade )
		{
			float timerate;

			// A zero or negative duration jumps to the target in one frame. With a duration of 0.5
			// and 0.1 s frames, timerate is 0.2 after the first frame.
			if ( m_fDuration > 0 )
			{
				m_fTime += Time.deltaTime;
				timerate = m_fTime / m_fDuration;
			}
			else
			{
				timerate = 1;
			}

			m_Color = Color.Lerp( m_FromColor, m_ToColor, timerate );
			ColorSet( m_Color );
			
			if ( timerate >= 1 )
			{
				m_bFade = false;
				
				if ( !m_bSustain )
				{
					EnabledSet( false );
				}
			}
		}
	}
	
	/*-----prottype-----*/


	public void FadeIn( Color p_FromColor, float p_fDuration )
	{
		m_bFade = true;
		m_FromColor = p_FromColor;
		m_ToColor = Color.clear;
		m_fTime = 0;
		m_fDuration = p_fDuration;
		m_bSustain = false;
		EnabledSet( true );
	}
	
	public void FadeOut( Color p_ToColor, float p_fDuration, bool p_bSustain )
	{
		m_bFade = true;
		// Starts from the last applied color, so a fade-out that interrupts a fade-in continues
		// from where it stood.
		m_FromColor = m_Color;
		m_ToColor = p_ToColor;
		m_fTime = 0;
		m_fDuration = p_fDuration;
		m_bSustain = p_bSustain;
		EnabledSet( true );
	}

    public void DepthSet( int p_nPrio )
    {
        m_Sprite.depth = p_nPrio;
    }

	public void FadeSkip()
	{
		if( m_bFade )
		{
			m_fTime = m_fDuration;
		}
	}

	public void Clear()
	{
		if ( m_bFade )
		{
			m_fTime = m_fDuration;
			// Pushing time to the end finishes the fade on the next Update, and clearing sustain
			// makes the renderer hide.
			m_bSustain = false;
		}
		else
		{
			EnabledSet( false );
		}
	}

	void EnabledSet( bool p_bEnable )
	{
		if ( m_Rederer != null )
		{
			m_Rederer.enabled = p_bEnable;
		}
		//2DUI
        if ( m_Sprite != null )
		{
            m_Sprite.enabled = p_bEnable;
		}

	}

	void ColorSet( Color p_Color )
	{
		if ( m_MCS != null )
		{
			m_MCS.color = m_Color;
			m_MCS.Apply();
		}

        if (m_Sprite != null)
        {
            m_Sprite.color = p_Color;
        }
	}
}
