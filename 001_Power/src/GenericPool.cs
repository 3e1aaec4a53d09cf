using System.Collections.Generic;
using System.Linq;

namespace Power
{
    /// <summary>
    /// Allows the programmer to create things and then only instantiate them when they are actually used,
    /// instead of making them all at once like a pool does.  Instead, when they are needed, they can
    /// pull them from storage and use them
    /// </summary>
    /// <typeparam name="T">The object you want to store</typeparam>
    public class GenericPool<T> : List<T>
    {
        /// <summary>
        /// Items not yet handed out wait here; items handed out are held in the list itself.
        /// </summary>
        Queue<T> waiting = new Queue<T>();

        /// <summary>
        /// Fills the pool with stuff
        /// </summary>
        public GenericPool(T[] ar)
        {
            FillPool(ar);
        }

        /// <summary>
        /// Does not fill the pool, just instantiates the right thingummies.
        /// </summary>
        public GenericPool()
        {
        }

        /// <summary>
        /// Pass an array of things to fill the pool with
        /// </summary>
        public void FillPool(T[] ar)
        {
            // Replaces the waiting queue, so anything still queued from before is dropped. A null
            // array throws.
            waiting = new Queue<T>(ar);
            // Setting Capacity below the number of items already handed out throws
            // ArgumentOutOfRangeException.
            this.Capacity = ar.Length;
        }

        /// <summary>
        /// Get the next available item that is in the pool
        /// </summary>
        public T GetNextItem()
        {
            // Throws InvalidOperationException when nothing is waiting, so check IsPoolEmpty
            // first.
            T t = waiting.Dequeue();
            base.Add(t);
            return t;
        }

        /// <summary>
        /// Return an item to the pool that was taken out.
        /// </summary>
        public void ReturnItem(T gen)
        {
            waiting.Enqueue(gen);
            // Removes only the first equal entry. The item is queued again even if it was never
            // handed out.
            base.Remove(gen);
        }

        /// <summary>
        /// Return true if there's nothing left in the pool
        /// </summary>
        public bool IsPoolEmpty()
        {
            return waiting.Count == 0;
        }

        /// <summary>
        /// Add something to the pool to be taken out again by a call to GetNextItem()
        /// </summary>
        public void AddToPool(T gen)
        {
            waiting.Enqueue(gen);
        }

        /// <summary>
        /// Clear things in the pool back to the queue, meaning next time you call GetNextItem() you will
        /// start from the beginning of your list, assuming you remove or add nothing from the list.
        /// </summary>
        public void ClearPool()
        {
            // Handed-out items go behind any still waiting, in the order they were taken.
            for (int i = 0; i < Count; i++)
            {
                waiting.Enqueue(this[i]);
            }
            Clear();
        }
    }
}
