using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Power
{
    /// <summary>
    /// An RPCCurve maps a variable to a value the way an XACT runtime parameter control curve does,
    /// so sound effects can be scripted like XACT cues. Each point is (x, y, curve type); the curve
    /// type is the XACT shape of the part that starts at the point and, as in MonoGame's XACT runtime,
    /// every part is evaluated as a straight line. Points are given in increasing x.
    /// </summary>
    public class RPCCurve
    {
        private List<Vector3> points;

        /// <summary>
        /// Creates a curve through the provided points.
        /// </summary>
        public RPCCurve( params Vector3[] points )
        {
            // The points are copied into a new list, so later changes to the passed array do not
            // change the curve.
            this.points = new List<Vector3>( points );
        }

        /// <summary>
        /// Adds a point at the end of the curve.
        /// </summary>
        public void AddPoint( float x, float y, float curveType )
        {
            points.Add( new Vector3( x, y, curveType ) );
        }

        /// <summary>
        /// Value of the curve at x: the first point's y before the curve, the last point's y after it,
        /// and the straight line between the two points around x in between.
        /// </summary>
        public float GetY( float x )
        {
            // The curve needs at least one point; indexing an empty list throws here.
            if ( x <= points[0].X )
            {
                return points[0].Y;
            }

            for ( int i = 1; i < points.Count; i++ )
            {
                // Strict comparison sends an x equal to a point's X to the next part, which starts
                // at that point's y, so the result is the same. Because x already passed the
                // previous point, to.X - from.X is never zero for increasing X. Example: (0,1) to
                // (10,3) at x=5 gives 1 + 2 * 0.5 = 2.
                if ( x < points[i].X )
                {
                    Vector3 from = points[i - 1];
                    Vector3 to = points[i];
                    return MathHelper.Lerp( from.Y, to.Y, ( x - from.X ) / ( to.X - from.X ) );
                }
            }
            return points[points.Count - 1].Y;
        }
    }
}
