/*
 * Holds the three sprite sheet names as compile-time string constants.
 */
using Microsoft.Xna.Framework;

namespace Solar2
{
    public static class Sheets
    {
        public const string gameplay = "gameplay";
        public const string backgrounds = "backgrounds";
        public const string menus = "menus";
    }
}
