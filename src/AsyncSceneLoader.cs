/*
 * Loads a scene asynchronously through a self-owned GameObject that survives scene changes. Create
 * raises the global background loading priority, spawns the object and stores the scene name, the
 * mode and a progress callback. Start begins the load, Update forwards progress each frame and
 * destroys the object once it reports 1, and OnDestroy sends a final 1 if the object is destroyed
 * before that point.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AsyncSceneLoader : MonoBehaviour
{
	// ------------------------------------------------------------------------------
	public delegate void onProgress( float progress );

	// ------------------------------------------------------------------------------
	private onProgress	m_dgOnProgress ;
	private string		m_SceneName ;
	private AsyncOperation	m_AO ;
	private bool		m_bAdditive ;
	
	// ------------------------------------------------------------------------------
	// スタティックで生成する。
	public static void Create( string sceneName, bool isAdditive, onProgress _onProgress )
	{
		// これをやりたいが為に、スタティック
		Application.backgroundLoadingPriority = ThreadPriority.High;
	
		// The GameObject name includes the scene name, so several concurrent loaders can be told
		// apart.
		GameObject	go = new GameObject( "AsyncSceneLoader:" + sceneName ) ;
		AsyncSceneLoader	asl = go.AddComponent<AsyncSceneLoader>() ;

		asl.m_dgOnProgress = _onProgress;
		asl.m_SceneName = sceneName ;
		asl.m_bAdditive = isAdditive ;
	}

	// ------------------------------------------------------------------------------
	// シーンは破棄させない
	void Awake()
	{
		// Without this, a Single-mode load would destroy the loader before it could report
		// completion.
		DontDestroyOnLoad( gameObject );
	}

	// ------------------------------------------------------------------------------
	void Start()
	{
		if( m_bAdditive )
		{
		    m_AO = SceneManager.LoadSceneAsync( m_SceneName, LoadSceneMode.Additive );
		}
		else
		{
		    m_AO = SceneManager.LoadSceneAsync( m_SceneName, LoadSceneMode.Single );
		}
	}

	// ------------------------------------------------------------------------------
	void Update ()
	{
		if( m_AO == null )
		{
			return ;
		}
		if( m_dgOnProgress != null )
		{
			// isDone forces exactly 1, since progress alone can stay below 1 when the operation
			// finishes.
			float a_T = m_AO.isDone ? 1f : m_AO.progress ;
			
			m_dgOnProgress( a_T );
			
			if( a_T >= 1f )
			{
				m_dgOnProgress = null;
				
				Destroy( gameObject ) ;
			}
		}
	}

	// ------------------------------------------------------------------------------
	void OnDestroy()
	{
		if( m_AO == null )
		{
			return ;
		}
		// m_AO is cleared before the callback; an Update that runs afterwards returns early.
		m_AO = null;
		if( m_dgOnProgress != null )
		{
			// Destroyされた場合は、1. を送る
			m_dgOnProgress( 1f );

			m_dgOnProgress = null;
		}
	}
}
