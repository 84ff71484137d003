/*
 * Names the 12 columns of one row layout that has no ID column: NAME at 0, ETC at 1, and P0 to P9
 * at 2 to 11, so Pn is n + 2.
 */
namespace obvitro.consts {
    public class eETCPARAM {
        public const int NAME = 0;
        public const int ETC = 1;
        public const int P0 = 2;
        public const int P1 = 3;
        public const int P2 = 4;
        public const int P3 = 5;
        public const int P4 = 6;
        public const int P5 = 7;
        public const int P6 = 8;
        public const int P7 = 9;
        public const int P8 = 10;
        public const int P9 = 11;
        public const int MAX = 12;
    }
}
