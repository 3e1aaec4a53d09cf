/*
 * Loads a sound sheet description from an XML file under a fixed content folder into a
 * WaveSheetContent, which holds a sheet name and one WaveItemContent per entry. Parsing works only
 * by position: comments and whitespace are dropped on read so that child indices line up with the
 * expected layout.
 */
using System.Xml;
using Microsoft.Xna.Framework;

namespace PowerRuntime
{
    public class WaveSheetContent
    {
        public string SheetName;
        public WaveItemContent[] AudioItems;

        public static WaveSheetContent LoadFromXML(string fileName)
        {
            XmlDocument doc = new XmlDocument();

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;

            fileName = System.IO.Path.Combine("Solar2Content", fileName);

            doc.Load(XmlReader.Create(fileName, settings));

            WaveSheetContent sheetContent = new WaveSheetContent();

            // The first child of the document element's first child holds the sheet name, and its
            // second child lists the items.
            sheetContent.SheetName = doc.DocumentElement.FirstChild.FirstChild.InnerText;

            sheetContent.AudioItems = new WaveItemContent[doc.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Count];
            for (int i = 0; i < doc.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Count; i++)
            {
                XmlNode itemNode = doc.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Item(i);
                WaveItemContent waveItemContent = new WaveItemContent();
                // Each item's children are read in fixed order: the name, the link, then the
                // instance count, which must parse as an integer.
                waveItemContent.Name = doc.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Item(i).ChildNodes.Item(0).InnerText;
                waveItemContent.Link = doc.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Item(i).ChildNodes.Item(1).InnerText;
                waveItemContent.NumInstances = System.Int32.Parse(doc.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes.Item(i).ChildNodes.Item(2).InnerText);
                sheetContent.AudioItems[i] = waveItemContent;
            }

            return sheetContent;
        }
    }

    public class WaveItemContent
    {
        public string Name;
        public string Link;
        public int NumInstances;
    }
}
