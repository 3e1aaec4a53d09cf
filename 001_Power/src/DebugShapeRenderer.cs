using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
    /// <summary>
    /// Draws debugging lines (motion paths, full orbits, ship targets, bounding circles) in world space.
    /// Shapes are queued with the Add functions at any time during the frame, and every shape queued since
    /// the last Draw is drawn once by the next Draw, then forgotten.
    /// </summary>
    public static class DebugShapeRenderer
    {
        /// <summary>
        /// The number of straight lines a circle is made of
        /// </summary>
        private const int CircleLineCount = 48;

        private static GraphicsDevice graphicsDevice;
        private static BasicEffect effect;

        /// <summary>
        /// Two vertices per line, as a line list
        /// </summary>
        private static List<VertexPositionColor> vertices = new List<VertexPositionColor>(1024);
        /// <summary>
        /// Kept between frames so Draw has an array to hand DrawUserPrimitives without allocating
        /// one each frame. It only ever grows.
        /// </summary>
        private static VertexPositionColor[] vertexArray = new VertexPositionColor[1024];

        /// <summary>
        /// Sets up the effect the lines are drawn with. Call once the GraphicsDevice exists.
        /// </summary>
        public static void Initialize(GraphicsDevice graphics)
        {
            graphicsDevice = graphics;
            // Draw uses the device and effect set here, so Initialize must run before the first
            // Draw that has shapes queued.
            effect = new BasicEffect(graphics);
            effect.VertexColorEnabled = true;
            effect.TextureEnabled = false;
            effect.LightingEnabled = false;
            effect.World = Matrix.Identity;
        }

        /// <summary>
        /// Queues a line between two world points
        /// </summary>
        public static void AddLine(Vector2 a, Vector2 b, Color color)
        {
            vertices.Add(new VertexPositionColor(new Vector3(a, 0), color));
            vertices.Add(new VertexPositionColor(new Vector3(b, 0), color));
        }

        /// <summary>
        /// Queues a circle around a world point
        /// </summary>
        public static void AddCircle(Vector2 center, float radius, Color color)
        {
            Vector2 previous = center + new Vector2(radius, 0);
            // Starts at 1 because the point at angle 0 is set above. The last step lands on 2π,
            // which closes the circle back at its start. Each circle queues 48 lines, or 96
            // vertices.
            for (int i = 1; i <= CircleLineCount; i++)
            {
                float angle = MathHelper.TwoPi * i / CircleLineCount;
                Vector2 next = center + new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
                AddLine(previous, next, color);
                previous = next;
            }
        }

        /// <summary>
        /// Queues the outline of a bounding sphere as seen in the 2D world: the circle of its
        /// centre and radius
        /// </summary>
        public static void AddBoundingSphere(BoundingSphere sphere, Color color)
        {
            // The sphere's Z is dropped, and every shape is drawn at z = 0.
            AddCircle(new Vector2(sphere.Center.X, sphere.Center.Y), sphere.Radius, color);
        }

        /// <summary>
        /// Draws every shape queued since the last Draw and empties the queue.
        /// </summary>
        /// <param name="elapsed">Seconds since the last frame (the shapes last a single frame)</param>
        /// <param name="view">The view matrix</param>
        /// <param name="projection">The projection matrix from world to clip space</param>
        public static void Draw(float elapsed, Matrix view, Matrix projection)
        {
            // Returning early skips the state changes, and with nothing queued there is nothing to
            // clear.
            if (vertices.Count == 0)
                return;

            if (vertexArray.Length < vertices.Count)
            {
                // Doubling leaves room to spare. For example, 1500 queued vertices make a
                // 3000-long array, so later frames with up to 3000 vertices need no new one.
                vertexArray = new VertexPositionColor[vertices.Count * 2];
            }
            vertices.CopyTo(vertexArray);

            graphicsDevice.BlendState = BlendState.AlphaBlend;
            // With depth testing off, the lines show no matter what depth is already in the
            // buffer.
            graphicsDevice.DepthStencilState = DepthStencilState.None;

            effect.View = view;
            effect.Projection = projection;
            for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
            {
                effect.CurrentTechnique.Passes[i].Apply();
                // The count is halved because each line takes two vertices. AddLine always adds
                // pairs, so the count is even. Only the first vertices.Count entries of the
                // possibly larger array are read.
                graphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, vertexArray, 0, vertices.Count / 2);
            }

            // Clear keeps the list's capacity for the next frame.
            vertices.Clear();
        }
    }
}
