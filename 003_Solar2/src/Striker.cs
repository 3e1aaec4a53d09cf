/*
 * Runs a pooled combat ship with two states, idle (0) and attacking (1), that strikes targets in
 * range on a cooldown. NewStriker takes an instance from the pool and activates it either for a
 * home Life, whose planet sets its stats through UpdateComposition, or as a nomad with no home.
 * Activation adds the ship to world.combatShips, and Remove takes it out again before returning it
 * to the container. Update steers toward targetPosition on 60 Hz frames. AttackingUpdate fires
 * when attackTime passes attackReadyTime, and otherwise backs off when too close. Damage builds up
 * until totalHealth is exceeded. Incoming hits from ships and CheckAttack sightings switch the
 * ship into the attacking state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Power;
using SpriteSheetRuntime;

namespace Solar2 {
    /// <summary>
    /// ship that simply goes out and kills the enemy civilization planets.
    /// </summary>
    public class Striker : Ship {

        public float attackDamage;

        private PooledDepthContainer<Striker> container;

        public Striker(World world, PooledDepthContainer<Striker> container)
            : base(world) {
            this.world = world;
            this.container = container;
            shipType = ShipType.Striker;

            // State 0 runs the standard idle update and state 1 runs AttackingUpdate; Damage and
            // CheckAttack switch between them by these indices.
            states.AddState(0, null, StandardIdleUpdate, null);
            states.AddState(1, null, AttackingUpdate, null);

            sightRange = GameStats.Striker_SightRange;
            attackRange = GameStats.Striker_AttackRange;

            avoidBodyRange = 60;
            maxRange = GameStats.Ship_MaxRange;
            moveProxRange = 100;

            rotationEase = GameStats.Striker_RotationEase;
            avoidEase = GameStats.Striker_AvoidEase;

            scale = 0.6f;
            radius = 10f * scale;
        }

        public void Activate(Vector2 position, Life life) {
            base.Activate();
            this.position = position;
            this.life = life;
            // A home ship starts by heading for its Life's position. This overload expects
            // life.body to be a Planet, since its specials feed UpdateComposition.
            targetPosition = life.Position;
            damage = 0;

            // define attack
            UpdateComposition((life.body as Planet).specials);

            isNomad = false;

            if (anim == null) {
                anim = world.Graphics.GetAnim("gameplay", 8);
            }
            // anim is loaded only once per pooled object and then reused across activations.
            controller.NewSimpleAnimation(anim.TotalFrames, true, 60);

            // Every activation adds the ship here, and Remove takes it out, so the list holds only
            // live strikers.
            world.combatShips.Add(this);

            states.ChangeToState(0);
        }

        public void Activate(Vector2 position) {
            base.Activate();
            this.position = position;
            targetPosition = position;
            damage = 0;

            if (anim == null) {
                anim = world.Graphics.GetAnim("gameplay", 8);
            }
            controller.NewSimpleAnimation(anim.TotalFrames, true);

            world.combatShips.Add(this);

            // The nomad overload never sets life; the !isNomad checks elsewhere keep it from being
            // used.
            SetNomad(position);
        }

        public override void Remove() {
            base.Remove();
            // The ship leaves combatShips before it goes back to the pool, so pooled objects are
            // never scanned for combat.
            world.combatShips.Remove(this);
            container.ReturnObject(this);
        }

        public override void Update(float elapsed) {
            attackTime += elapsed;

            // movement
            if (world.frameRate60Trigger) {
                Vector2 diffVect;
                Vector2.Subtract(ref position, ref targetPosition, out diffVect);
                // if away from target then max the engine
                if (distToTarget > maxRange * maxRange) {
                    Funk.EasedFloat(ref thrust, maxThrust * 6f, 100);
                } else {
                    Funk.EasedFloat(ref thrust, maxThrust, 10);
                }
                // get angle and ease
                float toAngle = (float) Math.Atan2(diffVect.Y, diffVect.X);
                Funk.EasedAngle(ref rotation, toAngle, rotationEase);

                CreateExhaustParticles(diffVect);
            }

            base.Update(elapsed);
        }

        public override void UpdateComposition(SpecialAsteroidContainer special) {
            // calculate these values
            float attackValue = 0; // see planet
            float settleValue = 0;

            attackDamage = attackValue * GameStats.Striker_AttackPerSecond_Factor + GameStats.Striker_AttackPerSecond_Base;
            attackReadyTime = attackValue * GameStats.Striker_AttackSpeed_Factor + GameStats.Striker_AttackSpeed_Base;
            totalHealth = attackValue * GameStats.Striker_Health_Factor + GameStats.Striker_Health_Base;
            // utility composition
            maxThrust = settleValue * GameStats.Striker_Thrust_Factor + GameStats.Striker_Thrust_Base;

            // This turns a per-second rate into the damage of one shot fired every attackReadyTime
            // seconds.
            attackDamage *= attackReadyTime;
        }

        public void AttackingUpdate(float elapsed) {
            // If either check returns true, the rest of this frame's attack logic is skipped.
            if (CheckTarget() || CheckDistance())
                return;

            // also attack ready time
            if (attackTime > attackReadyTime) {
                targetPosition = target.position;
                Vector2 diff;
                Vector2.Subtract(ref position, ref target.position, out diff);
                if (diff.X * diff.X + diff.Y * diff.Y < attackRange * attackRange) {
                    attackTime = 0;
                    // send negative feedback to life first
                    if (IsAliveLifePlanet(target) && !isNomad) {
                        life.EnemyPlanetHitEvent(target, attackDamage);
                    }

                    // The target is checked alive before the hit so that a kill made by this shot
                    // alone can be reported.
                    bool isAliveShip = IsAliveShip(target);

                    // send message!
                    target.Damage(this, attackDamage, (float) Math.Atan2(diff.Y, diff.X));
                    
                    if (isAliveShip && IsDeadShip(target) && !isNomad) {
                        life.EnemyShipDestroyedEvent(target);
                    }

                    // add particles
                    world.Particles.CreateZap(this, Vector2.Zero, target, Funk.RandVector(0, target.radius), new Color(255, 70, 70));
                    world.AudioXACT.PlayBasicCue("shoot_striker", emitter, world.Camera);
                }
            } else if (distToTarget < moveProxRange * moveProxRange) {
                Vector2 norm;
                Vector2.Subtract(ref position, ref target.position, out norm);
                Funk.SafeNormalize(ref norm);
                targetPosition = target.position + norm * maxRange;
            }
        }

        public override void Damage(GameObject obj, float attackDamage, float rotation) {
            base.Damage(obj, damage, rotation);
            damage += attackDamage;
            // Damage is checked only after it has been added, so the hit that pushes it past
            // totalHealth is the one that destroys the ship.
            if (damage > totalHealth) {
                ShipKilledByThingEvent(obj);
                // remove ship
                Destroy(true);
                if (!isNomad) {
                    // if home ship, flag the life to create a new one
                    life.OwnShipDestroyedEvent(obj);
                }
            } else {
                // if there is a target, and I'm not in an attack mode; enter attack mode
                if (obj != null && obj.objectType == ObjectType.Ship && states.ActiveState != 1) {
                    // make sure its not a nearby friendly ship ...
                    if (FriendlyShip((Ship)obj)) {
                        return;
                    }

                    target = obj;
                    states.ChangeToState(1);
                }
            }
        }
        public override void CheckAttack(Ship other, float distSquared) {
            if (distSquared <= sightRange * sightRange) {
                // don't change targets if already attacking a ship, and not much closer
                if (states.ActiveState == 1 && target.objectType == ObjectType.Ship && distSquared > distToTarget * 0.7f) {
                    return;
                }
                target = other;
                states.ChangeToState(1);
            }
        }

        public override void Destroy(bool gameplayActive) {
            base.Destroy(gameplayActive);
            if (gameplayActive) {
                // The debris velocity points opposite the heading and has a length equal to the
                // current thrust.
                Vector2 rVel = -Funk.Polar(rotation, thrust); 
                world.Particles.CreateCircularSparks(position, rVel, 40, 0, 150, 1);
                world.Particles.CreateCircularShipPlume(position, rVel, teamColor, 30, 0, 50, 1.6f);
                world.AudioXACT.PlayBasicCue("explode_striker", emitter, world.Camera);
            }
        }

        public static Striker NewStriker(PooledDepthContainer<Striker> container, Vector2 position, Life homeLife) {
            // When the pool is empty, the World is borrowed from container.objects[0], so at least
            // one striker must already be live in this container.
            if (container.IsPoolEmpty()) {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++) {
                    container.AddToPool(new Striker(world, container));
                }
            }
            Striker ship = container.GetNewObject();
            ship.Activate(position, homeLife);
            return ship;
        }

        public static Striker NewStriker(PooledDepthContainer<Striker> container, Vector2 position) {
            if (container.IsPoolEmpty()) {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++) {
                    container.AddToPool(new Striker(world, container));
                }
            }
            Striker ship = container.GetNewObject();
            ship.Activate(position);
            return ship;
        }
    }
}
