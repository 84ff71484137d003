/*
 * Names the 13 column positions of one row layout, which has no LABEL column. RATE and RATE1 to
 * RATE3 are the four consecutive columns 9 to 12.
 */
namespace obvitro.consts {
    public class eGACHA_RATE {
        public const int ID = 0;
        public const int TYPE = 1;
        public const int ITEM_ID = 2;
        public const int ITEM_NAME = 3;
        public const int ITEM_DISP_NAME = 4;
        public const int ITEM_RANK = 5;
        public const int ITEM_TYPE = 6;
        public const int ITEM_RAIR = 7;
        public const int NUM = 8;
        public const int RATE = 9;
        public const int RATE1 = 10;
        public const int RATE2 = 11;
        public const int RATE3 = 12;
        public const int MAX = 13;
    }
}
