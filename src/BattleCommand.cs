/*
 * Queues battle steps as Command records and plays them back as Unity coroutines for a reel-based
 * battle between cats (the player side) and enemies. PlayerReelCommand_Create,
 * PlayerSkillCommand_Create and Monster_Create turn a reel result, a skill or an AI decision into
 * ordered groups in m_CmdList. A group is usually an *_EFFECT step flagged bIsEffectCmd, a main
 * step and sometimes a *_WORK_SAVE step. BattleMonsterCommand_Exec and BattlePlayerCommand_Exec
 * walk the list in order: effect steps draw particles and messages, main steps compute damage or
 * heals or stage buff values in a BackUpData, and a later save step commits the staged values to
 * the targets through WorkBackup_* and clears them. Targets travel as bit flags of join indices,
 * with enemies below scn_Battle.nCatWorkStart and cats at or above it. m_CmdList must exist
 * (through Init, Create or any *_Create call) before an executor runs, or the executor returns at
 * once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using obvitro.consts;

public class BattleCommand : MonoBehaviour
{
	/// <summary>
	/// Dialog opened by Select_Exec for the chosen cat. The dialog's close callback sets it back to
	/// null, so it is non-null from creation until that callback runs.
	/// </summary>
	private Dialog m_DialogLpHeal;	// LP回復後Dialog型
	// 幼稚園チュートリアルで下画面のボタンをゲームと
	// 連動させるためのDialog上Btnのコールバック
	public System.Action onTutoDialogLpHeadOpened;

	/// <summary>
	/// Most actions come as an *_EFFECT member for the visual step and a plain member for the step
	/// that changes values; the *_SAVE members commit staged BackUpData. NONE is the zero value, so
	/// a Command whose type was never set reads as NONE, which both executors pass over.
	/// </summary>
	public enum eCmd
	{
		NONE,
		MONSTER_ESCAPE_EFFECT,
		MONSTER_ESCAPE,
		MONSTER_MISSREEL_EFFECT,
		PLAYER_MISSREEL_EFFECT,
		MONSTER_ATTACK_EFFECT,
		PLAYER_ATTACK_EFFECT,
		MONSTER_ATTACK,
		PLAYER_ATTACK,
		MONSTER_WORK_SAVE,
		PLAYER_WORK_SAVE,
		MONSTER_WORK_REEL_SAVE,
		PLAYER_WORK_REEL_SAVE,
		MONSTER_GUARD_EFFECT,
		PLAYER_GUARD_EFFECT,
		MONSTER_GUARD,
		PLAYER_GUARD,
		MONSTER_DAMAGECUT_EFFECT,
		PLAYER_DAMAGECUT_EFFECT,
		MONSTER_DAMAGECUT,
		PLAYER_DAMAGECUT,
		MONSTER_SLEEPING,
		PLAYER_SLEEPING,
		MONSTER_STONE,
		PLAYER_STONE,
		MONSTER_SKILL_HEAL_EFFECT,
		PLAYER_SKILL_HEAL_EFFECT,
		MONSTER_REEL_HEAL_EFFECT,
		PLAYER_REEL_HEAL_EFFECT,
		MONSTER_HEAL,
		PLAYER_HEAL,
		PLAYER_LP_HEAL_EFFECT,
		PLAYER_LP_HEAL,
		PLAYER_COIN_EFFECT,
		PLAYER_COIN_REEL,
		PLAYER_COIN_DROP,
		MONSTER_SKILL_ATK_UP_EFFECT,
		PLAYER_SKILL_ATK_UP_EFFECT,
		MONSTER_SKILL_ATK_UP,
		PLAYER_SKILL_ATK_UP,
		MONSTER_SKILL_ATK_DOWN_EFFECT,
		PLAYER_SKILL_ATK_DOWN_EFFECT,
		MONSTER_SKILL_ATK_DOWN,
		PLAYER_SKILL_ATK_DOWN,
		MONSTER_SKILL_GUARD_UP_EFFECT,
		PLAYER_SKILL_GUARD_UP_EFFECT,
		PLAYER_GUARD_UP_PASSIVE,
		MONSTER_SKILL_GUARD_UP,
		PLAYER_SKILL_GUARD_UP,
		MONSTER_SKILL_GUARD_DOWN_EFFECT,
		PLAYER_SKILL_GUARD_DOWN_EFFECT,
		MONSTER_SKILL_GUARD_DOWN,
		PLAYER_SKILL_GUARD_DOWN,
		PLAYER_SKILL_INVALID_HEAL_EFFECT,
		PLAYER_SKILL_INVALID_HEAL,
		MONSTER_SKILL_HP_HEAL,
		PLAYER_SKILL_HP_HEAL,
		MONSTER_SKILL_HP_ALLHEAL,
		PLAYER_SKILL_HP_ALLHEAL,
		MONSTER_SKILL_HUNBARI_EFFECT,
		PLAYER_SKILL_HUNBARI_EFFECT,
		MONSTER_SKILL_HUNBARI,
		PLAYER_SKILL_HUNBARI,
		MONSTER_SKILL_BERSERK_EFFECT,
		PLAYER_SKILL_BERSERL_EFFECT,
		MONSTER_SKILL_BERSERK,
		PLAYER_SKILL_BERSERK,
		MONSTER_SKILL_REELSEAL_EFFECT,
		PLAYER_SKILL_REELSEAL_EFFECT,
		MONSTER_SKILL_REELSEAL,
		PLAYER_SKILL_REELSEAL,
		MONSTER_SKILL_DRAIN_EFFECT,
		PLAYER_SKILL_DRAIN_EFFECT,
		MONSTER_SKILL_DRAIN,
		PLAYER_SKILL_DRAIN,
		MONSTER_SKILL_REFLECT_EFFECT,
		PLAYER_SKILL_REFLECT_EFFECT,
		MONSTER_SKILL_REFLECT,
		PLAYER_SKILL_REFLECT,
		MONSTER_SKILL_DRAINATTACK_EFFECT,
		PLAYER_SKILL_DRAINATTACK_EFFECT,
		MONSTER_SKILL_DRAINATTACK,
		PLAYER_SKILL_DRAINATTACK,
		MONSTER_SKILL_POISONATTACK_EFFECT,
		PLAYER_SKILL_POISONATTACK_EFFECT,
		MONSTER_SKILL_POISONATTACK,
		PLAYER_SKILL_POISONATTACK,
		MONSTER_SKILL_SLEEPATTACK_EFFECT,
		PLAEYR_SKILL_SLEEPATTACK_EFFECT,
		MONSTER_SKILL_SLEEPATTACK,
		PLAYER_SKILL_SLEEPATTACK,
		MONSTER_SKILL_STONEATTACK_EFFECT,
		PLAYER_SKILL_STONEATTACK_EFFECT,
		MONSTER_SKILL_STONEATTACK,
		PLAYER_SKILL_STONEATTACK,
		MONSTER_SKILL_DISPEL_EFFECT,
		PLAYER_SKILL_DISPEL_EFFECT,
		MONSTER_SKILL_DISPEL,
		PLAYER_SKILL_DISPEL,
		MONSTER_SKILL_INSTANTDEATH_EFFECT,
		MONSTER_SKILL_INSTANTDEATH,
		MONSTER_SKILL_TAME_EFFECT,
		PLAYER_SKILL_TAME_EFFECT,
		MONSTER_SKILL_TAME,
		PLAYER_SKILL_TAME,
		MONSTER_SKILL_ATTRATTACK_EFFECT,
		PLAYER_SKILL_ATTRATTACK_EFFECT,
		MONSTER_SKILL_ATTRATTACK,
		PLAYER_SKILL_ATTRATTACK,
		PLAYER_SKILL_DIRECTATTACK_EFFECT,
		PLAYER_SKILL_DIRECTATTACK,
		MONSTER_WORK_PASSIVE_SAVE,
		PLAYER_WORK_PASSIVE_SAVE,
		PLAYER_HEAL_PASSIVE_EFFECT,
		PLAYER_HEAL_PASSIVE,
		PLAYER_ATTACK_UP_PASSIVE,
		PLAYER_HUNBARI_PASSIVE,
		PLAYER_ANTI_POISON_PASSIVE,
		PLAYER_ANTI_SLEEP_PASSIVE,
		PLAYER_ANTI_STONE_PASSIVE,
		PLAYER_COINDROP_PASSIVE_EFFECT,
		PLAYER_COINDROP_PASSIVE,
		PLAYER_ANTI_DEATH_PASSIVE,
		PLAYER_BERSERK_PASSIVE,
		PLAYER_EXP_UP_PASSIVE,
		PLAYER_SKILL_POISONHEAL_EFFECT,
		PLAYER_SKILL_POISONHEAL,
		PLAYER_SKILL_SLEEPHEAL_EFFECT,
		PLAYER_SKILL_SLEEPHEAL,
		PLAYER_SKILL_STONEHEAL_EFFECT,
		PLAYER_SKILL_STONEHEAL,
		PLAYER_SKILL_OVERALL_ATTACK_EFFECT,
		PLAYER_SKILL_OVERALL_ATTACK,
		PLAYER_SKILLATTACK_EFFECT,
		PLAYER_SKILLATTACK,
		PLAYER_SKILL_REEL_SLOW,
		PLAYER_WORK_ITEM_SAVE,
        PLAYER_SPCREEL_SLIDE_EFFECT,
        PLAYER_SPCREEL_SLIDE
	}

	/// <summary>
	/// Selects the message format in BattleMessage_Skill. NONE shows nothing, and ACCESSORY, ITEM
	/// and SKILL build text from localized keys. REEL has no case there, so the message data is
	/// shown with whatever text it already carried.
	/// </summary>
	public enum eCmdType
	{
		NONE,
		REEL,
		SKILL,
		ITEM,
		ACCESSORY
	}

	/// <summary>
	/// One queued battle step, read by the executors. nIndexFlag holds the target bit flag, and
	/// nParam and nParam2 hold integer effect values. nExecIndexList lists the acting characters'
	/// indices, reelValueList holds reel values as strings that are parsed with float.Parse when
	/// used, and skill is null for plain reel steps.
	/// </summary>
	public class Command
	{
		public eCmd type;
		/// <summary>
		/// Bit i set means join index i is a target. The monster executor rewrites it after
		/// swapping in replacement targets, so later reads of the same Command see the new set.
		/// </summary>
		public int nIndexFlag;
		public int nParam;
		public int nParam2;
		public bool bIsEffectCmd;
		public List<int> nExecIndexList;
		/// <summary>
		/// Parsed by Heal_Exec and StringListCastToFloat; an entry that is not a number makes those
		/// throw a FormatException.
		/// </summary>
		public List<string> reelValueList;
		public SkillItemData skill;

		public Command()
		{
		}

		/// <summary>
		/// Gives the command fresh empty lists so callers can append to nExecIndexList straight
		/// away, as PlayerSkillCommand_Create does. skill is not touched, so on a new Command it
		/// stays null.
		/// </summary>
		public void Init( eCmd p_Cmd, int p_nTarget, bool p_bEffectCmd, int p_nParam = 0, int p_nParam2 = 0 )
		{
			type = p_Cmd;
			nIndexFlag = p_nTarget;
			nParam = p_nParam;
			nParam2 = p_nParam2;
			bIsEffectCmd = p_bEffectCmd;
			nExecIndexList = new List<int>();
			reelValueList = new List<string>();
		}

		/// <summary>
		/// Stores the passed lists as references, not copies, so a later change to the caller's
		/// list also shows in this Command.
		/// </summary>
		public void Init(eCmd p_Cmd, int p_nTarget, int p_nParam, int p_nParam2, bool p_bEffectCmd, List<int> p_nExecIndexList, List<string> p_AIActionParamList, SkillItemData p_ESkillData = null )
		{
			type = p_Cmd;
			nIndexFlag = p_nTarget;
			nParam = p_nParam;
			nParam2 = p_nParam2;
			bIsEffectCmd = p_bEffectCmd;
			nExecIndexList = p_nExecIndexList;
			reelValueList = p_AIActionParamList;
			skill = p_ESkillData;
		}
	}

	/// <summary>
	/// Staging area for a buff or status effect before a save step writes it to characters.
	/// fParamList_Main and fParamList_Sub hold one value per target in target order, and the
	/// WorkBackup_* methods read them by index i. Cond_Main and Cond_Sub say which condition each
	/// list feeds, and nValidTurn is the duration.
	/// </summary>
	public class BackUpData : MonoBehaviour
	{
		public int nValidTurn;
		public List<float> fParamList_Main;
		public List<float> fParamList_Sub;
		public BattleCharWork.eCOND Cond_Main;
		public BattleCharWork.eCOND Cond_Sub;

		/// <summary>
		/// Empty; instances come from AddComponent in Create, since a MonoBehaviour is not built
		/// with new in Unity.
		/// </summary>
		public BackUpData()
		{
		}

		/// <summary>
		/// Builds a component on a throwaway GameObject and schedules that GameObject for
		/// destruction. Unity carries out Destroy after the current frame's update, so the returned
		/// object serves only as a plain data holder. Its fields stay readable, even though Unity's
		/// overloaded == will then compare it equal to null. It starts with empty main and sub
		/// lists and no conditions.
		/// </summary>
		public static BackUpData Create()
		{
			var go = new GameObject();
			var bu = go.AddComponent<BackUpData>();
			bu.Init( 0, new List<float>(), BattleCharWork.eCOND.None, new List<float>(), BattleCharWork.eCOND.None );
			Destroy( bu.gameObject );
			return bu;
		}

		/// <summary>
		/// Same as the parameterless Create but seeded. Leaving out p_fParamList_Sub stores null,
		/// which the WorkBackup_* methods skip but BackUpParam_Set would fail on if it ever had a
		/// non-zero sub value to add.
		/// </summary>
		public static BackUpData Create( int p_nValidTurn, List<float> p_fParamList_Main, BattleCharWork.eCOND p_Cond_Main, List<float> p_fParamList_Sub = null, BattleCharWork.eCOND p_Cond_Sub = BattleCharWork.eCOND.None )
		{
			var go = new GameObject();
			var bu = go.AddComponent<BackUpData>();
			bu.Init( p_nValidTurn, p_fParamList_Main, p_Cond_Main, p_fParamList_Sub, p_Cond_Sub );
			Destroy( bu.gameObject );
			return bu;
		}

		/// <summary>
		/// Keeps the given lists by reference; a null list is stored as is.
		/// </summary>
		public void Init( int p_nValidTurn, List<float> p_fParamList_Main, BattleCharWork.eCOND p_Cond_Main, List<float> p_fParamList_Sub = null, BattleCharWork.eCOND p_Cond_Sub = BattleCharWork.eCOND.None )
		{
			nValidTurn = p_nValidTurn;
			fParamList_Main = p_fParamList_Main;
			fParamList_Sub = p_fParamList_Sub;
			Cond_Main = p_Cond_Main;
			Cond_Sub = p_Cond_Sub;
		}

		/// <summary>
		/// Swaps in new empty lists instead of emptying the old ones. A list that was handed to
		/// Init, for example one from StringListCastToFloat, is left intact, and a null sub list
		/// becomes usable again.
		/// </summary>
		public void Clear()
		{
			nValidTurn = 0;
			fParamList_Main = new List<float>();
			fParamList_Sub = new List<float>();
			Cond_Main = BattleCharWork.eCOND.None;
			Cond_Sub = BattleCharWork.eCOND.None;
		}
	}

	/// <summary>
	/// Queue of pending steps in execution order; null until Init, Create or one of the *_Create
	/// methods runs.
	/// </summary>
	public List<Command> m_CmdList;
	private int m_nBMDuration = 1;

	/// <summary>
	/// Log tag passed to TADebug.Log throughout.
	/// </summary>
	private static string eTAG = "BattleCommand";
	/// <summary>
	/// Makes a new GameObject carrying this component and an empty command list; p_Name only names
	/// the GameObject.
	/// </summary>
	public static BattleCommand Create( string p_Name = "BattleCommand" )
	{
		var obj = new GameObject( p_Name );
		var BC = obj.AddComponent<BattleCommand>();
		BC.Init();
		return BC;
	}

	/// <summary>
	/// Replaces the list, so any commands still queued are dropped.
	/// </summary>
	public void Init()
	{
		m_CmdList = new List<Command>();
	}

	/// <summary>
	/// 猫バトルにおける、リールコマンド作成(ターゲット４猫まで)
	/// </summary>
	/// <param name="p_Cmd"></param>
	/// <param name="p_nTarget"></param>
	/// <param name="p_bEffectCmd"></param>
	/// <param name="p_nParam"></param>
	private Command Command_Add( eCmd p_Cmd, int p_nTarget, bool p_bEffectCmd, int p_nParam = 0 )
	{
		var Cmd = new Command();
		Cmd.Init( p_Cmd, p_nTarget, p_bEffectCmd, p_nParam );
		m_CmdList.Add( Cmd );
		return Cmd;
	}

	/// <summary>
	/// Like the overload above but also attaches the skill. The values are passed in explicitly
	/// rather than read from the skill.
	/// </summary>
	private Command Command_Add( eCmd p_Cmd, int p_nTarget, bool p_bEffectCmd, SkillItemData p_SkillData, int p_nParam = 0, int p_nParam2 = 0 )
	{
		var Cmd = new Command();
		Cmd.Init( p_Cmd, p_nTarget, p_bEffectCmd, p_nParam, p_nParam2 );
		Cmd.skill = p_SkillData;
		m_CmdList.Add( Cmd );
		return Cmd;
	}

	/// <summary>
	/// 実行インデックス・リール値付きコマンド作成
	/// </summary>
	/// <param name="p_Cmd"></param>
	/// <param name="p_nTarget"></param>
	/// <param name="p_bEffectCmd"></param>
	/// <param name="p_nExecIndexList"></param>
	/// <param name="p_AIActionParamList"></param>
	/// <param name="p_SkillData"></param>
	private Command Command_Add( eCmd p_Cmd, int p_nTarget, bool p_bEffectCmd, List<int> p_nExecIndexList, List<string> p_AIActionParamList, SkillItemData p_SkillData = null )
	{
		var Cmd = new Command();
		int Buf_1 = 0;
		int Buf_2 = 0;
		if(p_SkillData != null)
		{
			if( p_SkillData.Effect_value != 0 )
			{
				Buf_1 = (int)p_SkillData.Effect_value;
			}
			if( p_SkillData.Effect_value2 != 0 )
			{
				Buf_2 = (int)p_SkillData.Effect_value2;
			}
		}
		Cmd.Init( p_Cmd, p_nTarget, Buf_1, Buf_2, p_bEffectCmd, p_nExecIndexList, p_AIActionParamList, p_SkillData );
		m_CmdList.Add( Cmd );
		return Cmd;
	}

	/// <summary>
	/// 敵専用：ターゲット指定（ランダム４猫）
	/// </summary>
	/// <param name="p_nTarget"></param>
	/// <param name="p_nMax"></param>
	/// <returns></returns>
	public int Random_GetIndex( int p_nTarget, int p_nMax )
	{
		var nFlagListAll = FromBinaryToList.Comvert( p_nTarget, 32 );
		var nFlagList = new List<int>();
		for( int i = 0; i < p_nMax; i++ )
		{
			if( nFlagListAll.Count == 0 )
			{
				return FromListToBinary.Comvert( nFlagList );
			}
			// Unity's integer Random.Range excludes its upper bound, so Index is always a valid
			// position in the remaining list.
			var Index = Random.Range( 0, nFlagListAll.Count );
			nFlagList.Add( nFlagListAll[Index] );
			// Removing the picked entry keeps the same target from being drawn twice.
			nFlagListAll.RemoveAt( Index );
		}
		var nFlag = FromListToBinary.Comvert( nFlagList );
		return nFlag;
	}

	/// <summary>
	/// 単品リールによるプレイヤーコマンド作成
	/// </summary>
	public void PlayerReelCommand_Create( eAIAct p_Action, List<string> p_ActionParamList, List<int> p_nWorkIndexList, int p_nTarget )
	{
		// Creates the queue on demand so this method works even when Init was never called.
		if( m_CmdList == null )
		{
			m_CmdList = new List<Command>();
		}

		switch( p_Action )
		{
			case eAIAct.NONE:
				Command_Add( eCmd.PLAYER_MISSREEL_EFFECT, p_nTarget, true );
				break;

			case eAIAct.REEL_COIN:
				{
					Command_Add( eCmd.PLAYER_COIN_EFFECT, p_nTarget, true );
					Command_Add( eCmd.PLAYER_COIN_REEL, p_nTarget, false, p_nWorkIndexList, p_ActionParamList, null );
				}
				break;

			case eAIAct.ATTACK:
				{
					Command_Add( eCmd.PLAYER_ATTACK_EFFECT, p_nTarget, true, p_nWorkIndexList, p_ActionParamList );
					Command_Add( eCmd.PLAYER_ATTACK, p_nTarget, false, p_nWorkIndexList, p_ActionParamList );
				}
				break;

			case eAIAct.GUARD:
				{
					Command_Add( eCmd.PLAYER_GUARD_EFFECT, p_nTarget, true );
				}
				break;

			case eAIAct.REEL_HEAL:
				{
					Command_Add( eCmd.PLAYER_REEL_HEAL_EFFECT, p_nTarget, true );
					Command_Add( eCmd.PLAYER_HEAL, p_nTarget, false, p_nWorkIndexList, p_ActionParamList );
				}
				break;

			case eAIAct.REEL_SPECIAL:
				// The first action parameter selects the special reel kind. An empty list or
				// non-numeric text makes int.Parse throw before anything is queued.
				int Buf_eAIAct = int.Parse( p_ActionParamList[0] );
				switch( Buf_eAIAct )
				{
                    // Kind 1 queues a slide effect and a slide step with target flag 0; the
                    // executor reads the acting reel from nExecIndexList rather than from the
                    // flag.
                    case 1://レインボー猫
                       Command_Add(eCmd.PLAYER_SPCREEL_SLIDE_EFFECT, 0, true, p_nWorkIndexList, p_ActionParamList);
                       Command_Add(eCmd.PLAYER_SPCREEL_SLIDE, 0, false, p_nWorkIndexList, p_ActionParamList);
                       break;
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// スキル発動リールによるプレイヤーコマンド作成
	/// </summary>
	/// <param name="p_SkillData"></param>
	/// <param name="p_nExeWorkIndex"></param>
	/// <param name="p_nTargetFlag"></param>
	public void PlayerSkillCommand_Create( SkillItemData p_SkillData, int p_nExeWorkIndex, int p_nTargetFlag, bool p_bItemSet = false )
	{
		if( m_CmdList == null )
		{
			m_CmdList = new List<Command>();
		}
		// The default target is the acting character alone, the single-bit flag for
		// p_nExeWorkIndex; the drain attack case below builds the same flag by hand as 1 << index.
		// A non-zero p_nTargetFlag replaces it. With exec index 3 and flag 0 only index 3 is
		// targeted, while a flag naming indices 6 and 7 targets those two instead.
		int nIndex = FromListToBinary.Comvert( new List<int> { p_nExeWorkIndex } );
		if( p_nTargetFlag != 0 )
		{
			nIndex = p_nTargetFlag;
		}
		eEFFECT En = p_SkillData.Effect_type;
		string SkillType = eEFFECT_table.table[(int)En];
		// Truncated like in the Command_Add overload: an Effect_value of 12.9 becomes 12.
		int nParam = (int)p_SkillData.Effect_value;

		switch( SkillType )
		{
			// Queues the heal effect and PLAYER_HEAL. The executor's PLAYER_HEAL reads its rate
			// from reelValueList, not from the skill.
			case "ＨＰ回復":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_HEAL_EFFECT, nIndex, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_HEAL, nIndex, false, p_SkillData );
				}
				break;
			case "ＨＰ回復（毎ターン）":
				// With p_bItemSet the heal is registered as a passive effect and committed by the
				// passive save. Otherwise an effect step and an immediate PLAYER_HEAL are queued,
				// and neither is flagged as an effect command.
				if( p_bItemSet )
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_HEAL_PASSIVE, nIndex, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_PASSIVE_SAVE, nIndex, false );
				}
				else
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_HEAL_PASSIVE_EFFECT, nIndex, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_HEAL, nIndex, false, p_SkillData, nParam );
				}
				break;
			case "SP回復":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_LP_HEAL_EFFECT, nIndex, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_LP_HEAL, nIndex, false, p_SkillData );
				}
				break;
			case "攻撃力ＵＰ":
				// Only the two active Etc values and the passive one queue anything; any other Etc
				// value leaves this skill with no commands.
				if( p_SkillData.Etc == "アクティブ" || p_SkillData.Etc == "アクティブ（アイテム）" )
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_ATK_UP_EFFECT, nIndex, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_SKILL_ATK_UP, nIndex, false, p_SkillData, nParam );
					// Active attack ups are committed by the item save step, the same one the
					// item-only cases use.
					main = Command_Add( eCmd.PLAYER_WORK_ITEM_SAVE, nIndex, false );
				}
				else if( p_SkillData.Etc == "パッシブ" )
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_ATTACK_UP_PASSIVE, nIndex, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_PASSIVE_SAVE, nIndex, false );
				}
				break;
			case "防御力ＵＰ":
				if( p_SkillData.Etc == "アクティブ" || p_SkillData.Etc == "アクティブ（アイテム）" )
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_GUARD_UP_EFFECT, nIndex, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_SKILL_GUARD_UP, nIndex, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_ITEM_SAVE, nIndex, false );
				}
				else if( p_SkillData.Etc == "パッシブ" )
				{
					Command main;
					// This passive step is flagged as an effect command, unlike the other passive
					// steps in this method.
					main = Command_Add( eCmd.PLAYER_GUARD_UP_PASSIVE, nIndex, true, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_PASSIVE_SAVE, nIndex, false );
				}
				break;
			// The passives from here through the Hunbari one share one pattern: a passive step
			// carrying nParam, then a passive save on nIndex.
			case "毒耐性":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_ANTI_POISON_PASSIVE, nIndex, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_PASSIVE_SAVE, nIndex, false );
				}
				break;
			case "眠り耐性":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_ANTI_SLEEP_PASSIVE, nIndex, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_PASSIVE_SAVE, nIndex, false );
				}
				break;
			case "石化耐性":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_ANTI_STONE_PASSIVE, nIndex, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_PASSIVE_SAVE, nIndex, false );
				}
				break;
			case "一撃死耐性":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_ANTI_DEATH_PASSIVE, nIndex, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_PASSIVE_SAVE, nIndex, false );
				}
				break;
			case "耐える":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_HUNBARI_PASSIVE, nIndex, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_PASSIVE_SAVE, nIndex, false );
				}
				break;
			case "バーサーク":
				{
					Command main;
					// Berserk also carries Effect_value2, truncated, as nParam2 for the second
					// stat.
					main = Command_Add( eCmd.PLAYER_BERSERK_PASSIVE, nIndex, false, p_SkillData, nParam, (int)p_SkillData.Effect_value2 );
					main = Command_Add( eCmd.PLAYER_WORK_PASSIVE_SAVE, nIndex, false );
				}
				break;
			case "コインドロップ":
				// An equipped coin drop is registered as a passive; otherwise the coin drop runs
				// now through PLAYER_COIN_DROP.
				if( p_bItemSet )
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_COINDROP_PASSIVE, nIndex, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_PASSIVE_SAVE, nIndex, false );
				}
				else
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_COINDROP_PASSIVE_EFFECT, nIndex, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_COIN_DROP, nIndex, false, p_SkillData );
				}
				break;
			case "獲得経験値増加":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_EXP_UP_PASSIVE, nIndex, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_PASSIVE_SAVE, nIndex, false );
				}
				break;
			// HP absorb and reflect are active: an effect, a main step with nParam, then a save on
			// nIndex.
			case "ＨＰ吸収":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_DRAIN_EFFECT, nIndex, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_SKILL_DRAIN, nIndex, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_SAVE, nIndex, false );
				}
				break;
			case "攻撃反射":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_REFLECT_EFFECT, nIndex, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_SKILL_REFLECT, nIndex, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_SAVE, nIndex, false );
				}
				break;
			case "リール封印":
				{
					Command main;
					// The effect and main step aim at p_nTargetFlag as given, even when it is 0,
					// while the save goes to nIndex.
					main = Command_Add( eCmd.PLAYER_SKILL_REELSEAL_EFFECT, p_nTargetFlag, true, p_SkillData, 0, 0 );
					main = Command_Add( eCmd.PLAYER_SKILL_REELSEAL, p_nTargetFlag, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_SAVE, nIndex, false );
				}
				break;
			case "ドレイン攻撃":
				// Rebuilds nIndex as the caster's own bit: exec index 6 gives 1 << 6 = 64. The &
				// 31 keeps the shift between 0 and 31, matching the 32-bit flag; 33 would become
				// 1.
				nIndex = 0;
				nIndex |= 1 << ( p_nExeWorkIndex & 31 );
				Command Cmd;
				// The first step is flagged as an effect and aimed at the caster, with
				// Effect_value as nParam. The attack itself is the PLAYER_SKILLATTACK step on the
				// chosen targets, queued after the save.
				Cmd = Command_Add( eCmd.PLAYER_SKILL_DRAINATTACK, nIndex, true, p_SkillData, (int)p_SkillData.Effect_value );
				Cmd.nExecIndexList.Add( p_nExeWorkIndex );
				Command_Add( eCmd.PLAYER_WORK_SAVE, nIndex, false );
				Cmd = Command_Add( eCmd.PLAYER_SKILLATTACK, p_nTargetFlag, false, p_SkillData );
				Cmd.nExecIndexList.Add( p_nExeWorkIndex );
				break;
			// Both tame steps record the caster in nExecIndexList so the executor knows who acts.
			case "チカラ貯め":
				Command Cmd2;
				Cmd2 = Command_Add( eCmd.PLAYER_SKILL_TAME_EFFECT, p_nTargetFlag, true, p_SkillData );
				Cmd2.nExecIndexList.Add( p_nExeWorkIndex );
				Cmd2 = Command_Add( eCmd.PLAYER_SKILL_TAME, p_nTargetFlag, false, p_SkillData, nParam );
				Cmd2.nExecIndexList.Add( p_nExeWorkIndex );
				Command_Add( eCmd.PLAYER_WORK_SAVE, nIndex, false );
				break;
			// The status cures queue a main step without a skill, so those steps carry nParam 0.
			case "毒回復":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_POISONHEAL_EFFECT, p_nTargetFlag, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_SKILL_POISONHEAL, p_nTargetFlag, false );
				}
				break;
			case "睡眠回復":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_SLEEPHEAL_EFFECT, p_nTargetFlag, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_SKILL_SLEEPHEAL, p_nTargetFlag, false );
				}
				break;
			case "石化回復":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_STONEHEAL_EFFECT, p_nTargetFlag, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_SKILL_STONEHEAL, p_nTargetFlag, false );
				}
				break;
			case "異常回復":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_DISPEL_EFFECT, p_nTargetFlag, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_SKILL_DISPEL, p_nTargetFlag, false );
				}
				break;
			case "毒":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_POISONATTACK_EFFECT, p_nTargetFlag, true, p_SkillData );
					// Poison carries Effect_value2 rounded down with Mathf.FloorToInt. For
					// negatives this differs from the int casts above: -2.5 gives -3, not -2.
					main = Command_Add( eCmd.PLAYER_SKILL_POISONATTACK, p_nTargetFlag, false, p_SkillData, Mathf.FloorToInt( p_SkillData.Effect_value2 ) );
					main = Command_Add( eCmd.PLAYER_WORK_SAVE, nIndex, false );
				}
				break;
			case "睡眠":
				{
					Command main;
					main = Command_Add( eCmd.PLAEYR_SKILL_SLEEPATTACK_EFFECT, p_nTargetFlag, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_SKILL_SLEEPATTACK, p_nTargetFlag, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_SAVE, nIndex, false );
				}
				break;
			case "石化":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_STONEATTACK_EFFECT, p_nTargetFlag, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_SKILL_STONEATTACK, p_nTargetFlag, false, p_SkillData, nParam );
					main = Command_Add( eCmd.PLAYER_WORK_SAVE, nIndex, false );
				}
				break;
			// The overall attack queues no save; the caster is recorded on the main step only.
			case "全体攻撃":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_OVERALL_ATTACK_EFFECT, p_nTargetFlag, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_SKILL_OVERALL_ATTACK, p_nTargetFlag, false, p_SkillData, nParam );
					main.nExecIndexList.Add( p_nExeWorkIndex );
				}
				break;
			case "攻撃力DOWN":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_ATK_DOWN_EFFECT, p_nTargetFlag, true, p_SkillData );
					// Stored negated, so an Effect_value of 20 becomes nParam -20. The save that
					// follows depends on Etc: the item form uses the item save, the plain active
					// form uses the active save, and any other Etc queues none.
					main = Command_Add( eCmd.PLAYER_SKILL_ATK_DOWN, p_nTargetFlag, false, p_SkillData, -nParam );
					if( p_SkillData.Etc == "アクティブ（アイテム）" )
					{
						Command_Add( eCmd.PLAYER_WORK_ITEM_SAVE, nIndex, false );
					}
					else if( p_SkillData.Etc == "アクティブ" )
					{
						Command_Add( eCmd.PLAYER_WORK_SAVE, nIndex, false );
					}
				}
				break;
			case "防御力DOWN":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_GUARD_DOWN_EFFECT, p_nTargetFlag, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_SKILL_GUARD_DOWN, p_nTargetFlag, false, p_SkillData, -nParam );
					if( p_SkillData.Etc == "アクティブ（アイテム）" )
					{
						Command_Add( eCmd.PLAYER_WORK_ITEM_SAVE, nIndex, false );
					}
					else if( p_SkillData.Etc == "アクティブ" )
					{
						Command_Add( eCmd.PLAYER_WORK_SAVE, nIndex, false );
					}
				}
				break;
			case "回復無効":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_INVALID_HEAL_EFFECT, p_nTargetFlag, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_SKILL_INVALID_HEAL, p_nTargetFlag, false, p_SkillData, nParam );
					if( p_SkillData.Etc == "アクティブ（アイテム）" )
					{
						Command_Add( eCmd.PLAYER_WORK_ITEM_SAVE, nIndex, false );
					}
					else if( p_SkillData.Etc == "アクティブ" )
					{
						Command_Add( eCmd.PLAYER_WORK_SAVE, nIndex, false );
					}
				}
				break;
			case "直接攻撃":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_DIRECTATTACK_EFFECT, p_nTargetFlag, true, p_SkillData );
					main = Command_Add( eCmd.PLAYER_SKILL_DIRECTATTACK, p_nTargetFlag, false, p_SkillData );
				}
				break;
			case "種族特化攻撃":
				{
					{
						Command main;
						main = Command_Add( eCmd.PLAYER_SKILL_ATTRATTACK_EFFECT, p_nTargetFlag, true, p_SkillData );
						main.nExecIndexList.Add( p_nExeWorkIndex );
						main = Command_Add( eCmd.PLAYER_SKILL_ATTRATTACK, p_nTargetFlag, false, p_SkillData );
						main.nExecIndexList.Add( p_nExeWorkIndex );
						Command_Add( eCmd.PLAYER_WORK_SAVE, nIndex, false );
					}
				}
				break;
			// Reel slowdown is a single step flagged as an effect, followed by the item save on
			// nIndex.
			case "リール回転速度低下":
				{
					Command main;
					main = Command_Add( eCmd.PLAYER_SKILL_REEL_SLOW, p_nTargetFlag, true, p_SkillData );
					Command_Add( eCmd.PLAYER_WORK_ITEM_SAVE, nIndex, false );
				}
				break;

		default:
			break;
		}
	}

	/// <summary>
	/// Turns an enemy AI decision into commands; p_Res.target is the target flag and p_Res.param
	/// the skill name. Plain actions go through MonsterCommand_Create with p_bReel true. SKILL
	/// loads the enemy skill table, finds the skill by name and switches on its effect text, and
	/// text with no case queues nothing. The lists passed in are stored by reference in the
	/// commands.
	/// </summary>
	public void Monster_Create( BattleAI.Result p_Res, eAIAct p_Action, List<string> p_ActionParamList, List<BattleCharWork> p_WorkList, int p_nPlayerWorkStart, List<int> p_nReelIndexList )
	{
		if( m_CmdList == null )
		{
			m_CmdList = new List<Command>();
		}

		int nTarget = p_Res.target;
		string Param = p_Res.param;

		switch( p_Action )
		{
			case eAIAct.NONE:
				// The miss step is not flagged as an effect, so the executor's tame message and
				// skill message branches do not fire for it.
				Command_Add( eCmd.MONSTER_MISSREEL_EFFECT, nTarget, false );
				break;

			case eAIAct.ATTACK:
				// Attack queues an effect and a main step only, because p_bWorkSave is false.
				MonsterCommand_Create( eCmd.MONSTER_ATTACK_EFFECT,
																eCmd.MONSTER_ATTACK,
																nTarget,
																null,
																p_nReelIndexList, p_ActionParamList, false, true );
				break;

			case eAIAct.GUARD:
				// Guard queues an effect, a main step and a reel save.
				MonsterCommand_Create( eCmd.MONSTER_GUARD_EFFECT,
																eCmd.MONSTER_GUARD,
																nTarget,
																null,
																p_nReelIndexList, p_ActionParamList, true, true );
				break;

			case eAIAct.REEL_HEAL:
				MonsterCommand_Create( eCmd.MONSTER_REEL_HEAL_EFFECT,
																eCmd.MONSTER_HEAL,
																nTarget,
																null,
																p_nReelIndexList, p_ActionParamList, false, true );
				break;

			case eAIAct.SKILL:
				// The enemy skill table is built on each SKILL decision, and the skill is looked
				// up by the name in p_Res.param.
				SkillTable SkillTableData = SkillTable.CreateEnemySkillTable();
				SkillTable.Data SkillData = SkillTableData.tableByName[Param];
				SkillItemData ESkillData = new SkillItemData( SkillData );
				eEFFECT En = ESkillData.Effect_type;
				string SkillTypeEnemy = eEFFECT_table.table[(int)En];
				// Logs the target flag in binary, padded to the work count: target 6 with four
				// works prints 0110.
				TADebug.Log( eTAG, "ターゲット：" + System.Convert.ToString( nTarget, 2 ).PadLeft( p_WorkList.Count, '0' ) );
				switch( SkillTypeEnemy )
				{
					case "逃げる":
						{
							Command_Add( eCmd.MONSTER_ESCAPE_EFFECT, nTarget, true, ESkillData );
							Command_Add( eCmd.MONSTER_ESCAPE, nTarget, false );
							break;
						}
					case "ＨＰ回復":
						{
							Command main;
							main = Command_Add( eCmd.MONSTER_SKILL_HEAL_EFFECT, nTarget, true, ESkillData );
							int nParam = (int)ESkillData.Effect_value;
							// The heal amount is Effect_value truncated; MonsterHeal_Exec reads it
							// as a percent of each target's maximum HP.
							Command_Add( eCmd.MONSTER_SKILL_HP_HEAL, nTarget, false, nParam );
							break;
						}
					case "攻撃力ＵＰ":
						MonsterCommand_Create( eCmd.MONSTER_SKILL_ATK_UP_EFFECT,
																		eCmd.MONSTER_SKILL_ATK_UP,
																		nTarget,
																		ESkillData,
																		p_nReelIndexList, p_ActionParamList, true, false );
						break;
					case "攻撃力DOWN":
						MonsterCommand_Create( eCmd.MONSTER_SKILL_ATK_DOWN_EFFECT,
																		eCmd.MONSTER_SKILL_ATK_DOWN,
																		nTarget,
																		ESkillData,
																		p_nReelIndexList, p_ActionParamList, true, false );
						break;
					case "防御力ＵＰ":
						MonsterCommand_Create( eCmd.MONSTER_SKILL_GUARD_UP_EFFECT,
																		eCmd.MONSTER_SKILL_GUARD_UP,
																		nTarget,
																		ESkillData,
																		p_nReelIndexList, p_ActionParamList, true, false );
						break;
					case "防御力DOWN":
						MonsterCommand_Create( eCmd.MONSTER_SKILL_GUARD_DOWN_EFFECT,
																		eCmd.MONSTER_SKILL_GUARD_DOWN,
																		nTarget,
																		ESkillData,
																		p_nReelIndexList, p_ActionParamList, true, false );
						break;
					case "耐える":
						MonsterCommand_Create( eCmd.MONSTER_SKILL_HUNBARI_EFFECT,
																		eCmd.MONSTER_SKILL_HUNBARI,
																		nTarget,
																		ESkillData,
																		p_nReelIndexList, p_ActionParamList, true, false );
						break;
					case "バーサーク":
						MonsterCommand_Create( eCmd.MONSTER_SKILL_BERSERK_EFFECT,
																		eCmd.MONSTER_SKILL_BERSERK,
																		nTarget,
																		ESkillData,
																		p_nReelIndexList, p_ActionParamList, true, false );
						break;
					case "リール封印":
						{
							int Amount = (int)ESkillData.Effect_value;
							// Narrows the target flag to Effect_value randomly chosen targets
							// before queuing: an Effect_value of 2 against three cats seals two of
							// them.
							nTarget = Random_GetIndex( nTarget, Amount );
						}
						MonsterCommand_Create( eCmd.MONSTER_SKILL_REELSEAL_EFFECT,
																		eCmd.MONSTER_SKILL_REELSEAL,
																		nTarget,
																		ESkillData,
																		p_nReelIndexList, p_ActionParamList, true, false );
						break;
					case "ＨＰ吸収":
						MonsterCommand_Create( eCmd.MONSTER_SKILL_DRAIN_EFFECT,
																		eCmd.MONSTER_SKILL_DRAIN,
																		nTarget,
																		ESkillData,
																		p_nReelIndexList, p_ActionParamList, true, false );
						break;
					case "攻撃反射":
						MonsterCommand_Create( eCmd.MONSTER_SKILL_REFLECT_EFFECT,
																		eCmd.MONSTER_SKILL_REFLECT,
																		nTarget,
																		ESkillData,
																		p_nReelIndexList, p_ActionParamList, true, false );
						break;
					case "ドレイン攻撃":
						{
							Command Cmd;
							// Drain attack first queues the drain step, flagged as an effect, and
							// a save, both holding the caller's two lists.
							Cmd = Command_Add( eCmd.MONSTER_SKILL_DRAINATTACK, nTarget, true, p_nReelIndexList, p_ActionParamList, ESkillData );
							Command_Add( eCmd.MONSTER_WORK_SAVE, nTarget, false, p_nReelIndexList, p_ActionParamList );
							// Clearing and refilling reuses the same list objects the two commands
							// above already hold, so those commands also see the single
							// Effect_value string and the single 0 index.
							p_ActionParamList.Clear();
							p_ActionParamList.Add( ESkillData.Effect_value.ToString() );
							p_nReelIndexList.Clear();
							p_nReelIndexList.Add( 0 );
							// Adds every player-side index to the target: five works with
							// p_nPlayerWorkStart 2 set bits 2, 3 and 4, OR'ed into the original
							// target.
							for( int i = 0; i < p_WorkList.Count; i++ )
							{
								if( i >= p_nPlayerWorkStart )
								{
									nTarget |= 1 << ( i & 31 );
								}
							}
							// This attack effect is not flagged as an effect command, so no skill
							// message or tame message is shown for it.
							Command_Add( eCmd.MONSTER_ATTACK_EFFECT, nTarget, false, p_nReelIndexList, p_ActionParamList );
							Command_Add( eCmd.MONSTER_ATTACK, nTarget, false, p_nReelIndexList, p_ActionParamList );
						}
						break;
					case "毒":
						MonsterCommand_Create( eCmd.MONSTER_SKILL_POISONATTACK_EFFECT,
																		eCmd.MONSTER_SKILL_POISONATTACK,
																		nTarget,
																		ESkillData,
																		p_nReelIndexList, p_ActionParamList, true, false );
						break;
					case "睡眠":
						MonsterCommand_Create( eCmd.MONSTER_SKILL_SLEEPATTACK_EFFECT,
																		eCmd.MONSTER_SKILL_SLEEPATTACK,
																		nTarget,
																		ESkillData,
																		p_nReelIndexList, p_ActionParamList, true, false );
						break;
					case "石化":
						MonsterCommand_Create( eCmd.MONSTER_SKILL_STONEATTACK_EFFECT,
																		eCmd.MONSTER_SKILL_STONEATTACK,
																		nTarget,
																		ESkillData,
																		p_nReelIndexList, p_ActionParamList, true, false );
						break;
					// Dispel and the attribute attack pass p_bWorkSave false, so they have no save
					// step.
					case "異常回復":
						MonsterCommand_Create( eCmd.MONSTER_SKILL_DISPEL_EFFECT,
																		eCmd.MONSTER_SKILL_DISPEL,
																		nTarget,
																		ESkillData,
																		p_nReelIndexList, p_ActionParamList, false, false );
						break;
					case "一撃死":
						{
							// Instant death queues an effect step and a main step carrying the
							// reel lists; nothing is saved.
							Command p_EffectCmd = Command_Add( eCmd.MONSTER_SKILL_INSTANTDEATH_EFFECT, nTarget, true, ESkillData );
							p_EffectCmd = Command_Add( eCmd.MONSTER_SKILL_INSTANTDEATH, nTarget, false, p_nReelIndexList, p_ActionParamList, ESkillData );
						}
						break;
					case "チカラ貯め":
						MonsterCommand_Create( eCmd.MONSTER_SKILL_TAME_EFFECT,
																		eCmd.MONSTER_SKILL_TAME,
																		nTarget,
																		ESkillData,
																		p_nReelIndexList, p_ActionParamList, true, false );
						break;
					case "種族特化攻撃":
						MonsterCommand_Create( eCmd.MONSTER_SKILL_ATTRATTACK_EFFECT,
																		eCmd.MONSTER_SKILL_ATTRATTACK,
																		nTarget,
																		ESkillData,
																		p_nReelIndexList, p_ActionParamList, false, false );
						break;

					default:
						break;
				}
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Queues the effect step (skill attached after creation, with nParam 0) and the main step
	/// (nParam taken from the skill), then an optional save aimed at the same flag. GUARD with
	/// (true, true) ends in MONSTER_WORK_REEL_SAVE, ATK_UP with (true, false) ends in
	/// MONSTER_WORK_SAVE, and ATTACK with (false, true) has no save at all.
	/// </summary>
	public void MonsterCommand_Create( eCmd p_EffectCmd, eCmd p_MainCmd, int p_nTargetFlag, SkillItemData p_Skill, List<int> p_nReelIndexList, List<string> p_ActionParamList, bool p_bWorkSave, bool p_bReel )
	{
		var Cmd = Command_Add( p_EffectCmd, p_nTargetFlag, true );
		Cmd.skill = p_Skill;
		Cmd = Command_Add( p_MainCmd, p_nTargetFlag, false, p_nReelIndexList, p_ActionParamList, p_Skill );
		if( p_bWorkSave )
		{
			if( p_bReel )
			{
				Command_Add( eCmd.MONSTER_WORK_REEL_SAVE, p_nTargetFlag, false, p_nReelIndexList, p_ActionParamList );
			}
			else
			{
				Command_Add( eCmd.MONSTER_WORK_SAVE, p_nTargetFlag, false, p_nReelIndexList, p_ActionParamList );
			}
		}
	}

	/// <summary>
	/// スキルメッセージ
	/// </summary>
	/// <param name="p_MessageData"></param>
	/// <param name="p_Work"></param>
	/// <param name="p_SkillData"></param>
	/// <param name="p_CmdType"></param>
	/// <param name="p_ItemName"></param>
	/// <returns></returns>
	public IEnumerator BattleMessage_Skill( BattleMessage.MessageData p_MessageData, BattleCharWork p_Work, SkillTable.Data p_SkillData, eCmdType p_CmdType, string p_ItemName )
	{
		var NickName = PlayerInfo.instance.getStr( PlayerInfo.eKey.NickName );
		string SkillName = p_SkillData.Dispname;
		switch( p_CmdType )
		{
			//ここに来てはだめよ
			case eCmdType.NONE:
				// NONE leaves without showing anything.
				yield break;
			case eCmdType.ACCESSORY:
				p_MessageData.text = string.Format( Localization.Get( "player_use_accessory" ), p_ItemName, SkillName );
				break;
			case eCmdType.ITEM:
				p_MessageData.text = string.Format( Localization.Get( "player_use_item" ), NickName, p_ItemName );
				break;

			// 猫スキル発動
			case eCmdType.SKILL:
				p_MessageData.text = string.Format( Localization.Get( "player_use_skill" ), p_Work.charInfo.DispName, SkillName );
				break;
		}
		yield return StartCoroutine( BattleMessage.instance.LabelUpdate( p_MessageData ) );
	}

	/// <summary>
	/// BattleEnemy情報の取得
	/// </summary>
	/// <param name="p_EnemyList"></param>
	/// <param name="p_Work"></param>
	/// <returns></returns>
	public EnemyBattle FromWorkToBattle_Enemy( List<EnemyBattle> p_EnemyList, BattleCharWork p_Work )
	{
		var Enemy = p_EnemyList[p_Work.workIndex];
		return Enemy;
	}

	/// <summary>
	/// Keeps the work list's order, so results line up index for index with p_WorkList; duplicate
	/// works give duplicate entries.
	/// </summary>
	public List<EnemyBattle> FromWorkToBattle_Enemy( List<EnemyBattle> p_EnemyList, List<BattleCharWork> p_WorkList )
	{
		var EnemyList = new List<EnemyBattle>();
		foreach( var Work in p_WorkList )
		{
			EnemyList.Add( FromWorkToBattle_Enemy( p_EnemyList, Work ) );
		}
		return EnemyList;
	}

	/// <summary>
	/// BattleCat情報の取得
	/// </summary>
	/// <param name="p_CatList"></param>
	/// <param name="p_Work"></param>
	/// <returns></returns>
	public CatBattle FromWorkToBattle_Cat( List<CatBattle> p_CatList, BattleCharWork p_Work )
	{
		var Cat = p_CatList[p_Work.workIndex];
		return Cat;
	}

	/// <summary>
	/// Result order follows p_WorkList.
	/// </summary>
	public List<CatBattle> FromWorkToBattle_Cat( List<CatBattle> p_CatList, List<BattleCharWork> p_WorkList )
	{
		var CatList = new List<CatBattle>();
		foreach( var Work in p_WorkList )
		{
			CatList.Add( FromWorkToBattle_Cat( p_CatList, Work ) );
		}
		return CatList;
	}

	/// <summary>
	/// パラメータ変化スキルエフェクトの実行
	/// </summary>
	public IEnumerator Player_ParamStateSkillEffectExec( BattleCharWork.eCOND p_Cond, scn_Battle p_Scene, List<BattleCharWork> p_TargetWorkList, int p_nParam, string p_FxName )
	{
		var fWait = 0f;
		foreach( var Target in p_TargetWorkList )
		{
			var Battle = p_Scene.catCharList[Target.workIndex];
			var Effect = FxDraw.Create( def.instance.fxTable.table[p_FxName], Battle.draw.catIcon.transform, Vector3.zero ).gameObject;
			fWait = GameUtils.ParticleResumeTime_Get( Effect );
		}
		//最長時間の設定
		yield return new WaitForSeconds( fWait );
	}

//----------------------------------skillcmdEx(protected)----------------------------------
	
	/// <summary>
	/// プレイヤースキル発動コマンド実行
	/// </summary>
	/// <param name="p_Scene"></param>
	/// <param name="p_ExeWork"></param>
	/// <returns></returns>
	public IEnumerator BattlePlayerSkillCommand_Exec( scn_Battle p_Scene, BattleCharWork p_ExeWork, eCmdType p_CmdType, System.Action<bool> p_CallBack, string p_ItemName = "" )
	{
		yield return StartCoroutine( Select_Exec( p_Scene, p_CallBack ) );
	}

	/// <summary>
	/// Asks the player to pick a cat, then asks yes or no about it. The header buttons are disabled
	/// and the message is pinned open with bDontClose. touchedCat is cleared and polled once per
	/// frame until the scene sets it, and only then is the confirmation dialog opened. The callback
	/// is invoked only for "no"; after "yes" the coroutine just ends.
	/// </summary>
	public IEnumerator Select_Exec( scn_Battle p_Scene, System.Action<bool> p_CallBack )
	{
		var Text = Localization.Get( "battle_useitem_cat_select" );
		p_Scene.HeaderItemButton_Enable( false );
		CommonUI.instance.header.StatusButton_Disable( true );
		var MessageData = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.HIGH, Text, BattleMessage.eWinSize.L, Color.white );
		BattleMessage.instance.bDontClose = true;
		// Cleared first so a touch from before this prompt cannot count as the choice.
		p_Scene.touchedCat = null;

		// 幼稚園チュートリアルの1つ目のユーザビリティ対応のうち、テキストを見れるようにするタイミング
		if( p_Scene.onTutoViewMessage != null ) {
			// アイテム効果テキスト連動コールバック
			p_Scene.onTutoViewMessage();
			// Tutorial hooks are cleared after running, so each fires once per assignment.
			p_Scene.onTutoViewMessage = null;
		}

		yield return StartCoroutine( BattleMessage.instance.LabelUpdate( MessageData ) );
		// There is no timeout: the coroutine waits here until something outside sets touchedCat.
		while( p_Scene.touchedCat == null )
		{
			yield return 0;
		}
		// Unpinning before Close lets the message window actually close.
		BattleMessage.instance.bDontClose = false;
		yield return StartCoroutine( BattleMessage.instance.Close( true ) );

		// Both are captured by the dialog's button delegate below; the wait loop polls bWait.
		bool 	bWait = true;
		bool	bEnd = false;

		var Title = string.Format( Localization.Get( "lp_heal_item_present_check" ), p_Scene.touchedCat.work.charInfo.DispName );

		m_DialogLpHeal = DialogHelper.Create(
			"",
			Title,
			Dialog.eType.YesNo,
			false,
			null,
			delegate ( Dialog compDialog_, string buttonTag ) {
				switch( buttonTag ) {
					case "yes":
						if( p_Scene.onUseItemCheckDidPush != null ) {
							// 幼稚園チュートリアルのユーザビリティ対応（Dialogのボタンが２種類あるのでその対応分）
							p_Scene.onUseItemCheckDidPush();
							p_Scene.onUseItemCheckDidPush = null;
						}
						break;

					case "no":
						bEnd = true;
						break;
				}
				// Either button, "yes" or "no", releases the wait loop.
				bWait = false;
				compDialog_.Close(true, (dialog) => {
					m_DialogLpHeal = null;
				} );
			});
		m_DialogLpHeal.gameObject.name = "DialogLpHeal";
		m_DialogLpHeal.Open(true, (dialog) => {
			// 幼稚園チュートリアルで下画面のボタンをゲームと連動させるためのコールバック
			if( onTutoDialogLpHeadOpened != null ) {
				onTutoDialogLpHeadOpened();
				onTutoDialogLpHeadOpened = null;
			}
		});

		// Yields one frame at a time until a button has been pressed.
		while( bWait ) {
			yield return 0;
		}

		if( bEnd ) {
			// 幼稚園チュートリアル中のボタンの位置を戻すため
			// CBとしてCallbackにtrueを返している
			p_CallBack( true );
			yield break;
		}
	}

	//----------------------------------skillcmdEx(public)----------------------------------

	/// <summary>
	/// 猫全体の状態以上回復処理
	/// </summary>
	/// <param name="p_Cond"></param>
	/// <param name="p_nTargetIndexList"></param>
	/// <param name="p_Scene"></param>
	/// <param name="p_FxName"></param>
	/// <returns></returns>
	public IEnumerator PlayerStateHeal_Effect( BattleCharWork.eCOND p_Cond, List<int> p_nTargetIndexList, scn_Battle p_Scene, string p_FxName )
	{
		// Filtering a copy avoids removing from the list being enumerated, which would throw
		// InvalidOperationException, and leaves the caller's list untouched.
		var nBufList = new List<int>();
		foreach( var Index in p_nTargetIndexList )
		{
			nBufList.Add( Index );
		}
		foreach( var Index in p_nTargetIndexList )
		{
			var Work = p_Scene.joinWorkList[Index];
			if( Work.condActiveValue_Get( p_Cond ) == 0 )
			{
				nBufList.Remove( Index );
			}
		}
		p_nTargetIndexList = nBufList;
		if( p_nTargetIndexList.Count == 0 )
		{
			yield break;
		}
		var fWait = 0f;
		foreach( var Index in p_nTargetIndexList )
		{
			var Work = p_Scene.joinWorkList[Index];
			PlayerEffect_Exec(	p_FxName, Work.workIndex, p_Scene, Vector3.zero,
								fAniTime => fWait = fAniTime );
		}
		yield return new WaitForSeconds( fWait );
	}

	/// <summary>
	/// Filters the targets the same way as PlayerStateHeal_Effect, then clears the condition and
	/// its particles. Poison stops there. For other conditions each cured cat's reel is enabled
	/// again unless it is still sealed or stoned.
	/// </summary>
	public void PlayerStateHeal_Exec( BattleCharWork.eCOND p_Cond, List<int> p_nTargetIndexList, scn_Battle p_Scene )
	{
		var nBufList = new List<int>();
		foreach( var Index in p_nTargetIndexList )
		{
			nBufList.Add( Index );
		}
		foreach( var Index in p_nTargetIndexList )
		{
			var Work = p_Scene.joinWorkList[Index];
			if( Work.condActiveValue_Get( p_Cond ) == 0 )
			{
				nBufList.Remove( Index );
			}
		}
		p_nTargetIndexList = nBufList;
		if( p_nTargetIndexList.Count == 0 )
		{
			return;
		}
		PassiveEffect_Destroy( p_Cond, p_nTargetIndexList, p_Scene );
		// Poison never disables a reel in the attack paths here, so there is nothing to re-enable.
		if( p_Cond == BattleCharWork.eCOND.Poison )
		{
			return;
		}
		foreach( var Index in p_nTargetIndexList )
		{
			var Work = p_Scene.joinWorkList[Index];
			var ReelIndex = Work.workIndex;
			var ReelMan = p_Scene.reelManagerPlayer;
			var Reel = ReelMan.Reel_Get( ReelIndex );
			// A cat still sealed or stoned keeps its reel disabled, so curing one condition does
			// not undo another.
			if( !Work.isReelSealed && !Work.isStone )
			{
				Reel.bDisableState = false;
			}
		}

		return;
	}

	//------------------skillcmdEx( state param attack )------------------

	/// <summary>
	/// 状態異常攻撃処理実行
	/// </summary>
	public void PlayerStateAttack_Exec( BattleCharWork.eCOND p_Cond, string p_FxName, List<int> p_nTargetIndexList, List<BattleCharWork> p_TargetWorkList, scn_Battle p_Scene, System.Action p_CallBack )
	{
		var fWait = 0f;
		foreach( var Index in p_nTargetIndexList )
		{
			StartCoroutine( Enemy_DamageEffect( p_Scene, Index, false, fAnimTime => fWait = fAnimTime ) );
		}

		SoundHelper.instance.SePlay( SoundHelper.eNo.se_atk_condition );
		var EnemyList = FromWorkToBattle_Enemy( p_Scene.enemyCharList, p_TargetWorkList );
		foreach( var Enemy in EnemyList )
		{
			if( !string.IsNullOrEmpty( p_FxName ) )
			{
				// The particle sits 100 units above the icon's origin.
				var Pos = new Vector3( 0, 100, 0 );
				var Parent = Enemy.draw.enemyIcon.transform;
				var Effect = FxDraw.Create( def.instance.fxTable.table[p_FxName], Parent, Pos ).gameObject;
				Enemy.work.PassiveEffectList_Add( p_Cond, Effect );
			}
			if( p_Cond != BattleCharWork.eCOND.Poison )
			{
				if( p_Cond == BattleCharWork.eCOND.Stone )
				{
					Enemy.draw.Idle_Stop();
					var IconSize = Enemy.draw.enemyIcon.localSize;
					// The overlay is centered halfway up the icon and made 10 larger in each
					// direction: a 120 by 100 icon gets a 130 by 110 sprite.
					var Pos = new Vector3( 0, IconSize.y / 2, 0 );
					var Effect = ResourceManager.PrefabLoadAndInstantiate( "Game/enemyIconStone", Pos, Enemy.draw.enemyButton.transform, true );
					var StoneSprite = Effect.GetComponentInChildren<UISprite>();
					StoneSprite.SetDimensions( (int)IconSize.x + 10, (int)IconSize.y + 10 );
					StoneSprite.color = GameUtils.Alpha_Set( StoneSprite.color, 200 );
					Enemy.work.PassiveEffectList_Add( p_Cond, Effect );
				}
				// Sleep or stone ends an enemy's tame state, so its stored value and particles are
				// removed.
				if( Enemy.work.isTame )
				{
					Enemy.work.CondActive_Init( BattleCharWork.eCOND.Tame );
					Enemy.work.PassiveEffect_Destroy( BattleCharWork.eCOND.Tame );
				}
				for( int i = 0; i < Enemy.reelMan.reelNum; i++ )
				{
					var Reel = Enemy.reelMan.Reel_Get( i );
					Reel.bDisableState = true;
				}
			}
			p_CallBack();
		}
		GameInfo.instance.myInfo.AchieveCounter_Add( NMyInfo.eAchivement.AbnormalState, 1 );
	}

	/// <summary>
	/// Multiplies every cat's reel speed by (100 - Effect_value) / 100. An Effect_value of 30 gives
	/// 0.7, and a second use compounds to 0.49. Values above 100 give a negative factor.
	/// </summary>
	public void Reel_Slow( SkillTable.Data p_Skill, List<CatBattle> p_CatList, bool p_bMessage = false )
	{
		var fSlow = ( 100 - float.Parse( p_Skill.Effect_value ) ) * 0.01f;
		foreach( var Cat in p_CatList )
		{
			Cat.reel.fRXVS *= fSlow;
		}
	}

	//------------------skillcmdEx( cutin )------------------

	/// <summary>
	/// プレイヤーカットイン表示
	/// </summary>
	public IEnumerator Player_CutInExec( BattleCharWork p_ExeWork, scn_Battle p_Scene, Command p_Command )
	{
		var Pos = Vector3.zero;
		var Cat = p_Scene.catCharList[p_ExeWork.workIndex];
		var Obj = ResourceManager.PrefabLoadAndInstantiate( defSystem.c_AnimPath + "PA_cat_cutin", Vector3.zero, PanelManager.instance.alignmanHigh.alignCenter.transform, true );
		var CutIn = Obj.GetComponent<PACutIn>();
		yield return StartCoroutine( CutIn.LoadTrimTexture( Cat.charID, Cat.reelRank ) );

		// Read after the texture load, so the wait covers the state the animator is in at that
		// point.
		var fDuration = CutIn.animator.GetCurrentAnimatorStateInfo(0).length;
		yield return new WaitForSeconds( fDuration );
		GameObject.Destroy( Obj );
	}

	//--------------------------------------------

	/// <summary>
	/// スキルによるステータス上下
	/// </summary>
	public IEnumerator Skill_ParamChange(
							BattleCharWork.eCOND p_Cond, scn_Battle p_Scene, BackUpData p_BackUp, Command p_Command,
							List<BattleCharWork> p_TargetWorkList, bool p_bParamUp,
							System.Action<List<BattleCharWork>, BackUpData> p_CallBack, bool p_bIsPlayer
													)
	{
		var BufTargetWorkList = new List<BattleCharWork>();
		BufTargetWorkList.AddRange( p_TargetWorkList );
		//ターゲット分繰り返し
		foreach( var Target in p_TargetWorkList )
		{
			//飲んでいるターゲットアイテム・スキルの数値
			var CondParam = Target.condActiveValue_Get( p_Cond ) + Target.condItemValue_Get( p_Cond );
			
			var Battle = p_Scene.joinCharList[Target.joinWorkIndex];
			if( p_bIsPlayer )
			{
				var Cat = p_Scene.catCharList[Target.workIndex];
				//上下の相殺をひっかける
				if( ( (int)CondParam < 0 && p_bParamUp ) || ( (int)CondParam > 0 && !p_bParamUp ) )
				{
					// Reached when the sum, truncated by the (int) cast, points the other way; a
					// sum of -0.5 truncates to zero and does not cancel.
					yield return StartCoroutine( Cat.StateRelease(p_Scene, true, p_Cond) );
					BufTargetWorkList.Remove( Target );

					// 状態異常だと見れば分かるのでテキスト表示しない
					continue;
				}
			}
			else
			{
				var Enemy = p_Scene.enemyCharList[Target.workIndex];
				//上下の相殺をひっかける
				if( ( (int)CondParam < 0 && p_bParamUp ) || ( (int)CondParam > 0 && !p_bParamUp ) )
				{
					yield return StartCoroutine( Enemy.StateRelease( p_Scene, true, p_Cond ) );
					BufTargetWorkList.Remove( Target );

					// 状態異常だと見れば分かるのでテキスト表示しない
					continue;
				}
			}
			// Stages base × nParam / 100, so base 80 with nParam 25 stages 20. Also sets the turn
			// count and the main condition from the command's skill.
			BackUpData_Set( ref p_BackUp, Target.condBaseValue_Get( p_Cond ), p_Command, p_Cond );

			var t = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.LOW, string.Empty, BattleMessage.eWinSize.L, Color.white );
			yield return StartCoroutine( Battle.BattleMessage_StateSkill( t, p_Cond, p_Scene.nCatWorkStart, false, p_Command.nParam ) );
		}

		p_CallBack( BufTargetWorkList, p_BackUp );
	}

	/// <summary>
	/// Shows a cancel message only for AttackUp; every other condition shows nothing. The text is a
	/// literal format string, not a localized key.
	/// </summary>
	public IEnumerator BattleMessage_EffectCancel( scn_Battle p_Scene, string p_Name, BattleCharWork.eCOND p_Cond, bool p_bParamUp )
	{
		if( p_Cond == BattleCharWork.eCOND.AttackUp )
		{
			string Text = string.Empty;
			if( p_bParamUp )
			{
				Text = string.Format( "{0}の攻撃力アップ効果が打ち消された", p_Name );
			}
			else
			{
				Text = string.Format( "{0}の攻撃力ダウン効果が打ち消された", p_Name );
			}
			var MessageData = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.HIGH, Text, BattleMessage.eWinSize.L, Color.white );
			yield return StartCoroutine( BattleMessage.instance.LabelUpdate( MessageData ) );
		}
	}

	/// <summary>
	/// パッシブ効果削除
	/// </summary>
	/// <param name="p_Cond"></param>
	/// <param name="p_nTargetIndexList"></param>
	/// <param name="p_Scene"></param>
	public void PassiveEffect_Destroy( BattleCharWork.eCOND p_Cond, List<int> p_nTargetIndexList, scn_Battle p_Scene )
	{
		foreach( var Index in p_nTargetIndexList )
		{
			var Work = p_Scene.joinWorkList[Index];
			Work.CondActive_Init( p_Cond );
			Work.PassiveEffect_Destroy( p_Cond );
		}
	}

	/// <summary>
	/// バックアップデータ設定
	/// </summary>
	/// <param name="p_BackUp"></param>
	/// <param name="p_fUpData"></param>
	/// <param name="p_Command"></param>
	/// <param name="p_Cond"></param>
	public void BackUpData_Set( ref BackUpData p_BackUp, float p_fUpData, Command p_Command, BattleCharWork.eCOND p_Cond )
	{
		BackUpParam_Set( ref p_BackUp, p_fUpData, p_Command.nParam );
		p_BackUp.nValidTurn = p_Command.skill.Effect_turn;
		p_BackUp.Cond_Main = p_Cond;
	}

	/// <summary>
	/// Plays the attack-sign particle without waiting for it. At the very fast message speed it
	/// only waits 0.05 seconds. Otherwise the enemy button grows to 1.3 and rises 40 units over
	/// 0.15 seconds, returns over the next 0.15, and the coroutine ends after 0.45 seconds in
	/// total.
	/// </summary>
	public IEnumerator MonsterAttackSign( EnemyBattle a_ExeBattle, Transform a_Parent )
	{
		StartCoroutine( MonsterEffect_Exec( "攻撃合図", a_Parent, new Vector3( 0, 150, 0 ), true ) );
		if( PlayerInfo.instance.BattleMessageTypeGet() == PlayerInfo.eMessageSpeed.VERYFAST )
		{
			yield return new WaitForSeconds( 0.05f );
			yield break;
		}
		iTween.ScaleTo( a_ExeBattle.draw.enemyButton.gameObject, iTween.Hash( "x", 1.3f, "y", 1.3f, "time", 0.15f, "easetype", iTween.EaseType.easeInOutQuad ) );
		iTween.MoveTo( a_ExeBattle.draw.enemyButton.gameObject, iTween.Hash( "y", 40f, "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.easeInOutQuad ) );
		yield return new WaitForSeconds( 0.15f );
		iTween.ScaleTo( a_ExeBattle.draw.enemyButton.gameObject, iTween.Hash( "x", 1.0f, "y", 1.0f, "time", 0.15f, "easetype", iTween.EaseType.easeInOutQuad ) );
		iTween.MoveTo( a_ExeBattle.draw.enemyButton.gameObject, iTween.Hash( "y", 0, "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.easeInOutQuad ) );
		yield return new WaitForSeconds( 0.3f );
	}

	/// <summary>
	/// Plays one enemy's queued commands in order. If the enemy is dead, cannot act, or the queue
	/// is null, it returns without calling p_CallBack. BackUpData and BackupList are shared across
	/// steps: a main step stages values and records its targets in them, and a later save step
	/// commits and clears them. After each step the loop waits fWait and resets it, and p_CallBack
	/// runs once after the last step.
	/// </summary>
	public IEnumerator BattleMonsterCommand_Exec( scn_Battle p_Scene, int p_nExeIndex, System.Action p_CallBack )
	{
		var fWait = 0f;
		BackUpData BackUpData = BackUpData.Create();
		var BackupList = new List<BattleCharWork>();
		var ExeBattle = p_Scene.enemyCharList[p_nExeIndex];
		if( !ExeBattle.isLive || m_CmdList == null || ExeBattle.work.isDisableAction )
		{
			yield break;
		}
		int nCmdIndex = 0;
		// Set by the first MONSTER_ATTACK; later attack effect and attack steps in the same queue
		// are skipped.
		var bGuarded = false;
		while( nCmdIndex < m_CmdList.Count )
		{
			var Command = m_CmdList[nCmdIndex];
			var Text = string.Empty;
			// An enemy with isTame set shows the tame message in place of the skill message on its
			// effect steps.
			if( ExeBattle.work.isTame && Command.bIsEffectCmd )
			{
				var Invocation = Localization.Get( "player_skill_tame_invocation" );
				var TextInvo = string.Format( Invocation, ExeBattle.work.charInfo.DispName );
				var MessageData = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.HIGH, TextInvo, BattleMessage.eWinSize.L, Color.white );
				yield return StartCoroutine( BattleMessage.instance.LabelUpdate( MessageData ) );
			}
			else
			{
				if( Command.skill != null )
				{
					// Sfx_name doubles as the particle table key for later cases in this pass;
					// commands without a skill leave Text empty.
					Text = Command.skill.Sfx_name;
					if( Command.bIsEffectCmd )
					{
						var MessageData = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.HIGH, string.Empty, BattleMessage.eWinSize.L, Color.white );
						yield return StartCoroutine( BattleMessage_Skill( MessageData, ExeBattle.work, Command.skill, eCmdType.SKILL, "" ) );
					}
				}
			}
			TADebug.Log( eTAG, string.Format( "{0}\t{1}", ExeBattle.charInfo.Name, Command.type ) );
			var BufTargetWorkList = new List<BattleCharWork>();
			var nIndexList = FromBinaryToList.Comvert( Command.nIndexFlag, 32 );
			var nIndexCount = nIndexList.Count;
			var nBufIndexList = new List<int>();
			// Rebuilds the targets: an enemy index whose enemy is dead is replaced by the acting
			// enemy, at most once. With caster 2 and targets 0 and 1 where 0 is dead, the list
			// becomes 2 and 1.
			foreach( var Index in nIndexList )
			{
				var Work = p_Scene.joinCharList[Index].work;
				if( p_Scene.nCatWorkStart > Index )
				{
					var Battle = FromWorkToBattle_Enemy( p_Scene.enemyCharList, Work );
					if( !Battle.isLive && nIndexList.Count > 0 && !BufTargetWorkList.Contains( ExeBattle.work ) )
					{
						BufTargetWorkList.Add( ExeBattle.work );
						nBufIndexList.Add( ExeBattle.work.joinWorkIndex );
						continue;
					}
				}
				BufTargetWorkList.Add( p_Scene.joinCharList[Index].work );
				nBufIndexList.Add( p_Scene.joinCharList[Index].work.joinWorkIndex );
			}
			// Written back so helpers that decode nIndexFlag themselves, such as
			// MonsterSkill_ParamUpEffect, see the replaced targets. nIndexCount still holds the
			// count from before the replacement.
			Command.nIndexFlag = FromListToBinary.Comvert( nBufIndexList );
			switch( Command.type )
			{
				//--------------------------effect start-------------------------------------------

				case eCmd.NONE:
					// 本当に何もしない
					break;

				case eCmd.MONSTER_ESCAPE_EFFECT:
					SoundHelper.instance.SePlay( SoundHelper.eNo.se_escape );
					ExeBattle.reelMan.gameObject.SetActive( false );
					yield return StartCoroutine( GameUtils.AlphaAnim( ExeBattle.draw.enemyIcon.color, 0.5f, 1.0f, 0.0f,
									p_Color => ExeBattle.draw.enemyIcon.color = p_Color ) );
					ExeBattle.draw.gameObject.SetActive( false );
					ExeBattle.Hidden_All();
					var Escape = Localization.Get( "escape_enemy" );
					var EscapeText = string.Format( Escape, ExeBattle.work.charInfo.DispName );
					var EscapeMessage = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.HIGH, EscapeText, BattleMessage.eWinSize.L, Color.white );
					yield return StartCoroutine( BattleMessage.instance.LabelUpdate( EscapeMessage ) );
					break;

				case eCmd.MONSTER_ESCAPE:
					// Hands the enemy to the scene's Enemy_Dead with false, then zeroes its HP.
					p_Scene.Enemy_Dead( ExeBattle, false );
					ExeBattle.work.hp = 0;
					break;

				case eCmd.MONSTER_MISSREEL_EFFECT:
					{
						Transform Parent = ExeBattle.reelMan.transform;
						FxDraw.Create( def.instance.fxTable.table["ハズレ"], Parent, Vector3.zero );
					}
					break;

				case eCmd.MONSTER_ATTACK_EFFECT:
					// Skipped steps bump the index and continue directly, bypassing the
					// end-of-loop wait.
					if( bGuarded )
					{
						fWait = 0;
						nCmdIndex++;
						continue;
					}
					else
					{
						var Parent = ExeBattle.draw.enemyIcon.transform;
						yield return StartCoroutine( MonsterAttackSign( ExeBattle, Parent ) );
						if( !PlayerInfo.instance.BattleMessageTypeCheck( PlayerInfo.eMessageSpeed.VERYFAST ) )
						{
							var nAtkUpCount = ExeBattle.reelMan.ReelCmd_CountGet( eREELCMD.ATTACK_UP );
							if( nAtkUpCount > 0 )
							{
								Parent = ExeBattle.draw.enemyIcon.transform;
								yield return StartCoroutine( MonsterEffect_Exec( "攻撃補正", Parent, Vector3.zero, true ) );
							}
						}
					}
					break;

				case eCmd.MONSTER_ATTACK:
					if( bGuarded )
					{
						fWait = 0;
						nCmdIndex++;
						continue;
					}
					// Set before the attack runs, so a second attack pair in this queue is
					// skipped.
					bGuarded = true;
					//プレイヤーが防御されているとき以外
					if( !p_Scene.reelManagerPlayer.AllDisableState() )
					{
						// The guard animation plays only while not every player reel is disabled.
						yield return StartCoroutine( p_Scene.PlayerGuardAnim() );
					}
					bool bCritical = false;
					bCritical = ExeBattle.reelMan.ReelCmd_CountGet( eREELCMD.CRITICAL ) > 0;
					//敵からのダメージ処理
					yield return StartCoroutine( Enemy_AttackExec( Command, p_Scene, BufTargetWorkList, p_nExeIndex ) );
					var nAttackTimes = ExeBattle.work.charInfo.AttackTimes;
					// Extra hits are already multiplied into the damage by EnemyDamage_Culc; this
					// only starts the message, without waiting.
					if( nAttackTimes > 1 )
					{
						StartCoroutine( ExeBattle.consecutiveAttack_Message() );
					}
					break;

				case eCmd.MONSTER_GUARD_EFFECT:
					break;

				case eCmd.MONSTER_GUARD:
					break;

				case eCmd.MONSTER_DAMAGECUT_EFFECT:
					if( !PlayerInfo.instance.BattleMessageTypeCheck( PlayerInfo.eMessageSpeed.VERYFAST ) )
					{
						var Parent = ExeBattle.draw.enemyIcon.transform;
						var PosCut = new Vector3( 0, 75, 0 );
						FxDraw.Create( def.instance.fxTable.table["防御"], Parent, PosCut );
					}
					break;

				case eCmd.MONSTER_DAMAGECUT:
					// Damage cut applies to the caster itself, and BackupList now refers to the
					// same list object as BufTargetWorkList. The values come straight from the
					// reel strings and last one turn.
					BufTargetWorkList.Clear();
					BufTargetWorkList.Add( ExeBattle.work );
					BackupList = BufTargetWorkList;
					var fParamList1 = StringListCastToFloat( Command.reelValueList );
					var Cond1 = BattleCharWork.eCOND.DamageCut;
					int nValidTurn1 = 1;
					BackUpData.Init( nValidTurn1, fParamList1, Cond1 );
					break;

				//------------------------------------main command--------------------------------------------

				case eCmd.MONSTER_WORK_REEL_SAVE:
					// Commits staged values to the reel slot of each recorded target, then empties
					// both holders so the next group starts clean.
					WorkBackup_Reel( BackUpData, BackupList );
					BackUpData.Clear();
					BackupList.Clear();
					break;

				case eCmd.MONSTER_WORK_SAVE:
					// Works like the reel save but writes into the active slot and updates
					// condition icons.
					WorkBackup_Active( BackUpData, BackupList, p_Scene );
					BackUpData.Clear();
					BackupList.Clear();
					break;

				case eCmd.MONSTER_REEL_HEAL_EFFECT:
					StartCoroutine( Monster_HealExec( "回復", p_Scene, BufTargetWorkList ) );
					break;

				case eCmd.MONSTER_SKILL_HEAL_EFFECT:
					// The skill heal uses the skill's particle and a fixed 0.3 s pause.
					StartCoroutine( Monster_HealExec( Text, p_Scene, BufTargetWorkList ) );
					fWait = 0.3f;
					break;

				case eCmd.MONSTER_SKILL_HP_HEAL:
					// nParam is a percent of each target's maximum HP; see MonsterHeal_Exec.
					var fSkillHealRate = Command.nParam;
					MonsterHeal_Exec( BufTargetWorkList, p_Scene, fSkillHealRate );
					fWait = 0.7f;
					break;

				case eCmd.MONSTER_HEAL:
					// The rate is the sum of the reel values: "10" and "15" give 25, which heals
					// 100 on a 400-HP enemy.
					var fHealRate = Heal_Exec( Command );
					MonsterHeal_Exec( BufTargetWorkList, p_Scene, fHealRate );
					fWait = 0.7f;
					break;
				//------------------monster skill effect------------------------------
				case eCmd.MONSTER_SKILL_ATK_UP_EFFECT:
				case eCmd.MONSTER_SKILL_GUARD_UP_EFFECT:
					var Pos = new Vector3( 0, 100, 0 );
					// StartCoroutine runs each effect coroutine up to its first yield at once, and
					// MonsterEffect_Exec reports its time before yielding, so the returned wait is
					// already known here.
					fWait = MonsterSkill_ParamUpEffect( Text, nIndexCount, p_Scene, Command, Pos );
					break;

				case eCmd.MONSTER_SKILL_ATK_DOWN_EFFECT:
				case eCmd.MONSTER_SKILL_GUARD_DOWN_EFFECT:
					var PosDown = new Vector3( 0, 100, 0 );
					fWait = MonsterSkill_ParamDownEffect( Text, nIndexCount, p_Scene, Command, PosDown );
					break;

				//------------------monster skill main---------------------------

				case eCmd.MONSTER_SKILL_ATK_UP:
					var AtkCond = BattleCharWork.eCOND.AttackUp;
					// The callback records the surviving targets and the duration for the save
					// step that follows.
					yield return StartCoroutine( Monster_ParamUpExec( AtkCond, BufTargetWorkList, p_Scene, BackUpData, Command,
																		p_TargetWorkList =>
																		{
																			BackupList = p_TargetWorkList;
																			BackUpData.nValidTurn = Command.skill.Effect_turn;
																			BackUpData.Cond_Main = AtkCond;
																		}
																	) );
					break;

				case eCmd.MONSTER_SKILL_ATK_DOWN:
					// Attack down uses the AttackUp condition with a negative value;
					// Monster_ParamDownSkillExec negates Command.nParam in place.
					var AtkDownCond = BattleCharWork.eCOND.AttackUp;
					yield return StartCoroutine( Monster_ParamDownSkillExec( AtkDownCond, BufTargetWorkList, p_Scene, Command, BackUpData,
																	p_TargetWorkList =>
																		{
																			// Monster_ParamDownSkillExec removes cancelled cats
																			// from the list it is given, which is
																			// BufTargetWorkList, so that list is already
																			// filtered; its callback argument is an unfiltered
																			// copy.
																			BackupList = BufTargetWorkList;
																		}
																 ) );
					BackUpData.nValidTurn = Command.skill.Effect_turn;
					BackUpData.Cond_Main = AtkDownCond;
					break;

				case eCmd.MONSTER_SKILL_GUARD_UP:
					var GuardCond = BattleCharWork.eCOND.GuardUp;
					yield return StartCoroutine( Monster_ParamUpExec( GuardCond, BufTargetWorkList, p_Scene, BackUpData, Command,
																		p_TargetWorkList =>
																		{
																			BackupList = p_TargetWorkList;
																			BackUpData.nValidTurn = Command.skill.Effect_turn;
																			BackUpData.Cond_Main = GuardCond;
																		} ) );
					break;

				case eCmd.MONSTER_SKILL_GUARD_DOWN:
					var GuardDownCond = BattleCharWork.eCOND.GuardUp;
					yield return StartCoroutine( Monster_ParamDownSkillExec( GuardDownCond, BufTargetWorkList, p_Scene, Command, BackUpData,
																	p_TargetWorkList =>
																		{
																			BackupList = BufTargetWorkList;
																		}
																	 ) );
					BackUpData.nValidTurn = Command.skill.Effect_turn;
					BackUpData.Cond_Main = GuardDownCond;
					break;

				case eCmd.MONSTER_SKILL_HUNBARI_EFFECT:
					var HunbariCond = BattleCharWork.eCOND.Hunbari;
					fWait = MonsterSkill_ParamUpEffect( Text, nIndexCount, p_Scene, Command, Vector3.zero, BufTargetWorkList, HunbariCond );
					break;

				case eCmd.MONSTER_SKILL_HUNBARI:
					BackupList = BufTargetWorkList;
					foreach( var Work in BufTargetWorkList )
					{
						// Stages 1 × 100 / 100 = 1 for each target.
						BackUpParam_Set( ref BackUpData, 1, 100 );
					}
					BackUpData.nValidTurn = Command.skill.Effect_turn;
					BackUpData.Cond_Main = BattleCharWork.eCOND.Hunbari;
					break;

				case eCmd.MONSTER_SKILL_BERSERK_EFFECT:
					var Pos2 = new Vector3( 0, 100, 0 );
					fWait = MonsterSkill_ParamUpEffect( Text, nIndexCount, p_Scene, Command, Pos2 );
					break;

				case eCmd.MONSTER_SKILL_BERSERK:
					BackupList = BufTargetWorkList;
					foreach( var Work in BufTargetWorkList )
					{
						// The main list gets attack × nParam / 100 and the sub list gets guard ×
						// nParam2 / 100: attack 200 with nParam 30 stages 60, and guard 100 with
						// nParam2 -20 stages -20.
						BackUpParam_Set( ref BackUpData, Work.attack, Command.nParam, Work.guard, Command.nParam2 );
					}
					BackUpData.nValidTurn = Command.skill.Effect_turn;
					BackUpData.Cond_Main = BattleCharWork.eCOND.AttackUp;
					BackUpData.Cond_Sub = BattleCharWork.eCOND.GuardUp;
					break;

				case eCmd.MONSTER_SKILL_REELSEAL_EFFECT:
					var ReelSealCond = BattleCharWork.eCOND.ReelSealed;
					BackupList = BufTargetWorkList;
					var nBufIndex = FromBinaryToList.Comvert( Command.nIndexFlag, 32 );
					// Every cat already sealed is unsealed first, so a new seal replaces earlier
					// ones.
					foreach( var Cat in p_Scene.catCharList )
					{
						if( !Cat.work.isReelSealed )
						{
							continue;
						}
						Cat.work.CondActive_Init( BattleCharWork.eCOND.ReelSealed );
						Cat.work.PassiveEffect_Destroy( BattleCharWork.eCOND.ReelSealed );
						Cat.reel.bDisableState = false;
						Cat.reel.m_bSeal = false;
					}
					for( int i = 0; i < nIndexCount; i++ )
					{
						// Converts a join index to a player reel index: with nCatWorkStart 3, join
						// index 5 is reel 2.
						var nIndex = nBufIndex[i] - p_Scene.nCatWorkStart;
						var ReelManager = p_Scene.reelManagerPlayer;
						var Reel = ReelManager.Reel_Get( nIndex );
						var Parent = Reel.transform;
						var Effect = FxDraw.Create( def.instance.fxTable.table[Text], Parent, Vector3.zero ).gameObject;
						fWait = GameUtils.ParticleResumeTime_Get( Effect );
						// Particles are attached to BufTargetWorkList[i], which relies on that
						// list being in the same order as the decoded flag.
						var SealCat = BufTargetWorkList[i];
						SealCat.PassiveEffectList_Add( ReelSealCond, Effect );
					}
					break;

				case eCmd.MONSTER_SKILL_REELSEAL:
					var ReelSealedCond = BattleCharWork.eCOND.ReelSealed;
					BackupList = BufTargetWorkList;
					var nIndex2 = FromBinaryToList.Comvert( Command.nIndexFlag, 32 );
					var Cats = FromWorkToBattle_Cat( p_Scene.catCharList, BufTargetWorkList );
					foreach( var Cat in Cats )
					{
						// Stages 1 per sealed cat and disables its reel now; the save step records
						// the duration.
						BackUpParam_Set( ref BackUpData, 1, 100 );
						Cat.reel.bDisableState = true;
					}
					GameInfo.instance.myInfo.AchieveCounter_Add( NMyInfo.eAchivement.ReelSealStated, 1 );
					BackUpData.nValidTurn = Command.skill.Effect_turn;
					BackUpData.Cond_Main = ReelSealedCond;
					break;

				case eCmd.MONSTER_SKILL_DRAIN_EFFECT:
					var PosDrain = new Vector3( 0, 100, 0 );
					fWait = MonsterSkill_ParamUpEffect( Text, nIndexCount, p_Scene, Command, PosDrain, BufTargetWorkList, BattleCharWork.eCOND.Drain );
					break;

				case eCmd.MONSTER_SKILL_DRAIN:
					BackupList = BufTargetWorkList;
					foreach( var Work in BufTargetWorkList )
					{
						// Drain and reflect do not coexist on a target here: gaining drain ends
						// reflect, and gaining reflect ends drain.
						if( Work.isAttackReflect )
						{
							Work.CondActive_Init( BattleCharWork.eCOND.AttackRef );
						}
						// Stages Effect_value × 100 / 100, which is Effect_value unchanged.
						BackUpParam_Set( ref BackUpData, Command.skill.Effect_value, 100 );
					}
					BackUpData.nValidTurn = Command.skill.Effect_turn;
					BackUpData.Cond_Main = BattleCharWork.eCOND.Drain;
					break;

				case eCmd.MONSTER_SKILL_REFLECT_EFFECT:
					var PosRef = new Vector3( 0, 100, 0 );
					fWait = MonsterSkill_ParamUpEffect( Text, nIndexCount, p_Scene, Command, PosRef, BufTargetWorkList, BattleCharWork.eCOND.AttackRef );
					break;

				case eCmd.MONSTER_SKILL_REFLECT:
					BackupList = BufTargetWorkList;
					foreach( var Work in BufTargetWorkList )
					{
						if( Work.isDrain )
						{
							Work.CondActive_Init( BattleCharWork.eCOND.Drain );
						}
						BackUpParam_Set( ref BackUpData, Command.skill.Effect_value, 100 );
					}
					BackUpData.nValidTurn = Command.skill.Effect_turn;
					BackUpData.Cond_Main = BattleCharWork.eCOND.AttackRef;
					break;

				case eCmd.MONSTER_SKILL_DRAINATTACK_EFFECT:
					var PosDrainAttack = new Vector3( 0, 100, 0 );
					fWait = MonsterSkill_ParamUpEffect( Text, nIndexCount, p_Scene, Command, PosDrainAttack );
					break;

				case eCmd.MONSTER_SKILL_DRAINATTACK:
					BackupList = BufTargetWorkList;
					foreach( var Work in BufTargetWorkList )
					{
						// Drain attack stages Effect_value2, which Enemy_AttackExec later uses as
						// the percent of damage dealt that the enemy heals.
						BackUpParam_Set( ref BackUpData, Command.skill.Effect_value2, 100 );
					}
					BackUpData.nValidTurn = Command.skill.Effect_turn;
					BackUpData.Cond_Main = BattleCharWork.eCOND.DrainAttack;
					fWait = 0.1f;
					break;

				case eCmd.MONSTER_SKILL_DISPEL_EFFECT:
					var Pos3 = new Vector3( 0, 100, 0 );
					fWait = MonsterSkill_ParamUpEffect( Text, nIndexCount, p_Scene, Command, Pos3, BufTargetWorkList );
					break;

				case eCmd.MONSTER_SKILL_DISPEL:
					// Restores reel brightness unless sealed and clears stone, sleep and poison on
					// each target enemy, then shows a single message.
					var EnemyList = FromWorkToBattle_Enemy( p_Scene.enemyCharList, BufTargetWorkList );
					foreach( var Enemy in EnemyList )
					{
						if( !Enemy.work.isReelSealed )
						{
							Enemy.reelMan.AllReel_Darken( false );
						}
						Enemy.work.CondActive_Init( BattleCharWork.eCOND.Stone );
						Enemy.work.CondActive_Init( BattleCharWork.eCOND.Sleep );
						Enemy.work.CondActive_Init( BattleCharWork.eCOND.Poison );
					}
					var PTextD = string.Format( Localization.Get( "enemy_expire_abnormal_state" ) );
					var MessageD = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.LOW, PTextD, BattleMessage.eWinSize.L, Color.white );
					yield return StartCoroutine( BattleMessage.instance.LabelUpdate( MessageD ) );
					break;

				case eCmd.MONSTER_SKILL_POISONATTACK_EFFECT:
					SoundHelper.instance.SePlay( SoundHelper.eNo.se_atk_condition );
					var PosPoison = Vector3.zero;
					// Poison's particle is parented to this component's own transform, not to a
					// character.
					var Parent2 = this.transform;
					yield return StartCoroutine( MonsterEffect_Exec( Text, Parent2, PosPoison, true ) );
					break;

				case eCmd.MONSTER_SKILL_POISONATTACK:
					var Poison = BattleCharWork.eCOND.Poison;
					var AntiPoison = BattleCharWork.eCOND.AntiPoison;
					// Resistance is summed over all targets for a single roll. The callback runs
					// only when targets remain; otherwise BackupList and BackUpData keep what
					// earlier steps left.
					yield return StartCoroutine( Monster_StateAttackExec( Poison, AntiPoison, BufTargetWorkList, p_Scene, "毒", Command, BackUpData, true,
																			( p_TargetList, p_AnimTime, p_BackUpData ) =>
																			{
																				fWait = p_AnimTime;
																				BackupList = p_TargetList;
																				BackUpData = p_BackUpData;
																			} ) );
					break;

				case eCmd.MONSTER_SKILL_SLEEPATTACK_EFFECT:
					SoundHelper.instance.SePlay( SoundHelper.eNo.se_atk_condition );
					foreach( var Target in BufTargetWorkList )
					{
						PlayerEffect_Exec( Text, Target.workIndex, p_Scene, Vector3.zero,
											fAniTime => fWait = fAniTime );
					}
					break;

				case eCmd.MONSTER_SKILL_SLEEPATTACK:
					var Sleep = BattleCharWork.eCOND.Sleep;
					var AntiSleep = BattleCharWork.eCOND.AntiSleep;
					// Sleep is rolled per target.
					yield return StartCoroutine( Monster_StateAttackExec( Sleep, AntiSleep, BufTargetWorkList, p_Scene, "眠り", Command, BackUpData, false,
																			( p_TargetList, p_AnimTime, p_BackUpData ) =>
																			{
																				fWait = p_AnimTime;
																				BackupList = p_TargetList;
																				BackUpData = p_BackUpData;
																			} ) );
					break;

				case eCmd.MONSTER_SKILL_STONEATTACK_EFFECT:
					SoundHelper.instance.SePlay( SoundHelper.eNo.se_atk_condition );
					foreach( var Target in BufTargetWorkList )
					{
						PlayerEffect_Exec( Text, Target.workIndex, p_Scene, Vector3.zero,
											fAniTime => fWait = fAniTime );
					}
					break;

				case eCmd.MONSTER_SKILL_STONEATTACK:
					var Stone = BattleCharWork.eCOND.Stone;
					var AntiStone = BattleCharWork.eCOND.AntiStone;
					// Stone passes an empty particle name, so no per-cat particle is drawn and
					// p_AnimTime stays 0; the stone overlay is created in this callback instead.
					yield return StartCoroutine( Monster_StateAttackExec( Stone, AntiStone, BufTargetWorkList, p_Scene, string.Empty, Command, BackUpData, false,
																			( p_TargetList, p_AnimTime, p_BackUpData ) =>
																			{
																				fWait = p_AnimTime;
																				BackupList = p_TargetList;
																				var battleList = FromWorkToBattle_Cat( p_Scene.catCharList, BackupList );
																				foreach( var Battle in battleList )
																				{
																					var Icon = ResourceManager.PrefabLoadAndInstantiate( "Game/catIconStone", Vector3.zero, Battle.draw.catIcon.transform, true );
																					Battle.work.PassiveEffectList_Add( Stone, Icon );
																				}
																				BackUpData = p_BackUpData;
																			} ) );
					break;

				case eCmd.MONSTER_SKILL_INSTANTDEATH_EFFECT:
					break;

				case eCmd.MONSTER_SKILL_INSTANTDEATH:
					// A flag emptied by retargeting skips the step.
					if( Command.nIndexFlag == 0 )
					{
						break;
					}
					// Death needs the skill's roll to succeed and the summed resistance roll to
					// fail. Resistance adds up antiDeath over the targets with isAntiDeath: 10 and
					// 15 give 25.
					var Rate = (int)Command.skill.Effect_value;
					var RateSuc = GameUtils.Success_Check( Rate );
					var AntiRate = 0;
					foreach( var Work in BufTargetWorkList )
					{
						if( Work.isAntiDeath )
						{
							AntiRate += Work.antiDeath;
						}
					}
					var bAntiRateSuc = GameUtils.Success_Check( AntiRate );
					var IconPos = new Vector3( 0, -320, 0 );
					var DeathEffect = ResourceManager.PrefabLoadAndInstantiate( "Particle/P_battle_attack_death01", IconPos, p_Scene.catField.transform, false );
					var Animator = DeathEffect.transform.GetChild( 0 ).GetComponent<Animator>();
					SoundHelper.instance.SePlay( SoundHelper.eNo.se_skill_dark );
					bool a_bInstantDeath = false;
					//instantDeath
					if( RateSuc && !bAntiRateSuc )
					{
						a_bInstantDeath = true;
						// Animator value 0 plays the success branch and 1 plays the failure
						// branch.
						Animator.SetInteger( "anim int", 0 );
						TADebug.Log( eTAG, "成功" );
					}
					else
					{
						a_bInstantDeath = false;
						Animator.SetInteger( "anim int", 1 );
						TADebug.Log( eTAG, "失敗" );
					}
					var fEffectPos = GameUtils.ParticleResumeTime_Get( DeathEffect );
					// Waits 2 seconds less than the particle's full time before applying the
					// result.
					yield return new WaitForSeconds( fEffectPos - 2f );
					if( a_bInstantDeath )
					{
						SoundHelper.instance.SePlay( SoundHelper.eNo.se_monster_dead );
						// Success sets the shared header HP to 0.
						CommonUI.instance.header.HP_Set( 0, true );
					}
					GameObject.Destroy( DeathEffect );
					break;

				case eCmd.MONSTER_SKILL_TAME_EFFECT:
					var PosTame = new Vector3( 0, 100, 0 );
					var CondTame = BattleCharWork.eCOND.Tame;
					// Effect_turn becomes the enemy's turn maximum before the tame effect plays.
					ExeBattle.work.turnMax = Command.skill.Effect_turn;
					fWait = MonsterSkill_ParamUpEffect( Text, nIndexCount, p_Scene, Command, PosTame, BufTargetWorkList, CondTame );
					break;

				case eCmd.MONSTER_SKILL_TAME:
					var CondTameE = BattleCharWork.eCOND.Tame;
					BackupList = BufTargetWorkList;
					// Release happens when tame is active with one turn left. The stored value,
					// negated, is dealt to the player, the saved turn maximum returns and the
					// particles are removed.
					if( ExeBattle.work.condActiveValue_Get( CondTameE ) != 0 && ExeBattle.work.condActiveTurn_Get( CondTameE ) == 1 )
					{
						var nTameValue = (int)ExeBattle.work.condActiveValue_Get( CondTameE ) * -1;
						yield return StartCoroutine( Player_DamageExec( p_Scene, true, nTameValue ) );
						fWait = 1;
						ExeBattle.work.turnMax = ExeBattle.work.turn_save;
						ExeBattle.work.PassiveEffect_Destroy( CondTameE );
					}
					else
					{
						// Otherwise tame starts: the current turn maximum is saved, and both
						// maximum and remaining turns become Effect_turn. nValidTurn is
						// Effect_turn + 1, so Effect_turn 2 gives 3.
						var nValue = Command.skill.Effect_turn;
						ExeBattle.work.turn_save = ExeBattle.work.turnMax;
						ExeBattle.work.turnMax = nValue;
						ExeBattle.work.turnRemain = nValue;
						BackUpParam_Set( ref BackUpData, Command.skill.Effect_value, 100 );
						BackUpData.nValidTurn = nValue + 1;
						BackUpData.Cond_Main = CondTameE;
					}
					break;

				case eCmd.MONSTER_SKILL_ATTRATTACK_EFFECT:
					var PosAttr = Vector3.zero;
					var Canvas = PanelManager.instance.uiRoot.transform;
					// AttrAttack_Effect calls back before returning, so PosAttr is set before the
					// effect plays.
					AttrAttack_Effect( Command.skill,
										p_EffectPos =>
										{
											PosAttr = p_EffectPos;
										},
										false );
					yield return StartCoroutine( MonsterEffect_Exec( Text, Canvas, PosAttr, true ) );
					break;

				// Damages only cats whose attribute the skill matches. Each hit is floor(enemy
				// attack × Attr_revice / 100 − cat guard): attack 100, "150" and guard 40 give
				// 110. The list is sized to the cat list and indexed by workIndex. Non-matching
				// cats are removed from the targets and their slot stays 0.
				case eCmd.MONSTER_SKILL_ATTRATTACK:
					var NewTargetIndexList = new List<int>();
					for( int i = 0; i < p_Scene.catCharList.Count; i++ )
					{
						NewTargetIndexList.Add( 0 );
					}
					var nBufTargetIndex = 0;
					var NewTargetWorkList = new List<BattleCharWork>();
					NewTargetWorkList.AddRange( BufTargetWorkList );
					foreach( var Work in BufTargetWorkList )
					{
						int Damage = 0;
						float AttrRevice = float.Parse( Command.skill.Attr_revice ) * 0.01f;
						float BaseDamage = ExeBattle.work.attack * AttrRevice;
						if( Command.skill.Attr_check( Work.charInfo.Attr ) )
						{
							Damage = Mathf.FloorToInt( BaseDamage - Work.guard );
							NewTargetIndexList[Work.workIndex] = Damage;
							nBufTargetIndex += Damage;
						}
						else
						{
							NewTargetWorkList.Remove( Work );
						}
					}
					BufTargetWorkList = NewTargetWorkList;
					if( BufTargetWorkList.Count > 0 )
					{
						var NewCatList = FromWorkToBattle_Cat( p_Scene.catCharList, BufTargetWorkList );
						yield return StartCoroutine( CatDamageAnim_Exec( NewCatList, NewTargetIndexList ) );
					}
					// The sum of all hits is taken off the player's HP in one call, and only when
					// it is positive.
					if( nBufTargetIndex > 0 )
					{
						yield return StartCoroutine( Player_DamageExec( p_Scene, true, -nBufTargetIndex ) );
						fWait = 1;
					}
					break;

				case eCmd.PLAYER_SKILL_ATK_UP_EFFECT:
					break;

				case eCmd.PLAYER_SKILL_ATK_UP:
					break;

				case eCmd.PLAYER_SKILL_ATK_DOWN_EFFECT:
					break;

				case eCmd.PLAYER_SKILL_ATK_DOWN:
					break;

				case eCmd.PLAYER_SKILL_GUARD_UP_EFFECT:
					break;

				case eCmd.PLAYER_GUARD_UP_PASSIVE:
					break;

				case eCmd.PLAYER_SKILL_GUARD_UP:
					break;

				case eCmd.PLAYER_SKILL_GUARD_DOWN_EFFECT:
					break;

				default:
					break;
			}
			// Shared pause after each step; it is reset so one step's delay does not carry over.
			yield return new WaitForSeconds( fWait );
			fWait = 0;
			nCmdIndex++;
		}
		p_CallBack();
	}

	/// <summary>
	/// 敵の回復演出
	/// </summary>
	public IEnumerator Monster_HealExec( string p_FxName, scn_Battle p_Scene, List<BattleCharWork> p_TargetWorkList )
	{
		var EnemyList = FromWorkToBattle_Enemy( p_Scene.enemyCharList, p_TargetWorkList );
		var fWait = 0f;
		foreach( var Enemy in EnemyList )
		{
			var Pos = Vector3.zero;
			var Parent = Enemy.draw.enemyIcon.transform;
			var Effect = FxDraw.Create( def.instance.fxTable.table[p_FxName], Parent, Pos ).gameObject;
			var Particles = Effect.transform.GetComponentsInChildren<ParticleSystem>();
			foreach( var Particle in Particles )
			{
				Particle.startSize *= 0.6f;
			}
			fWait = GameUtils.ParticleResumeTime_Get( Effect );
		}
		yield return new WaitForSeconds( fWait );
	}

	/// <summary>
	/// 猫のダメージ表示
	/// </summary>
	public IEnumerator CatDamageAnim_Exec( List<CatBattle> p_CatList, List<int> p_nDamageList )
	{
		bool bAnim = false;
		foreach( var Cat in p_CatList )
		{
			var nDamage = p_nDamageList[Cat.work.workIndex];
			if( nDamage == 0 )
			{
				continue;
			}
			var Parent = Cat.draw.transform;
			var Obj = GameUtils.FindGameObjectByName( Cat.draw.gameObject, actionLabel.c_DamageLabel_Name );
			if( Obj != null )
			{
				GameObject.Destroy( Obj );
			}
			var Pos = new Vector3( 0, -16, 0 );
			var DamageLabel = actionLabel.Create( Parent, Pos, 32, actionLabel.c_DamageLabel_Name );
			StartCoroutine( DamageLabel.CatDamageAnim( Cat, nDamage ) );
			bAnim = true;
		}
		var bFast = PlayerInfo.instance.BattleMessageTypeCheck( PlayerInfo.eMessageSpeed.VERYFAST );
		if( bAnim && !bFast )
		{
			yield return new WaitForSeconds( 0.5f );
		}
	}

	/// <summary>
	/// 種族特化攻撃の演出位置・SE
	/// </summary>
	public void AttrAttack_Effect( SkillItemData p_Skill, System.Action<Vector3> p_CallBack, bool p_bIsMonster )
	{
		var Pos = Vector3.zero;
		if( p_Skill.Attr_value( eATTR.SEXY ) == 100 )
		{
			Pos = p_bIsMonster ? new Vector3( 0, -300, 0 ) : new Vector3( 0, 160, 0 );
			SoundHelper.instance.SePlay( SoundHelper.eNo.se_skill_dark );
		}
		else if( p_Skill.Attr_value( eATTR.BEAUTY ) == 100 )
		{
			Pos = p_bIsMonster ? new Vector3( 0, -300, 0 ) : new Vector3( 0, 160, 0 );
			SoundHelper.instance.SePlay( SoundHelper.eNo.se_skill_light );
		}
		else if( p_Skill.Attr_value( eATTR.INTELI ) == 100 )
		{
			Pos = p_bIsMonster ? new Vector3( 0, -420, 0 ) : Vector3.zero;
			SoundHelper.instance.SePlay( SoundHelper.eNo.se_skill_water );
		}
		else if( p_Skill.Attr_value( eATTR.COOL ) == 100 )
		{
			Pos = p_bIsMonster ? new Vector3( 0, -420, 0 ) : Vector3.zero;
			SoundHelper.instance.SePlay( SoundHelper.eNo.se_skill_earth );
		}
		else if( p_Skill.Attr_value( eATTR.PRETY ) == 100 )
		{
			Pos = p_bIsMonster ? new Vector3( 0, -520, 0 ) : new Vector3( 0, -160, 0 );
			SoundHelper.instance.SePlay( SoundHelper.eNo.se_skill_wind );
		}
		else if( p_Skill.Attr_value( eATTR.ANIMAL ) == 100 )
		{
			Pos = p_bIsMonster ? new Vector3( 0, -420, 0 ) : Vector3.zero;
			SoundHelper.instance.SePlay( SoundHelper.eNo.se_skill_fire );
		}
		p_CallBack( Pos );
	}

	/// <summary>
	/// 敵のステータス上昇スキル
	/// </summary>
	public IEnumerator Monster_ParamUpExec( BattleCharWork.eCOND p_Cond, List<BattleCharWork> p_TargetWorkList, scn_Battle p_Scene, BackUpData p_BackUp, Command a_Command, System.Action<List<BattleCharWork>> p_CallBack )
	{
		var BufTargetWorkList = new List<BattleCharWork>();
		BufTargetWorkList.AddRange( p_TargetWorkList );
		var EnemyList = FromWorkToBattle_Enemy( p_Scene.enemyCharList, p_TargetWorkList );
		foreach( var Enemy in EnemyList )
		{
			var fCondValue = Enemy.work.condActiveValue_Get( p_Cond ) + Enemy.work.condItemValue_Get( p_Cond );
			if( fCondValue > 0 )
			{
				Enemy.work.CondActive_Init( p_Cond );
			}
			if( fCondValue < 0 )
			{
				//上下の相殺
				yield return StartCoroutine( Enemy.StateRelease( p_Scene, true, p_Cond ) );
				BufTargetWorkList.Remove( Enemy.work );
			}
			else
			{
				BackUpParam_Set( ref p_BackUp, Enemy.work.condBaseValue_Get( p_Cond ), a_Command.nParam );
				var MessageData = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.LOW, string.Empty, BattleMessage.eWinSize.L, Color.white );
				yield return StartCoroutine( Enemy.BattleMessage_StateSkill( MessageData, p_Cond, p_Scene.nCatWorkStart, false, a_Command.nParam ) );
			}
		}
		p_TargetWorkList = BufTargetWorkList;
		p_CallBack( p_TargetWorkList );
	}

	/// <summary>
	/// 猫の眠り解除
	/// </summary>
	public IEnumerator CatStateRelease_Sleep( scn_Battle p_Scene )
	{
		foreach( var Cat in p_Scene.catCharList )
		{
			if( Cat.work.isSleep )
			{
				yield return StartCoroutine( Cat.StateRelease( p_Scene, true, BattleCharWork.eCOND.Sleep ) );
			}
		}
	}

	/// <summary>
	/// 敵の状態異常攻撃
	/// </summary>
	public IEnumerator Monster_StateAttackExec( BattleCharWork.eCOND p_Cond, BattleCharWork.eCOND p_AntiCond, List<BattleCharWork> p_TargetWorkList, scn_Battle p_Scene, string p_FxName, Command p_Command, BackUpData p_BackUp, bool p_bIsAntiParamSum, System.Action<List<BattleCharWork>, float, BackUpData> p_CallBack )
	{
		bool bInvalid = false;
		var AntiMessage = string.Empty;
		if( p_bIsAntiParamSum )
		{
			//耐性値の合計で判定
			int nAntiParam = 0;
			foreach( var Target in p_TargetWorkList )
			{
				nAntiParam += Target.AntiValue_Get( p_AntiCond );
			}
			var bSucAnti = GameUtils.Success_Check( nAntiParam );
			var bSuc = GameUtils.Success_Check( p_Command.nParam );
			if( bSucAnti || !bSuc )
			{
				bInvalid = true;
				p_TargetWorkList.Clear();
				var Text = string.Format( Localization.Get( "ineffective_poison" ) );
				var MessageData = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.HIGH, Text, BattleMessage.eWinSize.L, Color.white );
				yield return StartCoroutine( BattleMessage.instance.LabelUpdate( MessageData ) );
			}
		}
		else
		{
			//ターゲットごとに判定
			var BufTarget = new List<BattleCharWork>();
			BufTarget.AddRange( p_TargetWorkList );
			foreach( var Target in p_TargetWorkList )
			{
				var bSucAnti = GameUtils.Success_Check( Target.AntiValue_Get( p_AntiCond ) );
				var bSuc = GameUtils.Success_Check( p_Command.nParam );
				if( bSucAnti || !bSuc )
				{
					BufTarget.Remove( Target );
					// Builds "A、B、"; the trailing separator is removed below before the localized
					// suffix is added.
					AntiMessage += string.Format( "{0}、", Target.charInfo.DispName );
				}
			}
			p_TargetWorkList = BufTarget;
			if( p_TargetWorkList.Count == 0 )
			{
				bInvalid = true;
			}
		}
		if( !bInvalid )
		{
			// The hit shake is skipped when nobody is affected.
			yield return StartCoroutine( Player_DamageEffect( p_Scene, false, false ) );
		}
		if( !string.IsNullOrEmpty( AntiMessage ) )
		{
			AntiMessage = AntiMessage.Remove( AntiMessage.Length - 1, 1 );
			AntiMessage += Localization.Get( "ineffective_state_attack" );
			var MessageData = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.HIGH, AntiMessage, BattleMessage.eWinSize.L, Color.white );
			yield return StartCoroutine( BattleMessage.instance.LabelUpdate( MessageData ) );
		}
		if( p_Cond == BattleCharWork.eCOND.Stone )
		{
			SoundHelper.instance.SePlay( SoundHelper.eNo.se_stone );
		}
		var fWait = 0f;
		foreach( var Target in p_TargetWorkList )
		{
			var Pos = Vector3.zero;
			var Effect = PlayerEffect_Exec( p_FxName, Target.workIndex, p_Scene, Pos, fAniTime => fWait = fAniTime );
			Target.PassiveEffectList_Add( p_Cond, Effect );
			if( p_Cond == BattleCharWork.eCOND.Sleep || p_Cond == BattleCharWork.eCOND.Stone )
			{
				// Sleep and stone stage Effect_value for each target, end any tame state and
				// disable that cat's reel; poison stages Effect_value2 directly, without the
				// percent step.
				BackUpParam_Set( ref p_BackUp, p_Command.skill.Effect_value, 100 );
				var ReelMan = p_Scene.reelManagerPlayer;
				var Reel = ReelMan.Reel_Get( Target.workIndex );
				if( Target.isTame )
				{
					Target.CondActive_Init( BattleCharWork.eCOND.Tame );
					Target.PassiveEffect_Destroy( BattleCharWork.eCOND.Tame );
				}
				Reel.bDisableState = true;
			}
			else if( p_Cond == BattleCharWork.eCOND.Poison )
			{
				p_BackUp.fParamList_Main.Add( p_Command.skill.Effect_value2 );
			}
		}
		// With no targets left, nothing is recorded and the callback is not called.
		if( p_TargetWorkList.Count > 0 )
		{
			GameInfo.instance.myInfo.AchieveCounter_Add( NMyInfo.eAchivement.AbnormalStated, 1 );
			p_BackUp.nValidTurn = p_Command.skill.Effect_turn;
			p_BackUp.Cond_Main = p_Cond;
			p_CallBack( p_TargetWorkList, fWait, p_BackUp );
		}
	}

	/// <summary>
	/// 敵による猫のステータス低下スキル
	/// </summary>
	public IEnumerator Monster_ParamDownSkillExec( BattleCharWork.eCOND p_Cond, List<BattleCharWork> p_TargetWorkList, scn_Battle p_Scene, Command p_Command, BackUpData p_BackUp, System.Action<List<BattleCharWork>> p_CallBack )
	{
		var BufTargetWorkList = new List<BattleCharWork>();
		BufTargetWorkList.AddRange( p_TargetWorkList );
		var CatList = FromWorkToBattle_Cat( p_Scene.catCharList, p_TargetWorkList );
		p_Command.nParam = p_Command.nParam * -1;
		foreach( var Cat in CatList )
		{
			var fCondValue = Cat.work.condActiveValue_Get( p_Cond ) + Cat.work.condItemValue_Get( p_Cond );
			if( fCondValue < 0 )
			{
				Cat.work.Cond_Init( p_Cond );
			}
			if( fCondValue > 0 )
			{
				//上下の相殺
				yield return StartCoroutine( Cat.StateRelease( p_Scene, true, p_Cond ) );
				p_TargetWorkList.Remove( Cat.work );
			}
			else
			{
				BackUpParam_Set( ref p_BackUp, Cat.work.condBaseValue_Get( p_Cond ), p_Command.nParam );
				var MessageData = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.LOW, string.Empty, BattleMessage.eWinSize.L, Color.white );
				yield return StartCoroutine( Cat.BattleMessage_StateSkill( MessageData, p_Cond, p_Scene.nCatWorkStart, false, p_Command.nParam ) );
			}
		}
		p_TargetWorkList = BufTargetWorkList;
		p_CallBack( p_TargetWorkList );
	}

	/// <summary>
	/// 敵のHP回復処理
	/// </summary>
	public void MonsterHeal_Exec( List<BattleCharWork> p_TargetWorkList, scn_Battle p_Scene, float p_fHealRate )
	{
		foreach( var Target in p_TargetWorkList )
		{
			var nHeal = Mathf.FloorToInt( p_fHealRate * 0.01f * Target.hpMax );
			var Enemy = p_Scene.enemyCharList[Target.workIndex];
			if( !Enemy.isLive )
			{
				continue;
			}
			StartCoroutine( Enemy.HealExec( nHeal ) );
		}
	}

	/// <summary>
	/// 敵へのスキルエフェクト表示
	/// </summary>
	public float MonsterSkill_ParamUpEffect( string p_FxName, int p_nTargetCount, scn_Battle p_Scene, Command p_Command, Vector3 p_Pos, List<BattleCharWork> p_TargetWorkList = null, BattleCharWork.eCOND p_Cond = BattleCharWork.eCOND.None )
	{
		var nIndexList = FromBinaryToList.Comvert( p_Command.nIndexFlag, 32 );
		var fWait = 0f;
		for( int i = 0; i < p_nTargetCount; i++ )
		{
			if( p_Scene.enemyCharList.Count <= nIndexList[i] )
			{
				continue;
			}
			var Enemy = p_Scene.enemyCharList[nIndexList[i]];
			var Parent = Enemy.draw.enemyIcon.transform;
			// A fresh BattleCharWork is used when no list is given; MonsterEffect_Exec reads it
			// only when p_Cond is not None.
			var Target = new BattleCharWork();
			if( p_TargetWorkList != null )
			{
				Target = p_TargetWorkList[i];
			}
			StartCoroutine( MonsterEffect_Exec( p_FxName, Parent, p_Pos, true,
												fAniTime =>
												{
													if( fWait < fAniTime )
													{
														fWait = fAniTime;
													}
												}, Target, p_Cond ) );
		}
		return fWait;
	}

	/// <summary>
	/// 猫へのスキルエフェクト表示
	/// </summary>
	public float MonsterSkill_ParamDownEffect( string p_FxName, int p_nTargetCount, scn_Battle p_Scene, Command p_Command, Vector3 p_Pos )
	{
		var nIndexList = FromBinaryToList.Comvert( p_Command.nIndexFlag, 32 );
		var fWait = 0f;
		for( int i = 0; i < p_nTargetCount; i++ )
		{
			var nIndex = nIndexList[i] - p_Scene.nCatWorkStart;
			var Cat = p_Scene.catCharList[nIndex];
			var Parent = Cat.draw.catIcon.transform;
			StartCoroutine( MonsterEffect_Exec( p_FxName, Parent, p_Pos, true,
												fAniTime =>
												{
													if( fWait < fAniTime )
													{
														fWait = fAniTime;
													}
												} ) );
		}
		return fWait;
	}

	/// <summary>
	/// エフェクト表示（指定の親）
	/// </summary>
	public IEnumerator MonsterEffect_Exec( string p_FxName, Transform p_Parent, Vector3 p_Pos, bool p_bWait, System.Action<float> p_CallBack = null, BattleCharWork p_Target = null, BattleCharWork.eCOND p_Cond = BattleCharWork.eCOND.None )
	{
		var Effect = FxDraw.Create( def.instance.fxTable.table[p_FxName], p_Parent, p_Pos ).gameObject;
		var fResumeTime = GameUtils.ParticleResumeTime_Get( Effect );
		if( p_CallBack != null )
		{
			p_CallBack( fResumeTime );
		}
		if( p_Cond != BattleCharWork.eCOND.None )
		{
			p_Target.PassiveEffectList_Add( p_Cond, Effect );
		}
		if( p_bWait )
		{
			yield return new WaitForSeconds( fResumeTime );
		}
	}

	/// <summary>
	/// 猫アイコンへのエフェクト表示
	/// </summary>
	public GameObject PlayerEffect_Exec( string p_FxName, int p_nTargetIndex, scn_Battle p_Scene, Vector3 p_Pos, System.Action<float> p_CallBack )
	{
		if( string.IsNullOrEmpty( p_FxName ) )
		{
			return null;
		}
		var Cat = p_Scene.catCharList[p_nTargetIndex];
		var Parent = Cat.draw.catIcon.transform;
		var Effect = FxDraw.Create( def.instance.fxTable.table[p_FxName], Parent, p_Pos ).gameObject;
		var fResumeTime = GameUtils.ParticleResumeTime_Get( Effect );
		p_CallBack( fResumeTime );
		return Effect;
	}

	/// <summary>
	/// 敵全体へのエフェクト表示
	/// </summary>
	public float AllEnemyEffect_Exec( List<EnemyBattle> p_EnemyCharList, string p_FxName )
	{
		var fWait = 0f;
		foreach( var Enemy in p_EnemyCharList )
		{
			var Pos = new Vector3( 0, 100, 0 );
			var Parent = Enemy.draw.enemyIcon.transform;
			var Effect = FxDraw.Create( def.instance.fxTable.table[p_FxName], Parent, Pos ).gameObject;
			fWait = GameUtils.ParticleResumeTime_Get( Effect );
		}
		return fWait;
	}

	/// <summary>
	/// バックアップ値の追加
	/// </summary>
	public void BackUpParam_Set( ref BackUpData p_BackUp, float p_fUpData, float p_fUpRate, float p_fUpData2 = 0f, float p_fUpRate2 = 0f )
	{
		var fMain = p_fUpData * ( p_fUpRate * 0.01f );
		var fSub = p_fUpData2 * ( p_fUpRate2 * 0.01f );
		if( fMain != 0 )
		{
			p_BackUp.fParamList_Main.Add( fMain );
		}
		if( fSub != 0 )
		{
			p_BackUp.fParamList_Sub.Add( fSub );
		}
	}

	/// <summary>
	/// プレイヤーリールコマンド実行
	/// </summary>
	public IEnumerator BattlePlayerCommand_Exec( scn_Battle p_Scene, System.Action p_CallBack )
	{
		int nCmdIndex = 0;
		var fWait = 0f;
		BackUpData BackUp = BackUpData.Create( 0, new List<float>(), BattleCharWork.eCOND.None );
		if( m_CmdList == null )
		{
			yield break;
		}
		while( nCmdIndex != m_CmdList.Count )
		{
			var Command = m_CmdList[nCmdIndex];
			var TargetWorkList = new List<BattleCharWork>();
			var nTargetIndexList = FromBinaryToList.Comvert( Command.nIndexFlag, 32 );
			bool bTargetUpdate = false;
			// bTargetUpdate ends up reflecting only the last decoded index: it is true when that
			// index is an enemy.
			foreach( var Index in nTargetIndexList )
			{
				if( p_Scene.nCatWorkStart > Index )
				{
					bTargetUpdate = true;
				}
				if( p_Scene.nCatWorkStart <= Index )
				{
					bTargetUpdate = false;
				}
			}
			//敵ターゲットが倒れていたら生きている敵に変更
			if( bTargetUpdate )
			{
				var nBufList = p_Scene.Enemy_GetIndexList();
				if( nBufList.Count == 0 )
				{
					nCmdIndex++;
					continue;
				}
				int nBufFlag = FromListToBinary.Comvert( nBufList );
				// If none of the targeted enemies is alive, one living enemy is picked at random.
				// With living enemies 0 and 2 and a target of 1, the AND is zero, and picking 2
				// leaves the flag at 1 << 2 = 4.
				if( ( Command.nIndexFlag & nBufFlag ) == 0 )
				{
					int nRand = Random.Range( 0, nBufList.Count );
					nBufFlag &= 1 << ( nBufList[nRand] & 31 );
					Command.nIndexFlag = nBufFlag;
					nTargetIndexList = FromBinaryToList.Comvert( Command.nIndexFlag, 32 );
				}
			}
			foreach( var Index in nTargetIndexList )
			{
				TargetWorkList.Add( p_Scene.joinWorkList[Index] );
			}
			switch( Command.type )
			{
				case eCmd.NONE:
					break;

				case eCmd.PLAYER_SPCREEL_SLIDE_EFFECT:
					{
						string FxName = "リールスライド";
						// The acting reel index is the exec index minus nCatWorkStart and must lie
						// within the reel count. With nCatWorkStart 3 and exec index 5, reel 2
						// slides and cats 0 and 1 get the slide particle.
						int nIndex = Command.nExecIndexList[0] - p_Scene.nCatWorkStart;
						if( nIndex < 0 || nIndex >= p_Scene.reelManagerPlayer.reelNum )
						{
							break;
						}
						for( int i = 0; i < nIndex; i++ )
						{
							var Cat = p_Scene.catCharList[i];
							Player_ReelEffect( FxName, Cat, p_Scene.reelManagerPlayer, Vector3.zero, true );
						}
					}
					break;

				case eCmd.PLAYER_SPCREEL_SLIDE:
					break;

				case eCmd.PLAYER_MISSREEL_EFFECT:
					{
						var Text = "ハズレ";
						SoundHelper.instance.SePlay( SoundHelper.eNo.se_reel_miss );
						var TargetCatList = FromWorkToBattle_Cat( p_Scene.catCharList, TargetWorkList );
						foreach( var Cat in TargetCatList )
						{
							Player_ReelEffect( Text, Cat, p_Scene.reelManagerPlayer, Vector3.zero );
						}
					}
					break;

				case eCmd.PLAYER_COIN_EFFECT:
					{
						var CatList = FromWorkToBattle_Cat( p_Scene.catCharList, TargetWorkList );
						foreach( var Cat in CatList )
						{
							// Particle and sound follow the type of the reel's stopped cell; other
							// cell types show nothing.
							eREELCMD Cmd = Cat.reel.StopCell.reelData.Reel;
							if( Cmd == eREELCMD.COIN ) {
								SoundHelper.instance.SePlay( SoundHelper.eNo.se_payout_coin_1 );
								Player_ReelEffect( "コイン小", Cat, p_Scene.reelManagerPlayer, Vector3.zero );
							}
							else if( Cmd == eREELCMD.COIN_BOX ) {
								SoundHelper.instance.SePlay( SoundHelper.eNo.se_payout_coin_little );
								Player_ReelEffect( "コイン宝箱", Cat, p_Scene.reelManagerPlayer, Vector3.zero );
							}
						}
					}
					break;

				case eCmd.PLAYER_ATTACK_EFFECT:
					{
						//---------------------攻撃補正演出-----------------------
						bool IsAtkReel = false;
						// A reel value other than "0" marks a real attack reel.
						foreach( var Param in Command.reelValueList )
						{
							if( Param != "0" )
							{
								IsAtkReel = true;
							}
						}
						if( IsAtkReel )
						{
							var nAtkUpList = p_Scene.reelManagerPlayer.ReelCmd_IndexGet( eREELCMD.ATTACK_UP, true );
							if( nAtkUpList.Count > 0 && !PlayerInfo.instance.BattleMessageTypeCheck( PlayerInfo.eMessageSpeed.VERYFAST ) )
							{
								var fWaitTime = 0f;
								foreach( int i in Command.nExecIndexList )
								{
									int nIndex = i;
									var Cat = p_Scene.catCharList[nIndex];
									if( !Cat.isAction )
									{
										continue;
									}

									var Parent = p_Scene.reelManagerPlayer.Reel_Get( nIndex ).transform;
									string FxName = "攻撃補正";
									var Effect = FxDraw.Create( def.instance.fxTable.table[FxName], Parent, Vector3.zero ).gameObject;
									// Waits for the last particle's time minus 0.3 s.
									fWaitTime = GameUtils.ParticleResumeTime_Get( Effect ) - 0.3f;
								}
								yield return new WaitForSeconds( fWaitTime );
							}
						}
						else
						{
							// With no attack value the step aims at the scene's current target
							// enemy instead.
							nTargetIndexList.Clear();
							var Target = p_Scene.targetEnemy;
							nTargetIndexList.Add( Target.work.workIndex );
						}
						//---------------クリティカル演出-------------------------
						var nAtkList = p_Scene.reelManagerPlayer.ReelCmd_IndexGet( eREELCMD.ATTACK, true );
						var nCriticalList = p_Scene.reelManagerPlayer.ReelCmd_IndexGet( eREELCMD.CRITICAL, true );
						if( nAtkList.Count != 0 || nCriticalList.Count != 0 || !IsAtkReel )
						{
							foreach( var Index in nTargetIndexList )
							{
								// The callback runs before Enemy_DamageEffect yields, so fWait is
								// set here: a time of 0.7 s gives 0.2 s.
								StartCoroutine( Enemy_DamageEffect( p_Scene, Index, true, fAnimTime => fWait = fAnimTime - 0.5f, 1f ) );
							}
						}
					}
					break;

				case eCmd.PLAYER_ATTACK:
					{
						//先にバフとクリティカルをかける
						yield return StartCoroutine( Player_AttackExec( Command, p_Scene, TargetWorkList ) );
						foreach( var Cat in p_Scene.catCharList )
						{
							if( Cat.isAction )
							{
								var Cond = BattleCharWork.eCOND.GuardUp;
								// The displayed guard is the floor of the base, active, reel and
								// affinity GuardUp values added together.
								int nCatGuard = Mathf.FloorToInt( Cat.work.condBaseValue_Get( Cond ) + Cat.work.condActiveValue_Get( Cond ) + Cat.work.condReelValue_Get( Cond ) + Cat.work.condAffinityValue_Get( Cond ) );
								Cat.draw.actionLabel.CatGuardAnim( nCatGuard, 0, false );
							}
						}
					}
					break;

				case eCmd.PLAYER_GUARD_EFFECT:
					{
						SoundHelper.instance.SePlay( SoundHelper.eNo.se_reel_guard );
						var TargetCatList = FromWorkToBattle_Cat( p_Scene.catCharList, TargetWorkList );
						foreach( var Cat in TargetCatList )
						{
							eREELCMD Cmd = Cat.reel.StopCell.reelData.Reel;
							var newPos = new Vector3( 0, 75, 0 );
							string FxName = string.Empty;
							// Other cell types leave the name empty.
							if( Cmd == eREELCMD.GUARD ) {
								FxName = "防御";
							}
							else if( Cmd == eREELCMD.GUARD_ULTRA ) {
								FxName = "ウルトラ防御";
							}
							Player_ReelEffect( FxName, Cat, p_Scene.reelManagerPlayer, newPos, false );
						}
					}
					break;

				case eCmd.PLAYER_GUARD:
					{
						var fParamList = StringListCastToFloat( Command.reelValueList );
						var Cond = BattleCharWork.eCOND.GuardUp;
						int nValidTurn = 1;
						BackUp.Init( nValidTurn, new List<float>(), Cond );
						// Guard lasts one turn and stages base guard × first reel value / 100:
						// base 50 with "40" stages 20. It needs at least one target and one reel
						// value.
						BackUpParam_Set( ref BackUp, TargetWorkList[0].condBaseValue_Get( Cond ), fParamList[0] );
					}
					break;

				case eCmd.PLAYER_DAMAGECUT_EFFECT:
					break;

				case eCmd.PLAYER_DAMAGECUT:
					{
						var fParamList = StringListCastToFloat( Command.reelValueList );
						var Cond = BattleCharWork.eCOND.DamageCut;
						int nValidTurn = 1;
						BackUp.Init( nValidTurn, fParamList, Cond );
						fWait = 0.5f;
					}
					break;

				case eCmd.PLAYER_WORK_SAVE:
					// Commits to this step's own targets, so the save must carry the same flag as
					// the step that staged the values.
					WorkBackup_Active( BackUp, TargetWorkList, p_Scene );
					BackUp.Clear();
					break;

				case eCmd.PLAYER_WORK_REEL_SAVE:
					WorkBackup_Reel( BackUp, TargetWorkList );
					BackUp.Clear();
					break;

				case eCmd.PLAYER_REEL_HEAL_EFFECT:
					{
						string FxName = "回復";
						SoundHelper.instance.SePlay( SoundHelper.eNo.se_reel_heal );
						var Pos = new Vector3( 0, -110, 0 );
						var Parent = p_Scene.reelManagerPlayer.transform;
						FxDraw.Create( def.instance.fxTable.table[FxName], Parent, Pos );
					}
					break;

				case eCmd.PLAYER_HEAL:
					{
						var fHealRate = Heal_Exec( Command );
						float HPMax = CommonUI.instance.header.HPMax_Get();
						// The rate is the sum of the reel values, taken as a percent of the
						// header's max HP: "20" with 500 max HP gives 100, added once per target
						// cat.
						var nHeal = Mathf.FloorToInt( fHealRate * 0.01f * HPMax );
						var CatList = FromWorkToBattle_Cat( p_Scene.catCharList, TargetWorkList );
						foreach( var Cat in CatList )
						{
							CommonUI.instance.header.HP_Add( nHeal, Cat, false );
						}
					}
					break;

				case eCmd.PLAYER_SKILL_DIRECTATTACK:
					// 効果値は攻撃力の％
					yield return StartCoroutine( Player_SkillAttackExec( Command, p_Scene, TargetWorkList, Command.skill.Effect_value * 0.01f, null ) );
					// 最後の敵を倒したら、リストの残り（リールの攻撃）は実行しない
					if( p_Scene.Enemy_GetIndexList().Count == 0 )
					{
						// With every enemy down, the index jumps to the last slot so the increment
						// below ends the loop.
						nCmdIndex = m_CmdList.Count - 1;
					}
					break;

				case eCmd.PLAYER_LP_HEAL:
					// 効果値だけSP回復
					yield return StartCoroutine( p_Scene.SP_Update( (int)Command.skill.Effect_value, false, true, FromWorkToBattle_Cat( p_Scene.catCharList, TargetWorkList ) ) );
					break;

				case eCmd.PLAYER_SKILL_REEL_SLOW:
					Reel_Slow( Command.skill, p_Scene.catCharList, true );
					break;

				default:
					break;
			}
			// fWait is not reset here, so a value set by one step also delays the following steps
			// until another case overwrites it.
			yield return new WaitForSeconds( fWait );
			nCmdIndex++;
		}
		p_CallBack();
	}

	/// <summary>
	/// リール演出
	/// </summary>
	public void Player_ReelEffect( string p_FxName, CatBattle p_Cat, ReelManager p_ReelMan, Vector3 p_Pos, bool p_bParentReel = true )
	{
		Transform Parent;
		if( p_bParentReel )
		{
			Parent = p_Cat.reel.transform;
		}
		else
		{
			Parent = p_ReelMan.transform;
		}
		if( def.instance.fxTable.table.ContainsKey( p_FxName ) )
		{
			FxDraw.Create( def.instance.fxTable.table[p_FxName], Parent, p_Pos );
		}
	}

	/// <summary>
	/// プレイヤーが敵からうける演出
	/// </summary>
	public IEnumerator Player_DamageEffect( scn_Battle p_Scene, bool p_bCritical, bool p_bAttack = true )
	{
		var Amount = 0.7f;
		var fTime = 0.7f;

		if( p_bAttack )
		{
			var FxName = string.Empty;
			// 小中大演出
			if(!p_bCritical)
			{
				FxName = "敵攻撃　小中";
				SoundHelper.instance.SePlay( SoundHelper.eNo.se_atk_hit );
			}
			else
			{
				FxName = "敵攻撃　大";
				SoundHelper.instance.SePlay( SoundHelper.eNo.se_atk_critical );
			}
			var Pos = new Vector3( 0, 0, 0 );
			var ParticleI = FxDraw.Create( def.instance.fxTable.table[FxName], p_Scene.catField.transform, Pos ).gameObject;
			if( GameUtils.ParticleResumeTime_Get( ParticleI ) > fTime )
			{
				fTime = GameUtils.ParticleResumeTime_Get( ParticleI );
			}
		}

		iTween.PunchPosition( p_Scene.catField.gameObject, iTween.Hash(
			"x", Amount,
			"islocal", true,
			"time", fTime
			) );
		iTween.PunchPosition( p_Scene.reelPlayerRoot.gameObject, iTween.Hash(
			"x", Amount,
			"islocal", true,
			"time", fTime
			) );
		yield return new WaitForSeconds( fTime );
	}

	/// <summary>
	/// 敵からプレイヤーへのダメージ表示処理
	/// </summary>
	/// <param name="p_Scene"></param>
	/// <param name="p_nDamage"></param>
	/// <returns></returns>
	public IEnumerator Player_DamageExec( scn_Battle p_Scene, bool p_bCritical, int p_nDamage )
	{
		StartCoroutine( Player_DamageEffect( p_Scene, p_bCritical ) );
		//Receive Damage
		CommonUI.instance.header.HP_Add( p_nDamage, p_Scene.catCharList[0], p_Scene.catField.transform );
		//sleep release
		yield return StartCoroutine( CatStateRelease_Sleep( p_Scene ) );
	}

	/// <summary>
	/// プレイヤーが敵に対してする演出
	/// </summary>
	public IEnumerator Enemy_DamageEffect( scn_Battle p_Scene, int p_nEnemyIndex, bool p_bReelAttack, System.Action<float> p_CallBack, float p_fPower = 1f)
	{
		var Amount = 0.7f * p_fPower;
		var fTime = 0.7f;
		// 小中大演出
		var nCriticalCount = p_Scene.reelManagerPlayer.ReelCmd_CountGet( eREELCMD.CRITICAL );
		var FxName = string.Empty;
		if( nCriticalCount == 0 )
		{
			FxName = "ヒット";
			SoundHelper.instance.SePlay( SoundHelper.eNo.se_atk_hit );
		}
		else
		{
			FxName = "クリティカル";
			SoundHelper.instance.SePlay( SoundHelper.eNo.se_atk_critical );
		}
		var Battle = p_Scene.enemyCharList[p_nEnemyIndex];

		iTween.PunchPosition( Battle.draw.enemyButton.gameObject, iTween.Hash(
			"x", Amount,
			"islocal", true,
			"time", fTime
			) );

		if( p_bReelAttack)
		{
			var fIconOffset = Battle.draw.enemyIcon.height / 2;
			var Pos = new Vector3( 0, fIconOffset, 0 );
			var ParticleI = FxDraw.Create(def.instance.fxTable.table[FxName], Battle.draw.enemyButton.transform, Pos ).gameObject;
			if(GameUtils.ParticleResumeTime_Get( ParticleI ) > fTime)
			{
				fTime = GameUtils.ParticleResumeTime_Get( ParticleI );
			}
		}
		if( PlayerInfo.instance.BattleMessageTypeCheck( PlayerInfo.eMessageSpeed.VERYFAST ) )
		{
			fTime = 0;
		}
		p_CallBack( fTime );
		//そのまま演出の終わりを待つと全体攻撃で余分に演出の終わりを待ってしまう
		yield return 0;
	}


	/// <summary>
	/// リストの中身をStringからFloatに変換する
	/// </summary>
	/// <param name="p_StrList"></param>
	/// <returns></returns>
	private List<float> StringListCastToFloat( List<string> p_StrList )
	{
		var FloatList = new List<float>();
		foreach( var Str in p_StrList )
		{
			FloatList.Add( float.Parse( Str ) );
		}
		return FloatList;
	}

	/// <summary>
	/// プレイヤースキル攻撃演出・ダメージ算出など
	/// </summary>
	public IEnumerator Player_SkillAttackExec( Command p_Command, scn_Battle p_Scene, List<BattleCharWork> p_TargetWorkList, float p_fBaseDamage, BattleCharWork p_ExeWork, bool p_bDirect = false )
	{
		if(p_ExeWork != null)
		{
			TADebug.Log(eTAG,string.Format("{0}\tスキル攻撃",p_ExeWork.charInfo.Name));
		}
		int nCount = p_TargetWorkList.Count;
		foreach( var Target in p_TargetWorkList )
		{
			StartCoroutine( Player_SkillAttackExec( p_Command, p_Scene, Target, p_fBaseDamage, p_ExeWork, () => nCount--, p_bDirect ) );
		}
		while( nCount != 0 )
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Computes damage as p_fDamage × player attack − target guard, at least 1, so 1.5 × 120 − 30
	/// gives 150; direct mode uses p_fDamage unchanged. Before tutorial t002 is complete, damage is
	/// capped at max HP − 1 so the target survives. A target with reflect or drain takes no damage
	/// here; its own response runs instead.
	/// </summary>
	public IEnumerator Player_SkillAttackExec( Command p_Command, scn_Battle p_Scene, BattleCharWork p_Target, float p_fDamage, BattleCharWork p_ExeWork, System.Action p_CallBack, bool p_bDirect = false )
	{
		if(p_ExeWork != null)
		{
			TADebug.Log( eTAG, string.Format( "{0}\tスキル攻撃", p_ExeWork.charInfo.Name ) );
		}
		TADebug.Log(eTAG, string.Format("{0}のダメージ算出",p_Target.charInfo.Name));
		float Damage = 0;
		if(!p_bDirect)
		{
			Damage = p_fDamage * p_Scene.playerWork.attack;
			Damage -= p_Target.guard;
			TADebug.Log(eTAG,string.Format("防御力を引いたダメージ：{0}\t防御力：{1}",Mathf.FloorToInt(Damage),p_Target.guard));
			if(Damage < 1)
			{
				Damage = 1;
			}
			if( !TutoHelper.instance.isCompleted( TutoHelper.eTuto.t002 ) && Damage >= p_Target.hpMax )
			{
				Damage = p_Target.hpMax - 1;
			}
		}
		else
		{
			Damage = p_fDamage;
		}
		var fWait = 0f;
		var bIsDrain = false;
		var Battle = FromWorkToBattle_Enemy( p_Scene.enemyCharList, p_Target );
		if( !p_Target.isAttackReflect && !p_Target.isDrain )
		{
			StartCoroutine( Enemy_DamageEffect( p_Scene, p_Target.workIndex, false, fAnimTime => fWait = fAnimTime ) );
			yield return StartCoroutine( Battle.DamageExec( Damage ) );

			foreach( var Index in p_Command.nExecIndexList )
			{
				var nIndex = Index - p_Scene.nCatWorkStart;
				var Cat = p_Scene.catCharList[nIndex];
				if( Cat.work.isDrainAttack )
				{
					yield return new WaitForSeconds(0.5f);
					SoundHelper.instance.SePlay( SoundHelper.eNo.se_reel_heal );
					// Drain attack heals the acting cat by Damage × Effect_value2 / 100: 150 at 20
					// heals 30.
					var Heal = Damage * ( p_Command.skill.Effect_value2 * 0.01f );
					CommonUI.instance.header.HP_Add( Mathf.FloorToInt( Heal ), Cat );
					var Effect = FxDraw.Create( def.instance.fxTable.table["ドレイン攻撃"], Cat.draw.catIcon.transform, Vector3.zero ).gameObject;
					if( fWait < GameUtils.ParticleResumeTime_Get( Effect ) )
					{
						fWait = GameUtils.ParticleResumeTime_Get( Effect );
					}
					Cat.work.CondActive_Init( BattleCharWork.eCOND.DrainAttack );
					bIsDrain = true;
				}
			}
		}

		if( bIsDrain )
		{
			SoundHelper.instance.SePlay( SoundHelper.eNo.se_atk_drain );
		}
		if(!PlayerInfo.instance.BattleMessageTypeCheck( PlayerInfo.eMessageSpeed.VERYFAST ))
		{
			yield return new WaitForSeconds( fWait );
		}
		if( p_Target.isDrain && p_Target.isEffectSkill )
		{
			yield return StartCoroutine( MonsterHPDrain_Exec( Battle, p_Scene, Damage ) );
		}
		if( p_Target.isAttackReflect && p_Target.isEffectSkill )
		{
			yield return StartCoroutine( MonsterAttackReflect_Exec( Battle, p_Scene, Damage ) );
		}
		// A hit wakes a sleeping enemy.
		if( Battle.work.isSleep )
		{
			yield return StartCoroutine( Battle.StateRelease( p_Scene, true, BattleCharWork.eCOND.Sleep ) );
		}
		p_CallBack();
	}

	/// <summary>
	/// プレイヤーのHPドレイン
	/// </summary>
	/// <param name="p_Scene"></param>
	/// <param name="p_ExeCatList"></param>
	/// <param name="p_Enemy"></param>
	/// <returns></returns>
	public IEnumerator PlayerHPDrain_Exec( scn_Battle p_Scene, List<CatBattle> p_ExeCatList, EnemyBattle p_Enemy )
	{
		var Cond = BattleCharWork.eCOND.Drain;
		var fWait = 0f;
		var Names = string.Empty;
		foreach( var Cat in p_ExeCatList )
		{
			Names = Names + Cat.work.charInfo.DispName + "、";
		}
		Names = Names.Remove( Names.Length - 1, 1 );
		var Text = string.Format( Localization.Get( "drainattack" ), Names );
		var Message = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.LOW, Text, BattleMessage.eWinSize.L, Color.white );
		yield return StartCoroutine( BattleMessage.instance.LabelUpdate( Message ) );
		foreach( var Cat in p_ExeCatList )
		{
			var Effect = FxDraw.Create( def.instance.fxTable.table["攻撃吸収"], Cat.draw.catIcon.transform, Vector3.zero ).gameObject;
			fWait = GameUtils.ParticleResumeTime_Get( Effect );
			var Rate = Cat.work.condActiveValue_Get( Cond );
			var nHeal = Mathf.FloorToInt( p_Enemy.work.attack * ( Rate * 0.01f ) );
			if( nHeal < 1 )
			{
				nHeal = 1;
			}
			CommonUI.instance.header.HP_Add( nHeal, Cat );
			Cat.work.CondActive_Init( Cond );
		}
	}

	/// <summary>
	/// プレイヤーの攻撃反射ダメージ
	/// </summary>
	/// <param name="p_Scene"></param>
	/// <param name="p_ExeCat"></param>
	/// <param name="p_Enemy"></param>
	/// <returns></returns>
	public IEnumerator PlayerAttackReflect_Exec( scn_Battle p_Scene, CatBattle p_ExeCat, EnemyBattle p_Enemy )
	{
		SoundHelper.instance.SePlay( SoundHelper.eNo.se_atk_ref );
		var Cond = BattleCharWork.eCOND.AttackRef;
		var fWait = 0f;
		var Effect = FxDraw.Create( def.instance.fxTable.table["反射攻撃"], p_ExeCat.draw.catIcon.transform, Vector3.zero ).gameObject;
		fWait = GameUtils.ParticleResumeTime_Get( Effect );
		yield return new WaitForSeconds( fWait / 2 );
		var nRemainCount = (int)p_ExeCat.work.condActiveValue_Get( Cond );
		p_ExeCat.work.condActiveValue_Set( Cond, nRemainCount - 1 );

		var MessageData = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.LOW, string.Empty, BattleMessage.eWinSize.L, Color.white );
		yield return StartCoroutine( p_ExeCat.BattleMessage_StateSkill( MessageData, Cond, p_Scene.nCatWorkStart, false, 0 ) );
		yield return StartCoroutine( Enemy_DamageEffect( p_Scene, p_Enemy.work.workIndex, true, fAnimTime => fWait = fAnimTime ) );
		yield return new WaitForSeconds( fWait );

		if( !p_ExeCat.work.isAttackReflect )
		{
			yield return StartCoroutine( p_ExeCat.BattleMessage_StateSkill( MessageData, Cond, p_Scene.nCatWorkStart, true, 0 ) );
		}
		var bBreak = false;
		yield return StartCoroutine( Monster_ToAttackedSkill( p_Scene, p_Enemy, p_Enemy.work.attack, p_bBreak => bBreak = p_bBreak, true ) );
		if( bBreak )
		{
			yield break;
		}
		yield return StartCoroutine( p_Enemy.DamageExec( p_Enemy.work.attack ) );
	}

	/// <summary>
	/// プレイヤーの踏ん張り処理
	/// </summary>
	public bool Player_HunbariCheck( BattleCharWork p_ExeWork, float p_fDamage )
	{
		var Cond = BattleCharWork.eCOND.Hunbari;
		var Rate = (int)p_ExeWork.condActiveValue_Get( Cond ) + (int)p_ExeWork.CondPassiveValue_Get( Cond );
		var nLp = CommonUI.instance.header.HP_Get();
		var nRateLp = CommonUI.instance.header.HP_RemainRate();
		if( nLp < p_fDamage && nRateLp >= Rate )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// On success, deals HP − 1 so the player is left at 1, shows the message and particle, and
	/// calls back with true. On failure the callback is not called, so the caller's flag keeps its
	/// value.
	/// </summary>
	public IEnumerator PlayerHunbari_Exec( scn_Battle p_Scene, BattleCharWork p_ExeWork, float p_fDamage, System.Action<bool> p_CallBack )
	{
		var Cond = BattleCharWork.eCOND.Hunbari;
		if( Player_HunbariCheck( p_ExeWork, p_fDamage ) )
		{
			p_fDamage = CommonUI.instance.header.HP_Get() - 1;
			yield return StartCoroutine( Player_DamageExec( p_Scene, false, (int)-p_fDamage ) );
			var fWait = 0f;
			var Cat = FromWorkToBattle_Cat( p_Scene.catCharList, p_ExeWork );
			var MessageData = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.LOW, string.Empty, BattleMessage.eWinSize.L, Color.white );
			yield return StartCoroutine( Cat.BattleMessage_StateSkill( MessageData, Cond, p_Scene.nCatWorkStart, false, 0 ) );
			var Pos = new Vector3( 0, -50, 0 );
			var Effect = PlayerEffect_Exec( "ふんばり", p_ExeWork.workIndex, p_Scene, Pos, fAniTime =>
										{
											if( fAniTime > fWait )
											{
												fWait = fAniTime;
											}
										} );
			yield return new WaitForSeconds( fWait - 0.5f );
			GameObject.Destroy( Effect );
			p_CallBack( true );
		}
	}

	/// <summary>
	/// 敵のHPドレインダメージ
	/// </summary>
	/// <param name="p_Scene"></param>
	/// <returns></returns>
	public IEnumerator MonsterHPDrain_Exec( EnemyBattle p_Enemy, scn_Battle p_Scene, float p_fDamage )
	{
		var Cond = BattleCharWork.eCOND.Drain;
		var Pos = new Vector3( 0, 100, 0 );
		var Parent = p_Enemy.draw.enemyIcon.transform;
		var Effect = FxDraw.Create( def.instance.fxTable.table["攻撃吸収"], Parent, Pos ).gameObject;
		var fWait = GameUtils.ParticleResumeTime_Get( Effect );
		var Rate = p_Enemy.work.condActiveValue_Get( Cond );
		var Heal = p_fDamage * ( Rate * 0.01f );
		if( Heal < 0 )
		{
			Heal *= -1;
		}
		yield return new WaitForSeconds( fWait / 2 );
		var MessageData = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.LOW, string.Empty, BattleMessage.eWinSize.L, Color.white );
		yield return StartCoroutine( p_Enemy.BattleMessage_StateSkill( MessageData, Cond, p_Scene.nCatWorkStart, false, 0 ) );
		yield return StartCoroutine( p_Enemy.HealExec( Heal ) );
		p_Enemy.work.CondActive_Init( Cond );
	}

	/// <summary>
	/// 敵の攻撃反射ダメージ
	/// </summary>
	/// <param name="p_Scene"></param>
	/// <returns></returns>
	public IEnumerator MonsterAttackReflect_Exec( EnemyBattle p_Enemy, scn_Battle p_Scene, float p_fDamage )
	{
		var Cond = BattleCharWork.eCOND.AttackRef;
		var Pos = new Vector3( 0, 100, 0 );
		var Parent = p_Enemy.draw.enemyIcon.transform;
		var Effect = FxDraw.Create( def.instance.fxTable.table["反射攻撃"], Parent, Pos ).gameObject;
		var fWait = GameUtils.ParticleResumeTime_Get( Effect );
		var nRemainCount = (int)p_Enemy.work.condActiveValue_Get( Cond );
		p_Enemy.work.condActiveValue_Set( Cond, nRemainCount - 1 );
		SoundHelper.instance.SePlay( SoundHelper.eNo.se_atk_ref );
		yield return new WaitForSeconds( fWait / 2 );
		if( !p_Enemy.work.isAttackReflect )
		{
			var MessageData = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.LOW, string.Empty, BattleMessage.eWinSize.L, Color.white );
			yield return StartCoroutine( p_Enemy.BattleMessage_StateSkill( MessageData, Cond, p_Scene.nCatWorkStart, true, 0 ) );
		}
		var Damage = (int)-p_fDamage;
		yield return StartCoroutine( Player_DamageExec( p_Scene, false, Damage ) );
		yield return new WaitForSeconds( 0.5f );
	}

	/// <summary>
	/// 敵の踏ん張り処理
	/// </summary>
	public IEnumerator MonsterHunbari_Exec( EnemyBattle p_Enemy, scn_Battle p_Scene, float p_fDamage )
	{
		p_fDamage = p_Enemy.work.hp - 1;
		var MessageData = BattleMessage.MessageData.Create( BattleMessage.eViewLevel.LOW, string.Empty, BattleMessage.eWinSize.L, Color.white );
		yield return StartCoroutine( p_Enemy.BattleMessage_StateSkill( MessageData, BattleCharWork.eCOND.Hunbari, p_Scene.nCatWorkStart, false, 0 ) );
		var Enemy = p_Scene.enemyCharList[p_Enemy.work.workIndex];
		yield return StartCoroutine( Enemy.DamageExec( p_fDamage ) );
	}

	/// <summary>
	/// プレイヤー通常攻撃ダメージ算出
	/// </summary>
	/// <param name="p_Command"></param>
	/// <param name="p_Scene"></param>
	/// <param name="p_TargetWorkList"></param>
	/// <returns></returns>
	private IEnumerator Player_AttackExec( Command p_Command, scn_Battle p_Scene, List<BattleCharWork> p_TargetWorkList )
	{
		bool bParam = false;
		foreach( var Param in p_Command.reelValueList )
		{
			if( Param != "0" )
			{
				bParam = true;
			}
		}
		if( !bParam )
		{
			p_TargetWorkList.Clear();
			var Target = p_Scene.targetEnemy;
			p_TargetWorkList.Add( Target.work );
		}

		var EnemyList = FromWorkToBattle_Enemy( p_Scene.enemyCharList, p_TargetWorkList );
		float Damage = 0;

		foreach( var Enemy in EnemyList )
		{
			Damage = BaseDamagePlayer_Exec( p_Scene, p_Command, Enemy.work );
			bool IsContinue = false;
			yield return StartCoroutine( Monster_ToAttackedSkill( p_Scene, Enemy, Damage, p_IsContinue => IsContinue = p_IsContinue ) );
			if( IsContinue )
			{
				continue;
			}
			yield return StartCoroutine( Enemy.DamageExec( Damage ) );
			if( Enemy.work.isSleep && Enemy.isLive )
			{
				yield return StartCoroutine( Enemy.StateRelease( p_Scene, true, BattleCharWork.eCOND.Sleep ) );
			}
		}
	}

	/// <summary>
	/// Runs the enemy's drain response and then its reflect response; both can run for one hit.
	/// Reflect is skipped when p_bAtkRef is true. The callback gets true if either ran, meaning the
	/// normal hit should be skipped.
	/// </summary>
	public IEnumerator Monster_ToAttackedSkill( scn_Battle p_Scene, EnemyBattle a_Enemy, float p_fDamage, System.Action<bool> p_CallBack, bool p_bAtkRef = false )
	{
		bool bContinue = false;
		if( a_Enemy.work.isDrain && a_Enemy.work.isEffectSkill )
		{
			yield return StartCoroutine( MonsterHPDrain_Exec( a_Enemy, p_Scene, p_fDamage ) );
			bContinue = true;
		}
		if( a_Enemy.work.isAttackReflect && a_Enemy.work.isEffectSkill && !p_bAtkRef )
		{
			yield return StartCoroutine( MonsterAttackReflect_Exec( a_Enemy, p_Scene, p_fDamage ) );
			bContinue = true;
		}
		p_CallBack( bContinue );
	}
	/// <summary>
	/// 敵通常攻撃ダメージ算出
	/// </summary>
	/// <param name="p_Command"></param>
	/// <param name="p_Scene"></param>
	/// <param name="p_TargetWorkList"></param>
	/// <param name="p_nIndex"></param>
	/// <returns></returns>
	private IEnumerator Enemy_AttackExec( Command p_Command, scn_Battle p_Scene, List<BattleCharWork> p_TargetWorkList, int p_nIndex )
	{
		var nDamage_All = 0;
		var nDamageList = new List<int>();
		var ExeWork = p_Scene.joinCharList[p_nIndex].work;
		var TargetEnemy = FromWorkToBattle_Enemy( p_Scene.enemyCharList, ExeWork );
		p_TargetWorkList.Clear();
		p_TargetWorkList = p_Scene.catWorkList;

		var AtkRefCatList = new List<CatBattle>();
		var DrainCatList = new List<CatBattle>();
		CatBattle HunbariCat = null;
		var CatList = FromWorkToBattle_Cat( p_Scene.catCharList, p_TargetWorkList );

		nDamageList = EnemyDamage_Culc( p_Scene.playerWork, ExeWork, p_TargetWorkList );
		foreach( var Cat in CatList )
		{
			if( Cat.work.isAttackReflect )
			{
				AtkRefCatList.Add( Cat );
			}
			if( Cat.work.isDrain )
			{
				DrainCatList.Add( Cat );
			}
			if( Cat.work.isFunbari )
			{
				var Cond = BattleCharWork.eCOND.Hunbari;
				// Among Hunbari cats, the one with the lowest combined active and passive value is
				// chosen.
				if( HunbariCat == null || Cat.work.condActiveValue_Get( Cond ) + Cat.work.CondPassiveValue_Get( Cond ) < HunbariCat.work.condActiveValue_Get( Cond ) + HunbariCat.work.CondPassiveValue_Get( Cond ) )
				{
					HunbariCat = Cat;
				}
			}
		}
		foreach( var nDamage in nDamageList )
		{
			nDamage_All += nDamage;
		}
		// The first total is at least 1, so the Hunbari check sees a real hit.
		if( nDamage_All < 1 )
		{
			nDamage_All = 1;
		}
		bool bHunbari = false;
		if( HunbariCat != null )
		{
			yield return StartCoroutine( PlayerHunbari_Exec( p_Scene, HunbariCat.work, nDamage_All, p_bHunbari => bHunbari = p_bHunbari ) );
		}

		if( AtkRefCatList.Count > 0 )
		{
			foreach( var Cat in AtkRefCatList )
			{
				yield return StartCoroutine( PlayerAttackReflect_Exec( p_Scene, Cat, TargetEnemy ) );
				// The damage list is indexed by workIndex, which assumes it matches the cat's
				// position in catWorkList.
				nDamageList[Cat.work.workIndex] = 0;
			}
			yield return new WaitForSeconds( 0.5f );
		}
		if( DrainCatList.Count > 0 )
		{
			yield return StartCoroutine( PlayerHPDrain_Exec( p_Scene, DrainCatList, TargetEnemy ) );

			foreach( var Cat in DrainCatList )
			{
				nDamageList[Cat.work.workIndex] = 0;
			}
			yield return new WaitForSeconds( 0.5f );
		}
		nDamage_All = 0;
		foreach( var nDamage in nDamageList )
		{
			nDamage_All += nDamage;
		}
		//ダメージ処理の演出が終わったら→ダメージ画像を表示させる
		if( nDamageList.Count > 0 )
		{
			// When Hunbari fired, its own damage already left the player at 1 HP, so the total is
			// not applied again.
			if( !bHunbari )
			{
				StartCoroutine( Player_DamageExec( p_Scene, false, -nDamage_All ) );
				if( !PlayerInfo.instance.BattleMessageTypeCheck( PlayerInfo.eMessageSpeed.VERYFAST ) )
				{
					yield return new WaitForSeconds( 0.5f );
				}
			}
			yield return StartCoroutine( CatDamageAnim_Exec( CatList, nDamageList ) );

			if( ExeWork.isDrainAttack )
			{
				var Pos = new Vector3( 0, 100, 0 );
				var Parent = TargetEnemy.draw.enemyIcon.transform;
				yield return StartCoroutine( MonsterEffect_Exec( "ドレイン攻撃", Parent, Pos, true ) );
				var Rate = ExeWork.condActiveValue_Get( BattleCharWork.eCOND.DrainAttack );
				// A drain-attacking enemy heals by total damage × rate / 100.
				var Drain = nDamage_All * ( Rate * 0.01f );
				StartCoroutine( TargetEnemy.HealExec( Drain ) );
			}
		}
	}

	/// <summary>
	/// 敵の通常攻撃ダメージ算出(追加済み防御力含め)
	/// </summary>
	/// <param name="p_PlayerWork"></param>
	/// <param name="p_EnemyWork"></param>
	/// <param name="p_CatWorkList"></param>
	/// <returns></returns>
	public List<int> EnemyDamage_Culc( BattleCharWork p_PlayerWork, BattleCharWork p_EnemyWork, List<BattleCharWork> p_CatWorkList )
	{
		var DamageList = new List<int>();
		foreach( var Work in p_CatWorkList )
		{
			var AttrRate = p_EnemyWork.AttrRate_Get( Work.charInfo.Attr ) - 100;
			var SA = Mathf.Floor( p_EnemyWork.condBaseValue_Get( BattleCharWork.eCOND.AttackUp )
										* ( AttrRate * 0.01f ) );
			p_EnemyWork.condAffinityValue_Set( BattleCharWork.eCOND.AttackUp, SA );
			//変化値加算とダメージ計算

			int Damage = (int)p_EnemyWork.attack - CatBaseGuard_Culc( p_PlayerWork, Work );
			int AttackTimes = p_EnemyWork.charInfo.AttackTimes == 0 ? 1 : p_EnemyWork.charInfo.AttackTimes;
			Damage *= AttackTimes;
			if( Damage < 1 )
			{
				Damage = 1;
			}
			DamageList.Add( Damage );
		}
		return DamageList;
	}

	/// <summary>
	/// The combo factor is the bonus percent over 100, never below 1: 150 gives 1.5 and 50 gives 1.
	/// The guard itself comes from GameInfo.CatGuard_Culc.
	/// </summary>
	public int CatBaseGuard_Culc( BattleCharWork p_PlayerWork, BattleCharWork p_CatWork )
	{
		float fParam = p_CatWork.guard;
		if( fParam < 0 )
		{
			fParam = 0;
		}

		var Cond = BattleCharWork.eCOND.GuardUp;
		float fCombo = p_CatWork.reelComboBonus[(int)Cond] * 0.01f;
		if( fCombo < 1f )
		{
			fCombo = 1;
		}
		var Guard = GameInfo.instance.CatGuard_Culc( p_PlayerWork.guard, p_CatWork.guard, fCombo );
		TADebug.Log( eTAG, p_CatWork.charInfo.DispName + "　防御力：" + Guard );
		return Guard;
	}

	/// <summary>
	/// 猫のダメージ攻撃
	/// </summary>
	public float BaseDamagePlayer_Exec( scn_Battle p_Scene, Command p_Command, BattleCharWork p_EnemyWork )
	{
		var Damage = 0;

		var CatList = FromWorkToBattle_Cat( p_Scene.catCharList, p_Scene.catWorkList );

		foreach( var Cat in CatList )
		{
			if( !Cat.isAction )
			{
				continue;
			}
			int CatAttack = 0;
			CatAttack = CatBaseAttack_Culc( p_Scene.playerWork, Cat.work, p_EnemyWork, p_Scene.reelManagerPlayer );
			Damage += CatBaseDamage_Culc( CatAttack, p_EnemyWork );
		}
		if( Damage < 1 )
		{
			Damage = 1;
		}
		if( !TutoHelper.instance.isCompleted( TutoHelper.eTuto.t002 ) && Damage >= p_EnemyWork.hpMax )
		{
			Damage = p_EnemyWork.hpMax - 1;
		}

		return Damage;
	}

	/// <summary>
	/// Sets the cat's AttackUp affinity to the attribute rate − 100, then builds a multiplier of
	/// (sum of attack-up reel values + 100) / 100, so values 20 and 30 give 1.5. The combo factor
	/// works as in CatBaseGuard_Culc, and the final number comes from GameInfo.CatAttack_Culc.
	/// </summary>
	public int CatBaseAttack_Culc( BattleCharWork p_PlayerWork, BattleCharWork p_CatWork, BattleCharWork p_EnemyWork, ReelManager p_ReelManagerPlayer )
	{
		var AttrRate = p_CatWork.AttrRate_Get( p_EnemyWork.charInfo.Attr ) - 100;
		p_CatWork.condAffinityValue_Set( BattleCharWork.eCOND.AttackUp, AttrRate );
		float Param = 0;
		for( int i = 0; i < p_ReelManagerPlayer.reelNum; i++ )
		{
			var Reel = p_ReelManagerPlayer.Reel_Get( i );
			if( Reel.StopCell.ReelCmdCheck( eREELCMD.ATTACK_UP ) )
			{
				Param += Reel.ReelValue_StopCell;
			}
		}
		Param = ( Param + 100 ) / 100;
		var Cond = BattleCharWork.eCOND.AttackUp;
		float fCombo = p_CatWork.reelComboBonus[(int)Cond] * 0.01f;
		if( fCombo < 1f ) { fCombo = 1; }
		int Attack = GameInfo.instance.CatAttack_Culc( p_PlayerWork.attack, p_CatWork.attack, Param, fCombo );
		TADebug.Log( eTAG, p_CatWork.charInfo.DispName + "　攻撃力：" + Attack );
		return Attack;
	}

	/// <summary>
	/// 猫の攻撃による与ダメージ
	/// </summary>
	/// <returns></returns>
	public int CatBaseDamage_Culc( int p_nCatAttack, BattleCharWork p_EnemyWork )
	{
		//ダメージ処理
		var Damage = p_nCatAttack - (int)p_EnemyWork.guard;
		if( Damage < 1 )
		{
			Damage = 1;
		}
		return Damage;
	}

	/// <summary>
	/// バフバックアップ(アクティブスキル)
	/// </summary>
	public void WorkBackup_Active( BackUpData p_BackUp, List<BattleCharWork> p_TargetWorkList, scn_Battle p_Scene )
	{
		for( int i = 0; i < p_TargetWorkList.Count; i++ )
		{
			var Work = p_TargetWorkList[i];
			if( p_BackUp.fParamList_Main != null && p_BackUp.fParamList_Main.Count != 0 )
			{
				Work.CondActiveValue_Set( p_BackUp, p_BackUp.Cond_Main, p_BackUp.fParamList_Main[i] );
				ConditionIcon_Set( Work, p_BackUp.Cond_Main, p_Scene );
				TADebug.Log( eTAG, string.Format( "バックアップ\tメイン効果：{0}　cond:{1}　value:{2}", Work.charInfo.Name, Work.condName_Get( p_BackUp.Cond_Main ), p_BackUp.fParamList_Main[i] ) );
			}
			if( p_BackUp.fParamList_Sub != null && p_BackUp.fParamList_Sub.Count != 0 )
			{
				Work.CondActiveValue_Set( p_BackUp, p_BackUp.Cond_Sub, p_BackUp.fParamList_Sub[i] );
				ConditionIcon_Set(Work, p_BackUp.Cond_Sub, p_Scene);
				TADebug.Log( eTAG, "バックアップ\tサブ効果：" + Work.charInfo.Name + "\t\tcond:" + Work.condName_Get( p_BackUp.Cond_Sub ) );
			}
		}
	}

	/// <summary>
	/// バフバックアップ(パッシブスキル)
	/// </summary>
	public void WorkBackup_Passive( BackUpData p_BackUp, List<BattleCharWork> p_TargetWorkList )
	{
		for( int i = 0; i < p_TargetWorkList.Count; i++ )
		{
			var Work = p_TargetWorkList[i];
			if( p_BackUp.fParamList_Main != null && p_BackUp.fParamList_Main.Count != 0 )
			{
				Work.CondPassiveValue_Set( p_BackUp, p_BackUp.Cond_Main, p_BackUp.fParamList_Main[i] );
				TADebug.Log( eTAG, "バックアップ\tメイン効果：" + Work.charInfo.Name + "\t\tcond:" + Work.condName_Get( p_BackUp.Cond_Main ) + "\tParam:" + p_BackUp.fParamList_Main[i] );
			}
			if( p_BackUp.fParamList_Sub != null && p_BackUp.fParamList_Sub.Count != 0 )
			{
				Work.CondPassiveValue_Set( p_BackUp, p_BackUp.Cond_Sub, p_BackUp.fParamList_Sub[i] );
				TADebug.Log( eTAG, "バックアップ\tサブ効果：" + Work.charInfo.Name + "\t\tcond:" + Work.condName_Get( p_BackUp.Cond_Sub ) );
			}
		}
	}

	/// <summary>
	/// バフバックアップ(アイテムスキル)
	/// </summary>
	public void WorkBackup_Item( BackUpData p_BackUp, List<BattleCharWork> p_TargetWorkList, scn_Battle p_Scene )
	{
		for( int i = 0; i < p_TargetWorkList.Count; i++ )
		{
			var Work = p_TargetWorkList[i];
			if( p_BackUp.fParamList_Main != null && p_BackUp.fParamList_Main.Count != 0 )
			{
				Work.CondItemValue_Set( p_BackUp, p_BackUp.Cond_Main, p_BackUp.fParamList_Main[i] );
				var Cat = p_Scene.catCharList[Work.workIndex];
				Cat.draw.ConditionIcon_Set( Cat, p_BackUp.Cond_Main );
				ConditionIcon_Set( Work, p_BackUp.Cond_Main, p_Scene );
				TADebug.Log( eTAG, "バックアップ\tメイン効果：" + Work.charInfo.Name + "\t\tcond:" + Work.condName_Get( p_BackUp.Cond_Main ) );
			}
			if( p_BackUp.fParamList_Sub != null && p_BackUp.fParamList_Sub.Count != 0 )
			{
				Work.CondItemValue_Set( p_BackUp, p_BackUp.Cond_Sub, p_BackUp.fParamList_Sub[i] );
				var Cat = p_Scene.catCharList[Work.workIndex];
				Cat.draw.ConditionIcon_Set( Cat, p_BackUp.Cond_Sub );
				ConditionIcon_Set( Work, p_BackUp.Cond_Main, p_Scene );
				TADebug.Log( eTAG, "バックアップ\tサブ効果：" + Work.charInfo.Name + "\t\tcond:" + Work.condName_Get( p_BackUp.Cond_Sub ) );
			}
		}
	}

	/// <summary>
	/// Writes into the reel slot; only the BackUpData's values and conditions are passed on, not
	/// the object itself.
	/// </summary>
	public void WorkBackup_Reel( BackUpData p_BackUp, List<BattleCharWork> p_TargetWorkList )
	{
		for( int i = 0; i < p_TargetWorkList.Count; i++ )
		{
			var Work = p_TargetWorkList[i];
			if( p_BackUp.fParamList_Main != null && p_BackUp.fParamList_Main.Count != 0 )
			{
				Work.CondReelValue_Set( p_BackUp.Cond_Main, p_BackUp.fParamList_Main[i] );
				TADebug.Log( eTAG, "バックアップ\tメイン効果：" + Work.charInfo.Name + "\t\tcond:" + Work.condName_Get( p_BackUp.Cond_Main ) );
			}
			if( p_BackUp.fParamList_Sub != null && p_BackUp.fParamList_Sub.Count != 0 )
			{
				Work.CondReelValue_Set( p_BackUp.Cond_Sub, p_BackUp.fParamList_Sub[i] );
				TADebug.Log( eTAG, "バックアップ\tサブ効果：" + Work.charInfo.Name + "\t\tcond:" + Work.condName_Get( p_BackUp.Cond_Sub ) );
			}
		}
	}

	/// <summary>
	/// リール値から回復率を算出
	/// </summary>
	/// <param name="p_Command"></param>
	/// <returns></returns>
	public float Heal_Exec( Command p_Command )
	{
		var Heal = 0f;
		foreach( var Param in p_Command.reelValueList )
		{
			Heal += float.Parse( Param );
		}
		return Heal;
	}

	/// <summary>
	/// Join indices below nCatWorkStart belong to enemies and the rest to cats; the matching
	/// object's draw updates the icon.
	/// </summary>
	public void ConditionIcon_Set( BattleCharWork p_Target, BattleCharWork.eCOND p_Cond, scn_Battle p_Scene )
	{
		if( p_Target.joinWorkIndex < p_Scene.nCatWorkStart )
		{
			var Enemy = FromWorkToBattle_Enemy( p_Scene.enemyCharList, p_Target );
			Enemy.draw.ConditionIcon_Set( Enemy, p_Cond );
		}
		else if(p_Target.joinWorkIndex >= p_Scene.nCatWorkStart )
		{
			var Cat = FromWorkToBattle_Cat( p_Scene.catCharList, p_Target );
			Cat.draw.ConditionIcon_Set( Cat, p_Cond );
		}
	}
}
