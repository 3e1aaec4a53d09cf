/*
 * Turns the XML form of an animation timeline into a tree: a timeline holds layers, each layer
 * holds key frames, and each key frame holds objects. Each ParseFromXML reads its node's children
 * by fixed position rather than by element name, then hands child nodes to the next level's
 * parser, so the XML must keep that exact child order. Frame objects come in three concrete kinds
 * chosen by a Type attribute, and all of them share the six fields filled by
 * FlashObjectContent.ParseObjectFromXML.
 */
using System;
using System.Xml;
using Microsoft.Xna.Framework.Content;

namespace PowerRuntime
{
    public class FlashTimelineContent
    {
        public int TotalFrames;
        [ContentSerializer(CollectionItemName="Layer")]
        public FlashLayerContent[] Layers;

        public static FlashTimelineContent ParseFromXML(XmlNode node)
        {
            FlashTimelineContent flashTimeline = new FlashTimelineContent();

            // Child 0 holds the frame count and child 1 the list of layer nodes.
            flashTimeline.TotalFrames = Int32.Parse(node.ChildNodes.Item(0).InnerText);

            // The array is sized from the child count, so an empty layer list gives an empty array
            // rather than null.
            flashTimeline.Layers = new FlashLayerContent[node.ChildNodes.Item(1).ChildNodes.Count];
            for (int i = 0; i < node.ChildNodes.Item(1).ChildNodes.Count; i++)
            {
                XmlNode itemNode = node.ChildNodes.Item(1).ChildNodes.Item(i);
                flashTimeline.Layers[i] = FlashLayerContent.ParseFromXML(itemNode);
            }

            return flashTimeline;
        }
    }

    public class FlashLayerContent
    {
        public string Name;
        public int TotalFrames;
        [ContentSerializer(CollectionItemName = "KeyFrame")]
        public FlashFrameContent[] KeyFrames;

        public static FlashLayerContent ParseFromXML(XmlNode node)
        {
            FlashLayerContent flashLayer = new FlashLayerContent();

            // The children are the name, the frame count, and then the key frame list at index 2.
            flashLayer.Name = node.ChildNodes.Item(0).InnerText;
            flashLayer.TotalFrames = Int32.Parse(node.ChildNodes.Item(1).InnerText);

            flashLayer.KeyFrames = new FlashFrameContent[node.ChildNodes.Item(2).ChildNodes.Count];
            for (int i = 0; i < node.ChildNodes.Item(2).ChildNodes.Count; i++)
            {
                XmlNode item = node.ChildNodes.Item(2).ChildNodes.Item(i);
                flashLayer.KeyFrames[i] = FlashFrameContent.ParseFromXML(item);
            }

            return flashLayer;
        }
    }

    public class FlashFrameContent
    {
        public string Name;
        /// <summary>
        /// StartFrame and Duration are stored as parsed, and nothing here checks them against the
        /// layer's TotalFrames.
        /// </summary>
        public int StartFrame;
        public int Duration;
        public string SoundName;
        public string MetaData;
        public bool HasTween;
        public float TweenEasing;
        public string TweenRotate;
        public float TweenRotateTimes;
        public bool TweenScale;
        [ContentSerializer(CollectionItemName="Object")]
        public FlashObjectContent[] Objects;

        /// <summary>
        /// Reads eleven children in fixed order: 0 to 9 are scalar fields and 10 lists the frame's
        /// objects.
        /// </summary>
        public static FlashFrameContent ParseFromXML(XmlNode node)
        {
            FlashFrameContent flashFrame = new FlashFrameContent();

            flashFrame.Name = node.ChildNodes.Item(0).InnerText;
            flashFrame.StartFrame = Int32.Parse(node.ChildNodes.Item(1).InnerText);
            flashFrame.Duration = Int32.Parse(node.ChildNodes.Item(2).InnerText);
            flashFrame.SoundName = node.ChildNodes.Item(3).InnerText;
            flashFrame.MetaData = node.ChildNodes.Item(4).InnerText;
            // Boolean.Parse accepts only true or false in any letter case, and the two float
            // fields use invariant culture so a decimal point parses on any locale.
            flashFrame.HasTween = Boolean.Parse(node.ChildNodes.Item(5).InnerText);
            flashFrame.TweenEasing = float.Parse(node.ChildNodes.Item(6).InnerText, System.Globalization.CultureInfo.InvariantCulture);
            flashFrame.TweenRotate = node.ChildNodes.Item(7).InnerText;
            flashFrame.TweenRotateTimes = Single.Parse(node.ChildNodes.Item(8).InnerText, System.Globalization.CultureInfo.InvariantCulture);
            flashFrame.TweenScale = Boolean.Parse(node.ChildNodes.Item(9).InnerText);

            // Objects are stored in document order, one slot per child.
            flashFrame.Objects = new FlashObjectContent[node.ChildNodes.Item(10).ChildNodes.Count];
            for (int i = 0; i < node.ChildNodes.Item(10).ChildNodes.Count; i++)
            {
                XmlNode itemNode = node.ChildNodes.Item(10).ChildNodes.Item(i);
                // The Type attribute must name one of the three concrete classes by full type
                // name; any other value, including a subclass not listed in this switch, throws.
                XmlAttribute typeNode = (XmlAttribute)itemNode.Attributes.GetNamedItem("Type");
                switch (typeNode.Value)
                {
                    case "PowerRuntime.FlashGraphicContent":
                        flashFrame.Objects[i] = FlashGraphicContent.ParseFromXML(itemNode);
                        break;
                    case "PowerRuntime.FlashTimelineObjectContent":
                        flashFrame.Objects[i] = FlashTimelineObjectContent.ParseFromXML(itemNode);
                        break;
                    case "PowerRuntime.FlashPolygonContent":
                        flashFrame.Objects[i] = FlashPolygonContent.ParseFromXML(itemNode);
                        break;
                    default:
                        throw new Exception("Found unknown class in XML FlashAnimationContent deserializer: " + typeNode.Value);
                }
            }

            return flashFrame;
        }
    }

    public abstract class FlashObjectContent
    {
        public string Name;
        public string MetaName;
        public int CurrentFrame;
        public string Animation;
        public float[] Values;
        public Microsoft.Xna.Framework.Color Color;

        /// <summary>
        /// Fills the shared fields from children 0 to 5 of the given instance and returns that same
        /// instance. Each subclass creates its object, calls this first and then reads any extra
        /// children.
        /// </summary>
        public static FlashObjectContent ParseObjectFromXML(FlashObjectContent flashObjectContent, XmlNode node)
        {
            flashObjectContent.Name = node.ChildNodes.Item(0).InnerText;
            flashObjectContent.MetaName = node.ChildNodes.Item(1).InnerText;
            flashObjectContent.CurrentFrame = System.Int32.Parse(node.ChildNodes.Item(2).InnerText);
            flashObjectContent.Animation = node.ChildNodes.Item(3).InnerText;
            flashObjectContent.Values = FlashAnimationContent.UnpackFloatArray(node.ChildNodes.Item(4).InnerText);
            // The color child is plain hex digits with no 0x prefix, parsed to a uint and split
            // into channels by UnpackColor.
            flashObjectContent.Color = FlashAnimationContent.UnpackColor(uint.Parse(node.ChildNodes.Item(5).InnerText, System.Globalization.NumberStyles.AllowHexSpecifier));
            
            return flashObjectContent;
        }
    }

    public class FlashGraphicContent : FlashObjectContent
    {
        public string Sheet;

        public static FlashGraphicContent ParseFromXML(XmlNode node)
        {
            FlashGraphicContent flashGraphicContent = new FlashGraphicContent();

            FlashObjectContent.ParseObjectFromXML(flashGraphicContent, node);

            // Graphic objects carry one extra child, the sheet name, at index 6 after the shared
            // fields.
            flashGraphicContent.Sheet = node.ChildNodes.Item(6).InnerText;

            return flashGraphicContent;
        }
    }

    public class FlashTimelineObjectContent : FlashObjectContent
    {
        /// <summary>
        /// Adds no fields beyond the shared ones, so only its type tells it apart.
        /// </summary>
        public static FlashTimelineObjectContent ParseFromXML(XmlNode node)
        {
            FlashTimelineObjectContent flashTimelineObjectContent = new FlashTimelineObjectContent();

            FlashObjectContent.ParseObjectFromXML(flashTimelineObjectContent, node);

            return flashTimelineObjectContent;
        }
    }

    public class FlashPolygonContent : FlashObjectContent
    {
        /// <summary>
        /// Like FlashTimelineObjectContent, this reads only the six shared children.
        /// </summary>
        public static FlashPolygonContent ParseFromXML(XmlNode node)
        {
            FlashPolygonContent flashPolygonContent = new FlashPolygonContent();

            FlashObjectContent.ParseObjectFromXML(flashPolygonContent, node);

            return flashPolygonContent;
        }
    }
}
