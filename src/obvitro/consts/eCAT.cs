/*
 * Names the column positions of one kind of data-sheet row. Each constant is the zero-based index
 * of a cell, with ID at 0 and LABEL at 1, as in the row views of the table classes. MAX is 69, one
 * past the last column, so it equals the column count.
 */
namespace obvitro.consts {
    public class eCAT {
        public const int ID = 0;
        public const int LABEL = 1;
        public const int NAME = 2;
        public const int DISPNAME = 3;
        public const int ABOUT = 4;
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
        public const int DUMMY_0 = 15;
        public const int DUMMY_1 = 16;
        public const int BASE_LEVEL = 17;
        public const int LIMIT_LEVEL = 18;
        public const int GROW_TYPE = 19;
        public const int GROW_REV = 20;
        public const int HP_REV = 21;
        public const int ATTACK_REV = 22;
        public const int GUARD_REV = 23;
        public const int COIN_REV = 24;
        public const int EXP_REV = 25;
        public const int TURN = 26;
        public const int AGILITY = 27;
        public const int DUMMY_2 = 28;
        public const int MAIN_SKILL = 29;
        public const int MAIN_AI = 30;
        /// <summary>
        /// Reel set and RAIR columns alternate in pairs: REELSET_n is 31 + 2n and RAIR_n is 32 +
        /// 2n, so slot 3 uses columns 37 and 38.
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
        /// <summary>
        /// The DUMMY and _DMY entries still occupy positions, so each later column keeps its
        /// number; dropping one would shift TEXT_SKILL and every text column after it.
        /// </summary>
        public const int DUMMY_3 = 47;
        public const int _DMY0 = 48;
        public const int _DMY1 = 49;
        public const int _DMY2 = 50;
        public const int _DMY3 = 51;
        public const int _DMY4 = 52;
        public const int _DMY5 = 53;
        public const int _DMY6 = 54;
        public const int _DMY7 = 55;
        /// <summary>
        /// The text columns run from 56 to 68 without gaps.
        /// </summary>
        public const int TEXT_SKILL = 56;
        public const int TEXT_FEVER = 57;
        public const int TEXT_CONTINUE = 58;
        public const int TEXT_ELECTION = 59;
        public const int TEXT_ELECTION_TOP = 60;
        public const int TEXT_CAPTION = 61;
        public const int TEXT_REEL_SPIN = 62;
        public const int TEXT_CONDITION_NORMAL = 63;
        public const int TEXT_CONDITION_BAD = 64;
        public const int TEXT_CONDITION_BAD2 = 65;
        public const int TEXT_CONDITION_WORST = 66;
        public const int TEXT_PRESENT_ITEM = 67;
        public const int TEXT_GET_CAT = 68;
        public const int MAX = 69;
    }
}
