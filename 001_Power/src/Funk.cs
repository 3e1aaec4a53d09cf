using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Power
{
    /// <summary>
    /// Full of static functions that I just thought would be useful at some point, all containing the
    /// word "funk" in them because they are my funky functions. 
    /// </summary>
    public static class Funk
    {
        /// <summary>
        /// One Random is shared by every helper here. System.Random is not thread-safe, so these
        /// helpers belong on one thread.
        /// </summary>
        public static Random R = new Random();

        /// <summary>
        /// Spread a direction vector of a particular magnitude according to the speed, so you can have
        /// a functionality for a bullet to spread its velocity further the faster it is moving
        /// </summary>
        /// <param name="dir">
        /// The normalized direction vector
        /// </param>
        /// <param name="speed">
        /// Speed the object is moving
        /// </param>
        /// <param name="spreadMagnitude">
        /// Amount of total spread that can happen in pixels
        /// </param>
        public static Vector2 RandSpread(Vector2 dir, float speed, float spreadMagnitude)
        {
            Vector2 returnVect = Vector2.Zero;

            // This is dir turned a quarter turn, (x, y) to (y, -x), with the same length as dir.
            Vector2 orthogonal = new Vector2(dir.Y, -dir.X);

            // The spread is uniform in [-m/2, m/2). For example, a spreadMagnitude of 10 moves the
            // result up to 5 sideways while the forward part stays dir * speed.
            float spread = (float)Funk.R.NextDouble() * spreadMagnitude - spreadMagnitude / 2;

            returnVect.X = dir.X * speed + orthogonal.X * spread;
            returnVect.Y = dir.Y * speed + orthogonal.Y * spread;

            return returnVect;
        }

        /// <summary>
        /// Spread the vector a random amount
        /// </summary>
        public static Vector2 RandAngleSpread(Vector2 vector, float angleSpread)
        {
            // The turn is uniform between -angleSpread/2 and angleSpread/2, in radians.
            RotateVector(ref vector, RandFloat(-angleSpread/2, angleSpread/2));
            return vector;
        }

        /// <summary>
        /// Returns the origin with correct mirroring applied
        /// </summary>
        public static Vector2 FlippedOrigin(SpriteEffects effect, Vector2 origin, Rectangle sourceRect)
        {
            if (effect == SpriteEffects.FlipVertically)
            {
                // The origin is mirrored inside the source rectangle. For example, with a height
                // of 32, an origin.Y of 10 becomes 22.
                origin.Y = sourceRect.Height - origin.Y;
            }
            else if (effect == SpriteEffects.FlipHorizontally)
            {
                origin.X = sourceRect.Width - origin.X;
            }

            return origin;
        }

        /// <summary>
        /// Returns a position that's random inside the defined bounds, starting at 0,0
        /// </summary>
        /// <param name="maxX">
        /// Max X of the spot
        /// </param>
        /// <param name="maxY">
        /// Max Y of the spot
        /// </param>
        public static Vector2 RandPosition(float maxX, float maxY)
        {
            return new Vector2(RandFloat(0, maxX), RandFloat(0, maxY));
        }

        /// <summary>
        /// Returns a position that's random inside the defined bounds.
        /// </summary>
        /// <param name="minX">
        /// Min X of the spot
        /// </param>
        /// <param name="maxX">
        /// Max X of the spot
        /// </param>
        /// <param name="minY">
        /// Min Y of the spot
        /// </param>
        /// <param name="maxY">
        /// Max Y of the spot
        /// </param>
        public static Vector2 RandPosition(float minX, float maxX, float minY, float maxY)
        {
            return new Vector2(RandFloat(minX, maxX), RandFloat(minY, maxY));
        }

        /// <summary>
        /// Returns a random vector of a certain magnitude in a random direction
        /// </summary>
        public static Vector2 RandVector(float magnitude)
        {
            return Polar(RandAngle(), magnitude);
        }

        /// <summary>
        /// Returns a random vector with a magnitude between the two magnitudes, in a random direction
        /// </summary>
        public static Vector2 RandVector(float minMagnitude, float maxMagnitude)
        {
            return RandVector(RandFloat(minMagnitude, maxMagnitude));
        }

        /// <summary>
        /// Returns a new vector that has an angle and a magnitude
        /// </summary>
        /// <param name="angle">
        /// Angle of the vector
        /// </param>
        /// <param name="magnitude">
        /// Magnitude of the vector
        /// </param>
        public static Vector2 Polar(this float angle, float magnitude)
        {
            // The angle is in radians, with 0 along +X.
            return new Vector2()
            {
                X = (float)(magnitude * Math.Cos(angle)),
                Y = (float)(magnitude * Math.Sin(angle))
            };
        }

        /// <summary>
        /// Returns a new vector that has an angle and a random magnitude between the two magnitudes
        /// </summary>
        /// <param name="angle">
        /// Angle of the vector
        /// </param>
        public static Vector2 Polar(float angle, float minMagnitude, float maxMagnitude)
        {
            return Polar(angle, RandFloat(minMagnitude, maxMagnitude));
        }

        /// <summary>
        /// Dot product of two vectors
        /// </summary>
        public static float Dot(Vector2 vec1, Vector2 vec2)
        {
            return vec1.X * vec2.X + vec1.Y * vec2.Y;
        }

        /// <summary>
        /// Same as doing someVec.Normalize(), but leaves a 0,0 vector as it is instead of
        /// causing the physics pipeline to fail silently by passing back an "infinity, NaN" vector.
        /// </summary>
        public static void SafeNormalize(ref Vector2 vector)
        {
            // Only an exactly zero vector is skipped. Tiny nonzero vectors are still normalised.
            if (vector != Vector2.Zero)
                vector.Normalize();
        }

        /// <summary>
        /// Normalises the vector but if any is exactly zero, enter a value for it so it has a real normalised thingummy
        /// </summary>
        public static void SafeNormalizeNeverZero(ref Vector2 vector)
        {
            // Zero becomes (1, 0), so the result is always of unit length.
            if (vector == Vector2.Zero)
                vector = new Vector2(1, 0);
            else
                vector.Normalize();
        }

        /// <summary>
        /// Rotate a vector based on an angle. Doesn't create a new vector, just changes existing one
        /// </summary>
        /// <param name="vector">
        /// Vector to be rotated
        /// </param>
        /// <param name="angle">
        /// Rotation in radians
        /// </param>
        public static void RotateVector(ref Vector2 vector, float angle)
        {
            // This is the 2D rotation matrix worked in double. A positive angle turns +X toward
            // +Y, so (1, 0) by π/2 gives about (0, 1).
            double x = (vector.X * Math.Cos(angle) - vector.Y * Math.Sin(angle));
            double y = (vector.X * Math.Sin(angle) + vector.Y * Math.Cos(angle));

            vector.X = (float)x;
            vector.Y = (float)y;
        }

        /// <summary>
        /// Rotate a vector based on an angle and returns an actual new Vector.
        /// </summary>
        public static Vector2 RotateVector(Vector2 vector, float angle)
        {
            double x = (vector.X * Math.Cos(angle) - vector.Y * Math.Sin(angle));
            double y = (vector.X * Math.Sin(angle) + vector.Y * Math.Cos(angle));

            return new Vector2((float)x, (float)y);
        }

        /// <summary>
        /// This function returns the collision point and the fraction of both lines.  This is used to implement my line
        /// collision detection much easier.
        /// Note: this is meant to be used to check two seperate lines against each other.
        /// </summary>
        public static bool LineToLine(Vector2 ptA, Vector2 ptB,
                                    Vector2 ptC, Vector2 ptD,
                                    out Vector2 hitPt,
                                    out float Ua,
                                    out float Ub)
        {
            //holds the denominator of the Ua and Ub equations, to check for division by zero also
            float denom;

            //assign the value manually just to get rid of the compiler error.
            //we will never actually base our calculations off of the value we assign
            //since we are checking for division by zero.
            Ua = 0;
            Ub = 0;
            hitPt = Vector2.Zero;

            //Set the value for the denominator
            denom = (ptD.Y - ptC.Y) * (ptB.X - ptA.X) - (ptD.X - ptC.X)
                     * (ptB.Y - ptA.Y);

            //See if the slopes were parallel, and if so, return false
            if (denom == 0)
                return false;

            //Get the numerator of the Ua and Ub equations
            float uaNumerator = (ptD.X - ptC.X) * (ptA.Y - ptC.Y) - (ptD.Y - ptC.Y)
                                * (ptA.X - ptC.X);

            // Ua is the fraction along A→B where the lines cross, and Ub the fraction along C→D.
            // For example, A(0,0) B(2,0) C(1,-1) D(1,1) give a denominator of 4, and both
            // numerators are 2.
            float ubNumerator = (ptB.X - ptA.X) * (ptA.Y - ptC.Y) - (ptB.Y - ptA.Y)
                                * (ptA.X - ptC.X);

            //Calculate the value for the lambdas
            Ua = uaNumerator / denom;
            Ub = ubNumerator / denom;

            //Now we check to see if the lambdas are valid.
            if (Ua >= 0 && Ua <= 1 && Ub >= 0 && Ub <= 1)
            {
                //Calculate where the collision occurs and return it.
                hitPt = ptA + (ptB - ptA) * Ua;
                // Both fractions lie within 0..1 inclusive, so segments touching at an endpoint
                // count as a hit. In the example above, Ua = Ub = 0.5 and the hit point is (1,0).
                return true;
            }

            //We return false because there is not a valid point.
            return false;
        }

        #region Fill A Circle With Points
        /// <summary>
        /// Adds to the current polygon locations the specified points to make a complete circle inside
        /// To acurately call this, you want to add the normal points of your polygon, then call this
        /// with the result points list (the original list will be changed)
        /// </summary>
        public static void FillCircleWithPoints(ref List<Vector2> points, float radius, float spacing)
        {
            // Rings run from the radius inward by spacing, and no point is added at the centre.
            // For example, radius 10 with spacing 5 gives rings at 10 and 5. Spacing must be above
            // zero or the loop never ends.
            for (float i = radius; i > 0; i -= spacing)
            {
                float circleCircum = 2 * i * MathHelper.Pi;

                // Points per ring are the circumference over spacing, rounded down. A ring of
                // radius 10 gets 12 points (62.8 / 5) and a ring of radius 5 gets 6 (31.4 / 5).
                int ptsToMake = (int)Math.Floor((double)(circleCircum / spacing));

                for (int j = 0; j < ptsToMake; j++)
                {
                    // Points lie around (0,0), not around the polygon's position.
                    points.Add(Funk.Polar(2 * MathHelper.Pi * j / (float)ptsToMake, i));
                }
            }
        }
        #endregion

        /// <summary>
        /// Get the time of a collision between two circles that impact in the future
        /// </summary>
        public static float CollisionTime(Vector2 pos1, Vector2 pos2, Vector2 vel1, Vector2 vel2, float r1, float r2)
        {
            // This is the squared relative speed. Zero means both circles move alike and the gap
            // never changes, so -1 is returned.
            double divider = Math.Pow(vel2.X - vel1.X, 2) + Math.Pow(vel2.Y - vel1.Y, 2);

            if (divider == 0)
                return -1;

            double mid = 2 * ((pos2.X - pos1.X) * (vel2.X - vel1.X) + (pos2.Y - pos1.Y) * (vel2.Y - vel1.Y));

            // This is the squared distance minus the squared sum of radii. It is negative when the
            // circles already overlap.
            double right = Math.Pow((pos2.X - pos1.X), 2) + Math.Pow((pos2.Y - pos1.Y), 2) - Math.Pow((r1 + r2), 2);

            double square = (Math.Pow(mid, 2) - 4 * divider * right);

            // The smaller root of the quadratic is the first moment of contact. A negative square
            // makes Sqrt give NaN, which fails the test below, so -1 comes back when the paths
            // never meet. -1 also comes back when the contact time is behind them.
            double results = (-mid - Math.Sqrt(square)) / (2 * divider);

            if (results >= 0)
                return (float)results; //the time!
            else
                return -1;
        }

        /// <summary>
        /// Fix your timestep.
        /// Essentially, This is a function to help keep friction happening at a certain frame-rate no matter how
        /// often you call this, or if your framerate drops.  This is called on something that is being drugged along
        /// with friction.
        /// 
        /// This multiplies a value using a Friction-Applier, aka a frictionFactor, which by default has a range from 0 - 1.  Be careful
        /// when you change the values of 1 that it still works though.  This will take negative times, but exponentials are a bitch.
        /// If you call this on a velocity where value *= number b/w 1-0 it will move it back and forth based on the radius distance.
        /// Thus an exponential equation at the bottom which will truly do the dirty work, just as my equation (1) can't handle elapsedTime > 1.
        /// 
        /// This version applies it to a vector, running it once on the X and once on the Y
        /// </summary>
        public static void FIMultiplier(ref Vector2 vector, float frictionFactor, float elapsedTime)
        {
            // Because e^(-t/f) is exponential, two steps of t multiply to the same result as one
            // step of 2t. The outcome therefore depends only on total time, not on frame rate.
            float multiplier = (float)Math.Exp(-elapsedTime / frictionFactor);
            vector.X *= multiplier;
            vector.Y *= multiplier;
        }

        /// <summary>
        /// Fix your timestep.
        /// Essentially, This is a function to help keep friction happening at a certain frame-rate no matter how
        /// often you call this, or if your framerate drops.  This is called on something that is being drugged along
        /// with friction.
        /// 
        /// This multiplies a value using a Friction-Applier, aka a frictionFactor, which by default has a range from 0 - 1.  Be careful
        /// when you change the values of 1 that it still works though.  This will take negative times, but exponentials are a bitch.
        /// If you call this on a velocity where value *= number b/w 1-0 it will move it back and forth based on the radius distance.
        /// Thus an exponential equation at the bottom which will truly do the dirty work, just as my equation (1) can't handle elapsedTime > 1.
        /// 
        /// This version modifies a ref passed to it.
        /// </summary>
        public static void FIMultiplier(ref float value, float frictionFactor, float elapsedTime)
        {
            float multiplier = (float)Math.Exp(-elapsedTime / frictionFactor);
            value *= multiplier;
        }

        /// <summary>
        /// Fix your timestep.
        /// Essentially, This is a function to help keep friction happening at a certain frame-rate no matter how
        /// often you call this, or if your framerate drops.  This is called on something that is being drugged along
        /// with friction.
        /// 
        /// This multiplies a value using a Friction-Applier, aka a frictionFactor, which by default has a range from 0 - 1.  Be careful
        /// when you change the values of 1 that it still works though.  This will take negative times, but exponentials are a bitch.
        /// If you call this on a velocity where value *= number b/w 1-0 it will move it back and forth based on the radius distance.
        /// Thus an exponential equation at the bottom which will truly do the dirty work, just as my equation (1) can't handle elapsedTime > 1.
        /// 
        /// This version returns the value to you without modifying your variable at all.
        /// </summary>
        public static float FIMultiplier(this float frictionFactor, float elapsedTime)
        {
            // This is the factor alone, to multiply in yourself. For example, a factor of 0.01036
            // over 1/60 s gives 0.2, and over 1/30 s gives 0.04.
            return (float)Math.Exp(-elapsedTime / frictionFactor);
        }

        /// <summary>
        /// This is how to calculate the multiplier used for the FIMultiplier if you know what % of something
        /// you want reduced in the current frame.  Say you want 80% of it reduced in a given frame, you would pass in
        /// (FPS you want % for currently), (% you want reduced there, 1 - .8 = .2)
        /// 
        /// You want to have 20% of your velocity remaining by the end of the frame.
        /// 60fps and 20% remaining at end of frame you want -> 1.6333f
        /// 30 fps -> 3.3466f
        /// </summary>
        public static float FIMultiplierFactorFromPerFrame(float frameRate, float frictionFactor)
        {
            // This is the inverse of the FIMultiplier formula. For example, 60 fps with 0.2 left
            // per frame gives -1/60/ln(0.2) ≈ 0.01036, which FIMultiplier turns back into 0.2 over
            // 1/60 s.
            return (float)(-1 / frameRate / Math.Log(frictionFactor));
        }

        /// <summary>
        /// This is the equivillant to the FIMultiplier in the case that you are using the equation val += (val2 - val)/someEaseFactor.
        /// If your value is traveling toward what it wants but doing it slow, find how the equation looks for some framerate during
        /// your calculations and drop it into this thingamabob to get a frame-rate safe slow-your-shit-down number apparently.  If this
        /// will always travel a distance of (val2 - val)/someEaseFactor despite framerate.  It will always move 6/10th the required "distance"
        /// that you want it to travel, despite framerate.
        /// </summary>
        public static float FIDividor(float easeFactor, float elapsedTime, float frameRateEaseFactorWouldBeAppliedAt)
        {
            // The fraction scales in straight proportion to elapsed time. For example, with
            // easeFactor 10 and 60 fps, 1/60 s gives 0.1 and 1/30 s gives 0.2.
            return (elapsedTime * frameRateEaseFactorWouldBeAppliedAt) / easeFactor;
        }

        /// <summary>
        /// A factor that grows ever slower the more you have of something: 0 when amount is 0, then
        /// the natural log of (1 + amount * equationFactor).  Never stops growing, but each extra amount
        /// counts for less than the one before.  The equationFactor says how quickly it climbs.
        /// </summary>
        public static float FactorLog(float amount, float equationFactor)
        {
            // amount * equationFactor must stay above -1 for the log to be defined. For example,
            // FactorLog(3, 1) = ln 4 ≈ 1.386.
            return (float)Math.Log(1 + amount * equationFactor);
        }

        /// <summary>
        /// A factor that goes from 0 (amount is 0) toward 1 as the amount grows, never quite reaching it:
        /// 1 - 1 / (1 + amount * equationFactor).  It is halfway there when amount * equationFactor is 1.
        /// </summary>
        public static float FactorInverse(float amount, float equationFactor)
        {
            // For example, FactorInverse(3, 1) = 1 - 1/4 = 0.75.
            return 1 - 1 / (1 + amount * equationFactor);
        }

        /// <summary>
        /// Moves a value from startValue by change along the FactorLog curve as x grows:
        /// startValue at x = 0, startValue + change * ln(2) at x = xScale, and on it goes, ever slower.
        /// Handy for something that keeps getting harder over time, say a missile speed.
        /// </summary>
        public static float FactorLogFunction(float x, float startValue, float change, float xScale)
        {
            // For example, start 100, change 50 and xScale 10 give 100 + 50 · ln 2 ≈ 134.7 at x =
            // 10.
            return startValue + change * FactorLog(x, 1 / xScale);
        }

        /// <summary>
        /// Moves a value from startValue toward startValue + change along the FactorInverse curve as x grows:
        /// startValue at x = 0, halfway at x = xScale, and it never quite gets there.
        /// Handy for a spawn time that shrinks (or grows) over time without passing a limit.
        /// </summary>
        public static float FactorInverseFunction(float x, float startValue, float change, float xScale)
        {
            // For example, start 100, change 50 and xScale 10 give 125 at x = 10, and the result
            // only approaches 150.
            return startValue + change * FactorInverse(x, 1 / xScale);
        }

        /// <summary>
        /// Same as above but a float version.  Always leads to a number between the min and max.
        /// </summary>
        /// <param name="min">Lowest Possible Number</param>
        /// <param name="max">Max Possible Number</param>
        public static float RandFloat(float min, float max)
        {
            // NextDouble is in [0, 1), so max is excluded before the cast to float. If min is
            // above max, the range simply runs the other way.
            return (float)(R.NextDouble() * (max - min) + min);
        }

        /// <summary>
        /// Float between 0 and 1
        /// </summary>
        public static float RandFloat()
        {
            return (float)(R.NextDouble());
        }

        /// <summary>
        /// Gets an int between min and max.  Always one lower than max.
        /// </summary>
        /// <param name="min">The lowest value possible</param>
        /// <param name="max">The highest value, but one above the actual possible.</param>
        public static int RandInt(int min, int max)
        {
            // max is excluded. Random.Next throws ArgumentOutOfRangeException when min is above
            // max.
            return R.Next(min, max);
        }

        /// <summary>
        /// 0 to 2PI
        /// </summary>
        public static float RandAngle()
        {
            // The result is in [0, 2π), unlike VectorToAngle, which gives -π..π.
            return (float)R.NextDouble() * MathHelper.Pi * 2;
        }

        /// <summary>
        /// Gives an angle that is randomly between the two values. 
        /// If min is larger than max, the range wraps around past 2PI.
        /// </summary>
        /// <param name="min">smallest possible angle that can result</param>
        /// <param name="max">largest angle possible that can result</param>
        public static float RandAngle(float min, float max)
        {
            if (min > max)
            {
                // The result is not wrapped, so it can pass 2π. For example, min 5.5 and max 0.5
                // give a value in 5.5..6.78.
                return RandFloat(min, max + MathHelper.Pi * 2);
            }
            else
            {
                return RandFloat(min, max);
            }
        }

        /// <summary>
        /// Wrap an angle to keep it within 0 - 2PI.
        /// </summary>
        public static void WrapAngle(ref float angle)
        {
            // C# % keeps the sign of the left side, so 2π is added and % applied again to bring
            // negatives into range. For example, -1 becomes about 5.28.
            angle = ((angle % (MathHelper.Pi * 2)) + MathHelper.Pi * 2) % (MathHelper.Pi * 2);
        }


        /// <summary>
        /// Returns value between -PI and PI - Note: ang2 - ang1, not visa versa.
        /// </summary>
        /// <param name="ang1">
        /// First angle
        /// </param>
        /// <param name="ang2">
        /// Second angle
        /// </param>
        public static float AngleDiff(float ang1, float ang2)
        {
            float Angle = ang2 - ang1;
            // The loops handle any size of difference. For example, 0.1 to 6.2 gives 6.1, which
            // becomes about -0.18, the short way round.
            while (Angle > Math.PI)
                Angle -= (float)(2 * Math.PI);
            while (Angle < -Math.PI)
                Angle += (float)(2 * Math.PI);
            return Angle;
        }

        /// <summary>
        /// Returns value between 0 and PI.
        /// </summary>
        public static float AbsAngleDiff(float ang1, float ang2)
        {
            float angDiff = AngleDiff(ang1, ang2);
            if (angDiff < 0)
                return -angDiff;
            else
                return angDiff;
        }

        /// <summary>
        /// This will apply an ease equation to the currentAngle in the same fashion as some
        /// value += (xAspect - value)/someEaseFactor.
        /// 
        /// Use this to ease your angles in and out properly so they actually go around, wont do the funny
        /// business where they spiral in or out.
        /// </summary>
        /// <param name="currentAngle">
        /// Angle in radians
        /// </param>
        /// <param name="targetAngle">
        /// The angle you want to reach in radians
        /// </param>
        public static void EasedAngle(ref float currentAngle, float targetAngle, float easeFactor)
        {
            // Only the difference is wrapped to -π..π, so the turn goes the short way.
            // currentAngle itself is never wrapped and can grow past 2π.
            currentAngle = currentAngle + MathHelper.WrapAngle(targetAngle - currentAngle) / easeFactor;
        }

        /// <summary>
        /// This will apply an ease equation to a value in the same fashion as some
        /// value += (xAspect - value)/someEaseFactor
        /// 
        /// The name was Funk.EasedValue(), but I changed to this, EasedFloat() for clarificaiton
        /// to differentiate from EasedAngle.  They are the same, however.
        /// 
        /// This simply does: currentValue += (targetValue - currentValue)/easeFactor
        /// </summary>
        /// <param name="currentValue">
        /// Value to change
        /// </param>
        /// <param name="targetValue">
        /// Value to be reached
        /// </param>
        /// <param name="easeFactor">
        /// What to divide by on each frame (1/30 to move 70% per frame for example)
        /// </param>
        public static void EasedFloat(ref float currentValue, float targetValue, float easeFactor)
        {
            // An easeFactor of 1 jumps straight to the target and 2 moves halfway. Below 1 it
            // overshoots. The step is per call, so FIDividor is there for frame-rate-independent
            // use.
            currentValue = currentValue + (targetValue - currentValue) / easeFactor;
        }

        /// <summary>
        /// Gives you a nice unit circle vector for an angle, unit meaning a magnitude of 1.
        /// </summary>
        /// <param name="angle">
        /// Angle of the vector
        /// </param>
        public static Vector2 AngleToVector(float angle)
        {
            return Polar(angle, 1); //w00t
        }

        /// <summary>
        /// Returns the angle, in radians, of the specified vector.
        /// </summary>
        public static float VectorToAngle(this Vector2 vector)
        {
            // Atan2 returns -π..π, and (0,0) gives 0.
            return (float)Math.Atan2(vector.Y, vector.X);
        }

        /// <summary>
        /// Finds the absolute value and tests if it's in the range
        /// </summary>
        public static bool InAbsRange(float value, float min, float max)
        {
            if (value < 0)
            {
                value = -value;
            }

            return InRange(value, min, max);
        }

        /// <summary>
        /// This function tests that a number is between a min and a max.
        /// </summary>
        /// <param name="value">
        /// The value that you want to test.
        /// </param>
        /// <param name="min">
        /// Minimum value allowable.
        /// </param>
        /// <param name="max">
        /// Maxiumum values allowable.
        /// </param>
        public static bool InRange(float value, float min, float max)
        {
            // Both ends are included.
            if (value >= min && value <= max)
                return true;
            return false;
        }

        /// <summary>
        /// Random color whatever
        /// </summary>
        public static Color RandColor()
        {
            // Next(256) gives 0..255 per channel, and alpha is always opaque.
            return new Color(R.Next(256), R.Next(256), R.Next(256), 255);
        }

        /// <summary>
        /// Minimum color is the smallest number possible for each one of these to be, and max is always 255.
        /// </summary>
        public static Color RandColor(int minColor)
        {
            // minColor must be 0..255 for the channels to stay in range.
            return new Color(R.Next(minColor, 256), R.Next(minColor, 256), R.Next(minColor, 256), 255);
        }

        /// <summary>
        /// A good random color picker
        /// </summary>
        public static Color RandColor(int minColor, int maxColor)
        {
            // maxColor is excluded, so 256 is needed for 255 to be possible.
            return new Color(R.Next(minColor, maxColor), R.Next(minColor, maxColor), R.Next(minColor, maxColor), 255);
        }

        /// <summary>
        /// Converts a packed color (the thing you pass to render states) to a std. color
        /// </summary>
        public static Color UnpackColor(uint packedColor)
        {
            // Each cast keeps the low 8 bits, giving R in bits 0–7 and A in bits 24–31. For
            // example, 0xFF0000FF gives R = 255, G = 0, B = 0, A = 255.
            byte r = (byte)packedColor;
            byte g = (byte)(packedColor >> 8);
            byte b = (byte)(packedColor >> 16);
            byte a = (byte)(packedColor >> 24);

            return new Color()
            {
                R = r,
                G = g,
                B = b,
                A = a
            };
        }

        /// <summary>
        /// Returns a random sprite flipping style
        /// </summary>
        public static SpriteEffects RandMirror()
        {
            // All three are equally likely, and both flips are never returned together.
            switch (R.Next(3))
            {
                case 0:
                    return SpriteEffects.None;
                case 1:
                    return SpriteEffects.FlipHorizontally;
                case 2:
                    return SpriteEffects.FlipVertically;

            }
            throw new System.Exception("asdefs");
        }

        /// <summary>
        /// 50/50
        /// </summary>
        public static bool Coin()
        {
            return R.Next(2) == 0;
        }

        /// <summary>
        /// % chance
        /// </summary>
        public static bool Chance(float percentChanceOfSuccess)
        {
            // The argument is a percentage. Because NextDouble is below 1, 0 never succeeds, 100
            // always does, and 50 succeeds about half the time.
            return R.NextDouble() * 100 < percentChanceOfSuccess;
        }

        /// <summary>
        /// Randomly choses between 2 supplied choices
        /// </summary>
        public static int RandChoice(int choice1, int choice2)
        {
            switch (R.Next(2))
            {
                case 0: return choice1;
                case 1: return choice2;
            }

            throw new System.Exception("not choice thing derp");
        }

        /// <summary>
        /// Randomly choses between 3 supplied choices
        /// </summary>
        public static int RandChoice(int choice1, int choice2, int choice3)
        {
            switch (R.Next(3))
            {
                case 0: return choice1;
                case 1: return choice2;
                case 2: return choice3;
            }

            throw new System.Exception("not choice thing derp");
        }

        /// <summary>
        /// Randomly choses between 4 supplied choices
        /// </summary>
        public static int RandChoice(int choice1, int choice2, int choice3, int choice4)
        {
            switch (R.Next(4))
            {
                case 0: return choice1;
                case 1: return choice2;
                case 2: return choice3;
                case 3: return choice4;
            }

            throw new System.Exception("not choice thing derp");
        }

        /// <summary>
        /// Randomly choses between 5 supplied choices
        /// </summary>
        public static int RandChoice(int choice1, int choice2, int choice3, int choice4, int choice5)
        {
            switch (R.Next(5))
            {
                case 0: return choice1;
                case 1: return choice2;
                case 2: return choice3;
                case 3: return choice4;
                case 4: return choice5;
            }

            throw new System.Exception("not choice thing derp");
        }
    }
}
