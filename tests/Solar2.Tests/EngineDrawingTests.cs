/*
 * Draws three layers through a GraphicsManager onto a 16x16 target. Two layers begin and end their
 * own SpriteBatch, and one adds a debug line and draws it. The test checks that both self-batched
 * layers were called and that the line lit the middle row but not row 2. It then checks that a
 * later DebugShapeRenderer.Draw with identity matrices and no new line leaves that pixel black.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;
using Xunit;

namespace Solar2.Tests
{
    /// <summary>
    /// The GraphicsManager's draw methods and the debug line renderer, on a real GraphicsDevice.
    /// </summary>
    public class EngineDrawingTests
    {
        /// <summary>
        /// Begins and ends its own SpriteBatch, so the manager cannot have the same batch already
        /// begun when it calls this layer. The flag records that it was called.
        /// </summary>
        class SelfBatched : IDrawableObject
        {
            public bool drawn;
            public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
            {
                spriteBatch.Begin();
                spriteBatch.End();
                drawn = true;
            }
        }

        class Lines : IDrawableObject
        {
            public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
            {
                // The line runs along y = 8.5, the centre of pixel row 8, across the full width
                // that the projection maps onto the 16-pixel target.
                DebugShapeRenderer.AddLine(new Vector2(0, 8.5f), new Vector2(16, 8.5f), Color.White);
                DebugShapeRenderer.Draw(1 / 60f, Matrix.Identity, Matrix.CreateOrthographicOffCenter(0, 16, 16, 0, 0, 1));
            }
        }

        [Fact]
        public void ManagerLeavesSelfBatchedLayersAloneAndDrawsDebugLines()
        {
            GraphicsThread.Run(game =>
            {
                GraphicsDevice device = game.GraphicsDevice;
                // The renderer gets the device before any line is added or drawn.
                DebugShapeRenderer.Initialize(device);
                RenderTarget2D target = new RenderTarget2D(device, 16, 16);
                SelfBatched interfaceLayer = new SelfBatched(), nebula = new SelfBatched();
                GraphicsManager graphics = new GraphicsManager();
                // Each layer gets a different draw method and camera setting, and the last one
                // uses AddDepth's defaults.
                graphics.AddDepth(new Lines(), null, DrawMethod.BeforeParticles, CameraMethod.AffectedByCamera_NonHalf);
                graphics.AddDepth(interfaceLayer, null, DrawMethod.PausedWorld, CameraMethod.NotAffectedByCamera);
                graphics.AddDepth(nebula);

                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                graphics.Draw(new SpriteBatch(device), Matrix.Identity, Matrix.Identity);
                device.SetRenderTarget(null);

                Assert.True(interfaceLayer.drawn && nebula.drawn);
                Color[] pixels = new Color[256];
                target.GetData(pixels);
                // Row 8 holds the line, and row 2 is well away from it.
                Assert.Equal(Color.White, pixels[8 * 16 + 8]);
                Assert.Equal(Color.Black, pixels[2 * 16 + 8]);

                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                // No line has been added since the last Draw, and the matrices are now identity.
                DebugShapeRenderer.Draw(1 / 60f, Matrix.Identity, Matrix.Identity);
                device.SetRenderTarget(null);
                target.GetData(pixels);
                Assert.Equal(Color.Black, pixels[8 * 16 + 8]);
            });
        }
    }
}
