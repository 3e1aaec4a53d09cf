/*
 * Builds Flash animation content in memory and checks when a FlashAnimation finishes and which
 * sprite sheets it lists. It then draws a two-slot ParticleGPUSystem into a render target through
 * the written particle effect. Obj fills an object's shared fields, Timeline puts objects in one
 * key frame of one layer, and Animation adds a library of nested timelines and a one-triangle
 * polygon named p. The particle test runs on GraphicsThread with a ContentManager that serves a
 * white pixel for the texture and loads the effects from the folder EffectWriter fills.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Power;
using PowerRuntime;
using Xunit;

namespace Solar2.Tests
{
    /// <summary>
    /// Flash animations played from content built in code, and the GPU particle ring drawn through the particle effect.
    /// </summary>
    public class ParticleAndFlashTests
    {
        #region Flash

        /// <summary>
        /// The name is what ties an object to its content: a polygon object named p uses the
        /// polygon p, and a timeline object named inner uses the library timeline inner.
        /// </summary>
        static T Obj<T>(T o, string name) where T : FlashObjectContent
        {
            o.Name = name;
            o.MetaName = "";
            o.Animation = "loop";
            o.Values = new float[] { 0, 0, 0, 0, 1, 1 };
            o.Color = Color.White;
            return o;
        }

        /// <summary>
        /// One layer with one key frame that starts at frame 0 and lasts the whole timeline,
        /// holding every object given.
        /// </summary>
        static FlashTimelineContent Timeline(int frames, params FlashObjectContent[] objects)
        {
            FlashFrameContent frame = new FlashFrameContent { Name = "", StartFrame = 0, Duration = frames, SoundName = "", MetaData = "", TweenRotate = "none", Objects = objects };
            return new FlashTimelineContent { TotalFrames = frames, Layers = new[] { new FlashLayerContent { Name = "l", TotalFrames = frames, KeyFrames = new[] { frame } } } };
        }

        /// <summary>
        /// The polygon library holds the triangle p that the polygon objects name.
        /// </summary>
        static FlashAnimationContent Animation(FlashTimelineContent root, params FlashTimelineLibraryObjectContent[] library)
        {
            return new FlashAnimationContent
            {
                Timeline = root,
                TimelineLibrary = new FlashTimelineLibraryContent { Timelines = library },
                PolygonLibrary = new PolygonLibraryContent { Polygons = new[] { new PolygonContent { Name = "p", Data = new float[] { 0, 0, 1, 0, 0, 1 } } } },
            };
        }

        [Fact]
        public void FlashAnimationFinishesAfterItsLastFrameAndReplaysAfterReset()
        {
            // Three frames at a rate of 10.
            FlashAnimation animation = new FlashAnimation(Animation(Timeline(3, Obj(new FlashPolygonContent(), "p"))), 10);

            // Three frames at ten a second: the last one is shown from 0.2 s to 0.3 s.
            animation.Update(0.25f);
            Assert.False(animation.AnimationFinished);
            // 0.35 in total passes the end of the last frame at 0.3, so the animation is finished.
            // Reset clears that, and a single update of 0.35 finishes it again.
            animation.Update(0.1f);
            Assert.True(animation.AnimationFinished);

            animation.Reset();
            Assert.False(animation.AnimationFinished);
            animation.Update(0.35f);
            Assert.True(animation.AnimationFinished);
        }

        [Fact]
        public void FlashAnimationListsTheSheetsOfGraphicsInNestedLibraryTimelines()
        {
            // The root holds a timeline object named inner and a graphic on sheet ships. inner
            // holds a graphic on sheet stars and a polygon.
            FlashTimelineContent inner = Timeline(2, Obj(new FlashGraphicContent { Sheet = "stars" }, "sun"), Obj(new FlashPolygonContent(), "p"));
            FlashTimelineContent root = Timeline(4, Obj(new FlashTimelineObjectContent(), "inner"), Obj(new FlashGraphicContent { Sheet = "ships" }, "ship"));

            FlashAnimation animation = new FlashAnimation(Animation(root, new FlashTimelineLibraryObjectContent { Name = "inner", Timeline = inner }), 60);

            // Sheets are listed in object order, descending into inner where it appears, so stars
            // comes before ships. Polygons add no sheet.
            Assert.Equal(new[] { "stars", "ships" }, animation.GetSheetsUsed());
        }

        #endregion

        #region GPU particles

        /// <summary>
        /// A particle system as the game writes them, small enough to fill.
        /// </summary>
        class TestParticles : ParticleGPUSystem
        {
            public TestParticles(ContentManager content) : base(content) { }

            protected override void InitializeSettings(ParticleGPUSettings settings)
            {
                // "white" is the name WhiteTextureContent answers with its white pixel. Two slots,
                // one second of life and a fixed size of 8 keep the test small.
                settings.TextureName = "white";
                settings.MaxParticles = 2;
                settings.Duration = 1f;
                settings.MinStartSize = settings.MaxStartSize = settings.MinEndSize = settings.MaxEndSize = 8;
                settings.BlendState = BlendState.Additive;
            }
        }

        /// <summary>
        /// Loads the written effects; the particle texture is a white pixel.
        /// </summary>
        class WhiteTextureContent : ContentManager
        {
            /// <summary>
            /// Answers "white" with a 1x1 white texture and passes every other name to the base
            /// ContentManager.
            /// </summary>
            readonly Texture2D white;

            public WhiteTextureContent(IServiceProvider services, string root, GraphicsDevice device) : base(services, root)
            {
                white = new Texture2D(device, 1, 1);
                white.SetData(new[] { Color.White });
            }

            public override T Load<T>(string assetName)
            {
                return assetName == "white" ? (T)(object)white : base.Load<T>(assetName);
            }
        }

        /// <summary>
        /// Draws the particles into a black target and returns the row of pixels through their centers.
        /// </summary>
        static Color[] Draw(GraphicsDevice device, RenderTarget2D target, ParticleGPUSystem particles)
        {
            device.SetRenderTarget(target);
            device.Clear(Color.Black);
            // Both spawn points lie on y 16, so the row read back passes through their centres.
            particles.Draw(null, null);
            device.SetRenderTarget(null);

            Color[] row = new Color[target.Width];
            target.GetData(0, new Rectangle(0, 16, target.Width, 1), row, 0, row.Length);
            return row;
        }

        [Fact]
        public void ParticleRingDrawsParticlesForTheirDurationAndReusesFreedSlots()
        {
            string contentDir = Path.Combine(Path.GetTempPath(), "Solar2ParticleTests" + Environment.ProcessId);
            // Writes the effects into a folder named with the process id, so separate test
            // processes do not share it.
            ContentBuilder.EffectWriter.Write(contentDir);

            GraphicsThread.Run(game =>
            {
                GraphicsDevice device = game.GraphicsDevice;
                using ContentManager content = new WhiteTextureContent(game.Services, contentDir, device);
                using RenderTarget2D target = new RenderTarget2D(device, 64, 32);

                // Initialize is given the effect and the device before any system is built.
                ParticleGPUSystem.Initialize(content.Load<Effect>("PowerAssets/ParticleEffect"), device);
                TestParticles particles = new TestParticles(content);
                // The projection maps 0..64 by 0..32 onto the target with y growing downwards, so
                // positions are pixels.
                particles.SetCamera(Matrix.CreateOrthographicOffCenter(0, 64, 32, 0, 0, 1));
                Vector2 left = new Vector2(16, 16), right = new Vector2(48, 16);

                // Two slots make a ring of one particle: the second one is dropped.
                particles.AddParticle(left, Vector2.Zero);
                particles.AddParticle(right, Vector2.Zero);
                // 0.3 s into its one-second life the left particle is lit, and the dropped right
                // one leaves column 48 black.
                particles.Update(0.3f);
                Color[] row = Draw(device, target, particles);
                Assert.True(row[16].R > 0);
                Assert.Equal(Color.Black, row[48]);

                // Past its duration the particle is retired: no longer drawn, and its slot is freed three draws later.
                particles.Update(0.8f);
                Assert.Equal(Color.Black, Draw(device, target, particles)[16]);
                particles.Update(0f);
                // Only one draw has passed since the particle retired, so its slot is still taken
                // and this left particle is dropped. The black row[16] at the end shows this.
                particles.AddParticle(left, Vector2.Zero);
                Draw(device, target, particles);
                Draw(device, target, particles);
                particles.Update(0f);
                // The third draw since retiring has freed the slot, so this right particle is kept
                // and drawn.
                particles.AddParticle(right, Vector2.Zero);
                particles.Update(0.3f);
                row = Draw(device, target, particles);
                Assert.True(row[48].R > 0);
                Assert.Equal(Color.Black, row[16]);
            });
        }

        #endregion
    }
}
