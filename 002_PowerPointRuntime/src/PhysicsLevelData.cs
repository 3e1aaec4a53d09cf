/*
 * One level physics record: a name, a position and an integer substance.
 */
using Microsoft.Xna.Framework;

namespace PowerRuntime
{
    public class PhysicsLevelData
    {
        public string Name;

        public Vector2 Pos;

        public int Substance;
    }
}
