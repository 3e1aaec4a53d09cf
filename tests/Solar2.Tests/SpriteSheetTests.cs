/*
 * Checks the sheets, textures and cutscene written by ContentBuilder.SheetWriter, loaded back
 * through a ContentManager as the game loads them. xUnit creates one WrittenContent for the class,
 * which writes everything once into a new temp folder. Every test reads from that folder, and it
 * is deleted when the class's tests are done. WithContent runs each check on the graphics thread
 * with its own ContentManager, which is disposed afterwards. The checks cover anim lookup by index
 * and by name, frame packing and pixel colour, the cutscene's single graphic and its sheet, and
 * texture sizes and particle alpha.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PowerRuntime;
using SpriteSheetRuntime;
using Xunit;

namespace Solar2.Tests
{
    /// <summary>
    /// The content tool's sheets, textures and cutscene, read back through a ContentManager as the game loads them.
    /// </summary>
    public class SpriteSheetTests : IClassFixture<SpriteSheetTests.WrittenContent>
    {
        /// <summary>
        /// The sheets and textures written once into a temporary folder.
        /// </summary>
        public class WrittenContent : IDisposable
        {
            /// <summary>
            /// A GUID in "N" form (32 hex digits) gives each run its own folder, so runs cannot
            /// read or delete each other's content.
            /// </summary>
            public readonly string Dir = Path.Combine(Path.GetTempPath(), "Solar2Content-" + Guid.NewGuid().ToString("N"));

            public WrittenContent()
            {
                ContentBuilder.SheetWriter.Write(Dir);
            }

            public void Dispose()
            {
                // Deletes recursively, since the content is written into subfolders.
                Directory.Delete(Dir, true);
            }
        }

        readonly string contentDir;

        /// <summary>
        /// xUnit passes the class's single fixture instance to every test's constructor.
        /// </summary>
        public SpriteSheetTests(WrittenContent written)
        {
            contentDir = written.Dir;
        }

        /// <summary>
        /// Runs the checks on the graphics thread with a ContentManager over the written content.
        /// </summary>
        void WithContent(Action<ContentManager> check)
        {
            GraphicsThread.Run(game =>
            {
                // game.Services provides the graphics device that loading textures needs;
                // disposing the manager unloads what the check loaded.
                using (ContentManager content = new ContentManager(game.Services, contentDir))
                {
                    check(content);
                }
            });
        }

        [Fact]
        public void SheetsHaveOneAnimPerEnumEntryByIndexAndName()
        {
            WithContent(content =>
            {
                // Asset names are relative to contentDir and carry no .xnb extension.
                SpriteSheet sheet = content.Load<SpriteSheet>("Gameplay/gameplay");

                Assert.Equal("gameplay", sheet.Name);
                // With 74 textures the valid indices are 0 to 73, so index 73 is the last anim;
                // Assert.Same shows index and name lookups return the same Anim object.
                Assert.Equal(74, sheet.TotalTextures);
                Assert.Equal("ai_aura", sheet.GetAnim(0).Name);
                Assert.Same(sheet.GetAnim(8), sheet.GetAnim("ai_ship"));
                Assert.Same(sheet.GetAnim(73), sheet.GetAnim("zap_animated"));
                Assert.Equal(1, sheet.GetAnim("asteroid3").TotalFrames);

                Anim ship = sheet.GetAnim("ai_ship");
                // The ship's origin is its centre, half of 20×20; the zap's origin is its left
                // edge at half its 32-pixel height.
                Assert.Equal(new Point(20, 20), ship.GetRectangle().Size);
                Assert.Equal(new Vector2(10, 10), ship.GetOrigin());
                Anim zap = sheet.GetAnim("zap_animated");
                Assert.Equal(new Point(200, 32), zap.GetRectangle().Size);
                Assert.Equal(new Vector2(0, 16), zap.GetOrigin());

                Assert.Equal("solar_title", content.Load<SpriteSheet>("Menus/menus").GetAnim(60).Name);
                SpriteSheet backgrounds = content.Load<SpriteSheet>("Backgrounds/backgrounds");
                Assert.Equal("backgrounds", backgrounds.Name);
                Assert.Equal("stars10", backgrounds.GetAnim(2).Name);
                Assert.Equal("startexture", backgrounds.GetAnim(17).Name);
            });
        }

        [Fact]
        public void FramesArePackedApartInsideOneWhiteTexture()
        {
            WithContent(content =>
            {
                SpriteSheet sheet = content.Load<SpriteSheet>("Menus/menus");
                Rectangle bounds = sheet.Texture.Bounds;

                // Every frame must lie inside the texture, and each pair is compared once (j > i)
                // to check that no two frames overlap.
                for (int i = 0; i < sheet.TotalTextures; i++)
                {
                    Rectangle frame = sheet.GetRectangle(i);
                    Assert.Equal(frame, sheet.GetAnimRect(i));
                    Assert.True(bounds.Contains(frame));
                    for (int j = i + 1; j < sheet.TotalTextures; j++)
                    {
                        Assert.False(frame.Intersects(sheet.GetRectangle(j)));
                    }
                }

                // Reads back the whole texture and requires every pixel to be white.
                Color[] pixels = new Color[bounds.Width * bounds.Height];
                sheet.Texture.GetData(pixels);
                Assert.All(pixels, pixel => Assert.Equal(Color.White, pixel));
            });
        }

        [Fact]
        public void CutsceneAnimationShowsAGraphicOfItsSheet()
        {
            WithContent(content =>
            {
                FlashAnimationContent animation = content.Load<FlashAnimationContent>("Cutscenes/cutscene_animation");

                Assert.True(animation.Timeline.TotalFrames > 0);
                // Assert.Single returns the only element: one layer holding one key frame, which
                // must last the whole timeline.
                FlashFrameContent keyFrame = Assert.Single(Assert.Single(animation.Timeline.Layers).KeyFrames);
                Assert.Equal(animation.Timeline.TotalFrames, keyFrame.Duration);
                FlashGraphicContent graphic = Assert.IsType<FlashGraphicContent>(Assert.Single(keyFrame.Objects));
                Assert.Equal("none", graphic.Animation);
                Assert.Equal(6, graphic.Values.Length);
                Assert.Equal(Color.White, graphic.Color);
                Assert.Empty(animation.TimelineLibrary.Timelines);
                Assert.Empty(animation.PolygonLibrary.Polygons);

                // The graphic names its sheet, loaded from Cutscenes/; that sheet must carry the
                // same name and hold an anim of the graphic's name.
                SpriteSheet sheet = content.Load<SpriteSheet>("Cutscenes/" + graphic.Sheet);
                Assert.Equal(graphic.Sheet, sheet.Name);
                Assert.Equal(graphic.Name, sheet.GetAnim(graphic.Name).Name);
            });
        }

        [Fact]
        public void TexturesHaveTheSizesTheGameSamplesAndParticlesFadeOut()
        {
            WithContent(content =>
            {
                Assert.Equal(new Point(2048, 2048), content.Load<Texture2D>("nebula_full").Bounds.Size);
                Assert.Equal(new Point(1920, 1080), content.Load<Texture2D>("splash_screen").Bounds.Size);

                // The spark is transparent at its top-left corner and nearly opaque at its centre,
                // which for a 32×32 texture is index 16 × 32 + 16 = 528.
                Texture2D spark = content.Load<Texture2D>("Particles/ship_spark");
                Color[] pixels = new Color[spark.Width * spark.Height];
                spark.GetData(pixels);
                Assert.Equal(0, pixels[0].A);
                Assert.True(pixels[spark.Height / 2 * spark.Width + spark.Width / 2].A > 240);
            });
        }
    }
}
