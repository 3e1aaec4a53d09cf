/*
 * Names the ship kinds; None is value 0 and the default, and six kinds follow.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Solar2
{
    public enum ShipType
    {
        None,
        Striker,
        Builder,
        Capital,
        Heavy,
        Aura,
        Missile,
    }
}
