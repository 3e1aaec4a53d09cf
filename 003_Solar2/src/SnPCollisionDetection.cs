using System.Collections.Generic;
using Power;

namespace Solar2
{
    /// <summary>
    /// e1 is the extent whose lower bound was being swept, and e2 one already open.
    /// </summary>
    public struct ExtentPair
    {
        public Extent e1;
        public Extent e2;

        public ExtentPair(Extent extent1, Extent extent2)
        {
            e1 = extent1;
            e2 = extent2;
        }
    }

    /// <summary>
    /// An axis-aligned box. Only its X bounds go into the sorted sweep list; Y bounds are compared
    /// directly.
    /// </summary>
    public class Extent
    {
        //bounds of the extent on each axis
        public ExtentBound lowerX;
        public ExtentBound upperX;
        public ExtentBound lowerY;
        public ExtentBound upperY;
        //reference to parent object
        public Body parent;

        public Extent()
        {
            lowerX = new ExtentBound(this);
            upperX = new ExtentBound(this);
            lowerY = new ExtentBound(this);
            upperY = new ExtentBound(this);
        }

        /// <summary>
        /// Call this before FindCollisions whenever the body moves. A min above its max breaks the
        /// sweep order.
        /// </summary>
        public void Update(float minX, float maxX, float minY, float maxY)
        {
            lowerX.value = minX;
            upperX.value = maxX;
            lowerY.value = minY;
            upperY.value = maxY;
        }
    }

    public class ExtentBound : System.IComparable<ExtentBound>
    {
        public float value;                 //world/local coordinates of the bound
        public bool isMin;                  //is the bound the lower min value or the higher max value of the extent
        public Extent item;                 //reference so we can refer back to the owning extent

        public ExtentBound(Extent item)
        {
            this.item = item;
        }

        /// <summary>
        /// Orders by value alone. With equal values, whether touching extents pair up depends on
        /// sort order.
        /// </summary>
        public int CompareTo(ExtentBound other)
        {
            return this.value.CompareTo(other.value);
        }
    }

    public class SweepAndPrune
    {
        private GenericPool<Extent> Items;    //Our items
        private List<ExtentBound> BoundsX;  //List that holds our bounds on the X axis
        private List<Extent> openExtents;           //List of extents that are currently "Open"
        private List<ExtentPair> finalCollisions;     //List of colliding extent pairs
        
        #region CONSTRUCTOR
        //constructs a new instance of our sweep and prune element.
        public SweepAndPrune(int totalItems)
        {
            Extent[] items = new Extent[totalItems];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = new Extent();
            }

            Items = new GenericPool<Extent>(items);
            BoundsX = new List<ExtentBound>(totalItems * 2);
            openExtents = new List<Extent>(totalItems);
            // Room for every possible pair. For example, 100 items reserve 10,000 entries.
            finalCollisions = new List<ExtentPair>((totalItems * totalItems));
        }
        #endregion

        #region ADD REMOVE
        /// <summary>
        /// Adds the body sent to the sweep and prune environment and returns its extent
        /// </summary>
        public Extent Add(Body body)
        {
            // The pool grows by 10 when exhausted, so Add never runs out of extents.
            if (Items.IsPoolEmpty())
            {
                for (int i = 0; i < 10; i++)
                {
                    Items.AddToPool(new Extent());
                }
            }
            Extent nextExtent = Items.GetNextItem();
            nextExtent.parent = body;

            // Set on every Add because extents are reused from the pool.
            nextExtent.lowerX.isMin = true;
            nextExtent.upperX.isMin = false;
            nextExtent.lowerY.isMin = true;
            nextExtent.upperY.isMin = false;

            //Add new lower and upper extents
            BoundsX.Add(nextExtent.lowerX);
            BoundsX.Add(nextExtent.upperX);

            return nextExtent;
        }

        public void Remove(Extent item)
        {
            BoundsX.Remove(item.lowerX);
            BoundsX.Remove(item.upperX);
            // parent is cleared so a pooled extent holds no stale body.
            item.parent = null;
            Items.ReturnItem(item);
        }

        #endregion

        #region COLLISIONS
        /// <summary>
        /// Sorts the bounds along the X axis and sweeps them, keeping a list of open extents.
        /// Each newly opened extent is tested against the open ones on the Y axis,
        /// and the overlapping pairs are stored in the final pair list.
        /// </summary>
        public List<ExtentPair> FindCollisions()
        {
            // Bounds move between calls, so the list is re-sorted each time.
            BoundsX.Sort();                     //Update our list of bounds so that they are still in order ascending order
            finalCollisions.Clear();            //Set the number of collisions to 0
            openExtents.Clear();

            for (int i = 0; i < BoundsX.Count; i++)
            {
                ExtentBound currentBound = BoundsX[i];
                // A pair is reported only when the later extent opens, so each overlapping pair
                // appears once.
                if (currentBound.isMin)//If the current element isMin we process it
                {
                    for (int j = 0; j < openExtents.Count; j++)//For each current open element we check for possible collisions
                    {
                        Extent extent1 = currentBound.item;
                        Extent extent2 = openExtents[j];
                        //if the two extents don't overlap on the Y axis, skip them
                        if (extent1.lowerY.value > extent2.upperY.value || extent2.lowerY.value > extent1.upperY.value)
                        {
                            continue;
                        }
                        //Else we Add two references to the two extents that intersect
                        else
                        {
                            finalCollisions.Add(new ExtentPair(extent1, extent2));
                        }
                    }
                    //Add the new extent to the list of open extents
                    openExtents.Add(currentBound.item);
                }
                else //it is a max bound, so the extent closes
                {
                    //Remove it from the open extents list
                    openExtents.Remove(currentBound.item);
                }
            }
            // The same list is cleared and refilled on the next call, so don't keep it.
            return finalCollisions;
        }
        #endregion
    }
}
