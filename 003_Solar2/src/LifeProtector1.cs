/*
 * Timed survival mission. Begin spawns a small planet beyond the screen inside a cleared,
 * quarantined area, and a monitor calls PlanetCollected when the player pulls it into orbit. After
 * startTimer's delay, Update launches an asteroid toward that planet on every spawnTimer tick and
 * counts timeLeft down in a popup. Outlasting totalTime succeeds; losing the planet, the player's
 * death, abort or respawn fail it. Reset restores every field so the mission can run again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;
using Microsoft.Xna.Framework.Audio;

namespace Solar2
{
	public class LifeProtector1 : Mission
	{
		/// <summary>
		/// Seconds to survive once asteroids start; timeLeft starts here and Reset restores it.
		/// </summary>
		const float totalTime = 60;
		private Body body;
		private bool planetFound;
		private bool begun;
		private Timer startTimer = new Timer(4, 1);
		private Timer spawnTimer = new Timer(0.2f);
		private float timeLeft = totalTime;
		private RightPopup popup;
		private BoundingArea planetArea;
				
		public LifeProtector1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
			: base(world, "m_lifeProtector1", requiredPlayerBodyType, missionIndicator, requiredMissions)
		{ }

		public override void Update(float elapsed)
		{
			// begun latches true and never resets outside Reset, so startTimer only delays the
			// first wave after collection.
			if (planetFound && !begun && startTimer.Update(elapsed))
				begun = true;
			if (begun && spawnTimer.Update(elapsed))
			{
				float rot = 0;
				// Above speed 100, asteroids spawn ahead of the player's motion within ±π/8 of its
				// heading; slower or without a body, from any direction.
				if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100)
				{
					rot = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(- MathHelper.Pi * 0.125f, MathHelper.Pi * 0.125f);
				}
				else rot = Funk.RandAngle();
				var pos = world.Camera.BeyondScreen(api.SafePlayerPosition(), rot, 100);
				var asteroid = Asteroid.NewAsteroid(world.asteroids, pos, AsteroidType.Normal);
				asteroid.mass = 2;
				// Each asteroid is aimed from its spawn point at the mission planet, with a random
				// speed between 300 and 700.
				Vector2 normal = Vector2.Subtract(body.position, pos);
				Funk.SafeNormalize(ref normal);
				asteroid.velocity = Funk.RandSpread(normal, Funk.RandFloat(300, 700), 300);
				
				// On every spawn, each evolved-life planet orbiting the player gets
				// asteroidAttackCooldown set to 10; the loop condition also rechecks Control so a
				// null control skips it.
				for (int i = 0; world.Player.Control != null && i < world.Player.Control.moonOrbits.Count; i++)
				{
					if(world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
					{
						var planet = (Planet)world.Player.Control.moonOrbits[i].moon;
						if (planet.life.HasEvolvedLife)
						{
							planet.life.asteroidAttackCooldown = 10;
						}
					}
				}
			}
			if (begun)
			{
				timeLeft -= elapsed;
				// Rounded for display and clamped at zero: timeLeft 0.4 shows 0, and -0.6 would
				// round to -1 but shows 0.
				int timeInt = (int)Math.Round(timeLeft);
				if (timeInt < 0) timeInt = 0;
				// The builder is emptied and refilled in place each frame rather than replaced.
				popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
				popup.UnderBox.TextBuilder.ConcatFormat<int>("{0}", timeInt);
				if (timeLeft < 0)
				{
					api.EndMission(true);
					api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_lifeprotector1_success"), 8, null);
				}
			}
		}

		public override void Begin()
		{
			api.ClearAllMessages();
			api.AddInputMessageToQueue(0, 6, Strung.Get("mission_lifeprotector1_msg1_1"), true, null);
			api.AddStaticMessageToQueue(0, 1, Strung.Get("mission_lifeprotector1_msg1_2"), false, null);

			// The planet appears 2500 beyond the screen from the player in a random direction;
			// objects within 500 of that point are despawned and a quarantine of the same radius
			// is added.
			var position = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 2500);
			world.DespawnAllAroundPoint(position, 500);
			api.AddQuarantine(QuarantineType.Nothing, position, 500);
			body = Planet.NewPlanet(world.planets, position, 30);
			api.AddSimpleIndicator(body, Color.White, 0.6f);
			api.AddMissionObject(body);
			// These two monitors drive the mission: orbit capture calls PlanetCollected,
			// destruction calls PlanetDestroyed; Reset clears both.
			api.MonitorInOrbit(0, PlanetCollected, world.Player.Control, body);
			api.MonitorDestruction(0, PlanetDestroyed, body);
			planetArea = world.BoundingAreas.AddBoundingArea(body, new Color(0, 255, 0), 50);
			planetArea.LineWidth = 12;
			planetArea.BetweenLines = 14;
			planetArea.VerticalScale = 0.35f;
			planetArea.SecondRingBuffer = 4;
		}

		private void PlanetCollected(int eventID)
		{
			api.ClearAllMessages();
			api.AddStaticMessageToQueue(0, 1, Strung.Get("mission_lifeprotector1_msg2_1"), false, null);
			planetFound = true;
			api.ClearAllSimpleIndicators();
			// popup is only created here, and Update touches it only once begun is set, which
			// requires planetFound, so the popup always exists by then.
			popup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_timer, Strung.Get("missions_timeremaining"), null, 0);
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			// The first display truncates timeLeft, while Update rounds it.
			popup.UnderBox.TextBuilder.ConcatFormat<int>("{0}", (int)timeLeft);
		}

		private void PlanetDestroyed(int eventID)
		{
			api.EndMission(false);
			api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_lifeprotector1_deadplanet"), 8, null);
		}

		public override void MissionFail(MissionFailReason reason)
		{
			switch (reason)
			{
				case MissionFailReason.Abort:
				case MissionFailReason.ManualRespawn:
					api.EndMission(false);
					break;
				case MissionFailReason.PlayerControlChange:
					if (world.Player.Control != null && !this.PlayerIsRequiredType())
					{
						api.EndMission(false);
					}
					break;
				case MissionFailReason.PlayerDestroyed:
					api.EndMission(false, true);
					api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_lifeprotector1_fail"), 8, null);
					break;
			}
		}

		/// <summary>
		/// Undoes what Begin and PlanetCollected created (monitors, indicator, timers, popup,
		/// bounding area) and restores flags and timeLeft; the null checks cover a reset before the
		/// planet was collected.
		/// </summary>
		public override void Reset()
		{
			api.ClearAllMonitors();
			api.ClearAllSimpleIndicators();
			startTimer.Reset();
			spawnTimer.Reset();
			if (popup != null)
			{
				popup.BeginFadeOut();
				popup = null;
			}
			if (planetArea != null)
			{
				planetArea.Remove();
				planetArea = null;
			}
			begun = false;
			planetFound = false;
			body = null;
			timeLeft = totalTime;
		}

	}
}
