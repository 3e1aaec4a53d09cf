/*
 * Stores named polygons as flat float arrays and turns them into Vector2 point lists on request.
 * ParseFromXML fills Polygons by position from XML and reuses the space-separated float parser in
 * FlashAnimationContent. BuildDictionary must then run before GetPoints, because lookups go
 * through a name map that the content serializer skips.
 */
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace PowerRuntime
{
    public class PolygonContent
    {
        public string Name;

        public float[] Data;
    }

    public class PolygonLibraryContent
    {
        [ContentSerializer(CollectionItemName="PolygonContent")]
        public PolygonContent[] Polygons;

        /// <summary>
        /// Stays null until BuildDictionary runs, so calling GetPoints before that fails, and an
        /// unknown name throws KeyNotFoundException.
        /// </summary>
        [ContentSerializerIgnore]
        System.Collections.Generic.Dictionary<string, PolygonContent> polygonDictionary;
        
        public void BuildDictionary()
        {
            polygonDictionary = new System.Collections.Generic.Dictionary<string, PolygonContent>(Polygons.Length);
            for (int id = 0; id < Polygons.Length; id++)
            {
                // A repeated name keeps the later polygon.
                polygonDictionary[Polygons[id].Name] = Polygons[id];
            }
        }

        public Vector2[] GetPoints(string name)
        {
            return RawToPoints(polygonDictionary[name].Data);
        }

        /// <summary>
        /// Reads the floats as x,y pairs and expects an even count, e.g. {0,0, 4,0, 4,3} gives
        /// (0,0), (4,0), (4,3).
        /// </summary>
        private Vector2[] RawToPoints(float[] raw)
        {
            Vector2[] points = new Vector2[raw.Length / 2];
            for (int i = 0; i < raw.Length; i += 2)
            {
                points[i / 2] = new Vector2(raw[i], raw[i + 1]);
            }

            return points;
        }

        public static PolygonLibraryContent ParseFromXML(XmlNode node)
        {
            PolygonLibraryContent polyLibraryContent = new PolygonLibraryContent();

            polyLibraryContent.Polygons = new PolygonContent[node.ChildNodes.Item(0).ChildNodes.Count];

            for (int i = 0; i < node.ChildNodes.Item(0).ChildNodes.Count; i++)
            {
                XmlNode itemNode = node.ChildNodes.Item(0).ChildNodes.Item(i);
                PolygonContent polyContent = new PolygonContent();
                // Each polygon node holds its name as child 0 and its coordinate list as child 1.
                polyContent.Name = itemNode.ChildNodes.Item(0).InnerText;
                polyContent.Data = FlashAnimationContent.UnpackFloatArray(itemNode.ChildNodes.Item(1).InnerText);

                polyLibraryContent.Polygons[i] = polyContent;
            }

            return polyLibraryContent;
        }
    }
}
