/*
 * Names the 18 column positions of one row layout. After ID, LABEL and NAME come three blocks of
 * five columns in the same order (COST, EXP, HP, ATK, GRD), with the PL_ block at 3, CAT_ at 8 and
 * MON_ at 13.
 */
namespace obvitro.consts {
    public class eGROW {
        public const int ID = 0;
        public const int LABEL = 1;
        public const int NAME = 2;
        public const int PL_COST = 3;
        public const int PL_EXP = 4;
        public const int PL_HP = 5;
        public const int PL_ATK = 6;
        public const int PL_GRD = 7;
        public const int CAT_COST = 8;
        public const int CAT_EXP = 9;
        public const int CAT_HP = 10;
        public const int CAT_ATK = 11;
        public const int CAT_GRD = 12;
        public const int MON_COST = 13;
        public const int MON_EXP = 14;
        public const int MON_HP = 15;
        public const int MON_ATK = 16;
        public const int MON_GRD = 17;
        public const int MAX = 18;
    }
}
