/*
 * Persistent singleton that owns scene switching and forwards Unity's per-frame callbacks to the
 * active SceneBase. Its state is static, but the load methods go through s_Instance, so Create or
 * a GameSystem placed in the scene must run first. A full load runs as a coroutine: it fades in
 * the loading screen, lets the old scene clean up, loads the SYSTEM scene, loads the requested
 * scene, then waits for the new SceneBase to initialize. Additive loads are queued and started one
 * at a time from Update. A stack of scene numbers supports push/pop navigation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static defSystem;

public class GameSystem : MonoBehaviour {
	public delegate void OnSceneLoadStart();	//! 新しく画面がロードされる前に呼ばれる
	public delegate void OnSceneLoadComplete();	//! 新しく画面がロードされた時に呼ばれる
	public delegate void OnSceneAdditiveComplete(int p_nRemainSceneLoad);	//! 画面にAdditiveでロードされた時に呼ばれる

	/// <summary>
	/// One pending additive load: the scene to load and the callback to run when it finishes.
	/// </summary>
	private struct stSceneLoadQue{
		public Scene m_SceneNo;
		public OnSceneAdditiveComplete m_OnSceneAdditiveComple;
	};

	private static string eTAG = "GameSystem";
	public defSystem.Scene initScene;
	private static	string[]	c_Progress = { ".", "..", "...", "....", "....." };
	private static GameSystem s_Instance;
	private static bool m_bLoadingEndWait;		//! ロード終了命令を返すのを待つか
	private static bool m_bLoading;				//! ロード中フラグ
	private static bool m_bMainSceneLoading;		//! メインのシーンロード中
	private static bool m_bAdditiveSceneLoading;	//! Additiveでのシーンロード
	private static float m_fProgress;			//! シーンのロード進捗
	/// <summary>
	/// Scene numbers saved by ScenePush for ScenePop, stored as boxed Scene values.
	/// </summary>
	private static Stack m_SceneStack;
	private static OnSceneLoadStart m_OnSceneLoadStart;
	private static OnSceneLoadComplete m_OnSceneLoadComplete;
	/// <summary>
	/// Additive loads waiting to run; index 0 is the one in progress and is removed only after it
	/// completes.
	/// </summary>
	private static List<stSceneLoadQue> m_SceneAdditiveQue;
	private static Scene m_CurrentSceneNo;
	/// <summary>
	/// Receives OnUpdate, OnLateUpdate and OnFixedUpdate; it is replaced after each full load.
	/// </summary>
	private static SceneBase m_CurrentScene;

	public static GameSystem instance {
		get{ return s_Instance; }
	}

	public static bool loadingEndWait {
		get { return m_bLoadingEndWait;	}
		set { m_bLoadingEndWait = value; }
	}

	public static bool isLoading {
		get { return m_bLoading; }
	}

	public static OnSceneLoadStart onSceneLoadStart {
		get { return m_OnSceneLoadStart; }
		set { m_OnSceneLoadStart = value; }
	}

	public static OnSceneLoadComplete onSceneLoadComplete {
		get { return m_OnSceneLoadComplete; }
		set { m_OnSceneLoadComplete = value; }
	}

	public static Scene currentSceneNo {
		get { return m_CurrentSceneNo; }
		set { m_CurrentSceneNo = value; }
	}

	public static bool hasPrevScene
	{
		get
		{
			if( m_SceneStack == null )
			{
				return false;
			}
			if( m_SceneStack.Count == 0 )
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// 生成
	/// </summary>
	public static void Create()
	{
		Create( Scene.NULL );
	}
	
	/// <summary>
	/// 生成
	/// </summary>
	public static void Create(Scene p_InitScene)
	{
		// Repeated calls do nothing once an instance exists, so p_InitScene is ignored then.
		if(s_Instance != null){
			return;
		}
		
		//Resourceから取得
		if(GameObject.Find("GameSystem") != null){
			s_Instance = GameObject.Find("GameSystem").GetComponent<GameSystem>();
		}
		
		//まだ見つからない場合
		if(s_Instance == null){
			GameObject Obj = new GameObject("GameSystem");
			s_Instance = Obj.AddComponent<GameSystem>();
			s_Instance.initScene = p_InitScene;	//初期画面
		}

		m_CurrentSceneNo = p_InitScene;
	}

	/// <summary>
	/// 完全初期化（アプリ起動時の初期化が遅いため、片方だけ初期化可能にした）
	/// </summary>
	public static void ColdInit()
	{
		//破棄
		if( s_Instance != null )
		{
			// Destroys the object at once rather than at frame end, then resets every static,
			// including the scene stack and the additive queue.
			GameObject.DestroyImmediate( s_Instance.gameObject );
		}
		s_Instance = null;
		m_bLoadingEndWait = false;
		m_bLoading				= false;
		m_bMainSceneLoading		= false;
		m_bAdditiveSceneLoading	= false;
		m_fProgress = 0;
		m_OnSceneLoadStart = null;
		m_OnSceneLoadComplete = null;
		m_CurrentSceneNo = Scene.NULL;
		m_CurrentScene = null;
		m_SceneStack = new Stack( 8 );
		m_SceneAdditiveQue = new List<stSceneLoadQue>();
	}

	/// <summary>
	/// 起動時の初期化
	/// </summary>
	void Awake()
	{
		//インスタンスが存在する時はもう１つ生成しない
		if( s_Instance != null && s_Instance != this) {
			// Any second GameSystem destroys itself and leaves the existing static state
			// untouched.
			GameObject.Destroy(this.gameObject);
			return;
		}

		s_Instance = this;	//自分を登録
		GameObject.DontDestroyOnLoad(this.gameObject);	//シーン遷移で破棄しない

		// Callbacks and loadingEndWait are not reset here, unlike in ColdInit.
		m_SceneStack = new Stack( 8 );
		m_SceneAdditiveQue = new List<stSceneLoadQue>();
		m_bLoading				= false;
		m_bMainSceneLoading		= false;
		m_bAdditiveSceneLoading	= false;
		m_fProgress = 0;
		m_CurrentScene = CurrentSceneGet();
	}

	/// <summary>
	/// 現在読み込まれているシーンの取得
	/// </summary>
	SceneBase CurrentSceneGet() {
		// Prefers any SceneBase in the loaded scenes and falls back to a child named Scene under
		// this object; if neither exists, it logs an error and returns null.
		SceneBase sceneBase = FindObjectOfType<SceneBase>();
		
		if( sceneBase == null )
		{
			Transform sceneRoot = this.transform.Find( "Scene" );
			if( sceneRoot != null )
			{
				sceneBase = sceneRoot.gameObject.GetComponent<SceneBase>();
			}
		}
		
		if( sceneBase == null )
		{
			Debug.LogError( "Can't find Scene" );
		}
		return sceneBase;
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update ()
	{
		//ロード中は何も処理させない
		if( m_bMainSceneLoading ||
		    m_bAdditiveSceneLoading )
		{
			// While a full or additive load runs, the current scene gets no OnUpdate.
			return;
		}

		//シーンを追加してロードするキューをチェック
		lock( m_SceneAdditiveQue )
		{
			//追加ロード処理
			if( m_SceneAdditiveQue.Count > 0 )
			{
				m_fProgress = 0;
				m_bAdditiveSceneLoading = true;
				stSceneLoadQue que = m_SceneAdditiveQue[ 0 ];
				// The Scene value indexes c_SceneFileName, so the enum order and that array must
				// line up.
				AsyncSceneLoader.Create( defSystem.c_SceneFileName[ ( int )que.m_SceneNo ], true, ( float progress ) => {
					m_fProgress = progress;
					if( progress >= 1 )
					{
						lock( m_SceneAdditiveQue )
						{
							m_SceneAdditiveQue.RemoveAt( 0 );
						}
						if( que.m_OnSceneAdditiveComple != null )
						{
							que.m_OnSceneAdditiveComple( m_SceneAdditiveQue.Count );
						}
						m_bAdditiveSceneLoading = false;
						if( m_SceneAdditiveQue.Count == 0 )
						{
							// isLoading stays true until the last queued additive scene has
							// loaded.
							m_bLoading = false;
						}
					}
				});
			}
		}
		// Skips the scene update on the frame an additive load starts.
		if( m_bAdditiveSceneLoading )
		{
			return;
		}

		//シーンの更新
		if( m_CurrentScene != null )
		{
			m_CurrentScene.OnUpdate();
		}
	}
	
	//------------------------------
	void LateUpdate()
	{
		//シーンの更新後処理
		if( m_CurrentScene != null )
		{
			m_CurrentScene.OnLateUpdate();
		}

        UIButtonTween.clearOnClick();
	}

	//------------------------------
	void FixedUpdate()
	{
		//シーンの物理更新
		if( m_CurrentScene != null )
		{
			m_CurrentScene.OnFixedUpdate();
		}
	}

	//------------------------------
	void OnGUI()
	{}

	//------------------------------
	public static void SceneLoad( Scene sceneNo )
	{
		SceneLoad( sceneNo , null);
	}
	//------------------------------
	public static void SceneLoad( Scene sceneNo, OnSceneLoadComplete onComplete, object param = null , float p_fMinLoadingTime = 0 )
	{
		// Requires s_Instance, so Create must have run or a GameSystem must exist in the scene.
		s_Instance.SceneLoad_Exec0( sceneNo, onComplete, param, p_fMinLoadingTime );
	}
	//------------------------------
	public void SceneLoad_Exec0( Scene sceneNo, OnSceneLoadComplete onComplete, object param = null, float p_fMinLoadingTime = 0 )
	{
		// The coroutine runs on the DontDestroyOnLoad object, so it keeps running while scenes are
		// replaced.
		StartCoroutine( s_Instance.SceneLoad_Exec( sceneNo, onComplete, param, p_fMinLoadingTime ) );
	}
	//------------------------------
	public IEnumerator SceneLoad_Exec( Scene sceneNo, OnSceneLoadComplete onComplete, object param = null , float p_fMinLoadingTime = 0 )
	{
		float a_fStartTime = Time.time;
		float a_fMinimumLoadingTime = p_fMinLoadingTime;

		//上書き直前に呼ぶ処理
		if( m_OnSceneLoadStart != null )
		{
			m_OnSceneLoadStart();
		}

		Loading.Active();
		// Nothing is torn down until the loading screen reports that it has fully faded.
		while( !Loading.isFaded() ) {
			yield return 0;
		}

		//シーン退出処理
		if( m_CurrentScene != null )
		{		
			m_CurrentScene.OnSceneMoving();
		}

		//SEの停止
		SoundHelper.instance.SeStop();
		
		//コールバック登録
		if( onComplete != null )
		{
			// onComplete is chained onto the shared delegate and removed after it fires; handlers
			// set through onSceneLoadComplete stay attached.
			m_OnSceneLoadComplete += onComplete;
		}
		m_bLoading = true;
		// The SYSTEM scene is loaded non-additively first, and completion callbacks fire when it
		// finishes, before the requested scene is loaded.
		AsyncSceneLoader.Create(
			defSystem.c_SceneFileName[ ( int )Scene.SYSTEM ],
			false, ( float progress ) => {
				if( progress == 1 )
				{
					if( m_OnSceneLoadComplete != null )
					{
						m_OnSceneLoadComplete();
						m_OnSceneLoadComplete -= onComplete;
					}
					m_bLoading = false;
				}
		});
		while( m_bLoading )
		{
			yield return 0;
		}

		//現在読み込んでるシーンを退出
		m_CurrentSceneNo = sceneNo;

		// Blocks Update, and with it the additive queue, until the target scene reports
		// completion.
		m_bMainSceneLoading = true; 

		// 色々削除
		Dialog.CloseAtSceneLoad(m_CurrentSceneNo);
		PanelManager.instance.Clean();
		UIButtonTween.MaskTarget_Clear();

		//捨てられてるアセットがあるとき削除
		Resources.UnloadUnusedAssets();
		//GC実行
		System.GC.Collect();

		//シーンファイルをロード
		m_bLoading = true;
		AsyncSceneLoader.Create( defSystem.c_SceneFileName[ ( int )sceneNo ], false, ( float progress ) => {
			m_fProgress = progress;
			if( progress >= 1 )
			{
				// If additive loads were queued in the meantime, m_bLoading stays true, so this
				// coroutine also waits for them.
				if( m_SceneAdditiveQue.Count == 0 )
				{
					m_bLoading = false;
				}
				m_bMainSceneLoading = false;
			}
		});

		//読み込みが終わるまで待つ
		while( m_bLoading || m_bLoadingEndWait )
		{
			yield return 0;
		}
		yield return 0;

		//シーン関数の起動
		m_CurrentScene = CurrentSceneGet();
		// CurrentSceneGet can return null, so the loaded scene must contain a SceneBase. param is
		// handed over before waiting for isInitialized.
		m_CurrentScene.initParam = param;
		while (!m_CurrentScene.isInitialized)
		{
			yield return 0;
		}
		

		// The loading screen is removed only after the scene is initialized and GameInfo is saved.
		GameInfo.Save( true );
		Loading.Deactive();
	}

	//------------------------------
	public static void ScenePush( Scene sceneNo, OnSceneLoadComplete onComplete, object param = null , float p_fMinLoadingTime = 0 )
	{
		//現在の読込情報を退避
		m_SceneStack.Push( m_CurrentSceneNo );
		
		//指定シーンをロード
		SceneLoad( sceneNo, onComplete, param , p_fMinLoadingTime );
	}

	//------------------------------
	public static bool ScenePop( OnSceneLoadComplete onComplete , float p_fMinLoadingTime = 0)
	{
		// Returns false without loading when no scene is saved. The popped scene is loaded with a
		// null param, so the param given to ScenePush is not restored.
		if( m_SceneStack.Count == 0 )
		{
			return false;
		}
		
		//指定シーンをロード
		SceneLoad( (Scene)m_SceneStack.Pop(), onComplete , null , p_fMinLoadingTime );
		
		return true;
	}

	//------------------------------
	public static void SceneMove( Scene sceneNo, OnSceneLoadComplete onComplete , object param = null , float p_fMinLoadingTime = 0)
	{
		//退避を行わず、指定シーンをロード
		SceneLoad( sceneNo, onComplete, param, p_fMinLoadingTime );
	}

	/// <summary>
	/// シーンファイルを１つ追加してロードする
	/// </summary>
	/// <param name="sceneNo">読み込むシーンの番号</param>
	/// <param name="onComplete">読み込み完了後に呼ばれるデリゲート（他に読み込んでいるシーンがあれば読み込んでいるシーンを知らせる)</param>
	//------------------------------
	public static void SceneLoadAdditive( Scene sceneNo, OnSceneAdditiveComplete onComplete ) {
		// Only queues the request and raises isLoading; the load starts from Update once no other
		// load is running. Queueing during a full load makes that load's coroutine also wait for
		// the queue.
		lock( m_SceneAdditiveQue )
		{
			stSceneLoadQue que;
			que = new stSceneLoadQue();
			que.m_SceneNo = sceneNo;
			que.m_OnSceneAdditiveComple = onComplete;
			m_SceneAdditiveQue.Add( que );
			m_bLoading = true;
		}
	}

	/// <summary>
	/// アプリのポーズ時に呼ばれる処理
	/// </summary>
	/// <param name="pauseStatus">ポーズかどうか</param>
	void OnApplicationPause(bool pauseStatus) {
		// Logs the pause state, then forwards it to def.
		TADebug.Log(eTAG, "OnApplicationPause " + pauseStatus);
		def.onApplicationPause(pauseStatus);
	}

	/// <summary>
	/// アプリ終了時に呼ばれる処理
	/// </summary>
	void OnApplicationQuit() {
		TADebug.Log(eTAG, "OnApplicationQuit ");
		def.onApplicationQuit();
	}


}
