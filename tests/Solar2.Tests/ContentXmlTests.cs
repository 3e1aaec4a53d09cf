/*
 * Checks the PowerRuntime XML loaders on small documents that each test writes under Solar2Content
 * in the working folder, which is where the loaders look for the names they are given. The wave
 * sheet tests read items in order and reject a count that is not a number. The Flash animation
 * tests build one document from the Frame and Graphic templates, then either read back its
 * timeline, library and polygons or reject an object type the loader does not know.
 */
using System;
using System.IO;
using PowerRuntime;
using Xunit;

namespace Solar2.Tests
{
    /// <summary>
    /// The PowerRuntime XML loaders read from Solar2Content beside the working folder.
    /// </summary>
    public class ContentXmlTests
    {
        static void WriteContent(string name, string xml)
        {
            // Names may hold folders, such as Tests/, so the folder is made first; an existing
            // file is overwritten, so a rerun starts from the same content.
            string path = Path.Combine("Solar2Content", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, xml);
        }

        [Fact]
        public void WaveSheetLoadsItsItemsInOrder()
        {
            WriteContent("Tests/sheet.xml",
                "<XnaContent><Asset><SheetName>effects</SheetName><Items>" +
                "<Item><Name>zap</Name><Link>Audio/zap</Link><NumInstances>3</NumInstances></Item>" +
                "<Item><Name>boom</Name><Link>Audio/boom</Link><NumInstances>1</NumInstances></Item>" +
                "</Items></Asset></XnaContent>");

            WaveSheetContent sheet = WaveSheetContent.LoadFromXML("Tests/sheet.xml");

            Assert.Equal("effects", sheet.SheetName);
            Assert.Equal(2, sheet.AudioItems.Length);
            Assert.Equal("Audio/zap", sheet.AudioItems[0].Link);
            Assert.Equal(3, sheet.AudioItems[0].NumInstances);
            Assert.Equal("boom", sheet.AudioItems[1].Name);
        }

        [Fact]
        public void WaveSheetWithABadInstanceCountFails()
        {
            WriteContent("Tests/badsheet.xml",
                "<XnaContent><Asset><SheetName>effects</SheetName><Items>" +
                "<Item><Name>zap</Name><Link>Audio/zap</Link><NumInstances>many</NumInstances></Item>" +
                "</Items></Asset></XnaContent>");

            // A count of "many" can't be parsed as a number, so loading ends in a FormatException.
            Assert.Throws<FormatException>(() => WaveSheetContent.LoadFromXML("Tests/badsheet.xml"));
        }

        /// <summary>
        /// A template for string.Format: {0} is replaced with the frame's objects, so the text must
        /// hold no other braces.
        /// </summary>
        const string Frame =
            "<Frame><Name>intro</Name><StartFrame>0</StartFrame><Duration>10</Duration><SoundName></SoundName><MetaData></MetaData>" +
            "<HasTween>true</HasTween><TweenEasing>-50.5</TweenEasing><TweenRotate>CW</TweenRotate><TweenRotateTimes>2</TweenRotateTimes>" +
            "<TweenScale>false</TweenScale><Objects>{0}</Objects></Frame>";

        /// <summary>
        /// Values holds six numbers read as floats. Color 80FF0000 is read as a packed value with
        /// alpha 0x80 in the top byte, then blue 0xFF, then green and red at 0, which is why the
        /// test expects Color(0, 0, 255, 128).
        /// </summary>
        const string Graphic =
            "<Object Type=\"PowerRuntime.FlashGraphicContent\"><Name>sun</Name><MetaName>m</MetaName><CurrentFrame>1</CurrentFrame>" +
            "<Animation>Sun</Animation><Values>1 0 0 1 12.5 -3</Values><Color>80FF0000</Color><Sheet>gameplay</Sheet></Object>";

        static string Animation(string objects)
        {
            return "<XnaContent><Asset>" +
                "<Timeline><TotalFrames>10</TotalFrames><Layers><Layer><Name>layer1</Name><TotalFrames>10</TotalFrames><KeyFrames>" +
                string.Format(Frame, objects) + "</KeyFrames></Layer></Layers></Timeline>" +
                "<Library><Timelines><Item><Name>child</Name><Timeline><TotalFrames>1</TotalFrames><Layers /></Timeline></Item></Timelines></Library>" +
                "<Polygons><Items><Item><Name>tri</Name><Data>0 0 1 0 0 1</Data></Item></Items></Polygons>" +
                "</Asset></XnaContent>";
        }

        [Fact]
        public void FlashAnimationLoadsTimelineLibraryAndPolygons()
        {
            WriteContent("Tests/anim.xml", Animation(Graphic));

            FlashAnimationContent anim = FlashAnimationContent.LoadFromXML("Tests/anim.xml");

            FlashFrameContent frame = anim.Timeline.Layers[0].KeyFrames[0];
            Assert.Equal(10, anim.Timeline.TotalFrames);
            Assert.Equal(-50.5f, frame.TweenEasing);
            FlashGraphicContent graphic = Assert.IsType<FlashGraphicContent>(frame.Objects[0]);
            Assert.Equal("gameplay", graphic.Sheet);
            Assert.Equal(new float[] { 1, 0, 0, 1, 12.5f, -3 }, graphic.Values);
            Assert.Equal(new Microsoft.Xna.Framework.Color(0, 0, 255, 128), graphic.Color);

            // The lookups need BuildDictionary first. The polygon data 0 0 1 0 0 1 pairs into
            // (0,0), (1,0) and (0,1), so point 2 is (0,1).
            anim.TimelineLibrary.BuildDictionary();
            Assert.Equal(1, anim.TimelineLibrary.GetTimelineContent("child").TotalFrames);
            anim.PolygonLibrary.BuildDictionary();
            Assert.Equal(new Microsoft.Xna.Framework.Vector2(0, 1), anim.PolygonLibrary.GetPoints("tri")[2]);
        }

        [Fact]
        public void FlashAnimationWithAnUnknownObjectTypeFails()
        {
            WriteContent("Tests/badanim.xml", Animation(Graphic.Replace("FlashGraphicContent", "FlashSoundContent")));

            // xUnit's Assert.Throws matches the exact type, so the loader must throw Exception
            // itself, not a subclass, with the unknown type named in its message.
            Exception e = Assert.Throws<Exception>(() => FlashAnimationContent.LoadFromXML("Tests/badanim.xml"));
            Assert.Contains("PowerRuntime.FlashSoundContent", e.Message);
        }
    }
}
