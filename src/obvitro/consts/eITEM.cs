/*
 * Names the 49 column positions of one row layout, from ID at 0 to SFX_NAME at 48, with MAX as the
 * count. The DUMMY entries still hold positions, so later columns keep their numbers.
 */
namespace obvitro.consts {
    public class eITEM {
        public const int ID = 0;
        public const int LABEL = 1;
        public const int NAME = 2;
        public const int DISPNAME = 3;
        public const int EVO = 4;
        public const int CAPTION = 5;
        public const int STR_TYPE = 6;
        public const int STR_VALUE = 7;
        public const int ETC = 8;
        public const int FILENAME = 9;
        public const int TYPE = 10;
        public const int RAIR = 11;
        public const int PRICE = 12;
        public const int SELL = 13;
        public const int USE_LEVEL = 14;
        public const int DUMMY_0 = 15;
        /// <summary>
        /// EFFECT_TYPE to EFFECT_RANGE, columns 16 to 22, form one run with SKILL at 20 inside it.
        /// </summary>
        public const int EFFECT_TYPE = 16;
        public const int EFFECT_VALUE = 17;
        public const int EFFECT_UNIT = 18;
        public const int EFFECT_TURN = 19;
        public const int SKILL = 20;
        public const int EFFECT_TARGET = 21;
        public const int EFFECT_RANGE = 22;
        public const int DUMMY_1 = 23;
        public const int EQUIPPLAYER = 24;
        /// <summary>
        /// EQUIPATTR_n is 25 + n, so EQUIPATTR_9 is 34.
        /// </summary>
        public const int EQUIPATTR_0 = 25;
        public const int EQUIPATTR_1 = 26;
        public const int EQUIPATTR_2 = 27;
        public const int EQUIPATTR_3 = 28;
        public const int EQUIPATTR_4 = 29;
        public const int EQUIPATTR_5 = 30;
        public const int EQUIPATTR_6 = 31;
        public const int EQUIPATTR_7 = 32;
        public const int EQUIPATTR_8 = 33;
        public const int EQUIPATTR_9 = 34;
        public const int DUMMY_2 = 35;
        public const int USE_RANGE = 36;
        /// <summary>
        /// USEATTR_n is 37 + n, twelve columns after the matching EQUIPATTR_n.
        /// </summary>
        public const int USEATTR_0 = 37;
        public const int USEATTR_1 = 38;
        public const int USEATTR_2 = 39;
        public const int USEATTR_3 = 40;
        public const int USEATTR_4 = 41;
        public const int USEATTR_5 = 42;
        public const int USEATTR_6 = 43;
        public const int USEATTR_7 = 44;
        public const int USEATTR_8 = 45;
        public const int USEATTR_9 = 46;
        public const int DUMMY_3 = 47;
        public const int SFX_NAME = 48;
        public const int MAX = 49;
    }
}
