/*
 * Carries the settings for drawing one sprite: source rectangle, offset, tint, rotation, origin,
 * scale and flip effects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public struct QuadrantGraphic
    {
        public Rectangle animRect;
        public Vector2 relativePosition;
        public Color color;
        public float rotation;
        public Vector2 origin;
        public float scale;
        public SpriteEffects spriteEffects;
    }
}
