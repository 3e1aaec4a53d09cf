/*
 * Holds an axis-aligned bounding box as min and max corners, set directly or found by scanning
 * points, and tests overlap with another box or whether a point is inside, counting edges as
 * inside.
 */
using Microsoft.Xna.Framework;

namespace Power
{
    public class AABB
    {
        public Vector2 min = Vector2.Zero;
        public Vector2 max = Vector2.Zero;

        public AABB(Vector2[] points)
        {
            UpdateAABB(points);
        }

        public AABB(Vector2 min, Vector2 max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// Starting min at float.MaxValue and max at float.MinValue lets the first point set both
        /// corners; with an empty array the box stays inverted and Contains returns false.
        /// </summary>
        public void UpdateAABB(Vector2[] points)
        {
            min.X = float.MaxValue;
            min.Y = float.MaxValue;
            max.X = float.MinValue;
            max.Y = float.MinValue;

            for (int i = 0; i < points.Length; ++i)
            {
                Vector2 temp = points[i];

                if (temp.X < min.X)
                    min.X = temp.X;

                if (temp.X > max.X)
                    max.X = temp.X;

                if (temp.Y < min.Y)
                    min.Y = temp.Y;

                if (temp.Y > max.Y)
                    max.Y = temp.Y;
            }
        }

        /// <summary>
        /// Boxes only sharing an edge count as intersecting because separation needs a strict gap,
        /// e.g. max.X 5 against the other's min.X 5 gives true.
        /// </summary>
        public bool Intersects(AABB aabb)
        {
            return !(min.X > aabb.max.X || max.X < aabb.min.X ||
                    min.Y > aabb.max.Y || max.Y < aabb.min.Y);
        }

        public bool Contains(Vector2 point)
        {
            return min.X <= point.X && max.X >= point.X &&
                   min.Y <= point.Y && max.Y >= point.Y;
        }
    }
}
