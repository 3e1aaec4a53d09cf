using System;
using System.Collections.Generic;
using System.Linq;
using Power;
using Microsoft.Xna.Framework;

namespace Power
{
    /// <summary>
    /// Holds the polygons of the world, grouped by material, along with ray, force and vector
    /// helpers.
    /// </summary>
    public class PhysicsManager
    {
        #region Variables
        /// <summary>
        /// Indexed by the integer value of a Material.
        /// </summary>
        public List<Polygon>[] materialPolygons;

        /// <summary>
        /// materialCheck[a, b] is true when material a may collide with material b.
        /// </summary>
        public bool[,] materialCheck;

        public Dictionary<int, Material> materialBindings;
        #endregion

        #region Physics Variables
        public readonly float gravity = 15;
        public readonly float steepFactor = .5f;
        #endregion

        #region Variables
        public List<Polygon> polygons = new List<Polygon>(500);
        public List<VerletSystem> verlets = new List<VerletSystem>(20);

        private List<Polygon> clearBuffer = new List<Polygon>(100);
        private Vector2[] axes = new Vector2[64];
        private List<Polygon> quadTreeBuffer = new List<Polygon>(100);
        #endregion

        #region Methods
        /// <param name="axis">unit vector</param>
        public void CalculateInterval(Vector2 axis, Vector2[] points, ref Vector2 dists)
        {
            // dists.X receives the minimum projection and dists.Y the maximum. points must hold at
            // least one point.
            float f = (axis.X * points[0].X + axis.Y * points[0].Y);
            dists.X = dists.Y = f;

            for (int i = 0; i < points.Length; ++i)
            {
                f = (axis.X * points[i].X + axis.Y * points[i].Y);
                if (f < dists.X) //store min
                    dists.X = f;
                else if (f > dists.Y) //store max
                    dists.Y = f;
            }
        }

        /// <summary>
        /// In SAT CollisionResole (aka FindMTD), NumVectors is a multiple of
        /// 4. User defines capacity and when exceeding it the axes array
        /// should grow by 4x.
        /// </summary>
        /// <param name="axes">The MTD's added to the same list</param>
        public Vector2 FindMTD(Vector2[] axes, int numVectors)
        {
            //find smallest
            Vector2 smallest = axes[0];
            // Squared lengths give the same order as lengths, without a square root. numVectors
            // must be at least one and no more than axes.Length.
            float smallestMag = (axes[0].X * axes[0].X + axes[0].Y * axes[0].Y);
            for (int i = 0; i < numVectors; ++i)
            {
                float magnitude = (axes[i].X * axes[i].X + axes[i].Y * axes[i].Y);
                if (magnitude < smallestMag)
                {
                    smallestMag = magnitude;
                    smallest = axes[i];
                }
            }
            return smallest;
        }

        /// <summary>
        /// Calculates distance to a surface based on a material.
        /// </summary>
        /// <returns>Distance to Ground</returns>
        /// <param name="material">Material to cast against.</param>
        public float RayCastDistanceDown(Vector2 position, Material material, out Vector2 normal)
        {
            // When nothing is hit, distance stays float.MaxValue and the scaling at the end turns
            // it into positive infinity.
            float distance = float.MaxValue;
            Vector2 finalNormal = Vector2.Zero;

            List<Polygon> list = materialPolygons[(int)material]; //polygons with material
            for (int i = 0; i < list.Count; ++i)
            {
                Polygon poly = list[i];
                // The ray points toward larger Y, so only polygons whose box spans position.X and
                // reaches down to position.Y or further are tested.
                if (position.X >= poly.aabb.min.X &&
                    position.X <= poly.aabb.max.X &&
                    position.Y <= poly.aabb.max.Y)
                {
                    for (int j = 0; j < poly.points.Length; ++j)
                    {
                        int nextPoint = (j + 1) % poly.points.Length;
                        Vector2 iPoint;
                        float Ua, Ub;
                        // The ray segment is 1000 units long, so Ub is the fraction along it and
                        // Ub * 1000 is the distance. For example, Ub 0.25 gives 250.
                        if (LineToLine(poly.points[j], poly.points[nextPoint],
                            position,
                             new Vector2(position.X, position.Y + 1000f), out iPoint, out Ua, out Ub))
                        {
                            if (Ub < distance)
                            {
                                distance = Ub;

                                Vector2.Subtract(ref poly.points[j], ref poly.points[nextPoint], out finalNormal);
                                // The edge vector (x, y) is turned into (y, -x), a perpendicular
                                // to it. Which side it faces depends on the winding of the
                                // polygon.
                                finalNormal = new Vector2(finalNormal.Y, -finalNormal.X);
                                finalNormal.Normalize();
                            }
                        }
                    }
                }
            }

            normal = finalNormal;
            return distance * 1000f;
        }

        /// <summary>
        /// Calculates distance to a surface in a certain direction.
        /// </summary>
        /// <returns>Distance to surface.</returns>
        public float RayCast(Vector2 position, Vector2 dir, Material rayMaterial, out Vector2 normal, out Polygon hitPolygon)
        {
            //format of the ray cast: 
            //Vector2 iPoint, float Ua, float Ub 

            //Ua = normalized (between 0 and 1) distance on segment AB, where the intersection occurred.
            //Ub represents the normalized distance between C->D: useful for intersections of segments

            //(altered as of 2013) the function can iterate through all materials checking their polygon
            //lists, allowing for a ray to be cast and hit any material
            float distance = float.MaxValue;
            Vector2 finalNormal = Vector2.Zero;

            //test if the polygon is nearby.
            hitPolygon = null;

            //line
            Vector2 lineVec = new Vector2(-dir.Y, dir.X); //according to sat, comparison vectors should be unit vectors
            // Material indices 0 to 13 are scanned, so materialPolygons and the first dimension of
            // materialCheck need at least 14 entries.
            for (int i = 0; i < 14; ++i)
            {
                //if the material can collide
                if (materialCheck[i, (int)rayMaterial])
                {
                    //if there's actually room
                    if (materialPolygons[i].Count == 0)
                        continue;

                    //got through each polygon, check aabbs, find intersections
                    List<Polygon> polys = materialPolygons[i];
                    for (int j = 0; j < polys.Count; ++j)
                    {
                        Polygon rectPoly = polys[j];

                        //Fast check on intersection with origin, can also be used as a fast ignore
                        //calculate rectangle format projection interval
                        Vector2 dists = Vector2.Zero; 
                        CalculateInterval(lineVec, rectPoly.points, ref dists);

                        //get projection value of point A on axes
                        float t0 = lineVec.X * position.X + lineVec.Y * position.Y;

                        //rects do not intersect, continue
                        if (t0 < dists.X || t0 > dists.Y)
                            continue;

                        //closer check of poly boundries against axis
                        for (int k = 0; k < rectPoly.points.Length; ++k)
                        {
                            int nextPoint = (k + 1) % rectPoly.points.Length;
                            Vector2 iPoint;
                            float Ua, Ub;
                            if (LineToLine(rectPoly.points[k], rectPoly.points[nextPoint],
                                position,
                                 new Vector2(position.X + (dir.X * 1000), position.Y + (dir.Y * 1000)), out iPoint, out Ua, out Ub))
                            {
                                if (Ub < distance)
                                {
                                    distance = Ub;

                                    Vector2.Subtract(ref rectPoly.points[k], ref rectPoly.points[nextPoint], out finalNormal);
                                    finalNormal = new Vector2(finalNormal.Y, -finalNormal.X);
                                    finalNormal.Normalize();

                                    hitPolygon = rectPoly;
                                }
                            }
                        }
                    }
                }
            }
            normal = finalNormal;
            return distance * 1000f;
        }

        /// <summary>
        /// Finds Intersections of two lines
        /// </summary>
        /// <param name="ptA">first point on AB</param>
        /// <param name="ptB">first point on AB</param>
        /// <param name="ptC">second point on CD</param>
        /// <param name="ptD">second point on CD</param>
        /// <param name="hitPt">intersection point</param>
        /// <param name="Ua">How far on segment the intersection was</param>
        /// <param name="Ub">How far on segment the intersetion was for the 2nd segment</param>
        /// <returns>TRUE if there was intersection between the two segments</returns>
        public bool LineToLine(Vector2 ptA, Vector2 ptB, Vector2 ptC, Vector2 ptD, out Vector2 hitPt, out float Ua, out float Ub)
        {
            hitPt = Vector2.Zero;
            Ua = 0;
            Ub = 0;
            // Cross product of the two directions. It is zero for parallel or collinear lines and
            // for segments of zero length.
            float denom = (ptD.Y - ptC.Y) * (ptB.X - ptA.X) - (ptD.X - ptC.X) * (ptB.Y - ptA.Y);

            //if denominator = 0, lines are parrallel and no collision should occur.
            if (denom == 0)
                return false;

            float aNum = (ptD.X - ptC.X) * (ptA.Y - ptC.Y) - (ptD.Y - ptC.Y) * (ptA.X - ptC.X);
            float bNum = (ptB.X - ptA.X) * (ptA.Y - ptC.Y) - (ptB.Y - ptA.Y) * (ptA.X - ptC.X);

            // Ua is the fraction along AB, and Ub the fraction along CD.
            Ua = aNum / denom;
            Ub = bNum / denom;

            //points on the segments being tested are from 0-1.
            if (Ua >= 0 && Ua <= 1 && Ub >= 0 && Ub <= 1)
            {
                hitPt = ptA + ((ptB - ptA) * Ua);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds force on a radius to target polygons.
        /// </summary>
        /// <param name="position">Position the force should originate from</param>
        /// <param name="radius">Radius of effect</param>
        /// <param name="force">Amount of force</param>
        /// <param name="material">Material to test with</param>
        public void AddForceOnRadius(Vector2 position, float radius, float force, Material material)
        {
            List<Polygon> list = materialPolygons[(int)material]; //polygons with the  material
            for (int i = 0; i < list.Count; ++i)
            {
                Polygon poly = list[i];

                //Get distance.
                float dx = poly.position.X - position.X;
                float dy = poly.position.Y - position.Y;
                float dist = dx * dx + dy * dy;
                // Squared distance is compared with the squared sum of radii, which avoids a
                // square root.
                float randDist = ((poly.radius + radius) * (poly.radius + radius));
                if (dist < randDist)
                {
                    //Direction from source to polygon.
                    Vector2 dir = new Vector2(dx, dy);
                    dir.Normalize();

                    //Mixing factor divided by zero... oops!
                    float mix = (randDist - dist) / (randDist);

                    poly.AddForce(new Vector2(dir.X * force * mix, dir.Y * force * mix));
                }
            }
        }

        public void ReflectIfHit(Vector2 position, float radius, Material material)
        {
            List<Polygon> list = materialPolygons[(int)material]; //polygons with the  material
            for (int i = 0; i < list.Count; ++i)
            {
                Polygon poly = list[i];

                //Get distance.
                float dx = poly.position.X - position.X;
                float dy = poly.position.Y - position.Y;
                float dist = dx * dx + dy * dy;
                float randDist = ((poly.radius + radius) * (poly.radius + radius));
                if (dist < randDist)
                {
                    //Direction from source to polygon.
                    Vector2 dir = new Vector2(dx, dy);
                    dir.Normalize();

                    //Mixing factor divided by zero... oops!
                    float mix = (randDist - dist) / (randDist);
                }
            }
        }

        /// <summary>
        /// Returns true if there is a nearby polygon to use i.e. in a fighting game.
        /// </summary>
        public bool NearbyPolygon(Vector2 position, float range, Material material)
        {
            List<Polygon> list = materialPolygons[(int)material]; //polygons with the  material
            for (int i = 0; i < list.Count; ++i)
            {
                Polygon poly = list[i];

                //Get distance.
                float dx = poly.position.X - position.X;
                float dy = poly.position.Y - position.Y;
                float dist = dx * dx + dy * dy;
                float randDist = ((poly.radius + range) * (poly.radius + range));
                if (dist < randDist)
                {
                    return true;
                }
            }
            return false;
        }

        public bool CheckMaterial(Material A, Material B)
        {
            return false;
        }

        /// <summary>
        /// Returns true if a polygon needs collision resolution
        /// </summary>
        public bool IsIntersecting(Polygon A, Polygon B, bool useMaterial)
        {
            if (useMaterial && materialCheck[(int)A.material, (int)B.material] == false)
                return false;
            
            //simple rejection test
            if (A.aabb.max.X < B.aabb.min.X || A.aabb.min.X > B.aabb.max.X ||
                A.aabb.max.Y < B.aabb.min.Y || A.aabb.min.Y > B.aabb.max.Y)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns p1 projected onto p2, that is p2 scaled by dot(p1, p2) / dot(p2, p2). A zero p2
        /// gives zero.
        /// </summary>
        public Vector2 project(Vector2 p1, Vector2 p2)
        {
            //project p1 onto p2
            float numer = dot(p2, p2);
            if (numer == 0)
                return Vector2.Zero;
            Vector2 proj = new Vector2(p2.X, p2.Y);
            float denom = dot(p1, p2) / numer;
            proj.X *= denom;
            proj.Y *= denom;
            return proj;
        }

        /// <summary>
        /// n must have length one. For example, v (1, -1) with n (0, 1) gives d = -1 and the result
        /// (1, 1).
        /// </summary>
        public Vector2 reflect(Vector2 v, Vector2 n)
        {
            float d = dot(v, n);
            return new Vector2(v.X - 2.0f * d * n.X, v.Y - 2.0f * d * n.Y);
        }

        public float dot(Vector2 v1, Vector2 v2)
        {
            return (v1.X * v2.X + v1.Y * v2.Y);
        }
        #endregion
    }
}
