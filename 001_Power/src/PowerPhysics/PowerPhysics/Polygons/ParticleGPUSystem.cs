using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Linq;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using PowerRuntime;

namespace Power
{
    /// <summary>
    /// Vertex struct for particles, to use the graphics card
    /// </summary>
    struct ParticleGPUVertex
    {
        public Short2 Corner;
        public Vector2 Position;
        public Vector2 Velocity;
        public Color Color;
        public Color Random;
        public float Time;
        public float ScaleFactor;

        public const int SizeInBytes = 36;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
        (
            new VertexElement(0, VertexElementFormat.Short2, VertexElementUsage.Position, 2),
            new VertexElement(4, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.Normal, 0),
            new VertexElement(20, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(24, VertexElementFormat.Color, VertexElementUsage.Color, 1),
            new VertexElement(28, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(32, VertexElementFormat.Single, VertexElementUsage.Position, 1)
        );
    }
}
