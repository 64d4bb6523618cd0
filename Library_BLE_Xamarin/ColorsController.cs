/*
 * Light color and effect codes, each held as a numeric string constant. Codes 1 to 11 and 26
 * belong to one name each, while every code from 16 to 22 is shared by two names, such as
 * colors_parade and romance both being "18". A code read back therefore cannot show which of its
 * two names was picked. Being const, the values are copied into calling code at compile time.
 */
namespace Library_BLE_Xamarin
{
    public static class ColorsController
    {
        public const string white = "1";
        public const string blue_deep = "2";
        public const string blue_lagoon = "3";
        public const string cyan = "4";
        public const string purple = "5";
        public const string magenta = "6";
        public const string pink = "7";
        public const string red = "8";
        public const string orange = "9";
        public const string green_emerald = "10";
        public const string favorite_color = "11";
        public const string fast_gradient = "16";
        public const string slow_rainbow = "17";
        public const string colors_parade = "18";
        public const string romance = "18";
        public const string techno_rhythm = "19";
        public const string royal = "19";
        public const string blue_variations = "20";
        public const string carribean = "20";
        public const string random_colors = "21";
        public const string random_parade = "22";
        public const string california = "22";
        public const string american = "16";
        public const string sam = "17";
        public const string party = "21";
        public const string freeze_color = "26";

    }
}
