/*
 * Runs a pooled combat ship that either guards a home Life planet or roams as a nomad, fighting
 * enemy ships and planets with paired zaps. NewAura takes an instance from the
 * PooledDepthContainer and grows the pool by ten when it is empty; Activate resets the instance,
 * registers it in world.combatShips and enters Idle or nomad mode. Each frame, Update eases thrust
 * and heading toward targetPosition. AttackingUpdate, run by the state machine, moves
 * targetPosition around the target and fires once attackTime passes attackReadyTime. Damage and
 * CheckAttack switch the ship into Attacking, and Remove unregisters it and returns it to the
 * pool.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
	public class Aura : Ship
	{
		/// <summary>
		/// Zap origins in unscaled local space; AttackingUpdate multiplies them by scale and
		/// rotates them by rotation minus a quarter turn before spawning the two zaps.
		/// </summary>
		Vector2 leftAttackPos = new Vector2(-7f, -10f);
		Vector2 rightAttackPos = new Vector2(7f, -10f);

		public float attackDamage;
		/// <summary>
		/// Pool this instance came from; Remove hands it back here.
		/// </summary>
		PooledDepthContainer<Aura> container;
		Body nearestBody;
		
		public Aura(World world, PooledDepthContainer<Aura> container) : base(world)
		{
			this.world = world;
			this.container = container;

			this.shipType = ShipType.Aura;

			// Only Idle and Attacking are registered, each with an update callback and no enter or
			// exit callbacks.
			states.AddState((int)Ship.State.Idle, null, StandardIdleUpdate, null);
			states.AddState((int)Ship.State.Attacking, null, AttackingUpdate, null);

			this.sightRange = GameStats.Aura_SightRange;
			this.attackRange = GameStats.Aura_AttackRange;
			this.rotationEase = GameStats.Aura_RotationEase;
			this.avoidEase = GameStats.Aura_AvoidEase;
			this.avoidBodyRange = 60f;
			this.maxRange = GameStats.Ship_MaxRange;
			this.moveProxRange = 100f;

			this.scale = .6f;
			// Collision radius follows the sprite scale: 12 × 0.6 = 7.2.
			this.radius = 12f * this.scale;
		}

		public void Activate(Vector2 position, Life life)
		{
			Activate();
			this.position = position;
			this.life = life;
			this.targetPosition = life.Position;
			this.damage = 0f;

			// The home body is cast to Planet, so this overload expects a Life whose body is a
			// Planet; that planet's special asteroids feed the stats.
			UpdateComposition((life.body as Planet).specials);
			this.isNomad = false;

			// The animation is looked up once and kept when the instance is reused from the pool.
			if (anim == null)
			{
				anim = world.Graphics.GetAnim("gameplay", (int)GameplaySheet.ai_aura);
			}
			controller.NewSimpleAnimation(anim.TotalFrames, true, 60);
			world.combatShips.Add(this);
			states.ChangeToState((int)Ship.State.Idle);
		}

		public void Activate(Vector2 position)
		{
			Activate();
			this.position = position;
			this.targetPosition = position;
			this.damage = 0f;

			if (anim == null)
			{
				anim = world.Graphics.GetAnim("gameplay", (int)GameplaySheet.ai_aura);
			}
			controller.NewSimpleAnimation(anim.TotalFrames, true, 60);
			world.combatShips.Add(this);
			// With no home Life, SetNomad takes the place of the Idle switch used by the other
			// overload.
			SetNomad(position);
		}

		public override void Remove()
		{
			base.Remove();
			world.combatShips.Remove(this);
			// The instance goes back to the pool only after it has left combatShips.
			container.ReturnObject(this);
		}

		public override void Update(float elapsed)
		{
			// attackTime counts seconds since the last shot and advances every frame, not only
			// when frameRate60Trigger is set.
			this.attackTime += elapsed;
			if (world.frameRate60Trigger)
			{
				Vector2 vecToTarget;
				// vecToTarget points from targetPosition back to the ship; the heading is eased to
				// its angle and exhaust particles are pushed along it.
				Vector2.Subtract(ref position, ref targetPosition, out vecToTarget);
				// Beyond maxRange, thrust eases toward six times maxThrust; closer in it eases
				// back to maxThrust.
				if (distToTarget > maxRange * maxRange)
				{
					Funk.EasedFloat(ref thrust, maxThrust * 6f, 100f);
				}
				else
				{
					Funk.EasedFloat(ref thrust, maxThrust, 10f);
				}

				float target_angle = Funk.VectorToAngle(vecToTarget);
				Funk.EasedAngle(ref rotation, target_angle, rotationEase);

				Funk.SafeNormalize(ref vecToTarget);
				world.Particles.ShipExhaustParticles.AddParticle(position, velocity + vecToTarget * Funk.RandFloat(thrust / 5f, thrust / 10f), Color.White * .7f, 1f);
			}
			base.Update(elapsed);
		}

		public override void UpdateComposition(SpecialAsteroidContainer special)
		{
			float percentDIY = 0f;
			float percentHospital = 0f;
			// With both percentages at zero, each stat is its Base constant. Multiplying
			// attackDamage by attackReadyTime turns a per-second rate into damage per shot: 10 per
			// second with 0.5 s between shots gives 5 per shot.
			this.attackDamage = percentDIY * GameStats.Aura_AttackPerSecond_Factor + GameStats.Aura_AttackPerSecond_Base;
			this.attackReadyTime = percentDIY * GameStats.Aura_AttackSpeed_Factor + GameStats.Aura_AttackSpeed_Base;
			this.totalHealth = percentDIY * GameStats.Aura_Health_Factor + GameStats.Aura_Health_Base;
			this.maxThrust = percentHospital * GameStats.Aura_Thrust_Factor + GameStats.Aura_Thrust_Base;
			this.sightRange = GameStats.Aura_SightRange;

			attackDamage *= attackReadyTime;
		}

		public void AttackingUpdate(float elapsed)
		{
			// If the target check or the range check returns true, nothing else is done this
			// frame.
			if (CheckTarget())
			{
				return;
			}

			if (CheckDistance())
			{
				return;
			}

			// Near a body and fighting a ship, the Aura stands on the target's far side from that
			// body, because the angle from target to body plus π points away from the body. While
			// ready to fire it closes to attackRange - 100, and otherwise it waits at attackRange
			// + 50; with attackRange 300 that is 200 or 350.
			if (nearestBody != null && target.objectType == ObjectType.Ship)
			{
				Vector2 vecTargetToBody;
				Vector2.Subtract(ref nearestBody.position, ref target.position, out vecTargetToBody);
				float targetToBodyAngle = (float)Math.Atan2((double)vecTargetToBody.Y, (double)vecTargetToBody.X);
				
				float dirDistance = attackTime > attackReadyTime ? attackRange - 100f : attackRange + 50f;
				targetPosition = target.position + Funk.Polar(targetToBodyAngle + MathHelper.Pi, dirDistance);
			}

			if (attackTime > attackReadyTime)
			{
				if (nearestBody == null || target.objectType != ObjectType.Ship)
				{
					targetPosition = target.position;
				}

				Vector2 vecToTarget;
				Vector2.Subtract(ref position, ref target.position, out vecToTarget);

				// Squared distances avoid a square root; a shot resets attackTime, so the next
				// shot waits another attackReadyTime.
				if (vecToTarget.X * vecToTarget.X + vecToTarget.Y * vecToTarget.Y < attackRange * attackRange)
				{
					attackTime = 0f;
					// target_angle points from the target to this ship, so adding π knocks the hit
					// ship away from the Aura.
					float target_angle = (float)Math.Atan2(vecToTarget.Y, vecToTarget.X);
					if (IsAliveLifePlanet(target) && !isNomad)
					{
						life.EnemyPlanetHitEvent(target, attackDamage);
					}

					// Whether the target is a live ship is read before Damage, which may kill it,
					// so the kill event below can still fire.
					bool isShip = IsAliveShip(target);
					target.Damage(this, attackDamage, target_angle);
					
					if (isShip)
					{
						Ship s = target as Ship;
						// Heavy ships take the smaller knockback, 350 against 500.
						if (s.shipType == ShipType.Heavy)
						{
							s.velocity += Funk.Polar(target_angle + MathHelper.Pi, 350f);
						}
						else
						{
							s.velocity += Funk.Polar(target_angle + MathHelper.Pi, 500f);
						}
					}

					if (isShip && IsDeadShip(target) && !isNomad)
					{
						life.EnemyShipDestroyedEvent(target);
					}

					Vector2 lAttackPos = Funk.RotateVector(leftAttackPos * scale, rotation - MathHelper.PiOver2);
					Vector2 rAttackPos = Funk.RotateVector(rightAttackPos * scale, rotation - MathHelper.PiOver2);
					world.Particles.CreateZap(this, lAttackPos, target, Funk.RandVector(0f, target.radius), Color.LightBlue);
					world.Particles.CreateZap(this, rAttackPos, target, Funk.RandVector(0f, target.radius), Color.LightBlue);
					world.AudioXACT.PlayBasicCue("shoot_aura", this.emitter, world.Camera);
				}
			}
			else
			if (nearestBody == null || target.objectType != ObjectType.Ship)
			{
				// Between shots, a ship inside moveProxRange backs off to a point maxRange from
				// the target, on the line from the target through itself.
				if (distToTarget < moveProxRange * moveProxRange)
				{
					Vector2 vecToAttackPos;
					Vector2.Subtract(ref position, ref target.position, out vecToAttackPos);
					Funk.SafeNormalize(ref vecToAttackPos);
					targetPosition = target.position + vecToAttackPos * maxRange;
				}
			}
		}

		public override void Damage(GameObject obj, float attackDamage, float rotation)
		{
			base.Damage(obj, damage, rotation);
			// Damage accumulates until it exceeds totalHealth; damage exactly equal to totalHealth
			// still leaves the ship alive.
			this.damage += attackDamage;
			if (this.damage > this.totalHealth)
			{
				this.ShipKilledByThingEvent(obj);
				this.Destroy(true);
				if (!this.isNomad)
				{
					this.life.OwnShipDestroyedEvent(obj);
				}
			}
			else if (obj != null && obj.objectType == ObjectType.Ship && states.ActiveState != (int)State.Attacking)
			{
				// A hit from a non-friendly ship while not already attacking makes the Aura
				// retaliate against that ship.
				if (!this.FriendlyShip(obj as Ship))
				{
					this.target = obj;
					this.states.ChangeToState((int)State.Attacking);
				}
			}
		}

		public override void CheckAttack(Ship other, float distSquared)
		{
			// An Aura already attacking a ship keeps its target. An idle Aura, or one attacking a
			// non-ship, switches to any ship within sightRange, and zeroing attackTime makes its
			// first shot wait a full attackReadyTime.
			if ((states.ActiveState == (int)State.Attacking && target.objectType == ObjectType.Ship) || distSquared > sightRange * sightRange)
			{
				return;
			}
			target = other;
			states.ChangeToState((int)Ship.State.Attacking);
			attackTime = 0f;
		}
		
		public override void Destroy(bool gameplayActive)
		{
			base.Destroy(gameplayActive);
			if (gameplayActive)
			{
				// Sparks and plume take the negated heading, scaled by current thrust, as their
				// direction; effects and sound play only when gameplayActive is set.
				Vector2 forward = -Funk.Polar(this.rotation, this.thrust);
				world.Particles.CreateCircularSparks(this.position, forward, 40, 0f, 200f, 1f);
				world.Particles.CreateCircularShipPlume(this.position, forward, this.teamColor, 40, 0f, 50f, 1.6f);
				world.AudioXACT.PlayBasicCue("explode_aura", emitter, world.Camera);
			}
		}

		public static Aura NewAura(PooledDepthContainer<Aura> container, Vector2 position, Life homeLife)
		{
			// An empty pool grows by ten new instances that borrow the World from objects[0], so
			// the container must already hold at least one Aura.
			if (container.IsPoolEmpty())
			{
				World world = container.objects[0].world;
				for (int i = 0; i < 10; i++)
				{
					container.AddToPool(new Aura(world, container));
				}
			}
			Aura a = container.GetNewObject();
			a.Activate(position, homeLife);
			return a;
		}

		/// <summary>
		/// Same as the overload above, but the new Aura has no home Life and starts as a nomad.
		/// </summary>
		public static Aura NewAura(PooledDepthContainer<Aura> container, Vector2 position)
		{
			if (container.IsPoolEmpty())
			{
				World world = container.objects[0].world;
				for (int i = 0; i < 10; i++)
				{
					container.AddToPool(new Aura(world, container));
				}
			}
			Aura a = container.GetNewObject();
			a.Activate(position);
			return a;
		}
	}
}
