/*
 * Holds a level's camera lock rectangle and start position.
 */
using Microsoft.Xna.Framework;

namespace PowerRuntime
{
    public class LevelInfo
    {
        public Rectangle CameraLock;
        public Vector2 StartPos;

    }
}
