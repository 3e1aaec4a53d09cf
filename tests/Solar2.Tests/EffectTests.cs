/*
 * Loads the particle effect and the nebula shader that ContentBuilder.EffectWriter writes, draws
 * with each into a black 64x64 render target, and checks chosen pixels. OnGraphicsThread writes
 * the effects once per process into a temporary folder under a lock. It then runs the drawing on
 * GraphicsThread with a ContentManager rooted at that folder and returns the target's pixels. The
 * pixels are indexed row by row as y * 64 + x, so pixels[40 * 64 + 40] is the point (40, 40).
 */
using System;
using System.IO;
using ContentBuilder;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Xunit;

namespace Solar2.Tests
{
    /// <summary>
    /// The two effects the content tool writes: loaded through a ContentManager and drawn with, the pixels read back.
    /// </summary>
    public class EffectTests
    {
        [Fact]
        public void ParticleEffectDrawsAParticleWhereItHasMoved()
        {
            Color[] pixels = OnGraphicsThread((device, content) =>
            {
                // The asset name is relative to the folder EffectWriter filled, the
                // ContentManager's root.
                Effect effect = content.Load<Effect>("PowerAssets/ParticleEffect");
                Texture2D white = new Texture2D(device, 1, 1);
                white.SetData(new[] { Color.White });

                EffectParameterCollection parameters = effect.Parameters;
                // View shifts everything 4 to the right. The projection maps 0..64 onto the target
                // with y growing downwards, so one unit is one pixel.
                parameters["View"].SetValue(Matrix.CreateTranslation(4, 0, 0));
                parameters["Projection"].SetValue(Matrix.CreateOrthographicOffCenter(0, 64, 64, 0, 0, 1));
                // CurrentTime 1 of Duration 2 puts a particle born at Time 0 halfway through its
                // life. That age gives the 0.5 factors in the alpha below.
                parameters["CurrentTime"].SetValue(1f);
                parameters["Duration"].SetValue(2f);
                parameters["DurationRandomness"].SetValue(0f);
                parameters["Force"].SetValue(new Vector2(0, 16));
                parameters["EndVelocity"].SetValue(1f);
                parameters["RotateSpeed"].SetValue(Vector2.Zero);
                parameters["StartSize"].SetValue(new Vector2(10, 10));
                parameters["EndSize"].SetValue(new Vector2(10, 10));
                parameters["Texture"].SetValue(white);
                effect.CurrentTechnique = effect.Techniques["Particles"];

                // One particle born at (16, 32) moving right at 20 per second: after one second of two, it is at
                // (36, 40) with Force, (40, 40) through View, at alpha 0.5 * 0.5 * 0.5 * 6.7.
                ParticleVertex[] vertices = new ParticleVertex[4];
                // The four corners of one quad, in the order the indices 0, 1, 2 and 0, 2, 3 split
                // into two triangles.
                Short2[] corners = { new Short2(-1, -1), new Short2(1, -1), new Short2(1, 1), new Short2(-1, 1) };
                for (int i = 0; i < 4; i++)
                {
                    // All four vertices describe the same particle and differ only in Corner.
                    vertices[i] = new ParticleVertex
                    {
                        Corner = corners[i], Position = new Vector2(16, 32), Velocity = new Vector2(20, 0),
                        Color = Color.Red, Random = Color.Black, Time = 0f, ScaleFactor = 1f,
                    };
                }

                // With NonPremultiplied blending over black, a pixel's red becomes the source red
                // times its alpha, which is what the red range checks.
                device.BlendState = BlendState.NonPremultiplied;
                effect.CurrentTechnique.Passes[0].Apply();
                device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, 4, new short[] { 0, 1, 2, 0, 2, 3 }, 0, 2,
                    ParticleVertex.VertexDeclaration);
            });

            // At (40, 40) the red is 255 times the alpha 0.5 * 0.5 * 0.5 * 6.7, about 0.84, which
            // gives about 213, inside 208..218. Green stays 0 because the particle colour is pure
            // red.
            Color moved = pixels[40 * 64 + 40];
            Assert.InRange(moved.R, 208, 218);
            Assert.Equal(0, moved.G);
            // The birth point (16, 32) stays black, and so does (40, 30), ten pixels above the
            // moved centre. This shows the particle was drawn only where it moved to.
            Assert.Equal(Color.Black, pixels[32 * 64 + 16]);
            Assert.Equal(Color.Black, pixels[30 * 64 + 40]);
        }

        [Fact]
        public void NebulaShaderFadesTheSpriteColourAndScalesItsAlpha()
        {
            Color[] pixels = OnGraphicsThread((device, content) =>
            {
                Effect effect = content.Load<Effect>("NebulaShader");
                Texture2D white = new Texture2D(device, 1, 1);
                white.SetData(new[] { Color.White });

                // The expected pixel halves each channel. Red 255 gives about 128, green 140 gives
                // about 70, and alpha 255 gives about 128.
                effect.Parameters["FadeFactor"].SetValue(0.5f);
                effect.Parameters["alphaFactor"].SetValue(0.5f);
                SpriteBatch spriteBatch = new SpriteBatch(device);
                // Opaque blending stores the shader's output, alpha included, as it is. The
                // translation by 8 moves the 16-wide sprite to columns 8..23, so column 12 is
                // inside it.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.LinearWrap, null, null, effect,
                    Matrix.CreateTranslation(8, 0, 0));
                spriteBatch.Draw(white, new Rectangle(0, 0, 16, 64), new Color(255, 140, 255));
                spriteBatch.End();
            });

            Color nebula = pixels[10 * 64 + 12];
            Assert.InRange(nebula.R, 126, 129);
            Assert.InRange(nebula.G, 69, 71);
            Assert.InRange(nebula.A, 126, 129);
            // Column 4 lies left of the moved sprite, so it keeps the cleared black.
            Assert.Equal(Color.Black, pixels[10 * 64 + 4]);
        }

        /// <summary>
        /// Vertex layout read by the particle effect. The byte offsets 0, 4, 12, 20, 24, 28 and 32
        /// follow the field sizes in declaration order: Short2 is 4 bytes, Vector2 8, Color 4 and
        /// float 4. Fields and elements must therefore be reordered together.
        /// </summary>
        struct ParticleVertex : IVertexType
        {
            public Short2 Corner;
            public Vector2 Position;
            public Vector2 Velocity;
            public Color Color;
            public Color Random;
            public float Time;
            public float ScaleFactor;

            /// <summary>
            /// Matched by offset: Position 2 is Corner, Position 0 the birth position and Position
            /// 1 ScaleFactor. Normal is Velocity, Color 0 and 1 are Color and Random, and
            /// TextureCoordinate 0 is Time.
            /// </summary>
            public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
                new VertexElement(0, VertexElementFormat.Short2, VertexElementUsage.Position, 2),
                new VertexElement(4, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
                new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.Normal, 0),
                new VertexElement(20, VertexElementFormat.Color, VertexElementUsage.Color, 0),
                new VertexElement(24, VertexElementFormat.Color, VertexElementUsage.Color, 1),
                new VertexElement(28, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(32, VertexElementFormat.Single, VertexElementUsage.Position, 1));

            VertexDeclaration IVertexType.VertexDeclaration => VertexDeclaration;
        }

        /// <summary>
        /// The lock and the cached folder make the effects get written once per test process, even
        /// when several tests reach here at once.
        /// </summary>
        static readonly object writing = new object();
        static string contentDir;

        /// <summary>
        /// Writes the effects, then runs the drawing on the graphics thread (MonoGame's GL context and its UI-thread checks
        /// belong to it) into a black 64x64 render target, and returns its pixels.
        /// </summary>
        static Color[] OnGraphicsThread(Action<GraphicsDevice, ContentManager> draw)
        {
            lock (writing)
            {
                if (contentDir == null)
                {
                    // The process id in the folder name keeps separate test processes from writing
                    // into the same folder.
                    contentDir = Path.Combine(Path.GetTempPath(), "Solar2EffectTests" + Environment.ProcessId);
                    EffectWriter.Write(contentDir);
                }
            }

            Color[] pixels = new Color[64 * 64];
            // GraphicsThread.Run waits for the drawing to finish, so pixels is filled before it is
            // returned, and an exception from draw is thrown again here.
            GraphicsThread.Run(game =>
            {
                GraphicsDevice device = game.GraphicsDevice;
                using (ContentManager content = new ContentManager(game.Services, contentDir))
                using (RenderTarget2D target = new RenderTarget2D(device, 64, 64))
                {
                    device.SetRenderTarget(target);
                    // Every drawing starts from the same black background that the tests'
                    // Color.Black checks rely on.
                    device.Clear(Color.Black);
                    draw(device, content);
                    device.SetRenderTarget(null);
                    target.GetData(pixels);
                }
            });
            return pixels;
        }
    }
}
