/*
 * Provides the shared behaviour of AI ships, which missiles reuse. Activate registers a ship in
 * world.allShips. Each Update moves it by thrust along its heading plus damped velocity, recolours
 * it by allegiance, stores squared distances to target and home, and runs the state manager.
 * UpdateNearbyBodies refills nearbyBodies and handles body collisions, and CheckNearbyBodies
 * steers away from bodies and acquires targets. Subclass states call CheckTarget, CheckDistance
 * and StandardIdleUpdate. A ship whose Life is missing or inactive becomes a nomad, and
 * friendliness is decided by comparing the tops of orbit trees. Destroy hands the ship to
 * world.RemoveObject, and Remove deregisters it from the lists.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SpriteSheetRuntime;

using Power;

namespace Solar2
{
	public class Ship : GameObject
	{
		/// <summary>
		/// Speed along the facing, scaled in Update by GameStats.Adjust_ShipSpeed_Factor.
		/// </summary>
		public float thrust = 0f;
		public float maxThrust = 0f;

		// range (distance from home), movement and attacking variables
		public float avoidBodyRange = 100f;
		public float sightRange = 300f;
		public float maxRange = 500;
		public float moveProxRange = 200f;
		public float attackRange = 200f;
		public float rotationEase = 30f;
		public float avoidEase = 14f;
		/// <summary>
		/// Velocity is multiplied by this once per Update, so the decay is per frame: after 60
		/// frames, 0.98^60 leaves about 30%.
		/// </summary>
		public float velocityFactor = 0.98f;	

		public float attackTime = 0f;
		public float attackReadyTime = 0.5f;
		public float damage = 0f;

		public float totalHealth = 0f;

		public ShipType shipType = ShipType.Missile;

		public Life life = null;
		public bool isNomad = false;
		public Color teamColor = Color.White;

		public AnimationController controller = new AnimationController();

		public Vector2 homePosition = Vector2.Zero;
		public Vector2 targetPosition = Vector2.Zero;
		public GameObject target = null;
		/// <summary>
		/// Squared distances written by Update; they start at MaxValue so no proximity test passes
		/// before the first update.
		/// </summary>
		public float distToTarget = float.MaxValue;
		public float distToHome = float.MaxValue;

		// STATE
		public enum State { Idle, Attacking };
		public StateManager states = new StateManager();

		// COLLISION
		public List<Body> nearbyBodies = new List<Body>(50);

		public Ship(World world) : base(world)
		{
			objectType = ObjectType.Ship;
		}

		public override void Activate()
		{
			isActive = true;
			world.allShips.Add(this);
			missionObject = false;

			velocity = Vector2.Zero;
			// Overrides the field default of 500 on every activation.
			maxRange = 1800;
		}

		public override void Deactivate()
		{
			if (!isActive)
				return;

			isActive = false;
		}

		/// <summary>
		/// A non-missile ship that is not a nomad must still hold its life here, because it is
		/// removed from life.ships. The fields are cleared at the end so a reused instance starts
		/// fresh.
		/// </summary>
		public override void Remove()
		{
			if (isActive)
				Deactivate();

			world.allShips.Remove(this);

			if (shipType != ShipType.Missile)
			{
				if (!isNomad)
					life.ships.Remove(this);
				else
					world.nomadShips.Remove(this);

				states.ChangeToState((int)State.Idle);
			}

			target = null;
			life = null;
			isNomad = false;
		}

		public override void Update(float elapsed)
		{
			controller.Update(elapsed);

			// STATE CHECKS
			if (!isNomad)
				if (life == null || !life.isActive)
				{
					// Takes over the ship as a nomad at its current position once its host Life is
					// gone or inactive.
					SetNomad(position);
				}

 			// TEAM COLORS
			if (isNomad)
			{
				teamColor = GameStats.Ship_NomadColor;
			}
			else
			{
				// The ship counts as friendly when its host body is the player's controlled body,
				// or its orbit tree tops out at that body.
				if (life.body == world.Player.Control || 
					(life.body.ownOrbit != null && world.Orbits.TopOfOrbitTree(life.body.ownOrbit) == world.Player.Control))
					teamColor = GameStats.Ship_FriendlyColor;
				else
					teamColor = GameStats.Ship_EnemyColor;
			}	

			// THRUST
			Vector2 D = -Funk.Polar(rotation, thrust * GameStats.Adjust_ShipSpeed_Factor.Value);
			// The ship moves opposite to Polar(rotation), which is why Draw offsets the sprite by
			// PiOver2 and why avoidance aims at D's angle plus Pi.
			position += D * elapsed;

			// PHYSICS
			position.X += velocity.X * elapsed;
			position.Y += velocity.Y * elapsed;
			velocity *= velocityFactor;

			// AUDIO
			emitter.Position = new Microsoft.Xna.Framework.Vector3(position, 0);
			// The audio emitter carries the combined thrust and drift motion.
			emitter.Velocity = new Microsoft.Xna.Framework.Vector3(D + velocity, 0);

			// DISTANCE FROM TARGET
			Vector2.DistanceSquared(ref position, ref targetPosition, out distToTarget);

			// DISTANCE FROM HOME (NOMAD SHIPS GO HOMELESS)
			if (isNomad)
				Vector2.DistanceSquared(ref position, ref homePosition, out distToHome);
			else
			{
				// A hosted ship's home follows its host body every frame, while a nomad's home
				// changes only through the idle and target logic.
				homePosition = life.body.position;
				distToHome = Vector2.DistanceSquared(position, homePosition);
			}

			// STATES
			states.Update(elapsed);

			// DEBUG
			if (World.ShowMotionPaths)
			{
				if (shipType == ShipType.Missile)
					DebugShapeRenderer.AddLine(targetPosition, position, teamColor * 0.4f);
				else
				{
					DebugShapeRenderer.AddLine(targetPosition, position, teamColor * 0.6f);
					DebugShapeRenderer.AddLine(homePosition, position, teamColor * 0.3f);
				}
			}

			// NOMAD DESPAWNING
			if (isNomad && !missionObject && !world.Camera.OnScreen(position, 2000))
			{
				// Nomads that are not mission objects despawn once they are more than 2000 units
				// off screen.
				world.RemoveObject(this);
			}
		}

		public virtual void UpdateNearbyBodies()
		{
			nearbyBodies.Clear();

			Body nearestBody = FindNearbyBodies(sightRange, ref nearbyBodies);
			if (nearestBody != null)
			{
				// The kill event is raised before Destroy so the handlers can still read the
				// ship's life and position.
				ShipKilledByBodyEvent(nearestBody);
				Destroy(true);

				if (!isNomad) life.OwnShipDestroyedEvent(nearestBody);
			}
		}

		public virtual void CheckNearbyBodies()
		{
			Vector2 D;
			// New targets are taken only while idle and within maxRange of home.
			bool useSightDistance = (states.ActiveState == (int)State.Idle) && distToHome < (maxRange * maxRange);

			for (int i = 0; i < nearbyBodies.Count; i++)
			{
				Body body = nearbyBodies[i];

				// back out if too close
				Vector2.Subtract(ref position, ref body.position, out D);
				float distSquared = D.X * D.X + D.Y * D.Y;
				// Steers away when inside the body's radius plus avoidBodyRange; with a radius of
				// 50 and the default 100, that means within 150 units.
				if (distSquared < (body.radius + avoidBodyRange) * (body.radius + avoidBodyRange))
					Funk.EasedAngle(ref rotation, Funk.VectorToAngle(D) + MathHelper.Pi, avoidEase);

				// Missiles and Aura ships only avoid bodies; they never target them.
				if (shipType == ShipType.Missile || shipType == ShipType.Aura)
					continue;

				// don't check if ship doesn't need to see body
				if (!isNomad && body.bodyType == BodyType.Asteroid && !life.AttackingAsteroids)
					continue;

				// host planets without orbit are only targeted once they have evolved life
				if (!isNomad && body.ownOrbit == null && body.bodyType == BodyType.Planet)
					if (!(body as Planet).life.HasEvolvedLife)
						continue;

				// don't aggro idle checks beyond sightRange
				if (useSightDistance && distSquared < (sightRange * sightRange))
				{
					if (!isNomad)
					{
						// don't set target if friendly or ship doesn't care
						if (FriendlyBody(body) || life.IsIgnoringBody(body))
							continue;
					}

					// The loop does not stop, so the last qualifying body in nearbyBodies becomes
					// the target.
					target = body;

					states.ChangeToState((int)State.Attacking);
				}
			}
		}

		public virtual void CreateExhaustParticles(Vector2 D)
		{
			// Skips a zero vector, which cannot be normalised; exhaust speed ranges from a tenth
			// to a fifth of thrust.
			if (D != Vector2.Zero)
			{
				D.Normalize();
				world.Particles.ShipExhaustParticles.AddParticle(position, velocity + D * Funk.RandFloat(thrust / 10, thrust / 5), Color.White * 0.7f, 1f);
			}
		}

		/// <summary>
		/// Returns true after dropping an inactive or friendly target and going idle. A nomad first
		/// adopts the last target position as its new home, so it keeps searching there, while a
		/// hosted ship heads back home.
		/// </summary>
		protected bool CheckTarget()
		{
			if (target == null || !target.isActive || ((target.objectType == ObjectType.Body) && FriendlyBody(target as Body)))
			{
				target = null;
				
				// if nomad, play hide and seek
				if (isNomad)
					homePosition = targetPosition;

				targetPosition = homePosition;

				states.ChangeToState((int)State.Idle);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Acts as a leash: beyond maxRange from home (hosted ships only) or from the target, the
		/// ship drops the target and idles where it is.
		/// </summary>
		protected bool CheckDistance()
		{
			if ((distToHome > (maxRange * maxRange) && !isNomad) || distToTarget > (maxRange * maxRange))
			{
				target = null;
				targetPosition = position;

				if (isNomad)
					homePosition = position;

				states.ChangeToState((int)State.Idle);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Once the ship is within moveProxRange of its target point and also close to home, a new
		/// wander point is chosen. A nomad shifts its home by 0.5 to 1 maxRange. A hosted ship
		/// picks a point 0.2 to 0.5 maxRange out from home (360 to 900 for 1800), within a Pi
		/// spread around the direction from home to the ship.
		/// </summary>
		protected void StandardIdleUpdate(float elapsed)
		{
			if (distToTarget < (moveProxRange * moveProxRange))
			{
				if (distToHome < (moveProxRange + 10) * (moveProxRange + 10))
				{
					if (isNomad)
					{
						homePosition += Funk.RandVector(maxRange * 0.5f, maxRange);
						targetPosition = homePosition;
					}
					else
					{
						Vector2 D = Vector2.Subtract(position, homePosition);
						Funk.SafeNormalize(ref D);

						// random point between .2 and .5 maxRange, away from homeplanet
						targetPosition = homePosition + Funk.RandAngleSpread(D * Funk.RandFloat(maxRange * 0.2f, maxRange * 0.5f), MathHelper.Pi);
					}
				}
				else
					targetPosition = homePosition;
			}

			// don't go too far
			if ((distToHome > (maxRange * maxRange) && !isNomad) || distToTarget > (maxRange * maxRange))
				targetPosition = homePosition;
		}

		public virtual void UpdateComposition(SpecialAsteroidContainer special)
		{
			// nothing for most ships
		}

		/// <summary>
		/// Scans stars, then planets, then asteroids, and returns the first body it overlaps
		/// immediately, which can leave foundBodies partly filled. The list is only appended to, so
		/// callers clear it first.
		/// </summary>
		public Body FindNearbyBodies(float range, ref List<Body> foundBodies)
		{
			Body body;
			Vector2 D;
			float distSquared;
			float rangeSquared = range * range;

			// Collisions
			for (int i = 0; i < world.stars.Count; i++)
			{
				body = world.stars.objects[i];

				// circle collision
				Vector2.Subtract(ref position, ref body.position, out D);
				distSquared = D.X * D.X + D.Y * D.Y;
				if (distSquared < (radius + body.radius) * (radius + body.radius))
					return body;
				else if (distSquared < rangeSquared)
					foundBodies.Add(body);
			}

			for (int i = 0; i < world.planets.Count; i++)
			{
				body = world.planets.objects[i];

				// circle collision
				Vector2.Subtract(ref position, ref body.position, out D);
				distSquared = D.X * D.X + D.Y * D.Y;
				if (distSquared < (radius + body.radius) * (radius + body.radius))
					return body;
				else if (distSquared < rangeSquared)
					foundBodies.Add(body);
			}

			for (int i = 0; i < world.asteroids.Count; i++)
			{
				body = world.asteroids.objects[i];

				// circle collision
				Vector2.Subtract(ref position, ref body.position, out D);
				distSquared = D.X * D.X + D.Y * D.Y;
				if (distSquared < (radius + body.radius) * (radius + body.radius))
					return body;
				else if (distSquared < rangeSquared)
					foundBodies.Add(body);
			}

			return null;
		}

		/// <summary>
		/// Decides friendliness by comparing the tops of orbit trees. Two different bodies that are
		/// both out of orbit are never friendly, and a ship without a Life has no friends.
		/// </summary>
		public bool FriendlyBody(Body other)
		{
			if (life == null) return false;

			if (life.body == other) return true;

			// if this is in orbit without life and the other is in orbit
			if (life.body.ownOrbit == null && other.ownOrbit != null)
				return life.body == world.Orbits.TopOfOrbitTree(other.ownOrbit);

			// if this is in orbit and the other is not in orbit
			if (life.body.ownOrbit != null && other.ownOrbit == null)
				return world.Orbits.TopOfOrbitTree(life.body.ownOrbit) == other;

			// if this is in orbit with life and the other is also
			if (life.body.ownOrbit != null && other.ownOrbit != null)
				return (world.Orbits.TopOfOrbitTree(life.body.ownOrbit) == world.Orbits.TopOfOrbitTree(other.ownOrbit));

			return false;
		}

		/// <summary>
		/// Two nomads are always friendly and a nomad and a hosted ship never are; otherwise the
		/// other ship's host body decides.
		/// </summary>
		public bool FriendlyShip(Ship ship)
		{
			if (ship == this) return true;

			// if both are nomads, they're friendly
			if (ship.isNomad == isNomad && ship.isNomad == true)
				return true;

			// if only one is a nomad, they're not friendly
			if (ship.isNomad != isNomad)
				return false;

			// if both ships are in the family tree of the same host, they're friendly
			if (ship.life != null && FriendlyBody(ship.life.body))
				return true;

			return false;
		}

		/// <summary>
		/// Records the hit in world.Chaos and nothing more; subclasses supply the actual damage
		/// handling.
		/// </summary>
		public override void Damage(GameObject obj, float force, float rotation)
		{
			world.Chaos.ReportChaos(force);
		}

		public virtual void CheckAttack(Ship other, float distSquared)
		{
			// standard ship attacking
		}

		/// <summary>
		/// Does nothing when the ship is already a nomad; otherwise it drops the Life, anchors home
		/// at nomadPosition and joins world.nomadShips.
		/// </summary>
		public virtual void SetNomad(Vector2 nomadPosition)
		{
			// nomad is literally homeless
			if (isNomad)
				return;

			UpdateComposition(GameStats.Ship_NomadComposition);
			isNomad = true;

			life = null;
			homePosition = nomadPosition;

			world.nomadShips.Add(this);
			states.ChangeToState((int)State.Idle);
		}

		public void ShipKilledByBodyEvent(Body nearestBody)
		{
			// aggressive destruction of a player ship by the player's planets will create chaos
			if (world.Player.isControl(nearestBody) ||
				((nearestBody.bodyType == BodyType.Star) &&
				 (nearestBody.ownOrbit != null) &&
				 world.Player.isControl(nearestBody.ownOrbit.parent))
			)
				world.WorldObjectives.ShipDestroyedByPlayerCollision(this);

			// planet destruction of a player ship by their own planet
			if (!isNomad && nearestBody == life.body &&	life.body.ownOrbit != null &&
				world.Orbits.TopOfOrbitTree(life.body.ownOrbit) == world.Player.Control)
					world.WorldObjectives.ShipDestroyedByPlayerWithOwnPlanet(this);

			// mission happenings
			world.God.Missions.ShipDestroyedByBodyEvent(nearestBody, this);
		}

		public void ShipKilledByThingEvent(GameObject obj)
		{
			// world objective killings
			if (obj != null)
			{
				if (obj.objectType == ObjectType.Ship)
				{
					Ship sObj = obj as Ship;
					if (!sObj.isNomad && world.Player.Control != null && sObj.FriendlyBody(world.Player.Control))
						world.WorldObjectives.ShipDestroyedByPlayerLife(this);
				}
				else if (obj.objectType == ObjectType.Turret)
				{
					Turret tObj = obj as Turret;
					if (world.Player.Control != null && tObj.FriendlyBody(world.Player.Control))
						world.WorldObjectives.ShipDestroyedByPlayerLife(this);
				}
			}

			// update missions
			world.God.Missions.ShipDestroyedByObjectEvent(obj, this);
		}

		public virtual void Destroy(bool gameplayActive)
		{
			// Destroy(false) is a silent destroy (physics body collision)
			// Remove() function is the "everything" destroy (never call Remove())
			world.RemoveObject(this);
		}

		public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
		{
			int frame = controller.currentFrame;  // modded outside of grab frame

			// Sprites face up in the sheet, so PiOver2 is subtracted to line them up with the
			// heading angle.
			spriteBatch.Draw(spritesheet.Texture, position, anim.GetRectangle(frame), teamColor, rotation - MathHelper.PiOver2, 
				anim.GetOrigin(frame), scale, SpriteEffects.None, 1);
		}
	}
}
