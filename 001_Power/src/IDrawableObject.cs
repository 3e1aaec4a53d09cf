using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Power
{
    /// <summary>
    /// Anything the GraphicsManager can draw at a depth. The manager hands it the SpriteBatch
    /// (already begun, unless the object was added with DrawMethod.NoSpriteBatch) and the sprite sheet
    /// it was added with (null if none).
    /// </summary>
    public interface IDrawableObject
    {
        /// <summary>
        /// spriteSheet is null for objects added without one, so check it before use.
        /// </summary>
        void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet);
    }
}
