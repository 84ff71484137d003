/*
 * Names the six column positions of one row layout, from ID at 0 to COMMENT at 5.
 */
namespace obvitro.consts {
    public class eSOUND {
        public const int ID = 0;
        public const int NAME = 1;
        public const int FILENAME = 2;
        public const int TRACK = 3;
        public const int PRIORITY = 4;
        public const int COMMENT = 5;
        public const int MAX = 6;
    }
}
