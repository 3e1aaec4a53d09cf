/*
 * Runs the final boss fight. Begin builds a ring of seven shielded stars and two black holes at
 * scaled offsets around a point beyond the screen, all orbiting a central BossMultiStar. Update
 * then holds the core and black holes at that point each frame. Each star slot has a
 * BossFiringMechanism that spawns planets around its star through SpawnPlanetToFire, spins them up
 * and lets them go toward the player. StarDestroyed recounts lost stars after each destruction to
 * queue messages, and it ends the mission in success at seven. Draw links the surviving stars with
 * faint lines, and Reset tears everything down through DestroyAll.
 */
namespace Solar2
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using SpriteSheetRuntime;
	using System;

	public class FinalBoss : Mission, Power.IDrawableObject
	{
		/// <summary>
		/// Turns the unit offsets in relativeStarPositions and relativeBlackHolePositions into
		/// world distances; for example, star 0 at (-40, -9) sits at (-1200, -270) from
		/// bossPosition.
		/// </summary>
		private const float sizeFactor = 30f;

		private BossMultiStar boss;
		private Vector2 bossPosition = Vector2.Zero;
		private bool wasOnScreen;
		/// <summary>
		/// Indexed in the same order as relativeStarPositions and firingMechanisms. A slot becomes
		/// null once its star is found inactive, and Draw and FindPrevious skip those gaps.
		/// </summary>
		private Body[] bossStars = new Body[7];
		/// <summary>
		/// A slot is nulled once its black hole becomes inactive, after which Update stops pinning
		/// it.
		/// </summary>
		private BlackHole[] blackHoles = new BlackHole[2];
		private Vector2[] relativeStarPositions = new Vector2[] {
            new Vector2(-40f, -9f), new Vector2(-18f, -30f), new Vector2(18f, -30f), new Vector2(40f, -9f),
            new Vector2(32f, 18f), new Vector2(0f, 30f), new Vector2(-32f, 18f)
        };

		private Vector2[] relativeBlackHolePositions = new Vector2[] { new Vector2(-16f, -6f), new Vector2(16f, -6f) };
		private BossFiringMechanism[] firingMechanisms = new BossFiringMechanism[7];

		private Power.Timer planetSpawnTimer = new Power.Timer(20f);

		/// <summary>
		/// Taken from the player's dark matter state in Begin. It raises star and black hole masses
		/// and adds specials to the stars and to spawned planets.
		/// </summary>
		private bool darkMatterBoss;
		/// <summary>
		/// Starts equal to darkMatterBoss and can only be cleared during the fight. If it is still
		/// set when the seventh star dies, the dark champion objective is tripped.
		/// </summary>
		private bool darkChampionActive;

		public FinalBoss(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) :
			base(world, "m_finalBoss", requiredPlayerBodyType, missionIndicator, requiredMissions)
		{
			this.boss = new BossMultiStar(world, world.Graphics);
			for (int i = 0; i < this.bossStars.Length; i++)
			{
				// Every mechanism fires at perpendicular speed 800, gains 500 per second while
				// spinning up, and spawns through SpawnPlanetToFire.
				this.firingMechanisms[i] = new BossFiringMechanism(this.SpawnPlanetToFire, 800f, 500f);
			}
		}

		/// <summary>
		/// Creates a planet at a random angle, 50 units beyond the parent's system radius. It puts
		/// the planet in orbit around the parent at that same angle and returns the orbit for the
		/// mechanism to spin up.
		/// </summary>
		private Orbit SpawnPlanetToFire(Body parent)
		{
			float radius = parent.systemRadius;
			float randAngle = Power.Funk.RandAngle();
			Vector2 spawnPosition = (Power.Funk.Polar(randAngle, radius + 50f) + parent.position);
			Planet planet = Planet.NewPlanet(this.world.planets, spawnPosition, (float) Create.RandPlanetMass());

			if (darkMatterBoss)
			{
				planet.AddSpecials(2, 0);
			}

			Orbit orbit = this.world.Orbits.InitiateOrbit(parent, planet, Create.OrbitSpeed(), randAngle);
			// radius only receives the out value here; it is not read afterwards.
			this.world.Orbits.ArrangeOrbitTree(parent, out radius);

			// The planet starts at near-zero scale, with its eased scale aiming at the real size,
			// so it grows into view.
			planet.easedScale.AbsoluteValue = 0.0001f;
			planet.easedScale.Value = planet.scale;
			planet.scale = 0.0001f;

			return orbit;
		}

		public override void Update(float elapsed)
		{
			if (this.boss.isActive)
			{ 
				this.boss.Update(elapsed);
				// Moves the core a sixth of the remaining gap toward bossPosition each frame: a
				// 600-unit gap closes by 100, then by about 83, and so on. Zeroing velocity keeps
				// physics from carrying it off.
				Vector2 difference = this.bossPosition - this.boss.position;
				this.boss.position += difference / 6f;
				this.boss.velocity = Vector2.Zero;
			}
			for (int i = 0; i < this.blackHoles.Length; i++)
			{
				if (this.blackHoles[i] != null)
				{
					if (!this.blackHoles[i].isActive)
					{
						this.blackHoles[i] = null;
					}
					else
					{
						// Black holes are held rigidly at their offsets every frame; for example,
						// (-16, -6) times 30 places one at (-480, -180) from bossPosition.
						this.blackHoles[i].position = this.bossPosition + (this.relativeBlackHolePositions[i] * sizeFactor);
						this.blackHoles[i].velocity = Vector2.Zero;
					}
				}
			}
			// The distance failure is armed only after the boss has come within 300 units of the
			// screen. From then on, being more than 8000 units off screen ends the mission as a
			// failure.
			if (!this.wasOnScreen)
			{
				if (this.world.Camera.OnScreen(this.bossPosition, 300f))
				{
					this.wasOnScreen = true;
				}
			}
			else if (!this.world.Camera.OnScreen(this.bossPosition, 8000f))
			{
				this.api.EndMission(false);
				this.api.AddTimedMessageToQueue(0, 0, Power.Strung.Get("mission_finalboss_fail2"), 8f, null);
			}
			for (int i = 0; i < this.bossStars.Length; i++)
			{
				if (this.bossStars[i] != null)
				{
					// A star whose shield value has dropped below zero loses its shield. Otherwise
					// the maximum is set to the current value every frame, so the ceiling follows
					// the shield down as it takes damage.
					if ((this.bossStars[i].shield.ShieldValue < 0f) && this.bossStars[i].shield.ShieldActive)
					{
						this.bossStars[i].shield.ShieldActive = false;
					}
					else if (this.bossStars[i].shield.HasShield)
					{
						this.bossStars[i].shield.SetMaxShield(this.bossStars[i].shield.ShieldValue);
					}
				}
				// A mechanism starts once its star is alive with no moons. For stars 1, 2, 4 and
				// 6, that means after their starting planets are gone. Live stars keep updating,
				// aimed at the player's body, and null or inactive stars have their mechanism
				// switched off.
				if (!this.firingMechanisms[i].IsActive && (this.bossStars[i] != null) && this.bossStars[i].isActive &&
					(this.bossStars[i].moonOrbits.Count == 0))
				{
					this.firingMechanisms[i].Activate(this.bossStars[i]);
				}
				else if ((this.bossStars[i] != null) && this.bossStars[i].isActive)
				{
					this.firingMechanisms[i].Update(elapsed, this.world.Player.Control.position);
				}
				else
				{
					this.firingMechanisms[i].Deactivate();
				}
			}


			// The flag clears once the player is not the default god or is no longer dark matter,
			// and nothing sets it again before the next Begin.
			if (darkChampionActive)
			{
				if (!GameStats.IsDefaultGod() || (GameStats.IsDefaultGod() && !world.Player.isDarkMatter()))
				{
					darkChampionActive = false;
				}
			}
		}

		public override void Begin()
		{
			this.api.ClearAllMessages();
			this.api.AddTimedMessageToQueue(0, 8, Power.Strung.Get("mission_finalboss_msg1_1"), 16f, null);
			this.world.Music.PlayTrack("music_boss", false);
			// The centre is placed 4000 units beyond the screen, at a random angle from the
			// player's safe position. The 3000-unit area around it is emptied and quarantined
			// before anything is built.
			this.bossPosition = this.world.Camera.BeyondScreen(this.api.SafePlayerPosition(), Power.Funk.RandAngle(), 4000f);
			this.world.DespawnAllAroundPoint(this.bossPosition, 3000f);
			this.api.AddQuarantine(QuarantineType.Nothing, this.bossPosition, 3000f);
			this.boss.ActivateBoss(this.bossPosition);
			this.darkMatterBoss = world.Player.isDarkMatter();
			this.darkChampionActive = darkMatterBoss;

			for (int i = 0; i < this.bossStars.Length; i++)
			{
				float systemRadius;
				// Assigned before each createCustomStar call, so each star gets mass 3500 against
				// a dark matter player and 1950 otherwise.
				Create.CustomMassValue = darkMatterBoss ? 3500 : 1950;
				this.bossStars[i] = this.world.God.Create.createCustomStar(this.bossPosition +
					(this.relativeStarPositions[i] * sizeFactor), 1, Create.CustomMass, out systemRadius);
				this.bossStars[i].shield.ShieldActive = true;
				this.bossStars[i].shield.SetMaxShield(160f);
				this.bossStars[i].shield.SetShield(160f);
				if (darkMatterBoss)
				{
					((Star)this.bossStars[i]).AddSpecials(21, 0);
				}

				// Stars 1, 2, 4 and 6 get two max-mass planets with maxed life and stay idle until
				// those are gone. Stars 0, 3 and 5 start firing at once.
				if ((i == 1) || (i == 2) || (i == 4) || (i == 6))
				{
					this.world.God.Create.createCustomPlanet(this.bossStars[i], ref systemRadius, Create.RandMaxPlanetMass,
						Create.MaxedLife, (this.world.random.Next(0, 2)));
					this.world.God.Create.createCustomPlanet(this.bossStars[i], ref systemRadius, Create.RandMaxPlanetMass,
						Create.MaxedLife, (this.world.random.Next(0, 2)));
				}
				else
				{
					this.firingMechanisms[i].Activate(this.bossStars[i]);
				}
				// An orbit speed of 0, at the star's own angle from the centre, keeps each star
				// fixed in the formation around the core.
				this.world.Orbits.InitiateOrbit(this.boss, this.bossStars[i], 0f, Power.Funk.VectorToAngle(this.bossStars[i].position - this.bossPosition));
				this.api.AddMissionObject(this.bossStars[i]);
				this.api.MonitorDestruction(0, new MissionAPI.MonitorEvent(this.StarDestroyed), this.bossStars[i]);
			}
			for (int i = 0; i < 2; i++)
			{
				// Black hole mass is 39000 against a dark matter player and 32000 otherwise.
				float blackHoleMass = darkMatterBoss ? 39000 : 32000;
				this.blackHoles[i] = BlackHole.NewBlackHole(this.world.blackHoles, this.bossPosition +
					(this.relativeBlackHolePositions[i] * sizeFactor), blackHoleMass);
				this.api.AddMissionObject(this.blackHoles[i]);
			}
			this.api.AddSimpleDistanceIndicator(this.bossPosition, Color.White, 0.7f, 6000f);
			this.api.AddMissionObject(this.boss);
		}

		/// <summary>
		/// Recounts losses from scratch on each call and nulls any star that is no longer active,
		/// so earlier losses are included; with three of seven gone, the third message is queued.
		/// Messages are cleared first except on the last star. A count of 0 only clears messages,
		/// and a count of 7 trips the dark champion objective if still eligible, ends the mission
		/// in success and starts the final endgame stage.
		/// </summary>
		private void StarDestroyed(int eventID)
		{
			int deadStars = 0;
			for (int i = 0; i < this.bossStars.Length; i++)
			{
				if ((this.bossStars[i] == null) || !this.bossStars[i].isActive)
				{
					this.bossStars[i] = null;
					deadStars++;
				}
			}
			if (deadStars < 7)
			{
				this.api.ClearAllMessages();
			}
			switch (deadStars)
			{
				case 1:
					this.api.AddTimedMessageToQueue(0, 1, Power.Strung.Get("mission_finalboss_msg2_1"), 16f, null);
					return;

				case 2:
					this.api.AddTimedMessageToQueue(0, 8, Power.Strung.Get("mission_finalboss_msg2_2"), 16f, null);
					return;

				case 3:
					this.api.AddTimedMessageToQueue(0, 4, Power.Strung.Get("mission_finalboss_msg2_3"), 16f, null);
					return;

				case 4:
					this.api.AddTimedMessageToQueue(0, 2, Power.Strung.Get("mission_finalboss_msg2_4"), 16f, null);
					return;

				case 5:
					this.api.AddTimedMessageToQueue(0, 3, Power.Strung.Get("mission_finalboss_msg2_5"), 16f, null);
					return;

				case 6:
					this.api.AddTimedMessageToQueue(0, 6, Power.Strung.Get("mission_finalboss_msg2_6"), 8f, null);
					return;

				case 7:
					if (darkChampionActive)
						world.WorldObjectives.TryTripObjective("o_darkChampion");
					this.api.EndMission(true);
					this.world.God.BeginEndgame(GameStage.Final);
					return;

			}
		}

		/// <summary>
		/// Abort and manual respawn show the abort message, and a destroyed player fails through
		/// the two-argument EndMission. A control change fails only when the new body is not the
		/// required type. Each failing path returns the music to ambient.
		/// </summary>
		public override void MissionFail(MissionFailReason reason)
		{
			switch (reason)
			{
				case MissionFailReason.Abort:
				case MissionFailReason.ManualRespawn:
					this.api.EndMission(false);
					this.api.AddTimedMessageToQueue(0, 5, Power.Strung.Get("mission_finalboss_abort"), 8f, null);
					this.world.Music.PlayAmbient();
					break;
				case MissionFailReason.PlayerDestroyed:
					this.api.EndMission(false, true);
					this.api.AddTimedMessageToQueue(0, 1, Power.Strung.Get("mission_finalboss_fail"), 8f, null);
					this.world.Music.PlayAmbient();
					break;
				case MissionFailReason.PlayerControlChange:
					if ((this.world.Player.Control != null) && !base.PlayerIsRequiredType())
					{
						this.api.EndMission(false);
						this.world.Music.PlayAmbient();
						this.api.AddTimedMessageToQueue(0, 5, Power.Strung.Get("mission_finalboss_cheat"), 8f, null);
					}
					break;
			}
		}

		/// <summary>
		/// Clears monitors, indicators, mission objects and quarantine, then DestroyAll removes the
		/// bodies. Every per-run flag is reset so Begin can start afresh.
		/// </summary>
		public override void Reset()
		{
			this.api.ClearAllMonitors();
			this.api.ClearAllSimpleIndicators();
			this.api.ClearAllMissionObjects();
			this.api.ClearAllQuarantine();
			this.wasOnScreen = false;
			this.DestroyAll();
			this.planetSpawnTimer.Reset();
			this.darkMatterBoss = false;
			this.darkChampionActive = false;
		}

		/// <summary>
		/// Removes the black holes, and removes and explodes each still-active star. It then
		/// deactivates the mechanism of every non-null star slot and finally removes the core.
		/// </summary>
		private void DestroyAll()
		{
			for (int i = 0; i < this.blackHoles.Length; i++)
			{
				if (this.blackHoles[i] != null)
				{
					this.world.RemoveObject(this.blackHoles[i]);
					this.blackHoles[i] = null;
				}
			}
			for (int i = 0; i < this.bossStars.Length; i++)
			{
				if (this.bossStars[i] != null)
				{
					if (this.bossStars[i].isActive)
					{
						this.world.RemoveObject(this.bossStars[i]);
						((Star) this.bossStars[i]).Explode();
					}
					this.firingMechanisms[i].Deactivate();
					this.bossStars[i] = null;
				}
			}
			this.boss.Remove();
		}

		/// <summary>
		/// Draws nothing once the core is inactive. Otherwise each surviving star is linked to the
		/// nearest surviving star before it in ring order, so the links form a loop over whatever
		/// remains.
		/// </summary>
		public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
		{
			if (!this.boss.isActive)
			{
				return;
			}
			for (int i = 0; i < this.bossStars.Length; i++)
			{
				if (this.bossStars[i] != null)
				{
					Body previous = this.FindPrevious(i);
					if ((previous != null) && (previous != this.bossStars[i]))
					{
						this.DrawLine(spriteBatch, spriteSheet, this.bossStars[i].position, previous.position);
					}
				}
			}
		}

		/// <summary>
		/// Walks backward with wraparound from starIndex; with slot 6 empty, index 0 gets slot 5.
		/// Returns null when no other star survives, because the walk reaches starIndex again.
		/// </summary>
		private Body FindPrevious(int starIndex)
		{
			int i = starIndex;
			while (true)
			{
				i--;
				if (i < 0)
				{
					i = this.bossStars.Length - 1;
				}
				if (i == starIndex)
				{
					return null;
				}
				if (this.bossStars[i] != null)
				{
					return this.bossStars[i];
				}
			}
		}

		/// <summary>
		/// Stretches the orbit sprite from pos2 toward pos1. Its origin sits at the left middle and
		/// its rotation comes from atan2 of the difference. The x-scale is length over sprite width
		/// (a 1200-unit gap over a 64-pixel sprite gives 18.75), with a fixed 0.4 y-scale and
		/// quarter alpha.
		/// </summary>
		private void DrawLine(SpriteBatch spriteBatch, SpriteSheet spriteSheet, Vector2 pos1, Vector2 pos2)
		{
			Anim anim = spriteSheet.GetAnim((int)GameplaySheet.orbit);
			Rectangle rectangle = anim.GetRectangle();
			Vector2 difference = pos1 - pos2;
			float length = difference.Length();
			float rotation = (float) Math.Atan2((double) difference.Y, (double) difference.X);
			float lengthScale = length / ((float) rectangle.Width);
			Vector2 origin = new Vector2(0f, (float) (rectangle.Height / 2));
			spriteBatch.Draw(spriteSheet.Texture, pos2, new Rectangle?(rectangle), Color.White * 0.25f, rotation, origin, new Vector2(lengthScale, 0.4f), SpriteEffects.None, 1f);
		}
	}

	/// <summary>
	/// Per-star state machine. It spawns a planet into orbit around its parent, spins the orbit up
	/// to firing speed, and terminates the orbit once the planet's motion points at the target. It
	/// then cycles Cooldown, SpoolingUp, FiringWhenReady and back to Cooldown.
	/// </summary>
	public class BossFiringMechanism
	{
		private enum State
		{
			SpoolingUp,
			FiringWhenReady,
			Cooldown
		}

		private Body parent;
		private Orbit currentOrbit;
		private bool isActive;

		private SpawnBodyInFiringMechanism spawnFunction;
		private float firingSpeed;
		private float speedIncreasePerSecond;

		/// <summary>
		/// Two-second wait after activation or a shot before the next spawn.
		/// </summary>
		private Power.Timer cooldownTimer = new Power.Timer(2f);
		private State state = State.Cooldown;

		public BossFiringMechanism(SpawnBodyInFiringMechanism spawnFunction, float firingSpeed, float speedIncreasePerSecond)
		{
			this.spawnFunction = spawnFunction;
			this.firingSpeed = firingSpeed;
			this.speedIncreasePerSecond = speedIncreasePerSecond;
		}

		public bool IsActive
		{
			get { return this.isActive; }
		}

		public void Activate(Body parent)
		{
			this.isActive = true;
			this.parent = parent;
			// Each activation restarts from Cooldown with a fresh timer, so the first planet comes
			// two seconds later.
			this.state = State.Cooldown;
			this.cooldownTimer.Reset();
		}

		public void Deactivate()
		{
			this.isActive = false;
			this.parent = null;
			this.currentOrbit = null;
		}

		public void Update(float elapsed, Vector2 target)
		{
			// Losing the parent switches the mechanism off until Activate is called again.
			if ((this.parent == null) || !this.parent.isActive)
			{
				this.isActive = false;
			}
			if (!this.isActive)
			{
				return;
			}
			switch (this.state)
			{
				case State.SpoolingUp:
					// If the spawned planet has left the orbit, go back to Cooldown and wait for a
					// new one.
					if ((this.currentOrbit == null) || ((this.currentOrbit != null) && (this.currentOrbit.moon == null)))
					{
						this.state = State.Cooldown;
						this.cooldownTimer.Reset();
						break;
					}
					// Speed is pushed further in its current direction; from 100, at 500 per
					// second, it reaches 800 after 1.4 seconds.
					if (Math.Abs(this.currentOrbit.PerpSpeed) < this.firingSpeed)
					{
						if (this.currentOrbit.PerpSpeed < 0f)
						{
							this.currentOrbit.PerpSpeed -= elapsed * this.speedIncreasePerSecond;
						}
						else
						{
							this.currentOrbit.PerpSpeed += elapsed * this.speedIncreasePerSecond;
						}
					}
					else
					{
						this.state = State.FiringWhenReady;
					}
					break;

				case State.FiringWhenReady:
					if ((this.currentOrbit == null) || ((this.currentOrbit != null) && (this.currentOrbit.moon == null)))
					{
						this.state = State.Cooldown;
						this.cooldownTimer.Reset();
						break;
					}
					// Keeps spinning up if the speed is still below firing speed while waiting to
					// aim.
					if (Math.Abs(this.currentOrbit.PerpSpeed) < this.firingSpeed)
					{
						if (this.currentOrbit.PerpSpeed < 0f)
						{
							this.currentOrbit.PerpSpeed -= elapsed * this.speedIncreasePerSecond;
						}
						else
						{
							this.currentOrbit.PerpSpeed += elapsed * this.speedIncreasePerSecond;
						}
					}
					Vector2 distance = target - this.currentOrbit.moon.position;
					// Releases when the angle between the moon's velocity and the line to the
					// target is under 0.15707964 radians, about 9 degrees.
					if (Power.Funk.AbsAngleDiff(Power.Funk.VectorToAngle(distance), Power.Funk.VectorToAngle(this.currentOrbit.moon.velocity)) < 0.15707964f)
					{
						this.currentOrbit.Terminate();
						this.state = State.Cooldown;
					}
					break;

				case State.Cooldown:
					// If spawning returns null, the state stays Cooldown and a spawn is tried
					// again when the timer next reports true.
					if (this.cooldownTimer.Update(elapsed))
					{
						this.currentOrbit = this.spawnFunction(this.parent);
						if (this.currentOrbit != null)
						{
							this.cooldownTimer.Reset();
							this.state = State.SpoolingUp;
						}
					}
					break;
			}
		}
	}
}
