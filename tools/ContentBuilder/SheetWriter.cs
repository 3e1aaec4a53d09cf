using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace ContentBuilder
{
    /// <summary>
    /// Writes the placeholder art: the sprite sheets (one white opaque texture each, one single-frame anim per entry of the
    /// game's sheet enums, in enum order, named as the entries), the plain textures, and the final cutscene's Flash animation.
    /// </summary>
    public static class SheetWriter
    {
        const string SpriteSheetReader = "SpriteSheetRuntime.SpriteSheetReader, SpriteSheetRuntime";
        const string StringReader = "Microsoft.Xna.Framework.Content.StringReader";
        const string Texture2DReader = "Microsoft.Xna.Framework.Content.Texture2DReader";
        const string RectangleReader = "Microsoft.Xna.Framework.Content.RectangleReader";
        const string Vector2Reader = "Microsoft.Xna.Framework.Content.Vector2Reader";
        const string Int32Reader = "Microsoft.Xna.Framework.Content.Int32Reader";
        const string SingleReader = "Microsoft.Xna.Framework.Content.SingleReader";
        const string BooleanReader = "Microsoft.Xna.Framework.Content.BooleanReader";
        const string ColorReader = "Microsoft.Xna.Framework.Content.ColorReader";

        /// <summary>Widest row of a packed sheet texture.</summary>
        const int SheetWidth = 2048;

        /// <summary>Size of the particle textures (a soft white dot).</summary>
        const int ParticleSize = 64;

        /// <summary>The sheet and the graphic the placeholder final cutscene shows.</summary>
        const string CutsceneSheet = "cutscene";
        const string CutsceneGraphic = "entity";

        /// <summary>
        /// A frame's size and origin. Without a given origin the frame turns about its centre.
        /// </summary>
        struct Frame
        {
            public string Name;
            public int Width;
            public int Height;
            public float OriginX;
            public float OriginY;

            public Frame(string name, int width, int height)
                : this(name, width, height, width / 2f, height / 2f)
            {
            }

            public Frame(string name, int width, int height, float originX, float originY)
            {
                Name = name;
                Width = width;
                Height = height;
                OriginX = originX;
                OriginY = originY;
            }
        }

        /// <summary>
        /// Frame sizes of the gameplay sheet. A name ending in '*' covers every entry starting with it. Entries not listed
        /// are 64x64 (nothing depends on their size).
        /// </summary>
        static readonly Frame[] GameplayFrames =
        {
            // Ships: radius = 10 (striker), 12 (heavy, capital, aura), 6 (missile) times their scale; drawn at that scale.
            new Frame("ai_ship", 20, 20),
            new Frame("ai_heavy", 24, 24),
            new Frame("ai_capital", 24, 24),
            new Frame("ai_aura", 24, 24),
            new Frame("ai_missile", 12, 12),
            // The big bang flash grows it to 7x, the big crunch streaks shrink it from 6x to 2x.
            new Frame("ai_bullet", 16, 16),
            // Turrets are drawn at twice the planet's scale; the barrel turns about its foot at the turret's centre and
            // points along its rotation (drawn with rotation + pi/2, so it extends upwards from its origin).
            new Frame("ai_turretbase", 12, 12),
            new Frame("ai_turretbarrel", 4, 12, 2, 12),
            // Shields are drawn at the planet's or star's scale, just outside the body.
            new Frame("ai_shield*", 240, 240),
            // Asteroids: radius = 30 * scale.
            new Frame("asteroid*", 60, 60),
            // Planets and stars: radius = 100 * scale; black holes: 50 + 50 * scale, 100 at scale 1.
            new Frame("dynamic_*", 200, 200),
            new Frame("planet_glow", 200, 200),
            new Frame("star_particle", 200, 200),
            new Frame("sun_glow", 200, 200),
            new Frame("blackhole", 200, 200),
            new Frame("troll", 200, 200),
            // Life markings drawn over the planet at 1.1x its scale: half its size, so the planet stays visible around them.
            new Frame("robotics_*", 100, 100),
            // Drawn at radius * 0.11 (dark matter) and 3 * scale + 5 (black hole); at radius * 0.045 (alien artifact).
            new Frame("special_plasma_particle", 16, 16),
            new Frame("blackhole_particle", 16, 16),
            new Frame("special_alienartifact_glow", 64, 64),
            // A light beam set on the planet's surface, swept about its foot (rotation - pi/2 points its length outwards).
            new Frame("concert_light", 96, 384, 48, 0),
            // Lines: the code stretches the width to the distance from the line's left middle.
            new Frame("orbit", 64, 8),
            new Frame("zap", 200, 32, 0, 16),
            new Frame("zap_animated", 200, 32, 0, 16),
        };

        /// <summary>
        /// Frame sizes of the menus sheet (screen pixels at 1280x720); entries not listed are 64x64.
        /// </summary>
        static readonly Frame[] MenuFrames =
        {
            // Progress bars fill progress * 100 pixels; the respawn ring stretches dashes to 20 pixels wide, 0.3x high.
            new Frame("interface_bar_*", 100, 10),
            // Option sliders fill ratio * 200 pixels.
            new Frame("menu_bar_*", 200, 16),
            // Drawn from its top left corner.
            new Frame("menu_mousecursor", 32, 32),
            new Frame("interface_targeter", 128, 128),
            new Frame("indicator_arrow", 32, 32),
            new Frame("indicator_simple", 32, 32),
            // Popups are 64 pixels high and draw their icon at 1x.
            new Frame("popupicon_*", 48, 48),
            // Splash screen: 0.52x centred at (640, 340); pause menu: 0.36x at (90, 132).
            new Frame("solar_title", 1024, 256),
        };

        /// <summary>
        /// Frame sizes of the backgrounds sheet. The stars are small points: every tile of 1500 world units draws its star
        /// texture at 2x from its corner and 5 to 12 star graphics; opaque white at full size would paint the sky white.
        /// </summary>
        static readonly Frame[] BackgroundFrames =
        {
            // The title behind the start position, 2.4x at 0.26 alpha.
            new Frame("background_title", 512, 128),
            new Frame("stars*", 8, 8),
            new Frame("startexture", 4, 4),
        };

        public static void Write(string contentDir)
        {
            // The game's file declaring the sheet enums, built into the tool.
            Dictionary<string, string[]> enums;
            using (StreamReader source = new StreamReader(
                typeof(SheetWriter).Assembly.GetManifestResourceStream("MasterMethodsAndStructs.cs")))
            {
                enums = ReadEnums(source.ReadToEnd());
            }

            WriteSheet(Path.Combine(contentDir, "Menus", "menus.xnb"), "menus", enums["MenuSheet"], MenuFrames);
            WriteSheet(Path.Combine(contentDir, "Gameplay", "gameplay.xnb"), "gameplay", enums["GameplaySheet"], GameplayFrames);
            WriteSheet(Path.Combine(contentDir, "Backgrounds", "backgrounds.xnb"), "backgrounds", enums["BackgroundsSheet"],
                BackgroundFrames);
            WriteSheet(Path.Combine(contentDir, "Cutscenes", CutsceneSheet + ".xnb"), CutsceneSheet,
                new string[] { CutsceneGraphic }, new Frame[] { new Frame(CutsceneGraphic, 256, 256) });
            WriteCutsceneAnimation(Path.Combine(contentDir, "Cutscenes", "cutscene_animation.xnb"));

            // The splash screen is drawn centred at 2/3 scale on the 1280x720 screen; the nebula samples a 2048 texture.
            // The nebula is a backdrop laid over the whole sky (additively, then alpha blended): left blank (clear), since
            // opaque white there would hide every body drawn on it.
            WriteTexture(Path.Combine(contentDir, "splash_screen.xnb"), 1920, 1080, WhitePixel);
            WriteTexture(Path.Combine(contentDir, "nebula_full.xnb"), 2048, 2048, ClearPixel);

            // The GPU particles multiply the texture by their fading colour: a soft dot, as in the particle sample.
            foreach (string particle in new string[] { "ai_bullet", "body_dust", "explosion_particle", "fragment",
                "ship_electrics", "ship_smoke", "ship_spark" })
            {
                WriteTexture(Path.Combine(contentDir, "Particles", particle + ".xnb"), ParticleSize, ParticleSize, SoftDotPixel);
            }
        }

        /// <summary>
        /// Reads the entries of every enum declared in C# source text, in declaration order.
        /// </summary>
        static Dictionary<string, string[]> ReadEnums(string source)
        {
            Dictionary<string, string[]> enums = new Dictionary<string, string[]>();
            foreach (Match match in Regex.Matches(source, @"enum\s+(\w+)\s*\{([^}]*)\}"))
            {
                List<string> entries = new List<string>();
                foreach (string part in match.Groups[2].Value.Split(','))
                {
                    string entry = Regex.Replace(part, @"//.*", "").Split('=')[0].Trim();
                    if (entry.Length > 0)
                    {
                        entries.Add(entry);
                    }
                }
                enums[match.Groups[1].Value] = entries.ToArray();
            }
            return enums;
        }

        /// <summary>
        /// The frame of an anim: the first rule whose name matches, else 64x64.
        /// </summary>
        static Frame FrameFor(string anim, Frame[] rules)
        {
            foreach (Frame rule in rules)
            {
                bool matches = rule.Name.EndsWith("*") ? anim.StartsWith(rule.Name.TrimEnd('*')) : anim == rule.Name;
                if (matches)
                {
                    return new Frame(anim, rule.Width, rule.Height, rule.OriginX, rule.OriginY);
                }
            }
            return new Frame(anim, 64, 64);
        }

        /// <summary>
        /// Writes a sprite sheet as SpriteSheetReader reads it: name, texture, rectangles, origins, anim name per frame.
        /// The frames are packed in rows, tallest first, into one white texture.
        /// </summary>
        static void WriteSheet(string path, string sheetName, string[] anims, Frame[] rules)
        {
            Frame[] frames = new Frame[anims.Length];
            int[] order = new int[anims.Length];
            for (int i = 0; i < anims.Length; i++)
            {
                frames[i] = FrameFor(anims[i], rules);
                order[i] = i;
            }
            Array.Sort(order, (a, b) => frames[a].Height != frames[b].Height ? frames[b].Height.CompareTo(frames[a].Height) :
                a.CompareTo(b));

            int[] xs = new int[anims.Length];
            int[] ys = new int[anims.Length];
            int x = 0, y = 0, rowHeight = 0, width = 0;
            foreach (int i in order)
            {
                if (x + frames[i].Width > SheetWidth)
                {
                    x = 0;
                    y += rowHeight;
                    rowHeight = 0;
                }
                xs[i] = x;
                ys[i] = y;
                x += frames[i].Width;
                rowHeight = Math.Max(rowHeight, frames[i].Height);
                width = Math.Max(width, x);
            }
            int height = y + rowHeight;

            string[] readers =
            {
                SpriteSheetReader,
                StringReader,
                Texture2DReader,
                ArrayReader("Microsoft.Xna.Framework.Rectangle, Microsoft.Xna.Framework"),
                RectangleReader,
                ArrayReader("Microsoft.Xna.Framework.Vector2, Microsoft.Xna.Framework"),
                Vector2Reader,
                ArrayReader("System.String, mscorlib"),
            };
            XnbWriter.Write(path, readers, writer =>
            {
                writer.Write7BitEncodedInt(1);
                writer.Write7BitEncodedInt(2);
                writer.Write(sheetName);

                writer.Write7BitEncodedInt(3);
                WriteTextureData(writer, width, height, WhitePixel);

                writer.Write7BitEncodedInt(4);
                writer.Write(frames.Length);
                for (int i = 0; i < frames.Length; i++)
                {
                    writer.Write(xs[i]);
                    writer.Write(ys[i]);
                    writer.Write(frames[i].Width);
                    writer.Write(frames[i].Height);
                }

                writer.Write7BitEncodedInt(6);
                writer.Write(frames.Length);
                foreach (Frame frame in frames)
                {
                    writer.Write(frame.OriginX);
                    writer.Write(frame.OriginY);
                }

                writer.Write7BitEncodedInt(8);
                writer.Write(frames.Length);
                foreach (Frame frame in frames)
                {
                    writer.Write7BitEncodedInt(2);
                    writer.Write(frame.Name);
                }
            });
        }

        static string ArrayReader(string elementType)
        {
            return "Microsoft.Xna.Framework.Content.ArrayReader`1[[" + elementType + "]]";
        }

        static string ReflectiveReader(string type)
        {
            return "Microsoft.Xna.Framework.Content.ReflectiveReader`1[[" + type + ", PowerRuntime]]";
        }

        /// <summary>
        /// Writes a Texture2D XNB (Color format, one mip level).
        /// </summary>
        static void WriteTexture(string path, int width, int height, Func<int, int, int, int, uint> pixel)
        {
            XnbWriter.Write(path, new string[] { Texture2DReader }, writer =>
            {
                writer.Write7BitEncodedInt(1);
                WriteTextureData(writer, width, height, pixel);
            });
        }

        /// <summary>
        /// Texture2DReader's layout: surface format, width, height, level count, then each level's size and RGBA bytes.
        /// </summary>
        static void WriteTextureData(BinaryWriter writer, int width, int height, Func<int, int, int, int, uint> pixel)
        {
            writer.Write(0);
            writer.Write(width);
            writer.Write(height);
            writer.Write(1);
            writer.Write(width * height * 4);
            byte[] row = new byte[width * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    uint rgba = pixel(x, y, width, height);
                    row[x * 4] = (byte)(rgba >> 24);
                    row[x * 4 + 1] = (byte)(rgba >> 16);
                    row[x * 4 + 2] = (byte)(rgba >> 8);
                    row[x * 4 + 3] = (byte)rgba;
                }
                writer.Write(row);
            }
        }

        static uint WhitePixel(int x, int y, int width, int height)
        {
            return 0xFFFFFFFF;
        }

        static uint ClearPixel(int x, int y, int width, int height)
        {
            return 0;
        }

        /// <summary>
        /// White with alpha falling smoothly from the centre to the edge, premultiplied (MonoGame's blending expects it).
        /// </summary>
        static uint SoftDotPixel(int x, int y, int width, int height)
        {
            float dx = (x + 0.5f) / width * 2f - 1f;
            float dy = (y + 0.5f) / height * 2f - 1f;
            float fade = Math.Max(0f, 1f - (float)Math.Sqrt(dx * dx + dy * dy));
            uint value = (uint)Math.Round(255f * fade * fade * (3f - 2f * fade));
            return value << 24 | value << 16 | value << 8 | value;
        }

        /// <summary>
        /// Writes the final cutscene's FlashAnimationContent for MonoGame's ReflectiveReader (public fields in declaration
        /// order, a base class's fields first; reference values prefixed by their reader index, value types raw): one layer
        /// showing the cutscene sheet's graphic at the centre of the 1280x720 screen for six seconds at 60 frames a second
        /// (the cutscene sets up the new system behind it after five, then waits for the animation to finish).
        /// </summary>
        static void WriteCutsceneAnimation(string path)
        {
            const int totalFrames = 360;
            string[] readers =
            {
                ReflectiveReader("PowerRuntime.FlashAnimationContent"),
                ReflectiveReader("PowerRuntime.FlashTimelineContent"),
                ArrayReader("PowerRuntime.FlashLayerContent, PowerRuntime"),
                ReflectiveReader("PowerRuntime.FlashLayerContent"),
                ArrayReader("PowerRuntime.FlashFrameContent, PowerRuntime"),
                ReflectiveReader("PowerRuntime.FlashFrameContent"),
                ArrayReader("PowerRuntime.FlashObjectContent, PowerRuntime"),
                ReflectiveReader("PowerRuntime.FlashObjectContent"),
                ReflectiveReader("PowerRuntime.FlashGraphicContent"),
                ReflectiveReader("PowerRuntime.FlashTimelineLibraryContent"),
                ArrayReader("PowerRuntime.FlashTimelineLibraryObjectContent, PowerRuntime"),
                ReflectiveReader("PowerRuntime.PolygonLibraryContent"),
                ArrayReader("PowerRuntime.PolygonContent, PowerRuntime"),
                StringReader,
                Int32Reader,
                SingleReader,
                BooleanReader,
                ColorReader,
                ArrayReader("System.Single, mscorlib"),
            };
            Func<string, int> index = reader => Array.IndexOf(readers, reader) + 1;

            XnbWriter.Write(path, readers, writer =>
            {
                Action<string> writeString = text =>
                {
                    writer.Write7BitEncodedInt(index(StringReader));
                    writer.Write(text);
                };

                // FlashAnimationContent.Timeline
                writer.Write7BitEncodedInt(index(ReflectiveReader("PowerRuntime.FlashAnimationContent")));
                writer.Write7BitEncodedInt(index(ReflectiveReader("PowerRuntime.FlashTimelineContent")));
                writer.Write(totalFrames);
                writer.Write7BitEncodedInt(index(ArrayReader("PowerRuntime.FlashLayerContent, PowerRuntime")));
                writer.Write(1);

                // FlashLayerContent: Name, TotalFrames, KeyFrames
                writer.Write7BitEncodedInt(index(ReflectiveReader("PowerRuntime.FlashLayerContent")));
                writeString(CutsceneGraphic);
                writer.Write(totalFrames);
                writer.Write7BitEncodedInt(index(ArrayReader("PowerRuntime.FlashFrameContent, PowerRuntime")));
                writer.Write(1);

                // FlashFrameContent: Name, StartFrame, Duration, SoundName, MetaData, HasTween, TweenEasing, TweenRotate,
                // TweenRotateTimes, TweenScale, Objects
                writer.Write7BitEncodedInt(index(ReflectiveReader("PowerRuntime.FlashFrameContent")));
                writeString("");
                writer.Write(0);
                writer.Write(totalFrames);
                writeString("");
                writeString("");
                writer.Write(false);
                writer.Write(0f);
                writeString("none");
                writer.Write(0f);
                writer.Write(false);
                writer.Write7BitEncodedInt(index(ArrayReader("PowerRuntime.FlashObjectContent, PowerRuntime")));
                writer.Write(1);

                // FlashGraphicContent: FlashObjectContent's Name, MetaName, CurrentFrame, Animation, Values (x, y, two
                // rotations in degrees, scale x, scale y), Color; then Sheet
                writer.Write7BitEncodedInt(index(ReflectiveReader("PowerRuntime.FlashGraphicContent")));
                writeString(CutsceneGraphic);
                writeString("");
                writer.Write(0);
                writeString("none");
                writer.Write7BitEncodedInt(index(ArrayReader("System.Single, mscorlib")));
                float[] values = { 640f, 360f, 0f, 0f, 1f, 1f };
                writer.Write(values.Length);
                foreach (float value in values)
                {
                    writer.Write(value);
                }
                writer.Write(0xFFFFFFFF);
                writeString(CutsceneSheet);

                // FlashAnimationContent.TimelineLibrary and PolygonLibrary: empty
                writer.Write7BitEncodedInt(index(ReflectiveReader("PowerRuntime.FlashTimelineLibraryContent")));
                writer.Write7BitEncodedInt(index(ArrayReader("PowerRuntime.FlashTimelineLibraryObjectContent, PowerRuntime")));
                writer.Write(0);
                writer.Write7BitEncodedInt(index(ReflectiveReader("PowerRuntime.PolygonLibraryContent")));
                writer.Write7BitEncodedInt(index(ArrayReader("PowerRuntime.PolygonContent, PowerRuntime")));
                writer.Write(0);
            });
        }
    }
}
