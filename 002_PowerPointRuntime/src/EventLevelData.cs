/*
 * Holds three string fields and a position for one level event.
 */
using Microsoft.Xna.Framework;

namespace PowerRuntime
{
    public class EventLevelData
    {
        public string EventName, Stats, Name;

        public Vector2 Pos;
    }
}
