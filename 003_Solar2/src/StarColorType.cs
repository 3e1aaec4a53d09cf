/*
 * Holds two enums, one for a star's colour and one for how that colour changes; None and Normal
 * are their defaults.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public enum StarColorType
    {
        None,
        Yellow,
        Blue,
        Red,
        Neutron,
        Dark,
    }

    public enum StarColorMode
    {
        Normal,
        RandomSlow,
        RandomFast,
        Speed,
    }
}
