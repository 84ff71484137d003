/*
 * Builds and drives a row of slot reels for the player or an enemy. Create instantiates the prefab
 * and calls Init, which lays out one reel per reel-set entry plus any empty reels, centred on the
 * pivot, and sizes the frame to fit. Rolling_Start spins the usable reels and sets the Rolling
 * state, and Update returns to Stopped once no set reel is still rolling. Reels stop one at a time
 * through Rolling_StopForPlayer or Rolling_StopForForce; callers then feed each stopped reel to
 * Combo_Check and ComboBonus_Check, which keep the running combo state, and play
 * ComboAnimation_Exec. Touch input is a per-frame flag raised by reel callbacks, cleared in
 * LateUpdate and read through canStop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReelManager : StateMachine
{
	/// <summary>
	/// State numbers passed to StateSet and compared with m_State; isRolling tests the literal 2,
	/// so Rolling has to keep that value.
	/// </summary>
	public class eState
	{
		public	const	int		Stopped		= 1;
		public	const	int		Rolling		= 2;
	}

	public enum eType {
		Player,			//プレイヤー
		Enemy,			//Enemy
	}

	//----------------------------------------------------------
	// 定数
	//----------------------------------------------------------
	//リール間隔とスケール
	public const int   c_ReelIntervalPlayerX        = 107;	//プレイヤーの時
	/// <summary>
	/// The base value is added once to the interval-times-count width in reelWidth; with 5 player
	/// reels that gives 0 + 107 × 5 = 535.
	/// </summary>
	public const int   c_ReelIntervalBasePlayerX    = 0;	//プレイヤーの時
	public const float c_ReelPlayerScale            = 1.0f;
	public const int   c_ReelIntervalEnemyX         = 72;	//エネミーの時
    public const int   c_ReelIntervalBaseEnemyX     = 48;    //エネミーの時
    public const float c_ReelEnemyScale             = 0.8f;
	//----------------------------------------------------------
	// 変数
	//----------------------------------------------------------
	// Inspectorからの参照用
	public Transform  pivot;
	public UISprite   frameSprite;
	public GameObject prefReel;
	public GameObject reach;	//リーチ時の演出
	public GameObject combo;	//コンボ時の演出

	private	bool		m_bAutoStop = false;			//オート停止
	private	bool		m_bTouchDisable = false;		//タッチ無効
	/// <summary>
	/// Counts only the reels built from reel-set entries; empty reels are appended to m_ReelList
	/// after them and are not counted, so every loop bounded by m_nReelNum leaves them out.
	/// </summary>
	private	int			m_nReelNum;
	private	eType		m_Type;
	private List<Reel>	m_ReelList;
	/// <summary>
	/// Raised by a reel touch and cleared in the next LateUpdate, so it only reports a touch within
	/// the frame it happened.
	/// </summary>
	private	bool		m_bSomeTouch;

	/// <summary>
	/// Running state of one combo across the stops of a spin: the first reel index, how many
	/// matching symbols followed, the symbol being matched, and whether counting has been frozen.
	/// </summary>
	public class ComboData
	{
		private	int			m_nStartIndex;
		private int			m_nCount;
		private ReelTable.Data	m_Reel;
		private	bool		m_bComboStop;

		public ComboData() {}

		public int nStartIndex {
			set { m_nStartIndex = value; }
			get { return m_nStartIndex; }
		}

		/// <summary>
		/// Last reel of the run, e.g. start 2 with count 3 gives 4; a count of 0 or 1 returns 0
		/// rather than the start index.
		/// </summary>
		public int nEndIndex {
			get {
				if (m_nCount <= 1) { 
					return 0; 
				}
				return (nStartIndex + (m_nCount - 1));
			}
		}

		public int nCount {
			set { m_nCount = value; }
			get { return m_nCount; }
		}

		public ReelTable.Data reel {
			set { m_Reel = value; }
			get { return m_Reel; }
		}

		/// <summary>
		/// A run of 2 to 6 matching symbols counts as fixed; once fixed, a differing, disabled or
		/// attack-up stop freezes the count through bComboStop instead of restarting it.
		/// </summary>
		public bool isFixed {
			get {
				if (m_nCount >= 2 && m_nCount <= 6) {
					return true;
				}
				return false;
			}
		}

		public bool bComboStop {
			set { m_bComboStop = value; }
			get { return m_bComboStop; }
		}

		public void Init()
		{
			m_nStartIndex	= 0;
			m_nCount		= 0;
			// The match starts against the first table row rather than null, so the reel.Name
			// comparisons in the checks always have a symbol; a first stop matching that row
			// raises the count from 0 to 1, the same result as a restart.
			m_Reel			= ReelTable.CreateTable().tableList[0];
			m_bComboStop	= false;
		}
	}
	
	/// <summary>
	/// comboAnimData drives the combo and reach effects; comboBonusData is tracked on its own by
	/// ComboBonus_Check.
	/// </summary>
	public ComboData	comboBonusData = new ComboData();
	public ComboData	comboAnimData  = new ComboData();
	//----------------------------------------------------------------------
	static string eTAG = "ReelManager";
	/** アクセサ */
	//触れている？
	public new bool isRolling { get { return (m_State == 2); } }

	//自動停止
	public bool isAutoStop {
		get			{ return m_bAutoStop; }
		set			{ m_bAutoStop = value; }
	}

	//タッチ無効を設定
	public bool isTouchDisable {
		get			{ return m_bTouchDisable; }
		set			{ m_bTouchDisable = value; }
	}

	//タップは受け付けるかどうか
	public bool canStop{
		get{
			// Reduces to: auto stop is on or a touch arrived this frame, and touches are not
			// disabled.
			if(isAutoStop || (isSomeTouch && !isAutoStop)){
				if( !m_bTouchDisable ){
					return true;
				}
			}
			return false;
		}
	}

	public int reelNum {
		get { return m_nReelNum; }
	}

	public Reel Reel_Get(int p_nIndex) {
		// An index outside the set reels falls back to reel 0 instead of throwing, so empty reels,
		// which sit past m_nReelNum, are never returned here.
		if (p_nIndex < 0 || p_nIndex >= m_nReelNum) {
			return m_ReelList[ 0 ];
		}
			
		return (m_ReelList[ p_nIndex ]);
	}

	public bool isSomeTouch {
		get { return (m_bSomeTouch); }
	}

	public bool isOpen {
		get {
			// Open or closed is judged from the pivot scale, so during an animated close the
			// manager still reports open until the scale reaches zero.
			if (this.pivot.localScale != Vector3.zero) {
				return true;
			}

			return false;
		}
	}
	//---------------------------------
	//# 初期化
	//---------------------------------
	//プレハブからリールマネージャを動的生成
	public static ReelManager Create(
		ReelManager.eType					p_Type,					//Player関連？Enemy関連？
		string								p_ReelManagerPrefName,	//プレハブのパス
		List<ReelSetTable.Data>				p_ReelSetList,			//このバトルのリールセットのリスト
		Dictionary<string, Texture2D>		p_ReelTexture,			//このバトル用のリールテクスチャ郡のデータへの參照
		Transform							p_Parent,				//親ノード
		Vector3								p_Pos,					//親ノードのどこに配置するか
		int									p_nEmptyReelNum = 0		//空リールの個数
		)
	{
		// The manager takes its parent's layer and is attached at p_Pos before Init, which builds
		// every reel from the prefab's own prefReel.
		ReelManager reelManager = ResourceManager.PrefabLoadAndInstantiate<ReelManager>(p_ReelManagerPrefName);
		reelManager.gameObject.name		= "ReelManager" ;
		reelManager.gameObject.layer		= p_Parent.gameObject.layer;
		GameUtils.AttachChild(p_Parent.gameObject, reelManager.gameObject, p_Pos);
		reelManager.Init(
			p_Type,
			reelManager.prefReel,
			//リールセットの情報。なくても0リールだけ作られるので大丈夫。
			p_ReelSetList,
			//このバトルで使うリールのテクスチャデータ
			p_ReelTexture,
			//リールとリールの間の空白
			p_nEmptyReelNum
			);

		return (reelManager);
	}

	//初期化
	void Init(
		ReelManager.eType					p_Type,						//Player関連？Enemy関連？
		GameObject							p_ReelPref,					//リールプレハブ
		List<ReelSetTable.Data>				p_ReelSetList,				//リールセット
		Dictionary<string, Texture2D>		p_ReelTexture,				//リールテクスチャ
		int									p_nEmptyReelNum				//空リールの個数
		)
	{
		//左右の特殊リール用
		GameObject	basePrefLeft  = ResourceManager.PrefabLoad("Reel/reel_circle_2d",  true);
		// Both base prefabs are loaded once here and handed to every reel, set or empty.
		GameObject	basePrefRight = ResourceManager.PrefabLoad("Reel/reel_m_2d",  true);

		//リール間隔とスケール
		m_Type = p_Type;

		m_ReelList = new List<Reel>();
		float   fInterval ;
		float	fScale ;

		if( m_Type == eType.Player) {
			fInterval               = c_ReelIntervalPlayerX ;
			fScale                  = c_ReelPlayerScale ;
		}
		else{
			fInterval               = c_ReelIntervalEnemyX ;
			fScale                  = c_ReelEnemyScale ;
		}

		//全リール数
		int nReelNumMax = (p_ReelSetList.Count + p_nEmptyReelNum);

		//始まりの位置
		Vector3 vPos = new Vector3( -(fInterval * ((nReelNumMax - 1) / 2.0f)), 0, 0);

		// Layout example: 5 player reels start at x = -(107 × 2) = -214 and step by 107 up to 214,
		// centring the row on the pivot; empty reels take the slots after the set reels.
		Vector3 sc  = new Vector3(fScale, fScale, 1);

		//リール枚数
		m_nReelNum = 0;

		//Combo情報
		this.comboBonusData	= new ComboData();
		// Fresh combo objects are created and then reset through Combo_Init, so both start at
		// count 0 with the first table row as the symbol to match.
		this.comboAnimData	= new ComboData();
		Combo_Init();

		//リールの生成
		foreach(ReelSetTable.Data Data in p_ReelSetList) {
			Reel reel = Reel.Create(
				p_ReelPref,
				//このリールで何番目か
				m_nReelNum,
				//リール図柄の情報。
				def.instance.reelTable,
				//リールDataの情報。
				Data,
				//このバトルで使うリールのテクスチャデータ
				p_ReelTexture,
				//リール土台左右画像
				basePrefLeft,
				basePrefRight,
				//親
				pivot,
				//位置
				vPos,
				//リールの縮小
				sc				);
			// Each reel reports touches back to this manager, and manual control on the reel
			// itself is switched off.
			reel.onReelTouched			= onReelTouched;
			reel.onReelDragStart		= onReelDragStart;
			reel.onReelDragEnd			= onReelDragEnd;
			reel.enableManual			= false;
			vPos.x					+= fInterval;
			m_ReelList.Add (reel);
			// Incremented only for set reels, so after this loop m_nReelNum equals the number of
			// reel-set entries and the empty reels below are numbered from there.
			++m_nReelNum;
		}

		for( int i = 0 ; i < p_nEmptyReelNum ; i++ ){
			// Empty reels receive null reel data and are not added to m_nReelNum.
			Reel reel = Reel.Create(
				p_ReelPref,
				//このリールで何番目か
				m_nReelNum + i,
				//リール図柄の情報。
				def.instance.reelTable,
				//リールDataの情報。
				null,
				//このバトルで使うリールのテクスチャデータ
				p_ReelTexture,
				//リール土台左右画像
				basePrefLeft,
				basePrefRight,
				//親
				pivot,
				//位置
				vPos,
				//リールの縮小
				sc				);
			reel.onReelTouched			= onReelTouched;
			reel.onReelDragStart		= onReelDragStart;
			reel.onReelDragEnd			= onReelDragEnd;
			reel.enableManual			= false;
			vPos.x					+= fInterval;
			m_ReelList.Add (reel);
		}

		//リールの横の幅にスプライトの幅を合わせる
		frameSprite.width = (int)reelWidth;

		//タッチ無効
		//タッチ無効を設定
		m_bTouchDisable = false ;

		// StateInit runs last, once the reel list and counters exist.
		StateInit();
	}

	public float reelWidth{
		get{ 
			float fInterval ;
			float iBase ;
			if( m_Type == eType.Player) {
				fInterval = c_ReelIntervalPlayerX ;
				iBase     = c_ReelIntervalBasePlayerX ;
			}
			else{
				fInterval = c_ReelIntervalEnemyX ;
				iBase     = c_ReelIntervalBaseEnemyX ;
			}


			// Enemy example: 3 reels give 48 + 72 × 3 = 264.
			return (iBase + fInterval*m_ReelList.Count);
		}
	}

	void Start(){
	}

	void Update(){
		StateUpdate ();

		switch( m_State ){
			//---------------------
			// 完全に停止した状態
			//---------------------
		case	eState.Stopped :
			break ;

			//---------------------
			// 回転中
			//---------------------
		case	eState.Rolling :
			//一つもリールが回っていなければ状態を遷移させる
			if ( !isRolling_SomeReel() ) {
				// Only set reels are checked, so a spin in which no reel started, all disabled or
				// empty, drops back to Stopped on the next frame.
				this.StateSet(eState.Stopped, false);
			}
			break ;
		}
	}

	/// <summary>
	/// Unity runs LateUpdate after every Update in the frame, so a touch flag raised earlier in the
	/// frame stays visible to canStop until this point.
	/// </summary>
	void LateUpdate()
	{
		//１フレームで一回だけ操作をにゅーりょくうけつけるようにしている
		m_bSomeTouch = false ;
	}

	/// <summary>
	/// The reel number is ignored; a touch on any reel raises the one shared flag.
	/// </summary>
	public void onReelTouched(int p_nReelID)
	{
		//一回だけしか発動しない
		m_bSomeTouch = true ;


	}

	public void onReelDragStart(int p_nReelID)
	{
	}

	public void onReelDragEnd(int p_nReelID)
	{
	}

	//---------------------------------------------
	public void Rolling_Start()
	{
		// Disabled and empty reels stay still, yet the manager enters Rolling even when no reel
		// started.
		for (int i = 0; i < m_nReelNum; i++) {
			Reel Item = Reel_Get(i);
			if (!Item.bDisableState) {
				if (!Item.isEmptyReel) {
					Item.Rolling_Start();
				}
			}
		}

		StateSet(eState.Rolling, true);
	}


	//全ての使用リールが使用不可かどうか
	public bool AllDisableState()
	{
		// True only when every set reel is disabled; with zero set reels it returns true.
		for (int i = 0; i < m_nReelNum; i++) { 
			Reel Item = Reel_Get(i);
			if (!Item.bDisableState) {
				return (false);
			}
		}
		return (true);
	}

	//使用不可のリールが一つでもあるかどうか（リーチ発動）
	public bool AnyDisableState()
	{
		// Walks every reel in the list, empty ones included; Close uses this to keep the reels
		// showing during a reach.
		foreach (Reel item in m_ReelList) {
			if (item.bDisableState) {
				return (true);
			}
		}

		return (false);
	}

	/// <summary>
	/// Despite the name, counts the set reels that are not disabled.
	/// </summary>
	public int AllDisableNum()
	{
		int Ret = 0 ;
		for (int i = 0; i < m_nReelNum; i++) {
			Reel Item = Reel_Get(i);
			if (!Item.bDisableState) {
				++Ret;
			}
		}
		return (Ret);
	}
		
	public void Rolling_StopForPlayer(
		int p_nReelNo,							//停止させるリールの番号
		System.Action<ReelCell> p_Callback, 	//全リールが終わったよ通知用
		System.Action<System.Action<int>> p_Control,	//バトルコントローラへの制御
		int							p_nStopIndex = -1)
	{
		// A reel number past the set reels, or a disabled reel, is treated as already finished:
		// the callback fires at once with null and no stop is counted toward achievements.
		if( p_nReelNo >= m_nReelNum ){
			//範囲外のリールを止めようとしたら
			if (p_Callback != null) {
				//全部止まったので、コールバックを呼ぶ
				p_Callback(null);
			}

			return;
		}

		Reel Reel = Reel_Get(p_nReelNo);

		if (Reel.bDisableState) {
			if( p_Callback != null ){
				//全部止まったので、コールバックを呼ぶ
				p_Callback( null ) ;
			}

			return;
		}

		GameInfo.instance.myInfo.AchieveCounter_Add(NMyInfo.eAchivement.StopReel, 1);

		// -1 lets the player pick the stop through p_Control; any other value stops the reel on
		// that index through the enemy path, which takes no p_Control.
		if (p_nStopIndex == -1) {
			Reel.Rolling_StopForPlayer(p_Callback, p_Control);
		} else {
			Reel.Rolling_StopForEnemy(p_nStopIndex, p_Callback);
		}

	}

	public void Rolling_StopForForce(
		int p_nReelNo,							//停止させるリールの番号
		int p_nStopIndex,						//停止させるアイテム
		System.Action<ReelCell> p_Callback )	//全リールが終わったよ通知用
	{
		// Reel numbers past the set reels are ignored; otherwise the reel stops on the given
		// index, with no achievement count.
		if( p_nReelNo >= m_nReelNum ){
			return;
		}

		Reel Reel = m_ReelList[p_nReelNo];

		Reel.Rolling_StopForEnemy(p_nStopIndex, p_Callback);

	}

	//ひとつでもロール中かどうか
	public bool isRolling_SomeReel()
	{
		// Empty reels lie outside m_nReelNum, so only set reels decide whether the row is still
		// rolling.
		for (int i = 0; i < m_nReelNum; i++) {
			Reel item = m_ReelList[i];
			if( item.isRolling ){
				return true ;
			}
		}
		return false;
	}

	//停止しているセルの名前
	public List<string> ReelName_GetList()
	{
		List<string> ReelNameList = new List<string>();
		for (int i = 0; i < m_nReelNum; i++) {
			Reel Item = m_ReelList[i];
			ReelCell Cell = Item.StopCell;
			// Stops at the first reel with no stopped cell, so the list holds only the names of
			// the leading stopped reels.
			if( Cell == null ) {
				return( ReelNameList );
			}
			ReelTable.Data ReelData = Cell.reelData;
			ReelNameList.Add(ReelData.Name);
		}
		return( ReelNameList );
	}

	//停止しているセルのコマンドの数を返す。未使用リールは無視する
	public int ReelCmd_CountGet(obvitro.consts.eREELCMD p_ReelCmd)
	{
		int	nCount = 0;
		for (int i = 0; i < m_nReelNum; i++) {
			Reel Item = m_ReelList[i];
			// Disabled reels are skipped before their cell is read; an enabled reel with no
			// stopped cell ends the count early with what was found so far.
			if (Item.bDisableState) {
				continue;
			}
			ReelCell Cell = Item.StopCell;
			if( Cell == null ) {
				return( nCount );
			}
			if( Cell.reelData.Reel == p_ReelCmd ) {
				++nCount;
			}
		}
		return( nCount );
	}

	//指定したコマンドのリールデータのリストを返す
	public List<ReelTable.Data> Reel_DataGet(obvitro.consts.eREELCMD p_ReelCmd)
	{
		List<ReelTable.Data>	m_Table = new List<ReelTable.Data>();
		for (int i = 0; i < m_nReelNum; i++) {
			Reel Item = m_ReelList[i];
			ReelCell Cell = Item.StopCell;
			if( Cell.reelData.Reel == p_ReelCmd ) {
				m_Table.Add(Cell.reelData);
			}
		}
		return( m_Table );
	}

	//停止しているセルのコマンドを持つリールのリストを返す
	public List<int> ReelCmd_IndexGet(obvitro.consts.eREELCMD p_ReelCmd, bool p_bDisableCheck = true)
	{
		List<int> a_List = new List<int>();
		for (int i = 0; i < m_nReelNum; i++) {
			Reel Item = m_ReelList[i];
			// With p_bDisableCheck false, disabled reels are included too; the returned numbers
			// are reel indices, not cell indices.
			if ( p_bDisableCheck && Item.bDisableState) {
				continue;
			}
			ReelTable.Data ReelData = Item.StopCell.reelData;
			if( ReelData.Reel == p_ReelCmd ) {
				a_List.Add(i);
			}
		}
		return( a_List );
	}

	//全体の図柄の入れ替え
	public void AllCellChange(string p_ToReelName, Texture2D p_Tex)
	{
		if (p_Tex == null) {
			return;
		}

		ReelTable table  = def.instance.reelTable;
		ReelTable.Data Data  = table.tableByName[ p_ToReelName ];
		foreach( Reel item in m_ReelList ) {
			//使用していないリールはスキップ
			if (item.nCellNum_All == 0 || item.bDisableState) {
				continue;
			}
			item.isReelChange = true;
			for( int i = 0 ; i < item.nCellNum_All ; i++ ){
				ReelCell cell = item.ReelCell_Get(i);
				cell.Set(Data,p_Tex);
			}
		}
	}

	//指定したリールだけの図柄の入れ替え
	public void AllCellChange(string p_ToReelName, Texture2D p_Tex, int p_nReelIndex)
	{
		if (p_Tex == null) {
			return;
		}

		ReelTable table  = def.instance.reelTable;
		ReelTable.Data Data  = table.tableByName[ p_ToReelName ];

		Reel item = m_ReelList[p_nReelIndex];
		//使用していないリールはスキップ
		if (item.nCellNum_All == 0) {
			return;
		}

		item.isReelChange = true;
		for( int i = 0 ; i < item.nCellNum_All ; i++ ){
			ReelCell cell = item.ReelCell_Get(i);
			cell.Set(Data,p_Tex);
		}
	}

	//図柄の入れ替え
	public void CellChange(obvitro.consts.eREELCMD p_FromCmd, string p_ToReelName, Texture2D p_Tex)
	{
		if (p_Tex == null) {
			return;
		}

		ReelTable table  = def.instance.reelTable;
		List<string> listFromReelName = new List<string>();
		ReelTable.Data Data  = table.tableByName[ p_ToReelName ];
		// Collects every table symbol name carrying p_FromCmd, then replaces the matching cells on
		// all set reels, disabled ones included; a reel is flagged only if at least one of its
		// cells matched.
		foreach( ReelTable.Data item in table.tableList ) {
			if( item.Reel != p_FromCmd ) {
				continue;
			}
			listFromReelName.Add( item.Name );
		}
		for (int j = 0; j < m_nReelNum; j++) {
			Reel item2 = m_ReelList[j];
			for( int i = 0 ; i < item2.nCellNum_All ; i++ ){
				ReelCell cell = item2.ReelCell_Get(i);
				if( !listFromReelName.Contains( cell.reelData.Name ) ) {
					continue;
				}
				if( !item2.isReelChange ) {
					item2.isReelChange = true;
				}
				cell.Set(Data,p_Tex);
			}
		}
	}

	public void Open(bool p_bIsAnim = true)
	{
		if (isOpen) {
			return;
		}

		pivot.gameObject.SetActive(true);

		if (p_bIsAnim) {
			// The animated open starts at 0.1 scale and stretches to full width over 1 s, while a
			// second tween, delayed 0.3 s, raises it to full height over 0.5 s.
			pivot.localScale = new Vector3(0.1f, 0.1f, 1.0f);
			iTween.ScaleTo(this.pivot.gameObject,
				iTween.Hash("scale", new Vector3(1.0f, 0.1f, 1.0f),
					"islocal", true,
					"easetype", iTween.EaseType.easeOutElastic, "time", 1.0f));
			iTween.ScaleTo(this.pivot.gameObject,
				iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f),
					"islocal", true,
					"easetype", iTween.EaseType.easeOutElastic, "time", 0.5f, "delay", 0.3f));
		}
		else {
			pivot.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}

	public void Close(bool p_bIsAnim = true)
	{
		// A reach in progress, shown by any disabled reel, blocks closing.
		if (AnyDisableState()) {
			//リーチ演出中は消さない
			return;
		}

		if (!isOpen) {
			return;
		}

		// The animated path squashes the height and then scales to zero but leaves the pivot
		// active; only the instant path deactivates it.
		if (p_bIsAnim) {
			iTween.ScaleTo(this.pivot.gameObject,
				iTween.Hash("scale", new Vector3(1.0f, 0.1f, 1.0f),
					"islocal", true,
					"easetype", iTween.EaseType.linear, "time", 0.1f));
			iTween.ScaleTo(this.pivot.gameObject,
				iTween.Hash("scale", Vector3.zero,
					"islocal", true,
					"easetype", iTween.EaseType.easeOutCubic, "time", 0.2f, "delay", 0.2f));
		}
		else {
			pivot.localScale = Vector3.zero;
			pivot.gameObject.SetActive(false);
		}
	}

	public bool isReelChange
	{
		get {
			// True if any reel, empty ones included, has its isReelChange flag set, which the
			// cell-change methods above raise.
			foreach (Reel item in m_ReelList) {
				if (item.isReelChange) {
					return true;
				}
			}
			return false;
		}
	}

	//コンボの確認
	public void Combo_Check(int p_nReelNo, Transform p_ReachParent = null)
	{
		Reel			Reel	= Reel_Get(p_nReelNo);
		ReelTable.Data	Data	= Reel.StopCell.reelData;

		TADebug.Log(eTAG, "停止した図柄：" + Data.Reel);

		//攻撃補正図柄はコンボのカウントに入れない
		if (Data.Reel == obvitro.consts.eREELCMD.ATTACK_UP) {
			if (this.comboAnimData.isFixed) {
				//カウント数が固定した状態なら、機能不能にする
				this.comboAnimData.bComboStop = true;
			}

			if (!this.comboAnimData.isFixed) {
				this.comboAnimData.nCount		= 0;
				this.comboAnimData.nStartIndex	= p_nReelNo;
				this.comboAnimData.reel			= Data;

				TADebug.Log(eTAG, "攻撃補正図柄はコンボしない");
			}

			return;
		}

		//使用不可のリールの場合、リーチ・コンボは開始されない
		if (Reel.bDisableState) {
			if (!this.comboAnimData.isFixed) {
				this.comboAnimData.nCount		= 0;
				this.comboAnimData.nStartIndex	= (p_nReelNo + 1);
			}
			else {
				this.comboAnimData.bComboStop	= true;
			}
			return;
		}

		//何も停止しなかったらカウントを止める
		if (Data.Name != comboAnimData.reel.Name) {
			if (comboAnimData.isFixed) {
				this.comboAnimData.bComboStop	= true;
			}
			else {
				this.comboAnimData.nCount		= 1;
				this.comboAnimData.reel			= Data;
				this.comboAnimData.nStartIndex	= p_nReelNo;
			}
		}
		else {
			if (!this.comboAnimData.bComboStop) {
				++this.comboAnimData.nCount;
				//リーチの確認(リーチはコンボ演出後に出るようにする)
				if (p_ReachParent != null) {
					if (p_nReelNo < m_nReelNum - 1) {
						Reach_Exec(p_ReachParent);
					}
				}
			}

		}
	}

	//全リールを暗くする正しくは暗くする色
	public void AllReel_Darken(bool p_bIsDarken)
	{
		for (int i = 0; i < m_nReelNum; i++) {
			Reel item = m_ReelList[i];
			item.Darken(p_bIsDarken);
		}
	}

	//全リールを強制停止状態に設定する
	public void AllReel_ForcedStop(bool p_IsForcedStop)
	{
		for (int i = 0; i < m_nReelNum; i++) {
			Reel item = m_ReelList[i];
			item.bForcedStop = p_IsForcedStop;
		}
	}

	//コンボの演出
	public IEnumerator ComboAnimation_Exec(Transform p_Parent)
	{
		// The effect is centred between the first and last reels of the run and placed 200 units
		// below them; e.g. with 5 player reels, start 1 and count 4, the reels sit at -107 and
		// 214, giving x = 53.5.
		Vector3 Pos       = this.m_ReelList[comboAnimData.nStartIndex].transform.localPosition;
		Reel    StartReel = this.m_ReelList[comboAnimData.nStartIndex];
		Reel    EndReel   = this.m_ReelList[comboAnimData.nStartIndex + (comboAnimData.nCount - 1)];

		//真ん中にする
		Pos.x      = (StartReel.transform.localPosition.x + EndReel.transform.localPosition.x) / 2.0f;
		Pos.y      = -200;

		string			FxName				= string.Empty;
		SoundHelper.eNo	SeNo				= SoundHelper.eNo.Dummy;

		//4・5・6連の演出
		if (comboAnimData.nCount >= 4 && comboAnimData.nCount <= 6) {
			switch (comboAnimData.reel.Name) {
			case "ハズレ":
				FxName	= string.Format("ハズレ{0}連", comboAnimData.nCount);
				SeNo	= SoundHelper.eNo.se_combo_miss;
				break;

			case "攻撃":
				FxName	= string.Format("攻撃（剣）　{0}連", comboAnimData.nCount);
				SeNo	= SoundHelper.eNo.se_combo_critical;
				break;

			case "強打":
				FxName	= string.Format("強打（双剣）　{0}連", comboAnimData.nCount);
				SeNo	= SoundHelper.eNo.se_combo_critical;
				break;

			case "クリティカル":
				FxName	= string.Format("クリティカル　{0}連", comboAnimData.nCount);
				SeNo	= SoundHelper.eNo.se_combo_critical;
				break;

			case "防御":
				FxName	= string.Format("防御（盾）　{0}連", comboAnimData.nCount);
				SeNo	= SoundHelper.eNo.se_combo_exp;
				break;

			case "優れた防御":
				FxName	= string.Format("優れた防御（緑盾）　{0}連", comboAnimData.nCount);
				SeNo	= SoundHelper.eNo.se_combo_exp;
				break;

			case "ウルトラ防御":
				FxName	= string.Format("ウルトラ防御（紫盾）　{0}連", comboAnimData.nCount);
				SeNo	= SoundHelper.eNo.se_combo_exp;
				break;

			case "コイン":
				FxName	= string.Format("コイン　{0}連", comboAnimData.nCount);
				SeNo	= SoundHelper.eNo.se_combo_coinbox;
				break;

			case "コインBOX":
				FxName	= string.Format("宝箱　{0}連", comboAnimData.nCount);
				SeNo	= SoundHelper.eNo.se_combo_coinbox;
				break;

			case "HP回復":
				FxName	= string.Format("ハート回復　{0}連", comboAnimData.nCount);
				SeNo	= SoundHelper.eNo.se_combo_life;
				break;
			}
		}
		else if (comboAnimData.nCount == 3) {
			//共通演出

			yield return StartCoroutine(CommonCombo_Exec(Pos, p_Parent));
		}

		// Runs of 3 to 6 count toward the combo achievement; a run of 3 has already played the
		// shared effect above.
		if (comboAnimData.nCount >= 3 && comboAnimData.nCount <= 6) {
			GameInfo.instance.myInfo.AchieveCounter_Add(NMyInfo.eAchivement.ComboDirection, 1);
		}

		// Needs both an effect name and a sound; the effect is looked up in the fx table by that
		// name and awaited until its animation ends and it is destroyed.
		if (!string.IsNullOrEmpty(FxName) && SeNo != SoundHelper.eNo.Dummy) {
			SoundHelper.instance.SePlay(SeNo);

			GameObject Effect = FxDraw.Create(def.instance.fxTable.table[FxName], p_Parent, Pos).gameObject;
			yield return StartCoroutine(ComboAnimEndWait_Exec(Effect));
		}
	}

	//演出を再生して終わったら消す
	public IEnumerator ComboAnimEndWait_Exec(GameObject p_Effect, string p_Trig = "")
	{
		// The Animator comes from the effect's first child; the layer 0 state length is read one
		// frame after the optional trigger, and the effect is destroyed after that many seconds,
		// followed by a further 0.3 s wait.
		Animator Anim = p_Effect.transform.GetChild(0).GetComponent<Animator>();

		//トリガーを引く場合があれば、引く
		if (!string.IsNullOrEmpty(p_Trig)) {
			Anim.SetTrigger(p_Trig);
		}

		//レイアウトの再計算の為、一度停止
		yield return 0;
		float fDuration	= Anim.GetCurrentAnimatorStateInfo(0).length;

		//演出の終了を待つ
		yield return new WaitForSeconds(fDuration);

		Destroy(p_Effect);

		//制御を戻す前にウエイト
		yield return new WaitForSeconds(0.3f);
	}

	//コンボ情報を初期化
	public void Combo_Init()
	{
		// Resets both combo objects to count 0 with the first table row as the symbol to match.
		this.comboAnimData.Init();
		this.comboBonusData.Init();
	}

	//ミニゲームのコンボチェック
	public void ComboBonus_Check(BattleCharWork p_Target, int p_nReelNo, bool isPlayer)
	{
		// Same rules as Combo_Check, applied to comboBonusData, but no reach effect is triggered
		// from here.
		Reel Reel = Reel_Get(p_nReelNo);
		ReelCell Cell = Reel.StopCell;
		ReelTable.Data ReelData = Cell.reelData;

		//攻撃補正図柄は無視する
		if (Cell.reelData.Reel == obvitro.consts.eREELCMD.ATTACK_UP) {
			// This branch resets comboBonusData and stores the symbol on it.
			if (!this.comboBonusData.isFixed) {
				this.comboBonusData.nCount		= 0;
				this.comboBonusData.nStartIndex	= 0;
				this.comboBonusData.reel			= ReelData;
			}
			return;
		}
		//使用不可のリールの場合、コンボカウント・リーチ演出終了
		if (Reel.bDisableState) {
			if (!this.comboBonusData.isFixed) {
				this.comboBonusData.nCount		= 0;
				this.comboBonusData.nStartIndex	= (p_nReelNo + 1);
			}
			else {
				this.comboBonusData.bComboStop	= true;
			}
			return;
		}

		//連続判定（EnemyリールはLuckyリールのみ）
		if (ReelData.Name == this.comboBonusData.reel.Name) {

			// A frozen run keeps its count even when the same symbol stops again.
			if(	!this.comboBonusData.bComboStop) {
				//コンボが可能だった場合
				++this.comboBonusData.nCount;
			}
		}
		else {
			//固定化されていたなら、以降、コンボカウントは上昇しないようにする
			if (this.comboBonusData.isFixed) {
				this.comboBonusData.bComboStop	= true;
				return;
			}

			//前と同じでなかったら以前のコンボはクリアして、再度カウント
			this.comboBonusData.reel		= ReelData;
			this.comboBonusData.nCount		= 1;
			this.comboBonusData.nStartIndex	= p_nReelNo;
		}
	}

	//リーチ演出
	public void Reach_Exec(Transform p_Parent)
	{
		// A reach is shown only for runs of 2 to 5.
		if (comboAnimData.nCount < 2 || comboAnimData.nCount > 5) {
			return;
		}

		//攻撃・攻撃補正・回復・防御以外を対象にリーチ演出しない（FXがI-741に存在しないため。要望が出ればFXを作成する）
		if (this.comboAnimData.reel.Reel == obvitro.consts.eREELCMD.NONE
		 || this.comboAnimData.reel.Reel == obvitro.consts.eREELCMD.ATTACK_UP) {
			return;
		}

		//既に前回の消し忘れがあったら消す
		if (reach != null) {
			// Only one reach effect exists at a time; the previous one is destroyed before the new
			// one is stored in the field.
			Destroy(reach);
			reach = null;
		}

		Vector3	Pos			= Vector3.zero;
		reach				= FxDraw.Create("P_reel_reach", p_Parent, Pos).gameObject;
		Animator Anim		= reach.GetComponentInChildren<Animator>();
		// The trigger number is one less than the run length, e.g. a run of 3 fires reach2.
		string Trig			= "reach" + (this.comboAnimData.nCount - 1).ToString();
		Anim.SetTrigger(Trig);
	}

	//コンボ（共通）
	public IEnumerator CommonCombo_Exec(Vector3 p_Pos, Transform p_Parent)
	{
		GameObject Effect		= FxDraw.Create("P_reel_combo", p_Parent, p_Pos).gameObject;
		// The trigger number equals the run length, e.g. combo3 for a three-reel run, and the
		// coroutine waits until that effect has played and been destroyed.
		string Trig				= "combo" + this.comboAnimData.nCount.ToString();
		yield return StartCoroutine(ComboAnimEndWait_Exec(Effect, Trig));
	}
}
