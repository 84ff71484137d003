/*
 * Names the 11 column positions of one row layout; unlike most layouts here, CATEGORY holds
 * position 1 and LABEL moves to 2.
 */
namespace obvitro.consts {
    public class eFX {
        public const int ID = 0;
        public const int CATEGORY = 1;
        public const int LABEL = 2;
        public const int NAME = 3;
        public const int ETC = 4;
        public const int RANGE = 5;
        public const int FILE = 6;
        public const int DUMMY_0 = 7;
        public const int SE0 = 8;
        public const int SE1 = 9;
        public const int CMD = 10;
        public const int MAX = 11;
    }
}
