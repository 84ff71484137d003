/*
 * Names the 26 column positions of one row layout, from ID at 0 to EVENT_BONUS_ITEM00 at 25, with
 * MAX as the count.
 */
namespace obvitro.consts {
    public class ePOINT {
        public const int ID = 0;
        public const int LABEL = 1;
        public const int NAME = 2;
        public const int TYPE = 3;
        public const int ICON = 4;
        public const int X = 5;
        public const int Y = 6;
        public const int BG = 7;
        public const int NEXT = 8;
        public const int NEXT_B = 9;
        public const int DUMMY_0 = 10;
        public const int FIRST = 11;
        /// <summary>
        /// BSET columns come in pairs: BSET_n is at 12 + 2n and BSET_nR follows it at 13 + 2n, so
        /// BSET_3R is 19.
        /// </summary>
        public const int BSET_0 = 12;
        public const int BSET_0R = 13;
        public const int BSET_1 = 14;
        public const int BSET_1R = 15;
        public const int BSET_2 = 16;
        public const int BSET_2R = 17;
        public const int BSET_3 = 18;
        public const int BSET_3R = 19;
        public const int DUMMY_1 = 20;
        public const int SOUL_DROP = 21;
        public const int SOUL_RARITY = 22;
        public const int BONUS_EXP = 23;
        public const int BONUS_ITEM = 24;
        public const int EVENT_BONUS_ITEM00 = 25;
        public const int MAX = 26;
    }
}
