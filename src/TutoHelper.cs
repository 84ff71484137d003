/*
 * Keeps each tutorial's done state as one bit of GameInfo.instance.tutoCompleteFlag, where bit n
 * belongs to the eTuto value n, and calls GameInfo.Save after every change. needTutorial starts
 * from that bit and then applies per-tutorial conditions on features, owned cats and items, and
 * the current map, area and point; some branches also reset or mark flags as a side effect. Create
 * builds the single persistent object and runs Init, which rewinds tutorials whose follow-up is
 * not yet done. The same object shows one selection frame and one finger cursor at a time over UI
 * targets, and records a forward-only guide step.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class TutoHelper : MonoBehaviour {

	/// <summary>
	/// チュートリアル番号
	/// </summary>
	public enum eTuto : int {
		/// <summary>
		/// Values double as bit positions in the 64-bit completion flag, so each must stay below
		/// 64; 24 to 26 are not used, and t100 lies above tMAX.
		/// </summary>
		Dummy	= 0,
		t001	= 1,
		t002	= 2,
		t003	= 3,
		t004	= 4,
		t005	= 5,
		t006	= 6,
		t007	= 7,
		t008	= 8,
		t009	= 9,
		t010	= 10,
		t011	= 11,
		t012	= 12,
		t013	= 13,
		t014	= 14,
		t015	= 15,
		t016	= 16,
		t017	= 17,
		t018	= 18,
		t019	= 19,
		t020	= 20,
		t021	= 21,
		t022	= 22,
		t023	= 23,
		t099	= 27,
		t015_2	= 28,
		t017_2	= 29,
		t010_2	= 30,
		/// <summary>
		/// tMAX bounds the loops in isAllCompleted and AllCompleted, so only values below 31 take
		/// part there; t100 is reached only through isCompleted, Completed and Reset.
		/// </summary>
		tMAX	= 31,
		t100	= 32,
	}

	/// <summary>
	/// Cached single instance shared by instance, Create and ColdInit.
	/// </summary>
	private static TutoHelper	s_Instance;

	private GameObject			m_FingerPointer;		// フィンガーポインタ
	public bool					isResume;				// スリープから復帰した
	private GameObject			m_SelectFrame;			// 選択中フレーム

	private static string eTAG = "TutoHelper";

	/// <summary>
	/// Creates the object on first use and keeps it across scene loads, but unlike Create it does
	/// not run Init, so the flag clean-up in Init is skipped on this path.
	/// </summary>
	public static TutoHelper instance {
		get {
			if( s_Instance != null ) { return s_Instance; }
			s_Instance	= new GameObject( "TutoHelper" ).AddComponent<TutoHelper>();
			DontDestroyOnLoad( s_Instance.gameObject );
			return( s_Instance );
		}
	}

	/// <summary>
	/// コールド起動用の初期化.
	/// </summary>
	public static void ColdInit() {
		// Only drops the cached reference; an existing object is not destroyed here, and the next
		// instance or Create call makes a fresh one.
		s_Instance	= null;
	}

	/// <summary>
	/// 作成
	/// </summary>
	/// <returns></returns>
	public static TutoHelper Create() {
		// Any earlier object is destroyed first so only one exists, then the new one runs Init,
		// which may rewrite and save the flags.
		if( s_Instance != null ) {
			Destroy( s_Instance.gameObject );
			s_Instance	= null;
		}
		s_Instance	= new GameObject( "TutoHelper" ).AddComponent<TutoHelper>();
		DontDestroyOnLoad( s_Instance.gameObject );
		s_Instance.Init();

		return( s_Instance );
	}

	/// <summary>
	///	初期設定
	/// </summary>
	void Init() {
		// Until t002 is done, the tutorials that depend on it are rewound and the clear count of
		// def.c_DefaultAreaNo on map 1 is reset.
		if( isCompleted( eTuto.t002 ) == false ) {
			Reset( eTuto.t003 );										// ウレル-３
			Reset( eTuto.t008 );										// 異常パターンを検知したメッセージ
			Reset( eTuto.t018 );										// 境界の痕跡
			GameInfo.instance.myInfo.AreaClearCount_Reset( 1, def.c_DefaultAreaNo );	// 都市部エリアを最初からやる
		}
		// Without t019, ItemBox_Attach(0, 0) is called and t007 is reset so that tutorial can run
		// again.
		if( isCompleted( eTuto.t019 ) == false ) {
			GameInfo.instance.myInfo.ItemBox_Attach( 0, 0 );
			Reset( eTuto.t007 );
		}
		// Each earlier tutorial is rewound while its follow-up is undone: t004 until t006, t010
		// until t010_2, t017 until t017_2.
		if( isCompleted( eTuto.t006 ) == false ) { Reset( eTuto.t004 ); }
		if( isCompleted( eTuto.t010_2 ) == false ) { Reset( eTuto.t010 ); }
		if( isCompleted( eTuto.t017_2 ) == false ) { Reset( eTuto.t017 ); }
		// If def.c_TutoCompAreaNo on map 1 already has clears, t099 is marked done; every Reset
		// and Completed in Init saves separately.
		if( (GameInfo.instance.myInfo.AreaClearCount_Get( 1, def.c_TutoCompAreaNo ) > 0) &&
			(isCompleted( eTuto.t099 ) == false) ) {
			// チート疑惑
			Completed( eTuto.t099 );
		}
	}

	/// <summary>
	/// チュートリアルが必要か
	/// </summary>
	/// <returns></returns>
	public bool needTutorial( eTuto p_Tuto ) {
		// Starts as not yet completed; most cases below can only turn it false, t003 can force it
		// true and t016 replaces it. Several cases change flags and save, so calling this is not
		// read-only.
		bool ret = (isCompleted( p_Tuto ) == false);
		switch( p_Tuto ) {
			// When t002 is not done, t003 is reset together with t008 and the default area count,
			// and true is returned whatever the t003 bit said.
			case eTuto.t003:	// ウレル-３
				if( isCompleted( eTuto.t002 ) == false ) {
					Reset( eTuto.t003 );
					Reset( eTuto.t008 );									// 異常パターンを検知したメッセージ
					GameInfo.instance.myInfo.AreaClearCount_Reset( 1, def.c_DefaultAreaNo );	// 都市部エリアを最初からやる
					ret = true;
				}
				break;
			case eTuto.t004:	// ミケちゃん
				if( (GameInfo.instance.myInfo.Feauture_isEnable( NMyInfo.eFeauture.BattleParty ) == false) ||
					(GameInfo.instance.myInfo.Cat_Find( def.c_TutoPartyCat ) == null) ||
					(isCompleted( eTuto.t019 ) == false) ) {
					ret = false;
				}
				// Only map 1, area 21 can show it; this runs after the other checks.
				if( GameInfo.instance.currentMapNo != 1 || GameInfo.instance.currentAreaNo != 21 ) { ret = false; }
				break;
			case eTuto.t005:	// アイテムトレイン
				if( (GameInfo.instance.myInfo.Feauture_isEnable( NMyInfo.eFeauture.BattleExpBoost ) == false) ||
					(isCompleted( eTuto.t022 ) == false) ) {
					ret = false;
				}
				if( GameInfo.instance.currentMapNo != 1 || GameInfo.instance.currentAreaNo != 21 ) { ret = false; }
				break;
			case eTuto.t006:	// 表示順番入れ替え
				if( (GameInfo.instance.myInfo.Feauture_isEnable( NMyInfo.eFeauture.BattleParty ) == false) ||
					(GameInfo.instance.myInfo.cats.Count < 2) ||
					(isCompleted( eTuto.t004 ) == false) ) {
					ret = false;
				}
				// Without the tutorial cat, t006 is marked done and saved, so later calls return
				// false through the completion bit.
				if( GameInfo.instance.myInfo.Cat_Find( def.c_TutoPartyCat ) == null ) { instance.Completed( p_Tuto ); ret = false; }
				break;
			case eTuto.t007:	// テーブル装備チュートリアル
				if( (GameInfo.instance.myInfo.Feauture_isEnable( NMyInfo.eFeauture.BattleUseItem ) == false) ||
					(GameInfo.instance.currentMapNo != 1) || (GameInfo.instance.currentAreaNo != 19 ) ||
					(GameInfo.instance.isBattleFirstPoint() == false) ) { ret = false; }
				// If the tutorial item is already in the item box (index not -1), t007 is marked
				// done and saved.
				if( GameInfo.instance.myInfo.ItemBox_IndexGet( def.c_TutoItemBoxItemName ) != -1 ) { instance.Completed( p_Tuto ); ret = false; }
				break;
			case eTuto.t008:	// 境界線の痕跡
				if( (GameInfo.instance.isBattleFirstPoint() == false) ||
					(isCompleted( eTuto.t002 ) == true) ) { ret = false; }
				break;
			case eTuto.t010:	// あわただしい部屋
			case eTuto.t010_2:	// あわただしい部屋２
				// t010_2 waits for t010; both then need the Election feature.
				if( (p_Tuto == eTuto.t010_2) && (isCompleted( eTuto.t010 ) == false) ) { ret = false; break; }
				if( GameInfo.instance.myInfo.Feauture_isEnable( NMyInfo.eFeauture.Election ) == false ) { ret = false; }
				break;
			case eTuto.t012:	// スキル入手
				if( isCompleted( eTuto.t002 ) == false ) { Reset( p_Tuto ); ret = false; }
				break;
			case eTuto.t015:	// 牙を定める部屋。チュートリアル
				if( isCompleted( eTuto.t002 ) == false ) { Reset( p_Tuto ); ret = false; }
				break;
			case eTuto.t016:	// ツヨイの設定
				List<NCat> aCats = GameInfo.instance.myInfo.Cat_GetFiltered( true, true );
				// Result is only whether the filtered cat list is non-empty; the t016 completion
				// bit does not enter into it.
				ret = (aCats.Count > 0);
				break;
			case eTuto.t017:	// エクエスの合成
			case eTuto.t017_2:	// エクエスの合成（変異実装後）
				if( (p_Tuto == eTuto.t017_2) && (isCompleted( eTuto.t017 ) == false) ) { ret = false; break; }
				if( GameInfo.instance.myInfo.Feauture_isEnable( NMyInfo.eFeauture.ItemMix ) == false )	{ ret = false; break; }
				// Needs the ItemMix feature, at least one weapon and at least one ATOM_LV
				// material, checked in that order with an early break.
				List<NItem> aEquips = GameInfo.instance.myInfo.Item_GetFiltered( obvitro.consts.eITEMTYPE.WEAPON, true, false );
				if( aEquips.Count <= 0 ) { ret = false; break; }
				List<NItem> aSozai = GameInfo.instance.myInfo.Item_GetFiltered( obvitro.consts.eITEMTYPE.ATOM_LV, false, false );
				if( aSozai.Count <= 0 ) { ret = false; break; }
				// ret is still true here only if this tutorial is not completed; it stays true
				// only when some material's itemID is outside c_EventHellSozai and then some
				// weapon's itemID is outside c_EventHellEquips. If every owned material is listed
				// in c_EventHellSozai, the result is false.
				if( ret ) {
					ret = false;
					foreach( NItem aSozaiItem in aSozai ) {
						if( Array.IndexOf( def.c_EventHellSozai, aSozaiItem.itemID ) == -1 ) {
							ret = true;
							break;
						}
					}
				}
				if( ret ) {
					ret = false;
					foreach( NItem aEquipsList in aEquips ) {
						if( Array.IndexOf( def.c_EventHellEquips, aEquipsList.itemID ) == -1 ) {
							ret = true;
							break;
						}
					}
				}
				break;
			case eTuto.t018:	// 境界の痕跡。都市部エリアのライターだけ
				// Only map 1, area 18, point 2.
				if( GameInfo.instance.currentMapNo != 1 || GameInfo.instance.currentAreaNo != 18 || GameInfo.instance.currentPointNo != 2 ) { ret = false; }
				break;
			case eTuto.t019:	// 炎の原野
				if( (GameInfo.instance.myInfo.Feauture_isEnable( NMyInfo.eFeauture.BattleUseItem ) == false) ||
					(isCompleted( eTuto.t007 ) == false) || (GameInfo.instance.isBattleFirstPoint() == false) ) { ret = false; }
				break;
			case eTuto.t020:	// 試作トウ四型
				if( (GameInfo.instance.myInfo.Feauture_isEnable( NMyInfo.eFeauture.BattleUseItem ) == false) ||
					(GameInfo.instance.currentPointNo != 1) || (GameInfo.instance.currentAreaNo != 20) ||
					(GameInfo.instance.currentMapNo != 1) ||
					(isCompleted( eTuto.t008 ) == false) ) { ret = false; }
				break;
			case eTuto.t021:	// 突破点誕生
				if( GameInfo.instance.myInfo.Feauture_isEnable( NMyInfo.eFeauture.Palace ) == false ) { ret = false; }
				break;
			case eTuto.t022:	// アイテムの使い方
				int aEquipItemID = GameInfo.instance.myInfo.ItemNameToID( def.c_TutoEquipItemName0 );
				int aSozaiItemID = GameInfo.instance.myInfo.ItemNameToID( def.c_TutoEquipItemName1 );
				int aSkillItemID = GameInfo.instance.myInfo.ItemNameToID( def.c_TutoEquipItemName2 );
				// aHasItem is true when any of the three named items has a count of zero, and then
				// the tutorial is not needed.
				bool aHasItem =		(GameInfo.instance.myInfo.Item_HasCount( aEquipItemID ) == 0) ||
									(GameInfo.instance.myInfo.Item_HasCount( aSozaiItemID ) == 0) ||
									(GameInfo.instance.myInfo.Item_HasCount( aSkillItemID ) == 0);
				if( (aHasItem == true) ||
					(GameInfo.instance.myInfo.Feauture_isEnable( NMyInfo.eFeauture.BattleUseItem ) == false) ||
					(GameInfo.instance.myInfo.Feauture_isEnable( NMyInfo.eFeauture.BattleSkill ) == false) ) { ret = false; }
				// Also limited to map 1, area 20.
				if( GameInfo.instance.currentMapNo != 1 || GameInfo.instance.currentAreaNo != 20 ) { ret = false; }
				break;

			// Values without a case, such as t001, t002, t009 and t011, use the plain completion
			// check.
			default:																			break;
		}
		return( ret );
	}

	void Awake() {
	}

	void Start () {
	}
	
	void Update () {
	}

	/// <summary>
	/// 選択中フレームの生成
	/// </summary>
	public void SelectFrame_Start( GameObject p_Target, int p_nDepthOffset = 0, GameObject p_Parent = null ) {
		// The frame is placed relative to p_Target and then reparented to p_Parent, which defaults
		// to the target.
		if( p_Parent == null ) { p_Parent = p_Target; }
		// Size comes from the target's own UIWidget, else the first child UISprite, else the first
		// child UITexture; with none, the frame keeps its prefab size and sits at the target's
		// origin.
		UIWidget aWidget = p_Target.GetComponent<UIWidget>();
		if( aWidget == null ) {
			aWidget = p_Target.GetComponentInChildren<UISprite>();
			if( aWidget == null ) { aWidget = p_Target.GetComponentInChildren<UITexture>(); }
		}
		Vector3 aOffset = Vector3.zero;
		if( aWidget != null ) {
			// Offset moves from the pivot to the widget centre: a 100 by 60 widget with TopLeft
			// pivot gives x +50, y -30. Integer division drops the half of an odd size.
			if( (aWidget.pivot == UIWidget.Pivot.Left) || (aWidget.pivot == UIWidget.Pivot.TopLeft) || (aWidget.pivot == UIWidget.Pivot.BottomLeft) ) { aOffset.x += aWidget.width / 2; }
			else if( (aWidget.pivot == UIWidget.Pivot.Right) || (aWidget.pivot == UIWidget.Pivot.TopRight) || (aWidget.pivot == UIWidget.Pivot.BottomRight) ) { aOffset.x -= aWidget.width / 2; }
			if( (aWidget.pivot == UIWidget.Pivot.TopLeft) || (aWidget.pivot == UIWidget.Pivot.Top) || (aWidget.pivot == UIWidget.Pivot.TopRight) ) { aOffset.y -= aWidget.height / 2; }
			else if( (aWidget.pivot == UIWidget.Pivot.BottomLeft) || (aWidget.pivot == UIWidget.Pivot.Bottom) || (aWidget.pivot == UIWidget.Pivot.BottomRight) ) { aOffset.y += aWidget.height / 2; }
		}

		// 前フレームを消去
		SelectFrame_End();
		// Spawned under the target so aOffset is local to it; setting transform.parent afterwards
		// keeps that world position.
		m_SelectFrame = ResourceManager.PrefabLoadAndInstantiate( "TAScript/tuto_frame_01", aOffset, p_Target.transform, false );
		TANGUIUtil.DepthOffset( m_SelectFrame, p_nDepthOffset );
		m_SelectFrame.transform.parent = p_Parent.transform;

		if( aWidget != null ) {
			// Frame grows 40 beyond the widget in each dimension, so 100 by 60 becomes 140 by 100.
			int aWidth = aWidget.width + 40;
			int aHeight = aWidget.height + 40;
			UIWidget aFrame = m_SelectFrame.GetComponentInChildren<UIWidget>();
			aFrame.width = aWidth;
			aFrame.height = aHeight;
		}
	}

	/// <summary>
	/// 選択中フレームの破棄
	/// </summary>
	public void SelectFrame_End() {
		// 前フレームを消去
		if( m_SelectFrame != null ) {
			GameObject.Destroy( m_SelectFrame );
			m_SelectFrame = null;
		}
	}
	
	/// <summary>
	/// フィンガーポインタの表示開始.
	/// </summary>
	/// <param name="p_Target">Target.</param>
	/// <param name="p_Parent">Parent.</param>
	/// <param name="p_nDepthOffset">Depth offset.</param>
	/// <param name="p_nXOffset">X offset.</param>
	/// <param name="p_nYOffset">Y offset.</param>
	public void FingerPointer_Start( GameObject p_Target, GameObject p_Parent, int p_nDepthOffset = 0, int p_nXOffset = 0, int p_nYOffset = 0 ) {
		// Packs the integer offsets into a Vector3 and forwards to the overload below.
		FingerPointer_Start( p_Target, p_Parent, new Vector3( p_nXOffset, p_nYOffset, 0.0f ), p_nDepthOffset );
	}

	public void FingerPointer_Start( GameObject p_Target, GameObject p_Parent, Vector3 p_Offset, int p_nDepthOffset ) {
		
		// 前カーソルを消去
		FingerPointer_End();

		// Spawned under p_Parent and snapped to the target's world position; p_Offset is then
		// added in the parent's local space.
		m_FingerPointer						= ResourceManager.PrefabLoadAndInstantiate( "TAScript/tuto_cursor_01", Vector3.zero, p_Parent.transform, false );
		m_FingerPointer.transform.position	= p_Target.transform.position;
		// World position before the offset; it alone decides the rotation.
		Vector3 aPos						= m_FingerPointer.transform.position;
		Vector3 aLocalPos					= m_FingerPointer.transform.localPosition;
		aLocalPos							+= p_Offset;			// Offset
		m_FingerPointer.transform.localPosition = aLocalPos;		// + ターゲットの座標
		Vector3 aLocalScale					= m_FingerPointer.transform.localScale;
		Vector3 aEulerAngles				= m_FingerPointer.transform.localRotation.eulerAngles;
		// Quadrant is taken against the world origin, with zero counting as right or bottom: x 0
		// and y 0 gives 45.
		if( aPos.x < 0.0f ) {
			// 左よせ NGUI座標
			if( aPos.y > 0.0f ) {
				// 左上
				aEulerAngles.z  = 225.0f;
			} else {
				// 左下
				aEulerAngles.z  = 315.0f;
			}
		} else {
			// 右よせ NGUI座標
			if( aPos.y > 0.0f ) {
				// 右上
				aEulerAngles.z  = 135.0f;
			} else {
				// 右下
				aEulerAngles.z  = 45.0f;
			}
		}
		// Scale is written back unchanged; only the z rotation is replaced.
		m_FingerPointer.transform.localScale = aLocalScale;
		m_FingerPointer.transform.localRotation = Quaternion.Euler( aEulerAngles );
		TANGUIUtil.DepthOffset( m_FingerPointer, p_nDepthOffset );
	}


	/// <summary>
	/// フィンガーポインタの表示終了.
	/// </summary>
	public void FingerPointer_End() {
		// フィンガーポインタ
		if( m_FingerPointer != null ) {
			Destroy( m_FingerPointer );
			m_FingerPointer = null;
		}
	}

	/// <summary>
	/// フィンガースワイパーの表示開始.
	/// </summary>
	/// <param name="p_Target">Target.</param>
	/// <param name="p_Parent">Parent.</param>
	public void FingerSwiper_Start( GameObject p_Target, GameObject p_Parent ) {
		// 前カーソルを消去
		FingerSwiper_End();

		// Uses the same m_FingerPointer field as FingerPointer_Start, so starting either one
		// destroys whatever cursor the other showed.
		m_FingerPointer						= ResourceManager.PrefabLoadAndInstantiate( defSystem.c_PrefabPath + "TAScript/tuto_cursor_01", Vector3.zero, p_Parent.transform, false );
		m_FingerPointer.transform.position	= p_Target.transform.position;
	}
	
	/// <summary>
	/// スワイパーの表示終了.
	/// </summary>
	public void FingerSwiper_End() {
		// カーソル
		if( m_FingerPointer != null ) {
			Destroy( m_FingerPointer );
			m_FingerPointer = null;
		}
	}

	/// <summary>
	/// すべてのチュートリアルが終わってるか
	/// </summary>
	/// <returns></returns>
	public bool isAllCompleted() {
		long aFlag = GameInfo.instance.tutoCompleteFlag;
		bool aAllComp = true;
		// Checks bits 1 to 30, skipping values eTuto does not define (24 to 26); t100 is not
		// checked. Returns false at the first clear bit.
		for( int i = 0; i < (int)eTuto.tMAX; i++ ) {
			eTuto aTuto = (eTuto)i;
			if( aTuto == eTuto.Dummy ) { continue; }
			if( Enum.IsDefined( typeof(eTuto), aTuto ) == false ) { continue; }
			if( (aFlag & (1L << (int)aTuto)) == 0x0 ) {
				// 未達成のチュートリアルがあった
				aAllComp = false;
				break;
			}
		}
		return( aAllComp );
	}

	/// <summary>
	/// すべてのチュートリアルを終わらせる.
	/// </summary>
	public void AllCompleted() {
		long aFlag = GameInfo.instance.tutoCompleteFlag;
		// Sets bits 1 to 30 without the IsDefined filter, so bits 24 to 26 are set too; one save
		// at the end.
		for( int i = 0; i < (int)eTuto.tMAX; i++ ) {
			eTuto aTuto = (eTuto)i;
			if( aTuto == eTuto.Dummy ) { continue; }
			aFlag |= (1L << (int)aTuto);
		}
		GameInfo.instance.tutoCompleteFlag = aFlag;
		GameInfo.Save();
	}

	/// <summary>
	/// チュートリアル完了状態を取得する
	/// </summary>
	/// <param name="p_TutoNo"></param>
	/// <returns></returns>
	public bool isCompleted( eTuto p_TutoNo ) {
		long aFlag = GameInfo.instance.tutoCompleteFlag;
		// Tests bit n for value n, e.g. t010_2 (30) tests 1L << 30; the 1L keeps the shift in 64
		// bits, which t100 at 32 needs.
		bool ret = (aFlag & (1L << (int)p_TutoNo)) != 0x0;
		return( ret );
	}

	/// <summary>
	/// チュートリアル完了にマークする
	/// </summary>
	/// <param name="p_TutoNo"></param>
	public void Completed( eTuto p_TutoNo ) {
		long aFlag = GameInfo.instance.tutoCompleteFlag;
		aFlag |= (1L << (int)p_TutoNo);
		GameInfo.instance.tutoCompleteFlag = aFlag;
		GameInfo.Save();
	}

	/// <summary>
	/// チュートリアル完了を未完了にする
	/// </summary>
	/// <param name="p_TutoNo"></param>
	public void Reset( eTuto p_TutoNo ) {
		long aFlag = GameInfo.instance.tutoCompleteFlag;
		// Clears one bit and saves; other bits are left as they were.
		aFlag &= ~(1L << (int)p_TutoNo);
		GameInfo.instance.tutoCompleteFlag = aFlag;
		GameInfo.Save();
	}

	/// <summary>
	/// ステータスをすべてリセットする
	/// ※開発用。チュートリアルが崩れる可能性があるので気を付けて運用するべし
	/// </summary>
	public void ResetAll() {
		// Also zeroes tutoStep, so TutorialStep_Send accepts steps from the start again.
		GameInfo.instance.tutoCompleteFlag = 0x0;
		GameInfo.instance.tutoStep = 0;
		GameInfo.Save();
	}

	/// <summary>
	/// 誘導ステップを保存する
	/// </summary>
	/// <param name="p_nStep"></param>
	public void TutorialStep_Send( int p_nStep ) {
		// Step only moves forward: with 5 stored, sending 3 or 5 does nothing and sending 6 saves
		// 6.
		int aStep = GameInfo.instance.tutoStep;
		// NOTE: 途中からチュートリアルを実施したプレイヤー向けの保険
		if( (p_nStep >= 2) && (aStep == 0) ) {
			aStep = p_nStep - 1;
		}
		// 過去ステップのチェック
		if( p_nStep <= aStep ) { return; }
		// ステップの保存
		GameInfo.instance.tutoStep = p_nStep;
		GameInfo.Save();
	}
}
