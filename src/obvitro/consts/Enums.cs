// シートの列挙値。値は TimeDraw.cs の eX_table.table の行番号 (enumIndexGet の戻り値)
namespace obvitro.consts {
	public enum eATTR { NONE, SEXY, BEAUTY, INTELI, COOL, PRETY, ANIMAL, MU }
	/// <summary>
	/// Members after an assigned value count up from it, so SP_MAX_UP is 39, COST_UP 40 and
	/// REEL_SLOW 41.
	/// </summary>
	public enum eEFFECT { NONE, COIN = 12, SP_HEAL = 38, SP_MAX_UP, COST_UP, REEL_SLOW }
	public enum eITEMTYPE { CONSUME = 1, WEAPON, ARMER, ACCS, ATOM_LV, ATOM_EVO, DIA, COIN, GACHA, GACHA_R, GACHA_S, VOTE, KEY, MENU_CONSUME }
	/// <summary>
	/// COIN is 4, so ATTACK_UP is 5; SPECIAL starts again at 7, which makes CRITICAL 8, COIN_BOX 9,
	/// GUARD_ULTRA 10 and ENEMY_SKILL 11.
	/// </summary>
	public enum eREELCMD { NONE, ATTACK, GUARD, COIN = 4, ATTACK_UP, SPECIAL = 7, CRITICAL, COIN_BOX, GUARD_ULTRA, ENEMY_SKILL }
	public enum eAIAct { NONE, ATTACK, CRITICAL, GUARD, SKILL, AWAY, PGUARD, MAIN_SKILL, REEL_COIN, REEL_HEAL, REEL_SPECIAL = 12, ATTACK_UP }
	public enum eAICat { NONE, ME, P_PARTY, E_PARTY, ATTACKER, HEALER, SUPPORTER, BOSS, CAT }
	public enum eAICond {
		NONE, J_HP_LESS, J_HP_GREATER, C_TURN_LESS, C_TURN, C_TURN_GREATER, C_FLAGA, C_FLAGB, C_FLAGC, C_FLAGD,
		S_POISON, S_SLEEP, S_STONE, S_SOME = 14, P_ATTACK, P_GUARD, P_PERFECTGUARD = 18, P_CHOUHATSU, P_TAME, P_SOME, J_POWUPNUM
	}
	/// <summary>
	/// This enum has no members, so it has no named values, but a cast or default(eAIType) still
	/// holds any int, 0 by default.
	/// </summary>
	public enum eAIType { }
	public enum eAIWork { NONE, CLEAR, PLUS1, MINUS1, PLUS_ONE, MINUS_ZERO, SUICIDE }
	public enum eUNIT { }
	public enum eUSERANGE { }
	public enum eFILTER { }
	public enum eGROWTYPE { }
	public enum eDIFFICALTY { DIFFICULT = 1, VERY_DIFFICULT, NORMAL_GENERAL }
	public enum eITEMSTTYPE { VALUE = 1, TURN }
}

// ユーザー登録後にすること (NMyInfo に保存)
public enum eRegistTodo { None, Play }
