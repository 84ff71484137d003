/*
 * Names the 11 column positions of one row layout, with ID at 0, LABEL at 1 and FILENAME last at
 * 10; MAX is the count.
 */
namespace obvitro.consts {
    public class eMAPTABLE {
        public const int ID = 0;
        public const int LABEL = 1;
        public const int NAME = 2;
        public const int DISPNAME = 3;
        public const int CATION = 4;
        public const int ETC = 5;
        public const int NEED_LEVEL = 6;
        public const int PRICE = 7;
        public const int ENABLED = 8;
        public const int SECRET = 9;
        public const int FILENAME = 10;
        public const int MAX = 11;
    }
}
