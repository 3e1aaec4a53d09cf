/*
 * Models a celestial body that sits in a tree of orbits: ownOrbit links it to its parent, and
 * moonOrbits links it to the bodies circling it. Update advances its own orbit, integrates
 * velocity into position and rotation, keeps the audio emitter in step, and recomputes
 * systemRadius for root bodies that have moons. The absorb methods pick moons by rule. They then
 * either fire those moons outwards, or report them to the missions system and pull them in with
 * shrinking particle effects before removing them from the world. Deactivate tears down every
 * orbit link, and Activate resets velocity, the mission flag and any shield so the body can be
 * used again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;


namespace Solar2
{
    public class Body : GameObject
    {
        /// <summary>
        /// Speed handed to Orbit.FireOutwards whenever World.FireOnAction replaces absorbing with
        /// ejecting.
        /// </summary>
        const float FireOutwardsForce = 800f;
        /// <summary>Dark matter a planet or star must hold to count as a dark matter body (a star past it turns dark).</summary>
        public const int DarkMatterToBeSpecial = 20;

        public Shield shield;

        public BodyType bodyType;
        public float systemRadius; // Entire radius of star system

        public Color color;
        
        public float rotationSpeed;
        public float collisionMassFactor = 1f;

        public Orbit ownOrbit;
        /// <summary>
        /// Initial capacities only; the lists grow past them. cannotOrbit is emptied on every
        /// Deactivate.
        /// </summary>
        public List<Orbit> moonOrbits = new List<Orbit>(20);
        public List<Body> cannotOrbit = new List<Body>(2);
        
        SpriteSheetRuntime.Anim darkMatterAnim;
        /// <summary>
        /// Gates UpdateDarkMatterParticles: a particle is spawned only on calls where Update
        /// returns true.
        /// </summary>
        Timer darkMatterTimer = new Timer(0.04f);
        
        SpriteSheetRuntime.Anim alienArtifactAnim;
        /// <summary>
        /// Gates UpdateAlienArtifactParticles in the same way as darkMatterTimer.
        /// </summary>
        Timer alienArtifactTimer = new Timer(5f);
               
        #region Public

        /// <summary>
        /// Both animations are fetched once here and reused for every particle this body emits.
        /// </summary>
        public Body(World world, GraphicsManager graphics) : base(world)
        {
            objectType = ObjectType.Body;
            darkMatterAnim = graphics.GetAnim("gameplay", 68);
            alienArtifactAnim = graphics.GetAnim("gameplay", (int)GameplaySheet.special_alienartifact_glow);
        }
        #endregion

        #region GameObject interface
        /// <summary>
        /// Clears state that a previous use could have left behind: motion, the mission flag and
        /// shield damage.
        /// </summary>
        public override void Activate()
        {
            isActive = true;
            velocity = Vector2.Zero;
            missionObject = false;
            if (shield != null)
                shield.ResetShield();
        }
        public override void Deactivate()
        {
            // Guard makes repeated calls harmless, and Remove relies on it too.
            if (!isActive)
                return;

            isActive = false;

            if (ownOrbit != null)
                ownOrbit.Terminate();

            // The loop relies on Terminate removing the orbit from this list. If an orbit stayed
            // in the list, the loop would never end.
            while (moonOrbits.Count > 0) // terminating the very first orbit has an effect on the CONTENTS of moonOrbits, so we need to keep checking its 0
                moonOrbits[0].Terminate();

            cannotOrbit.Clear();
        }
        /// <summary>
        /// Order matters: the orbit moves the body first, then its own velocity is added with a
        /// simple per-frame step of position += velocity * elapsed.
        /// </summary>
        public override void Update(float elapsed)
        {
            if (ownOrbit != null)
                ownOrbit.UpdateOrbit(elapsed);

            // motion
            position.X += velocity.X * elapsed;
            position.Y += velocity.Y * elapsed;

            // rotation
            rotation += rotationSpeed * elapsed;

            // sound
            emitter.Position = new Vector3(position, 0);
            emitter.Velocity = new Vector3(velocity, 0);

            // systemRadius
            if (ownOrbit == null && moonOrbits.Count > 0 && world != null)
            {
                // bossmultistar done separately
                if (bodyType != BodyType.MultiStar || (bodyType == BodyType.MultiStar && !(this as BossMultiStar is BossMultiStar)))
                    world.Orbits.ArrangeOrbitTree(this, out systemRadius);
            }
            else 
                systemRadius = radius;

            // debug draw
            if (World.ShowMotionPaths && world != null)
            {
                // Black holes and multistars are drawn in white rather than their own color.
                Color col = bodyType == BodyType.BlackHole || bodyType == BodyType.MultiStar ? Color.White : color;
                DebugShapeRenderer.AddLine(position, position + velocity, col * 0.8f);
            }
                
        }

        public override void Remove()
        {
            if (isActive)
                Deactivate();
        }
        #endregion

        #region Virtual
        public virtual void Update(float elapsed, ParticleCPUSystem particleSystem) { }
        /// <summary>
        /// Every collision feeds the chaos measure. An orbiting body also tells its orbit, with a
        /// flag that is true only when this is a planet and the other body is an asteroid.
        /// </summary>
        public virtual void Collision(Body other, float force)
        {
            world.Chaos.ReportChaos(force);
            if (ownOrbit != null)
            {
                // In the scenario where a planet is added between orbits, we don't want the planet to get
                // bumped accidentally. This test is on bodyType rather than mass.
                
                bool otherIsAsteroid = bodyType == BodyType.Planet && other != null  && other.bodyType == BodyType.Asteroid;
                ownOrbit.MoonCollided(otherIsAsteroid);
            }
        }
        /// <summary>
        /// Damage only feeds the chaos measure here and changes no state on the body.
        /// </summary>
        public override void Damage(GameObject obj, float damage, float rotation)
        {
            world.Chaos.ReportChaos(damage);
        }

        /// <summary>
        /// Searches direct moons and their moons for the lowest mass; on a tie, the earlier one is
        /// kept. Example: moons of mass 30 and 12, with a grandmoon of mass 5 under the 30, selects
        /// the 5. Because the grandmoon's parent then absorbs it, the 30-mass moon grows rather
        /// than this body.
        /// </summary>
        public virtual void AbsorbSmallest()
        {
            // search for smallest mass amongst all child moons (and grandchild ones, too)
            Orbit smallestOrbit = null;
            for (int i = 0; i < moonOrbits.Count; i++)
            {
                Body moon = moonOrbits[i].moon;
                if (smallestOrbit == null || moon.mass < smallestOrbit.moon.mass)
                    smallestOrbit = moon.ownOrbit;

                for (int j = 0; j < moon.moonOrbits.Count; j++)
                {
                    Body grandMoon = moon.moonOrbits[j].moon;
                    if (smallestOrbit == null || grandMoon.mass < smallestOrbit.moon.mass)
                        smallestOrbit = grandMoon.ownOrbit;
                }
            }
            if (smallestOrbit != null)
            {
                if (World.FireOnAction)
                {
                    // hack
                    if (!(smallestOrbit.parent.bodyType == BodyType.MultiStar && smallestOrbit.moon.bodyType == BodyType.Star))
                        smallestOrbit.FireOutwards(FireOutwardsForce);
                }
                else
                {
                    world.God.Missions.PlayerAbsorbedSomething(smallestOrbit.moon);
                    smallestOrbit.parent.Absorb(smallestOrbit.moon);
                }
            }
        }
        /// <summary>
        /// Walks the lists backwards because absorbing removes orbits from them. Asteroids orbiting
        /// this body are absorbed by this body. Asteroids orbiting a non-asteroid moon are absorbed
        /// by that moon instead.
        /// </summary>
        public virtual void AbsorbAllAsteroids()
        {
            for (int i = moonOrbits.Count - 1; i >= 0; i--)
            {
                // Absorbing can deactivate this body partway through, so the walk stops at once
                // when that happens.
                if (!isActive) 
                    return;

                // Earlier absorbs can shrink the list by more than one entry, so stale indices are
                // skipped rather than read.
                if (i >= moonOrbits.Count)
                    continue;

                Body moon = moonOrbits[i].moon;
                if (moon.bodyType == BodyType.Asteroid)
                {
                    if (World.FireOnAction)
                        moonOrbits[i].FireOutwards(FireOutwardsForce);
                    else
                    {
                        world.God.Missions.PlayerAbsorbedSomething(moon);
                        Absorb(moon);
                    }
                }
                else // go down the tree
                {
                    for (int j = moon.moonOrbits.Count - 1; j >= 0; j--)
                    {
                        if (!isActive)
                            return;

                        if (j >= moon.moonOrbits.Count)
                            continue;
                        
                        Body grandMoon = moon.moonOrbits[j].moon;
                        if (grandMoon.bodyType == BodyType.Asteroid)
                        {
                            if (World.FireOnAction)
                                moon.moonOrbits[j].FireOutwards(FireOutwardsForce);
                            else
                            {
                                world.God.Missions.PlayerAbsorbedSomething(grandMoon);
                                moon.Absorb(grandMoon);
                            }
                        }               
                    }
                }
            } 
        }
        /// <summary>
        /// Only direct moons can be selected. Stars and the body the player controls are refused.
        /// </summary>
        public virtual void AbsorbSelected(Body body)
        {
            if (body == this || body.ownOrbit == null || body.ownOrbit.parent != this)
                return;

            if (body.bodyType == BodyType.Star || world.Player.isControl(body))
                return;

            if (World.FireOnAction)
            {
                if (bodyType != BodyType.MultiStar || bodyType != BodyType.Star)
                    body.ownOrbit.FireOutwards(FireOutwardsForce);
            }
            else
            {
                world.God.Missions.PlayerAbsorbedSomething(body);
                Absorb(body);
            }
        }
        /// <summary>
        /// Full absorb: the particles fade to alpha 0 while shrinking to 20% of scale, then the
        /// body leaves the world.
        /// </summary>
        public virtual void Absorb(Body body)
        {
            Absorb(body, 0f, 0.2f);
            world.RemoveObject(body);
        }

        /// <summary>
        /// Plays the effect and sound only and does not remove the body. Callers choose the final
        /// alpha and scale.
        /// </summary>
        public virtual void Absorb(Body body, float finalAlpha, float scaleFactor)
        {
            // absorbed gfx
            Vector2 targetPos;
            // Particles are targeted at this body, so their positions are offsets from it.
            Vector2.Subtract(ref body.position, ref position, out targetPos);
            // -2.857143 is -1/0.35, matching the 0.35 s particle lifetime, so every offset reaches
            // zero exactly as it expires. Example: a body 100 units to the right starts moving at
            // -285.7 units per second.
            Vector2 vel = targetPos * -2.857143f;

            #region Absorb planet
            if (body.bodyType == BodyType.Planet)
            {
                // Each of the planet's dynamic graphics becomes its own particle, so its layered
                // look shrinks into this body.
                Planet planet = body as Planet;
                SpriteSheet sheet = world.Graphics.GetSheetOnName("gameplay");

                for (int i = 0; i < planet.dynamicGraphics.Length; i++)
                {
                    DynamicGraphic dg = planet.dynamicGraphics[i];
                    if (dg.GetAnimIndex() != -1)                    // when type isnt set, it is unknown and will crash
                    {
                        world.Particles.AbsorbParticles.NewSimpleParticle(
                            sheet.GetAnim(dg.GetAnimIndex()),
                            this,                              // target
                            targetPos,                         // position
                            vel,                               // velocity
                            dg.rotation,
                            0.35f,                               // time
                            dg.color,       
                            1f,                                 // alpha
                            finalAlpha,                              // final alpha
                            body.scale,                         // initial scale
                            body.scale * scaleFactor,                    // final scale
                            SpriteEffects.None);
                    }
                }
                world.AudioXACT.PlayBasicCue("absorbed_planet", emitter, world.Camera);
            }
            else if (body.bodyType == BodyType.Star)
            {
                Star star = body as Star;
                SpriteSheet sheet = world.Graphics.GetSheetOnName("gameplay");
                Anim glareAnim = sheet.GetAnim((int)GameplaySheet.sun_glow);
                // Glare uses the star's glow color pushed 30% toward white, starting at twice the
                // star's scale.
                Color col = Color.Lerp(star.glowColor.Value, Color.White, 0.3f);
                
                // glare
                world.Particles.StarAbsorbParticles.NewSimpleParticle(
                    glareAnim,
                    this,                              // target
                    targetPos,                         // position
                    vel,                               // velocity
                    0,
                    0.35f,                            // time
                    col,  
                    1, 
                    finalAlpha,                              // final alpha
                    body.scale * 2,                     // initial scale
                    body.scale * scaleFactor,                    // final scale
                    SpriteEffects.None);
                
                // star graphics
                for (int i = 0; i < star.starGraphics.Length; i += 2)   // draw every second particle
                {
                    DynamicGraphic dg = star.starGraphics[i];
                    world.Particles.StarAbsorbParticles.NewSimpleParticle(
                        sheet.GetAnim(dg.GetAnimIndex()),
                        this,                              // target
                        targetPos,                         // position
                        vel,                               // velocity
                        dg.rotation,
                        0.35f,                       // time
                        dg.color,
                        1, 
                        finalAlpha,                              // final alpha
                        body.scale,               // initial scale
                        body.scale * scaleFactor,                    // final scale
                        SpriteEffects.None);                            
                }
                world.AudioXACT.PlayBasicCue("absorbed_star", emitter, world.Camera);
            }
            else // blackHole or asteroid
            {
                // An asteroid keeps its mirroring so the particle matches how it was drawn.
                SpriteEffects mirror = SpriteEffects.None;
                if (body.bodyType == BodyType.Asteroid)
                {
                    mirror = (body as Asteroid).mirror;
                    world.AudioXACT.PlayBasicCue("absorbed_asteroid", emitter, world.Camera);
                }
                else
                    world.AudioXACT.PlayBasicCue("absorbed_blackhole", emitter, world.Camera);
               
                world.Particles.AbsorbParticles.NewSimpleParticle(
                    body.anim,
                    this,                              // target
                    targetPos,                         // position
                    vel,                               // velocity
                    body.rotation,
                    0.35f,                            // time
                    body.color, 
                    1,
                    finalAlpha,                              // final alpha
                    body.scale,                     // initial scale
                    body.scale * scaleFactor,                    // final scale
                    mirror);
            }
            #endregion
        }

        /// <summary>
        /// Spawns at most one inward-drifting particle per timer tick, and none while the body and
        /// a margin of three radii are off screen.
        /// </summary>
        public void UpdateDarkMatterParticles(float elapsed, ParticleCPUSystem particleSystem, int darkMatterSpecialCount)
        {
            if (!darkMatterTimer.Update(elapsed))
                return;

            if (world != null && !world.Camera.OnScreen(position, radius * 3f))
                return;

            float rotation = Funk.RandAngle();
            // Example: for radius 50 the particle starts 85 units out and moves 212.5 units per
            // second toward the center, arriving at the 0.4 s vanish time.
            Vector2 pos = Funk.Polar(rotation, (radius * 1.7f));
            Vector2 vel = -pos / 0.4f; // so it's at 0 when it expires
            
            particleSystem.NewSimpleParticle(
                darkMatterAnim,
                this,
                pos,                       // starting position, relative to position of this
                vel,                       // velocity
                Funk.RandAngle(),          // rotation
                          2f,              // time
                0.4f,                      // vanishTime
                Color.White,
                0,
                1f,                        // alpha
                radius * 0.11f,            // initial scale
                0f,                        // finalScale
                Funk.RandMirror());
        }

        /// <summary>
        /// Unlike the dark matter version, this emits whether or not the body is on screen.
        /// </summary>
        public void UpdateAlienArtifactParticles(float elapsed, ParticleCPUSystem particleSystem, int alienArtifactSpecialCount)
        {
            if (!alienArtifactTimer.Update(elapsed))
                return;

            float rotation = Funk.RandAngle();
            Vector2 pos = Funk.RandVector(rotation, (radius * 0.5f));
            Vector2 vel = -pos / 3f; // so it's at 0 when it expires
            
            particleSystem.NewSimpleParticle(
                alienArtifactAnim,
                this,
                pos,                       // starting position, relative to position of this
                vel,                       // velocity
                0,
                0f,
                3f,
                Color.White,
                1f,
                0f,
                0f,
                radius * 0.045f,            // initial scale
                SpriteEffects.None);
        }

        /// <summary>
        /// Counts only direct moons; planets orbiting those moons are not included.
        /// </summary>
        public int PlanetsInOrbit()
        {
            int answer = 0;
            for (int i = 0; i < moonOrbits.Count; i++)
                if (moonOrbits[i].moon.bodyType == BodyType.Planet)
                    answer++;
            return answer;
        }
        /// <summary>
        /// Linear scan of direct moons only.
        /// </summary>
        public bool HasMoon(Body moon) // If this becomes critical for performance, use a dictionary instead.
        {
            for (int i = 0; i < moonOrbits.Count; i++)
                if (moonOrbits[i].moon == moon)
                    return true;
            return false;
        }
        /// <summary>
        /// Sums life phase over direct planet moons that carry life; planets without life add
        /// nothing.
        /// </summary>
        public int TotalPhase()
        {
            int sum = 0;
            for (int i = 0; i < moonOrbits.Count; i++)
            {
                if (moonOrbits[i].moon.bodyType == BodyType.Planet)
                {
                    Planet planet = moonOrbits[i].moon as Planet;
                    if (planet.life.isLife)
                        sum += planet.life.phase;
                }
            }
            return sum;
        }

        /// <summary>
        /// Damage from another body is scaled down: by 0.001 between two stars, otherwise by 0.002.
        /// Example: 1000 damage from a planet becomes 2. A null or non-body source passes through
        /// unscaled.
        /// </summary>
        public float ScaleDamage(GameObject obj, float damage)
        {
            if (obj != null)
            {
                if (obj.objectType == ObjectType.Body)
                {
                    Body body = obj as Body;
                    if (body.bodyType == BodyType.Star && bodyType == BodyType.Star)    // star star smaller damage
                        return damage * 0.001f;
                    else
                        return damage * 0.002f;
                }
            }
            return damage;
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
        {    
            Draw(spriteBatch, spritesheet, position, scale);
        }

        /// <summary>
        /// Lets a caller draw the body at any position and scale. The sprite is always tinted white
        /// at layer depth 1, so the color field does not affect it.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
        {
            spriteBatch.Draw(spritesheet.Texture,
                             localPosition,
                             anim.GetRectangle(),
                             Color.White,
                             rotation,
                             anim.GetOrigin(),
                             localScale,
                             SpriteEffects.None, 1);
        }
        #endregion



        public static int HerpyDurrrrrrrrrr = 134902;
    }
}
