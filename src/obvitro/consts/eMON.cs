/*
 * Names the 47 column positions of one row layout. Positions 0 to 46 match eCAT's, except that 4
 * is MEMO rather than ABOUT and 21 to 23 use the REVICE spelling. MAX, 47, stops where eCAT goes
 * on with DUMMY_3 and its text columns.
 */
namespace obvitro.consts {
    public class eMON {
        public const int ID = 0;
        public const int LABEL = 1;
        public const int NAME = 2;
        public const int DISPNAME = 3;
        public const int MEMO = 4;
        public const int ETC = 5;
        public const int FILENAME = 6;
        public const int ICON_FILENAME = 7;
        public const int ORIGINAL_DATA_PATH = 8;
        public const int SCR_SCALE = 9;
        public const int ATTR = 10;
        public const int CAT = 11;
        public const int COST = 12;
        public const int SP = 13;
        public const int SELL_PRICE = 14;
        /// <summary>
        /// DUMMY_0 and DUMMY_1 keep positions 15 and 16, so BASE_LEVEL stays at 17.
        /// </summary>
        public const int DUMMY_0 = 15;
        public const int DUMMY_1 = 16;
        public const int BASE_LEVEL = 17;
        public const int LIMIT_LEVEL = 18;
        public const int GROW_TYPE = 19;
        public const int GROW_REV = 20;
        public const int HP_REVICE = 21;
        public const int ATTACK_REVICE = 22;
        public const int GUARD_REVICE = 23;
        public const int COIN_REVICE = 24;
        public const int EXP_REV = 25;
        public const int TURN = 26;
        public const int AGILITY = 27;
        public const int DUMMY_2 = 28;
        public const int MAIN_SKILL = 29;
        public const int MAIN_AI = 30;
        /// <summary>
        /// REELSET_n is 31 + 2n and RAIR_n is 32 + 2n, the same pairing as in eCAT.
        /// </summary>
        public const int REELSET_0 = 31;
        public const int RAIR_0 = 32;
        public const int REELSET_1 = 33;
        public const int RAIR_1 = 34;
        public const int REELSET_2 = 35;
        public const int RAIR_2 = 36;
        public const int REELSET_3 = 37;
        public const int RAIR_3 = 38;
        public const int REELSET_4 = 39;
        public const int RAIR_4 = 40;
        public const int REELSET_5 = 41;
        public const int RAIR_5 = 42;
        public const int REELSET_6 = 43;
        public const int RAIR_6 = 44;
        public const int REELSET_7 = 45;
        public const int RAIR_7 = 46;
        public const int MAX = 47;
    }
}
