/*
 * Keeps the drawing state for one sprite from a shared sprite sheet: which animation, tint, alpha,
 * flip and rotation. It holds these as a small value type. The animation's source rectangle and
 * origin are looked up lazily on the first Draw and cached. SetAnim clears that cache only when it
 * switches to a different index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Solar2
{
    /// <summary>
    /// Lightweight graphic state: anim index (-1 for no anim), color, alpha, flip, rotation and rotation speed
    /// </summary>
    public struct DynamicGraphic
    {
        /// <summary>
        /// A value of -1 makes Draw return at once. Any other value must be a valid animation index
        /// in the sheet later passed to Draw.
        /// </summary>
        int animIndex;
        private Anim anim;
        private Rectangle rect;
        private Vector2 origin;

        public Color color;
        public float alpha;
        public SpriteEffects flip;
        public float rotation;
        public float rotationSpeed;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="animIndex">-1 for no animation</param>
        /// <param name="rotation"></param>
        /// <param name="color"></param>
        public DynamicGraphic(int animIndex, float rotation, Color color)
        {
            this.animIndex = animIndex;
            this.rotation = rotation;
            this.color = color;

            rotationSpeed = 0;
            alpha = 1;
            flip = SpriteEffects.None;
            // The cache starts empty so that Draw fills it from whichever sheet it is first given.
            anim = null;
            rect = Rectangle.Empty;
            origin = Vector2.Zero;
        }

        public void SetColor(Color color) { this.color = color; }
        public void SetAlpha(float alpha) { this.alpha = alpha; }
        public void SetFlip(SpriteEffects newFlip) { flip = newFlip; }
        public void SetAnim(int newAnimIndex)
        {
            if (this.animIndex != newAnimIndex)
            {
                this.animIndex = newAnimIndex;
                // Clearing the cached anim makes the next Draw fetch the rectangle and origin
                // again. Passing the current index keeps the cached values.
                this.anim = null;
            }
        }
        public void SetRotation(float rotation) { this.rotation = rotation; }
        public int GetAnimIndex() { return animIndex; }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 position, float scale)
        {
            if (animIndex == -1)
            {
                return;
            }

            // Because this is a struct, the cache filled here persists only when Draw is called on
            // the stored variable itself, not on a copy.
            if (anim == null)
            {
                anim = spritesheet.GetAnim(animIndex);
                rect = anim.GetRectangle();
                origin = anim.GetOrigin();
            }

            // Alpha is applied by scaling the tint, so for example alpha 0.5 halves every channel
            // of color. Layer depth is always 1.
            spriteBatch.Draw(spritesheet.Texture, position, rect, color * alpha, rotation, origin, scale, flip, 1);
        }
    }
}
