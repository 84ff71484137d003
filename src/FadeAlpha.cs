/*
 * Runs a timed effect on a rhythm scene. Start finds the child named like "s02_girl" and starts
 * Fade, and Update keeps counting "BG_s02" clones under the object tagged "gameRootRhythm". When
 * that count is 1 or 3, it starts SetOrderInLayer once. After its delay, each coroutine raises
 * sortingOrder by 32 on the listed sprites and on the direct SpriteRenderer children of other
 * listed objects. Fade also tweens their alpha to 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FadeAlpha : MonoBehaviour
{
	/// <summary>
	/// Seconds the alpha tween takes.
	/// </summary>
	public float m_fFadeInTime;
	/// <summary>
	/// Delay from Start before Fade runs.
	/// </summary>
	public float m_fFadeStartTime;
    /// <summary>
    /// Delay that SetOrderInLayer waits after it is started.
    /// </summary>
    public float m_fSetOrderInLayerTime;
	public float m_fLifeTime;
	public float m_fTime;
	/// <summary>
	/// Makes SetTime start SetOrderInLayer at most once.
	/// </summary>
	private bool m_bSet;
    private string m_name;

    private void Start()
    {
        Init();

        StartCoroutine( "Fade" );
    }

    private void Update()
    {
        m_fTime += Time.deltaTime;
        SetTime();
    }

    private void SetTime()
    {
        if( m_bSet )
        {
            return;
        }

        // gameRootRhythmからs02_girlを数えてくる
        GameObject game_root = GameObject.FindGameObjectWithTag( "gameRootRhythm" );
        // Requires an object tagged "gameRootRhythm", and only its direct children are scanned.
        int child_count = game_root.transform.childCount;
        int bg_count = 0;

        for( int i = 0; i < child_count ; i++ )
        {
            GameObject child_obj = game_root.transform.GetChild(i).gameObject;
            
            string child_name = child_obj.name;
            
            // Only instantiated copies count, since Unity appends "(Clone)" to their names.
            if( child_name.Contains( "BG_s02" ) && child_name.Contains( "(Clone)" ) )
            {
                ++bg_count;
            }
        }

        // s02_girlが1体または3体
        if( ( bg_count == 1 ) || ( bg_count == 3 ) )
        {
            // Any other count (0, 2, 4 or more) leaves the flag false, so the search repeats every
            // frame.
            m_bSet = true;

            StartCoroutine( "SetOrderInLayer" );
        }
    }

    private void Init()
    {
        m_bSet = false;
        m_fTime = 0;
        int child_count = transform.childCount;

        for( int i = 0; i < child_count ; i++ )
        {
            // If several children match, the last one wins.
            string child_name = transform.GetChild(i).name;
            
            if( child_name.Contains( "s02_girl" ) )
            {
                m_name = child_name;
            }
        }
    }

    IEnumerator SetOrderInLayer() 
    {
        // The delay counts from when SetTime starts this coroutine, not from Start.
        yield return new WaitForSeconds( m_fSetOrderInLayerTime );

        {
            // Paths are relative to this object, and every one must exist because Find's result is
            // used directly.
            string[] a_Path = new string[]
            {
                m_name + "/Null/body",
                m_name + "/Null/ef_heart/heart",
                m_name + "/Null/ef_heart2/heart",
                m_name + "/Null/ef_heart3/heart",
                m_name + "/Null/ef_gru/grugru",
                "s02_player/player/Leon_1/body",
                "s02_player/player/Leon_2/body",
                "s02_player/player/Leon_2/onpu",
                "s02_player/player/black32",
                "s02_player/player/spot",
            };

            int a_nLoopMax = a_Path.Length;
		
		    for( int i = 0; i < a_nLoopMax; i++ )
		    {
                // 配下の白肌以外のモデルをすべて取ってくる
			    SpriteRenderer a_Obj = transform.Find( a_Path[i] ).GetComponent< SpriteRenderer >();

                // 配列の数値が大きいほうが手前に表示とベースがAmbientOccPatternなので数値を現在より大きくする
                a_Obj.sortingOrder += 32;
            }
        }

        {
            // Only direct children with a SpriteRenderer are raised here, and the listed objects
            // themselves are left as they are. Grandchildren are not visited.
            string[] a_Path = new string[]
            {
                "BG",
                m_name + "/Null/body",
                "s02_player/player/Leon_1/body",
                "s02_player/player/Leon_1/body/arm_2",
                "s02_player/player/Leon_2/body"
            };
            
            int a_nLoopMax = a_Path.Length;
		
		    for( int i = 0; i < a_nLoopMax; i++ )
		    {
                // 配下の白肌以外のモデルをすべて取ってくる
                GameObject a_Obj = transform.Find( a_Path[i] ).gameObject;

                int a_nChildMax = a_Obj.transform.childCount;

                for( int j = 0; j < a_nChildMax; j++ )
                {
                    GameObject a_Child = a_Obj.transform.GetChild( j ).gameObject;

                    if( a_Child.GetComponent<SpriteRenderer>() != null )
                    {
                        GameObject a_SR = a_Child.GetComponent<SpriteRenderer>().gameObject;

                        // 配列の数値が大きいほうが手前に表示とベースがAmbientOccPatternなので数値を現在より大きくする
                        SpriteRenderer a_Renderer = a_SR.GetComponent<SpriteRenderer>();

                        // Fade adds the same 32 to the same renderers, so once both coroutines
                        // have run, each renderer sits 64 above where it started.
                        a_Renderer.sortingOrder += 32;
                    }
                }
            }
        }
    }

    IEnumerator Fade() 
    {
        // The delay counts from Start, independently of SetOrderInLayer.
        yield return new WaitForSeconds( m_fFadeStartTime );

        {
            string[] a_Path = new string[]
            {
                m_name + "/Null/body",
                m_name + "/Null/ef_heart/heart",
                m_name + "/Null/ef_heart2/heart",
                m_name + "/Null/ef_heart3/heart",
                m_name + "/Null/ef_gru/grugru",
                "s02_player/player/Leon_1/body",
                "s02_player/player/Leon_2/body",
                "s02_player/player/Leon_2/onpu",
                "s02_player/player/black32",
                "s02_player/player/spot",
            };

            int a_nLoopMax = a_Path.Length;
		
		    // Each sprite fades linearly to alpha 0 over m_fFadeInTime while its order is raised.
		    for( int i = 0; i < a_nLoopMax; i++ )
		    {
                // 配下の白肌以外のモデルをすべて取ってくる
			    SpriteRenderer a_Obj = transform.Find( a_Path[i] ).GetComponent< SpriteRenderer >();

                // 徐々に透明になる演出
                iTween.ColorTo( a_Obj.gameObject, iTween.Hash( "alpha", 0.0f, "islocal", true, "easetype", iTween.EaseType.linear, "time", m_fFadeInTime ) );

                // 配列の数値が大きいほうが手前に表示とベースがAmbientOccPatternなので数値を現在より大きくする
                a_Obj.sortingOrder += 32;
            }
        }

        {
            string[] a_Path = new string[]
            {
                "BG",
                m_name + "/Null/body",
                "s02_player/player/Leon_1/body",
                "s02_player/player/Leon_1/body/arm_2",
                "s02_player/player/Leon_2/body"
            };
            
            int a_nLoopMax = a_Path.Length;
		
		    for( int i = 0; i < a_nLoopMax; i++ )
		    {
                // 配下の白肌以外のモデルをすべて取ってくる
                GameObject a_Obj = transform.Find( a_Path[i] ).gameObject;

                int a_nChildMax = a_Obj.transform.childCount;

                for( int j = 0; j < a_nChildMax; j++ )
                {
                    GameObject a_Child = a_Obj.transform.GetChild( j ).gameObject;

                    if( a_Child.GetComponent<SpriteRenderer>() != null )
                    {
                        GameObject a_SR = a_Child.GetComponent<SpriteRenderer>().gameObject;

                        // 徐々に透明になる演出
                        iTween.ColorTo( a_SR.gameObject, iTween.Hash( "alpha", 0.0f, "islocal", true, "easetype", iTween.EaseType.linear, "time", m_fFadeInTime ) );

                        // 配列の数値が大きいほうが手前に表示とベースがAmbientOccPatternなので数値を現在より大きくする
                        SpriteRenderer a_Renderer = a_SR.GetComponent<SpriteRenderer>();

                        a_Renderer.sortingOrder += 32;
                    }
                }
            }
        }
    }
}
