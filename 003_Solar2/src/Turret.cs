/*
 * A pooled turret mounted on a planet. It sits on the planet's surface, tracks one target and
 * fires zaps at it. NewTurret takes an object from the PooledDepthContainer, adding ten more when
 * the pool is empty, and Activate binds it to a planet and its life and sets its stats through
 * UpdateComposition. Each Update puts the turret on the planet's edge at its rotation. It drops
 * any target that is inactive, outside the front half-circle or out of sight range; otherwise it
 * eases the barrel toward the target and fires once attackTime passes attackReadyTime. Targets are
 * acquired only through CheckAttack.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using SpriteSheetRuntime;

using Power;

namespace Solar2 {
	public class Turret : GameObject {
		PooledDepthContainer<Turret> container;

		public Color color = Color.White;

		public float sightRange;
		public float attackDamage;
		public float barrelRotation;
		public TurretType turretType;
		public float attackReadyTime = 0.6f;
		public Planet planet;
		public Life life;
		public GameObject target;
		public AnimationController controller = new AnimationController();

		public Vector2 localTurretPosition = Vector2.Zero;
		public float attackTime;

		private Rectangle barrelRect;
		private Vector2 barrelOrigin;

		public Turret(World world, PooledDepthContainer<Turret> container) : base(world) {
			this.container = container;
			objectType = ObjectType.Turret;
			scale = 2f;
		}

		/// <summary>
		/// The barrel starts aligned with the base. The base animation is loaded once per pooled
		/// object and reused, while the barrel rectangle and origin are read again on every
		/// activation.
		/// </summary>
		public virtual void Activate(Planet planet, float rotation, TurretType type) {
			isActive = true;
			this.planet = planet;
			life = planet.life;
			this.rotation = rotation;
			barrelRotation = rotation;
			turretType = TurretType.Basic;
			UpdateComposition(planet.specials);

			if(anim == null) {
				anim = world.Graphics.GetAnim("gameplay", (int)GameplaySheet.ai_turretbase);
			}

			var barrel_anim = world.Graphics.GetAnim("gameplay", (int)GameplaySheet.ai_turretbarrel);
			barrelRect = barrel_anim.GetRectangle();
			barrelOrigin = barrel_anim.GetOrigin();

			controller.NewSimpleAnimation(anim.TotalFrames, true, 60);
		}


		public override void Activate() {
		}

		public override void Deactivate() {
			if(!isActive) { return; }
			isActive = false;

			Vector2 workPos = Position;
			// Scatters 60 particles from the turret's position, each with the planet's velocity
			// plus a random push around the turret's facing. The early return above keeps a second
			// call from repeating the burst.
			for(int i = 0; i < 60; i++) {
				Vector2 subVelocity = planet.velocity + Funk.RandSpread(Funk.Polar(rotation, 1), Funk.RandFloat(0, 200), 40);
				world.Particles.ShipExhaustParticles.AddParticle(workPos, subVelocity, color * 0.5f, 2f);
			}
		}

		/// <summary>
		/// Clears planet and life before going back to the pool. Update and Draw dereference
		/// planet, so they must not run on this object again until Activate rebinds it.
		/// </summary>
		public override void Remove() {
			planet = null;
			life = null;
			container.ReturnObject(this);
		}

		public override void Update(float elapsed) {
			controller.Update(elapsed);
			attackTime += elapsed;

			if(target != null && !target.isActive) {
				target = null;
			}

			// Recomputed every frame from the planet's radius at its current scale, so the turret
			// follows the planet as it moves or changes size.
			var localRadius = planet.GetRadius(planet.scale);
			localTurretPosition = Funk.Polar(rotation, localRadius);

			position = planet.position + localTurretPosition;

			emitter.Position = new Vector3(position, 0);
			emitter.Velocity = new Vector3(planet.velocity, 0);

			if(target != null) {
				Vector2 vecToTarget;
				Vector2.Subtract(ref target.position, ref position, out vecToTarget);
				var angleToTarget = (float)Math.Atan2(vecToTarget.Y, vecToTarget.X);

				if(!InRotationRange(angleToTarget)) {
					target = null;
					Funk.EasedAngle(ref barrelRotation, rotation, 10f);
					return;
				}

				Funk.EasedAngle(ref barrelRotation, angleToTarget, 10f);

				// Compares squared lengths to skip a square root; with sightRange 300 the limit is
				// 90000.
				if(vecToTarget.X * vecToTarget.X + vecToTarget.Y * vecToTarget.Y < sightRange * sightRange) {
					if(attackTime > attackReadyTime) {
						Vector2 zapEndPoint = target.position + Funk.RandVector(target.radius);

						Vector2 fireDir;
						Vector2.Subtract(ref zapEndPoint, ref position, out fireDir);
						fireDir.Normalize();
						fireDir *= 5;

						world.Particles.CreateZap(this, fireDir, target, Funk.RandVector(0, target.radius), new Color(255, 180, 70));

						if(IsAliveLifePlanet(target)) {
							life.EnemyPlanetHitEvent(target, attackDamage);
						}

						// Aliveness is sampled before Damage and death after it, so
						// EnemyShipDestroyedEvent fires only for the shot that kills the ship.
						bool isTargetAlive = IsAliveShip(target);
						target.Damage(this, attackDamage, angleToTarget);

						if(isTargetAlive && IsDeadShip(target)) {
							life.EnemyShipDestroyedEvent(target);
						}

						world.AudioXACT.PlayBasicCue("shoot_turret", emitter, world.Camera);
						// attackTime resets only when a shot fires and keeps growing while there
						// is no target, so a turret that has been idle fires at once on a new
						// target.
						attackTime = 0f;
					}
				} else {
					target = null;
					Funk.EasedAngle(ref barrelRotation, rotation, 10f);
				}
			} else {
				Funk.EasedAngle(ref barrelRotation, rotation, 10f);
			}
		}

		public void UpdateComposition(SpecialAsteroidContainer special) {
			float attackPerSecond = 0;

			// With attackPerSecond at 0 each stat is just its Base: damage 1.4, ready time 0.3 and
			// sight 300. Damage is then multiplied by the ready time to give 0.42 per shot, which
			// keeps the damage per second at 1.4.
			attackDamage = attackPerSecond * GameStats.Turret_AttackPerSecond_Factor + GameStats.Turret_AttackPerSecond_Base;
			attackReadyTime = attackPerSecond * GameStats.Turret_AttackSpeed_Factor + GameStats.Turret_AttackSpeed_Base;
			sightRange = attackPerSecond * GameStats.Turret_SightRange_Factor + GameStats.Turret_SightRange_Base;

			attackDamage *= attackReadyTime;
		}

		/// <summary>
		/// A body counts as friendly when it is this life's own body, or when both bodies share the
		/// top of their orbit trees; a body without ownOrbit counts as its own top. Two different
		/// bodies with no orbits, or a null life, give false.
		/// </summary>
		public bool FriendlyBody(Body other) {
			if(life == null) { return false; }
			if(life.body == other) { return true; }

			if(life.body.ownOrbit == null
				&& other.ownOrbit != null) {
				return life.body == world.Orbits.TopOfOrbitTree(other.ownOrbit);
			} else {
				if(life.body.ownOrbit != null
					&& other.ownOrbit == null) {
					return world.Orbits.TopOfOrbitTree(life.body.ownOrbit) == other;
				} else {
					if(life.body.ownOrbit != null
						&& other.ownOrbit != null) {
						return world.Orbits.TopOfOrbitTree(life.body.ownOrbit) == world.Orbits.TopOfOrbitTree(other.ownOrbit);
					}
				}
			}

			return false;
		}

		public void CheckAttack(Ship other, float distSquared, float angle) {
			// A new ship is taken only when no target is held, the ship is within sight range by
			// squared distance, and it lies inside the front arc.
			if(target != null || distSquared > sightRange * sightRange || !InRotationRange(angle)) { return; }
			target = other;
		}

		public bool InRotationRange(float angle) {
			// True within 90 degrees either side of the base's facing. For example, with a facing
			// of 0, an angle of 1.6 radians is out of range.
			return Funk.AbsAngleDiff(angle, rotation) < (float)Math.PI/2;
		}

		public override void Damage(GameObject obj, float damage, float rotation) {
		}

		public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet) {
			Draw(spriteBatch, spritesheet, planet.position, 1f);
		}

		public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale) {
			// The surface offset is rescaled from the planet's own scale to localScale, so the
			// turret stays on the rim when the planet is drawn at another size. The barrel is
			// drawn before the base, and both add a quarter turn to their angle.
			Vector2 drawPos = localPosition + localTurretPosition * (localScale / planet.scale);

			spriteBatch.Draw(
				texture: spritesheet.Texture,
				position: drawPos,
				sourceRectangle: barrelRect,
				color: color,
				rotation: barrelRotation + (float)Math.PI / 2, 
				origin: barrelOrigin,
				scale: scale * localScale,
				effects: SpriteEffects.None,
				layerDepth: 1f);

			int currentFrame = controller.currentFrame;
			spriteBatch.Draw(
				texture: spritesheet.Texture,
				position: drawPos,
				sourceRectangle: anim.GetRectangle(currentFrame),
				color: color,
				rotation: rotation + (float)Math.PI / 2,
				origin: anim.GetOrigin(currentFrame),
				scale: scale * localScale,
				effects: SpriteEffects.None,
				layerDepth: 1f);
		}

		public static Turret NewTurret(PooledDepthContainer<Turret> container, Planet planet, float rotation) {
			// When the pool is empty, ten turrets are added, using the world taken from the first
			// entry in container.objects.
			if(container.IsPoolEmpty()) {
				var world = container.objects[0].world;
				for(int i = 0; i < 10; i++) {
					container.AddToPool(new Turret(world, container));
				}
			}

			var newTurret = container.GetNewObject();
			newTurret.Activate(planet, rotation, TurretType.Basic);

			return newTurret;
		}
	}
}
