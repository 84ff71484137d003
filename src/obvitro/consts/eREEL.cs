/*
 * Names the 14 column positions of one row layout, from ID at 0 to FEVER at 13, with no DUMMY
 * gaps; MAX is the column count.
 */
namespace obvitro.consts {
    public class eREEL {
        public const int ID = 0;
        public const int LABEL = 1;
        public const int NAME = 2;
        public const int DISPNAME = 3;
        public const int ICON = 4;
        public const int REEL = 5;
        public const int REEL_VALUE = 6;
        public const int REEL_UNIT = 7;
        public const int ATTACK_REV = 8;
        public const int GUARD_REV = 9;
        public const int EFFECT = 10;
        public const int EFFECT_PARAM = 11;
        public const int SP = 12;
        public const int FEVER = 13;
        public const int MAX = 14;
    }
}
