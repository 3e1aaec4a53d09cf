/*
 * Groups one level's info, two sheet-name lists, and its arrays of graphics, physics, event and
 * object records.
 */
using Microsoft.Xna.Framework;

namespace PowerRuntime
{
    public class LevelData
    {
        public LevelInfo Info;

        public string[] LevelSheets;
        public string[] ObjectSheets;

        public GraphicsLevelData[] Graphics;
        public PhysicsLevelData[] Physics;
        public EventLevelData[] Events;
        public ObjectLevelData[] Objects;
    }
}
