/*
 * Names the 12 column positions of one row layout; A and A1 to A5 are six consecutive columns from
 * 5 to 10, followed by ANSWER at 11.
 */
namespace obvitro.consts {
    public class eQUIZ {
        public const int ID = 0;
        public const int P_A = 1;
        public const int P_B = 2;
        public const int DIFFICULTY = 3;
        public const int Q = 4;
        public const int A = 5;
        public const int A1 = 6;
        public const int A2 = 7;
        public const int A3 = 8;
        public const int A4 = 9;
        public const int A5 = 10;
        public const int ANSWER = 11;
        public const int MAX = 12;
    }
}
