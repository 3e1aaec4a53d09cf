/*
 * Holds one level graphic's sheet, index array, position, depth and animation float data.
 */
using Microsoft.Xna.Framework;

namespace PowerRuntime
{
    public class GraphicsLevelData
    {
        public string Name;
        public string Sheet;
        public int[] Index;
        public Vector2 Pos;
        public float Depth;
        public float[] AnimData;
    }
}
