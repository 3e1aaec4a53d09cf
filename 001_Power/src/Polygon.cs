/*
 * Models 2D polygon bodies and supplies shape helpers and a view camera. Polygon keeps its shape
 * in localPoints and rebuilds the world-space points, AABB and bounding radius from rotation, then
 * scale, then translation (SetPoints and UpdatePoints). Update integrates accumulated force into
 * velocity and position but leaves points stale until UpdatePoints runs. The collision queries
 * only read the collisions list, which is filled outside this class. TriangulatePoints sets the
 * winding, ear-clips the outline into triangles, then merges neighbours while the union stays
 * convex. WorldCamera derives its visible rectangle from the shared DefaultWidth/DefaultHeight
 * divided by zoom and adds a fading random shake offset to its matrices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Power
{
    /// <summary>
    /// The world shape is a cache: any change to localPoints, rotation, scale or position shows in
    /// points, aabb and radius only after SetPoints or UpdatePoints.
    /// </summary>
    public class Polygon
    {
        /// <summary>
        /// Velocity is applied per second of elapsed time in Update, while force is added to
        /// velocity once per Update call and then cleared.
        /// </summary>
        public Vector2 position = Vector2.Zero;
        public Vector2 velocity = Vector2.Zero;
        public Vector2 force = Vector2.Zero;
        public float rotation;
        public float rotationSpeed;
        public float scale = 1.0f;
        /// <summary>
        /// Update scales force by invmass, so 0 makes the body ignore forces, and AddAcceleration
        /// returns early for it.
        /// </summary>
        public float invmass = 1F;

        /// <summary>
        /// Both caches start at float.MaxValue so the first UpdatePoints call builds scaleMatrix
        /// and rotationMatrix; SetPoints builds m directly and does not touch these caches.
        /// </summary>
        float previousScale = float.MaxValue;
        float previousRotation = float.MaxValue;

        // Transformation matrices and the complete transformation matrix
        private Matrix m, scaleMatrix, translationMatrix, rotationMatrix;

        // Local Polygon points relative to parent
        private Vector2[] localPoints;
        // Transformed polygon point relative to world
        public Vector2[] points;
        // Total points making up Polygon
        public int totalPoints;
        // Axis-aligned bounding box 
        public AABB aabb;

        // Bounding circle
        private float localRadius;
        /// <summary>
        /// Bounding circle centred on position: the farthest local vertex from the local origin,
        /// times scale.
        /// </summary>
        public float radius;

        // Friction coefficients
        public float friction = 0.05F;
        public float restitution = 0.9f;

        /// <summary>
        /// Update multiplies velocity by these factors once per call, whatever elapsed is: 1 keeps
        /// the speed, and 0.9 removes 10% each call.
        /// </summary>
        public float horizontalFriction = 1.0F;
        public float verticalFriction = 1.0F;

		// Horizontal Flip Detection
		public bool isHorizontalFlipped;
		/// <summary>
		/// These flags only track parity: each flip call toggles them, so two flips restore both
		/// the flag and the points.
		/// </summary>
		public bool isVerticalFlipped;

        // Is Sensor? Will this poloygon generate collision data?
        public bool isSensor = false;
        // Is affected by gravity?
        public bool affectedByGravity = true;

        // An object that links to this Polygon
        public Object parent = null;

        // Ignores one polygon
        public Polygon ignorePolygon;

        // Material (for friction purposes)
        public Material material = Material.All;

        // This is currently somewhat inefficient memory wise
        // We could keep a pool of Collisions so we don't have to
        // allocate a new one every time a collision is created.
        public List<Collision> collisions = new List<Collision>(10);

		
        /// <summary>
        /// aabb is built from local points first so SetPoints has an AABB to refresh; SetPoints
        /// then fills it from world points. invmass keeps its default of 1.
        /// </summary>
        public Polygon(Vector2[] localPoints, Vector2 position)
        {
            this.position = position;
            this.aabb = new AABB(localPoints);

            SetPoints(localPoints);
        }

        /// <summary>
        /// Same as the other constructor, but invmass is set before SetPoints; 0 gives a body that
        /// forces do not move.
        /// </summary>
        public Polygon(Vector2[] localPoints, Vector2 position, float invmass)
        {
            this.invmass = invmass;
            this.position = position;
            this.aabb = new AABB(localPoints);

            SetPoints(localPoints);
        }

        /// <summary>
        /// Copies the new shape into this polygon's own arrays and recomputes world points, radius
        /// and AABB with the current rotation, scale and position.
        /// </summary>
        public void SetPoints(Vector2[] newLocalPoints)
        {
            // The arrays are replaced only when the vertex count changes, so same-size calls reuse
            // them.
            if (this.localPoints == null || (this.localPoints != null && this.localPoints.Length != newLocalPoints.Length))
            {
                this.localPoints = new Vector2[newLocalPoints.Length];
            }
            if (this.points == null || (this.points != null && this.points.Length != newLocalPoints.Length))
            {
                this.points = new Vector2[newLocalPoints.Length];
            }

            for (int i = 0; i < newLocalPoints.Length; i++)
            {
                this.localPoints[i] = newLocalPoints[i];
            }

            for (int i = 0; i < newLocalPoints.Length; i++)
            {
                this.points[i] = newLocalPoints[i];
            }

            // Reset before taking the maximum vertex length, so a shrunken shape can get a smaller
            // radius.
            this.localRadius = 0.0f;
            for (int i = 0; i < localPoints.Length; i++)
            {
                this.points[i] = new Vector2(localPoints[i].X, localPoints[i].Y);
                // Calculate new circle radius
                if (localPoints[i].Length() > this.localRadius) this.localRadius = localPoints[i].Length();
            }
            // XNA multiplies row vectors, so each point is rotated, then scaled, then translated;
            // UpdatePoints uses the same order.
            m = Matrix.Identity * Matrix.CreateRotationZ(this.rotation) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(this.position.X, this.position.Y, 0);

            // Writes into points in place; the copy loop above made it the same length as
            // localPoints.
            Vector2.Transform(localPoints, ref m, points);

            this.radius = this.localRadius * scale;

            aabb.UpdateAABB(points);
        }

        ////////////
        // Friction
        ////////////
        public void SetFriction(float friction, float restitution, float horizontalFriction, float verticalFriction)
        {
            this.friction = friction;
            this.restitution = restitution;

            this.horizontalFriction = horizontalFriction;
            this.verticalFriction = verticalFriction;
        }

        ////////////
        // Collisions
        ////////////
        public bool IsColliding()
        {
            // True as soon as any collision is recorded, with any material.
            return collisions.Count == 0 ? false : true;
        }

        /// <summary>
        /// Compares the other polygon's material with ==, so only an exact match counts.
        /// </summary>
        public bool IsColliding(Material material)
        {
            if (collisions.Count == 0) return false;
            for (int i = 0; i < collisions.Count; i++)
            {
                if (collisions[i].polygon.material == material) return true;
            }
            return false;
        }
        /// <summary>
        /// Not airborne when any contact normal, turned to point from the other body toward this
        /// one, lines up with up by more than steepFactor; with no contacts it is airborne.
        /// </summary>
        public bool IsAirborne(float steepFactor)
        {
            if (collisions.Count == 0) return true;

            // Up is negative Y, so this code treats Y as growing downward.
            Vector2 up = new Vector2(0, -1);

            for (int i = 0; i < collisions.Count; i++)
            {
                Vector2 normal = collisions[i].normal;
                Vector2 temp = Vector2.Subtract(position, collisions[i].polygon.position);
                temp.Normalize();
                // Same flip as FindAwayDirection, which computes this product inline: the normal
                // is made to point from the other polygon's centre toward this one.
                if (Funk.Dot(normal, temp) < 0) normal = Vector2.Negate(normal);

                float dot = Funk.Dot(normal, up);
                if (dot > steepFactor) return false;
            }

            return true;
        }
        /// <summary>
        /// Only the first recorded collision is used; with none, dir stays zero and the result is
        /// false.
        /// </summary>
        public bool FindAwayDirection(out Vector2 dir)
        {
            dir = Vector2.Zero;
            if (collisions.Count == 0) return false;
            dir = collisions[0].normal;
            Vector2 temp;
            Vector2.Subtract(ref this.position, ref collisions[0].polygon.position, out temp);
            temp.Normalize();
            // Example: normal (0,1) with this polygon above the other gives temp (0,-1) and dot
            // -1, so dir is negated to (0,-1), pointing away.
            float dot = dir.X * temp.X + dir.Y * temp.Y;
            if (dot < 0) dir = Vector2.Negate(dir);
            return true;
        }

        /// <summary>
        /// Forces add up until the next Update, which applies and clears them.
        /// </summary>
        public void AddForce(Vector2 newForce)
        {
            this.force.X += newForce.X;
            this.force.Y += newForce.Y;
        }

        /// <summary>
        /// Divides by invmass so that Update's multiply by invmass gives back the acceleration:
        /// invmass 0.5 and acceleration (0,10) store force (0,20), and velocity gains (0,10). The
        /// early return avoids dividing by zero.
        /// </summary>
        public void AddAcceleration(Vector2 newAcc)
        {
            if (invmass == 0) return;
            this.force.X += newAcc.X / invmass;
            this.force.Y += newAcc.Y / invmass;
        }

        public void AddForceAlongCollision(Vector2 newForce)
        {
            

        }

        /// <summary>
        /// Updates scaled points and global AABB. MUST be called if scale, rotation, or position
        /// change! Also updates radius for circle testing. Note: Use update function to automatically
        /// call !
        /// </summary>
        public void UpdatePoints()
        {
            // This should check if any cache updating is necessary

            if (scale != previousScale)
            {
                // The scale matrix and radius are rebuilt only when scale differs from the cached
                // value.
                previousScale = scale;
                Matrix.CreateScale(scale, out scaleMatrix);
                
                this.radius = this.localRadius * scale;
            }

            if (rotation != previousRotation)
            {
                previousRotation = rotation;
                Matrix.CreateRotationZ(rotation, out rotationMatrix);
            }

            // Translation is rebuilt on every call, because position is expected to change each
            // frame.
            Matrix.CreateTranslation(this.position.X, this.position.Y, 0, out translationMatrix);

            

            // Same rotation, scale, translation order as SetPoints, so both paths give the same
            // world points.
            Matrix.Multiply(ref rotationMatrix, ref scaleMatrix, out m);
            Matrix.Multiply(ref m, ref translationMatrix, out m);

            // Transform local points to world
            Vector2.Transform(localPoints, ref m, points);

            aabb.UpdateAABB(points);
        }

        /// <summary>
        /// Rejects points outside the AABB before the exact test; both read world points, so
        /// UpdatePoints must be current.
        /// </summary>
        public bool CheckPoint(Vector2 p)
        {
            // Check AABB
            // -- I'm not sure if this is quicker or not
            if (aabb != null)
            {
                if (p.X < aabb.min.X || p.X > aabb.max.X || p.Y < aabb.min.Y || p.Y > aabb.max.Y)
                {
                    return false;
                }
            }
            return PointInObject(p);
        }

        /// <summary>
        /// Even-odd crossing test: counts edges that a horizontal ray from point toward +X crosses,
        /// and an odd count means inside. Example: square (0,0),(1,0),(1,1),(0,1) and point
        /// (0.5,0.5): only edge (1,0)-(1,1) crosses at x = 1 ≥ 0.5, so the result is true.
        /// </summary>
        public bool PointInObject(Vector2 point)
        {
            // Set a far-away point to the right of the specified
            // 'point'.
            Vector2 newPoint = new Vector2();
            // The ray ends a million units right of the polygon's position, so points beyond that
            // are never counted.
            newPoint.X = position.X + 1000000;
            newPoint.Y = position.Y;

            bool inObject = false;

            // Do the line segment intersection over each segment of the polygon

            Vector2 lastVec = points[0];

            Vector2 thisVec = new Vector2();

            int totalPoints = points.Length;
            for (int i = 0; i < totalPoints; i++)
            {
                if (i < totalPoints - 1)
                    thisVec = points[i + 1];
                else
                    thisVec = points[0];

                // The half-open Y test counts a vertex shared by two edges once and skips
                // horizontal edges, so the slope below never divides by zero.
                if ((lastVec.Y <= point.Y && thisVec.Y > point.Y) ||
                       (lastVec.Y > point.Y && thisVec.Y <= point.Y))
                {
                    float slope = (thisVec.X - lastVec.X) / (thisVec.Y - lastVec.Y);
                    float intersectX = lastVec.X + (point.Y - lastVec.Y) * slope;
                    if (intersectX >= point.X && intersectX <= newPoint.X)
                        inObject = !inObject;
                }
                lastVec = thisVec;
            }

            return inObject;
        }

		/// <summary>
		/// Centers this Polygon around point 0,0.
		/// Will also update points and offset position.
		/// </summary>
        public void CenterPolygon()
        {
            // Uses the plain vertex average, not the area centroid: (0,0),(2,0),(2,2) gives (4/3,
            // 2/3).
            float cx = 0, cy = 0;
            for (int i = 0; i < localPoints.Length; i++)
            {
                cx += localPoints[i].X;
                cy += localPoints[i].Y;
            }
            cx /= (float)localPoints.Length;
            cy /= (float)localPoints.Length;

            for (int i = 0; i < localPoints.Length; i++)
            {
                localPoints[i].X -= cx;
                localPoints[i].Y -= cy;
            }
            // Position moves by the same amount that was taken off the local points.
            position.X += cx;
            position.Y += cy;

            UpdatePoints();
        }

        /// <summary>
        /// Mirrors only localPoints; world points, AABB and radius stay as they were until
        /// UpdatePoints or SetPoints runs. Mirroring also reverses the vertex winding.
        /// </summary>
        public void HorizontalFlip()
        {
            for (int i = 0; i < localPoints.Length; i++)
            {
                localPoints[i].X = -localPoints[i].X;
            }
			isHorizontalFlipped = !isHorizontalFlipped;
        }

        public void VerticalFlip()
        {
            for (int i = 0; i < localPoints.Length; i++)
            {
                localPoints[i].Y = -localPoints[i].Y;
            }
			isVerticalFlipped = !isVerticalFlipped;
        }
        /// <summary>
        /// Updates polygon position and rotation (doesn't update
        /// scale)
        /// </summary>
        /// <param name="elapsed">Seconds elapsed from last frame</param>
        public void Update(float elapsed)
        {
            // Velocity
            velocity.X += force.X * invmass;
            // Force is added once per call and is not scaled by elapsed, so it acts like an
            // impulse per frame.
            velocity.Y += force.Y * invmass;
            // Damping is applied after the force, so the new push is damped too. Example: invmass
            // 1, force (0,10), factor 0.98 gives velocity (0,9.8).
            velocity.X *= horizontalFriction;
            velocity.Y *= verticalFriction;
            // Cleared so each frame's forces must be added again before the next Update.
            force.X = 0;
            force.Y = 0;

            // Uses the velocity that was just updated, so with elapsed 0.5 the example above moves
            // the body 4.9 units.
            position.X += velocity.X * elapsed;
            position.Y += velocity.Y * elapsed;

            // Only the rotation value changes; points still need UpdatePoints.
            rotation += rotationSpeed * elapsed;
        }





        /// <summary>
        /// Reverses the caller's array in place when it has the wrong winding, so the caller sees
        /// the reordered points.
        /// </summary>
        public static Polygon[] TriangulatePoints(Vector2[] points)
        {
            if (!IsCCWWinding(points))
            {
                Array.Reverse(points);
            }
            // First cuts the outline into triangles, then merges neighbouring triangles into
            // larger convex pieces.
            Polygon[] triangular = EarClipping.TriangulatePolygon(points);
            Polygon[] polygonized = EarClipping.PolygonizeTriangles(triangular);

            return polygonized;
        }
        /// <summary>
        /// A zero cross product counts as not positive, so collinear vertices can make a shape that
        /// is otherwise convex fail this test.
        /// </summary>
        public static bool IsConvex(Vector2[] points)
        {
            bool isPositive = false;
            for (int i = 0; i < points.Length; i++)
            {
                int lower = (i == 0) ? (points.Length - 1) : (i - 1);
                int middle = i;
                int upper = (i + 1) % points.Length;

                float dx0 = points[middle].X - points[lower].X;
                float dy0 = points[middle].Y - points[lower].Y;
                float dx1 = points[upper].X - points[middle].X;
                float dy1 = points[upper].Y - points[middle].Y;
                float cross = dx0 * dy1 - dx1 * dy0;
                // Cross product should have same sign
                // for each vertex if poly is convex
                if (i == 0)
                {
                    isPositive = cross > 0;
                }
                else if (isPositive != (cross > 0))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Shoelace sum, twice the signed area. Example: (0,0),(0,1),(1,1),(1,0) sums to -2, which
        /// is reported as counter-clockwise; with Y growing downward this is the order that looks
        /// counter-clockwise on screen.
        /// </summary>
        public static bool IsCCWWinding(Vector2[] points)
        {
            int i, j;
            float area = 0;

            for (i = 0; i < points.Length; i++)
            {
                j = (i + 1) % points.Length;
                area += points[i].X * points[j].Y;
                area -= points[i].Y * points[j].X;
            }
            return (area < 0);
        }
    }

    /// <summary>
    /// Stateless helpers; every method is static.
    /// </summary>
    public class EarClipping
    {
        public EarClipping()
        {

        }

        /// <summary>
        /// Needs at least 3 points in the winding IsCCWWinding reports as true. Each pass clips the
        /// first ear found, so n points give n-2 triangles; if no ear is found it throws.
        /// </summary>
        public static Polygon[] TriangulatePolygon(Vector2[] points)
        {
            List<Polygon> triangles = new List<Polygon>();
            List<Vector2> pointList = new List<Vector2>(points); // Easier erasing

            while (pointList.Count > 3)
            {
                int earIndex = -1;
                for (int i = 0; i < pointList.Count; i++)
                {
                    // ToArray and isEar's test polygon are created for each candidate, so the cost
                    // grows about with the cube of the point count.
                    if (isEar(i, pointList.ToArray()))
                    {
                        earIndex = i;
                        break;
                    }
                }
                if (earIndex == -1)
                    throw (new Exception("Ear not found in ear clipping"));

                // next and previous point indices in 'pointList'
                int prevPoint = (earIndex == 0) ? (pointList.Count - 1) : (earIndex - 1);
                int nextPoint = (earIndex == pointList.Count - 1) ? (0) : (earIndex + 1);

                // Get the triangle and add it to the triangle list
                Vector2[] p = new Vector2[3];
                // Order (ear, next, prev) is a rotation of (prev, ear, next), so each triangle
                // keeps the input winding.
                p[0] = pointList[earIndex];
                p[1] = pointList[nextPoint];
                p[2] = pointList[prevPoint];

                // At Vector2.Zero with rotation 0 and scale 1, the triangle's world points equal
                // the given coordinates, which add and PointInObject rely on.
                Polygon triangle = new Polygon(p, Vector2.Zero);

                triangles.Add(triangle);

                pointList.RemoveAt(earIndex);
            }
            Vector2[] lastTri = new Vector2[3];
            // (1,2,0) is again a rotation of the remaining order, which keeps the winding.
            lastTri[0] = pointList[1];
            lastTri[1] = pointList[2];
            lastTri[2] = pointList[0];
            Polygon last = new Polygon(lastTri, Vector2.Zero);
            triangles.Add(last);

            return triangles.ToArray();
        }

        // Just concatenates 2 polys if they share a vertice.
        public static Polygon add(Polygon tri, Polygon poly)
        {
            // m and t hold the first shared vertex's index in poly and tri; n and s hold the last.
            // Matching is exact float equality, and fewer than two matches returns null.
            int m = -1, n = -1, t = -1, s = -1;
            for (int i = 0; i < poly.points.Length; i++)
            {
                for (int j = 0; j < tri.points.Length; j++)
                {
                    if (poly.points[i].Equals(tri.points[j]))
                    {
                        if (m == -1)
                        {
                            m = i;
                            t = j;
                        }
                        else
                        {
                            n = i;
                            s = j;
                        }
                    }
                }
            }
            // When the shared edge is the closing edge (last to first), the new vertex must go in
            // at index 0, between them.
            if (m == 0 && n == poly.points.Length - 1)
            {
                m = poly.points.Length - 1;
                n = 0;
            }
            if (n == -1)
            {
                return null;
            }
            // find the non-shared point
            int c = 0;
            // Picks the triangle index that is neither t nor s: with t=0, s=1, c moves 0, then 1,
            // then 2.
            if (c == t || c == s) c = 1;
            if (c == t || c == s) c = 2;
            List<Vector2> vecs = new List<Vector2>(poly.points);
            // Inserting at n places the triangle's free vertex between the two shared vertices.
            vecs.Insert(n, tri.points[c]);
            return new Polygon(vecs.ToArray(), Vector2.Zero);
        }

        /// <summary>
        /// Greedy merge: each outer pass seeds a piece from the first uncovered triangle, then
        /// tries every remaining triangle once, in index order. A triangle rejected early is not
        /// retried after later merges. Each pass covers at least one triangle, so the loop ends.
        /// </summary>
        public static Polygon[] PolygonizeTriangles(Polygon[] triangulated)
        {
            List<Polygon> polys = new List<Polygon>();
            bool[] covered = new bool[triangulated.Length];
            for (int i = 0; i < covered.Length; i++) covered[i] = false;

            bool notDone = true;
            while (notDone)
            {
                int i = -1;
                for (int j = 0; j < triangulated.Length; j++)
                {
                    if (!covered[j])
                    {
                        i = j;
                        break;
                    }
                }
                if (i == -1)
                {
                    notDone = false;
                    continue;
                }

                // SetPoints copies the points, so the piece does not share an array with the
                // source triangle.
                Polygon part = new Polygon(triangulated[i].points, Vector2.Zero);
                covered[i] = true;

                for (int j = 0; j < triangulated.Length; j++)
                {
                    if (!covered[j])
                    {
                        Polygon add = EarClipping.add(triangulated[j], part);
                        if (add != null)
                        {
                            // A merge is kept only if the joined outline is still convex;
                            // otherwise the triangle stays for a later pass.
                            if (Polygon.IsConvex(add.points))
                            {
                                part = add;
                                covered[j] = true;
                            }
                        }
                    }
                }

                polys.Add(part);
            }

            return polys.ToArray();
        }

        /// <summary>
        /// Returns false for an index out of range or fewer than 3 points.
        /// </summary>
        public static bool isEar(int i, Vector2[] points)
        {
            if (i >= points.Length || i < 0 || points.Length < 3)
            {
                return false;
            }

            int upper = (i + 1) % points.Length;
            int lower = (i == 0) ? (points.Length - 1) : (i - 1);

            float Cx = points[i].X - points[lower].X;
            float Cy = points[i].Y - points[lower].Y;
            float Ax = points[upper].X - points[i].X;
            float Ay = points[upper].Y - points[i].Y;

            // With the winding TriangulatePoints enforces, a positive cross marks a reflex vertex,
            // which cannot be an ear. Zero, from collinear points, still passes.
            float cross = Cx * Ay - Ax * Cy;

            if (cross > 0)
            {
                return false;
            }

            Vector2[] p = new Vector2[3];
            p[0] = points[i];
            p[1] = points[upper];
            p[2] = points[lower];
            Polygon tri = new Polygon(p, Vector2.Zero);

            // Any other vertex inside the candidate triangle would make the cut cross the outline.
            for (int j = 0; j < points.Length; j++)
            {
                // We don't need to check the 3 indices of the triangle
                // we've created from the solution.
                if (j == i || j == lower || j == upper) continue;

                // If there's a point in our possible ear triangle --
                // we don't have an ear.
                if (tri.PointInObject(points[j]))
                {
                    return false;
                }
            }

            return true;
        }

    }

    /// <summary>
    /// Moves value toward targetValue by a fixed fraction of the gap on each Update call.
    /// </summary>
    public class DynamicEasedFloat
    {
        float value; // The current value of this float
        float targetValue; // The value that this float is lerping to
        float easeFactor; // What the distance between the targetValue and the current value is divided by
        float maxChange; // The maximum the value can change every second (not the maximum change required to reach the targetValue)
        /// <summary>
        /// Setting only changes the target, so reading right after a set returns the old value
        /// until Update runs.
        /// </summary>
        public float Value
        {
            get { return value; }
            set { this.targetValue = value; }
        }
        /// <summary>
        /// Reads the target; setting snaps both value and target so no easing follows.
        /// </summary>
        public float AbsoluteValue
        {
            get { return targetValue; }
            set { this.value = value; this.targetValue = value; }
        }

        /// <summary>
        /// maxChange stays 0 here, which selects the unclamped branch of Update.
        /// </summary>
        public DynamicEasedFloat(float easeFactor)
        {
            this.easeFactor = easeFactor;
        }
        public DynamicEasedFloat(float easeFactor, float maxChange)
        {
            this.easeFactor = easeFactor;
            this.maxChange = maxChange;
        }

        public void Update(float elapsed)
        {
            if (maxChange > 0)
            {
                // The gap is clamped before the division. Example: value 0, target 10, easeFactor
                // 4, maxChange 2 gives a step of 2/4 = 0.5; without maxChange the step is 10/4 =
                // 2.5.
                value += MathHelper.Clamp(targetValue - value, -maxChange, maxChange) / easeFactor;
            }
            else
            {
                value += (targetValue - value) / easeFactor;
            }
        }

    }

    /// <summary>
    /// cameraPosition is the top-left corner of the view, whose size is the shared default size
    /// divided by zoom.
    /// </summary>
    public class WorldCamera
    {

        /// <summary>
        /// One generator shared by all cameras for shake offsets.
        /// </summary>
        static Random random = new Random();
        

        private float cameraWidth, cameraHeight;
        private Vector2 cameraPosition = Vector2.Zero;

        /// <summary>
        /// Static and shared by every camera; the two-argument constructor overwrites them for all
        /// instances.
        /// </summary>
        public static int DefaultWidth = 1280;
        public static int DefaultHeight = 720;

        /// <summary>
        /// Global multiplier applied inside SetZoom, so the zoom field already includes it.
        /// </summary>
        public static float ZoomFactor = 1f;
        public bool CameraLockToHorizontalCenter;
        /// <summary>
        /// Only its size and IsEmpty are read here. Example: a 2560×1440 lock with 1280×720
        /// defaults gives ratios of 2 and 2, so zoom is clamped to at most 2.
        /// </summary>
        public Rectangle CameraLock = Rectangle.Empty;

        public float zoom = 1f;

        public Vector2 Shake = Vector2.Zero;
        public float ShakeRemaining;
        public float ShakeTotalDuration;
        public float ShakeMagnitude;

        public WorldCamera(int width, int height)
        {
            WorldCamera.DefaultWidth = width;
            WorldCamera.DefaultHeight = height;
        }
        public WorldCamera()
        {


        }

        /// <summary>
        /// Zoom goes first because SetPosition derives the view size from zoom.
        /// </summary>
        public void SetCamera(Vector2 cameraCenter, float zoom)
        {

            SetZoom(zoom);

            SetPosition(cameraCenter);

        }

        /// <summary>
        /// Example: defaults 1280×720 and zoom 2 give a 640×360 view; centre (1000,500) puts the
        /// top-left at (680,320).
        /// </summary>
        public void SetPosition(Vector2 cameraCenter)
        {
            this.cameraWidth = (float)WorldCamera.DefaultWidth / this.zoom;
            this.cameraHeight = (float)WorldCamera.DefaultHeight / this.zoom;
            this.cameraPosition.X = cameraCenter.X - cameraWidth / 2;
            this.cameraPosition.Y = cameraCenter.Y - cameraHeight / 2;
        }

        /// <summary>
        /// Does not resize the view; call SetPosition afterwards, or CameraRight, CameraBottom and
        /// the matrices keep the old width and height.
        /// </summary>
        public void SetZoom(float zoom)
        {
            this.zoom = zoom * ZoomFactor;
            if (!this.CameraLock.IsEmpty)
            {
                float maxZoomHeight = (float)this.CameraLock.Height / (float)WorldCamera.DefaultHeight;
                float maxZoomWidth = (float)this.CameraLock.Width / (float)WorldCamera.DefaultWidth;
                this.zoom = MathHelper.Clamp(this.zoom, 0f, MathHelper.Min(maxZoomHeight, maxZoomWidth));
            }
        }

        /// <summary>
        /// Strict comparisons, so a point exactly on an edge counts as off screen.
        /// </summary>
        public bool OnScreen(Vector2 point)
        {
            return point.X > CameraLeft() && point.X < CameraRight() && point.Y > CameraTop() && point.Y < CameraBottom();
        }

        public bool OnScreen(Vector2 point, float buffer)
        {
            return point.X > CameraLeft() - buffer && point.X < CameraRight() + buffer && point.Y > CameraTop() - buffer && point.Y < CameraBottom() + buffer;
        }

        /// <summary>
        /// Treats point as the top-left of a width×height box and reports any overlap, edges
        /// included.
        /// </summary>
        public bool OnScreen(Vector2 point, float width, float height)
        {
            return (point.X <= CameraRight() && point.X + width >= CameraLeft() && point.Y <= CameraBottom() && point.Y + height >= CameraTop());
        }

        /// <summary>
        /// Maps the view to -1..1 on both axes: the centre gives (0,0), and the right and bottom
        /// edges give 1.
        /// </summary>
        public Vector2 RelativeToScreen(Vector2 point)
        {
            Vector2 result = point - CameraCenter();
            result.X = result.X / CameraHalfWidth();
            result.Y = result.Y / CameraHalfHeight();
            return result;
        }

        public Vector2 ToScreen(Vector2 coordinate)
        {
            return Vector2.Transform(coordinate, this.GetCameraMatrix());
        }

        /// <summary>
        /// Shoots a beam starting from "startPoint" casting it in the "angle" direction
        /// until it intersects with one side of the screen in order to exceed the screen
        /// bounds. Useful for off-screen effects.
        /// </summary>
        /// <param name="startPoint">Point to calculate from</param>
        /// <param name="angle">Direction to calculate to</param>
        /// <param name="buffer">How far from screen it should place the point. Negative values for more offscreen. Positive for on screen.</param>
        /// <returns>New point starting from "startPoint" that exceeds screen that in direction of "angle"</returns>
        public Vector2 BeyondScreen(Vector2 startPoint, float angle, float buffer)
        {
            // A start point that is already off screen is returned unchanged.
            if (!OnScreen(startPoint)) return startPoint;

            Vector2 intersect;
            float ua, ub;

            Vector2 destPoint = startPoint + Funk.Polar(angle, 50000f);

            Vector2 TL = this.CameraTopLeft();
            Vector2 TR = this.CameraTopRight();
            Vector2 BL = this.CameraBottomLeft();
            Vector2 BR = this.CameraBottomRight();


            Vector2 result;
            // Edges are tried top, right, bottom, left; the first one for which Funk.LineToLine
            // returns true supplies the point. If none does, startPoint is returned.
            if (Funk.LineToLine(TL, TR, startPoint, destPoint, out intersect, out ua, out ub))
            {
                result = intersect;
            }
            else if (Funk.LineToLine(TR, BR, startPoint, destPoint, out intersect, out ua, out ub))
            {
                result = intersect;
            }
            else if (Funk.LineToLine(BR, BL, startPoint, destPoint, out intersect, out ua, out ub))
            {
                result = intersect;
            }
            else if (Funk.LineToLine(BL, TL, startPoint, destPoint, out intersect, out ua, out ub))
            {
                result = intersect;
            }
            else
            {
                return startPoint;
            }

            return result + Funk.Polar(angle, buffer);
        }

        /// <summary>
        /// Shakes the screen for the specified amount of time.
        /// </summary>
        /// <param name="totalTime">This is the total number of seconds, or fractional seconds, that you want the screen to shake.</param>
        /// <param name="magnitude">This is how much the screen will jitter during its shaking. Typically this is a small value, like 2.</param>
        public void BeginShake(float totalTime, float magnitude)
        {
            //don't override running shakes with lesser shakes
            if (ShakeRemaining <= totalTime)
            {
                // A shake at least as long as the time left restarts the countdown; a shorter one
                // leaves the running timer alone.
                this.ShakeRemaining = totalTime;
                this.ShakeTotalDuration = totalTime; //An exact copy of the original value. this.ShakeRemaining counts down from here.
            }
            // Magnitude is always overwritten, even when the timer is kept: with 2 s left,
            // BeginShake(1, 5) keeps 2 s but shakes with magnitude 5.
            this.ShakeMagnitude = magnitude;
        }

        public Matrix GetProjectionMatrix()
        {
            // Passing the larger Y (bottom) as the bottom argument keeps Y growing downward on
            // screen; the shake shifts every edge equally.
            return Matrix.CreateOrthographicOffCenter(CameraLeft() + Shake.X, CameraRight() + Shake.X, CameraBottom() + Shake.Y, CameraTop() + Shake.Y, 0, 1);
        }

        public Matrix GetHalfProjectionMatrix()
        {
            // Covers only the top-left quarter of the view: half the width and half the height
            // from the top-left corner.
            return Matrix.CreateOrthographicOffCenter(CameraLeft() + Shake.X, CameraLeft() + CameraHalfWidth() + Shake.X, CameraTop() + CameraHalfHeight() + Shake.Y, CameraTop() + Shake.Y, 0, 1);
        }

        public Matrix GetTranslationMatrix()
        {
            // Moves the view's top-left corner, plus shake, to the origin.
            return Matrix.CreateTranslation(-(this.cameraPosition.X + Shake.X), -(this.cameraPosition.Y + Shake.Y), 0);
        }

        public Matrix GetCameraMatrix()
        {
            // Translation then zoom (row vectors). Example: top-left (680,320) and zoom 2 map
            // world (1000,500) to (640,360), the centre of 1280×720. The Z scale of 0 flattens
            // depth.
            return this.GetTranslationMatrix() * Matrix.CreateScale(new Vector3(this.zoom, this.zoom, 0));
        }

        public Matrix GetHalfCameraMatrix()
        {
            return this.GetTranslationMatrix() * Matrix.CreateScale(new Vector3(this.zoom * 0.5f, this.zoom * 0.5f, 0));
        }

        public Rectangle GetRectangle()
        {
            // Casting truncates each float toward zero.
            return new Rectangle((int)cameraPosition.X, (int)cameraPosition.Y, (int)cameraWidth, (int)cameraHeight);
        }

        public float GetZoom()
        {
            return zoom;
        }

        public Vector2 CameraCenter()
        {
            return new Vector2(this.cameraPosition.X + this.cameraWidth / 2f, this.cameraPosition.Y + this.cameraHeight / 2f);
        }
        public Vector2 CameraTopLeft()
        {
            return new Vector2(cameraPosition.X, cameraPosition.Y);
        }
        public Vector2 CameraTopRight()
        {
            return new Vector2(CameraRight(), CameraTop());
        }
        public Vector2 CameraBottomLeft()
        {
            return new Vector2(CameraLeft(), CameraBottom());
        }
        public Vector2 CameraBottomRight()
        {
            return new Vector2(CameraRight(), CameraBottom());
        }
        public float CameraLeft()
        {
            return cameraPosition.X;
        }
        public float CameraRight()
        {
            return cameraPosition.X + cameraWidth;
        }
        public float CameraTop()
        {
            return cameraPosition.Y;
        }
        public float CameraBottom()
        {
            return cameraPosition.Y + cameraHeight;
        }
        public float CameraHalfWidth()
        {
            return cameraWidth / 2;
        }
        public float CameraHalfHeight()
        {
            return cameraHeight / 2;
        }

        /// <summary>
        /// Shake offsets are random in ±ShakeMagnitude per axis and scaled by remaining/total time,
        /// so they fade linearly: magnitude 2 with a quarter of the time left gives at most 0.5.
        /// </summary>
        public void Update(float elapsed)
        {
            if (ShakeRemaining > 0)
            {
                ShakeRemaining -= elapsed;
                Shake.X = 2*ShakeMagnitude*(float)random.NextDouble() - ShakeMagnitude;
                Shake.Y = 2 * ShakeMagnitude * (float)random.NextDouble() - ShakeMagnitude;
                Shake *= (ShakeRemaining / ShakeTotalDuration);
            }
            else
            {
                // The reset ensures a finished shake leaves no leftover offset in the matrices.
                Shake = Vector2.Zero;
                ShakeRemaining = 0;
                ShakeTotalDuration = 0;
            }
        }

    }
}
