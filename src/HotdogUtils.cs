/*
 * Gathers game-wide flows on one persistent MonoBehaviour singleton: account registration and
 * transfer, the login bonus, item use from the menu, menu dialogs, tutorial and scenario script
 * playback, battle recovery, event map building, event checks and achievements. Create must run
 * before instance is used, because instance returns the stored component and stays null until
 * then; Cold_Init destroys it again. Longer flows run as coroutines on this object that poll a
 * local bool, cleared from a dialog-close or network callback, and then report through a
 * caller-supplied Action. Shared state lives in GameInfo, PlayerInfo and def, plus the fields here
 * that hold the current script manager and the tutorial focus target reused by the finger pointer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using obvitro.network;
using obvitro.consts;

////////////////////////////////////////////////////////////////////////////////
// HotdogUtils
////////////////////////////////////////////////////////////////////////////////
public partial class HotdogUtils : MonoBehaviour{
	//========================================================================//
	// メンバ変数
	//========================================================================//
	private static readonly string	eTAG = "HotdogUtils";

	// ゲーム情報.
	static private HotdogUtils		s_Instance;
	/// <summary>
	/// Returns the stored singleton; it is null until Create has run and again after Cold_Init.
	/// </summary>
	static public  HotdogUtils		instance
	{ get { return s_Instance; } }

	/// <summary>
	/// Fonts loaded once in Init and handed to every TAScriptManager that TutorialScript_Exec and
	/// ScriptText_Exec create.
	/// </summary>
	private Font		m_TTFont;
	private UIFont		m_BMFont;

	/// <summary>
	/// Focus target remembered by Tutorial_WidgetFocus and Tutorial_ButtonFocus so
	/// Tutorial_FingerPointer can later place a pointer on the same object with the same parent,
	/// depth offset and position offsets; a null target means there is nothing to point at.
	/// </summary>
	private GameObject	m_TutoFingerPointerTarget = null;
	private GameObject	m_TutoFingerPointerParent = null;
	private int			m_TutoFingerPointerDepathOffset = 0;
	private int			m_TutoFingerPointerXOffset = 0;
	private int			m_TutoFingerPointerYOffset = 0;

	/// <summary>
	/// Button most recently focused by Tutorial_ButtonFocus, so a later unfocus call may pass null
	/// and still release the right button.
	/// </summary>
	private UIButtonTween	m_TutoButtonFocus = null;

	/// <summary>
	/// Set true when a script starts playing and false in ScriptStop.
	/// </summary>
	protected bool				m_bScriptExecuting;
	/// <summary>
	/// Replaced by every ScriptInit call and disposed and set to null by ScriptStop; the command
	/// handler reads its parameter getters and skip mode, so it must be set while a script runs.
	/// </summary>
	protected TAScriptManager	m_ScriptMan;

	//========================================================================//
	// 独自メソッド
	//========================================================================//
	public static void		Cold_Init()
	{
		// Destroys the whole GameObject, not just the component, and clears the reference so the
		// next Create builds a fresh instance.
		if( s_Instance != null ){
			UnityEngine.Object.Destroy( s_Instance.gameObject );
			s_Instance = null;
		}
	}
	//========================================================================//
	public static HotdogUtils	Create()
	{
		// Lazily creates the instance on a new GameObject named after eTAG; repeated calls return
		// the same component without running Init again.
		if( s_Instance == null ){
			s_Instance = new GameObject( eTAG ).AddComponent<HotdogUtils>();
			s_Instance.Init();
			// Keeps the object across scene loads, so the coroutines started on it survive scene
			// changes.
			DontDestroyOnLoad( s_Instance.gameObject );
		}

		return s_Instance;
	}
	//========================================================================//
	private void		Init()
	{
		// Loaded by resource path; these fonts are later passed to each script manager created
		// here.
		this.m_TTFont = Resources.Load<Font>( "Fonts/mplus-1c-medium" );
		this.m_BMFont = Resources.Load<UIFont>( "Fonts/FontLG-Number" );

		// Clears any tutorial focus left from an earlier instance so the finger pointer starts
		// with no target.
		this.m_TutoFingerPointerTarget = null;
		this.m_TutoFingerPointerParent = null;
		this.m_TutoFingerPointerDepathOffset = 0;
		this.m_TutoFingerPointerXOffset = 0;
		this.m_TutoFingerPointerYOffset = 0;

		this.m_TutoButtonFocus = null;

		// This field is declared further down next to DontBackSavePauseFlag_Set; false means
		// tutorial scripts pause saving while they play.
		this.m_bDontBackSavePause = false;
	}
	//========================================================================//
	// UnityEngine のメソッド
	//========================================================================//
	// Use this for initialization
	void Start(){
	}
	//========================================================================//
	// Update is called once per frame
	void Update(){
	}

	////////////////////////////////////////////////////////////////////////////
	// 共用関数
	//========================================================================//
	/// <summary>
	/// ユーザー登録・引き継ぎをするかのダイアログ.
	/// </summary>
	/// <param name="p_Callback">登録完了時:true,登録しない場合 false.</param>
	public void Register( Action<bool> p_Callback )
	{
		// Runs the registration flow as a coroutine on this object; p_Callback receives true only
		// after a registration or transfer succeeds and its completion dialog is closed.
		StartCoroutine( Register_Exec( p_Callback ) );
	}
	//========================================================================//
	protected System.Collections.IEnumerator	Register_Exec( Action<bool> p_Callback )
	{
		//----------------------------//
		// はじめから "はい" と "いいえ" を聞く.
		//----------------------------//
		bool	a_bWait = false;
		// Cleared only in the dialog's close callback, so the coroutine resumes after the first
		// dialog has finished closing.
		a_bWait = true;
		string	a_Result = null;
		// The first dialog asks whether the player is transferring data: its button label is
		// stored in a_Result and then drives the branch below.
		Dialog	a_Dialog0 = DialogHelper.CreateCustom( "Title/DialogTitleConfirm", null,
				( Dialog dialog, string buttonLabel ) => {
					a_Result = buttonLabel;
					// The label is stored before Close, so it is already set when the close
					// callback clears the wait flag.
					dialog.Close( true, ( Dialog dialog_ ) => {
						a_bWait = false;
					} );
				} );
		a_Dialog0.Open();
		while ( a_bWait ){
			yield return 0;
		}

		// "no" leads to a new registration form (nickname and invite code with a terms check);
		// "yes" leads to transfer-in; any other label ends the flow with false.
		if ( a_Result == "no" ){
			//----------------------------//
			// 続けて "利用規約に同意します。" と聞く.
			//----------------------------//
			DialogUserRegist	a_Dialog1 = DialogUserRegist.Create(
					null,
					( Dialog dialog, string buttonLabel ) => {
						// Both values are read from the form when the button is pressed, so they
						// reflect what the player typed at that moment.
						string	nickname = ( ( DialogUserRegist )dialog ).nickname;
						string	invitecode = ( ( DialogUserRegist )dialog ).invitecode;

						if ( buttonLabel == "yes" ){
							// The form stays open during the request; it closes only from the
							// completion dialog, and on an error only the error dialog closes, so
							// the form remains for another attempt and p_Callback is not called
							// yet.
							TANetworkManager.instance.Get( TANetworkManager.instance.user_regist( nickname, invitecode ),
									( Results results ) => {
										// ユーザー登録APIのコールバック
										if ( results.resCode == 200 ){
											// APIリザルト
											ResultUserRegist	result1 = results.Get<ResultUserRegist>();

											// The server returns the new account's id, uuid,
											// token, nickname and registration time, which are
											// stored in PlayerInfo before anything else is
											// changed.
											long	user_id		= result1.user_id;
											string	uuid		= result1.uuid;
											string	token		= result1.token;
											string	newacount	= result1.nickname;
											long	regist_date = result1.regist_date;

											// プレイヤー(管理系)情報、登録状態にセット、保存.
											PlayerInfo.instance.UserRegist( newacount, user_id, uuid, token, regist_date );
											def.Keyword_Apply();	// 文言の %NICKNAME% を登録した名前に
											// The registered flag and login date are set before
											// PlayerInfo.Save, so the saved player data already
											// counts as registered and logged in today.
											PlayerInfo.instance.RegisteredSet( true );
											HotdogUtils.instance.Login_Done();
											// Player data is saved first, then the game data below
											// is replaced with the server's myInfo and saved
											// separately.
											PlayerInfo.Save( true );

											// ゲーム本体側ユーザー再設定.
											GameInfo.instance.playMyInfo = result1.myInfo;
											// The server copy of the player's info replaces the
											// local one, so post-registration setup and party
											// application run on the new object.
											GameInfo.instance.playMyInfo.InitAfterRegist();
											GameInfo.instance.Party_Apply();
											GameInfo.Save( true );

											// ヘッダー更新
											CommonUI.instance.header.DrawUpdate();

											//----------------------------//
											// 作成完了メッセージ.
											//----------------------------//
											string		a_Title1	= Localization.Get( "dialog_regist_comp_title" );
											// The user id is formatted into the localized
											// completion text, e.g. id 12345 fills the {0}
											// placeholder with 12345.
											string		a_Desc1		= string.Format( Localization.Get( "dialog_regist_comp_message_f" ), user_id );
											Dialog		a_Dialog2	= DialogHelper.CreateCustom( "Dialog/DialogUserRegistConfirm", a_Title1, a_Desc1,
																		Dialog.eType.OK, false, null,
																		( Dialog compDialog_, string buttonTag ) => {
																			// Closes the completion dialog, then the
																			// registration form, and only then reports success.
																			compDialog_.Close( true, ( Dialog compDialog__ ) => {
																				dialog.Close();
																				p_Callback( true );
																			} );
																		} );
											a_Dialog2.Open();
										}
										else{
											//----------------------------//
											// ユーザー登録できなかった（エラー）.
											//----------------------------//
											string		a_Title2	= Localization.Get( "dialog_regist_error_title" );
											string		a_Desc2		= Localization.Get( "dialog_regist_error_message" );
											// Error path: any response code other than 200 shows a
											// plain OK dialog and leaves the flow waiting on the
											// open form.
											Dialog		a_Dialog2	= DialogHelper.Create( a_Title2, a_Desc2, Dialog.eType.OK, false, null,
																		( Dialog errorDialog_, string buttonTag ) => {
																			errorDialog_.Close();
																		}
																		);
											a_Dialog2.Open();
										}
									},
									false );
						}
						else{
							//----------------------------//
							// ユーザー登録しない.
							//----------------------------//
							dialog.Close( true, ( Dialog dialog_ ) => {
								// Declining inside the form closes it and reports false once the
								// close has finished.
								p_Callback( false );
							} );
						}
					} );
			a_Dialog1.Open();
		}
		else if ( a_Result == "yes" ){
			//----------------------------//
			// 引き継ぎ. との質問をして.
			//----------------------------//
			Dialog		a_Dialog1	= DialogHelper.CreateCustom( "Title/DialogTransferIn", null,
											( Dialog dialog, string buttonLabel ) => {
												// The transfer dialog's first extra object holds the
												// UIInput with the transfer code that the player
												// entered.
												UIInput uuid_field = dialog.etcObjects[0].GetComponent<UIInput>();
												string	etc = uuid_field.value;

												//----------------------------//
												// はい.
												//----------------------------//
												if ( buttonLabel == "yes" ){
													// Sends the entered code to the transfer-in API; as
													// with registration, the transfer dialog stays open
													// until success or a "no" press.
													TANetworkManager.instance.Get( TANetworkManager.instance.user_transferin( etc ),
															( Results results ) => {
																// ユーザー引き継ぎAPIのコールバック.
																if ( results.resCode == 200 ){
																	// APIリザルト.
																	ResultUserTransferIn	result1 = results.Get<ResultUserTransferIn>();

																	long	user_id		= result1.user_id;
																	string	uuid		= result1.uuid;
																	string	token		= result1.token;
																	string	newacount	= result1.nickname;
																	long	regist_date = result1.regist_date;

																	// プレイヤー(管理系)情報、登録状態にセット、保存.
																	PlayerInfo.instance.UserRegist( newacount, user_id, uuid, token, regist_date );
																	// Account fields are stored and saved before the
																	// game data is restored, in the same order as the
																	// registration path.
																	PlayerInfo.instance.RegisteredSet( true );
																	PlayerInfo.Save( true );

																	// ゲームのバイナリ情報を復元して保存する。
																	string	sz = result1.export_data;
																	// The exported game data from the server replaces
																	// the local game data and is saved by this call.
																	GameInfo.DeserializeAndSave( sz );
																	// The restored data is then marked to continue in
																	// play state and saved again so that change
																	// persists.
																	GameInfo.instance.playMyInfo.todo = eRegistTodo.Play;
																	GameInfo.Save( true );

																	// ヘッダー更新
																	CommonUI.instance.header.DrawUpdate();

																	//----------------------------//
																	// 引き継ぎ完了メッセージ.
																	//----------------------------//
																	string		a_Title2	= Localization.Get( "dialog_transferin_comp_title" );
																	string		a_Desc2		= string.Format( Localization.Get( "dialog_transferin_comp_message_f" ), user_id );
																	Dialog		a_Dialog2	= DialogHelper.CreateCustom( "Dialog/DialogUserRegistConfirm", a_Title2, a_Desc2,
																								Dialog.eType.OK, false, null,
																								( Dialog compDialog_, string buttonTag ) => {
																									compDialog_.Close( true, ( Dialog compDialog__ ) => {
																										// Closes the completion dialog, then the transfer
																										// dialog, then reports true.
																										dialog.Close();
																										p_Callback( true );
																									} );
																								} );
																	a_Dialog2.Open();
																}
																else{
																	//----------------------------//
																	// 引き継ぎできなかった（エラー）.
																	//----------------------------//
																	string		a_Title2	= Localization.Get( "dialog_transferin_error_title" );
																	string		a_Desc2		= Localization.Get( "dialog_transferin_error_message" );
																	// Any failure shows only an OK error dialog; the
																	// transfer dialog stays open.
																	Dialog		a_Dialog2	= DialogHelper.Create( a_Title2, a_Desc2, Dialog.eType.OK, false, null,
																								( Dialog errorDialog_, string buttonTag ) => {
																									errorDialog_.Close();
																								}
																								);
																	a_Dialog2.Open();
																}
															},
															false );
												}
												//----------------------------//
												// いいえ.
												//----------------------------//
												else{
													// Choosing no in the transfer dialog closes it and
													// ends the whole flow with false.
													dialog.Close( true, ( Dialog dialog_ ) => {
														p_Callback( false );
													} );
												}
											} );
			a_Dialog1.Open();
		}
		else{
			//----------------------------//
			// ユーザー登録しない.
			//----------------------------//
			p_Callback( false );
		}
	}
	//========================================================================//
	// 猫選択.
	public void		CatSelect( Action<bool> p_Callback )
	{
		// Starter cat selection; the coroutine ends only after the selection dialog has closed.
		StartCoroutine( CatSelect_Exec( p_Callback ) );
	}
	protected System.Collections.IEnumerator	CatSelect_Exec( Action<bool> p_Callback )
	{
		bool					a_bWait = true;
		// Builds rank-0 cat objects from the ids listed in def.c_RegistSelectCat to fill the
		// selection dialog.
		List<NCat>				a_Cats = GameInfo.instance.myInfo.CreateNCats(
				def.c_RegistSelectCat, 0 );
		DialogUserRegistCatSelect	a_Dialog = DialogUserRegistCatSelect.Create( a_Cats,
				null,
				( Dialog dialog, string btag ) => {
					// Any button closes the dialog and reports true; the choice is handled inside
					// the dialog itself.
					dialog.Close( true, ( Dialog dialog_ ) => {
						p_Callback( true );
						a_bWait = false;
					        } );
					} );
		a_Dialog.Open();
		while ( a_bWait ){
			yield return 0;
		}
	}
	//========================================================================//
	// ログイン日付チェック.
	public bool		Login_Check()
	{
		// Returns true and starts a return to the login scene when the stored last login is unset
		// or on a later day than now; otherwise returns false and does nothing.
		long	a_LastLogin = GameInfo.instance.LastLoginDate;
		long	a_Now = GameUtils.UnixTime();
		int		a_nLastDay = GameUtils.DayCountFromEpocTime( a_LastLogin );
		int		a_nNowDay = GameUtils.DayCountFromEpocTime( a_Now );
		// A stored value of 0 means no login has been recorded. Day counts are compared, so only a
		// change of calendar day matters, not elapsed hours.
		if ( a_LastLogin == 0 || a_nLastDay > a_nNowDay ){
			string	a_Message = Localization.Get( "hotdog_uitls_relogin" );
			// After the message is acknowledged, touch blocking and button masks are cleared
			// before the scene move so the login scene starts with free input.
			DialogHelper.InstantMessage( a_Message, ( Dialog dialog, string btag ) => {
				TouchDisable.isDisable = false;
				UIButtonTween.MaskTarget_Clear();
				// Login_Done runs once the move to the login scene completes, recording the new
				// login time.
				GameSystem.SceneMove( def.c_LoginScene, () => {
					Login_Done();
				}, null, 0.0f );
			} );
			// True tells the caller a relogin is under way, so it should not continue its own
			// flow.
			return true;
		}
		return false;
	}
	//========================================================================//
	public void		Login_Done()
	{
		// Stores the current Unix time as the last login and saves game data, which Login_Check
		// later compares by day.
		long	a_Now = GameUtils.UnixTime();
		GameInfo.instance.LastLoginDate = a_Now;
		GameInfo.Save( false );
	}
	//========================================================================//
	// ログインボーナス.
	public void		LoginBonus( Action<bool> p_Callback )
	{
		// Without pre-fetched data the coroutine asks the server itself whether a bonus is due.
		StartCoroutine( LoginBonus_Exec( null, p_Callback ) );
	}
	//========================================================================//
	public void		LoginBonus( ResultLoginBonusCheck p_PreGetData, Action<bool> p_Callback )
	{
		// Lets a caller that already holds the check result skip the check request.
		StartCoroutine( LoginBonus_Exec( p_PreGetData, p_Callback ) );
	}
	//========================================================================//
	protected System.Collections.IEnumerator	LoginBonus_Exec( ResultLoginBonusCheck p_PreGetData, Action<bool> p_Callback )
	{
		// Stays null only when p_PreGetData is null and never replaced; the fetch loop below
		// repeats until it has a result.
		ResultLoginBonusCheck	a_LBC = null;
		bool	a_bWait = false;
		if ( p_PreGetData == null ){
			//----------------------------//
			// 取得できるまで問い合わせる.
			//----------------------------//
			bool	a_bComp;
			// Repeats the check request until it returns 200; each pass waits for the callback
			// before deciding whether to try again.
			do {
				a_bComp = false;
				a_bWait = true;
				TANetworkManager.instance.Get( TANetworkManager.instance.login_bonus_check(),
						( Results results ) => {
							if ( results.resCode == 200 ){
								a_LBC = results.Get<ResultLoginBonusCheck>();
								a_bComp = true;
							}
							// Cleared on every response, success or not, so the do-while can
							// decide whether to send again.
							a_bWait = false;
						},
						true );
				while ( a_bWait ){
					yield return 0;
				}
			} while ( !a_bComp );
		}
		else{
			a_LBC = p_PreGetData;
		}

		NItem	a_NItemLogin = null;
		string	a_Message = null;
		if ( a_LBC != null ){
			// Zero means no bonus today: no item is created and no dialog is shown, but p_Callback
			// still receives true.
			if ( a_LBC.login_bonus != 0 ){
				string	a_TableName = null;
				// Values 1, 2 and 3 pick one of three bonus tables.
				if ( a_LBC.login_bonus == 1 ){
					a_TableName = BonusTable.DAYRY_0;
				}
				else if ( a_LBC.login_bonus == 2 ){
					a_TableName = BonusTable.DAYRY_1;
				}
				else if ( a_LBC.login_bonus == 3 ){
					a_TableName = BonusTable.DAYRY_2;
				}

				//----------------------------//
				// 抽選.
				//----------------------------//
				List<BonusTable.Data>	a_DataList = def.instance.bonusTable.table[ a_TableName ];
				// The first three rows' rates are summed as running totals to draw a weighted
				// category. For example rates 60, 30 and 10 give bounds 60, 90 and 100;
				// Random.Range(0, 100) returns 0 to 99, so a draw of 75 falls below 90 but not 60
				// and picks category 1.
				int		a_Rate0 = a_DataList[ 0 ].Rate;
				int		a_Rate1 = a_Rate0 + a_DataList[ 1 ].Rate;
				int		a_Rate2 = a_Rate1 + a_DataList[ 2 ].Rate;
				int		a_Rand = UnityEngine.Random.Range( 0, a_Rate2 );
				// Category 0 is coins, 1 vote tickets and 2 diamonds, matched by name below.
				int		a_Category = ( a_Rand < a_Rate0 ) ? 0 : ( a_Rand < a_Rate1 ) ? 1 : 2;
				// The message always comes from the first row, whichever category was drawn.
				a_Message = a_DataList[ 0 ].Message;
				// The amount is drawn by the chosen row's own LottoNum.
				int		a_nItemNum = a_DataList[ a_Category ].LottoNum();
				string	a_ItemName = null;
				if ( a_Category == 0 ){
					a_ItemName = "コイン";
				}
				else if ( a_Category == 1 ){
					a_ItemName = "投票券";
				}
				else{
					a_ItemName = "ダイヤ";
				}
				TADebug.Log( eTAG, "LoginItem = " + a_ItemName );

				// The item is found by its display name in the item table, so the names above must
				// match table entries exactly.
				ItemTable.Data	a_ItemData = def.instance.itemTable.tableByName[ a_ItemName ];
				int				a_nItemID = a_ItemData.ID;
				// The item is only built here; it is added to the inventory after the server
				// confirms the claim.
				a_NItemLogin = GameInfo.instance.myInfo.CreateNItem( a_nItemID, a_nItemNum, false );

				//----------------------------//
				// 受け取りをサーバーに送信.
				//----------------------------//
				bool	a_bGetComp = false;
				// Repeats the claim request until it returns 200; the item is added and the
				// analytics event sent only on that success.
				do {
					a_bWait = true;
					TANetworkManager.instance.Get( TANetworkManager.instance.login_bonus_get(),
							( Results results ) => {
								if ( results.resCode == 200 ){
									// Adding inside the success callback keeps the local inventory
									// from gaining the item unless the server accepted the claim.
									GameInfo.instance.myInfo.Item_Add( a_NItemLogin );
									AnalyzeHelper.instance.SendEvent( AnalyzeHelper.eScreen.BAR, AnalyzeHelper.eAction.DAIRY, a_ItemName, a_LBC.login_bonus );
									a_bGetComp = true;
								}
								a_bWait = false;
							},
							false );
					while ( a_bWait ){
						yield return 0;
					}
				} while ( !a_bGetComp );
			}

			// Shows the bonus dialog and waits for it to close, then refreshes the header so new
			// currency shows.
			if ( a_NItemLogin != null ){
				a_bWait = true;
				DialogLoginBonus	a_Dialog = DialogLoginBonus.Create( a_NItemLogin, a_Message, null,
						( Dialog dialog, string btag ) => {
							dialog.Close( true, ( Dialog dialog_ ) => {
								a_bWait = false;
							} );
						} );
				a_Dialog.Open();
				while ( a_bWait ){
					yield return 0;
				}
				CommonUI.instance.header.DrawUpdate();
			}
		}

		// Reports true on every path that reaches the end, including when there was no bonus.
		p_Callback( true );
	}
	//========================================================================//
	// 名前から生成.
	//========================================================================//
	public static NCat		CreateNCat( string p_CatName, int p_nCatRank, bool p_bIsSendServer )
	{
		// CatIDGet returning 0 means the name was not found, so null is returned; p_bIsSendServer
		// is not read here.
		int		a_nCatID = def.instance.CatIDGet( p_CatName );
		if ( a_nCatID != 0 ){
			NCat	a_NCat = GameInfo.instance.myInfo.CreateNCat( a_nCatID, p_nCatRank );
			return a_NCat;
		}
		return null;
	}
	//========================================================================//
	public static NCat		CreateNCatKakera( string p_CatName, int p_nExp, bool p_bIsSendServer )
	{
		// Same lookup as CreateNCat, but builds a fragment cat carrying p_nExp instead of a rank.
		int		a_nCatID = def.instance.CatIDGet( p_CatName );
		if ( a_nCatID != 0 ){
			NCat	a_NCat = GameInfo.instance.myInfo.CreateNCatKakera( a_nCatID, p_nExp );
			return a_NCat;
		}
		return null;
	}
	//========================================================================//
	public static NItem		CreateNItem( string p_Kind, int p_nNum, bool p_bIsSendServer )
	{
		// Convenience overload for kinds that do not need an explicit item name.
		return CreateNItem( p_Kind, null, p_nNum, p_bIsSendServer );
	}
	//========================================================================//
	public static NItem		CreateNItem( string p_Kind, string p_Name, int p_nNum, bool p_bIsSendServer )
	{
		string	a_ItemName = null;
		// Maps a kind code to an item-table name: "ITEM" uses p_Name, a kind not listed here is
		// used as the name itself, and "CAT" only logs an error and leaves the name null.
		if		( p_Kind == "COIN" )		a_ItemName = "コイン";
		else if	( p_Kind == "DIA" )			a_ItemName = "ダイヤ";
		else if	( p_Kind == "GACHA" )		a_ItemName = "マネキカード";
		else if	( p_Kind == "GACHA_R" )		a_ItemName = "レアマネキカード";
		else if	( p_Kind == "GACHA_S" )		a_ItemName = "激レアマネキカード";
		else if	( p_Kind == "VOTE" )		a_ItemName = "投票券";
		else if	( p_Kind == "KEY" )			a_ItemName = "ドッグアーガのカギ";
		else if	( p_Kind == "PALACE" )		a_ItemName = "パレス拡張";
		else if	( p_Kind == "GARDEN" )		a_ItemName = "ガーデン拡張";
		else if	( p_Kind == "CAT" )			TADebug.LogError( eTAG, "ItemCreateError " );
		else if	( p_Kind == "ITEM" )		a_ItemName = p_Name;
		else								a_ItemName = p_Kind;

		// A null name or one missing from the table logs an error and returns null, so callers
		// must handle null.
		if ( a_ItemName == null || !def.instance.itemTable.tableByName.ContainsKey( a_ItemName ) ){
			TADebug.LogError( eTAG, "アイテム名エラー  " + a_ItemName );
			return null;
		}

		ItemTable.Data	a_ItemData = def.instance.itemTable.tableByName[ a_ItemName ];
		int				a_nItemID = a_ItemData.ID;
		int				a_nNum = p_nNum;
		// Builds the item with p_nNum; it is not added to the inventory here.
		NItem			a_NItem = GameInfo.instance.myInfo.CreateNItem( a_nItemID, a_nNum, false );
		return a_NItem;
	}
	//========================================================================//
	// メニューからアイテム使用.
	//========================================================================//
	public void		Item_Use_InMenu( NItem p_NItem, int p_nNum, Action<bool> p_Callback )
	{
		// Overload for items that do not target a particular cat; the cat-targeting cases will
		// then ask the player to choose.
		Item_Use_InMenu( p_NItem, p_nNum, null, p_Callback );
	}
	//========================================================================//
	public void		Item_Use_InMenu( NItem p_NItem, int p_nNum, NCat p_NCat, Action<bool> p_Callback )
	{
		// The item's effect type decides the branch; its value fields mean different things per
		// effect.
		ItemTable.Data	a_ItemData = def.instance.itemTable.table[ p_NItem.itemID ];
		eEFFECT			a_eEffect = a_ItemData.Effect_type;
		switch ( a_eEffect ){
			//----------------------------//
			// コイン.
			//----------------------------//
			case eEFFECT.COIN:
			{
				// For coin items Effect_value is the lower and Effect_turn the upper bound of the
				// draw. Random.Range with ints excludes the upper bound, so min 10, max 20 and
				// player level 3 give 10 to 19 times 3, i.e. 30 to 57 coins.
				int		a_nMin = a_ItemData.Effect_value;
				int		a_nMax = a_ItemData.Effect_turn;
				int		a_nCoin = UnityEngine.Random.Range( a_nMin, a_nMax ) * GameInfo.instance.myInfo.level;
				// Any result of zero or less is raised to one coin.
				if ( a_nCoin <= 0 ){
					a_nCoin = 1;
				}
				int		a_nBonus = 0;
				CommonUI.instance.header.Coin_Add( a_nCoin, a_nBonus, true );
				// Uses one item; the return tells whether any remain and is passed straight to
				// p_Callback before the message dialog opens.
				bool	a_bHasRemain = GameInfo.instance.myInfo.Item_Use( p_NItem.uid, 1 );
				p_Callback( a_bHasRemain );

				string	a_Message = string.Format( "{0}%COIN%を入手しました。", a_nCoin + a_nBonus );
				// Index 8 of the item-type icon names is used for the coin icon in this message.
				DialogIconMessage	a_Dialog = DialogIconMessage.Create( def.c_ItemTypeIconName[ 8 ], a_Message, null,
						( Dialog dialog, string btag ) => {
							dialog.Close();
						} );
				a_Dialog.Open();
			}
			break;

			//----------------------------//
			// SP回復.
			//----------------------------//
			case eEFFECT.SP_HEAL:
				// With no cat given, the player picks one from palace and party cats, fragments
				// excluded; closing the list without picking reports true without using the item.
				if ( p_NCat == null ){
					string					a_Title = Localization.Get( "hotdogutils_select_cat" );
					CatListDraw.eListType	a_ListType = CatListDraw.eListType.Palace | CatListDraw.eListType.Party;
					CatListDraw.eOption		a_Option = CatListDraw.eOption.KakeraExclude;
					DialogCatList	a_Dialog = DialogCatList.Create( a_ListType, a_Option, a_Title, true, null,
							( Dialog dialog, string btag ) => {
								dialog.Close( true, ( Dialog dialog_ ) => {
									p_Callback( true );
								} );
							},
							( DialogCatList dialog, NCat selectedNCat ) => {
								// The list closes before the heal runs, so the heal's own message
								// dialog opens afterwards.
								dialog.Close( true, ( Dialog dialog_ ) => {
									SP_Heal( selectedNCat, p_NItem, p_Callback );
								} );
							} );
					a_Dialog.Open();
				}
				else{
					// When a cat was passed in, the heal applies straight away without a list.
					SP_Heal( p_NCat, p_NItem, p_Callback );
				}
				break;

			//----------------------------//
			// SP最大値アップ.
			//----------------------------//
			case eEFFECT.SP_MAX_UP:
				// Same choose-then-apply pattern as SP recovery, applying SPMax_Up to the chosen
				// cat.
				if ( p_NCat == null ){
					string					a_Title = Localization.Get( "hotdogutils_select_cat" );
					CatListDraw.eListType	a_ListType = CatListDraw.eListType.Palace | CatListDraw.eListType.Party;
					CatListDraw.eOption		a_Option = CatListDraw.eOption.KakeraExclude;
					DialogCatList	a_Dialog = DialogCatList.Create( a_ListType, a_Option, a_Title, true, null,
							( Dialog dialog, string btag ) => {
								dialog.Close( true, ( Dialog dialog_ ) => {
									p_Callback( true );
								} );
							},
							( DialogCatList dialog, NCat selectedNCat ) => {
								dialog.Close( true, ( Dialog dialog_ ) => {
									SPMax_Up( selectedNCat, p_NItem, p_Callback );
								} );
							} );
					a_Dialog.Open();
				}
				else{
					SPMax_Up( p_NCat, p_NItem, p_Callback );
				}
				break;

			//----------------------------//
			// コストアップ.
			//----------------------------//
			case eEFFECT.COST_UP:
				// Cost increase applies to the player, not a cat, so no selection is needed.
				COST_Up( p_NItem, p_Callback );
				break;
		}

		// Runs right after the branch starts, before any dialogs here close; the helpers refresh
		// the item slot again after using the item.
		CommonUI.instance.header.ItemSlot_Apply( false );
	}
	//========================================================================//
	private void		SP_Heal( NCat p_NCat, NItem p_NItem, Action<bool> p_Callback )
	{
		// Wraps the item's named skill together with the item's mix level to compute the heal
		// amount.
		ItemTable.Data	a_ItemData = def.instance.itemTable.table[ p_NItem.itemID ];
		string			a_SkillName = a_ItemData.Skill;
		SkillItemData	a_Skill = new SkillItemData( def.instance.skillTable.tableByName[ a_SkillName ], p_NItem.itemID, p_NItem.mixLevel );

		// A cat already at full SP gets only a message; no item is used and the callback receives
		// true.
		if ( p_NCat.SP_isMax() ){
			DialogHelper.InstantMessage( Localization.Get( "hotdogutils_sp_heal_already_max" ), ( Dialog dialog, string btag ) => {
				dialog.Close( true, ( Dialog dialog_ ) => {
					p_Callback( true );
				} );
			} );
		}
		else{
			// The item is used before the heal is applied, and the remaining-flag is reported only
			// after the message closes.
			bool	a_bHasRemain = GameInfo.instance.myInfo.Item_Use( p_NItem.uid, 1 );
			CommonUI.instance.header.ItemSlot_Apply( false );

			// 属性による倍率.
			float	a_fRate = Mathf.CeilToInt( a_Skill.Attr_value( p_NCat.tmpAttr ) * 0.01f * 100f ) / 100f;
			int		a_nHeal = Mathf.FloorToInt( a_fRate * a_Skill.Effect_value );
			// SP_Add returns the amount actually added, which is the number shown to the player.
			int		a_nHealed = p_NCat.SP_Add( a_nHeal );

			string	a_Message = string.Format( Localization.Get( "hotdogutils_sp_healed" ), a_nHealed );
			DialogHelper.InstantMessage( a_Message, ( Dialog dialogH, string btag ) => {
				dialogH.Close( true, ( Dialog dialogH_ ) => {
					p_Callback( a_bHasRemain );
				} );
			} );
		}
	}
	//========================================================================//
	private void		SPMax_Up( NCat p_NCat, NItem p_NItem, Action<bool> p_Callback )
	{
		ItemTable.Data	a_ItemData = def.instance.itemTable.table[ p_NItem.itemID ];

		// At the maximum only a message is shown and no item is used.
		if ( p_NCat.SPMax_isMax() ){
			DialogHelper.InstantMessage( Localization.Get( "hotdogutils_sp_maxup_already_max" ), ( Dialog dialog, string btag ) => {
				dialog.Close( true, ( Dialog dialog_ ) => {
					p_Callback( true );
				} );
			} );
		}
		else{
			bool	a_bHasRemain = GameInfo.instance.myInfo.Item_Use( p_NItem.uid, 1 );
			CommonUI.instance.header.ItemSlot_Apply( false );

			// The item's Effect_value is the increase; SPMax_Add returns the amount actually
			// applied, which is shown.
			int		a_nAdded = p_NCat.SPMax_Add( a_ItemData.Effect_value );

			string	a_Message = string.Format( Localization.Get( "hotdogutils_sp_maxup" ), a_nAdded );
			DialogHelper.InstantMessage( a_Message, ( Dialog dialogH, string btag ) => {
				dialogH.Close( true, ( Dialog dialogH_ ) => {
					p_Callback( a_bHasRemain );
				} );
			} );
		}
	}
	//========================================================================//
	private void		COST_Up( NItem p_NItem, Action<bool> p_Callback )
	{
		ItemTable.Data	a_ItemData = def.instance.itemTable.table[ p_NItem.itemID ];

		// If the cost bonus is already at its maximum, the item is not used.
		if ( GameInfo.instance.myInfo.COSTRev_isMax() ){
			DialogHelper.InstantMessage( Localization.Get( "hotdogutils_cost_maxup_already_max" ), ( Dialog dialog, string btag ) => {
				dialog.Close( true, ( Dialog dialog_ ) => {
					p_Callback( true );
				} );
			} );
		}
		else{
			int		a_nAdd = a_ItemData.Effect_value;
			// COSTRev_Add returns the resulting cost value, which is displayed instead of the
			// added amount.
			int		a_nCost = GameInfo.instance.myInfo.COSTRev_Add( a_nAdd );
			bool	a_bHasRemain = GameInfo.instance.myInfo.Item_Use( p_NItem.uid, 1 );
			// Game data is saved after both the cost change and the item use.
			GameInfo.Save( false );

			string	a_Message = string.Format( Localization.Get( "hotdogutils_cost_maxup" ), a_nCost );
			DialogHelper.InstantMessage( a_Message, ( Dialog dialogH, string btag ) => {
				dialogH.Close( true, ( Dialog dialogH_ ) => {
					p_Callback( a_bHasRemain );
				} );
			} );
		}
	}
	//========================================================================//
	// ビンゴ.
	public void		Bingo( Action p_Callback )
	{
		// Null event type opens the plain bingo dialog with no event check.
		Bingo( NEvent.eType.Null, p_Callback );
	}
	//========================================================================//
	public void		Bingo( NEvent.eType p_type, Action p_Callback )
	{
		// For an event bingo, nothing opens and p_Callback is not called when hasEvent finds no
		// active event of that type.
		if ( p_type != NEvent.eType.Null && instance.hasEvent( p_type ) == null ){
			return;
		}

		// The callback runs after the dialog has finished closing.
		DialogBingo	a_Dialog = DialogBingo.Create( false, null, p_type,
				( Dialog dialog, string btag ) => {
					dialog.Close( true, ( Dialog dialog_ ) => {
						p_Callback();
					} );
				} );
		a_Dialog.Open();
	}
	//========================================================================//
	// 設定.
	public void		Config( Action p_Callback )
	{
		// Menu dialogs from here to HotdogPress share one pattern: open, close on any button, then
		// call p_Callback after the close finishes.
		DialogConfig	a_Dialog = DialogConfig.Create(
				null,
				( Dialog dialog, string btag ) => {
					dialog.Close( true, ( Dialog dialog_ ) => {
						p_Callback();
					} );
				} );
		a_Dialog.Open();
	}
	//========================================================================//
	// プレゼントボックス.
	public void		PresentBox( Action p_Callback )
	{
		DialogPresentBox	a_Dialog = DialogPresentBox.Create(
				null,
				( Dialog dialog, string btag ) => {
					dialog.Close( true, ( Dialog dialog_ ) => {
						p_Callback();
					} );
				} );
		a_Dialog.Open();
	}
	//========================================================================//
	// 実績一覧.
	public void		Achievement( Action p_Callback )
	{
		DialogAchievement	a_Dialog = DialogAchievement.Create(
				null,
				( Dialog dialog, string btag ) => {
					dialog.Close( true, ( Dialog dialog_ ) => {
						p_Callback();
					} );
				} );
		a_Dialog.Open();
	}
	//========================================================================//
	// ウエルカムボーナス.
	public void		WelcomeBonus( bool p_bForce, Action p_Callback )
	{
		int		a_nDays;
		bool	a_bAvailable;
		// WelcomeBonus_isEffect decides whether to show the dialog; p_bAvailable is not used here.
		// Without the dialog the callback runs at once.
		if ( WelcomeBonus_isEffect( p_bForce, out a_nDays, out a_bAvailable ) ){
			DialogWelcomeBonus	a_Dialog = DialogWelcomeBonus.Create(
					a_nDays,
					null,
					( Dialog dialog, string btag ) => {
						dialog.Close( true, ( Dialog dialog_ ) => {
							p_Callback();
						} );
					} );
			a_Dialog.Open();
		}
		else{
			p_Callback();
		}
	}
	//========================================================================//
	public bool		WelcomeBonus_isEffect( bool p_bForce, out int p_nDays, out bool p_bAvailable )
	{
		// Days since registration are counted by whole calendar days from the registration time to
		// now.
		long	a_Now = GameUtils.UnixTime();
		int		organizeFromDay	= GameUtils.DayCountFromEpocTime( PlayerInfo.instance.registUnixTime );
		int		untilFromDay	= GameUtils.DayCountFromEpocTime( a_Now );

		// For example registration on day 100 and now on day 105 give 5 days.
		p_nDays = untilFromDay - organizeFromDay;

		int		a_DispWelcomeDayCount = GameInfo.instance.WelcomeDayCount_Get();
		// Available when the stored day count already shown is below the elapsed days, or when
		// forced; with 4 stored and 5 elapsed it is available.
		if ( a_DispWelcomeDayCount < p_nDays || p_bForce ){
			p_bAvailable = true;
		}
		else{
			p_bAvailable = false;
		}
		TADebug.Log( eTAG, "３０日連続ボーナス:" + p_nDays + ", " + p_bAvailable );

		// The bonus period is the first 30 days: 0 to 29 elapsed days qualify, and p_bForce
		// overrides this.
		return ( p_nDays < 30 || p_bForce );
	}
	//========================================================================//
	// お知らせ.
	public void		News( bool p_bForce, Action<bool> p_Callback )
	{
		// Forced mode is passed to the news dialog, which fetches its own data.
		StartCoroutine( News_Exec( p_bForce, null, p_Callback ) );
	}
	//========================================================================//
	public void		News( ResultNewsGet p_Result, Action<bool> p_Callback )
	{
		// Passes news already fetched by the caller, with force off.
		StartCoroutine( News_Exec( false, p_Result, p_Callback ) );
	}
	//========================================================================//
	private System.Collections.IEnumerator	News_Exec( bool p_bForce, ResultNewsGet p_Result, Action<bool> p_Callback )
	{
		bool		a_bWait = true;
		// The coroutine waits until the news dialog has closed and then reports true in every
		// case.
		DialogNews	a_Dialog = DialogNews.Create( p_bForce, p_Result,
				null,
				( Dialog dialog, string btag ) => {
					dialog.Close( true, ( Dialog dialog_ ) => {
						a_bWait = false;
					} );
				} );
		a_Dialog.Open();
		while( a_bWait ){
			yield return 0;
		}

		p_Callback( true );
	}

	//========================================================================//
	// プレス.
	public void		HotdogPress( Action p_Callback )
	{
		DialogBookSelect	a_Dialog = DialogBookSelect.Create( DialogBookSelect.eKind.Backnumber, true,
				null,
				( Dialog dialog, string btag ) => {
					dialog.Close( true, ( Dialog dialog_ ) => {
						p_Callback();
					} );
				} );
		a_Dialog.Open();
	}

	//========================================================================//
	// 投票開票チェック.
	public bool		ElectionResult( bool p_bForce, Action<bool> p_Callback )
	{
		// The stored value is compared with today's day count, so the check runs at most once per
		// day unless forced.
		long	a_nLastCheckDate = GameInfo.instance.ElectionResultCheckDate;
		long	a_Now = GameUtils.DayCountFromEpocTime( GameUtils.Now() );
		if ( a_Now > a_nLastCheckDate || p_bForce ){
			// The date is stored and saved before the result flow starts, so a second call on the
			// same day returns false even if that flow is still running.
			GameInfo.instance.ElectionResultCheckDate = a_Now;
			GameInfo.Save( false );
			StartCoroutine( ElectionResult_Exec( p_Callback ) );

			return true;
		}
		return false;
	}

	//========================================================================//
	public void		ScriptInit( AssetBundle p_ScriptAssetBundle,
					Font ttFont, UIFont bmFont,
					GameObject uiRoot,
					GameObject topRoot, GameObject centerRoot, GameObject bottomRoot,
					Fade p_Fade )
	{
		// Creates a new script manager each time and replaces the previous reference; the four
		// anchors and the fade are what the script draws into.
		this.m_ScriptMan = TAScriptManager.Create( ttFont, bmFont, p_ScriptAssetBundle );

		this.m_ScriptMan.anchorCenterUI = uiRoot;
		this.m_ScriptMan.anchorCenter = centerRoot;
		this.m_ScriptMan.anchorTop = topRoot;
		this.m_ScriptMan.anchorBottom = bottomRoot;
		this.m_ScriptMan.fade = p_Fade;

		// Cleared so a command handler from an earlier setup is not kept; ScriptPlay and
		// ScriptPlay_Text then add the new one.
		this.m_ScriptMan.onScriptCommandCallback = null;
	}
	//========================================================================//
	public void		ScriptPlay( string p_ScriptFileName,
					TAScriptManager.OnScriptFinishCallback p_Callback,
					TAScriptManager.OnScriptCommandCallback p_CmdCallback )
	{
		// The touch pad is created and enabled for script playback; ScriptStop disables it again.
		TouchPad.Create();
		TouchPad.isDisable = false;

		// Handlers are added with +=, so they stack on whatever the manager already holds;
		// ScriptInit's fresh manager keeps this to one pair per setup.
		this.m_ScriptMan.onScriptFinishCallback += p_Callback;
		this.m_ScriptMan.onScriptCommandCallback += p_CmdCallback;
		this.m_ScriptMan.Execute( p_ScriptFileName );
		this.m_bScriptExecuting = true;
	}
	//========================================================================//
	public void		ScriptPlay_Text( string p_ScriptText,
					TAScriptManager.OnScriptFinishCallback p_Callback,
					TAScriptManager.OnScriptCommandCallback p_CmdCallback )
	{
		TouchPad.Create();
		TouchPad.isDisable = false;

		this.m_ScriptMan.onScriptFinishCallback += p_Callback;
		this.m_ScriptMan.onScriptCommandCallback += p_CmdCallback;

		// Text playback always routes a skip request from the talk window to onTutorialSkipped,
		// which asks the player to confirm.
		this.m_ScriptMan.onTalkWindowSkipped = onTutorialSkipped;

		this.m_ScriptMan.ExecuteScriptText( p_ScriptText );
		this.m_bScriptExecuting = true;
	}
	//========================================================================//
	public void		ScriptStop()
	{
		// Does nothing if no manager exists; otherwise disposes it and clears the reference, so
		// later commands need a new ScriptInit.
		if ( this.m_ScriptMan != null ){
			TAScriptManager.Dispose( this.m_ScriptMan );
			this.m_ScriptMan = null;

			this.m_bScriptExecuting = false;
			TouchPad.isDisable = true;
		}
	}
	//========================================================================//
	public bool		TutorialScript_Exec( TutoHelper.eTuto p_Tuto, TAScriptManager.OnScriptFinishCallback p_Callback,
					TAScriptManager.OnScriptCommandCallback p_CmdCallback, AlignManager a_AL = null )
	{
		// A completed tutorial is not replayed: p_Callback gets 0 right away and false tells the
		// caller nothing started.
		if ( TutoHelper.instance.isCompleted( p_Tuto ) ){
			p_Callback( 0 );
			return false;
		}

		if ( a_AL == null ){
			// Without an align manager the high-priority one from PanelManager hosts the script.
			a_AL = PanelManager.instance.alignmanHigh;
		}

		// While the flag set by the dontBackSavePauseFlag command is false, saving is paused for
		// the script and resumed in the finish callback.
		if ( !this.m_bDontBackSavePause ){
			GameInfo.SavePause( true );
		}

		Fade	a_Fade = PanelManager.instance.fadeOver;
		instance.ScriptInit( null,
				this.m_TTFont, this.m_BMFont,
				a_AL.gameObject, a_AL.alignTop.gameObject, a_AL.alignCenter.gameObject, a_AL.alignBottom.gameObject,
				a_Fade );
		// The script file name comes from the tutorial enum name, so a value named t099 loads
		// "texts/scr_t099".
		string	a_Script = ResourceManager.TextLoad( "texts/scr_" + p_Tuto.ToString(), false, true );
		instance.ScriptPlay_Text( a_Script,
				( int stat ) => {
					// The tutorial is marked done before the caller's callback, so the callback
					// already sees it completed.
					TutoHelper.instance.Completed( p_Tuto );
					p_Callback( stat );
					if ( !this.m_bDontBackSavePause ){
						GameInfo.SavePause( false );
					}
				},
				p_CmdCallback );
		return true;
	}
	//========================================================================//
	public void		Script_Exec( string p_ScriptFileName, TAScriptManager.OnScriptFinishCallback p_Callback,
					TAScriptManager.OnScriptCommandCallback p_CmdCallback, Action<TAScriptManager> p_TutoSkipCallback,
					AlignManager a_AL = null )
	{
		string	a_Script = ResourceManager.TextLoad( p_ScriptFileName, false, true );
		// Loads the file text and plays it with the same setup as ScriptText_Exec.
		this.ScriptText_Exec( a_Script,
				p_Callback, p_CmdCallback, p_TutoSkipCallback,
				a_AL );
	}
	//========================================================================//
	public void		ScriptText_Exec( string p_Script, TAScriptManager.OnScriptFinishCallback p_Callback,
					TAScriptManager.OnScriptCommandCallback p_CmdCallback, Action<TAScriptManager> p_TutoSkipCallback,
					AlignManager a_AL = null )
	{
		if ( a_AL == null ){
			a_AL = PanelManager.instance.alignmanHigh;
		}

		// A touch blocker is placed under the align manager for the whole script and destroyed
		// once the finish callback has run.
		TouchDisable	a_TD = TouchDisable.Create( a_AL.transform, false, false );
		a_TD.disabled = true;

		Fade	a_Fade = PanelManager.instance.fadeOver;
		instance.ScriptInit( null,
				this.m_TTFont, this.m_BMFont,
				a_AL.gameObject, a_AL.alignTop.gameObject, a_AL.alignCenter.gameObject, a_AL.alignBottom.gameObject,
				a_Fade );
		instance.ScriptPlay_Text( p_Script,
				( int stat ) => {
					p_Callback( stat );
					// Destroyed after the caller's callback, so input stays blocked while that
					// callback runs.
					UnityEngine.Object.Destroy( a_TD.gameObject );
				},
				p_CmdCallback );
	}
	//========================================================================//
	public IEnumerator	ScenarioScript_Exec( int p_nMapNo, int p_nAreaNo, int p_nPointNo, int p_nTiming,
				TAScriptManager.OnScriptCommandCallback p_OnScriptCommandCallback )
	{
		bool	a_bWait = true;

		//----------------------------//
		// シナリオスクリプトのファイルをロード.
		//----------------------------//
		string	a_Script = null;

		int a_nPointNo = GameInfo.instance.currentPointNo;
		int a_nClearCount = GameInfo.instance.myInfo.AreaClearCount_Get( p_nMapNo, p_nAreaNo );
		// Loading is asynchronous; the clear count for this map and area is passed so the loader
		// can pick the matching script.
		HotdogResourceManager.Scenario_LoadAsync( p_nMapNo, p_nAreaNo, p_nPointNo, p_nTiming, a_nClearCount, true,
				( p_Script ) => {
			TADebug.Log( eTAG, "MapScript=" + a_Script );
			a_Script = p_Script;
			a_bWait = false;
		} );
		while ( a_bWait ){
			yield return 0;
		}
		// A null or empty script means nothing to play for this point and timing; the coroutine
		// ends at once.
		if ( string.IsNullOrEmpty( a_Script ) ){
			yield break;
		}

		//----------------------------//
		// 再生.
		//----------------------------//
		a_bWait = true;
		instance.ScriptText_Exec( a_Script,
				( int stat ) => {
					// The manager is disposed as soon as the script finishes; a status of -1 then
					// triggers the in-battle skip, which ends the battle and leaves the scene.
					ScriptStop();
					if ( stat == -1 ){
						instance.TutorialSkip_inBattle();
					}
					a_bWait = false;
				},
				p_OnScriptCommandCallback,
				onTutorialSkipped );
		while ( a_bWait ){
			yield return 0;
		}
	}
	//========================================================================//
	public IEnumerator	ScenarioEventScript_Exec( int p_nMapNo, int p_nEventNo, int p_nPointNo, int p_nTiming,
				TAScriptManager.OnScriptCommandCallback p_OnScriptCommandCallback )
	{
		bool	a_bWait = true;

		//----------------------------//
		// シナリオスクリプトのファイルをロード.
		//----------------------------//
		string	a_Script = null;

		int a_nPointNo = GameInfo.instance.currentPointNo;
		// Same as ScenarioScript_Exec, but the clear count comes from the event's saved info
		// instead of the area.
		int a_nClearCount = GameInfo.instance.EventInfoGet( p_nEventNo ).nClearNum;
		HotdogResourceManager.ScenarioEvent_LoadAsync( p_nMapNo, p_nEventNo, p_nPointNo, p_nTiming, a_nClearCount, true,
				( p_Script ) => {
			TADebug.Log( eTAG, "MapScript=" + a_Script );
			a_Script = p_Script;
			a_bWait = false;
		} );
		while ( a_bWait ){
			yield return 0;
		}
		if ( string.IsNullOrEmpty( a_Script ) ){
			yield break;
		}

		//----------------------------//
		// 再生.
		//----------------------------//
		a_bWait = true;
		instance.ScriptText_Exec( a_Script,
				( int stat ) => {
					ScriptStop();
					if ( stat == -1 ){
						instance.TutorialSkip_inBattle();
					}
					a_bWait = false;
				},
				p_OnScriptCommandCallback,
				onTutorialSkipped );
		while ( a_bWait ){
			yield return 0;
		}
	}


	//========================================================================//
	// スクリプト制御
	//========================================================================//
	public bool		onScriptCommandCallback( TAScriptData.Command p_ScriptCommand, string p_Command, string p_Param, Action<int> p_Callback )
	{
		TADebug.Log( eTAG, "Cmd = " + p_Command + " / " + p_Param );

		// A recognized command gets p_Callback(0) at the end unless a case set a_bWait and will
		// call p_Callback itself later.
		bool	a_bRecognized	= true;
		bool	a_bWait			= false;

		switch( p_Command ){
			//----------------------------//
			// バッテリー送り、お預かりボックス送りを行うかのフラグのセット
			//----------------------------//
			case "dontBackSavePauseFlag":
				// The parameter must be an integer: -1, 1 or another value, as handled by
				// DontBackSavePauseFlag_Set; a non-numeric value makes Int32.Parse throw.
				DontBackSavePauseFlag_Set( System.Int32.Parse( p_Param ) );
				break;

			//----------------------------//
			// 戻るボタンを無効.
			//----------------------------//
			case "buttonDisable":
				// Sets the global flag that disables every UIButtonTween button until buttonEnable
				// clears it.
				UIButtonTween.disableAll = true;
				break;

			//----------------------------//
			// 戻るボタンを有効.
			//----------------------------//
			case "buttonEnable":
				UIButtonTween.disableAll = false;
				break;

			//----------------------------//
			// タッチを無効.
			//----------------------------//
			case "touchDisable":
				TouchDisable.isDisable = true;
				break;

			//----------------------------//
			// タッチを有効.
			//----------------------------//
			case "touchEnable":
				TouchDisable.isDisable = false;
				break;

			//----------------------------//
			// フィーチャーを解除する
			//----------------------------//
			case "feauture":
			{
				// The parameter is parsed as an enum name of NMyInfo.eFeauture.
				NMyInfo.eFeauture	a_eFeature =
						GameUtils.EnumGet<NMyInfo.eFeauture>( p_Param );
				GameInfo.instance.myInfo.Feauture_Enable( a_eFeature );
			}
			break;

			//----------------------------//
			// フィーチャーを全て解除する
			//----------------------------//
			case "feauture_all":
			{
				GameInfo.instance.myInfo.Feauture_EnableAll();
			}
			break;

			//----------------------------//
			// チュートリアルを終了していることにする.
			//----------------------------//
			case "tuto_end":
			{
				// Marks one tutorial, named by its enum name in the parameter, as completed.
				TutoHelper.eTuto	a_eTuto = GameUtils.EnumGet<TutoHelper.eTuto>( p_Param );
				TutoHelper.instance.Completed( a_eTuto );
			}
			break;

			//----------------------------//
			// チュートリアルを終了していることにする(オールスキップ用)
			//----------------------------//
			case "tuto_end_all":
			{
				TutoHelper.instance.AllCompleted();
			}
			break;

			//----------------------------//
			// すべてのステージのクリアをつける(オールスキップ用)
			//----------------------------//
			case "all_stage_clear":
				break;

			//----------------------------//
			// 猫選択.
			//----------------------------//
			case "cat_choise":
			{
				// Missing parameters default to empty strings; the dialog shows two cats and their
				// descriptions.
				string		a_Title = m_ScriptMan.StringParam_Get( p_ScriptCommand, "title", string.Empty );
				string		a_sz0 = m_ScriptMan.StringParam_Get( p_ScriptCommand, "catName0", string.Empty );
				string		a_sz1 = m_ScriptMan.StringParam_Get( p_ScriptCommand, "catName1", string.Empty );
				string		a_dz0 = m_ScriptMan.StringParam_Get( p_ScriptCommand, "catDesc0", string.Empty );
				string		a_dz1 = m_ScriptMan.StringParam_Get( p_ScriptCommand, "catDesc1", string.Empty );
				List<string>	a_CatNames = new List<string>() { a_sz0, a_sz1 };
				List<string>	a_Descs = new List<string>() { a_dz0, a_dz1 };
				DialogCatChoise	a_Dialog = DialogCatChoise.Create(
						a_Title,
						a_CatNames,
						a_Descs,
						null,
						( Dialog dialog, string btag ) => {
							int	a_nCatID;
							// The pressed button's tag is read as the chosen cat id; a tag that
							// fails to parse leaves 0.
							int.TryParse( btag, out a_nCatID );

							NCat	a_NCat = GameInfo.instance.myInfo.CreateNCat( a_nCatID, 0 );
							// Cat_Add returns the cat as stored, which replaces the local
							// reference before saving.
							a_NCat = GameInfo.instance.myInfo.Cat_Add( a_NCat );

							GameInfo.Save( false );

							dialog.Close( true, ( Dialog dialog_ ) => {
								p_Callback( a_nCatID );
							} );
						} );
				a_Dialog.Open();
				// The script waits for p_Callback, which gets the chosen cat id after the dialog
				// closes.
				a_bWait = true;
				break;
			}

			//----------------------------//
			// 猫取得
			//----------------------------//
			case "cat_get":
			{
				string		a_CatName = m_ScriptMan.StringParam_Get( p_ScriptCommand, "name", string.Empty );
				bool		a_bParty = m_ScriptMan.BoolParam_Get( p_ScriptCommand, "party", false );

				// Looks up the cat by name; a name missing from the table makes the dictionary
				// lookup throw.
				CharTable.Data	a_CharData = def.instance.catTable.tableByName[ a_CatName ];
				int				a_nCatID = a_CharData.ID;
				string			a_Message = string.Format( Localization.Get( "hotdogutils_cat_get_message"), a_CharData.DispName );

				NCat	a_NCat = GameInfo.instance.myInfo.CreateNCat( a_nCatID, 0 );
				a_NCat = GameInfo.instance.myInfo.Cat_Add( a_NCat );

				if ( a_bParty ){
					// Party placement is attempted only for a cat whose palaceIndex is -1.
					if ( a_NCat.palaceIndex == -1 ){
						GameInfo.instance.myInfo.Party_Set( -1, a_NCat );
					}
				}

				GameInfo.Save( false );

				// Outside skip mode a dialog announces the new cat and the callback waits for its
				// close; in skip mode the callback fires at once.
				if ( !m_ScriptMan.TutoSkipMode_Get() ){
					DialogIconMessage	a_Dialog = DialogIconMessage.CreateForCat(
						a_NCat.charID, a_NCat.charRank, a_NCat.sp, a_NCat.isKakera,
						a_Message,
						null,
						( Dialog dialog, string btag ) => {
							dialog.Close( true, ( Dialog dialog_ ) => {
								p_Callback( a_nCatID );
							} );
						} );
					a_Dialog.Open();
					a_bWait = true;
				}
				else{
					p_Callback( a_nCatID );
					// Set after the direct call so the generic callback at the end does not fire a
					// second time.
					a_bWait = true;
				}
				break;
			}

			//----------------------------//
			// アイテム取得.
			//----------------------------//
			case "item_get":
			{
				string		a_ItemName = m_ScriptMan.StringParam_Get( p_ScriptCommand, "name", string.Empty );
				int			a_nNum = m_ScriptMan.IntParam_Get( p_ScriptCommand, "num", 1 );
				// Any non-zero "nodialog" value suppresses the dialog; "num" defaults to 1.
				bool		a_bNoDialog = m_ScriptMan.IntParam_Get( p_ScriptCommand, "nodialog", 0 ) != 0;

				ItemTable.Data	a_ItemData = def.instance.itemTable.tableByName[ a_ItemName ];
				int				a_nItemID = a_ItemData.ID;

				// The item is created, added, and saved before any message, so it is kept even if
				// the script is skipped.
				NItem		a_NItem = GameInfo.instance.myInfo.CreateNItem( a_nItemID, a_nNum, true );
				GameInfo.instance.myInfo.Item_Add( a_NItem );
				CommonUI.instance.header.DrawUpdate();

				GameInfo.Save( false );

				// With nodialog set, a_bWait stays false and the generic callback reports 0, not
				// the item id.
				if ( !a_bNoDialog ){
					if ( !m_ScriptMan.TutoSkipMode_Get() ){
						string				a_Message = string.Format(
								Localization.Get( "hotdogutils_item_get_message" ), a_ItemData.Dispname );
						DialogIconMessage	a_Dialog = DialogIconMessage.CreateForItem( a_nItemID, a_Message, null,
								( Dialog dialog, string btag ) => {
									dialog.Close( true, ( Dialog dialog_ ) => {
										p_Callback( a_nItemID );
									} );
								} );
						a_Dialog.Open();
						a_bWait = true;
					}
					else{
						p_Callback( a_nItemID );
						a_bWait = true;
					}
				}
				break;
			}

			//----------------------------//
			// アイテムボックスを開く
			//----------------------------//
			case "itemBoxOpen":
				CommonUI.instance.header.ItemSlot_Open( true );
				break;

			//----------------------------//
			// アイテムボックスを閉じる
			//----------------------------//
			case "itemBoxClose":
				CommonUI.instance.header.ItemSlot_Close( true, true );
				break;

			//----------------------------//
			// アイテムボックスの指定の枠にフォーカス
			//----------------------------//
			case "itemBoxFocus":
			{
				CommonUI.instance.header.ItemSlot_Open( true );
				CommonUI.instance.header.ItemSlot_TutoSelectFrame( true );
			}
			break;

			//----------------------------//
			// アイテムボックスのフォーカスを解除
			//----------------------------//
			case "itemBoxUnfocus":
			{
				CommonUI.instance.header.ItemSlot_TutoSelectFrame( false );
				CommonUI.instance.header.ItemSlot_Close( true, true );
			}
			break;

			//----------------------------//
			// 指先チュートリアルをだす.
			//----------------------------//
			case "tutoFingerPointer":
				// Only the exact parameter "1" shows the pointer; anything else hides it and
				// forgets the target.
				Tutorial_FingerPointer( p_Param == "1" );
				break;


			//============================//
			// 初期化.
			//============================//
			//----------------------------//
			// シーン遷移.
			//----------------------------//
			case "sceneChange":
			{
				string				a_Param = m_ScriptMan.StringParam_Get( p_ScriptCommand, "param", string.Empty );
				defSystem.Scene		a_eScene = GameUtils.EnumGet<defSystem.Scene>( a_Param );
				// Moves to the scene named by the "param" parameter with an empty completion
				// action.
				GameSystem.SceneMove( a_eScene, () => {}, null, 0.0f );
			}
			break;

			//============================//
			// スペシャルパーティ.
			//============================//
			//----------------------------//
			// スペシャルパーティ.
			//----------------------------//
			case "partyTmpCatAdd":
			{
				string			a_CatName = m_ScriptMan.StringParam_Get( p_ScriptCommand, "name", string.Empty );
				CharTable.Data	a_CharData = def.instance.catTable.tableByName[ a_CatName ];
				int				a_nCharID = a_CharData.ID;
				int				a_nCharRank = m_ScriptMan.IntParam_Get( p_ScriptCommand, "rank", 0 );

				// Adds a cat by table name and rank to the temporary special party;
				// partyTmpCatApply applies it and partyTmpCatClear empties it.
				GameInfo.instance.SpecialParty_Add( a_nCharID, a_nCharRank );
			}
			break;

			case "partyTmpCatApply":
			{
				GameInfo.instance.Party_Apply();
			}
			break;

			case "partyTmpCatClear":
			{
				GameInfo.instance.SpecialParty_Clear();
			}
			break;

			//----------------------------//
			// L.P. 増加.
			//----------------------------//
			case "cat_lp_add":
			{
				// a_bWait is set only when a cat is found and a message is shown. With no cat, no
				// cat name or an empty message, the generic callback below runs.
				int			a_nLpAdd = m_ScriptMan.IntParam_Get( p_ScriptCommand, "param", 0 );
				string		a_CatName = m_ScriptMan.StringParam_Get( p_ScriptCommand, "cat_name", string.Empty );
				string		a_Message = m_ScriptMan.StringParam_Get( p_ScriptCommand, "message", string.Empty );

				if ( !string.IsNullOrEmpty( a_CatName ) ){
					int		a_nCatID = GameInfo.instance.myInfo.CatNameToID( a_CatName );
					NCat	a_NCat = GameInfo.instance.myInfo.Cat_Find( a_nCatID );
					if ( a_NCat != null ){
						// SP is added by the given amount and saved before any message.
						a_NCat.SP_Add( a_nLpAdd );
						GameInfo.Save( false );

						if ( !string.IsNullOrEmpty( a_Message ) ){
							a_bWait = true;
							DialogHelper.InstantMessage( a_Message, ( Dialog dialog, string btag ) => {
								dialog.Close( true, ( Dialog dialog_ ) => {
									p_Callback( 0 );
								} );
							} );
						}
					}
				}
				break;
			}

			//----------------------------//
			// L.P. 設定.
			//----------------------------//
			case "cat_lp_set":
			{
				int			a_nLpSet = m_ScriptMan.IntParam_Get( p_ScriptCommand, "param", 0 );
				string		a_CatName = m_ScriptMan.StringParam_Get( p_ScriptCommand, "cat_name", string.Empty );
				string		a_Message = m_ScriptMan.StringParam_Get( p_ScriptCommand, "message", string.Empty );

				if ( !string.IsNullOrEmpty( a_CatName ) ){
					int		a_nCatID = GameInfo.instance.myInfo.CatNameToID( a_CatName );
					NCat	a_NCat = GameInfo.instance.myInfo.Cat_Find( a_nCatID );
					if ( a_NCat != null ){
						// The value replaces the cat's SP directly rather than adding to it.
						a_NCat.sp = a_nLpSet;
						GameInfo.Save( false );
						if ( !m_ScriptMan.TutoSkipMode_Get() ){
							if ( !string.IsNullOrEmpty( a_Message ) ){
								a_bWait = true;
								DialogHelper.InstantMessage( a_Message, ( Dialog dialog, string btag ) => {
									dialog.Close( true, ( Dialog dialog_ ) => {
										p_Callback( 0 );
									} );
								} );
							}
						}
						else{
							// In skip mode the callback fires immediately and a_bWait blocks the
							// generic one.
							p_Callback( 0 );
							a_bWait = true;
						}
					}
				}
				break;
			}

			//============================//
			// フィーバーポイント.
			//============================//
			//----------------------------//
			// フィーバーポイント.
			//----------------------------//
			case "fever_point_max":
			{
				GameInfo.instance.FeverCount_Max();
			}
			break;

			//----------------------------//
			// チュートリアルオールスキップが有効の場合のカーソル.
			//----------------------------//
			case "tuto_skip_enable":
				// When all-skip is already active, both skip-cursor commands are ignored.
				if ( !GameInfo.instance.tutoAllSkipFlag ){
					string	a_ID = m_ScriptMan.StringParam_Get( p_ScriptCommand, "param", string.Empty );
					string[]	a_aWith = null;
					string	a_WithList = m_ScriptMan.StringParam_Get( p_ScriptCommand, "with", string.Empty );
					if ( !string.IsNullOrEmpty( a_WithList ) ){
						// A comma list of tutorial ids to complete together with the skip, e.g.
						// "t001,t002" gives two entries.
						a_aWith = a_WithList.Split( ',' );
					}
					int		a_nNextScene = m_ScriptMan.IntParam_Get( p_ScriptCommand, "next_scene", 0 );
					bool	a_bDrawTitle = m_ScriptMan.BoolParam_Get( p_ScriptCommand, "title_draw", false );
					// Stores the skip id, extra tutorials, target scene and title flag on the
					// manager; TutorialSkip later reads them back.
					m_ScriptMan.TutoSkipMode_Enable( a_ID, a_aWith, a_nNextScene, a_bDrawTitle );
				}
				break;

			//----------------------------//
			// チュートリアルオールスキップが無効の場合のカーソル.
			//----------------------------//
			case "tuto_skip_disable":
				if ( !GameInfo.instance.tutoAllSkipFlag ){
					m_ScriptMan.TutoSkipMode_Disable();
				}
				break;

			//----------------------------//
			default:
				// An unknown command returns false and gets no callback, so the manager can handle
				// it another way.
				a_bRecognized = false;
				break;
		}

		// アイテム取得(CMD_item_get)、猫取得(CMD_cat_get)、猫選択(CMD_cat_choise)の場合は
		// Callbackを遅延する
		if ( a_bRecognized && !a_bWait && p_Callback != null ){
			p_Callback( 0 );
		}

		return a_bRecognized;
	}

	/// <summary>
	/// True keeps tutorial scripts from pausing saving; set by DontBackSavePauseFlag_Set.
	/// </summary>
	protected bool	m_bDontBackSavePause = false;
	public void		DontBackSavePauseFlag_Set( int p_nParam )
	{
		// ポーズ状態にしない
		if ( p_nParam == -1 ){
			GameInfo.instance.dontBackSavePauseAtAreaClear = true;
		}
		else{
			// 1 sets the flag and pauses saving; any other value, e.g. 0, clears it and resumes
			// saving.
			this.m_bDontBackSavePause = ( p_nParam == 1 );
			GameInfo.SavePause( m_bDontBackSavePause );
		}
	}

	//========================================================================//
	// チュートリアル中専用関数
	//========================================================================//
	public void		Tutorial_WidgetFocus( UIWidget p_Target, bool p_bFocus, int p_nDepthPffset = 8,
					int p_XOffset = 0, int p_YOffset = 0, GameObject p_Parent = null )
	{
		// Focusing draws a selection frame around the widget and remembers it for the finger
		// pointer; unfocusing removes both and forgets the target.
		if ( p_bFocus ){
			GameObject		a_Parent;
			if ( p_Parent == null ){
				a_Parent = PanelManager.instance.alignmanScript.alignCenter.gameObject;
			}
			else{
				a_Parent = p_Parent;
			}

			// The raw p_Parent is stored and may be null; Tutorial_FingerPointer then falls back
			// to the same default parent used here.
			this.m_TutoFingerPointerTarget = p_Target.gameObject;	// 指先用に保存しておく。
			this.m_TutoFingerPointerParent = p_Parent;
			this.m_TutoFingerPointerDepathOffset = p_nDepthPffset;
			this.m_TutoFingerPointerXOffset = p_XOffset;
			this.m_TutoFingerPointerYOffset = p_YOffset;
			TutoHelper.instance.SelectFrame_Start(
					p_Target.gameObject,			// 対象にしたいオブジェクト.
					p_nDepthPffset,								// 深度の差.
					a_Parent									// 枠を生成する親.
			);
		}
		else{
			// 指先をけす.
			TutoHelper.instance.FingerPointer_End();
			this.m_TutoFingerPointerTarget = null;

			// 枠を消す.
			TutoHelper.instance.SelectFrame_End();
		}
	}
	//========================================================================//
	public void		Tutorial_ButtonFocus( UIButtonTween p_Button, bool p_bFocus, int p_nDepthPffset = 8,
					int p_XOffset = 0, int p_YOffset = 0, Component p_Parent = null )
	{
		if ( p_bFocus ){
			if ( p_Button == null ){
				TADebug.LogError( eTAG, "Tutorial_ButtonFocus Error " );
				return;
			}

			GameObject		a_Parent;
			if ( p_Parent == null ){
				a_Parent = PanelManager.instance.alignmanScript.alignCenter.gameObject;
			}
			else{
				a_Parent = p_Parent.gameObject;
			}

			// Masks are cleared first, so only this button stays pressable during the focus.
			UIButtonTween.MaskTarget_Clear();
			UIButtonTween.MaskTarget_Add( p_Button );

			// 枠を出す.
			TutoHelper.instance.SelectFrame_Start(
					p_Button.uiButton.tweenTarget,	// 対象にしたいオブジェクト.
					p_nDepthPffset,						// 深度の差.
					a_Parent							// 枠を生成する親.
			);

			// 指先用に保存しておく.
			this.m_TutoFingerPointerTarget = p_Button.gameObject;
			this.m_TutoFingerPointerParent = a_Parent;
			this.m_TutoFingerPointerDepathOffset = p_nDepthPffset;
			this.m_TutoFingerPointerXOffset = p_XOffset;
			this.m_TutoFingerPointerYOffset = p_YOffset;

			this.m_TutoButtonFocus = p_Button;
		}
		else{
			// A null button on unfocus means the one remembered from the last focus call.
			if ( p_Button == null ){
				p_Button = this.m_TutoButtonFocus;
			}
			this.m_TutoButtonFocus = null;

			// With nothing remembered, all masks are cleared and the target forgotten, but the
			// frame and pointer are not ended.
			if ( p_Button == null ){
				this.m_TutoFingerPointerTarget = null;
				UIButtonTween.MaskTarget_Clear();
				return;
			}

			UIButtonTween.MaskTarget_Remove( p_Button );

			// 指先を解除.
			TutoHelper.instance.FingerPointer_End();
			this.m_TutoFingerPointerTarget = null;

			// 枠を解除.
			TutoHelper.instance.SelectFrame_End();
		}
	}
	//========================================================================//
	public void		Tutorial_ButtonWait( UIButtonTween p_Button, Action<int> p_Callback )
	{
		// サブイベント：クリック時に反応.
		p_Button.onClickSubEventSet( () => {
			// The callback is optional and receives 0 on each click of the button.
			if ( p_Callback != null ){
				p_Callback.Invoke( 0 );
			}
		} );
	}
	//========================================================================//
	// 指先チュートリアルを出す　ＡＬＩＧＮの下に出す.
	public void		Tutorial_FingerPointer( bool p_bVisible )
	{
		// Showing needs a stored target; with none it falls through to hiding, which also clears
		// the target.
		if ( p_bVisible && this.m_TutoFingerPointerTarget != null ){
			GameObject		a_Parent;
			if ( this.m_TutoFingerPointerParent == null ){
				a_Parent = PanelManager.instance.alignmanScript.alignCenter.gameObject;
			}
			else{
				a_Parent = this.m_TutoFingerPointerParent;
			}

			// The pointer uses one more than the frame's depth offset, e.g. 8 becomes 9, along
			// with the stored X and Y offsets.
			TutoHelper.instance.FingerPointer_Start( this.m_TutoFingerPointerTarget, a_Parent,
					this.m_TutoFingerPointerDepathOffset + 1, this.m_TutoFingerPointerXOffset, this.m_TutoFingerPointerYOffset );
		}
		else{
			TutoHelper.instance.FingerPointer_End();
			this.m_TutoFingerPointerTarget = null;
		}
	}

	//========================================================================//
	// 実績共通処理
	//========================================================================//
	// 実績を到達したことにする.
	public void		Achievement_Arrival( int p_nAchievementUID, Action<bool> p_Callback, bool p_bSirent )
	{
		// Single achievement; p_bSirent true skips the achievement dialog.
		StartCoroutine( Achievement_Arrival_Exec( p_nAchievementUID, p_Callback, p_bSirent ) );
	}
	//========================================================================//
	public void		Achievement_Arrival( int p_nAchievementUID0, int p_nAchievementUID1, Action<bool> p_Callback )
	{
		StartCoroutine( Achievement_Arrival_Exec( p_nAchievementUID0, p_nAchievementUID1, p_Callback, true ) );
	}
	//========================================================================//
	public System.Collections.IEnumerator	Achievement_Arrival_Exec( int p_nAchievementUID0, int p_nAchievementUID1, Action<bool> p_Callback, bool p_bSirent )
	{
		//----------------------------//
		// サーバーに送信する
		//----------------------------//
		bool	a_bError = false;
		// Sends each id from p_nAchievementUID0 to p_nAchievementUID1 inclusive, one at a time; 10
		// to 12 sends 10, 11 and 12. If the first is above the last, nothing is sent and the
		// result is true.
		for ( int a_nAchievementUID = p_nAchievementUID0; a_nAchievementUID <= p_nAchievementUID1; a_nAchievementUID ++ ){
			bool	a_bWait0 = true;
			// Each id waits for its own coroutine to report before the next one starts.
			StartCoroutine( Achievement_Arrival_Exec( a_nAchievementUID,
					( bool stat ) => {
						if ( !stat ){
							a_bError = true;
						}
						a_bWait0 = false;
					},
					p_bSirent ) );
			while ( a_bWait0 ){
				yield return 0;
			}
			// Stops at the first failure; ids after it are not sent.
			if ( a_bError ){
				break;
			}
		}

		// True only if every id sent succeeded.
		p_Callback.Invoke( !a_bError );
	}
	//========================================================================//
	public System.Collections.IEnumerator	Achievement_Arrival_Exec( int p_nAchievementUID, Action<bool> p_Callback, bool p_bSirent )
	{
		//----------------------------//
		// サーバーに送信する
		//----------------------------//
		ResultAchievementUserCleared	a_R = null;
		bool	a_bWait0 = true;
		// The achievement is recorded locally only after the server answers 200.
		TANetworkManager.instance.Get( TANetworkManager.instance.achievement_user_cleared( p_nAchievementUID ),
				( Results results ) => {
					if ( results.resCode == 200 ){
						a_R = results.Get<ResultAchievementUserCleared>();

						TADebug.Log( eTAG, string.Format( "UserAchievementCleared=uid={0} / clear_date={1} / title={2}",
								a_R.uid, GameUtils.UnixTimeToDateTime( a_R.clear_date ).ToString(), a_R.title ) );
					}
					a_bWait0 = false;
				},
				false );
		while ( a_bWait0 ){
			yield return 0;
		}
		// A missing result means the request failed, so p_Callback gets false and nothing is set
		// locally.
		if ( a_R == null ){
			p_Callback( false );
			yield break;
		}

		//----------------------------//
		// 達成処理
		//----------------------------//
		GameInfo.instance.myInfo.Achievement_Set( p_nAchievementUID );
		TADebug.Log( eTAG, "achievementUID:" + p_nAchievementUID );

		//----------------------------//
		// 実績達成ダイアログ
		//----------------------------//
		if ( !p_bSirent ){
			// With the dialog shown, the result is whether the pressed button's tag was "ok".
			DialogAchievementArrival	a_Dialog = DialogAchievementArrival.Create(
					p_nAchievementUID,
					null,
					( Dialog dialog, string btag ) => {
						dialog.Close( true, ( Dialog dialog_ ) => {
							p_Callback( btag == "ok" );
						} );
					} );
			a_Dialog.Open();
		}
		else{
			p_Callback( true );
		}

		// The analytics event is sent once the server accepted the achievement, whether or not the
		// dialog is still open.
		AnalyzeHelper.instance.SendEvent( AnalyzeHelper.eScreen.BATTLE, AnalyzeHelper.eAction.ACHIEVEMENT, "ARRIVAL", p_nAchievementUID );
	}
	//========================================================================//
	public 	void 	Achievement_UnlockCmd( string p_UnlockCmd )
	{
		if ( string.IsNullOrEmpty( p_UnlockCmd ) ){
			return;
		}

		// Returns at once for a null or empty command; otherwise only parses it as an eUnlockCmd
		// name.
		eUnlockCmd	a_eUnlockCmd	= GameUtils.EnumGet<eUnlockCmd>( p_UnlockCmd );
	}
	//========================================================================//
	private enum eUnlockCmd
	{
		/// <summary>
		/// Starts at 0 and counts up by one for each following name.
		/// </summary>
		NEWS = 0,	// おしらせ.
		SHOP,		// ショップ.
		GACHA,		// ガチャ.
		ELECTION,	// 選挙.
		DOGAGA,		// ドッグアーガ.
		EVENT		// イベント.
	}



	//========================================================================//
	// 本アイテム生成機能.
	//========================================================================//
	public ResultBookGet.Book		HelpBook_Create()
	{
		ResultBookGet.Book	a_Book = new ResultBookGet.Book();
		// ヘルプ
		a_Book.content_url = "hdp_help";
		a_Book.enabled = 1;
		a_Book.free_pages = "all";
		a_Book.name = Localization.Get( "help_book_name" );
		// The page count and per-scene start pages come from the etc table's HELP_PAGE_NUM and
		// HELP_PAGE_NO rows.
		a_Book.page_num = def.instance.etcTable.table[ "HELP_PAGE_NUM" ].Int( 0 );
		a_Book.price = 0;
		a_Book.price_backnumber = 0;
		a_Book.price_1day = 0;
		a_Book.title = Localization.Get( "help_book_name" );
		a_Book.uid = 0;

		// Scenes not listed keep index 0, the same as ROOM.
		int		a_nHelpIndex = 0;
		switch( GameSystem.currentSceneNo ){
			//----------------------------//
			// シーン遷移.
			//----------------------------//
			case defSystem.Scene.ROOM:			a_nHelpIndex = 0;	break;
			case defSystem.Scene.BAR:			a_nHelpIndex = 1;	break;
			case defSystem.Scene.MAP:			a_nHelpIndex = 2;	break;
			case defSystem.Scene.BATTLE:		a_nHelpIndex = 3;	break;
			case defSystem.Scene.SBOX:			a_nHelpIndex = 4;	break;
			case defSystem.Scene.ITEM:			a_nHelpIndex = 5;	break;
			case defSystem.Scene.GACHA:			a_nHelpIndex = 6;	break;
			case defSystem.Scene.SHOP:			a_nHelpIndex = 7;	break;
			case defSystem.Scene.BOOK:			a_nHelpIndex = 8;	break;
			case defSystem.Scene.ELECTION:		a_nHelpIndex = 9;	break;
		}
		// The table holds 1-based page numbers, so 1 is subtracted: a value of 5 opens page index
		// 4.
		a_Book.start_page = def.instance.etcTable.table[ "HELP_PAGE_NO" ].Int( a_nHelpIndex ) - 1;

		return	a_Book;
	}
	//========================================================================//
	ResultBookGet.Book		EventHelpBook_Create( NEvent p_Event )
	{
		ResultBookGet.Book	a_Book = new ResultBookGet.Book();
		// ヘルプ
		if ( p_Event != null ){
			// Event types other than these three return an empty book object.
			switch ( p_Event.event_type ){
				case NEvent.eType.coin:
					a_Book.content_url = p_Event.help_url;
					a_Book.enabled = 1;
					a_Book.free_pages = "all";
					a_Book.name = p_Event.title;
					a_Book.page_num = p_Event.help_page_num;
					a_Book.price = 0;
					a_Book.title = p_Event.title;
					a_Book.uid = 0;
					a_Book.start_page = 0;

					// Opening coin-event help also sets that event's loop number to 1.
					GameInfo.EventInfo	a_EventInfo = GameInfo.instance.EventInfoGet( p_Event.event_no );
					a_EventInfo.nLoopNum = 1;
					break;
				case NEvent.eType.ichi_naru:
					a_Book.content_url = p_Event.help_url;
					a_Book.enabled = 1;
					a_Book.free_pages = "all";
					a_Book.name = p_Event.title;
					a_Book.page_num = p_Event.help_page_num;
					a_Book.price = 0;
					a_Book.title = "「ボンボンTVコラボについて」";
					a_Book.uid = 0;
					a_Book.start_page = 0;
					break;
				case NEvent.eType.hell:
					a_Book.content_url = p_Event.help_url;
					a_Book.enabled = 1;
					a_Book.free_pages = "all";
					a_Book.name = p_Event.title;
					a_Book.page_num = p_Event.help_page_num;
					a_Book.price = 0;
					a_Book.title = "「魔界コラボについて」";
					a_Book.uid = 0;
					a_Book.start_page = 0;
					break;
			}
		}

		return	a_Book;
	}
	//========================================================================//
	// ヘルプモーダルを開く. ::onCloseDel onCloseボタンでCloseした際に呼ばれる.
	//========================================================================//
	public void		Help_OpenModal( Action p_Del, NEvent p_Event=null )
	{
		//----------------------------//
		// ヘルプモーダルを開く.
		//----------------------------//
		ResultBookGet.Book	a_Book = null;
		// No event means the help for the current scene; otherwise the event's own help book.
		if ( p_Event == null ){
			a_Book = instance.HelpBook_Create();
		}
		else{
			a_Book = instance.EventHelpBook_Create( p_Event );
		}

		// ポーズ.
		UnityEngine.Time.timeScale = 0.0f;

		// Game time is stopped while the reader is open and restored to 1 when it closes, before
		// p_Del runs.
		DialogBookReader a_Dialog = DialogBookReader.Create( a_Book, TANetworkManager.HELP_CONTENTS_URL, true,
				null,
				( Dialog dialog, string btag ) => {
					dialog.Close( true, ( Dialog dialog_ ) => {
						UnityEngine.Time.timeScale = 1.0f;
						if ( p_Del != null ){
							p_Del();
						}
					} );
				} );
		a_Dialog.Open();
	}

	//========================================================================//
	// SP自動更新
	//========================================================================//
	public void		Sp_Update_Now()
	{
		// SP updates run only once the Palace feature is enabled.
		if ( !GameInfo.instance.myInfo.Feauture_isEnable( NMyInfo.eFeauture.Palace ) ){
			return;
		}
		GameInfo.instance.myInfo.SP_UpdateEveryDay( false );
	}
	//========================================================================//
	public void		Sp_Update_Start()
	{
		if ( !GameInfo.instance.myInfo.Feauture_isEnable( NMyInfo.eFeauture.Palace ) ){
			return;
		}
		// Started by method name so Sp_Update_Stop can stop it with StopCoroutine by the same
		// name.
		StartCoroutine( "Sp_Update_Exec" );
	}
	//========================================================================//
	public void		Sp_Update_Stop()
	{
		StopCoroutine( "Sp_Update_Exec" );
	}
	//========================================================================//
	protected System.Collections.IEnumerator	Sp_Update_Exec()
	{
		Sp_Update_Now();

		// Recalculates SP every 5 seconds until Sp_Update_Stop is called.
		while( true ){
			// SP再演算
			GameInfo.instance.myInfo.SP_UpdateEveryDay( false );

			// SP演算間隔.
			yield return new WaitForSeconds( 5.0f );
		}
	}

	//========================================================================//
	// バトル中のレコバコ完了で実行される内容.
	//========================================================================//
	public void		BattleRecoverConfirm_Start( Action<defSystem.Scene> p_Callback )
	{
		StartCoroutine( BattleRecoverConfirm_Exec( p_Callback ) );
	}
	public	System.Collections.IEnumerator	BattleRecoverConfirm_Exec( Action<defSystem.Scene> p_Callback )
	{
		// Stays NULL unless recovery succeeds, telling the caller to use its normal start scene.
		defSystem.Scene	a_InitScene = defSystem.Scene.NULL;

		if ( GameInfo.instance.isInBattle() ){
			//----------------------------//
			// レコバコ続行するか.
			//----------------------------//
			bool	a_bContinue	= false;
			bool	a_bWait		= true;
			// Asks whether to resume the interrupted battle; the answer is read after the dialog
			// closes.
			DialogHelper.InstantMessageYesNo( Localization.Get( "scn_boot_continue_battle" ),
					( Dialog dialog, string btag ) => {
						dialog.Close( true, ( Dialog dialog_ ) => {
							a_bContinue = btag == "yes";
							a_bWait		= false;
						} );
					} );
			while ( a_bWait ){
				yield return 0;
			}

			if ( a_bContinue ){
				a_bWait = true;
				// Status 1 leads to BATTLE or MAP depending on whether the saved state was in the
				// battle scene; any other status shows a message and deletes the battle.
				instance.BattleRecover_Start(
						(int stat) => {
							// -1:レコバコ失敗,1:レコバコ成功,0:バトル情報なし.
							if ( stat == 1 ){
								if ( GameInfo.instance.inBattleScene ){
									a_InitScene = defSystem.Scene.BATTLE;
								}
								else{
									a_InitScene = defSystem.Scene.MAP;
								}
								a_bWait		= false;
							}
							else{
								// The wait stays true until the failure message closes and the
								// battle data has been deleted.
								a_bWait = true;
								DialogHelper.InstantMessage( Localization.Get( "scn_boot_cant_continue_battle" ),
										( Dialog dialog, string btag ) => {
											dialog.Close( true, ( Dialog dialog_ ) => {
												GameInfo.instance.BattleDelete();
												a_bWait = false;
											} );
										} );
							}
						} );
				while ( a_bWait ){
					yield return 0;
				}
			}
			else{
				// Declining deletes the saved battle right away.
				GameInfo.instance.BattleDelete();
			}
		}

		// Reached on every path, with NULL whenever there is nothing to resume.
		p_Callback( a_InitScene );
	}


	//========================================================================//
	// バトル途中復帰.
	//========================================================================//
	public void		BattleRecover_Start( Action<int> p_Callback )
	{
		StartCoroutine( BattleRecover_Exec( p_Callback ) );
	}
	//========================================================================//
	protected	System.Collections.IEnumerator	BattleRecover_Exec( Action<int> p_Callback )
	{
		//--------------------------------//
		// 戦闘中.だったframeワークにマップ情報を入れる.
		//--------------------------------//
		if ( !GameInfo.instance.isInBattle() ){
			// Status 0 means there is no battle to recover.
			p_Callback( 0 );
			yield break;
		}

		//--------------------------------//
		// マップデータセットとFrameデータセット.
		//--------------------------------//
		int		a_nMapNo = GameInfo.instance.currentMapNo;
		// Rebuilds the current map and loads the point data of the saved area before asking the
		// server about events.
		MapTable	a_MapData = MapTable.Create( a_nMapNo );
		GameInfo.instance.MapChange( a_nMapNo, a_MapData );
		GameInfo.instance.currentMapData.areaList[ GameInfo.instance.currentAreaNo ].PointLoad();

		bool	a_bWait = true;

		//----------------------------//
		// イベント情報を更新.
		//----------------------------//
		ResultEventGet	a_Event = null;
		bool			bComp = false;
		// Event data is fetched again because the saved battle may belong to an event that has
		// since ended.
		TANetworkManager.instance.Get( TANetworkManager.instance.event_get(),
				( Results results ) => {
					// ident typeコールバック.
					if ( results.resCode == 200 ){
						// APIリザルト.
						a_Event = results.Get<ResultEventGet>();
						bComp = true;
					}
					a_bWait = false;
				},
				false );
		while ( a_bWait ){
			yield return 0;
		}

		// Eventを失う
		if ( !bComp ){
			// Without event data the battle cannot be trusted: the event type and in-battle flag
			// are cleared and -1 reported.
			GameInfo.instance.currentEventType = NEvent.eType.Null;
			GameInfo.instance.inBattle = false;
			p_Callback( -1 );
			yield break;
		}

		GameInfo.instance.currentEventList = a_Event.events;

		//================================================================//
		// イベント実施マップ.
		//================================================================//
		if ( GameInfo.instance.currentEventType != NEvent.eType.Null ){
			//--------------------------------//
			// イベント内容チェック.
			//--------------------------------//
			int		a_nEventDataNo = GameInfo.instance.currentEventDataNo;
			string	a_EventParam = GameInfo.instance.currentEventParam;
			NEvent	a_MapEvent = instance.hasEvent( GameInfo.instance.currentEventType );
			// The saved event must still be active and have the same event number; otherwise the
			// battle is abandoned with -1.
			if ( a_MapEvent == null || a_MapEvent.event_no != a_nEventDataNo ){
				GameInfo.instance.currentEventType = NEvent.eType.Null;
				GameInfo.instance.inBattle = false;
				p_Callback( -1 );
				yield break;
			}

			// For event battles the result is reported later from the event map builder's
			// callback, not from this coroutine.
			instance.MapTable_EventCreate_Start(
					a_nMapNo, a_nEventDataNo, a_EventParam,
					( MapTable.AreaData p_AreaData ) => {
						if ( p_AreaData != null ){
							// A built area switches battle sets to the event table before
							// reporting success.
							def.instance.battleSetTable = def.instance.battleSetTableEvent;
							p_Callback( 1 );
						}
						else{
							GameInfo.instance.currentEventType = NEvent.eType.Null;
							GameInfo.instance.inBattle = false;
							p_Callback( -1 );
						}
				} );
		}
		//================================================================//
		// 表エリア.
		//================================================================//
		else if ( GameInfo.instance.currentEventType == NEvent.eType.Null ){
			// Normal areas use the main battle set table.
			def.instance.battleSetTable = def.instance.battleSetTableMain;
			p_Callback( 1 );
		}
	}

	//============================================================//
	// イベント中専用の戦闘データの作成を開始する.
	//============================================================//
	public void		MapTable_EventCreate_Start( int p_nMapNo, int p_nEventNo, string p_EventParam, Action<MapTable.AreaData> p_InitCallback )
	{
		// Runs the event map builder as a coroutine; p_InitCallback receives area 1 of the current
		// map after it is rebuilt.
		StartCoroutine( MapTable_EventCreaet_Exec( p_nMapNo, p_nEventNo, p_EventParam, p_InitCallback ) );
	}
	//============================================================//
	// イベント中専用の戦闘データの作成を開始する.
	//============================================================//
	protected System.Collections.IEnumerator	MapTable_EventCreaet_Exec( int p_nMapNo, int p_nEventNo, string p_EventParam, Action<MapTable.AreaData> p_InitCallback )
	{
		// Event points are always written into area 1 of the current map data.
		int		c_EventMapAreaNo = 1;	// イベント中MapTableのエリアNoを何番にするか.

		// バトルマップ
		if ( GameInfo.instance.currentMapData == null || GameInfo.instance.currentMapNo != p_nMapNo ){
			// カレントマップをつくる
			GameInfo.instance.MapChange( p_nMapNo, MapTable.Create( p_nMapNo ) );
		}

		// ファイルから作る
		// イベント用ファイル.
		string		a_AssetBundle = "event";
		// The "event" asset bundle is loaded first when it is not in the catalog, waiting for its
		// callback before loading files.
		if ( !HotdogAssetBundleLoader.existsInCatalog( a_AssetBundle ) ){
			bool	a_bWait = true;
			HotdogAssetBundleLoader.LoadAsync( a_AssetBundle,
					( bool stat ) => {
						a_bWait = false;
					} );
			while( a_bWait ){
				yield return 0;
			}
		}

		string		a_EventFile = null;
		string		a_BSetFile = null;
		JSONObject	a_JSON = null;

		// Map number 7 gives "event/event_bset_007_data".
		a_BSetFile = string.Format( "event/event_bset_{0:D3}_data", p_nMapNo );

		GameInfo.EventInfo		a_EventInfo = GameInfo.instance.EventInfoGet( p_nEventNo );

		//----------------------------//
		// 猫愛ゲット用.
		//----------------------------//
		if ( p_nEventNo == 1 ){
			// File names take map, event and stage as three, two and two digits; map 7, event 1
			// and arrival 12 give ..._007_01_13_data.
			a_EventFile = string.Format( "event/event_map_{0:D3}_{1:D2}_{2:D2}_data",
					p_nMapNo, p_nEventNo, a_EventInfo.nEventNowArrival + 1 );

			a_JSON = ResourceManager.JSONLoad( a_EventFile, def.c_EnableMapTextAssetFromAssetBundle );
			if ( a_JSON == null ){
				// If that file is missing, the stage wraps into 1 to 10: arrival 12 gives 12 % 10
				// + 1 = 3. The fallback is loaded below because a_JSON is still null.
				a_EventFile = string.Format( "event/event_map_{0:D3}_{1:D2}_{2:D2}_data",
					p_nMapNo, p_nEventNo, a_EventInfo.nEventNowArrival % 10 + 1 );
			}
		}
		//----------------------------//
		// 証ライン.
		//----------------------------//
		else if ( p_nEventNo == 2 ){
			// Event 2 uses the max arrival directly as the stage, wrapping into 1 to 5 when
			// missing: 7 gives 7 % 5 + 1 = 3.
			int		a_nEventMapNo = a_EventInfo.nEventMaxArrival;

			a_EventFile = string.Format( "event/event_map_{0:D3}_{1:D2}_{2:D2}_data",
					p_nMapNo, p_nEventNo, a_nEventMapNo );

			a_JSON = ResourceManager.JSONLoad( a_EventFile, def.c_EnableMapTextAssetFromAssetBundle );
			if ( a_JSON == null ){
				a_EventFile = string.Format( "event/event_map_{0:D3}_{1:D2}_{2:D2}_data",
					p_nMapNo, p_nEventNo, a_nEventMapNo % 5 + 1 );
			}
		}
		//----------------------------//
		// フリー周回モード.
		//----------------------------//
		else if ( p_nEventNo == 5 ){
			// Loop modes use loop number plus one as the stage and fall back to stage 1 when that
			// file does not exist.
			a_EventFile = string.Format( "event/event_map_{0:D3}_{1:D2}_{2:D2}_data",
					p_nMapNo, p_nEventNo, a_EventInfo.nLoopNum + 1 );

			a_JSON = ResourceManager.JSONLoad( a_EventFile, def.c_EnableMapTextAssetFromAssetBundle );
			if ( a_JSON == null ){
				a_EventFile = string.Format( "event/event_map_{0:D3}_{1:D2}_{2:D2}_data",
					p_nMapNo, p_nEventNo, 1 );
			}
		}
		//----------------------------//
		// バトル周回モード.
		//----------------------------//
		else if ( p_nEventNo == 6 ){
			a_EventFile = string.Format( "event/event_map_{0:D3}_{1:D2}_{2:D2}_data",
					p_nMapNo, p_nEventNo, a_EventInfo.nLoopNum + 1 );

			a_JSON = ResourceManager.JSONLoad( a_EventFile, def.c_EnableMapTextAssetFromAssetBundle );
			if ( a_JSON == null ){
				a_EventFile = string.Format( "event/event_map_{0:D3}_{1:D2}_{2:D2}_data",
					p_nMapNo, p_nEventNo, 1 );
			}
		}
		//----------------------------//
		// その他.
		//----------------------------//
		else{
			// Other event numbers always use stage 01.
			a_EventFile = string.Format( "event/event_map_{0:D3}_{1:D2}_01_data",
					p_nMapNo, p_nEventNo );
		}

		// The area object is changed in place, so the current map data itself holds the event
		// points.
		MapTable.AreaData		a_AreaData = GameInfo.instance.currentMapData.areaList[ c_EventMapAreaNo ];

		List<MapTable.PointData>	a_PointList = new List<MapTable.PointData>();
		// Still null for the fallback names above and for other events, whose single file is
		// loaded here.
		if ( a_JSON == null ){
			a_JSON = ResourceManager.JSONLoad( a_EventFile, def.c_EnableMapTextAssetFromAssetBundle );
		}
		// Each JSON entry becomes one point, in order; if loading fails, an error is logged and
		// the area keeps its old points.
		if ( a_JSON != null ){
			int			a_nPointNum = a_JSON.Count;
			for ( int i = 0; i < a_nPointNum; i ++ ){
				MapTable.PointData	a_Point = new MapTable.PointData( a_JSON[ i ] );
				a_PointList.Add( a_Point );
			}

			a_AreaData.pointList = a_PointList;
		}
		else{
			TADebug.LogError( eTAG, "MapData Error " + a_EventFile );
		}

		if ( a_BSetFile == null ){
			a_BSetFile = string.Format( "event/event_bset_{0:D3}_data", p_nMapNo );
		}
		// The event battle set is rebuilt on every call and selected later by BattleRecover_Exec.
		def.instance.battleSetTableEvent = BattleSetTable.Create( a_BSetFile );


		// The drop-rate CSV is loaded once per map data and only for events 2 and 5.
		if ( GameInfo.instance.currentMapData.EventkakeraDropRate == null ){
			switch ( p_nEventNo ){
			case 2:	// 猫ボンボン
			case 5:	// 猫ボンボン
				string	a_DropFileName	= string.Format( "event/event_map_{0:D3}_drop_csv", p_nMapNo );
				string	a_CSV			= ResourceManager.TextLoad( a_DropFileName, def.c_EnableMapTextAssetFromAssetBundle, false );
				CSVObject	kakeraDropRate	= CSVObject.Create( a_CSV );

				GameInfo.instance.currentMapData.EventkakeraDropRate = kakeraDropRate;
				break;
			}
		}

		// Overwrites the area's display and map fields so it acts as a single started, enabled
		// event area with no dependencies or price.
		a_AreaData.BG_SetByType( "草原" );
		a_AreaData.BX = 0;
		a_AreaData.BY = 0;
		a_AreaData.Depend0 = 0;
		a_AreaData.Depend1 = 0;
		a_AreaData.Depend2 = 0;
		a_AreaData.Depend3 = 0;
		a_AreaData.DispName = "イベント";
		a_AreaData.Etc = string.Empty;
		a_AreaData.Event = true;
		a_AreaData.Feature = string.Empty;
		a_AreaData.ID = c_EventMapAreaNo;
		a_AreaData.Label = string.Empty;
		a_AreaData.Level = 0;
		a_AreaData.Name = string.Empty;
		a_AreaData.OpenOrder = 0;
		a_AreaData.Price = 0;
		a_AreaData.Senario = 0;
		a_AreaData.isStart = false;
		a_AreaData.isDisabled = false;

		if ( p_InitCallback != null ){
			p_InitCallback( a_AreaData );
		}
	}

	//========================================================================//
	// イベント.
	//========================================================================//
	//========================================================================//
	public	NEvent	hasEvent( NEvent.eType p_EventType )
	{
		// Returns the first active event of the type, or null when no list is loaded or tutorial
		// t099 is not completed.
		if ( GameInfo.instance.currentEventList == null ){
			return	null;
		}

		if ( !TutoHelper.instance.isCompleted( TutoHelper.eTuto.t099 ) ){
			// イベント解放前
			return	null;
		}

		// An event of the right type whose condition is false is passed over and the search
		// continues.
		foreach( NEvent nEvent in GameInfo.instance.currentEventList ){
			if ( nEvent.event_type == p_EventType ){
				bool	a_bEffect = EventConditionCheck( nEvent.condition0 );
				if ( a_bEffect ){
					return nEvent;
				}
			}
		}
		return	null;
	}
	//========================================================================//
	// イベントの効果発現判定.
	//========================================================================//
	private bool	EventConditionCheck( string p_Condition )
	{
		// 効果発現がいつでもならそのイベントはいつでも有効
		if ( p_Condition == null || p_Condition.Length < 1 ){
			// An empty condition means the event is active every day.
			return true;
		}

		bool	a_bEffect = false;
		int		a_nDayCount = GameUtils.DayCountFromEpocTime( GameUtils.Now() );
		// Day counts are taken modulo 7 with the mapping shown; day count 4 gives 4, a weekday, so
		// "week" is true and "coin" false.
		int		a_nWeek = a_nDayCount % 7;	// 木 0	金 1	土 2	日 3	月 4	火 5	水 6

		switch ( p_Condition ){
			case "coin":	a_bEffect = ( a_nWeek == 2 || a_nWeek == 3 );	break;	// 土日
			case "soul":	a_bEffect = ( a_nWeek != 3 );					break;	// 月火水木金土
			case "week":	a_bEffect = ( a_nWeek != 2 && a_nWeek != 3 );	break;	// 月火水木金
			case "satur":	a_bEffect = ( a_nWeek == 2 );					break;	// 土
			case "sun":		a_bEffect = ( a_nWeek == 3 );					break;	// 日
			case "param":	a_bEffect = false;								break;	// パラメータによる条件起動テスト用
		}

		// Unknown condition strings leave the result false.
		return a_bEffect;
	}
	//========================================================================//
	// イベントの効果判定.
	//========================================================================//
	public int		EventParam_Get( NEvent.eType p_EventType )
	{
		// Returns the cap level of the first event of the type, with no condition or tutorial
		// check; 0 when none.
		if ( GameInfo.instance.currentEventList == null ){
			return	0;
		}

		foreach( NEvent nEvent in GameInfo.instance.currentEventList ){
			if ( nEvent.event_type == p_EventType ){
				return nEvent.cap_level;
			}
		}
		return	0;
	}
	//========================================================================//
	// イベントがRaid戦の時のバトルセット情報を記録する.
	//========================================================================//
	public void		EventRaidBattleSet( NEvent p_Event )
	{
		if ( p_Event == null ){
			return;
		}

		// Reads and changes the saved per-event info object directly.
		GameInfo.EventInfo	a_EventInfo = GameInfo.instance.EventInfoGet( p_Event.event_no );

		// RAIDは解放猫が変わればバトルセットを変える.
		bool	a_bIsChange = false;
		// A different cap level means a new cat was unlocked; the clear count restarts at 1 and
		// the battle set is rebuilt.
		if ( p_Event.cap_level != a_EventInfo.nEventNowArrival ){
			// 解放した猫がかわったら、クリア回数のカウントをリセットするなど、必要な処理をする.
			a_EventInfo.nEventNowArrival = p_Event.cap_level;
			a_EventInfo.nClearNum = 1;	// 最初の戦闘
			a_bIsChange = true;
		}
		else{
			// 初期状態からロードしたときはnClearNumが0。
			if ( a_EventInfo.nLoopNum <= 0 ){
				// A loop number of zero or less also forces a rebuild, covering a fresh state.
				a_bIsChange = true;
			}
		}
		if ( a_bIsChange ){
			// RAID戦バトルセットの変更.
			a_EventInfo.nLoopNum			= 0;	// 孤独な猫が現れるまで待つ残りターン.
			a_EventInfo.nEventMaxArrival 	= 0;	// 強欲な猫が現れるまで待つ残りターン.

			// One step per 20 clears, capped at 4: 45 clears gives 2 and 100 gives 4. After a
			// cap-level change the count is 1, so this is 0.
			int		a_nMaxArrivalTurn = a_EventInfo.nClearNum / 20;
			if ( a_nMaxArrivalTurn > 4 ){
				a_nMaxArrivalTurn = 4;
			}
			a_EventInfo.nEventMaxArrival = a_nMaxArrivalTurn;
		}
	}
	//========================================================================//
	// イベントがRaid戦の時、初期ＨＰを記録する.
	//========================================================================//
	public void		EventRaidBattleStart( NEvent p_Event )
	{
		if ( p_Event == null ){
			return;
		}

		// The start HP is taken from the header and stored as the event's point value, which
		// EventRaidBattleCheck tests.
		GameInfo.EventInfo	a_EventInfo = GameInfo.instance.EventInfoGet( p_Event.event_no );

		// InBattle中からの復帰の場合ダイアログから送られる値は減った値なためHeaderから値を取得するように変更
		a_EventInfo.nPoint = CommonUI.instance.header.HP_Get();
	}
	//========================================================================//
	// イベントがRaid戦の時、ＨＰが残っているか.
	//========================================================================//
	public bool		EventRaidBattleCheck()
	{
		NEvent	a_RaidEvent = instance.hasEvent( NEvent.eType.raid );
		if ( a_RaidEvent == null ){
			return	false;
		}

		GameInfo.EventInfo	a_EventInfo = GameInfo.instance.EventInfoGet( a_RaidEvent.event_no );
		// True only while a raid event is active and its stored HP is above zero.
		return ( a_EventInfo.nPoint > 0 ) ? true : false;
	}
	//========================================================================//
	public static NCat.eSPCondition		LpCondition_Get( int p_nRate )
	{
		// Bands 4, 3 and 2 of def.c_SpConditionRate are tried in that order with inclusive bounds,
		// and the first match wins.
		if ( p_nRate >= def.c_SpConditionRate[ 4 ][ 0 ] && p_nRate <= def.c_SpConditionRate[ 4 ][ 1 ] ){ return NCat.eSPCondition.Good; }	// 調子良い
		if ( p_nRate >= def.c_SpConditionRate[ 3 ][ 0 ] && p_nRate <= def.c_SpConditionRate[ 3 ][ 1 ] ){ return NCat.eSPCondition.Normal; }	// 調子普通
		if ( p_nRate >= def.c_SpConditionRate[ 2 ][ 0 ] && p_nRate <= def.c_SpConditionRate[ 2 ][ 1 ] ){ return NCat.eSPCondition.Bad; }		// 調子悪い
		// Zero gives Worst only when none of the bands above includes zero; any other value
		// outside the bands gives None.
		if ( p_nRate == 0 ){ return NCat.eSPCondition.Worst; }																				// 調子最悪
		return NCat.eSPCondition.None;
	}
	//========================================================================//
	// イベント要素.
	//========================================================================//
	// イベント要素リスト.
	public void		EventList( Action p_Callback )
	{
		// Same open-close-callback pattern as the other menu dialogs.
		DialogEventList	a_Dialog = DialogEventList.Create(
				null,
				( Dialog dialog, string btag ) => {
					dialog.Close( true, ( Dialog dialog_ ) => {
						p_Callback();
					} );
				} );
		a_Dialog.Open();
	}

	//========================================================================//
	// ユーザーサポート機能.
	//========================================================================//
	//========================================================================//
	public void		UserSupportOpen( Action p_Callback )
	{
		// The player id, nickname, OS, device model and app version are gathered for the support
		// mail body.
		string	a_user_id		= PlayerInfo.instance.userID.ToString();
		string	a_nickname		= GameInfo.instance.myInfo.nickname;
		string	a_osname		= SystemInfo.operatingSystem;
		string	a_devicemodel	= SystemInfo.deviceModel;
		string	a_app_version	= def.c_VersionAppli;
		//      OSバージョン		SystemInfo.operatingSystem
		//      端末名				SystemInfo.deviceModel
		//      アプリバージョン	def.c_VersionAppli

		string a_to = def.c_SupportEMail;
		string a_subject = Localization.Get( "hotdog_utils_usersupport_subject" );
		// Placeholders are filled in this order: user id, nickname, device model, OS name, app
		// version.
		string a_body = string.Format( Localization.Get( "hotdog_utils_usersupport_message" ),
				a_user_id, a_nickname, a_devicemodel, a_osname, a_app_version );
		bool a_html = false;
		// Opens the Android email composer with plain text, since a_html is false.
		Prime31.EtceteraAndroid.showEmailComposer( a_to, a_subject, a_body, a_html );// TextOnly
	}

	//========================================================================//
	// チュートリアル関連.
	//========================================================================//
	//========================================================================//
	private void		onTutorialSkipped( TAScriptManager p_ScriptMan )
	{
		TADebug.Log( eTAG, "TalkWindow_onTutoSkipped" );

		// ボタンと他のタッチとりあえず無効にする.
		bool	a_bKeepTouchPad = TouchPad.isDisable;
		// The current input flags are saved so they can be restored exactly when the skip dialog
		// answers.
		bool	a_bKeepUIButtonTween = UIButtonTween.disableAll;
		bool	a_bButtonProxy = ButtonProxy.isDisable;
		bool	a_bTouchDisable = TouchDisable.isDisable;

		// During the dialog only the dialog itself should react: the touch pad and button proxies
		// are disabled and masks are ignored.
		TouchPad.isDisable = true;
		UIButtonTween.disableAll = false;
		UIButtonTween.MaskTarget_Ignore( true );
		ButtonProxy.isDisable = true;
		TouchDisable.isDisable = false;

		string	a_SkipTitle = null;
		// With the title flag set, the current area's display name is shown in the dialog.
		if ( p_ScriptMan.tutoSkipTitleDraw ){
			a_SkipTitle = GameInfo.instance.currentMapData.areaList[ GameInfo.instance.currentAreaNo ].DispName;
		}

		DialogSkipConfirm	a_Dialog = DialogSkipConfirm.Create(
				a_SkipTitle,
				PanelManager.instance.alignmanTouch.transform,
				( Dialog dialog, string btag ) => {
					// Input flags are restored before closing, whatever the answer.
					TouchPad.isDisable = a_bKeepTouchPad;
					UIButtonTween.disableAll = a_bKeepUIButtonTween;
					ButtonProxy.isDisable = a_bButtonProxy;
					TouchDisable.isDisable = a_bTouchDisable;
					UIButtonTween.MaskTarget_Ignore( false );
					dialog.Close( true, ( Dialog dialog_ ) => {
						// Only "yes" skips; any other answer closes the dialog and the script
						// carries on.
						if ( btag == "yes" ){
							bool	a_bAllSkip = ( ( DialogSkipConfirm )dialog ).skipAllChecked;

							// エンドスクリプト中でスクリプト的にスキップする
							TAScriptManager.OnScriptFinishCallback
									a_OrgCallBack = p_ScriptMan.onScriptFinishCallback;
							// The finish callback is wrapped so skip bookkeeping runs first and
							// the original callback runs last, after TutorialSkip has finished any
							// scene jump.
							p_ScriptMan.onScriptFinishCallback = ( int stat ) => {
								//スクリプトマネージャの後始末
								p_ScriptMan.TutoSkip();

								// チュートリアルオールスキップがチェックされていた場合、
								// NextScene=6に強制的につなげる.
								if ( a_bAllSkip ){
									GameInfo.instance.tutoAllSkipFlag = true;
								}

								// チュートリアルスキップを通過したことを記録しておく.
								GameInfo.instance.tutoSkipFlag = true;

								// BATTLE_CLEARのポーズをしないフラグがたっていたらオフにする.
								if ( GameInfo.instance.dontBackSavePauseAtAreaClear ){
									GameInfo.instance.dontBackSavePauseAtAreaClear = false;
									instance.DontBackSavePauseFlag_Set( 0 );										// ポーズ状態にしない
								}

								// 指枠とかが表示されていたら消す。
								TutoHelper.instance.SelectFrame_End();

								// チュートリアルオールスキップがチェックされていたが来るシーンが指定されていない場合は
								// 6999:バトルCLEAR2にスキップする.
								// チュートリアルオールスキップがチェックされていなかったら来るシーンのスキップ.
								GameInfo.Save( true );
								instance.TutorialSkip( p_ScriptMan, a_bAllSkip, () => {
									if ( a_OrgCallBack != null ){
										a_OrgCallBack( stat );
									}
								} );
							};
							// Starts the skip; the wrapped callback above runs when the manager
							// reports the script finished.
							p_ScriptMan.TutoSkip();
						}
					} );
				} );
		a_Dialog.Open();
	}
	//========================================================================//
	public void		TutorialSkip( TAScriptManager p_ScriptMan, bool p_bAllSkipFlag, Action p_Callback )
	{
		// These values were stored by the tuto_skip_enable command.
		string		a_ID = p_ScriptMan.tutoSkipID;
		int			a_nNextScene = p_ScriptMan.tutoSkipNextScene;
		string[]	a_With = p_ScriptMan.tutoSkipWith;

		//チュートリアルを終了していることにする.
		if ( a_With != null ){
			// Each listed id is parsed as a tutorial enum name and marked completed.
			foreach ( string tuto_id in a_With ){
				TutoHelper.eTuto	a_eTuto = GameUtils.EnumGet<TutoHelper.eTuto>( tuto_id );
				TutoHelper.instance.Completed( a_eTuto );
			}
		}
		if ( p_bAllSkipFlag ){
			// All-skip always jumps to scene 6, overriding what the script set.
			a_nNextScene = 6;
		}

		// シーンスキップ.
		if ( a_nNextScene != 0){
			// ステージによらず任意に飛ぶ.
			int		a_Stage = 0;
			// Scenes 1 to 6 pass themselves as the stage; larger numbers use stage 0, e.g. 6 gives
			// stage 6 and 7000 gives 0.
			if ( a_nNextScene <= 6 ){
				// マップ
				a_Stage = a_nNextScene;
			}

			// Data is saved after the jump completes and only then is p_Callback run.
			GameInfo.instance.ScenarioTo(
					a_nNextScene, a_Stage, false,
					( bool stat ) => {
						GameInfo.Save( true );
						p_Callback();
					} );
		}
		else{
			// 戻る
			p_Callback();
		}
	}
	//========================================================================//
	// バトル中にチュートリアルオールスキップ.
	// チュートリアル以外の場合、シーン遷移させてしまう。
	//========================================================================//
	public void		TutorialSkip_inBattle()
	{
		// バトル終了.
		GameInfo.instance.areaTurn = 0;
		// Clears the area turn and ends the battle and the area before the scene changes.
		GameInfo.instance.BattaleEnd();

		GameInfo.instance.AreaEnd( true );

		// Any area-clear no-pause request is cleared and the save pause released, matching the
		// cleanup in onTutorialSkipped.
		if ( GameInfo.instance.dontBackSavePauseAtAreaClear ){
			GameInfo.instance.dontBackSavePauseAtAreaClear = false;
			instance.DontBackSavePauseFlag_Set( 0 );										// ポーズ状態にしない
		}

		GameInfo.Save( false );

		// Debug builds go to the test scene with music stopped; otherwise the map scene with
		// cross-faded music.
		if ( GameInfo.instance.isDebug ){
			SoundHelper.instance.BgmStop();
			GameSystem.SceneMove( defSystem.Scene.TEST, () => {}, null, 0.0f );
		}
		else{
			SoundHelper.instance.BgmPlay_CrossFade( SoundHelper.eNo.bgm_parallelworld );
			GameSystem.SceneMove( defSystem.Scene.MAP, () => {}, null, 0.0f );
		}
	}

	//========================================================================//
	// イベントスタミナ
	//========================================================================//
	//========================================================================//
	public void 	Event_Stamina_Update_Now( NEvent p_Event )
	{
		// Event stamina is not touched until tutorial t099 is completed.
		if ( !TutoHelper.instance.isCompleted( TutoHelper.eTuto.t099 ) ){
			// チュートリアルがおわるまでイベントアプデは不可。
			return;
		}

		if ( p_Event == null ){
			return;
		}
		// The event's reward_item_num_3 is used as the stamina maximum.
		GameInfo.instance.EventInfoGet( p_Event.event_no ).Stamina_Update( GameUtils.UnixTime(), p_Event.reward_item_num_3 );
	}
	//========================================================================//
	public Coroutine 	Event_Stamina_Update_Start( NEvent p_Event )
	{
		if ( !TutoHelper.instance.isCompleted( TutoHelper.eTuto.t099 ) ){
			// チュートリアルがおわるまでイベントアプデは不可。
			return null;
		}

		if ( p_Event == null ){
			return null;
		}
		// Returns the Coroutine handle, which the caller must keep to stop it; null when nothing
		// was started.
		return StartCoroutine( Event_Stamina_Update_Exec( p_Event.event_no, p_Event.reward_item_num_3 ) );
	}
	//========================================================================//
	public	void		Event_Stamina_Update_Stop( Coroutine p_Coroutine )
	{
		// Stops only the coroutine whose handle is passed.
		StopCoroutine( p_Coroutine );
	}
	//========================================================================//
	protected System.Collections.IEnumerator	Event_Stamina_Update_Exec( int p_nEventNo, int p_nMaxStamina )
	{
		while( true ){
			// Updates stamina from the current Unix time every second until stopped.
			GameInfo.instance.EventInfoGet( p_nEventNo ).Stamina_Update( GameUtils.UnixTime(), p_nMaxStamina );
			// スタミナアプデ
			yield return new WaitForSeconds( 1.0f );
		}
	}

	//========================================================================//
	// ボンボン生き証人 実績
	//========================================================================//
	public	void		EventBonbonAchievement_Check()
	{
		// Runs only while the achievement is not yet recorded.
		if ( !GameInfo.instance.myInfo.Achievement_Check( def.c_EventIANAchivementNo ) ){	
			// LV25以上でそろったら実績達成.
			bool	a_bEnd = true;

			// 条件
			foreach ( int n in def.c_EventIANTargetCats ){
				// Every target cat must be owned and at level 25 or above; one missing or lower
				// cat prevents the achievement.
				NCat	a_NCat = GameInfo.instance.myInfo.Cat_Find( n );
				if ( a_NCat == null ){
					a_bEnd = false;
				}
				else{
					if ( a_NCat.level < 25 ){
						a_bEnd = false;
					}
				}
			}

			// Reported through the dialog path, since the silent flag is false.
			if ( a_bEnd ){
				instance.Achievement_Arrival( def.c_EventIANAchivementNo,
						( bool stat ) => {
						}, false );
			}
		}
	}
	//========================================================================//
	public	void		EventHellAchievement_Check()
	{
		// Runs only while this achievement is not yet recorded.
		if ( !GameInfo.instance.myInfo.Achievement_Check( def.c_EventHellAchivementNo ) ){
			bool	a_bEnd = true;

			foreach ( int n in def.c_EventHellCats ){
				NCat	a_NCat = GameInfo.instance.myInfo.Cat_Find( n );
				if ( a_NCat == null ){
					a_bEnd = false;
					break;
				}

				CharTable.Data		a_CatData = def.instance.catTable.tableList[ a_NCat.charID ];
				// A cat counts only when its rank plus one reaches the reel set count from its
				// table row, e.g. 3 reel sets need rank 2.
				if ( a_NCat.charRank + 1 < a_CatData.ReelSetNum_Get() ){
					a_bEnd = false;
					break;
				}
			}

			if ( a_bEnd ){
				// Each listed item must also be held at least once.
				foreach ( int n in def.c_EventHellLastEquips ){
					if ( GameInfo.instance.myInfo.Item_HasCount( n ) <= 0 ){
						a_bEnd = false;
						break;
					}
				}
			}

			if ( a_bEnd ){
				instance.Achievement_Arrival( def.c_EventHellAchivementNo,
						( bool stat ) => {
						}, false );
			}
		}
	}
}
