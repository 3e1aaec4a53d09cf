/*
 * A timeline node that carries a polygon's point list in place of graphics. The points are fetched
 * from a polygon library by this node's name when InitializeContent is called. Before that call,
 * Points is null.
 */
using Microsoft.Xna.Framework;
using PowerRuntime;

namespace Power
{
    public class FlashPolygon : FlashObject
    {
        /// <summary>
        /// Local points as returned by the library. No parent transform is applied here.
        /// </summary>
        protected Vector2[] points;
        public Vector2[] Points
        {
            get { return points; }
        }

        public FlashPolygon(FlashPolygonContent content, FlashKeyFrame keyFrame, FlashObject parent) : 
            base(content, keyFrame, parent)
        {
            type = FlashObjectType.Polygon;
        }

        public void InitializeContent(PolygonLibraryContent polygonLibrary)
        {
            points = polygonLibrary.GetPoints(name);
        }
    }
}
