/*
 * Runs a pooled homing missile built on Ship. NewMissile takes a missile from the
 * PooledDepthContainer and Activate resets it for a new launch. Each Update tracks the target's
 * position, eases thrust and rotation toward it on 60 Hz ticks, and lets Ship.Update move it. The
 * missile explodes when it comes within reach of the target, hits a body in UpdateNearbyBodies, or
 * runs out of fuel. Destroy spawns the blast effects and area damage unless the explosion was
 * suppressed, and Remove hands the missile back to the container.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SpriteSheetRuntime;

using Power;

namespace Solar2
{
	public class Missile : Ship
	{
		/// <summary>
		/// Seconds of flight before the missile self-destructs; fuelTime is reduced by elapsed each
		/// Update.
		/// </summary>
		private const float totalFuelTime = 6;

		private PooledDepthContainer<Missile> container;

		/// <summary>
		/// The Value of these easers is the step factor passed to the Funk easing calls in Update;
		/// Activate resets them on every launch because pooled missiles keep their old state.
		/// </summary>
		private EasedFloat rotationEasing = new EasedFloat(1.1f, Ease.linear);
		private EasedFloat thrustEasing = new EasedFloat(3, Ease.linear);

		private GameObject creator;
		private float fuelTime = 0;
		/// <summary>
		/// When set, Destroy skips the blast visuals, area damage and sound; Activate clears it,
		/// and hitting a body clears it again.
		/// </summary>
		private bool supressExplosion;

		// CONSTRUCTORS
		public Missile(World world, PooledDepthContainer<Missile> container)
			: base(world)
		{
			this.world = world;
			this.container = container;

			shipType = ShipType.Missile;
			
			maxRange = 1800;		// must be larger than distance fired from turrets
			
			moveProxRange = 100;
			avoidBodyRange = 20;
			sightRange = 300;
			rotationEase = 40;
			avoidEase = 40;
			
			maxThrust = 600;
			scale = 0.75f;
			// 6 * 0.75 = 4.5 units, the radius used for circle collision in FindNearbyBodies.
			radius = 6 * scale;
		}
		
		// INITIALIZING
		public void Activate(Vector2 position, float rotation, float attackDamage, GameObject creator, GameObject target)
		{
			// Ship.Activate zeroes velocity and registers the ship in world.allShips, so the
			// creator's velocity must be copied after this call.
			base.Activate();

			this.position = position;
			this.rotation = rotation;
			damage = attackDamage;
			this.creator = creator;
			this.target = target;

			// reset controllers and emitters
			rotationEasing.AbsoluteValue = 70;
			rotationEasing.Value = 2;
			thrustEasing.AbsoluteValue = 90;
			thrustEasing.Value = 2;

			thrust = 0;
			thrust = 0;

			// use creator velocity (no need to check turret's velocity)
			if (creator != null)
				velocity = creator.velocity;

			if (target != null && target.isActive)
				targetPosition = target.position;

			// anim
			if (anim == null)
				anim = world.Graphics.GetAnim("gameplay", (int)GameplaySheet.ai_missile);

			// Restarts a looping animation over every frame of the missile sheet.
			controller.NewSimpleAnimation(anim.TotalFrames, true);
			// As a nomad, Ship.Update never tries to take it over through a Life, and Ship.Remove
			// skips the life and nomad lists for missiles; the SetNomad override keeps it from
			// joining world.nomadShips.
			isNomad = true;

			// fuel
			fuelTime = totalFuelTime;
			supressExplosion = false;
		}

		/// <summary>
		/// Deregisters through Ship.Remove, which clears target and life, then returns the instance
		/// to the pool so NewMissile can reuse it.
		/// </summary>
		public override void Remove()
		{
			base.Remove();
			container.ReturnObject(this);
		}

		// Update
		public override void Update(float elapsed)
		{
			// TARGETED? - moving or stationary
			if (target != null && target.isActive)
				targetPosition = target.position;

			// MOVEMENT
			Vector2 D;
			// D points from the target to the missile; rotation is eased toward D's angle and
			// Ship.Update thrusts along the negated polar of rotation, so the missile closes on
			// the target.
			Vector2.Subtract(ref position, ref targetPosition, out D);

			// Easing steps only on fixed 60 Hz ticks, so the turn and acceleration rates do not
			// depend on frame time.
			if (world.frameRate60Trigger)
			{
				Funk.EasedFloat(ref thrust, maxThrust, thrustEasing.Value);
				Funk.EasedAngle(ref rotation, Funk.VectorToAngle(D), rotationEasing.Value);
				// Exhaust is emitted along D, away from the target, at 2.5% to 5% of thrust; at
				// full thrust of 600 that is 15 to 30.
				Funk.SafeNormalize(ref D);

				// create a shooting exhaust
				world.Particles.ShipExhaustParticles.AddParticle(position, velocity + D * Funk.RandFloat(thrust * 0.025f, thrust * 0.05f), Color.White * 0.7f, 1f);
			}

			// do some slow easing after each movement (no time)
			rotationEasing.Update(elapsed);
			thrustEasing.Update(elapsed);

			// generic ship update
			base.Update(elapsed);

			// explode if close enough
			float targetRadius = (target != null) ? target.radius : 0;
			// distToTarget is squared, so it is compared against the squared sum of the target
			// radius and this frame's travel, which keeps a fast missile from stepping past.
			// Worked example: radius 50, thrust 600 and elapsed 1/60 give a reach of 60, so the
			// missile explodes inside 3600.
			if (isActive && distToTarget < ((targetRadius + thrust * elapsed) * (targetRadius + thrust * elapsed)))
			{
				if (target != null && target.isActive)
				{
					// Reports the planet hit to the creator's Life, either through a live life
					// ship or through a turret.
					if (creator != null && IsAliveLifePlanet(target))
					{
						if (IsAliveLifeShip(creator))
							(creator as Ship).life.EnemyPlanetHitEvent(target, damage);
						else if (creator.objectType == ObjectType.Turret)
							(creator as Turret).life.EnemyPlanetHitEvent(target, damage);
					}

					// Captured before Damage so that a kill is counted only when this hit takes a
					// live ship to dead.
					bool aliveShip = IsAliveShip(target);

					// directed explode
					Vector2.Subtract(ref target.position, ref position, out D);
					target.Damage(creator, damage, (float)Math.Atan2((double)D.Y, (double)D.X));

					if (creator != null && aliveShip && IsDeadShip(target))
					{
						// count kill
						if (IsAliveLifeShip(creator))
							(creator as Ship).life.EnemyShipDestroyedEvent(target);
						else if (creator.objectType == ObjectType.Turret)
							(creator as Turret).life.EnemyShipDestroyedEvent(target);
					}
				}

				// Returns at once so the fuel countdown below cannot destroy the missile a second
				// time.
				Destroy(true);
				return;
			}

			// running out of gas
			fuelTime -= elapsed;
			if (fuelTime <= 0)
				Destroy(true);
		}

		/// <summary>
		/// Unlike the Ship version, touching any star, planet or asteroid damages that body in the
		/// creator's name and detonates the missile.
		/// </summary>
		public override void UpdateNearbyBodies()
		{
			nearbyBodies.Clear();

			// find nearby bodies - does collision and motion checking
			Body nearestBody = FindNearbyBodies(sightRange, ref nearbyBodies);

			// explode if close enough
			if (nearestBody != null)
			{
				Vector2 D;
				Vector2.Subtract(ref nearestBody.position, ref position, out D);
				nearestBody.Damage(creator, damage, Funk.VectorToAngle(D));
				supressExplosion = false;	// still exploded on the body

				Destroy(true);
			}
		}

		public void SetInfiniteFuel()
		{
			// With float.MaxValue the fuel countdown never reaches zero in play.
			fuelTime = float.MaxValue;
		}
		public void SetFuelTime(float fuelTime)
		{
			this.fuelTime = fuelTime;
		}
		public void SetSurpressExplosion()
		{
			supressExplosion = true;
		}

		public override void UpdateComposition(SpecialAsteroidContainer special)
		{
			teamColor = Color.White;
		}
		/// <summary>
		/// Missiles are already nomads from Activate, so there is no home to assign.
		/// </summary>
		public override void SetNomad(Vector2 nomadPosition)
		{
			// do nothing, missiles have no home
		}

		// Update event on target death
		public override void Destroy(bool gameplayActive)
		{
			base.Destroy(gameplayActive);

			// explode
			if (gameplayActive && !supressExplosion)
			{
				// Thrust is the missile's speed along its heading, so the blast effects drift with
				// 40% of that motion.
				Vector2 D = -Funk.Polar(rotation, thrust);	// thrust is missile velocity (momentum is conserved)

				// show animation and particles
				world.Particles.CreateCircularSparks(position, D * 0.4f, 80, 0, 150, 0.8f);
				world.Particles.CreateCircularShipPlume(position, D * 0.4f, new Color(180, 100, 20), 40, 0f, 200f, 3f);
				world.Particles.CreateCircularShipPlume(position, D * 0.4f, new Color(255, 20, 20), 50, 0f, 150f, 1f);
				world.Particles.CreateCircularShipPlume(position, D * 0.4f, new Color(255, 200, 200), 10, 0f, 20f, 1.5f);
				world.Particles.StarAbsorbParticles.NewSimpleParticle(
					world.Graphics.GetAnim("gameplay", (int)GameplaySheet.sun_glow),
					null, position, Vector2.Zero, 0, 0.1f, Color.White, 0.9f, 0, 0f, 1.1f, SpriteEffects.None
				);

				// damage
				world.Explosion<Ship>(world.combatShips, creator, position, 100, 200, damage);
				// Asteroids are included with a damage argument of 0, unlike ships and planets.
				world.Explosion<Asteroid>(world.allAsteroids, creator, position, 100, 200, 0);
				world.Explosion<Planet>(world.allPlanets, creator, position, 100, 40, damage);

				// sound
				world.AudioXACT.PlayBasicCue("explode_missile", emitter, world.Camera);
			}
		}
		
		/// <summary>
		/// When the pool is empty, it is grown by 10 missiles that take their World from
		/// container.objects[0], so the container must already hold at least one missile.
		/// </summary>
		public static Missile NewMissile(PooledDepthContainer<Missile> container, Vector2 position, float rotation, float attackDamage, GameObject creator, GameObject target)
		{
			// object pooling
			if (container.IsPoolEmpty())
			{
				World world_;
				int i;

				world_ = container.objects[0].world;
				for (i = 0; i < 10; i++)
					container.AddToPool(new Missile(world_, container));
			}

			Missile ship = container.GetNewObject();
			ship.Activate(position, rotation, attackDamage, creator, target);
			return ship;
		}
	}
}
