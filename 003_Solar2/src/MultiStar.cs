/*
 * Groups several stars into one body that orbit a shared centre. Each update, FillTemp collects
 * the Star orbits into a static list. An empty group is removed; otherwise the stars are eased to
 * even angular spacing and a common speed, shields are switched by total phase, and a sound
 * multiplier is picked from the star count. The body's mass is the sum of its stars' masses.
 * Collision collapses the group once one star is left: other moons are re-orbited around that
 * star, and player control moves to it. Instances come from a pool that NewMultiStar refills ten
 * at a time. BossMultiStar keeps only the mass summing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
    public class MultiStar : Body
    {
        /// <summary>
        /// Scratch list shared by every instance, subclasses included. Its contents are valid only
        /// until the next FillTemp call from any instance.
        /// </summary>
        protected static List<Orbit> tempOrbits = new List<Orbit>(10);

        /// <summary>
        /// Pool that Remove returns this instance to; it is null for BossMultiStar, so bosses skip
        /// the return.
        /// </summary>
        public PooledDepthContainer<MultiStar> container;
        /// <summary>
        /// Star whose angle anchors the even spacing. It is kept across frames so that the
        /// spacing's reference does not jump.
        /// </summary>
        public Body easeStar;
        public float soundMultiplier;

        public MultiStar(World world, GraphicsManager graphics, PooledDepthContainer<MultiStar> container)
            : base(world, graphics)
        {
            this.container = container;

            bodyType = BodyType.MultiStar;
            scale = 1;
            mass = 1;
            radius = 100;
        }

        protected void Activate(Vector2 position)
        {
            base.Activate();
            this.position = position;

            // Starting mass; Update replaces it each frame with the sum of the star masses.
            this.mass = 2000;
        }

        public override void Remove()
        {
            base.Remove();

            if (container != null)
                container.ReturnObject(this);

            easeStar = null;
        }

        public override void Update(float elapsed)
        {
            Update(elapsed, world.Particles.BodyExtraParticles);

            // Removes the group once it is more than 4000 beyond the screen, unless it is a
            // mission object or the player's body.
            if (!missionObject && !world.Camera.OnScreen(position, 4000))
        		if (!world.Player.isControl(this))
        		    world.RemoveObject(this);

            // With 3 stars the outer loop runs twice, and each pass ends the first Star orbit
            // found, leaving 1. Collision(null, 0) then collapses the group onto that star.
            if (world.Player.isControl(this) && !Main.IsFullVersion)
            {
                FillTemp();
                for (int end = tempOrbits.Count - 1, i = 0; i < end; i++)
                {
                    for (int j = 0; j < moonOrbits.Count; j++)
                    {
                        if (moonOrbits[j].moon.bodyType == BodyType.Star)
                        {
                            moonOrbits[j].Terminate();
                            break;
                        }
                    }
                }
                Collision(null, 0);
            }
        }

        public override void Update(float elapsed, ParticleCPUSystem particleSystem)
        {
            base.Update(elapsed);
            FillTemp();

            // An active group with no stars is removed, destroying the player if it is theirs. It
            // returns before easing and mass, which need stars.
            if (isActive && tempOrbits.Count == 0)
            {
                if (world.Player.isControl(this))
                    world.Player.PlayerDestroyed();

                world.RemoveObject(this);
                return;
            }

            EaseStarsInTemp();

            // The shield switches on once TotalPhase reaches Shield_StarMinPhase, and the amount
            // is split evenly. For example, an amount of 300 across 3 stars gives each star a
            // maximum of 100.
            int shieldBonus = TotalPhase();
            bool hasShield = shieldBonus >= GameStats.Shield_StarMinPhase;
            float shieldAmount = shieldBonus * GameStats.Shield_StarPerPhase;

            mass = 0;

            for (int i = 0; i < tempOrbits.Count; i++)
            {
                Star star = tempOrbits[i].moon as Star;

                if (hasShield && !star.shield.ShieldActive)
                    star.shield.ShieldActive = true;
                else if (!hasShield && star.shield.ShieldActive)
                {
                    star.shield.ShieldActive = false;
                    // A deactivated shield is also emptied, so it does not come back charged.
                    star.shield.SetShield(0);
                }

                if (star.shield.ShieldActive)
                    star.shield.SetMaxShield(shieldAmount / tempOrbits.Count);

                mass += star.mass;
            }

            // Counts 0 to 8 use the table. At 9, FactorInverse(13, 0.5) is about 0.867, so the
            // formula gives 1 - 1.387 = -0.387, which clamps to 0.5.
            switch (tempOrbits.Count)
            {
                case 0:
                case 1:
                case 2: soundMultiplier = 1; break;
                case 3: soundMultiplier = 0.85F; break;
                case 4: soundMultiplier = 0.8F; break;
                case 5: soundMultiplier = 0.75F; break;
                case 6: soundMultiplier = 0.7F; break;
                case 7: soundMultiplier = 0.65F; break;
                case 8: soundMultiplier = 0.6F; break;
                default:
                    if (tempOrbits.Count > 3)
                        soundMultiplier = MathHelper.Clamp(1 - FactorInverse(tempOrbits.Count + 4, 0.5F) * 1.6F, 0.5F, 1);
                    break;
            }
        }

        private float FactorInverse(int amount, float equationFactor)
        {
            // Returns 1 - 1/(amount*equationFactor + 1), which rises from 0 toward 1 as amount
            // grows; for example 13 and 0.5 give 1 - 1/7.5 ≈ 0.867.
            return (-1 / (amount * equationFactor + 1) + 1);
        }


        /// <summary>
        /// Lets subclasses run Body.Update directly and bypass MultiStar's own per-frame logic.
        /// </summary>
        protected void CallBodyUpdate(float elapsed)
        {
            base.Update(elapsed);
        }

        #region Collision management

        public override void Collision(Body other, float force)
        {
            if (!isActive) return;

            FillTemp();

            Body survivor = tempOrbits.Count > 0 ? tempOrbits[0].moon : null;

            // The loop relies on Terminate dropping the orbit from moonOrbits, because it always
            // reads index 0.
            if (tempOrbits.Count == 1)
            {
                while (moonOrbits.Count > 0)
                {
                    Orbit orbit = moonOrbits[0];

                    if (orbit.moon == survivor)
                        orbit.Terminate();
                    else
                    {
                        // Angle and speed are read before Terminate, so the moon keeps its motion
                        // when it is re-orbited around the survivor.
                        float currentAngle = orbit.CurrentAngle;
                        float perpSpeed = orbit.PerpSpeed;
                        Body absorbed = orbit.moon;
                        orbit.Terminate();
                        world.Orbits.InitiateOrbit(survivor, absorbed, perpSpeed, currentAngle);
                    }
                }
                // Control is handed to the survivor before the group is removed, so the player
                // keeps a body.
                if (world.Player.isControl(this))
                    world.Player.SetControl(survivor);

                world.RemoveObject(this);
            }
            else if (tempOrbits.Count == 0)
            {
                throw new Exception("Oh ddears, multi star has no stars");
            }
        }

        #endregion
        #region Fill temp lists

        public void FillTemp()
        {
            // Only Star moons are collected; planets or other moons of the group are left out.
            tempOrbits.Clear();

            for (int i = 0; i < moonOrbits.Count; i++)
                if (moonOrbits[i].moon.bodyType == BodyType.Star)
                    tempOrbits.Add(moonOrbits[i]);
        }

        public virtual void EaseStarsInTemp()
        {
            // Fewer than two stars leaves nothing to space apart.
            if (tempOrbits.Count < 2)
                return;

            // Picks a new anchor when the old one is gone, inactive, or no longer orbiting this
            // group.
            if (easeStar == null || !easeStar.isActive || easeStar.ownOrbit == null || easeStar.ownOrbit.parent != this)
                easeStar = tempOrbits[0].moon;

            // Sorts, then rotates the list until easeStar is first, keeping the cyclic order of
            // the stars.
            tempOrbits.Sort();

            while (tempOrbits[0].moon != easeStar)
            {
                Orbit orderOffset = tempOrbits[0];
                tempOrbits.RemoveAt(0);
                tempOrbits.Add(orderOffset);
            }

            float averageSpeed = 0;
            int tempIndex = 0;

            for (; tempIndex < tempOrbits.Count; tempIndex++)
                averageSpeed += tempOrbits[tempIndex].PerpSpeed;
            averageSpeed /= tempOrbits.Count;

            // With 3 stars the step is 2π/3 (about 2.09 rad): star i eases toward the anchor's
            // angle plus i steps, while the anchor eases to itself and stays put.
            float increment = MathHelper.Pi * 2 / tempOrbits.Count;

            for (int i = 0; i < tempOrbits.Count; i++)
            {
                float target = tempOrbits[0].CurrentAngle + increment * i;
                float current = tempOrbits[i].CurrentAngle;
                Funk.EasedAngle(ref current, target, 10);
                tempOrbits[i].CurrentAngle = current;

                float targetPerpSpeed = tempOrbits[i].PerpSpeed;
                // Each star's speed eases toward the group average, so the stars stay evenly
                // spaced over time.
                Funk.EasedFloat(ref targetPerpSpeed, averageSpeed, 10);
                tempOrbits[i].PerpSpeed = targetPerpSpeed;
            }
        }

        public int StarCount()
        {
            FillTemp();
            return tempOrbits.Count;
        }

        #endregion

        public override void Absorb(Body body)
        {
            // Stars are not absorbed through the group.
            if (body.bodyType == BodyType.Star) return;

            // The lightest star in the group takes the absorbed body.
            Body absorber = null;
            for (int i = 0; i < moonOrbits.Count; i++)
            {
                if (moonOrbits[i].moon.bodyType == BodyType.Star)
                {
                    if (absorber == null || moonOrbits[i].moon.mass < absorber.mass)
                        absorber = moonOrbits[i].moon;
                }
            }
            absorber.Absorb(body);
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
        {
        }

        #region Create

        public static MultiStar NewMultiStar(PooledDepthContainer<MultiStar> container, Vector2 position)
        {
            // Refilling uses the world of container.objects[0], so the container must already hold
            // at least one object.
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;

                for (int i = 0; i < 10; i++)
                    container.AddToPool(new MultiStar(world, world.Graphics, container));
            }

            MultiStar multiStar = container.GetNewObject();

            // Activate sets the position and the starting mass.
            multiStar.Activate(position);

            return multiStar;
        }

        #endregion
    }
    
    #region Boss verison

    /// <summary>
    /// Boss variant that is not pooled and is activated through ActivateBoss, since Activate is
    /// protected. It skips the removal of empty groups, the easing, the shields and the sound.
    /// </summary>
    public class BossMultiStar : MultiStar
    {
        public BossMultiStar(World world, GraphicsManager graphics)
            : base(world, graphics, null)
        {
        }

        public void ActivateBoss(Vector2 position)
        {
            Activate(position);
        }

        public override void Update(float elapsed)
        {
            Update(elapsed, world.Particles.BodyExtraParticles);

            // Uses the same off-screen removal as MultiStar, but without the single-star reduction
            // in the base Update.
            if (!missionObject && !world.Camera.OnScreen(position, 4000))
                if (!world.Player.isControl(this))
                    world.RemoveObject(this);
        }

        public override void Update(float elapsed, ParticleCPUSystem particleSystem)
        {
            // Calls Body.Update directly, so MultiStar's removal, easing, shield and sound logic
            // never runs for the boss.
            CallBodyUpdate(elapsed);
            FillTemp();
            mass = 0;

            for (int i = 0; i < MultiStar.tempOrbits.Count; i++)
                mass += MultiStar.tempOrbits[i].moon.mass;
        }
    }
    #endregion
}
