/*
 * Runs a pooled black hole body that grows with the mass it swallows, draws an inward-flowing
 * particle swirl and carries a looping 3D sound. NewBlackHole takes an instance from the pool,
 * adding ten more if the pool is empty, and then calls Activate. Activate snaps the eased scale to
 * zero so the hole grows in, and starts the loop. Update moves that sound to the emitter, eases
 * scale and radius toward a size set by mass, and spawns particles on a 1/60 s timer. It also
 * starts the Big Crunch endgame for a player-controlled hole and removes far off-screen holes.
 * Collision and Absorb add mass, record stats and remove what was absorbed; Deactivate stops the
 * loop and Remove returns the object to its container.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Power;
using SpriteSheetRuntime;

namespace Solar2 {
    /// <summary>
    /// DO NOT ADD SOUNDEFFECTINSTANCE POOLING. EACH SOUND PLAYED NEEDS A NEW INSTANCE.
    /// </summary>
    public class BlackHole : Body {

        /// <summary>
        /// Eased toward a mass-derived target each frame; Activate sets its AbsoluteValue to 0 so
        /// every new hole starts at scale 0 and grows.
        /// </summary>
        public DynamicEasedFloat easedScale = new DynamicEasedFloat(30);

        public Anim particleAnim;

        // for looped effect
        public PooledDepthContainer<BlackHole> container;
        /// <summary>
        /// Stays null when sound effects are disabled; Activate only starts a loop while this is
        /// null, and Deactivate stops it and clears it.
        /// </summary>
        public SoundEffectInstance loopedEffect;

        /// <summary>
        /// Ticks at 1/60 s; each tick emits one outer and one inner particle.
        /// </summary>
        private Timer timer = new Timer(1f / 60f);
        public BlackHole(World world, GraphicsManager graphics, PooledDepthContainer<BlackHole> container)
            : base(world, graphics) {
            this.container = container;
            bodyType = BodyType.BlackHole;
            scale = 1;
            easedScale.AbsoluteValue = 1;
            radius = 150;

            particleAnim = graphics.GetAnim("gameplay", 68);
            anim = graphics.GetAnim("gameplay", (int)GameplaySheet.blackhole);
            color = Color.White;
        }

        private void Activate(Vector2 position, float mass) {
            base.Activate();
            this.position = position;
            this.mass = mass;
            // Reused pool objects keep the old eased scale, so it is reset to zero here before
            // scale and radius are derived from it.
            easedScale.AbsoluteValue = 0;
            scale = easedScale.Value;
            radius = 50 + scale * 50f;

            // looped effect!
            if (loopedEffect == null && world != null && world.AudioXACT.SoundEffectEnabled) {
                CueWrapper cueWrapper = world.AudioXACT.GetCueWrapper("loop_blackhole");
                loopedEffect = cueWrapper.Play(true, false, world.AudioXACT.Listener, emitter);
            }
        }

        public override void Deactivate() {
            base.Deactivate();
            // Only a sound that is not already stopped is stopped. The field is then cleared so
            // the next Activate can start a fresh instance.
            if (loopedEffect != null && loopedEffect.State != SoundState.Stopped) {
                loopedEffect.Stop(true);
            }
            loopedEffect = null;
        }

        public override void Remove() {
            base.Remove();
            container.ReturnObject(this);
        }

        public override void Update(float elapsed) {
            base.Update(elapsed);
            // looped effect
            if (loopedEffect != null) {
                // The cue wrapper is fetched again by name each frame, so the loop's 3D position
                // follows the emitter as the hole moves.
                CueWrapper cueWrapper = world.AudioXACT.GetCueWrapper("loop_blackhole");
                cueWrapper.UpdateInstance3D(loopedEffect, world.AudioXACT.Listener, emitter);
            }

            Update(elapsed, world.Particles.BodyExtraParticles);
            
            // in a real game, this should be an event for any body
            if (mass > Create.EndGameMass && !world.God.isEndgame && world.Player.isControl(this)) {
                world.God.BeginEndgame(GameStage.BigCrunch);
                world.WorldObjectives.TryTripObjective("o_bigCrunch");
            }

            // destroy off screen black hole
            if (!missionObject && !world.Camera.OnScreen(position, 5000) && !world.Player.isControl(this)) {
                world.RemoveObject(this);
            }
        }

        public override void Update(float elapsed, ParticleCPUSystem particleSystem) {
            // also draw extra time for this object

            easedScale.Value = (0.000004f * mass + 0.2f) * 0.3333f;
            easedScale.Update(elapsed);
            scale = easedScale.Value;
            radius = 50 + scale * 50f;

            if (timer.Update(elapsed)) {
                for (int i = 0; i < 1; i++) {
                    float angle = Funk.RandAngle();
                    Vector2 diff = Funk.Polar(angle, radius);
                    // The start offset lies on the rim, and the velocity is the offset negated and
                    // scaled by 2.5, so particles flow toward the centre.
                    Vector2 vel = -diff * 2.5f;
                    particleSystem.NewSimpleParticle(particleAnim,
                        this, diff, vel, Funk.RandAngle(),
                        5, 0.4f, Color.White,
                        0, 0.6f, 3 * scale + 5,
                        0,
                        Funk.RandMirror());
                }
                for (int i = 0; i < 1; i++) {
                    float angle = Funk.RandAngle();
                    // A second, smaller ring at 40% of the radius, with sizes scaled by the same
                    // 0.4.
                    Vector2 diff = Funk.Polar(angle, radius * 0.4f);
                    Vector2 vel = -diff * 2.5f;
                    particleSystem.NewSimpleParticle(particleAnim,
                        this, diff, vel, Funk.RandAngle(),
                        3, 0.4f, Color.White,
                        0, 0.8f, (3 * scale + 5) * 0.4f,
                        0,
                        Funk.RandMirror());
                }
            }
        }

        public override void Collision(Body other, float force) {
            if (other.bodyType == BodyType.BlackHole) {
                // Both branches add the other body's full mass.
                mass += other.mass * 1;
            } else {
                mass += other.mass;
            }
            // Mission tracking is told before Absorb removes the other body from the world.
            world.God.Missions.BlackHoleSucked(this, other);
            Absorb(other);
            // if player killed, end game
            if (world.Player.isControl(other)) {
                world.Player.PlayerDestroyed();
            }
        }

        /// <summary>
        /// absorb challenge ship!
        /// </summary>
        public void AbsorbShip(Ship ship) {
            mass += 1;

            Vector2 relPos;
            Vector2.Subtract(ref ship.position, ref position, out relPos);

            // The factor is −1/0.35, so the velocity points from the ship back to the hole's
            // centre; the same 0.35 appears in the particle call below.
            Vector2 relVel = relPos * -2.857143f;

            // Nomad ships have no home life to notify, so only home ships report their loss.
            if (!ship.isNomad) {
                ship.life.OwnShipDestroyedEvent(this);
            }
            ship.Destroy(false);

            world.AudioXACT.PlayBasicCue("absorbed_ship", emitter, world.Camera); // should be object particular

            world.Particles.AbsorbParticles.NewSimpleParticle(ship.anim, this,
                relPos, relVel,
                ship.rotation - MathHelper.PiOver2, 0.35f, ship.teamColor,
                1, 1, ship.scale,
                ship.scale * 0,
                SpriteEffects.None);

            // track
            world.God.Missions.BlackHoleSucked(this, ship);
        }

        public override void Absorb(Body body) {
            // stat tracking
            switch (body.bodyType) {
                case BodyType.Asteroid:
                    StatsData.IncrementInteger("s_asteroidsDestroyed", 1);
                    break;
                case BodyType.Planet:
                    StatsData.IncrementInteger("s_planetsDestroyed", 1);
                    break;
                case BodyType.Star:
                    StatsData.IncrementInteger("s_starsDestroyed", 1);
                    break;
            }
            

            // After the base absorb, the body is removed from the world so it stops updating.
            base.Absorb(body, 1.0f, 0);
            world.RemoveObject(body);
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale) {
            base.Draw(spriteBatch, spritesheet, localPosition, localScale);
            // also draw post to the screen
            if (World.UseTrollFace && world != null) {
                // The overlay is drawn at depth 1 and scales with localScale; at localScale 1 it
                // is 0.9 in size.
                float trollSize = localScale * 0.6f + 0.3f;
                Anim trollAnim = world.Graphics.GetAnim("gameplay", (int)GameplaySheet.troll);
                spriteBatch.Draw(spritesheet.Texture, localPosition, trollAnim.GetRectangle(), Color.White, 0, trollAnim.GetOrigin(), trollSize, SpriteEffects.None, 1f);
            }
        }
        public static BlackHole NewBlackHole(PooledDepthContainer<BlackHole> container, Vector2 position, float mass) {
            // When the pool is empty, the World is borrowed from container.objects[0], so at least
            // one black hole must already be live in this container.
            if (container.IsPoolEmpty()) {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++) {
                    container.AddToPool(new BlackHole(world, world.Graphics, container));
                }
            }
            BlackHole body = container.GetNewObject();
            // Activate runs after GetNewObject, so position, mass, scale and the looped sound are
            // set on the object the caller receives.
            body.Activate(position, mass);
            return body;
        }
    }
}
