/*
 * Pooled planet body that carries two base colors, three layered dynamic graphics, a Life
 * simulation, a shield and absorbed special asteroids; its mass sets scale and radius through a
 * logarithmic curve. NewPlanet takes an instance from a PooledDepthContainer, growing the pool by
 * ten when empty, and Activate sets mass, look and position; Remove returns it to the container.
 * UpdateComposition runs after each mass change: below the minimum the planet explodes, at or
 * above the maximum it becomes a star, possibly forming or joining a multistar, and otherwise size
 * and collision factor are recomputed. Orbit callbacks flag a planet taken by a different parent
 * within 30 seconds.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class Planet : Body
    {
        /// <summary>
        /// Dark matter and alien artifacts held by the planet; they feed collisionMassFactor, life,
        /// the star it may become and the black hole left on explosion.
        /// </summary>
        public SpecialAsteroidContainer specials = new SpecialAsteroidContainer();
        public PooledDepthContainer<Planet> container;
        public Life life;

        /// <summary>
        /// Drawn in index order: base, overlay, texture; index 0 keeps the base anim, while 1 and 2
        /// start at -1 until SetPlanetGraphics assigns them.
        /// </summary>
        public DynamicGraphic[] dynamicGraphics;

        /// <summary>
        /// Activate sets AbsoluteValue while UpdateComposition sets Value; Update copies Value into
        /// scale each frame before advancing it.
        /// </summary>
        public DynamicEasedFloat easedScale = new DynamicEasedFloat(30f);

        public Color primaryColor = Color.White, secondaryColor = Color.White;
        /// <summary>
        /// -1 until SetPlanetGraphics runs; GetPlanetGraphics returns these in the same form the
        /// second NewPlanet overload accepts.
        /// </summary>
        public int overlayIdentifier = -1, textureIdentifier = -1;
        public float textureRotation;

        public Color baseColor0 = Color.White, baseColor1 = Color.White, baseColor2 = Color.White;

        /// <summary>
        /// OrbitTerminated records the old parent and zeroes stolenTime, Update advances it while
        /// previousParent is set, and OrbitInitiated sets this flag when a different parent takes
        /// the planet within 30 seconds.
        /// </summary>
        private bool hasBeenStolen;
        public bool HasBeenStolen { get { return hasBeenStolen; } }
        private Body previousParent;
        private float stolenTime;

        public Planet(World world, GraphicsManager graphics, PooledDepthContainer<Planet> container)
            : base(world, graphics)
        {
            this.container = container;
            this.bodyType = BodyType.Planet;

            life = new Life(world, this);

            // Activate overwrites scale and radius from mass, so these hold only until the planet
            // is first activated.
            scale = 0.25f;
            radius = 25;
            mass = 10;

            dynamicGraphics = new DynamicGraphic[3];
            dynamicGraphics[0] = new DynamicGraphic((int)GameplaySheet.dynamic_base, 0, Color.Black);
            dynamicGraphics[1] = new DynamicGraphic(-1, 0.3926991f, Color.White);
            dynamicGraphics[2] = new DynamicGraphic(-1, 0, Color.Pink);
            dynamicGraphics[2].SetAlpha(0.6f);

            shield = new Shield();
        }

        /// <summary>
        /// Valid identifiers are 0 to 5; anything else throws, which is why the random pick uses
        /// Next(0, 6).
        /// </summary>
        private int GetOverlayAnim(int overlayIdentifier)
        {
            switch (overlayIdentifier)
            {
                case 0: return (int)GameplaySheet.dynamic_overlay1;
                case 1: return (int)GameplaySheet.dynamic_overlay2;
                case 2: return (int)GameplaySheet.dynamic_overlay3;
                case 3: return (int)GameplaySheet.dynamic_overlay4;
                case 4: return (int)GameplaySheet.dynamic_overlay5;
                case 5: return (int)GameplaySheet.dynamic_overlay6;
                default:
                    throw new Exception("overlayIdentifier out of range: " + overlayIdentifier);
            }
        }

        /// <summary>
        /// 0 means no texture (anim index -1, which CreateAbsorbParticle skips); 1 to 13 map to
        /// texture anims and anything else throws, matching the random Next(0, 14).
        /// </summary>
        private int GetTextureAnim(int textureIdentifier)
        {
            switch (textureIdentifier)
            {
                case 0: return -1;
                case 1: return (int)GameplaySheet.dynamic_texture1;
                case 2: return (int)GameplaySheet.dynamic_texture2;
                case 3: return (int)GameplaySheet.dynamic_texture3;
                case 4: return (int)GameplaySheet.dynamic_texture4;
                case 5: return (int)GameplaySheet.dynamic_texture5;
                case 6: return (int)GameplaySheet.dynamic_texture6;
                case 7: return (int)GameplaySheet.dynamic_texture7;
                case 8: return (int)GameplaySheet.dynamic_texture8;
                case 9: return (int)GameplaySheet.dynamic_texture9;
                case 10: return (int)GameplaySheet.dynamic_texture10;
                case 11: return (int)GameplaySheet.dynamic_texture11;
                case 12: return (int)GameplaySheet.dynamic_texture12;
                case 13: return (int)GameplaySheet.dynamic_texture13;
                default:
                    throw new Exception("textureIdentifier out of range: " + textureIdentifier);
            }
        }

        private void SetPlanetGraphics(int overlayIdentifier, int textureIdentifier, float textureRotation)
        {
            this.overlayIdentifier = overlayIdentifier;
            this.textureIdentifier = textureIdentifier;
            this.textureRotation = textureRotation;
            dynamicGraphics[1].SetAnim(GetOverlayAnim(overlayIdentifier));
            dynamicGraphics[2].SetAnim(GetTextureAnim(textureIdentifier));
            dynamicGraphics[2].SetRotation(textureRotation);
        }

        public void GetPlanetGraphics(out int overlayIdentifier, out int textureIdentifier, out float textureRotation)
        {
            overlayIdentifier = this.overlayIdentifier;
            textureIdentifier = this.textureIdentifier;
            textureRotation = this.textureRotation;
        }

        private void Activate(Vector2 position, float mass, Color color1, Color color2, int overlayIdentifier, int textureIdentifier, float textureRotation)
        {
            this.mass = mass;

            SetBaseColors(color1, color2);
            SetPlanetGraphics(overlayIdentifier, textureIdentifier, textureRotation);

            Activate(position);
        }

        /// <summary>
        /// Random look: the graphics are rerolled while texture is 0 and overlay is 0 or 5, so
        /// overlay 5 with texture 0 is rejected but overlay 3 with texture 0 is kept.
        /// </summary>
        private void Activate(Vector2 position, float mass)
        {
            this.mass = mass;

            SetBaseColors(Funk.RandColor(50), Funk.RandColor(50));

            do
            {
                SetPlanetGraphics(Funk.R.Next(0, 6), Funk.R.Next(0, 14), Funk.RandAngle());
            } while (textureIdentifier == 0 && (overlayIdentifier == 0 || overlayIdentifier == 5));

            Activate(position);
        }

        /// <summary>
        /// Shared tail of both Activate overloads. UpdateComposition runs here, so a mass outside
        /// the planet range can explode or transform the new planet at once; scale and radius then
        /// come from the mass just set, and the planet joins world.allPlanets, which Remove undoes.
        /// </summary>
        private void Activate(Vector2 position)
        {
            base.Activate();
            this.position = position;
            UpdateComposition();
            shield.SetShield(0);
            specials.Clear();
            scale = GetScale(mass);
            radius = GetRadius(scale);
            easedScale.AbsoluteValue = scale;

            if (world != null)
                world.allPlanets.Add(this);
        }

        /// <summary>
        /// baseColor0 is the midpoint of the two colors darkened halfway to black, baseColor2 is
        /// the primary darkened 60%; red and blue give about (64,0,64) and (102,0,0).
        /// </summary>
        private void SetBaseColors(Color primaryColor, Color secondaryColor)
        {
            this.primaryColor = primaryColor;
            this.secondaryColor = secondaryColor;

            baseColor0 = Color.Lerp(primaryColor, secondaryColor, 0.5f);
            baseColor0 = Color.Lerp(baseColor0, Color.Black, 0.5f);
            baseColor1 = primaryColor;
            baseColor2 = Color.Lerp(primaryColor, Color.Black, 0.6f);
            this.color = baseColor1;
        }

        /// <summary>
        /// Adds each kind in turn, then recomputes composition once at the end.
        /// </summary>
        public void AddSpecials(int darkMatterCount, int alienArtifactCount = 0)
        {
            for (int i = 0; i < darkMatterCount; i++)
                specials.Add(AsteroidType.DarkMatter);

            for (int i = 0; i < alienArtifactCount; i++)
                specials.Add(AsteroidType.AlienArtifact);

            UpdateComposition();
        }

        /// <summary>
        /// Ends life if present and clears the steal tracking so a pooled instance starts fresh
        /// when reused.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            if (life.isLife)
                life.LifeEnd();

            previousParent = null;

            hasBeenStolen = false;
            stolenTime = 0;
        }

        public override void Remove()
        {
            base.Remove();
            if (world != null)
                world.allPlanets.Remove(this);
            // Returned to the pool only after leaving allPlanets, so NewPlanet can hand this
            // instance out again.
            container.ReturnObject(this);
        }

        public void OrbitTerminated(Body oldParent)
        {
            previousParent = oldParent;
            stolenTime = 0;
        }

        public void OrbitInitiated(Body newParent)
        {
            // Example: released by star A, taken by star B at stolenTime 12 gives true; recaptured
            // by A, or by B after 30 seconds, gives false.
            if (previousParent != null && previousParent != newParent && stolenTime < 30)
                hasBeenStolen = true;
            else
                hasBeenStolen = false;
        }

        public override void Update(float elapsed)
        {
            Update(elapsed, world.Particles.BodyExtraParticles);

            if (previousParent != null)
                stolenTime += elapsed;

            // A planet that is not in orbit, not a mission object and not the player's body is
            // removed once OnScreen fails with a 2000 margin.
            if (ownOrbit == null && !missionObject && !world.Camera.OnScreen(position, 2000) && !world.Player.isControl(this))
                world.RemoveObject(this);
        }

        public override void Update(float elapsed, ParticleCPUSystem particleSystem)
        {
            base.Update(elapsed);
            // The second argument tells Life whether mass has reached Create.LifePlanetMass.
            life.Update(elapsed, mass >= Create.LifePlanetMass);
            life.UpdateTurrets(elapsed);
            shield.Update(elapsed, this, world);
            
            // Scale and radius use the eased value from before this frame's step; a shield then
            // enlarges the collision radius by half, e.g. 25 becomes 37.5.
            scale = easedScale.Value;
            radius = GetRadius(scale);

            specials.UpdateSpecialOnBody(elapsed, particleSystem, this);

            if (shield.HasShield) radius *= 1.5f;

            easedScale.Update(elapsed);

            dynamicGraphics[0].SetColor(baseColor0);
            dynamicGraphics[1].SetColor(baseColor1);
            dynamicGraphics[2].SetColor(baseColor2);

            this.color = primaryColor;
        }

        /// <summary>
        /// Asteroids add their whole mass and, if not Normal, are stored as specials; composition
        /// is recomputed for any absorbed body, which may explode or upgrade the planet.
        /// </summary>
        public override void Absorb(Body body)
        {
            base.Absorb(body);
            if (body.bodyType == BodyType.Asteroid)
            {
                mass += body.mass;

                Asteroid asteroid = body as Asteroid;
                if (asteroid.asteroidType != AsteroidType.Normal)
                    specials.Add(asteroid.asteroidType);
            }
            UpdateComposition();
        }

        public override void Collision(Body other, float force)
        {
            // Inactive planets ignore collisions entirely.
            if (!isActive) return;

            if (world.Player.Control == this)
                world.WorldObjectives.PlayerPlanetCollision(other);

            base.Collision(other, force);

            Vector2 posDiff;
            Vector2.Subtract(ref other.position, ref position, out posDiff);
            // The hit angle points from this planet toward the other body and becomes Damage's
            // rotation, used by the shield and to place impact particles.
            Damage(other, force, Funk.VectorToAngle(posDiff));
        }

        public override void Damage(GameObject obj, float damage, float rotation)
        {
            if (!isActive) return;
            base.Damage(obj, damage, rotation);
            float magnitude = ScaleDamage(obj, damage);
            // Captured before mass loss so the ship check below can tell whether this very hit
            // deactivated the planet.
            bool wasActive = isActive;

            // A blocked hit costs no mass and makes no dust or smoke, but life still receives
            // OwnPlanetHitEvent.
            bool blocked = shield.Damage(magnitude, rotation, this, world);

            if (!blocked)
            {
                if (life.isLife)
                    life.MinorDamage(magnitude, rotation);

                mass -= magnitude;
                UpdateComposition();
            }

            if (life.isLife) life.OwnPlanetHitEvent(obj, magnitude);

            if (obj == null) return;

            if (obj.objectType == ObjectType.Ship)
            {
                Vector2 pos = Funk.Polar(rotation, radius);

                if (!blocked)
                    world.Particles.CreateDustPlume(position + pos, pos, color, 20, 0.6f);

                Ship ship = obj as Ship;
                // Credited to the player only when this hit deactivated the planet and the ship is
                // active, not a nomad, and its life belongs to the player's body.
                if (wasActive && !isActive && ship.isActive && !ship.isNomad && ship.life != null && world.Player.isControl(ship.life.body))
                    world.WorldObjectives.BodyDestroyedByPlayerLife(this);
            }
            else if (obj.objectType == ObjectType.Body)
            {
                if (blocked)
                    return;
                Vector2 normal = Funk.AngleToVector(rotation);
                // Particle amounts follow damage capped at 30: magnitude 12 gives 124 and 12,
                // magnitude 80 gives 160 and 30.
                int particleNumber = (int)magnitude;
                if (particleNumber > 30) particleNumber = 30;
                world.Particles.CreateBodyHitSmoke(position + normal * radius, velocity, normal, particleNumber * 2 + 100, color, particleNumber * 1, 0.4f);
                world.Particles.CreateBodyHitFragments(position + normal * radius, velocity, normal, particleNumber * 2 + 100, color, particleNumber, 0.5f);
            }
        }


        public void UpdateComposition()
        {
            // Below MinPlanetMass the mass is set back to the minimum, the planet is removed and
            // exploded, and the player is told if it was their body; nothing else is recomputed.
            if (mass < Create.MinPlanetMass)
            {
                this.mass = Create.MinPlanetMass;
                world.RemoveObject(this);
                this.Explode();
                if (world.Player.isControl(this))
                    world.Player.PlayerDestroyed();
                return;
            }
            else if (mass >= Create.MaxPlanetMass)
            {
                // At MaxPlanetMass the planet becomes a star of mass 1201: moons are released
                // first, iterating from the end, and the star inherits velocity and every special.
                for (int i = moonOrbits.Count - 1; i >= 0; i--)
                {
                    moonOrbits[i].Terminate();
                }
                world.Particles.CreateCircularSmokePlume(position, velocity * 2f, Color.Blue, 80, 0, 100, 2f);
                world.AudioXACT.PlayBasicCue("transform_planet_to_star", emitter, world.Camera);
                var star = Star.NewStar(world.stars, position, 1201);
                star.velocity = velocity;
                star.AddSpecials(specials.TypeCount(AsteroidType.DarkMatter), specials.TypeCount(AsteroidType.AlienArtifact));

                bool isControl = true;
                // In the non-full version, a planet orbiting the player's body notifies the trial
                // mission and forms no new multistar; joining an existing multistar still happens.
                if (ownOrbit != null && world.Player.isControl(ownOrbit.parent) && !(Main.IsFullVersion))
                {
                    isControl = false;
                    ((TrialMission)world.God.Missions.GetMission("m_trialMission")).TriedToLevelUpStar();
                }

                if (this.ownOrbit != null)
                {
                    // If the parent is already a multistar, the new star simply orbits it at speed
                    // -40 from its current angle.
                    if (this.ownOrbit.parent.bodyType == BodyType.MultiStar)
                    {
                        //Add planet to parent multistar
                        Body parent = this.ownOrbit.parent;
                        var posDiff = Vector2.Subtract(star.position, parent.position);
                        world.Orbits.InitiateOrbit(parent, star, -40, Funk.VectorToAngle(posDiff));
                    }
                    else if (isControl)
                    {

                        //create multistar
                        Body parent = this.ownOrbit.parent;
                        // Otherwise a multistar is placed midway between parent and star and both
                        // orbit it; the loop below moves each remaining moon with its angle and
                        // speed kept, and relies on Terminate removing index 0 from
                        // parent.moonOrbits.
                        Vector2 multiStarPosition = Vector2.Lerp(parent.position, star.position, 0.5f);
                        var multiStar = MultiStar.NewMultiStar(world.multiStars, multiStarPosition);
                        Vector2 starDiff = Vector2.Subtract(star.position, multiStarPosition);
                        Vector2 parentDiff = Vector2.Subtract(parent.position, multiStarPosition);
                        world.Orbits.InitiateOrbit(multiStar, star, -40, Funk.VectorToAngle(starDiff));
                        world.Orbits.InitiateOrbit(multiStar, parent, -40, Funk.VectorToAngle(parentDiff));
                        //bring planets over
                        while (parent.moonOrbits.Count > 0)
                        {
                            var orb = parent.moonOrbits[0];
                            float plantAngle = orb.CurrentAngle;
                            float perpSpeed = orb.PerpSpeed;
                            Body moon = orb.moon;
                            orb.Terminate();
                            world.Orbits.InitiateOrbit(multiStar, moon, perpSpeed, plantAngle);
                        }

                        if (world.Player.isControl(parent))
                            world.Player.SetControl(multiStar);

                        multiStar.velocity = parent.velocity;
                    }
                }
                else if (world.Player.isControl(this))
                    world.Player.SetControl(star);
                // Every star branch removes this planet and skips the recomputation below.
                world.RemoveObject(this);
                return;
            }
            // Dark matter raises collisionMassFactor above its base of 1 through FactorLog.
            collisionMassFactor = specials.FactorLog(AsteroidType.DarkMatter, 0.2f) * 3f + 1f;
            life.UpdateSpecial(specials);
            easedScale.Value = GetScale(mass);
            // radius uses the target scale here; Update later replaces it with the eased scale.
            radius = GetRadius(easedScale.Value);

            if (world != null && world.Player.isControl(this))
                world.WorldObjectives.PlayerPlanetCompositionChanged();
        }

        /// <summary>
        /// Bursts of particles and sound, a stat increment, and if any dark matter was held a black
        /// hole of size 30000 plus 300 per dark matter, e.g. 3 gives 30900.
        /// </summary>
        public void Explode()
        {
            world.Particles.CreateCircularSmokePlume(position, velocity * 0.5f, color, 40, 0, 0, 0.7f);
            world.Particles.CreateCircularSmokePlume(position, velocity * 0.5f, color, 20, 0, 250, 0.7f);
            world.Particles.CreateCircularFragments(position, velocity * 0.4f, color, radius, 0.7f);
            world.Particles.CreateCircularDust(position, velocity * 0.1f, color, 90, 0, 50, 0.7f);
            StatsData.IncrementInteger("s_planetsDestroyed", 1);

            CreateAbsorbParticle(position, velocity, 0.2f, 2f);

            int fragmentsNumber = Funk.R.Next(3, 6);
            for (int i = 0; i < fragmentsNumber; i++)
            {
                Vector2 fragVel = velocity + Funk.RandVector(600);
                world.Particles.CreateCircularFragments(position, fragVel * 0.3f, color, 10, 0.6f);
            }

            world.AudioXACT.PlayBasicCue("explode_planet", emitter, world.Camera);

            if (specials.TypeCount(AsteroidType.DarkMatter) > 0)
            {
                float r = 30000f + specials.TypeCount(AsteroidType.DarkMatter) * 30000 * 0.01f;
                BlackHole.NewBlackHole(world.blackHoles, position, r);
            }

            if (world.Player.isControl(this))
            {
                Power.Rumbler.Player[(int)world.epsilon.ControllingPlayer.Value].StartTimedRumble(0.6f, 1.0f, 1.0f);
            }
        }

        /// <summary>
        /// One absorb particle per layer that has an anim, so the texture layer is skipped when
        /// textureIdentifier is 0; each is passed scale and scale * scaleFactor.
        /// </summary>
        public void CreateAbsorbParticle(Vector2 pos, Vector2 vel, float time, float scaleFactor)
        {
            var spriteSheet = world.Graphics.GetSheetOnName("gameplay");
            for (int i = 0; i < dynamicGraphics.Length; i++)
            {
                var graphic = dynamicGraphics[i];
                if (graphic.GetAnimIndex() != -1)
                    world.Particles.AbsorbParticles.NewSimpleParticle(spriteSheet.GetAnim(graphic.GetAnimIndex()), null, pos, vel, graphic.rotation, time, graphic.color, 1f, 0, scale, scale * scaleFactor);
            }
        }

        public float GetScale(float mass)
        {
            // Logarithmic in mass: mass 10 gives about 0.148 (radius 14.8), mass 30 about 0.184
            // (radius 18.4), mass 1 gives 0.073.
            return (float)(0.07308 + 0.0325 * Math.Log(mass));
        }

        public float GetRadius(float scale)
        {
            // Equivalent to scale * 100.
            return scale * 200 / 2;
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
        {
            // Skipped when off screen by a 100 margin; without a world it always draws.
            if (world != null && !world.Camera.OnScreen(position, 100)) return;

            // Draw order is glow, turrets, the three layers, life at 1.1 times scale, then the
            // shield on top.
            Anim anim = spritesheet.GetAnim((int)GameplaySheet.planet_glow);
            spriteBatch.Draw(spritesheet.Texture, localPosition, anim.GetRectangle(), Color.Aqua * 0.4f, 0, anim.GetOrigin(), localScale * 1.6f, SpriteEffects.None, 1f);

            life.DrawTurrets(spriteBatch, spritesheet, localPosition, localScale);

            for (int i = 0; i < dynamicGraphics.Length; i++)
            {
                dynamicGraphics[i].Draw(spriteBatch, spritesheet, localPosition, localScale);
            }

            life.Draw(spriteBatch, spritesheet, localPosition, localScale * 1.1f);

            shield.Draw(spriteBatch, spritesheet, localPosition, localScale);
        }

        public static Planet NewPlanet(PooledDepthContainer<Planet> container, Vector2 position, float mass)
        {
            // When empty, the pool grows by ten using the world of container.objects[0], so the
            // container must already hold at least one planet.
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                    container.AddToPool(new Planet(world, world.Graphics, container));
            }

            Planet body = container.GetNewObject();
            body.Activate(position, mass);
            return body;
        }

        /// <summary>
        /// Same pooling as the random overload but with a given look; textureIdentifier defaults to
        /// 0, meaning no texture layer.
        /// </summary>
        public static Planet NewPlanet(PooledDepthContainer<Planet> container, Vector2 position, float mass, Color color1, Color color2, int overlayIdentifier, int textureIdentifier = 0, float textureRotation = 0f)
        {
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                    container.AddToPool(new Planet(world, world.Graphics, container));
            }

            Planet body = container.GetNewObject();
            body.Activate(position, mass, color1, color2, overlayIdentifier, textureIdentifier, textureRotation);
            return body;
        }

    }
}
