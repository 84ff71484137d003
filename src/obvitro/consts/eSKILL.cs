/*
 * Names the 38 column positions of a row layout identical to eESKILL's, from ID at 0 to SFX_NAME
 * at 37, with MAX as the count.
 */
namespace obvitro.consts {
    public class eSKILL {
        public const int ID = 0;
        public const int LABEL = 1;
        public const int NAME = 2;
        public const int DISPNAME = 3;
        public const int CAPTION = 4;
        public const int ETC = 5;
        public const int DUMMY_0 = 6;
        public const int EFFECT_TYPE = 7;
        public const int EFFECT_VALUE = 8;
        public const int EFFECT_UNIT = 9;
        public const int DUMMY_1 = 10;
        public const int EFFECT_TYPE2 = 11;
        public const int EFFECT_VALUE2 = 12;
        public const int EFFECT_UNIT2 = 13;
        public const int DUMMY_2 = 14;
        /// <summary>
        /// NEED_TURN to TARGET_RANGE, columns 15 to 22, follow the two type, value and unit trios
        /// at 7 to 9 and 11 to 13.
        /// </summary>
        public const int NEED_TURN = 15;
        public const int EFFECT_TURN = 16;
        public const int EFFECT_TARGET = 17;
        public const int EFFECT_RANGE = 18;
        public const int FILTER_0 = 19;
        public const int FILTER_1 = 20;
        public const int DUMMY_3 = 21;
        public const int TARGET_RANGE = 22;
        /// <summary>
        /// ATTR_n is 23 + n; after DUMMY_4, ATTR_REVICE and ATTR_REVICE_UNIT follow at 34 and 35.
        /// </summary>
        public const int ATTR_0 = 23;
        public const int ATTR_1 = 24;
        public const int ATTR_2 = 25;
        public const int ATTR_3 = 26;
        public const int ATTR_4 = 27;
        public const int ATTR_5 = 28;
        public const int ATTR_6 = 29;
        public const int ATTR_7 = 30;
        public const int ATTR_8 = 31;
        public const int ATTR_9 = 32;
        public const int DUMMY_4 = 33;
        public const int ATTR_REVICE = 34;
        public const int ATTR_REVICE_UNIT = 35;
        public const int DUMMY_5 = 36;
        public const int SFX_NAME = 37;
        public const int MAX = 38;
    }
}
