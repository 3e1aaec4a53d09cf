/*
 * Defines a pooled heavy warship that belongs to a Life or roams as a nomad, and attacks by
 * damaging its target directly with zap effects. NewHeavy takes an instance from the pool, adding
 * ten when it is empty, and an Activate overload resets damage, loads the animation once and
 * registers the ship in world.combatShips. Each frame Update eases thrust and heading and emits
 * exhaust from two rear points. CheckNearbyBodies steers away from close bodies and picks or swaps
 * body targets, and AttackingUpdate fires when reloaded and in range, reporting planet hits and
 * ship kills to the owning Life. Damage can redirect the ship toward a hostile ship or toward the
 * body of a turret that hit it.
 */
using System;
using System.Collections.Generic;
using Power;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public class Heavy : Ship
    {
        /// <summary>
        /// Damage per shot; UpdateComposition multiplies the per-second base by the reload time.
        /// </summary>
        public float attackDamage;
        private PooledDepthContainer<Heavy> container;

        /// <summary>
        /// Muzzle point at the nose and two exhaust points at the rear, in unscaled sprite units
        /// relative to the centre. They are scaled and rotated by rotation minus a quarter turn
        /// before use.
        /// </summary>
        private Vector2 attackPos = new Vector2(0, -18);
        private Vector2 leftExhaustPos = new Vector2(-5, 8);
        private Vector2 rightExhaustPos = new Vector2(5, 8);

        /// <summary>
        /// Registers per-frame update delegates for Idle and Attacking and copies ranges from
        /// GameStats. Radius is 12 × 0.75 = 9.
        /// </summary>
        public Heavy(World world, PooledDepthContainer<Heavy> container) : base(world)
        {
            this.world = world;
            this.container = container;
            shipType = ShipType.Heavy;

            states.AddState((int)State.Idle, null, new StateDelegate(StandardIdleUpdate), null);
            states.AddState((int)State.Attacking, null, new StateDelegate(AttackingUpdate), null);

            sightRange = GameStats.Heavy_SightRange;
            attackRange = GameStats.Heavy_AttackRange;
            avoidBodyRange = GameStats.Heavy_AvoidBodyRange;

            rotationEase = GameStats.Heavy_RotationEase;
            avoidEase = GameStats.Heavy_AvoidEase;
            maxRange = GameStats.Ship_MaxRange;
            moveProxRange = GameStats.Heavy_MoveProxRange;

            scale = 0.75f;
            radius = 12*scale;
        }

        /// <summary>
        /// Joins the ship to the given Life and enters Idle heading for the Life's position.
        /// life.body is cast to Planet, so a non-Planet body makes the specials access throw.
        /// </summary>
        public void Activate(Vector2 position, Life life)
        {
            base.Activate();
            this.position = position;
            this.life = life;
            this.targetPosition = life.Position;
            this.damage = 0f;
            UpdateComposition((life.body as Planet).specials);

            this.isNomad = false;

            if (anim == null)
            {
                anim = world.Graphics.GetAnim("gameplay", (int)GameplaySheet.ai_heavy);
            }

            controller.NewSimpleAnimation(anim.TotalFrames, true, 30);
            world.combatShips.Add(this);
            states.ChangeToState((int)State.Idle);
        }

        /// <summary>
        /// Nomad variant: no Life is assigned, the target position is the spawn point, and SetNomad
        /// takes the place of entering Idle.
        /// </summary>
        public void Activate(Vector2 position)
        {
            base.Activate();
            this.position = position;
            this.targetPosition = position;
            this.damage = 0f;

            if (anim == null)
            {
                anim = world.Graphics.GetAnim("gameplay", (int)GameplaySheet.ai_heavy);
            }

            controller.NewSimpleAnimation(anim.TotalFrames, true, 30);
            world.combatShips.Add(this);
            SetNomad(position);
        }

        /// <summary>
        /// Unregisters the ship from combatShips and returns the instance to its pool for NewHeavy
        /// to reuse.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            world.combatShips.Remove(this);
            container.ReturnObject(this);
        }

        // Velocity, thrust, rotation, update ship (update its position based on those things)

        public override void Update(float elapsed)
        {
            // The reload timer grows on every call. Steering and exhaust run only on frames where
            // frameRate60Trigger is set, and a squared distToTarget beyond maxRange eases thrust
            // toward six times maxThrust.
            attackTime += elapsed;

            if (world.frameRate60Trigger)
            {
                Vector2 diff;
                Vector2.Subtract(ref position, ref targetPosition, out diff);

                if (distToTarget > maxRange * maxRange)
                    Funk.EasedFloat(ref thrust, maxThrust * 6, 100);
                else
                    Funk.EasedFloat(ref thrust, maxThrust, 10);

                float newRotation = Funk.VectorToAngle(diff);
                Funk.EasedAngle(ref rotation, newRotation, rotationEase);
                Funk.SafeNormalize(ref diff);

                // One particle per rear exhaust point. Each point is rotated into world space and
                // pushed along the normalised direction from the target position back to the ship.
                world.Particles.ShipExhaustParticles.AddParticle(position + Funk.RotateVector(leftExhaustPos*scale, rotation - (float)Math.PI/2), velocity + diff*Funk.RandFloat(thrust/5,thrust/10),
                    Color.White*0.7f, 1);
                world.Particles.ShipExhaustParticles.AddParticle(position + Funk.RotateVector(rightExhaustPos*scale, rotation - (float)Math.PI/2), velocity + diff*Funk.RandFloat(thrust/5,thrust/10),
                    Color.White*0.7f, 1);
            }

            base.Update(elapsed);
        }

        #region CheckNearbyBodies

        /// <summary>
        /// gettingTarget allows new body targets only when the ship is idle or fighting a ship, and
        /// only while the squared distance home is inside maxRange. It is computed once before the
        /// loop.
        /// </summary>
        public override void CheckNearbyBodies()
        {
            bool gettingTarget = ((states.ActiveState == (int)State.Idle) || ((states.ActiveState == (int)State.Attacking) && (target.objectType == ObjectType.Ship)))
                                   && distToHome < maxRange * maxRange;

            for (int i = 0; i < nearbyBodies.Count; i++)
            {
                Body body = nearbyBodies[i];
                Vector2 diff;
                Vector2.Subtract(ref position, ref body.position, out diff);
                float dist = diff.X * diff.X + diff.Y * diff.Y;

                // Avoidance comes before the skip checks, so the ship turns away from every body
                // within its radius plus avoidBodyRange, including bodies it will not attack.
                if (dist < (body.radius + avoidBodyRange) * (body.radius + avoidBodyRange))
                {
                    Funk.EasedAngle(ref rotation, Funk.VectorToAngle(diff) + (float)Math.PI, avoidEase);
                }

                // If we don't want to attack this body, skip it
                if (!isNomad && ((body.bodyType == BodyType.Asteroid) && (!life.AttackingAsteroids)))
                    continue;

                // A Life's ship also ignores planets that have no ownOrbit and whose life has not
                // evolved; nomads consider every body.
                if (!isNomad && (body.ownOrbit == null) && (body.bodyType == BodyType.Planet) && (!(body as Planet).life.HasEvolvedLife))
                    continue;

                // Sight range based checks
                if (gettingTarget && dist < sightRange * sightRange)
                {
                    // A nomad attacks any body in sight, while a Life's ship skips friendly bodies
                    // and bodies its Life ignores. Because gettingTarget stays fixed for the pass,
                    // a later body in sight overwrites an earlier pick.
                    if (isNomad || !(this.FriendlyBody(body) || life.IsIgnoringBody(body)))
                    {
                        target = body;
                        states.ChangeToState((int)State.Attacking);
                    }
                }

                // Target getting closer based checks - to attack something that is still in the sight range but is now closer
                if (states.ActiveState == (int)State.Attacking && target.objectType == ObjectType.Body && dist < distToTarget * 0.2f)
                {
                    // Both sides are squared distances, so a body replaces the target only when it
                    // is closer than about 0.45 of the current target distance. A target 500 away
                    // (250000 squared) gives way only to a body under about 224 away (below
                    // 50000).
                    target = body;
                }
            }
        }

        #endregion

        /// <summary>
        /// specialEffect is zero, so every stat equals its Base constant and the special argument
        /// is unused. For example, a per-second base of 10 with a 2 second reload gives 20 per
        /// shot.
        /// </summary>
        public override void UpdateComposition(SpecialAsteroidContainer special)
        {
            float specialEffect = 0;

            const float compositionEffect = 1f;

            attackDamage = specialEffect * GameStats.Heavy_AttackPerSecond_Factor + compositionEffect * GameStats.Heavy_AttackPerSecond_Base;
            attackReadyTime = specialEffect * GameStats.Heavy_AttackSpeed_Factor + compositionEffect * GameStats.Heavy_AttackSpeed_Base;
            totalHealth = specialEffect * GameStats.Heavy_Health_Factor + compositionEffect * GameStats.Heavy_Health_Base;
            maxThrust = specialEffect * GameStats.Heavy_Thrust_Factor + compositionEffect * GameStats.Heavy_Thrust_Base;
            sightRange = GameStats.Heavy_SightRange; // 600 for all

            attackDamage *= attackReadyTime; // To compare the DPS we had before, take in more account the ready time
        }

        // STATES

        #region States

        public void AttackingUpdate(float elapsed)
        {
            // CheckTarget and CheckDistance run first and end the frame when either returns true.
            // Nothing below moves the ship while it reloads, so its target position stays where
            // the last ready frame left it.
            if (CheckTarget())
                return;

            if (CheckDistance())
                return;

            // If we can attack the target
            if (attackTime > attackReadyTime)
            {
                // Once reloaded, the ship steers straight at the target whether or not it is yet
                // in range.
                targetPosition = target.position;

                Vector2 diff;
                Vector2.Subtract(ref position, ref target.position, out diff);
                float dist = diff.X * diff.X + diff.Y * diff.Y;

                if (dist < attackRange * attackRange)
                {
                    attackTime = 0;

                    // The planet hit is reported before the damage is applied.
                    if (IsAliveLifePlanet(target) && !isNomad)
                    {
                        life.EnemyPlanetHitEvent(target, attackDamage);
                    }

                    // Whether the target was a living ship is captured before the hit, so only a
                    // kill caused by this shot is reported to the Life.
                    bool wasAlreadyShip = IsAliveShip(target);
                    // The angle passed is that of the vector from the target to this ship.
                    target.Damage(this, attackDamage, (float)Math.Atan2(diff.Y, diff.X));

                    if (wasAlreadyShip && IsDeadShip(target) && !isNomad)
                    {
                        life.EnemyShipDestroyedEvent(target);
                    }

                    // Velocity for the muzzle particles: the ship's velocity minus a polar vector
                    // of the current thrust.
                    Vector2 shipVelocity = velocity - Funk.Polar(rotation, thrust);
                    Vector2 attackExhaustPos = Funk.RotateVector(attackPos * scale, rotation - (float)Math.PI / 2);

                    // Four zaps run from the nose to random points within the target's radius,
                    // followed by thirty green particles at the muzzle.
                    world.Particles.CreateZap(this, attackExhaustPos, target, Funk.RandVector(0, target.radius), new Color(50, 50, 200));
                    world.Particles.CreateZap(this, attackExhaustPos, target, Funk.RandVector(0, target.radius), new Color(50, 50, 200));
                    world.Particles.CreateZap(this, attackExhaustPos, target, Funk.RandVector(0, target.radius), new Color(50, 50, 200));
                    world.Particles.CreateZap(this, attackExhaustPos, target, Funk.RandVector(0, target.radius), new Color(50, 50, 200));

                    for (int j = 0; j < 30; j++)
                        world.Particles.ShipExhaustParticles.AddParticle(attackExhaustPos + position, shipVelocity + Funk.RandVector(10, 70), Color.LightGreen * 0.6f, 1);

                    world.AudioXACT.PlayBasicCue("shoot_heavy", emitter, world.Camera);

                    return;
                }
            }
        }

        /// <summary>
        /// Accumulates damage and destroys the ship once the total exceeds totalHealth; nomads have
        /// no Life to notify.
        /// </summary>
        public override void Damage(GameObject obj, float attackDamage, float rotation)
        {
            base.Damage(obj, damage, rotation);

            damage += attackDamage;

            if (damage > totalHealth)
            {
                ShipKilledByThingEvent(obj);
                Destroy(true);
                if (!isNomad)
                    life.OwnShipDestroyedEvent(obj);
                return;
            }

            // If we were just scathed by a huge
            if ((obj != null) && (obj.objectType == ObjectType.Ship) &&
                states.ActiveState != (int)State.Attacking &&
                !this.FriendlyShip(obj as Ship))
            {
                // Only a non-friendly ship switches the target, and only when the ship is not
                // already attacking.
                target = obj;
                states.ChangeToState((int)State.Attacking);
                return;
            }

            // And was killing one of our turrets
            if ((obj != null) && (obj.objectType == ObjectType.Turret))
            {
                Turret turret = obj as Turret;
                // An attack on a living planet is kept. Otherwise a turret hit sends the ship
                // after the turret's own Life body, even when it was fighting a ship.
                bool wasAttackingALife = (target != null) && (target.objectType == ObjectType.Body) && ((target as Body).bodyType == BodyType.Planet) && ((target as Planet).life.isLife);
                if (states.ActiveState == (int)State.Idle || ((states.ActiveState == (int)State.Attacking) && (!wasAttackingALife)))
                {
                    target = turret.life.body;
                    states.ChangeToState((int)State.Attacking);
                }
            }
        }

        #endregion

        /// <summary>
        /// Any current attack, on a ship or a body, blocks a new target here. Otherwise a ship
        /// within sightRange becomes the target, with distSquared compared as a squared distance.
        /// </summary>
        public override void CheckAttack(Ship other, float distSquared)
        {
            if (states.ActiveState == (int)State.Attacking)
                return;

            if (distSquared > sightRange * sightRange)
                return;

            target = other;
            states.ChangeToState((int)State.Attacking);
        }

        public override void Destroy(bool gameplayActive)
        {
            base.Destroy(gameplayActive);

            if (gameplayActive)
            {
                // Debris is pushed opposite the heading by the current thrust. Effects and sound
                // play only when gameplayActive is true.
                Vector2 exhaustForce = -Funk.Polar(rotation, thrust);
                world.Particles.CreateCircularSparks(position, exhaustForce, 50, 0, 250, 1);
                world.Particles.CreateCircularShipPlume(position, exhaustForce, teamColor, 30, 0, 100, 2);

                world.AudioXACT.PlayBasicCue("explode_heavy", emitter, world.Camera);
            }
        }

        /// <summary>
        /// Refills the pool with ten instances using the first existing object's World, so the
        /// container must already hold at least one Heavy. This overload makes the ship a member of
        /// homeLife.
        /// </summary>
        public static Heavy NewHeavy(PooledDepthContainer<Heavy> container, Vector2 position, Life homeLife)
        {
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                    container.AddToPool(new Heavy(world, container));
            }

            Heavy obj = container.GetNewObject();
            obj.Activate(position, homeLife);
            return obj;
        }

        /// <summary>
        /// Same pooling as above, but activates the ship as a nomad.
        /// </summary>
        public static Heavy NewHeavy(PooledDepthContainer<Heavy> container, Vector2 position)
        {
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                    container.AddToPool(new Heavy(world, container));
            }

            Heavy obj = container.GetNewObject();
            obj.Activate(position);
            return obj;
        }
    }
}
