/*
 * Names the 28 column positions of one row layout, from ID at 0 to WD6 at 27, with MAX as the
 * count. LABEL sits at 4, after ENABLE, DISP_ORDER and NAME, rather than at 1.
 */
namespace obvitro.consts {
    public class eGACHA {
        public const int ID = 0;
        public const int ENABLE = 1;
        public const int DISP_ORDER = 2;
        public const int NAME = 3;
        public const int LABEL = 4;
        public const int IMAGE = 5;
        public const int IMAGE_NUM = 6;
        public const int EFFECT = 7;
        public const int CAPTION = 8;
        public const int TABLE = 9;
        public const int TIMES = 10;
        public const int COIN = 11;
        public const int DIA = 12;
        public const int TICKET_TYPE = 13;
        public const int TICKET_NUM = 14;
        public const int DUMMY_0 = 15;
        public const int BONUS = 16;
        public const int BONUS_DATE_S = 17;
        public const int BONUS_DATE_E = 18;
        public const int DATE_S = 19;
        public const int DATE_E = 20;
        /// <summary>
        /// WD0 to WD6 are seven consecutive columns, with WDn at 21 + n.
        /// </summary>
        public const int WD0 = 21;
        public const int WD1 = 22;
        public const int WD2 = 23;
        public const int WD3 = 24;
        public const int WD4 = 25;
        public const int WD5 = 26;
        public const int WD6 = 27;
        public const int MAX = 28;
    }
}
