/*
 * Loads an animation description from an XML file and parses it by position into three parts: a
 * main timeline, a library of named timelines and a polygon library, each through its own static
 * ParseFromXML. The two static helpers here decode the space-separated float lists and packed hex
 * colors that the object and polygon parsers share. The timeline library keeps its items in an
 * array for the content serializer and looks them up by name through a dictionary that
 * BuildDictionary must build first.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PowerRuntime
{
    public class FlashTimelineLibraryObjectContent
    {
        public string Name;
        public FlashTimelineContent Timeline;
    }

    public class FlashTimelineLibraryContent
    {
        [ContentSerializer(CollectionItemName = "TimelineContent")]
        public FlashTimelineLibraryObjectContent[] Timelines;

        /// <summary>
        /// Excluded from serialization, so it is null after loading until BuildDictionary runs. A
        /// repeated name keeps the last timeline, and an unknown name makes GetTimelineContent
        /// throw KeyNotFoundException.
        /// </summary>
        [ContentSerializerIgnore]
        System.Collections.Generic.Dictionary<string, FlashTimelineLibraryObjectContent> timelineDictionary;

        public void BuildDictionary()
        {
            timelineDictionary = new System.Collections.Generic.Dictionary<string, FlashTimelineLibraryObjectContent>(Timelines.Length);
            for (int id = 0; id < Timelines.Length; id++)
            {
                timelineDictionary[Timelines[id].Name] = Timelines[id];
            }
        }

        public FlashTimelineContent GetTimelineContent(string name)
        {
            return timelineDictionary[name].Timeline;
        }

        public static FlashTimelineLibraryContent ParseFromXML(XmlNode node)
        {
            FlashTimelineLibraryContent flashTimelineLibraryContent = new FlashTimelineLibraryContent();

            // The first child is a container, and each of its children has the name as child 0 and
            // the timeline as child 1.
            flashTimelineLibraryContent.Timelines = new FlashTimelineLibraryObjectContent[node.ChildNodes.Item(0).ChildNodes.Count];
            for (int i = 0; i < node.ChildNodes.Item(0).ChildNodes.Count; i++)
            {
                XmlNode itemNode = node.ChildNodes.Item(0).ChildNodes.Item(i);

                FlashTimelineLibraryObjectContent flashTimelineObjectContent = new FlashTimelineLibraryObjectContent();

                flashTimelineObjectContent.Name = itemNode.ChildNodes.Item(0).InnerText;
                flashTimelineObjectContent.Timeline = FlashTimelineContent.ParseFromXML(itemNode.ChildNodes.Item(1));

                flashTimelineLibraryContent.Timelines[i] = flashTimelineObjectContent;
            }

            return flashTimelineLibraryContent;
        }
    }

    public class FlashAnimationContent
    {
        public FlashTimelineContent Timeline;
        public FlashTimelineLibraryContent TimelineLibrary;
        public PolygonLibraryContent PolygonLibrary;

        public static FlashAnimationContent LoadFromXML(string fileName)
        {
            XmlDocument doc = new XmlDocument();

            XmlReaderSettings settings = new XmlReaderSettings();
            // Comments and whitespace are dropped so they cannot shift the ChildNodes indices that
            // every parser below relies on.
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;

            // The given name is resolved relative to a fixed content folder.
            fileName = Path.Combine("Solar2Content", fileName);

            doc.Load(XmlReader.Create(fileName, settings));

            FlashAnimationContent fAnimationContent = new FlashAnimationContent();

            // Under the root's first child, items 0, 1 and 2 must be the main timeline, the
            // timeline library and the polygon library, in that order.
            fAnimationContent.Timeline = FlashTimelineContent.ParseFromXML(doc.DocumentElement.FirstChild.ChildNodes.Item(0));
            fAnimationContent.TimelineLibrary = FlashTimelineLibraryContent.ParseFromXML(doc.DocumentElement.FirstChild.ChildNodes.Item(1));
            fAnimationContent.PolygonLibrary = PolygonLibraryContent.ParseFromXML(doc.DocumentElement.FirstChild.ChildNodes.Item(2));

            return fAnimationContent;
        }

        public static float[] UnpackFloatArray(string floatArray)
        {
            // Values must be separated by single spaces and written in invariant-culture form,
            // e.g. "1.5 -2 3" gives {1.5, -2, 3}.
            string[] items = floatArray.Split(' ');
            float[] values = new float[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                values[i] = float.Parse(items[i], CultureInfo.InvariantCulture);
            }

            return values;
        }

        public static Color UnpackColor(uint packedColor)
        {
            // Bytes from low to high are R, G, B, A, so 0x80FF0000 gives R=0, G=0, B=255, A=128.
            return new Color()
                       {
                           R = (byte)packedColor,
                           G = (byte)(packedColor >> 8),
                           B = (byte)(packedColor >> 16),
                           A = (byte)(packedColor >> 24),
                       };
        }
    }
}
