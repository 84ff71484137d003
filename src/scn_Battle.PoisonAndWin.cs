/*
 * Drives the end-of-turn status work of a battle scene and the whole victory sequence that follows
 * the last enemy's defeat. Poison damage runs as coroutines, enemies first and then the party, and
 * per-turn accessory skills are announced and executed before play resumes. Once all enemies are
 * dead, State_EnemyDead locks the input UI and hands over to State_Win. State_Win plays the
 * victory effects and saves the results. It then branches on whether the point reached is the
 * area's final point, may offer a raid battle or show result dialogs, and finally chooses the next
 * scene. Many steps wait for dialog or effect callbacks by polling a shared bool once per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class scn_Battle : SceneBase
{	
	/// <summary>
	/// Hides condition icons whose effect has run out, but never shows icons. Icons are matched to
	/// conditions by position: the first icon is AttackUp, the second GuardUp, the third
	/// InvalidHeal. An active icon is hidden only when both the active value and the item value of
	/// its condition are zero.
	/// </summary>
	public void EnemyConditionIcon_Check( EnemyBattle p_Enemy )
	{
		BattleCharWork.eCOND[] CondOrder = new BattleCharWork.eCOND[]
		{
			BattleCharWork.eCOND.AttackUp,
			BattleCharWork.eCOND.GuardUp,
			BattleCharWork.eCOND.InvalidHeal,
		};

		int Cnt = 0;
		foreach( UISprite As in p_Enemy.draw.conditionIcons )
		{
			BattleCharWork.eCOND Cond = CondOrder[ Cnt ];
			if( As.gameObject.activeSelf == true )
			{
				if( p_Enemy.work.condActiveValue_Get( Cond ) == 0 &&
					p_Enemy.work.condItemValue_Get( Cond ) == 0 )
				{
					As.gameObject.SetActive( false );
				}
			}
			++Cnt;
		}
	}
	public IEnumerator	PoisonDamage_Exec()
	{
		yield return StartCoroutine( EnemyPoisonDamage() );
		yield return StartCoroutine( PlayerPoisonDamage() );
	}
	/// <summary>
	/// Gathers the targets first: only enemies that are both poisoned and alive take damage.
	/// </summary>
	public IEnumerator EnemyPoisonDamage()
	{
		BattleCharWork.eCOND Cond = BattleCharWork.eCOND.Poison;
		List<EnemyBattle> TargetList = new List<EnemyBattle>();
		foreach( EnemyBattle Enemy in m_EnemyCharList )
		{
			if( Enemy.work.isPoison == true &&
				Enemy.isLive == true )
			{
				TargetList.Add( Enemy );
			}
		}

		// Each damage effect's callback overwrites fWait, so after the loop it holds the last
		// animation time any callback reported, and the routine waits that long once all targets
		// are done.
		float	fWait = 0.0f;
		foreach( EnemyBattle Target in TargetList )
		{
			int		HPMax		= Target.work.hpMax;
			// Damage is a percentage of max HP, floored. For example, hpMax 200 and a poison value
			// of 5 gives floor(200 * 0.05) = 10.
			float	fDamage	=	Mathf.FloorToInt( HPMax * ( Target.work.condActiveValue_Get( Cond ) * 0.01f ) );
			
			// The effect is started without waiting, so it plays alongside DamageExec, which is
			// awaited per target in list order.
			StartCoroutine( Target.battleCommand.Enemy_DamageEffect( this,
																	 Target.work.workIndex,
																	 false,
																	 ( float a_fAnimTime ) =>
																	 {
																		fWait = a_fAnimTime;
																	 } ) );
			yield return StartCoroutine( Target.DamageExec( fDamage ) );
		}
		yield return new WaitForSeconds( fWait );
	}
	/// <summary>
	/// The party shares one HP pool in the header. Only the first poisoned cat's poison value is
	/// used, and damage is applied at most once per call, however many cats are poisoned.
	/// </summary>
	public IEnumerator PlayerPoisonDamage()
	{
		BattleCharWork.eCOND Cond = BattleCharWork.eCOND.Poison;
		float fDamageRate = 0.0f;
		bool bDamagePoison = false;
		foreach( CatBattle Cat in m_CatCharList )
		{
			if( Cat.work.isPoison == true )
			{
				fDamageRate = Cat.work.condActiveValue_Get( Cond );
				bDamagePoison = true;
				break;
			}
		}

		if( bDamagePoison == true )
		{
			int		HPMax		= CommonUI.instance.header.HPMax_Get();
			// The result is negative so that HP_Add subtracts it. FloorToInt rounds toward
			// negative infinity, so HPMax 305 at rate 10 gives -30.5 and then -31.
			int		nDamage		= Mathf.FloorToInt( HPMax * ( fDamageRate * 0.01f ) * -1 );

			CommonUI.instance.header.HP_Add( nDamage, m_CatCharList[ 0 ], catField.transform );
			yield return StartCoroutine( m_BattleCommandPlayer.Player_DamageEffect( this, false, true ) );
		}
	}
	/// <summary>
	/// Walks the cats that can act and, for each whose accessory has a skill, announces and runs
	/// its per-turn heal or coin-drop effect. The bHeal and bDropCoin flags let each kind of
	/// message show only once per turn. The command itself still starts for every cat that has
	/// either flag.
	/// </summary>
	public IEnumerator Player_EveryTurnSkill_Exec()
	{
		bool	bHeal			= false;
		bool	bDropCoin		= false;
		foreach( CatBattle Cat in m_CatCharList )
		{
			// Cats whose isAction is false are skipped entirely, so their accessories do nothing
			// this turn.
			if( Cat.isAction == false )
				continue;

			int		nIndex			= Cat.work.workIndex;
			int		nID				= Cat.work.equipItemID[ 2 ];//3番目のアイテムはアクセサリ
			ItemTable.Data ItemData	= def.instance.itemTable.table[ nID ];		
			string	ItemName		= ItemData.Dispname;

			string	AccsSkillName	= def.instance.itemTable.table[ nID ].Skill;

			if( string.IsNullOrEmpty( AccsSkillName ) == false )
			{
				SkillTable	Skill		= def.instance.skillTable;
				// tableByName is indexed directly by the accessory's skill name, so the name must
				// exist in the skill table.
				SkillTable.Data	SkillData0	= Skill.tableByName[ AccsSkillName ];
				NItem		NItem		= Cat.draw.nitemLists[ 2 ];//3番目のアイテムはアクセサリなので、3番目のitemLIst

				//スキルレベルの変化をさせる時はSkillItemData.Createを使います
				SkillItemData	SkillData	= new SkillItemData( SkillData0, NItem.itemID, NItem.mixLevel );

				//回復アイテム
				if( bHeal			== false &&
					Cat.work.isEveryTurn_Heal		== true )
				{
					bHeal			= true;
					BattleMessage.MessageData Message =
						BattleMessage.MessageData.Create( BattleMessage.eViewLevel.LOW, "", BattleMessage.eWinSize.L, Color.white );
					yield return StartCoroutine( m_BattleCommandPlayer.BattleMessage_Skill( Message, Cat.work, SkillData, BattleCommand.eCmdType.ACCESSORY, ItemName ) );
				}

				//ごまかしコインアイテム
				if( bDropCoin		== false &&
					Cat.work.isEveryTurn_DropCoin	== true )
				{
					bDropCoin		= true;
					BattleMessage.MessageData Message =
						BattleMessage.MessageData.Create( BattleMessage.eViewLevel.LOW, "", BattleMessage.eWinSize.L, Color.white );
					yield return StartCoroutine( m_BattleCommandPlayer.BattleMessage_Skill( Message, Cat.work, SkillData, BattleCommand.eCmdType.ACCESSORY, ItemName ) );
				}
				if( Cat.work.isEveryTurn_Heal == true ||
					Cat.work.isEveryTurn_DropCoin == true )
				{
					// Started without waiting. SkillEnd is called from the completion callback
					// whatever value p_bUseCancel has.
					StartCoroutine( PlayerItemCommand_CreateAndExec( nIndex, SkillData, BattleCommand.eCmdType.ACCESSORY, string.Empty,
														( bool p_bUseCancel ) =>
														{
															SkillEnd();
														} ,
														true) );
				}
			}
		}

		// If any message was shown, the routine holds for about two seconds of frame time.
		// m_PressToStart is forced hidden every frame of that time, then shown again.
		if( bDropCoin == true ||
			bHeal == true )
		{
			float	fTime = 0.0f;
			while( fTime < 2.0f )
			{
				fTime += Time.deltaTime;
				m_PressToStart.SetActive( false );
				yield return 0;
			}
			m_PressToStart.SetActive( true );
		}
	}


	/// <summary>
	/// Puts the UI into its end-of-battle state: cat icons and targeting are disabled, the item
	/// slots are closed and disabled, and the start prompt is hidden. m_bLeftTimeDisable is cleared
	/// here, but State_Win sets it again.
	/// </summary>
	public void Disable_Exec()
	{
		m_bCatIconDisable	= true;
		m_bTargetDisable	= true;
		m_bLeftTimeDisable	= false;
		CommonUI.instance.header.ItemSlot_Close( true, true );
		CommonUI.instance.header.ItemSlot_Enable( false );
		m_PressToStart.SetActive( false );
	}
	/// <summary>
	/// Entered once every monster is dead. It disables input and switches straight to the Win state
	/// without waiting.
	/// </summary>
	private IEnumerator	State_EnemyDead()
	{
		TADebug.Log( eTAG, "モンスター全滅" );
		Disable_Exec();
		State_Next( eState.Win );
		yield break;
	}


	/// <summary>
	/// Stops the current BGM at once and plays the clear jingle once. After the jingle's length it
	/// switches to the looping version, so the two play back to back.
	/// </summary>
	public IEnumerator BattleClear_JinglePlay()
	{
		SoundHelper.instance.BgmStop( 0.0f );	// Stay
		SoundHelper.instance.BgmPlay( SoundHelper.eNo.jin_battle_clear, false );	// Stay
		yield return new WaitForSeconds( 2.508f ); // jin_battle_clear の再生時間
		SoundHelper.instance.BgmPlay( SoundHelper.eNo.jin_battle_clear_loop, true );	// Stay
	}

	/// <summary>
	/// Victory flow. It locks touch input, updates SP, records the win and starts the jingle and
	/// result collection. It then either returns to the map, or clears the area, or starts a raid
	/// battle. Debug battles skip all saving and go to the TEST scene.
	/// </summary>
	private IEnumerator	State_Win()
	{
		//タップの無効化
		TouchDisable.isDisable	= true;
		m_bLeftTimeDisable		= true;
		// The SP change is the table's LP_DECREASE_TURN value multiplied by m_nEventLPUp, and it
		// is awaited before anything else happens.
		yield return StartCoroutine( SP_Update( def.instance.etcTable.table["LP_DECREASE_TURN"].toInt( 2 ) * m_nEventLPUp, true, false ) );
		yield return 0;

		GameInfo.instance.myInfo.AchieveCounter_Add( NMyInfo.eAchivement.BattleWin, 1 );
		m_bWin = true;
		// The jingle runs in parallel with the rest of the flow.
		StartCoroutine( BattleClear_JinglePlay() );	// Stay#
		ResultStart();
		defSystem.Scene	NextScene = defSystem.Scene.MAP;
		bool bIsFinalPoint = false;

		if ( GameInfo.instance.isDebugBattleSet == true )
		{
			NextScene = defSystem.Scene.TEST;
		}
		else
		{
			// ★レベルアップとコイン倍率を、アイテムを得るより前に処理するのが結構重要だった。
			BattleBonus_Apply();

			// A final point means the area is cleared, which is the else branch further down. Any
			// other point saves the battle and returns to the map. Raid battles are always treated
			// as final.
			bIsFinalPoint = GameInfo.instance.isBattleFinalPoint();
			//レイドイベントの場合は、ポイント到達していなくても次のエリアに遷移する
			if( m_bRaidEventBattle == true )
			{
				bIsFinalPoint = true;
			}

			bool bWait;
			// With m_bNoEnemy set, the win effect is replaced by a message dialog. Touch is
			// re-enabled only while that dialog is open.
			if( m_bNoEnemy == false )
			{
				int nAnimState = 0;
				GameObject PrefFX;
				if( bIsFinalPoint == true )
				{
					PrefFX = prefBattleWinClearFx;
					// The animator int selects the clip: 1 plays the area-clear variant and 0
					// plays the next-point variant.
					nAnimState = 1;
				}
				else
				{
					PrefFX = prefBattleWinNextFx;
					nAnimState = 0;
				}
				Vector3 Pos = new Vector3( 0, 160f, 0 );
				FxDraw Fx = FxDraw.Create( PrefFX, PanelManager.instance.alignmanHigh.alignCenter.transform, Pos );
				Fx.AnimState_Set( "PA_win", "anim int", nAnimState );
				float		fAnimTime		= GameUtils.ParticleResumeTime_Get( Fx.gameObject );

				// ステージランダム回復
				bWait = false;
				// The stage heal only happens between points. It runs alongside the win effect,
				// and the loop below waits for whichever of the two finishes last, because bWait
				// clears only in the heal's callback.
				if( bIsFinalPoint == false )
				{
					bWait = true;
					StartCoroutine( StageClearHeal( () =>
													{
														bWait = false;
													} ) );
				}

				yield return new WaitForSeconds( fAnimTime );
				while( bWait == true ) { yield return 0; }

				if( prefStageHeal != null )
					prefStageHeal.SetActive( false );
			}
			else
			{
				TouchDisable.isDisable	= false;

				bWait = true;
				string Msg = Localization.Get( "scn_battle_no_enemy" );
				DialogHelper.InstantMessage( Msg,
											 ( Dialog dialog, string btag ) =>
											 {
												TouchDisable.isDisable	= true;
												dialog.Close( true,
															  ( Dialog dialog_ ) =>
															  {
																bWait = false;
															  } );
											 } );
				while( bWait == true ) { yield return 0; }
			}


			// 成果を記憶する前に行われなければならない処理
			if( bIsFinalPoint == false )
			{
				// マップ更新
				// バトル結果保存
				GameInfo.instance.BattaleWin( CommonUI.instance.header.HP_Get(), m_GetItems, m_GetItemValues, m_nCoinFinalNum, m_nExpFinal, m_GetCats );
				// マップ保存
				GameInfo.instance.BattaleEnd();

				NextScene			= defSystem.Scene.MAP;
				foreach( CatBattle Cat in m_CatCharList )
				{
					// Item turn counters are checked for every cat after the results are saved.
					Cat.draw.ItemRemainTurn_Check( Cat.work );
				}

				if( m_nEventPointNum > 0 )
				{
					//ダイアログ中にスライドを切り替えられるのを防止するためのタッチ無効化
					TouchDisable.isDisable = false;
					string pointName = string.Format( Localization.Get( "event_point_name_" + GameInfo.instance.currentEventDataNo ) );
					string mes = string.Format( Localization.Get( "event_point_get_point" ), m_nEventPointNum, pointName );
					bool bEventWait = true;
					Dialog dialog = DialogHelper.InstantMessage( mes,
																( Dialog dialog_event_point, string btag ) =>
																{
																	dialog_event_point.Close( true,
																							( Dialog dialog_ ) =>
																							{
																								bEventWait = false;
																								TouchDisable.isDisable	= true;
																							} );
																},
																null, null);
					dialog.Open();
					while (bEventWait == true) { yield return 0; }
				}
				

				// イベント確認
				NEvent Event = HotdogUtils.instance.hasEvent( NEvent.eType.raid );

				MapTable.AreaData AreaData = GameInfo.instance.currentMapData.areaList[ GameInfo.instance.currentAreaNo ];

				if( !m_bRaidEventBattle &&
					Event != null &&
					AreaData != null &&
					AreaData.Event == false )
				{
					// ボスのアイテムで確率判定
					int rand = Random.Range( 0, 100 );
					// Random.Range with ints returns 0 to 99, so reward_item_num_1 works as a
					// percent chance. For example, 30 means rolls 0 to 29 offer the raid, a 30%
					// chance. This roll only happens outside raid battles and outside event areas.
					if ( rand < Event.reward_item_num_1 ) {

						// bossを作成
						// 先に読み込んでおく
						// ポップアップ表示
						// YES,NO選択
						// スクリプト演出
						// ストーリー戦闘開始。

						GameInfo.EventInfo Info = GameInfo.instance.EventInfoGet( Event.event_no );
						// The raid starts only if this becomes true inside the dialog callback,
						// which happens on yes with stamina left. nNeedDiaNum is the dia price of
						// one stamina refill.
						bool bIsRaidStart = false;
						int	nNeedDiaNum = 1;


						// スタミナの変数
						int MaxStamina = Event.reward_item_num_3;
						string StaminaName = string.Format( Localization.Get( "event_stamina_" + Event.event_no ) );

						//一時回復されたスタミナを０にする
						HotdogUtils.instance.Event_Stamina_Update_Now( Event );
						TouchDisable.isDisable = false;

						HotdogUtils.instance.EventRaidBattleSet( Event );

						// エネミー情報
						int MonsterID = Info.nEventNowArrival + Info.nEventMaxArrival;
						int nLevel = Info.nClearNum;
						CharTable.Data info = def.instance.monsterTable.tableList[ MonsterID ];
						GrowData.Data GrowData = def.instance.growDataManager.Get( GrowDataManager.eType.Monster, info.ID );
						if( info.LimitLevel > 0 && nLevel > info.LimitLevel ) { nLevel = info.LimitLevel; }
						int MaxHP = GrowData.HpGet( nLevel, info.HpRev );

						// assetbundleの読み込み
						string	AssetBundle	= "event";
						bWait	= true;
						// The event asset bundle must finish loading before the raid dialog is
						// built, so the routine polls until the load callback clears bWait.
						HotdogAssetBundleLoader.LoadAsync( AssetBundle,( bool stat ) =>
																		{
																		bWait = false;
																		});
						while( bWait == true ){yield return 0;}

						// ダイアログ
						bool bEventWait = true;
						// Only two paths close this dialog and release the wait: yes with stamina,
						// which starts the raid, and any other button, which declines it. The
						// low-dia path offers the shop and the refill path offers to buy stamina.
						// Both leave the raid dialog open, so the player can press yes again.
						DialogEventRaid raidDialog = 
							DialogEventRaid.Create( Event, MaxHP, null,
												   ( Dialog dialog, string btag ) =>
												   {
													if ( btag == "yes" ) {

														// スタミナがあったら何も無い
														if ( Info.nStamina > 0 ) {
															dialog.Close( true,
																		  ( Dialog dialog_ ) =>
																		  {
																			bIsRaidStart = true;
																			bEventWait = false;
																			TouchDisable.isDisable	= true;
																		  } );

														}else if( CommonUI.instance.header.Dia_Get() < nNeedDiaNum ){

															// ダイアが足りない
															string Str = string.Format( Localization.Get( "event_stamina_notenough_dia" ),
																						StaminaName, MaxStamina );
															DialogHelper.InstantMessageYesNo( Str, null,
																							 ( Dialog dialog_, string btag_ ) =>
																							 {
																								dialog_.Close( true,
																											   ( Dialog dialog_2 ) =>
																											   {
																												if ( btag_ == "yes" ) {
																													DialogShop shop = DialogShop.Create( DialogShop.eKind.Dia, true, null, 
																																						 ( Dialog shop_dialog, string shopTag ) =>
																																						 {
																																							shop_dialog.Close( true,
																																											   ( Dialog shop_ ) =>
																																											   {
																																											   } );
																																						 });
																													shop.Open();
																												}
																											   } );
																							 } );

														} else {

															// スタミナが足りないと買える
															string Str = string.Format( Localization.Get( "event_stamina_heal" ), StaminaName, MaxStamina );
														
															DialogHelper.Create( null, Str, Dialog.eType.YesNo, false, null,
																				 ( Dialog dialog_, string btag_ ) =>
																				 {
																					dialog_.Close( true,
																								   ( Dialog dialog_2 ) =>
																								   {
																										if( btag_ == "yes" ) {
																											// スタミナ回復
																											Info.StaminaAdd( MaxStamina, true );
																											// ダイアの消費
																											CommonUI.instance.header.Dia_Use( nNeedDiaNum );
																											SoundHelper.instance.SePlay( SoundHelper.eNo.se_item_buysell );
																											AnalyzeHelper.instance.SendEvent( AnalyzeHelper.eScreen.BATTLE, AnalyzeHelper.eAction.EVENT_BUY, "stamina", nNeedDiaNum );

																											// 回復リザルト
																											Str = string.Format( Localization.Get( "event_stamina_heal_msg" ), StaminaName, MaxStamina );
																											DialogHelper.Create( null, Str, Dialog.eType.OK, false, null,
																																 ( Dialog dialog2_, string btag2_ ) =>
																																 {
																																	dialog2_.Close();
																																 }, null ).Open();
																										
																										}
																								   } );
																				 } )
																	.Open();
															
														}
													}else {
														dialog.Close( true,
																	  ( Dialog dialog_ ) =>
																	  {
																		bEventWait = false;
																		TouchDisable.isDisable	= true;
																	  } );
													}
												   } );

						raidDialog.Open();

						// ダイアログ待ち
						while (bEventWait == true) {yield return 0;}

						// 戦闘開始フラグが立っていたら
						if ( bIsRaidStart ) {

							// スタミナの消費
							Info.StaminaUse( 1, MaxStamina );

							// 戦闘開始へ。
							HotdogUtils.instance.EventRaidBattleStart( Event );
							NextScene			= defSystem.Scene.BATTLE;
							GameInfo.instance.BattleStart( GameInfo.instance.currentPointNo );
							AnalyzeHelper.instance.SendEvent( AnalyzeHelper.eScreen.BATTLE, AnalyzeHelper.eAction.BATTLE_START, Event.title, Info.nClearNum );
						}

						// The bundle is unloaded whether or not the raid was accepted.
						HotdogAssetBundleLoader.Unload ( AssetBundle, false );

					}
				}

			}
			else
			{
				//タップ無効後ダイアログ前につけておかないといけない武具装備用のスキルを切る
				CommonUI.instance.header.StatusButton_Disable(true);
				CommonUI.instance.footer.ButtonEnable(false);
				mSlotBase.pauseButton.forceDisable();

				//ダイアログ中にスライドを切り替えられるのを防止するためのタッチ無効化
				TouchDisable.isDisable = false;

				// エリアクリアのシナリオ演出
				MapTable.AreaData AreaData = GameInfo.instance.currentMapData.areaList[ GameInfo.instance.currentAreaNo ];
				// Raid battles skip the area-clear scenario. Event areas run the event script and
				// all other areas run the normal one.
				if( !m_bRaidEventBattle )
				{
					if ( AreaData != null && AreaData.Event ) {
						yield return StartCoroutine( HotdogUtils.instance.ScenarioEventScript_Exec(
							GameInfo.instance.currentMapNo,
							GameInfo.instance.currentEventDataNo,
							GameInfo.instance.currentPointNo,
							1,
							onScriptCommandCallback ) );
					}else {
						yield return StartCoroutine( HotdogUtils.instance.ScenarioScript_Exec(
							GameInfo.instance.currentMapNo,
							GameInfo.instance.currentAreaNo,
							GameInfo.instance.currentPointNo,
							1,
							onScriptCommandCallback ) );
					}
				}

				GameInfo.stBattleResult	BattleResult;
				// For normal battles, BattaleWin must be called before Result_Create. Only normal
				// battles count an area clear, count treasure boxes by the number of result items,
				// and reset areaTurn.
				if( !m_bRaidEventBattle )
				{
					// マップ更新
					// バトル結果保存
					GameInfo.instance.BattaleWin( CommonUI.instance.header.HP_Get(), m_GetItems, m_GetItemValues, m_nCoinFinalNum, m_nExpFinal, m_GetCats );
					//ダンジョン生成時にゲームオーバーしていたら初期化
					GameInfo.instance.DurationItem_Init();

					//事前に保存するのは不味い場合がある
					BattleResult			= Result_Create( true );
					GameInfo.instance.myInfo.AchieveCounter_Add( NMyInfo.eAchivement.AreaClear, 1 );
					GameInfo.instance.myInfo.AchieveCounter_Add( NMyInfo.eAchivement.GetTreasureBox, BattleResult.itemIDList.Count );	// 宝箱を得た回数に修正#
					//エリアターン初期化
					GameInfo.instance.areaTurn = 0;
				}
				else
				{
					BattleResult			= Result_Create( true );
				}
				// マップ保存
				GameInfo.instance.BattaleEnd();
				if( !m_bRaidEventBattle )
				{
					// AreaEnd is called only for normal battles, and only after BattaleEnd.
					GameInfo.instance.AreaEnd( true );
				}

				if (AreaData != null && AreaData.Event)
				{
					if( GameInfo.instance.currentEventPoints != null )
					{
						// In an event area, all collected event points are summed and added to the
						// current event only when the total is positive.
						int nAllGetPoint = 0;
						foreach( int point in GameInfo.instance.currentEventPoints )
						{
							nAllGetPoint += point;
						}
						if( nAllGetPoint > 0 )
						{
							GameInfo.instance.EventInfoGet( GameInfo.instance.currentEventDataNo ).PointAdd( nAllGetPoint );
						}
					}
				}

				// The result is applied before the dialogs show it, and the header is redrawn only
				// after the result dialog.
				GameInfo.instance.BattleResult_Apply( BattleResult );

				if( GameInfo.instance.dontBackSavePauseAtAreaClear == true )
				{
					GameInfo.instance.dontBackSavePauseAtAreaClear = false;
					HotdogUtils.instance.DontBackSavePauseFlag_Set( 0 );
				}

				if( m_nEventCoinNum > 0 )
				{
					string mes = string.Format( Localization.Get( "event_coin_get" ), m_nEventCoinNum );
					bool bEventWait = true;

					DialogIconMessage dialog_Event_Coin = DialogIconMessage.Create( null, mes, null,
															( Dialog dialog, string btag ) =>
															{
																dialog.Close( true,
																				( Dialog dialog_ ) =>
																				{
																					bEventWait = false;
																				} );
															});
					dialog_Event_Coin.Open();
					while( bEventWait == true ) { yield return 0; }
				}

				bWait		= true;
				// The routine waits until the result dialog has fully closed before the level-up
				// steps run.
				DialogBattleResult ResultDialog	= DialogBattleResult.Create( GameInfo.eBattleResultType.Clear, BattleResult, null,
					( Dialog dialog, string tag ) =>
					{
						dialog.Close( true,
									  ( Dialog dialog_ ) =>
									  {
										bWait = false;
									  } );
					} );
				ResultDialog.Open();
				while( bWait == true ){yield return 0;}

				//エリアクリアで地獄イベント完了が出た場合、追加メッセージも用意
				if ( AreaData != null && AreaData.Event &&
					 GameInfo.instance.currentEventType == NEvent.eType.coin &&
					 GameInfo.instance.EventInfoGet( GameInfo.instance.currentEventDataNo ).nEventNowArrival == 0 ) 
				{
					string mes = Localization.Get( "event_coin_loop" );
					bWait = true;
					Dialog dialog_Event_Loop = DialogHelper.InstantMessage( mes,
																 ( Dialog dialog, string buttonTag ) =>
																 {
																	dialog.Close( true,
																				  ( Dialog dialog_ ) =>
																				  {
																					bWait = false;
																				  } );
																 } );
					dialog_Event_Loop.Open();
					while( bWait == true ) { yield return 0; }
				}


				//リザルト後に宿の再表示 リザルトダイアログのやり直しを最小にしたい。
				CommonUI.instance.header.DrawUpdate();

				// レベルアップ画面
				if( BattleResult.levelUpPlayer.levelUpCount > 0 )
				{
					bWait		= true;
					DialogLevelUp    DialogLup    =
						DialogLevelUp.Create( BattleResult.levelUpPlayer, null,
											  ( Dialog dialog, string buttonTag ) =>
											  {
												dialog.Close( true,
															  ( Dialog dialog_ ) =>
															  {
																bWait = false;
															  } );
											  } );
					DialogLup.Open();

					while( bWait == true ){yield return 0;}
				}

				//レベルアップボーナス
				int	nLevelUpCount	= BattleResult.levelUpPlayer.levelUpCount;
				if( BattleResult.levelUpPlayer.levelUpCount > 0 )
				{
					// Bonuses are checked for every level gained, oldest first. For example,
					// levelUpCount 3 at level 12 gives i = 2, 1, 0, which checks levels 10, 11 and
					// 12.
					for( int i = nLevelUpCount - 1; i >= 0; --i )
					{
						int	nLevel	= GameInfo.instance.myInfo.level - i;

						yield return StartCoroutine( GameInfo.instance.LevelUpBonus_Check( nLevel ) );
					}
				}

				// レイドイベント用終了処理
				// スタミナ回復、
				if( m_bRaidEventBattle == true )
				{
					// After a raid win, the raid clear count goes up and nLoopNum is set to -1.
					// Header HP is set from nPoint, and nPoint is then reset to zero.
					NEvent Event = HotdogUtils.instance.hasEvent( NEvent.eType.raid );
					if( Event != null )
					{
						GameInfo.EventInfo Info = GameInfo.instance.EventInfoGet( Event.event_no );
						//倒した数は別の場所でやらないと、そのレイドイベント元にいる敵が1体分減っちゃうので、別途記憶
						Info.nClearNum ++;
						//タイムリミット
						Info.nLoopNum = -1;
						CommonUI.instance.header.HP_Set( Info.nPoint );
						Info.nPoint	= 0;
					}
				}

				// Area and point are packed into one number: area 3, point 7 gives 307.
				int		nParam	= GameInfo.instance.currentAreaNo * 100 + GameInfo.instance.currentPointNo;
				AnalyzeHelper.instance.SendEvent( AnalyzeHelper.eScreen.BATTLE, AnalyzeHelper.eAction.BATTLE_CLEAR, GameInfo.instance.currentMapNo.ToString(), nParam );
				if ( GameInfo.instance.isDebug == true )
				{
					NextScene = defSystem.Scene.TEST;
				}
				else
				{
					NextScene = defSystem.Scene.MAP;
				}
			}//if( bIsFinalPoint )
		}
		if( NextScene == defSystem.Scene.MAP )
		{
			// The hell event BGM is used only when returning to the map from a non-final point
			// during a hell event. Every other map return uses the parallel-world BGM.
			if( !bIsFinalPoint && GameInfo.instance.currentEventType == NEvent.eType.hell )
			{
SoundHelper.instance.BgmPlay_CrossFade( SoundHelper.eNo.bgm_event_hell );	// Stay#
			} else {
SoundHelper.instance.BgmPlay_CrossFade( SoundHelper.eNo.bgm_parallelworld );	// Stay#
			}
		}
		if( NextScene == defSystem.Scene.TEST || NextScene == defSystem.Scene.BATTLE )
		{
SoundHelper.instance.BgmStop( 0.0f );	// Stay
		}

		// A paused tutorial holds the scene change until it resumes.
		while( m_bTutoScenePause ) { yield return 0; }

		GameSystem.SceneMove( NextScene, delegate() {} );
	}
	/// <summary>
	/// Heals a share of the missing HP after a non-final win, then always calls p_CallBack exactly
	/// once on either exit. State_Win relies on that call to stop waiting.
	/// </summary>
	IEnumerator StageClearHeal( System.Action p_CallBack )
	{
		// The rate is a percent of missing HP: 30 by default, or the heal event's parameter while
		// that event is active.
		float fHealRate = 30;
		if( HotdogUtils.instance.hasEvent( NEvent.eType.heal ) != null )
		{
			fHealRate = HotdogUtils.instance.EventParam_Get( NEvent.eType.heal );
		}

		float fHP = CommonUI.instance.header.HPMax_Get() - CommonUI.instance.header.HP_Get();
		// For example, max HP 500 with 200 HP left and rate 30 gives floor(30 * 300 / 100) = 90.
		// Full HP gives 0, which ends the routine early.
		int nHeal = Mathf.FloorToInt( fHealRate * fHP / 100.0f );

		if( nHeal <= 0 )
		{
			if( p_CallBack != null )
			{
				p_CallBack();
			}
			yield break;
		}

		yield return new WaitForSeconds( 0.5f );
		actionLabel actionLabel = CommonUI.instance.header.HP_Add_GetLabel( nHeal, m_CatCharList[ 0 ], true );
		if( actionLabel != null )
		{
			yield return new WaitForSeconds( 0.5f );

			Vector3 Pos = new Vector3( 0, -110f, 0 );
			Transform trans = m_ReelManagerPlayer.transform;
			GameObject g = FxDraw.Create( def.instance.fxTable.table["回復"], trans, Pos ).gameObject;
			if( prefStageHeal != null )
				prefStageHeal.SetActive( true );

			// The routine waits until the heal label is gone, but for no more than 1024 frames, so
			// the callback still fires if the label never disappears.
			int nTimeOut = 0;
			while( actionLabel != null )
			{
				if( nTimeOut++ >= 1024 )
					break;
				yield return 0;
			}
		}

		if( p_CallBack != null )
		{
			p_CallBack();
		}
	}
}
