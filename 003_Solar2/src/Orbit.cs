/*
 * Holds one body's orbit around a parent and drives it each frame. Initiate must run first,
 * setting the radius, angular speed and drawing style from the two bodies. UpdateOrbit springs the
 * radius toward a target, advances the angle and sets the moon's velocity toward its next point.
 * Collisions adjust or end the orbit through the OrbitManager, and Draw renders a fading line from
 * moon to parent.
 */
using System;
using Microsoft.Xna.Framework;
using Power;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Solar2 {
    public class Orbit : IDrawableObject, IComparable<Orbit> {
        
        OrbitManager manager;
        float orbitYScale = .3f; //top-down view
        float orbitAlpha = 1.0f;
        public Body parent;
        public Body moon;
        float currentAngle;
        float angularSpeed;
        float currentDistance;
        public float CurrentDistance { get { return currentDistance; } }
        float targetDistance;
        float awaySpeed;
        Timer timer = new Timer(1/60f);
        float orbitFadeInTime;

        public float CurrentAngle {
            get { return currentAngle; }
            set { currentAngle = value; }
        }

        /// <summary>
        /// Tangential speed is angular speed times radius; the setter keeps the radius and changes
        /// angular speed, so 60 at radius 300 gives 0.2 per second.
        /// </summary>
        public float PerpSpeed {
            get { return angularSpeed * currentDistance; }
            set { angularSpeed = value / currentDistance; }
        }

        public Orbit(OrbitManager manager) {
            this.manager = manager;
        }

        public void Initiate(Body parent, Body moon, float perpSpeed, float angle) {
            Vector2.Distance(ref parent.position, ref moon.position, out currentDistance);
            // The target starts equal to the current radius and awaySpeed is zeroed, so a fresh
            // orbit does not drift in or out until SetTargetDistance or a collision changes it.
            this.targetDistance = currentDistance;
            angularSpeed = perpSpeed / currentDistance;
            currentAngle = angle;
            orbitFadeInTime = 0;
            awaySpeed = 0;
            timer.Reset();

            if (parent.bodyType == BodyType.MultiStar && moon.bodyType == BodyType.Star)
                orbitYScale = 0.45f;
            else
                orbitYScale = 0.3f;

            // Orbits around a BossMultiStar draw with zero alpha and all others at .2, replacing
            // the 1.0 field default.
            if (parent.bodyType == BodyType.MultiStar && parent is BossMultiStar) {
                orbitAlpha = 0;
            }
            else
                orbitAlpha = .2f;
        }

        public void SetTargetDistance(float newDist) {
            targetDistance = newDist;
        }

        public void UpdateOrbit(float elapsed) {
            if (timer.Update(elapsed)) {
                // Damped spring on each timer tick: with target 500 and radius 400, awaySpeed goes
                // 0 + 100 * .8 = 80, then 80 * .85 = 68.
                awaySpeed += (targetDistance - currentDistance) * .8f;
                awaySpeed *= .85f;
            }

            currentDistance += awaySpeed * elapsed;


            //Friction on system.
            if (moon.bodyType == BodyType.Planet) {
                // Planet orbits faster than 70 lose angular speed and those slower than 20 gain
                // it, using factors built from .997 and 1.003 per frame at 60, so tangential speed
                // drifts into the 20 to 70 band.
                if (Math.Abs(PerpSpeed) > 70) {
                    angularSpeed *= slowFriction.FIMultiplier(elapsed);
                }
                else if (Math.Abs(PerpSpeed) < 20) {
                    angularSpeed *= fasterFriction.FIMultiplier(elapsed);
                }
            }

            currentAngle += angularSpeed * elapsed;
            Funk.WrapAngle(ref currentAngle);
            

            Vector2 nextPos = parent.position + currentAngle.Polar(currentDistance);
            // The moon is moved through its velocity rather than its position, which is set to
            // cover the gap to nextPos in one elapsed step; a zero elapsed leaves velocity
            // unchanged instead of dividing by zero.
            if (elapsed != 0)
                moon.velocity = (nextPos - moon.position) / elapsed;

            orbitFadeInTime += elapsed;
        }

        public void MoonCollided(bool cantBreak) {
            float targetPerpSpeed;
            float awaySpeed;
            manager.RelativeSpeeds(parent, moon, out targetPerpSpeed, out awaySpeed);

            // A star orbiting a multistar never breaks away on collision; it only reverses half of
            // the relative away speed.
            if (parent.bodyType == BodyType.MultiStar && moon.bodyType == BodyType.Star) {
                this.awaySpeed = -awaySpeed * .5f;
                return;
            }

            // Other moons keep their orbit when cantBreak is set or the away speed is between -160
            // and 160, taking on the relative speeds; faster separations end the orbit.
            if (cantBreak || Funk.InRange(awaySpeed, -160, 160)) {
                PerpSpeed = targetPerpSpeed;
                this.awaySpeed = awaySpeed;
            }
            else {
                Terminate();
            }
        }

        public void Terminate() {
            manager.TerminateOrbit(this);
        }

        public void FireOutwards(float force) {
            Vector2 dir;
            Vector2.Subtract(ref moon.position, ref parent.position, out dir);
            Funk.SafeNormalize(ref dir);

            // Moon and parent are copied before Terminate so the outward velocity comes from these
            // bodies whatever TerminateOrbit does to the fields.
            var oldMoon = moon;
            var oldParent = parent;

            Terminate();
            oldMoon.velocity = oldParent.velocity + dir * force;
        }

        static readonly float slowFriction = Funk.FIMultiplierFactorFromPerFrame(60, .997f);
        static readonly float fasterFriction = Funk.FIMultiplierFactorFromPerFrame(60, 1.003f);

        public int CompareTo(Orbit other) {
            // For two multistar parents, stars sort by the angle of parent minus moon, other moons
            // of the same type sort by radius, and mixed types sort by BodyType value; any other
            // pair sorts by radius.
            if (parent.bodyType == BodyType.MultiStar && other.parent.bodyType == BodyType.MultiStar) {
                if (moon.bodyType == other.moon.bodyType) {
                    if (moon.bodyType == BodyType.Star) {
                        Vector2 d1 = Vector2.Subtract(parent.position, moon.position);
                        Vector2 d2 = Vector2.Subtract(other.parent.position, other.moon.position);
                        float a1 = Funk.VectorToAngle(d1);
                        float a2 = Funk.VectorToAngle(d2);
                        return a1.CompareTo(a2);
                    }
                    return this.CurrentDistance.CompareTo(other.CurrentDistance);

                }
                else {
                    int i1 = (int)moon.bodyType;
                    int i2 = (int)other.moon.bodyType;
                    return i1.CompareTo(i2);
                }
            }
            else
                return this.CurrentDistance.CompareTo(other.CurrentDistance);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet) {
            Rectangle orbitRect = spritesheet.GetAnimRect((int)GameplaySheet.orbit);

            Vector2 dif = parent.position - moon.position;
            float dist = dif.Length();
            float angle = (float)Math.Atan2(dif.Y, dif.X);


            // The sprite's left-middle origin sits on the moon and it is rotated toward the
            // parent, so scaling its width by dist / Width makes it reach the parent exactly.
            float xScale = dist / orbitRect.Width;

            //General
            float generalAlpha = MathHelper.Clamp(orbitFadeInTime * 2, 0, 1);

            // generalAlpha fades the line in over half a second (0.25 s gives 0.5) and also scales
            // its thickness.
            Vector2 origin = new Vector2(0, orbitRect.Height / 2);
            spriteBatch.Draw(spritesheet.Texture,
                moon.position, orbitRect,
                Color.White * (generalAlpha * orbitAlpha),
                angle,
                origin,
                new Vector2(xScale, generalAlpha * orbitYScale),
                SpriteEffects.None,
                1);

            if (World.ShowFullOrbits && manager.world!=null) {
                DebugShapeRenderer.AddCircle(parent.position, currentDistance, Color.White*(generalAlpha*orbitAlpha*2));
            }
        }
        
    }
}
