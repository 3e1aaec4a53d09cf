using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Power
{
    /// <summary>
    /// A pool of drawable objects that is added to the GraphicsManager as a single depth.
    /// The objects are made up front (FillPool, AddToPool) and reused: GetNewObject takes one out of
    /// the pool and makes it active, ReturnObject puts it back. Only the active objects are drawn.
    /// </summary>
    /// <typeparam name="T">The kind of object pooled</typeparam>
    public class PooledDepthContainer<T> : IDrawableObject where T : IDrawableObject
    {
        /// <summary>
        /// The active objects; the ones waiting to be used stay inside the pool
        /// </summary>
        public GenericPool<T> objects = new GenericPool<T>();

        /// <summary>
        /// The number of active objects
        /// </summary>
        public int Count
        {
            get
            {
                return objects.Count;
            }
        }

        /// <summary>
        /// Fills the pool with objects waiting to be used
        /// </summary>
        public void FillPool(T[] newObjects)
        {
            objects.FillPool(newObjects);
        }

        /// <summary>
        /// Returns true if no object is left waiting in the pool
        /// </summary>
        public bool IsPoolEmpty()
        {
            return objects.IsPoolEmpty();
        }

        /// <summary>
        /// Adds one more object to wait in the pool
        /// </summary>
        public void AddToPool(T newObject)
        {
            objects.AddToPool(newObject);
        }

        /// <summary>
        /// Takes the next waiting object out of the pool and makes it active
        /// </summary>
        public T GetNewObject()
        {
            // GenericPool decides what happens when no object is waiting, so check IsPoolEmpty or
            // AddToPool more first if the pool can run dry.
            return objects.GetNextItem();
        }

        /// <summary>
        /// Puts an active object back into the pool to be used again later
        /// </summary>
        public void ReturnObject(T oldObject)
        {
            // Hand back only objects taken from this container with GetNewObject, so that they are
            // drawn again only once they are taken out again.
            objects.ReturnItem(oldObject);
        }

        /// <summary>
        /// Draws every active object, with the sprite sheet the container was added with
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            // Count is read again on every pass instead of being kept in a local. The loop
            // therefore follows the active count even if drawing changes it.
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].Draw(spriteBatch, spriteSheet);
            }
        }
    }
}
