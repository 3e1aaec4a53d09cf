using System;

using Microsoft.Xna.Framework;

using Power;

namespace Solar2
{
    /// <summary>
    /// Holds the world's bounding areas (rings around mission targets and challenge zones), updates them
    /// and draws them in the world. Areas that fade with the interface follow Toggle, as the indicators do.
    /// </summary>
    public class BoundingAreaManager : PooledDepthContainer<BoundingArea>
    {
        public World world;

        private bool isVisible;
        private EasedFloat transition = new EasedFloat(0.2f, Ease.quadEaseOut);

        public BoundingAreaManager(World world)
        {
            this.world = world;

            // Ten areas are built up front; GetFromPool adds five more whenever the pool runs dry.
            BoundingArea[] areas = new BoundingArea[10];
            for (int i = 0; i < areas.Length; i++)
            {
                areas[i] = new BoundingArea(this);
            }
            FillPool(areas);
            // Starts hidden: areas that fade with the interface draw at alpha 0 until the first
            // Toggle.
            transition.AbsoluteValue = 0;
            transition.Value = 0;
        }

        /// <summary>
        /// Shows or hides the areas that fade with the interface (only used by the interface)
        /// </summary>
        public void Toggle()
        {
            if (isVisible)
            {
                isVisible = false;
                // Snap to the finished end before easing, so each toggle plays a full fade even if
                // the last one is still running.
                transition.AbsoluteValue = 1;
                transition.Value = 0;
            }
            else
            {
                isVisible = true;
                transition.AbsoluteValue = 0;
                transition.Value = 1;
            }
        }

        public void Update(float elapsed)
        {
            transition.Update(elapsed);

            // Iterate backwards: BoundingArea.Update may call ReturnObject, which takes the area
            // out of objects during the loop.
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                objects[i].Update(elapsed, transition.Value);
            }
        }

        /// <summary>
        /// Adds an area that follows a target, radius away from its edge; it fades away when the target is destroyed.
        /// </summary>
        public BoundingArea AddBoundingArea(GameObject target, Color color, float radius)
        {
            BoundingArea area = GetFromPool();
            area.Activate(target, color, radius);
            return area;
        }

        public BoundingArea AddBoundingArea(Vector2 targetPosition, Color color, float radius)
        {
            BoundingArea area = GetFromPool();
            area.Activate(targetPosition, color, radius);
            return area;
        }

        private BoundingArea GetFromPool()
        {
            if (IsPoolEmpty())
            {
                for (int i = 0; i < 5; i++)
                {
                    AddToPool(new BoundingArea(this));
                }
            }
            return GetNewObject();
        }
    }
}
