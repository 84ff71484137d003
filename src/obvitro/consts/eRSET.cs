/*
 * Names the 29 column positions of one row layout: ID, LABEL, NAME and DISPNAME, then four MEMO
 * columns at 4 to 7, then 21 TYPE columns.
 */
namespace obvitro.consts {
    public class eRSET {
        public const int ID = 0;
        public const int LABEL = 1;
        public const int NAME = 2;
        public const int DISPNAME = 3;
        public const int MEMO_0 = 4;
        public const int MEMO_1 = 5;
        public const int MEMO_2 = 6;
        public const int MEMO_3 = 7;
        /// <summary>
        /// TYPE_n is 8 + n, so TYPE_20 is 28, the last column, and MAX, 29, is one past it.
        /// </summary>
        public const int TYPE_0 = 8;
        public const int TYPE_1 = 9;
        public const int TYPE_2 = 10;
        public const int TYPE_3 = 11;
        public const int TYPE_4 = 12;
        public const int TYPE_5 = 13;
        public const int TYPE_6 = 14;
        public const int TYPE_7 = 15;
        public const int TYPE_8 = 16;
        public const int TYPE_9 = 17;
        public const int TYPE_10 = 18;
        public const int TYPE_11 = 19;
        public const int TYPE_12 = 20;
        public const int TYPE_13 = 21;
        public const int TYPE_14 = 22;
        public const int TYPE_15 = 23;
        public const int TYPE_16 = 24;
        public const int TYPE_17 = 25;
        public const int TYPE_18 = 26;
        public const int TYPE_19 = 27;
        public const int TYPE_20 = 28;
        public const int MAX = 29;
    }
}
