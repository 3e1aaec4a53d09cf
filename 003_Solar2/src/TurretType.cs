/*
 * Names the turret kinds; None is value 0 and the default.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public enum TurretType
    {
        None,
        Basic,
        Missile,
    }
}
