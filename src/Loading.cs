/*
 * Keeps one black cover sprite on a persistent object, created on the first Active call and kept
 * across scene loads with DontDestroyOnLoad. Each frame the cover's alpha moves toward 1 while
 * active and toward 0 otherwise, and the sprite is disabled whenever it is fully transparent.
 */
using UnityEngine;

/// <summary>
/// シーン切り替え中に画面を覆うローディング表示。Active で覆い始め、isFaded で覆い終わりを知る。
/// </summary>
public class Loading : MonoBehaviour
{
	private const float c_FadeTime = 0.3f;

	private static Loading s_Instance = null;
	private static bool s_bLongLoading = false;		// 次のロードは長い（バトル等）

	private UISprite m_Cover;
	private float m_fAlpha = 0;
	private bool m_bActive = false;

	public static bool longLoading
	{
		get { return s_bLongLoading; }
		set { s_bLongLoading = value; }
	}

	public static void Active()
	{
		if( s_Instance == null ){
			s_Instance = new GameObject( "Loading" ).AddComponent<Loading>();
			DontDestroyOnLoad( s_Instance.gameObject );
			s_Instance.m_Cover = s_Instance.gameObject.AddComponent<UISprite>();
			s_Instance.m_Cover.color = Color.black;
			s_Instance.m_Cover.depth = int.MaxValue;
		}
		// Calling Active while the cover is still fading out reverses the fade from the current
		// alpha instead of restarting at 0.
		s_Instance.m_bActive = true;
	}

	public static void Deactive()
	{
		if( s_Instance != null ){
			s_Instance.m_bActive = false;
		}
		// The long-loading flag is cleared here, so it has to be set again before each long load.
		s_bLongLoading = false;
	}

	// 画面を覆い終わったか
	public static bool isFaded()
	{
		// Before any Active call there is no instance, so this returns false.
		return s_Instance != null && s_Instance.m_fAlpha >= 1;
	}

	void Update()
	{
		// The step uses unscaled time, so a full fade takes c_FadeTime (0.3 s) even when
		// Time.timeScale is 0; at 60 fps each frame moves alpha by about 0.056.
		float step = Time.unscaledDeltaTime / c_FadeTime;
		m_fAlpha = Mathf.Clamp01( m_fAlpha + ( m_bActive ? step : -step ) );
		m_Cover.alpha = m_fAlpha;
		m_Cover.enabled = m_fAlpha > 0;
	}
}
