/*
 * Defines a pooled star body: NewStar takes an instance from a PooledDepthContainer and Activate
 * sets its mass, shield, sound, colours and size, while Remove puts it back in the pool. Each
 * frame Update turns its twelve sprite layers, grows or drops a shield from its phase when it is
 * not orbiting, eases scale and colours, and picks colours by the global StarColorMode. Collisions
 * go through Damage, which lowers mass unless the shield absorbs the hit, and UpdateComposition
 * then sorts the new mass into one of several outcomes: exploding, turning neutron, becoming a
 * black hole, or simply resizing. Absorbing planets and adding dark matter also go through
 * UpdateComposition.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using SpriteSheetRuntime;
using Power;

namespace Solar2
{
	public class Star : Body
	{
		/// <summary>
		/// Pool that Remove returns this instance to and NewStar draws from.
		/// </summary>
		public PooledDepthContainer<Star> container;

		/// <summary>
		/// Dark matter and alien artifacts carried by the star; dark matter changes colour,
		/// collision mass factor and what is left after death.
		/// </summary>
		public SpecialAsteroidContainer specials = new SpecialAsteroidContainer();
		public StarColorType starType;
		public EasedColor starColor = new EasedColor(1f, Ease.quadEaseInOut);
		public EasedColor glowColor = new EasedColor(1f, Ease.quadEaseInOut);
		/// <summary>
		/// Eased scale; Update copies its value into scale and derives radius from it each frame.
		/// </summary>
		public DynamicEasedFloat easedScale = new DynamicEasedFloat(30f);

		public DynamicGraphic[] starGraphics;

		/// <summary>
		/// Drives ColorChangeTimerFunction only while StarColorMode is one of the random modes.
		/// </summary>
		Timer colorTimer;

		SoundEffectInstance loopedEffect;

		/// <summary>
		/// True once the star has reached neutron mass; it halves incoming damage and changes how
		/// the star dies.
		/// </summary>
		public bool wasNeutron;

		public Star(World world, GraphicsManager graphics, PooledDepthContainer<Star> container)
			: base(world, graphics)
		{
			this.container = container;
			this.bodyType = BodyType.Star;

			starGraphics = new DynamicGraphic[12];
			bool flipRotation = false;
			// Twelve sprite layers whose rotation direction alternates: layers 0, 2, 4... spin at
			// -1 to -0.5 rad/s and layers 1, 3, 5... at 0.5 to 1 rad/s.
			for (int i = 0; i < starGraphics.Length; i++)
			{
				starGraphics[i] = new DynamicGraphic(GetRandStarTexture(), Funk.RandAngle(), Color.Yellow);
				starGraphics[i].SetAlpha(1f);
				starGraphics[i].rotationSpeed = flipRotation ? Funk.RandFloat(0.5f, 1f) : Funk.RandFloat(-1f, -0.5f);
				flipRotation = !flipRotation;
			}

			colorTimer = new Timer(ColorChangeTimerFunction);

			shield = new Shield();
			shield.ShieldActive = false;
		}

		private int GetRandStarTexture()
		{
			// Each of the six cases returns the same sheet frame, so every layer uses that frame.
			switch (Funk.R.Next(6))
			{
				case 0: return (int)GameplaySheet.star_particle;
				case 1: return (int)GameplaySheet.star_particle;
				case 2: return (int)GameplaySheet.star_particle;
				case 3: return (int)GameplaySheet.star_particle;
				case 4: return (int)GameplaySheet.star_particle;
				case 5: return (int)GameplaySheet.star_particle;
				default: throw new Exception("DSfasdfsafda");
			}
		}

		private void Activate(Vector2 position, float mass)
		{
			base.Activate();

			this.position = position;
			this.mass = mass;
			// Set before UpdateComposition so a star spawned at neutron mass or above skips the
			// neutron transition branch, which requires wasNeutron to be false.
			wasNeutron = mass >= Create.NeutronStarMass;
			UpdateComposition();

			// The looping sound is created only when none exists; Deactivate stops and clears it,
			// so a reused pooled star starts a new one.
			if (loopedEffect == null && world != null && world.AudioXACT.SoundEffectEnabled)
			{
				CueWrapper cue = world.AudioXACT.GetCueWrapper("loop_star");
				cue.SetLocalVariableRPC("BodySpeed", 1f);
				loopedEffect = cue.Play(true, false, world.AudioXACT.Listener, emitter);
			}

			shield.SetShield(0f);

			// Clears specials left from an earlier use of this pooled instance.
			specials.Clear();
			starType = StarTypeOnMass(mass);
			starColor.AbsoluteValue = StarColorOnType(starType);
			glowColor.AbsoluteValue = GlowColorOnType(starType);
			scale = GetScale(mass);
			radius = GetRadius(scale);
			// AbsoluteValue snaps the eased scale with no tween, so a new star appears at full
			// size.
			easedScale.AbsoluteValue = scale;

			SetColors(starColor.Value);

			if (world != null) world.allStars.Add(this);
		}

		public override void Deactivate()
		{
			// The parent is read before base.Deactivate runs, so it is still at hand whatever the
			// base does to ownOrbit; the parent is then sent an empty collision.
			Body orbitBody = null;
			if (ownOrbit != null) orbitBody = ownOrbit.parent;

			base.Deactivate();

			if (orbitBody != null)
				if (world != null)
					orbitBody.Collision(null, 0f);

			if (loopedEffect != null && loopedEffect.State != SoundState.Stopped) loopedEffect.Stop();
			loopedEffect = null;
		}

		public override void Remove()
		{
			base.Remove();

			if (world != null) world.allStars.Remove(this);
			// Returns the instance to the pool for NewStar to reuse.
			container.ReturnObject(this);
		}

		public void AddSpecials(int darkMatterCount, int alienArtifactCount = 0)
		{
			for (int i = 0; i < darkMatterCount; i++) specials.Add(AsteroidType.DarkMatter);
			for (int i = 0; i < alienArtifactCount; i++) specials.Add(AsteroidType.AlienArtifact);
			// Recomputes collision mass factor and size from the new dark matter count.
			UpdateComposition();
		}


		public override void Update(float elapsed)
		{
			Update(elapsed, world.Particles.BodyExtraParticles);

			if (loopedEffect != null)
			{
				CueWrapper solarIdle = world.AudioXACT.GetCueWrapper("loop_star");

				float soundMul;
				// A star orbiting a MultiStar scales its loop-sound speed by the parent's
				// soundMultiplier; any other star uses 1.
				if (ownOrbit != null && ownOrbit.parent.bodyType == BodyType.MultiStar) soundMul = ((MultiStar)ownOrbit.parent).soundMultiplier;
				else soundMul = 1f;

				solarIdle.SetLocalVariableRPC("BodySpeed", velocity.Length() * soundMul);
				solarIdle.UpdateInstance3D(loopedEffect, world.AudioXACT.Listener, emitter);
			}

			// Removes a free-flying star that is not a mission object, not the player, and more
			// than 3500 units off screen.
			if (ownOrbit == null && !missionObject && !world.Camera.OnScreen(position, 3500f) && !world.Player.isControl(this))
			{
				world.RemoveObject(this);
			}
		}

		public override void Update(float elapsed, ParticleCPUSystem particleSystem)
		{
			base.Update(elapsed);

			for (int i = 0; i < starGraphics.Length; i++)
			{
				starGraphics[i].rotation += starGraphics[i].rotationSpeed * elapsed;
			}

			// Shield handling applies only to free stars; orbiting stars keep whatever shield
			// state they already have.
			if (ownOrbit == null)
			{
				int totalPhase = TotalPhase();
				if (totalPhase >= GameStats.Shield_StarMinPhase)
				{
					if (!shield.ShieldActive)
					{
						shield.ShieldActive = true;
					}
					// Maximum shield grows by GameStats.Shield_StarPerPhase for each phase once
					// the total reaches Shield_StarMinPhase.
					shield.SetMaxShield(totalPhase * GameStats.Shield_StarPerPhase);
				}
				else 
				{
					if (shield.ShieldActive)
					{
						shield.ShieldActive = false;
					}
					shield.SetShield(0f);
				}
			}

			shield.Update(elapsed, this, world);

			// Radius is rebuilt from easedScale every frame, so the 1.5 shield enlargement below
			// does not compound across frames.
			scale = easedScale.Value;
			radius = GetRadius(scale);

			specials.UpdateSpecialOnBody(elapsed, particleSystem, this);

			if (shield.HasShield) radius *= 1.5f;

			switch (World.StarColorMode)
			{
				case StarColorMode.Normal:

					StarColorType newType = StarTypeOnMass(mass);
					// Holding more than DarkMatterToBeSpecial dark matter overrides the mass
					// colour with Dark.
					if (specials.TypeCount(AsteroidType.DarkMatter) > DarkMatterToBeSpecial) newType = StarColorType.Dark;

					//tween to new colors
					if (newType != starType)
					{
						starColor.TransitionTime = 3f;
						glowColor.TransitionTime = 3f;

						starType = newType;
						starColor.Value = StarColorOnType(starType);
						glowColor.Value = GlowColorOnType(starType);
					}

					break;
				case StarColorMode.RandomFast:
				case StarColorMode.RandomSlow:

					colorTimer.Update(elapsed);
					// Setting starType to None means that after a switch back to Normal mode the
					// new type always differs, which starts a 3 s tween to the mass colour.
					starType = StarColorType.None;

					break;
				case StarColorMode.Speed:

					float speed;
					// An orbiting star takes its colour from the parent's speed, so the stars of
					// one system share a colour.
					if (ownOrbit == null) speed = velocity.Length();
					else speed = ownOrbit.parent.velocity.Length();

					Color speedColor;
					// Speed bands of 200: 0-200 black to blue, 200-400 blue to green, 400-600
					// green to red, 600-800 red to white, above 800 white. Example: speed 300
					// gives (300-200)/200 = 0.5 and Color(0, 0.5, 0.5).
					if (speed <= 200f)
					{
						speed = MathHelper.Clamp(speed / 200f * 1f, 0f, 1f);
						speedColor = new Color(0f, 0f, speed);
					}
					else if (speed > 200f && speed <= 400f)
					{
						speed = MathHelper.Clamp((speed - 200f) / 200f * 1f, 0f, 1f);
						speedColor = new Color(0f, speed, 1f - speed);
					}
					else if (speed > 400f && speed <= 600f)
					{
						speed = MathHelper.Clamp((speed - 400f) / 200f * 1f, 0f, 1f);
						speedColor = new Color(speed, 1f - speed, 0f);
					}
					else if (speed > 600f && speed <= 800f)
					{
						speed = MathHelper.Clamp((speed - 600f) / 200f * 1f, 0f, 1f);
						speedColor = new Color(1f, speed, speed);
					}
					else speedColor = Color.White;

					starColor.AbsoluteValue = speedColor;
					glowColor.AbsoluteValue = speedColor;

					starType = StarColorType.None;

					break;
			}

			starColor.Update(elapsed);
			glowColor.Update(elapsed);
			easedScale.Update(elapsed);

			color = glowColor.Value;
			SetColors(starColor.Value);
		}

		/// <summary>
		/// Picks a random colour for both star and glow. It returns 0.5 with 0.5 s transitions in
		/// RandomFast and 6 with 3 s transitions otherwise, and the value goes back to colorTimer.
		/// </summary>
		private float ColorChangeTimerFunction(float tickTime)
		{
			Color color = Funk.RandColor(0, 150);
			starColor.Value = color;
			glowColor.Value = color;

			if (World.StarColorMode == StarColorMode.RandomFast)
			{
				starColor.TransitionTime = 0.5f;
				glowColor.TransitionTime = 0.5f;
				return 0.5f;
			}
			else
			{
				starColor.TransitionTime = 3f;
				glowColor.TransitionTime = 3f;
				return 6f;
			}
		}


		public override void Collision(Body other, float force)
		{
			if (!isActive) return;

			// Parent is read before base.Collision runs and then sent an empty collision.
			Body orbitBody = null;
			if (ownOrbit != null) orbitBody = ownOrbit.parent;

			base.Collision(other, force);

			if (orbitBody != null)
				orbitBody.Collision(null, 0f);

			Vector2 posDiff;
			// other.position is read directly, so this path needs a non-null other; the damage
			// angle points from this star toward other.
			Vector2.Subtract(ref other.position, ref position, out posDiff);


			Damage(other, force, Funk.VectorToAngle(posDiff));
		}


		public override void Damage(GameObject obj, float damage, float rotation)
		{
			if (!isActive) return;

			// A neutron star takes 60% of the damage.
			if (wasNeutron) damage *= 0.6f;

			base.Damage(obj, damage, rotation);

			// Captured after base.Damage and before the mass loss below, so active && !isActive
			// later means this very hit destroyed the star.
			bool active = isActive;

			//shield
			float shieldDamage = ScaleDamage(obj, damage);

			bool absorbed = false;
			if (shield.ShieldActive)
			{
				absorbed = shield.Damage(shieldDamage, rotation, this, world);
			}

			if (!absorbed)
			{
				// Unabsorbed damage is taken straight off mass, and UpdateComposition may then
				// explode, transform or shrink the star.
				mass -= shieldDamage;
				UpdateComposition();
			}


			if (obj == null) return;

			if (obj.objectType == ObjectType.Ship)
			{
				Vector2 crashed = Funk.Polar(rotation, radius);

				if (!absorbed)
					world.Particles.CreateDustPlume(position + crashed, crashed, Color.Lerp(glowColor.Value, starColor.Value, 0.5f), 20, 0.6f);

				Ship ship = (Ship)obj;
				// Credits the kill to the player when this hit destroyed the star and the ship
				// belongs to the player's life body.
				if (active && !isActive && ship.isActive && !ship.isNomad && ship.life != null && world.Player.isControl(ship.life.body))
				{
					world.WorldObjectives.BodyDestroyedByPlayerLife(this);
					return;
				}
			}
			else if (obj.objectType == ObjectType.Body)
			{
				if (!absorbed)
				{
					Vector2 hitDir = Funk.AngleToVector(rotation);
					Vector2 hitPos = Funk.Polar(rotation, radius);

					// Damage is capped at 60 for the effect. Example: 30 damage gives ratio 0.5,
					// spread 25, 125 particles and size 0.3.
					int damageInt = (int)shieldDamage; if (damageInt > 60) damageInt = 60;
					float damageRatio = damageInt / 60f;

					world.Particles.CreateBodyHitDust(position + hitPos, velocity * 0.3f, hitDir, 50f * damageRatio, Color.Lerp(starColor.Value, glowColor.Value, 0.5f), damageInt * 4 + 5, .4f * damageRatio + .1f);
				}
			}
		}


		public override void Absorb(Body body)
		{
			base.Absorb(body);

			// Only planets add their mass and specials; other absorbed bodies change nothing here
			// before the recompute.
			if (body.bodyType == BodyType.Planet)
			{
				mass += body.mass;
				specials.Add(((Planet)body).specials);
			}

			UpdateComposition();
		}

		/// <summary>
		/// Checks mass thresholds in order (below blue, neutron dropping below neutron mass,
		/// reaching neutron, reaching max) and ends by updating collision factor and target scale.
		/// </summary>
		public void UpdateComposition()
		{
			//tiny star, die
			if (mass < Create.BlueStarMass)
			{
				// Mass is set to 1000 before removal and the explosion, so the dying star is
				// treated as that mass while it explodes.
				mass = 1000f;

				world.RemoveObject(this);
				Explode();

				if (world.Player.isControl(this)) world.Player.PlayerDestroyed();
				return;
			}

			//small neutron star against a bh, die small
			else if (mass < Create.NeutronStarMass && wasNeutron)
			{
				// A neutron star that falls below neutron mass is set to 3010 and explodes; this
				// branch has no return, so the lines after the branches still run.
				mass = 3010f;

				world.RemoveObject(this);
				Explode();

				if (world.Player.isControl(this)) world.Player.PlayerDestroyed();
			}

			//small neutron star, return to normal volume
			else if (mass >= Create.NeutronStarMass && mass < Create.MaxStarMass && !wasNeutron)
			{
				// Neutron mass is floored at 3020 and wasNeutron is set, so this transition fires
				// only once per activation.
				if (mass < 3020f) mass = 3020f;

				wasNeutron = true;

				StarExplosion(1f, 2);

				// Scale collapses to nearly zero and then eases up to the neutron target set at
				// the end of this method.
				easedScale.AbsoluteValue = 0.001f;

				starType = StarTypeOnMass(mass);
				starColor.AbsoluteValue = StarColorOnType(starType);
				glowColor.AbsoluteValue = GlowColorOnType(starType);

				if (world.Player.isControl(this) ||
					(ownOrbit != null && world.Player.isControl(ownOrbit.parent)))
				{
					Main.CurrentSaveGame.playedAsNeutron = true;
				}
			}

			//black hole, die big
			else if (mass >= Create.MaxStarMass)
			{
				Body parent = null;
				if (ownOrbit != null) parent = ownOrbit.parent;
				// Black hole mass is MinBlackHoleMass plus 1000 for each dark matter carried.
				// Control passes to it from this star or from the star's parent.
				BlackHole bh = BlackHole.NewBlackHole(world.blackHoles, position, Create.MinBlackHoleMass + specials.TypeCount(AsteroidType.DarkMatter) * 1000);
				if (world.Player.isControl(this)) world.Player.SetControl(bh);
				if (parent != null && world.Player.isControl(parent))
				{
					world.Player.SetControl(bh);
					world.WorldObjectives.TryTripObjective("o_betrayal");
				}
				bh.velocity = velocity;

				world.AudioXACT.PlayBasicCue("transform_star_to_blackhole", emitter, world.Camera);

				bh.Absorb(this);

				return;
			}


			//trying to level up but not full version
			if (world != null && world.Player.isControl(this) && !Main.IsFullVersion)
			{
				// In the trial, a star controlled by the player is held at 1499 mass and the trial
				// mission is notified.
				if (mass > 1499) mass = 1499;
				(world.God.Missions.GetMission("m_trialMission") as TrialMission).TriedToLevelUpStar();
			}


			// Collision mass factor is 1 plus six times FactorLog of the dark matter count.
			collisionMassFactor = (specials.FactorLog(AsteroidType.DarkMatter, 0.02f) * 6) + 1; 

			easedScale.Value = GetScale(mass);
			radius = GetRadius(easedScale.Value);
		}

		public void Explode()
		{
			float damageScaling = 1f;
			float graphicScaling = 1f;
			// Neutron stars deal double damage with half-size effects and a half-size blast
			// radius.
			if (wasNeutron)
			{
				damageScaling = 2f;
				graphicScaling = 0.5f;
			}

			StarExplosion(damageScaling, graphicScaling);

			world.RemoveObject(this);

			if (specials.TypeCount(AsteroidType.DarkMatter) > 0)
			{
				// Leftover black hole gains 300 mass for each dark matter (30000 × 0.01); example:
				// 5 dark matter adds 1500 to MiniBlackHoleMass.
				float blackholeMass = Create.MiniBlackHoleMass + specials.TypeCount(AsteroidType.DarkMatter) * 30000 * 0.01f;
				BlackHole.NewBlackHole(world.blackHoles, position, blackholeMass);
			}
		}

		private void StarExplosion(float damageFactor, float graphicFactor)
		{
			color = Color.Lerp(color, Color.White, 0.5f);

			// Particle counts and the plume spread scale with graphicFactor, while the plume
			// lifetimes never drop below their base values.
			world.Particles.CreateCircularSmokePlume(position, velocity, color, (int)Math.Floor(10f * graphicFactor), 0f, 0f, 4f * Math.Max(1f, graphicFactor));
			world.Particles.CreateCircularSmokePlume(position, velocity, color, (int)Math.Floor(40f * graphicFactor), 0f, 1400f * graphicFactor, 3f * Math.Max(1f, graphicFactor));

			world.Particles.CreateCircularDust(position, velocity * 0.2f, color * 0.5f, 40, 0f, 0f, 3f);
			world.Particles.CreateCircularDust(position, velocity * 0.2f, color * 1.0f, 20, 0f, 0f, 2f);

			StatsData.IncrementInteger("s_starsDestroyed", 1);

			Absorb(this, 0f, 16f * graphicFactor);

			// Example: the neutron transition passes graphicFactor 2, giving an 800-unit blast; a
			// neutron star's own explosion passes 0.5, giving 200.
			float damageRadius = 400f * graphicFactor;
			world.Explosion<Ship>(world.allShips, this, position, damageRadius, 500f * damageFactor, 30f * damageFactor);
			world.Explosion<Asteroid>(world.allAsteroids, this, position, damageRadius, 300f * damageFactor, 0f * damageFactor);
			world.Explosion<Planet>(world.allPlanets, this, position, damageRadius, 200f * damageFactor, 40 * damageFactor);
			world.Explosion<Star>(world.allStars, this, position, damageRadius, 100f * damageFactor, 100f * damageFactor);

			world.AudioXACT.PlayBasicCue("explode_star", emitter, world.Camera);
			if (world.Player.isControl(this)) Rumbler.Player[(int)world.epsilon.ControllingPlayer].StartTimedRumble(1, 1, 1);
		}


		/// <summary>
		/// Any type without a case here, including None, throws.
		/// </summary>
		public static Color StarColorOnType(StarColorType type)
		{
			switch (type)
			{
				case StarColorType.Yellow: return new Color(130, 130, 0);
				case StarColorType.Blue: return new Color(255, 255, 255);
				case StarColorType.Red: return new Color(220, 180, 40);
				case StarColorType.Neutron: return new Color(255, 50, 255);
				case StarColorType.Dark: return new Color(0, 0, 0);
				default: throw new Exception("wat");
			}
		}

		public static Color GlowColorOnType(StarColorType type)
		{
			switch (type)
			{
				case StarColorType.Yellow: return new Color(200, 200, 0);
				case StarColorType.Blue: return new Color(0, 0, 255);
				case StarColorType.Red: return new Color(255, 0, 0);
				case StarColorType.Neutron: return new Color(255, 0, 255);
				case StarColorType.Dark: return new Color(60, 60, 60);
				default: throw new Exception("wat");
			}
		}

		public StarColorType StarTypeOnMass(float mass)
		{
			// Thresholds run upward: Blue below YellowStarMass, then Yellow, then Red, then
			// Neutron from NeutronStarMass.
			if (mass < Create.YellowStarMass) return StarColorType.Blue;
			else if (mass >= Create.YellowStarMass && mass < Create.RedStarMass) return StarColorType.Yellow;
			else if (mass >= Create.RedStarMass && mass < Create.NeutronStarMass) return StarColorType.Red;
			else return StarColorType.Neutron;
		}

		public float GetScale(float mass)
		{
			// Scale grows with the log of mass on one curve below neutron mass and a flatter one
			// above. Example: mass 1000 below neutron gives (-2.38 + 0.42 × 6.908) / 2 ≈ 0.261.
			if (mass < Create.NeutronStarMass) return (float)(-2.38 + 0.42 * Math.Log(mass)) * 100f / 200f;
			else return (float)(-0.7 + 0.15 * Math.Log(mass)) * 100f / 200f;
		}

		public float GetRadius(float scale)
		{
			// Radius is scale × 100, so a scale of 0.261 gives a radius of about 26.1.
			return scale * 200 / 2f;
		}

		public void SetColors(Color newColor)
		{
			for (int i = 0; i < starGraphics.Length; i++)
			{
				// Layer i blends from white toward newColor by i/12, so layer 0 is pure white and
				// layer 11 is 11/12 of the colour.
				float iRatio = (float)i / (float)(starGraphics.Length);
				starGraphics[i].SetColor(Color.Lerp(Color.White, newColor, iRatio));
			}
		}

		public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
		{
			//core star glow
			Color glown = Color.Lerp(glowColor.Value, Color.White, 0.3f) * 0.85f;
			spriteBatch.Draw(spritesheet.Texture, localPosition, spritesheet.GetAnimRect((int)GameplaySheet.sun_glow), glown, 0f, spritesheet.GetAnimOrigin((int)GameplaySheet.sun_glow), localScale * 2f, SpriteEffects.None, 1f);

			//stars on top
			for (int i = 0; i < starGraphics.Length; i++)
			{
				starGraphics[i].Draw(spriteBatch, spritesheet, localPosition, localScale);
			}

			shield.Draw(spriteBatch, spritesheet, localPosition, localScale);
		}


		public static Star NewStar(PooledDepthContainer<Star> container, Vector2 position, float mass)
		{
			// Refilling an empty pool reads the world from container.objects[0], so the container
			// must already hold at least one star.
			if (container.IsPoolEmpty())
			{
				World world = container.objects[0].world;
				for (int i = 0; i < 10; i++)
					container.AddToPool(new Star(world, world.Graphics, container));
			}

			Star star = container.GetNewObject();
			star.Activate(position, mass);

			return star;
		}
	}
}
