/*
 * Names the 15 column positions of one row layout; unlike the other layouts here, ID is not first
 * but at 5, after AREA, POINT, TIMES, REPEAT and TIMING.
 */
namespace obvitro.consts {
    public class eMAPSCN {
        public const int AREA = 0;
        public const int POINT = 1;
        public const int TIMES = 2;
        public const int REPEAT = 3;
        public const int TIMING = 4;
        public const int ID = 5;
        public const int TYPE = 6;
        public const int WAKU = 7;
        public const int IMAGE = 8;
        public const int IMAGE_FILE = 9;
        public const int LAYOUT = 10;
        public const int X = 11;
        public const int Y = 12;
        public const int NAME = 13;
        public const int TEXT = 14;
        public const int MAX = 15;
    }
}
