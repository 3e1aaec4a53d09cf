using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Power
{
    /// <summary>
    /// A list of drawable objects that is added to the GraphicsManager as a single depth, so all of
    /// them are drawn together, in the order they were added.
    /// </summary>
    /// <typeparam name="T">The kind of object held</typeparam>
    public class BasicDepthContainer<T> : IDrawableObject where T : IDrawableObject
    {
        /// <summary>
        /// The objects held, in drawing order
        /// </summary>
        public List<T> objects = new List<T>();

        /// <summary>
        /// Adds an object to be drawn with the others
        /// </summary>
        public void AddObject(T newObject)
        {
            // Duplicates are allowed, so the same object added twice is drawn twice.
            objects.Add(newObject);
        }

        /// <summary>
        /// Draws every object held, with the sprite sheet the container was added with
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            // Objects are drawn in list order, each with the same batch and sprite sheet. The list
            // is public, so callers may reorder or remove entries between draws.
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].Draw(spriteBatch, spriteSheet);
            }
        }
    }
}
