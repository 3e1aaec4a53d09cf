/*
 * Manages pooled asteroid bodies. The static NewAsteroid factories take an instance from a
 * PooledDepthContainer, adding ten fresh instances first when the pool is empty. An Activate
 * overload then sets type, mass, look and spin, either at random or from given values, and
 * registers the body with the world's asteroid collider and allAsteroids list. Each frame Update
 * refreshes the collider box and drops far-off, unowned asteroids. Collision and Damage decide
 * whether an asteroid explodes, merges with another of its type, or becomes a planet once its mass
 * reaches Create.MinPlanetMass. Remove undoes the registration and hands the object back to its
 * pool.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;
using System;
using System.Collections.Generic;

namespace Solar2
{
    public class Asteroid : Body
    {
        /// <summary>
        /// Pool that owns this instance; Remove returns the asteroid to it, and the factories
        /// refill it.
        /// </summary>
        public PooledDepthContainer<Asteroid> container;

        public AsteroidType asteroidType;

        /// <summary>
        /// Collider entry returned by world.AsteroidCollider.Add. Update resizes it each frame and
        /// Remove takes it out, so it must stay paired with this asteroid while it is active.
        /// </summary>
        private Extent extent;

        private GraphicsManager graphics;
        /// <summary>
        /// Index from 0 to 6 that picks one of seven gameplay sprites through GetAsteroidAnim; any
        /// other value makes activation throw.
        /// </summary>
        public int textureIdentifier;
        /// <summary>
        /// Sprite flip. GetAsteroidGraphics and the detailed NewAsteroid overload pass it as an
        /// int.
        /// </summary>
        public SpriteEffects mirror;

        public Asteroid(World world, GraphicsManager graphics, PooledDepthContainer<Asteroid> container) : base(world, graphics)
        {
            this.container = container;
            this.graphics = graphics;
            this.bodyType = BodyType.Asteroid;
        }

        /// <summary>
        /// Maps textureIdentifier to a frame index on the gameplay sheet. An index outside 0 to 6
        /// throws instead of falling back to a default.
        /// </summary>
        private int GetAsteroidAnim(int textureIdentifier)
        {
            switch (textureIdentifier)
            {
                case 0x0:
                    return (int)GameplaySheet.asteroid1;

                case 0x1:
                    return (int)GameplaySheet.asteroid2;

                case 0x2:
                    return (int)GameplaySheet.asteroid3;

                case 0x3:
                    return (int)GameplaySheet.asteroid4;

                case 0x4:
                    return (int)GameplaySheet.asteroid5;

                case 0x5:
                    return (int)GameplaySheet.asteroid6;

                case 0x6:
                    return (int)GameplaySheet.asteroid7;
            }
            throw new Exception("Asteroid textureIdentifier out of range: " + textureIdentifier.ToString());
        }

        /// <summary>
        /// Reads back the visual settings so a caller can rebuild a matching asteroid through the
        /// NewAsteroid overload that takes them. mirror is cast to int to fit that overload.
        /// </summary>
        public void GetAsteroidGraphics(out int textureIdentifier, out float rotationSpeed, out int mirror)
        {
            textureIdentifier = this.textureIdentifier;
            rotationSpeed = base.rotationSpeed;
            mirror = (int)this.mirror;
        }

        /// <summary>
        /// Activation from caller-supplied values with no randomness. A textureIdentifier outside 0
        /// to 6 therefore reaches GetAsteroidAnim and throws.
        /// </summary>
        private void Activate(AsteroidType asteroidType, Vector2 position, float mass, Color color, int textureIdentifier, float rotationSpeed, int mirror)
        {
            this.asteroidType = asteroidType;
            this.mass = mass;
            this.mirror = (SpriteEffects)mirror;
            base.rotationSpeed = rotationSpeed;
            this.textureIdentifier = textureIdentifier;
            this.color = color;
            this.Activate(position);
        }

        /// <summary>
        /// Random activation: mass, flip, spin, sprite and colour are all rolled here, and only
        /// type and position come from the caller.
        /// </summary>
        private void Activate(AsteroidType asteroidType, Vector2 position)
        {
            this.asteroidType = asteroidType;
            this.mass = Funk.Chance(35f) ? 2 : 1;
            this.mirror = Funk.RandMirror();
            base.rotationSpeed = Funk.RandFloat(1f, 3f);
            // Flips the sign on a coin toss, so the spin magnitude from RandFloat(1f, 3f) can turn
            // either way.
            base.rotationSpeed = Funk.Coin() ? -base.rotationSpeed : base.rotationSpeed;
            // Random.Next excludes its upper bound, so this yields 0 to 6, the full range
            // GetAsteroidAnim accepts.
            this.textureIdentifier = Funk.R.Next(0, 7);
            this.color = AsteroidColorOnType(asteroidType);
            this.Activate(position);
        }

        /// <summary>
        /// Shared tail of both Activate overloads, run after the fields that pick the sprite and
        /// size have been set.
        /// </summary>
        private void Activate(Vector2 position)
        {
            base.Activate();
            base.position = position;
            base.anim = graphics.GetAnim("gameplay", GetAsteroidAnim(textureIdentifier));
            // An asteroid with no world skips collider and list registration; Remove makes the
            // same check and skips the matching cleanup.
            if (base.world != null)
            {
                this.extent = world.AsteroidCollider.Add(this);
                this.extent.Update(position.X - base.radius, position.X + base.radius, position.Y - base.radius, position.Y + base.radius);
            }
            // Size grows linearly with mass. Mass 1 gives scale 0.313 and radius 9.39; mass 2
            // gives scale 0.326 and radius 9.78.
            base.scale = (0.013f * this.mass) + 0.3f;
            base.radius = 30f * base.scale;
            if (base.world != null)
            {
                base.world.allAsteroids.Add(this);
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        /// <summary>
        /// Runs base cleanup, then unregisters from the collider and allAsteroids, and only then
        /// returns the object to the pool, so it is out of both before it can be handed out again.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            if (base.world != null)
            {
                base.world.AsteroidCollider.Remove(this.extent);
                base.world.allAsteroids.Remove(this);
            }
            this.container.ReturnObject(this);
        }

        /// <summary>
        /// Stars and planets can destroy the asteroid on contact. Another asteroid can merge with
        /// it, and a merge that reaches the minimum planet mass replaces it with a planet.
        /// </summary>
        public override void Collision(Body other, float force)
        {
            base.Collision(other, force);
            if ((other.bodyType == BodyType.Star) || (other.bodyType == BodyType.Planet))
            {
                // Contact with a star or planet destroys the asteroid only while the
                // collision-damage tuning value is above 0.01.
                if (GameStats.Adjust_CollisionDamage_Factor.Value > 0.01f)
                {
                    Vector2 vector = Vector2.Subtract(position, other.position);
                    // Moves the asteroid onto the other body's surface along the line between
                    // their centres, so the explosion effects appear at the point of contact.
                    position = other.position + Funk.Polar((float)Math.Atan2(vector.Y, vector.X), other.radius);
                    world.RemoveObject(this);
                    Explode();
                    if (world.Player.isControl(this))
                    {
                        world.Player.PlayerDestroyed();
                    }
                }
            }
            else if (other.bodyType == BodyType.Asteroid)
            {
                // Every asteroid-asteroid hit sprays fragments at the midpoint, moving at half the
                // summed velocity, whether or not the two merge.
                Vector2 position = Vector2.Lerp(this.position, other.position, 0.5f);
                Vector2 velocity = Vector2.Add(base.velocity, other.velocity);
                this.world.Particles.CreateCircularFragments(position, velocity * 0.5f, color, 4f, 0.3f);
                // When the player's asteroid is involved, a merge needs a harder hit: a force
                // above 350 instead of above 200.
                float absorbForce = (this.world.Player.isControl(this) || this.world.Player.isControl(other)) ? 350 : 200;
                bool absorb = false;
                // Only asteroids of the same type merge. The cast relies on bodyType being
                // Asteroid.
                if ((force > absorbForce) && ((other as Asteroid).asteroidType == this.asteroidType))
                {
                    // body is the asteroid tracked by the bestFriend or kamikaze2 mission;
                    // otherwise it stays null.
                    Body body = null;
                    if (world.God.Missions.HasActiveMission && (world.God.Missions.CurrentMission.Identifier == "m_bestFriend"))
                    {
                        body = (world.God.Missions.CurrentMission as BestFriend).body;
                    }
                    else if (world.God.Missions.HasActiveMission && (world.God.Missions.CurrentMission.Identifier == "m_kamikaze2"))
                    {
                        body = (world.God.Missions.CurrentMission as Kamikaze2).darkMatterAsteroid;
                    }
                    // Decides whether this asteroid absorbs the other. The player's asteroid
                    // absorbs any active one, and a non-player asteroid never absorbs the
                    // player's. When the mission asteroid is involved, only it absorbs. Otherwise
                    // the heavier asteroid, or either one at equal mass, absorbs.
                    if (world.Player.isControl(this))
                    {
                        if (other.isActive)
                        {
                            absorb = true;
                        }
                    }
                    else if (!world.Player.isControl(other))
                    {
                        if ((this == body) || (other == body))
                        {
                            if (this == body)
                            {
                                absorb = true;
                            }
                        }
                        else if (other.isActive && (mass >= other.mass))
                        {
                            absorb = true;
                        }
                    }
                    // The player's asteroid and the mission asteroid never merge in either
                    // direction. This overrides the choice made above.
                    if ((world.Player.isControl(this) && (other == body)) || (world.Player.isControl(other) && (this == body)))
                    {
                        absorb = false;
                    }
                    if (absorb)
                    {
                        if (world.Player.isControl(this) || world.Player.isControl(other))
                        {
                            if (world.God.Missions.HasActiveMission && (world.God.Missions.CurrentMission.Identifier == "m_introduction"))
                            {
                                (world.God.Missions.CurrentMission as Introduction).AbsorbAsteroidCompleted(0);
                            }
                        }
                        // Mass-weighted colour blend, computed before the masses are summed. With
                        // this asteroid at mass 3 and the other at 1, randT is 0.75, so the result
                        // is three quarters this asteroid's colour.
                        float randT = mass / (other.mass + mass);
                        color = Color.Lerp(other.color, color, randT);
                        mass += other.mass;
                        Absorb(other);
                    }
                    // Checked on the current mass even when nothing was absorbed in this
                    // collision.
                    if (mass >= Create.MinPlanetMass)
                    {
                        Planet planet;
                        // Dark matter asteroids become a fixed grey planet with random appearance
                        // values and added specials; every other type uses the default planet.
                        if (asteroidType == AsteroidType.DarkMatter)
                        {
                            planet = Planet.NewPlanet(world.planets, this.position, 30f, new Color(80, 80, 80), new Color(40, 40, 40), Funk.R.Next(0, 6), Funk.R.Next(1, 14), Funk.RandAngle());
                            planet.AddSpecials(20, 0);
                        }
                        else
                        {
                            planet = Planet.NewPlanet(world.planets, this.position, 30f);
                        }
                        planet.velocity = base.velocity;
                        world.Particles.CreateCircularSmokePlume(planet.position, planet.velocity * 2f, planet.color, 60, 5f, 100f, 1f);
                        world.AudioXACT.PlayBasicCue("transform_asteroid_to_planet", emitter, world.Camera);
                        // Control passes to the new planet, or the bestFriend mission is told its
                        // asteroid grew, before the asteroid is removed.
                        if (world.Player.isControl(this))
                        {
                            world.Player.SetControl(planet);
                        }
                        else if (this == body)
                        {
                            BestFriend friend = world.God.Missions.CurrentMission as BestFriend;
                            if (friend != null)
                            {
                                friend.FriendLeveledUp(this);
                            }
                        }
                        world.RemoveObject(this);
                    }
                }
            }
        }

        /// <summary>
        /// Any positive damage destroys the asteroid outright, whatever the amount. Zero or
        /// negative damage only reaches base.Damage.
        /// </summary>
        public override void Damage(GameObject obj, float damage, float rotation)
        {
            base.Damage(obj, damage, rotation);
            if (damage > 0f)
            {
                if (world.Player.isControl(this))
                {
                    world.Player.PlayerDestroyed();
                }
                Explode();
                world.RemoveObject(this);
                // Credits the kill to the player's objectives only when the source is an active,
                // non-nomad ship whose life body is player-controlled.
                if (obj != null)
                {
                    if (obj.objectType == ObjectType.Ship)
                    {
                        Ship ship = obj as Ship;
                        if (ship.isActive && !ship.isNomad)
                        {
                            if ((ship.life != null) && world.Player.isControl(ship.life.body))
                            {
                                world.WorldObjectives.BodyDestroyedByPlayerLife(this);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plays smoke, fragment and dust effects and the explosion sound, and counts the kill in
        /// stats. A dark matter asteroid also leaves a mini black hole, and a player-controlled one
        /// rumbles the controlling player's pad.
        /// </summary>
        public void Explode()
        {
            world.Particles.CreateCircularSmokePlume(position, velocity, color, 30, 0f, 30f, 0.6f);
            world.Particles.CreateFragments(position, velocity * 0.5f, color, 10, 0.5f);
            world.Particles.CreateCircularDust(position, velocity * 0.3f, color, 30, 0f, 40f, 0.7f);
            world.AudioXACT.PlayBasicCue("explode_asteroid", emitter, world.Camera);
            StatsData.IncrementInteger("s_asteroidsDestroyed", 1);
            if (asteroidType == AsteroidType.DarkMatter)
            {
                BlackHole.NewBlackHole(world.blackHoles, position, Create.MiniBlackHoleMass);
            }
            if (world.Player.isControl(this))
            {
                Rumbler.Player[(int)world.epsilon.ControllingPlayer.Value].StartTimedRumble(0.4f, 1f, 1f);
            }
        }

        public override void Update(float elapsed)
        {
            this.Update(elapsed, world.Particles.BodyExtraParticles);
            // Pads the collider box 400 units beyond the radius. At radius 9.39 the box reaches
            // 409.39 from the centre on each side.
            float extentRadius = radius + 400f;
            extent.Update(position.X - extentRadius, position.X + extentRadius, position.Y - extentRadius, position.Y + extentRadius);
            // Culls asteroids that have no orbit, belong to no mission, are not player-controlled
            // and are more than 1500 units off-screen.
            if (((ownOrbit == null) && !missionObject) && (!base.world.Camera.OnScreen(position, 1500f) && !base.world.Player.isControl(this)))
            {
                base.world.RemoveObject(this);
            }
        }

        /// <summary>
        /// Runs base physics and adds type-specific particles; Normal and Plasma asteroids get none
        /// here. Scale and radius are then recomputed because absorbing can change mass during
        /// play.
        /// </summary>
        public override void Update(float elapsed, ParticleCPUSystem particleSystem)
        {
            base.Update(elapsed);
            switch (asteroidType)
            {
                case AsteroidType.DarkMatter:
                    UpdateDarkMatterParticles(elapsed, particleSystem, 1);
                    break;

                case AsteroidType.AlienArtifact:
                    UpdateAlienArtifactParticles(elapsed, particleSystem, 1);
                    break;
            }
            scale = (0.013f * this.mass) + 0.3f;
            radius = 30f * scale;
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
        {
            Rectangle rectangle = anim.GetRectangle();
            // Draws the current sprite frame in the asteroid's colour and rotation. The origin
            // goes through Funk.FlippedOrigin with the mirror flag, and layer depth is 1.
            spriteBatch.Draw(spritesheet.Texture, localPosition, rectangle, color, rotation, Funk.FlippedOrigin(mirror, anim.GetOrigin(), rectangle), localScale, mirror, 1f);
        }

        /// <summary>
        /// Random-look factory. When the pool is empty, it takes the World from
        /// container.objects[0] to build ten new asteroids, so the container must already hold at
        /// least one object.
        /// </summary>
        public static Asteroid NewAsteroid(PooledDepthContainer<Asteroid> container, Vector2 position, AsteroidType type)
        {
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                {
                    container.AddToPool(new Asteroid(world, world.Graphics, container));
                }
            }
            Asteroid asteroid = container.GetNewObject();
            asteroid.Activate(type, position);
            return asteroid;
        }

        /// <summary>
        /// Like the factory above, but uses the given look. It returns null when the pool is empty
        /// and the first object has no world.
        /// </summary>
        public static Asteroid NewAsteroid(PooledDepthContainer<Asteroid> container, Vector2 position, AsteroidType type, float mass, Color color, int textureIdentifier, float rotationSpeed, int mirror)
        {
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                if (world == null)
                {
                    return null;
                }
                for (int i = 0; i < 10; i++)
                {
                    container.AddToPool(new Asteroid(world, world.Graphics, container));
                }
            }
            Asteroid asteroid = container.GetNewObject();
            asteroid.Activate(type, position, mass, color, textureIdentifier, rotationSpeed, mirror);
            return asteroid;
        }

        /// <summary>
        /// Normal asteroids get a random warm tint with red 180 to 249, green 110 to 149 and blue
        /// 100 to 139; the other types get fixed colours. An unknown type throws.
        /// </summary>
        public static Color AsteroidColorOnType(AsteroidType type)
        {
            switch (type)
            {
                case AsteroidType.Normal:
                    return new Color(Funk.R.Next(180, 250), Funk.R.Next(110, 150), Funk.R.Next(100, 140));

                case AsteroidType.Plasma:
                    return new Color(0xff, 0xff, 120);

                case AsteroidType.DarkMatter:
                    return new Color(100, 100, 100);

                case AsteroidType.AlienArtifact:
                    return new Color(100, 0xff, 0xff);
            }
            throw new Exception("watadfag34ggg: " + type);
        }
    }
}
