/*
 * One level object: name, sheet, index array, position, stats string.
 */
using Microsoft.Xna.Framework;

namespace PowerRuntime
{
    public class ObjectLevelData
    {
        public string Name, Sheet;

        public int[] Index;

        public Vector2 Pos;

        public string Stats;
    }
}
