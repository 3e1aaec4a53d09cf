/*
 * Defines a pooled capital warship that either belongs to a home Life or roams as a nomad. It
 * steers toward a target position each frame and fires pairs of missiles from its flanks.
 * NewCapital takes an instance from the depth container's pool, adding ten when the pool is empty,
 * and calls one of the Activate overloads. Activate resets damage, loads the animation once,
 * registers the ship in world.combatShips and picks a starting state. Update eases thrust and
 * rotation and emits exhaust before the base ship update runs, and AttackingUpdate alternates
 * between closing in, firing and backing off on the reload timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public class Capital : Ship
    {
        /// <summary>
        /// Damage carried by each missile; UpdateComposition sets it to a per-second rate
        /// multiplied by the reload time.
        /// </summary>
        public float attackDamage;

        /// <summary>
        /// Pool this instance came from; Remove hands the object back to it so NewCapital can reuse
        /// it.
        /// </summary>
        private PooledDepthContainer<Capital> container;

        /// <summary>
        /// Missile launch points in unscaled sprite units, relative to the ship's centre.
        /// AttackingUpdate multiplies them by scale and rotates them by rotation minus a quarter
        /// turn.
        /// </summary>
        private Vector2 leftAttackPos = new Vector2(-7, -5.5f);
        private Vector2 rightAttackPos = new Vector2(7, -5.5f);

        /// <summary>
        /// Added to the ship's rotation so the two missiles leave at 35 degrees either side of the
        /// heading.
        /// </summary>
        private float leftAttackAngle = MathHelper.ToRadians(-35);
        private float rightAttackAngle = MathHelper.ToRadians(35);

        /// <summary>
        /// Each state registers only its per-frame update delegate. Radius follows scale, so 12 ×
        /// 0.6 gives 7.2.
        /// </summary>
        public Capital(World world, PooledDepthContainer<Capital> container) : base(world)
        {
            this.world = world;
            this.container = container;
            shipType = ShipType.Capital;

            states.AddState((int)State.Idle, null, new StateDelegate(StandardIdleUpdate), null);
            states.AddState((int)State.Attacking, null, new StateDelegate(AttackingUpdate), null);

            sightRange = GameStats.Capital_SightRange;
            attackRange = GameStats.Capital_AttackRange;
            avoidBodyRange = GameStats.Capital_AvoidBodyRange;

            rotationEase = GameStats.Capital_RotationEase;
            avoidEase = GameStats.Capital_AvoidEase;
            maxRange = GameStats.Ship_MaxRange;
            moveProxRange = GameStats.Capital_MoveProxRange;

            scale = 0.6f;
            radius = 12*scale;
        }

        /// <summary>
        /// Makes the ship a member of the given Life, starting in Idle and heading for the Life's
        /// position. life.body is cast to Planet, so a Life whose body is not a Planet makes the
        /// specials access throw.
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

            // The animation is looked up once and kept across pool reuse.
            if (anim == null)
            {
                anim = world.Graphics.GetAnim("gameplay", (int)GameplaySheet.ai_capital);
            }

            controller.NewSimpleAnimation(anim.TotalFrames, true, 60);
            world.combatShips.Add(this);
            states.ChangeToState((int)State.Idle);
        }

        /// <summary>
        /// Nomad variant: no Life is assigned, the target position is the spawn point itself, and
        /// SetNomad is called instead of entering Idle directly.
        /// </summary>
        public void Activate(Vector2 position)
        {
            base.Activate();
            this.position = position;
            this.targetPosition = position;
            this.damage = 0f;

            if (anim == null)
            {
                anim = world.Graphics.GetAnim("gameplay", (int)GameplaySheet.ai_capital);
            }

            controller.NewSimpleAnimation(anim.TotalFrames, true);
            world.combatShips.Add(this);
            SetNomad(position);
        }

        /// <summary>
        /// Mirrors Activate by dropping the ship from combatShips and returning it to its pool. A
        /// removed instance stays untouched until NewCapital hands it out again.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            world.combatShips.Remove(this);
            container.ReturnObject(this);
        }

        public override void Update(float elapsed)
        {
            // The reload timer advances on every call, while steering and exhaust below run only
            // on frames where world.frameRate60Trigger is set.
            attackTime += elapsed;

             if (world.frameRate60Trigger)
             {
                 Vector2 diff;
                 // diff points from the target position back to the ship and drives both the
                 // heading and the exhaust direction.
                 Vector2.Subtract(ref position, ref targetPosition, out diff);

                 // distToTarget is compared with a squared range, so it holds a squared distance.
                 // Beyond maxRange, thrust eases toward six times the normal maximum.
                 if (distToTarget > maxRange * maxRange)
                     Funk.EasedFloat(ref thrust, maxThrust * 6, 100);
                 else
                     Funk.EasedFloat(ref thrust, maxThrust, 10);

                float newRotation = Funk.VectorToAngle(diff);
                Funk.EasedAngle(ref rotation, newRotation, rotationEase);
                // Normalised after the angle is taken, so the exhaust particle gets a unit
                // direction scaled by a random tenth to fifth of thrust, on top of the ship's own
                // velocity.
                Funk.SafeNormalize(ref diff);

                world.Particles.ShipExhaustParticles.AddParticle(position, velocity + diff*Funk.RandFloat(thrust/10, thrust/5),
                    Color.White*0.7f, 1);
             }

            base.Update(elapsed);
        }

        /// <summary>
        /// specialEffect is fixed at zero, so every Factor term drops out and each stat equals its
        /// Base constant; the special argument is not read.
        /// </summary>
        public override void UpdateComposition(SpecialAsteroidContainer special)
        {
            float specialEffect = 0;

            const float compositionEffect = 1f;

            // Worked example: with a per-second base of 10 and a 2 second reload, the last line of
            // this method makes each missile carry 20.
            attackDamage = specialEffect * GameStats.Capital_AttackPerSecond_Factor + compositionEffect * GameStats.Capital_AttackPerSecond_Base;
            attackReadyTime = specialEffect * GameStats.Capital_AttackSpeed_Factor + compositionEffect * GameStats.Capital_AttackSpeed_Base;
            totalHealth = specialEffect * GameStats.Capital_Health_Factor + compositionEffect * GameStats.Capital_Health_Base;
            maxThrust = specialEffect * GameStats.Capital_Thrust_Factor + compositionEffect * GameStats.Capital_Thrust_Base;
            sightRange = GameStats.Capital_SightRange; // 600 for all

            attackDamage *= attackReadyTime; // To compare the DPS we had before, take in more account the ready time
        }

        #region States

        /// <summary>
        /// Runs each frame while attacking. CheckTarget and CheckDistance come first and end the
        /// frame when either returns true.
        /// </summary>
        public void AttackingUpdate(float elapsed)
        {
            if (CheckTarget())
                return;

            if (CheckDistance())
                return;

            // If we can attack the target
            if (attackTime > attackReadyTime)
            {
                targetPosition = target.position;
                Vector2 diff;
                diff = new Vector2();
                
                // Squared distance is compared with squared attackRange. When the ship is reloaded
                // but out of range, it simply keeps steering at the target.
                diff.X = this.position.X - target.position.X;
                diff.Y = this.position.Y - target.position.Y;

                if (diff.X * diff.X + diff.Y * diff.Y < attackRange * attackRange)
                {
                    // Resetting the timer here opens the retreat window handled by the else branch
                    // on later frames.
                    attackTime = 0;

                    // Each missile spawns at its flank offset rotated into world space and carries
                    // the full attackDamage, so one volley carries twice that amount in total.
                    Missile.NewMissile(world.missiles,
                        position + Funk.RotateVector(leftAttackPos*scale, rotation - (float) Math.PI/2),
                        rotation + leftAttackAngle, attackDamage, this, target);
                    Missile.NewMissile(world.missiles,
                        position + Funk.RotateVector(rightAttackPos*scale, rotation - (float) Math.PI/2),
                        rotation + rightAttackAngle, attackDamage, this, target);
                    world.AudioXACT.PlayBasicCue("shoot_capital", emitter, world.Camera);

                    return;
                }
            }
            else
            {
                // If we're too close, or early in the reload after firing
                if (distToTarget < moveProxRange*moveProxRange || (attackTime > 0.3f && attackTime < attackReadyTime*0.6f))
                {
                    // Back away from the target
                    Vector2 diff;
                    Vector2.Subtract(ref position, ref target.position, out diff);
                    Funk.SafeNormalize(ref diff);
                    // The retreat point sits maxRange away from the target, on the ship's current
                    // side. Worked timing with attackReadyTime 2: the ship backs off from 0.3 s to
                    // 1.2 s after firing and closes in after 1.2 s. From 0 to 0.3 s it keeps its
                    // previous target position unless it is inside moveProxRange.
                    targetPosition = target.position + diff*maxRange;
                }
                else if (attackTime > attackReadyTime*0.6f)
                {
                    targetPosition = target.position;
                }
            }
        }

        /// <summary>
        /// Accumulates incoming damage and destroys the ship once the total exceeds totalHealth, so
        /// a total exactly equal to it is survived. Nomads have no Life to notify.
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

            // If we were just scathed by a ship
            if ((obj != null) && (obj.objectType == ObjectType.Ship) &&
                states.ActiveState != (int)State.Attacking &&
                !this.FriendlyShip(obj as Ship))
            {
                // The target switches only when the hit comes from a non-friendly ship while the
                // ship is not already attacking, so an ongoing fight continues.
                target = obj;
                states.ChangeToState((int)State.Attacking);
                return;
            }
        }

        #endregion

        /// <summary>
        /// distSquared is a squared distance. An attack on a ship is kept, but an attack on a body
        /// gives way to any ship within sightRange.
        /// </summary>
        public override void CheckAttack(Ship other, float distSquared)
        {
            if ((states.ActiveState == (int)State.Attacking && target.objectType == ObjectType.Ship) || distSquared > sightRange*sightRange)
                return;

            target = other;
            states.ChangeToState((int)State.Attacking);
        }


        public override void Destroy(bool gameplayActive)
        {
            base.Destroy(gameplayActive);

            if (gameplayActive)
            {
                // Negated polar vector of the current thrust, so debris streams opposite the
                // heading. Effects and sound are skipped when gameplayActive is false.
                Vector2 exhaustForce = -Funk.Polar(rotation, thrust);
                world.Particles.CreateCircularSparks(position, exhaustForce, 40, 0, 200, 1);
                world.Particles.CreateCircularShipPlume(position, exhaustForce, teamColor, 40, 0, 50, 1.6f);

                world.AudioXACT.PlayBasicCue("explode_capital", emitter, world.Camera);
            }
        }

        /// <summary>
        /// When the pool is empty, ten new instances are added using the World of the container's
        /// first object, so the container must already hold at least one Capital. This overload
        /// activates the ship as a member of homeLife.
        /// </summary>
        public static Capital NewCapital(PooledDepthContainer<Capital> container, Vector2 position, Life homeLife)
        {
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                    container.AddToPool(new Capital(world, container));
            }

            Capital obj = container.GetNewObject();
            obj.Activate(position, homeLife);
            return obj;
        }

        /// <summary>
        /// Same pooling as above, but activates the ship as a nomad.
        /// </summary>
        public static Capital NewCapital(PooledDepthContainer<Capital> container, Vector2 position)
        {
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                    container.AddToPool(new Capital(world, container));
            }

            Capital obj = container.GetNewObject();
            obj.Activate(position);
            return obj;
        }
    }
}
