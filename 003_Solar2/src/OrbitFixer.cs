/*
 * Runs a mission that spawns a large star beyond the screen with six small planets orbiting it,
 * and succeeds once the star's planet moons have stopped or reversed their orbits. Begin creates
 * the system and registers each planet and the star with a destruction monitor, so losing any of
 * them calls SomethingDestroyed and fails the mission. Update polls the star's moon orbits each
 * frame while body is set, and also records whether the player's planet ever grew evolved life.
 * MissionFail and that life check feed two flags that decide whether the gentle objective is
 * awarded on success. Reset clears every monitor, marker and flag, and nulls body, so Update does
 * nothing until Begin runs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
	public class OrbitFixer : Mission
	{
		/// <summary>
		/// Planets spawned by Begin; only these count towards completion in Update.
		/// </summary>
		private List<Body> thePlanets = new List<Body>(10);

		/// <summary>
		/// The spawned star, or null when the mission is not running; Update uses it as the on/off
		/// switch.
		/// </summary>
		private Body body;
		/// <summary>
		/// Set when the player is destroyed during the mission; blocks the gentle objective.
		/// </summary>
		private bool hasDied = false;
		/// <summary>
		/// Set once the player's planet has evolved life; it stays set until Reset.
		/// </summary>
		private bool hadLife = false;

		public OrbitFixer(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) : base(world, "m_orbitFixer", requiredPlayerBodyType, missionIndicator, requiredMissions) {}


		public override void Update(float elapsed)
		{
			//not completed yet
			if (body != null)
			{
				bool success = true;
				// Counts down one for each spawned planet found orbiting with PerpSpeed at zero or
				// below, and must reach zero for success.
				int uncompleted = thePlanets.Count;
				for (int i = 0; i < body.moonOrbits.Count; i++)
				{
					if (body.moonOrbits[i].moon.bodyType == BodyType.Planet)
					{
						Planet pla = (Planet)body.moonOrbits[i].moon;
						// Begin makes every planet start with a positive PerpSpeed, so any planet
						// moon still above zero (spawned or not) means the job is unfinished and
						// the scan stops here.
						if (pla.ownOrbit.PerpSpeed > 0f)
						{
							success = false;
							break;
						}
						// Example: if all six spawned planets are seen with PerpSpeed <= 0 and no
						// other planet moon is positive, uncompleted goes from 6 to 0.
						if (thePlanets.Contains(pla)) uncompleted--;
					}
				}

				if (uncompleted == 0)
				{
					if (success)
					{
						// The gentle objective needs a run with no player death, no evolved life
						// on the player's planet, and the default god mode.
						if (!hasDied && !hadLife && api.WasDefaultGodMode()) world.WorldObjectives.TryTripObjective("o_gentle");

						api.EndMission(true);
						api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_orbitfixer_success"), 8f);
						return;
					}
				}

				// Runs on every frame until success, so a player planet that evolves life at any
				// point marks hadLife.
				if (world.Player.isType(BodyType.Planet) && !hadLife)
				{
					Planet pla = (Planet)world.Player.Control;
					if (pla.life.HasEvolvedLife) hadLife = true;
				}
			}
		}

		public override void Begin()
		{
			api.ClearAllMessages();
			api.AddStaticMessageToQueue(0, 6, Strung.Get("mission_orbitfixer_message1"), false);

			// Places the system 3500 units out along a random angle from a safe player position,
			// then clears a 2500-unit area around it and quarantines it.
			Vector2 spawn = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 3500f);
			world.DespawnAllAroundPoint(spawn, 2500f);
			api.AddQuarantine(QuarantineType.Nothing, spawn, 2500f);
			float starRadius;
			body = world.God.Create.createCustomStar(spawn, 1, Create.RandLargeStarMass, out starRadius);
			for (int i = 0; i < 6; i++)
			{
				// starRadius is passed by ref, so each call sees whatever value the previous call
				// left in it.
				Planet planet = world.God.Create.createCustomPlanet(body, ref starRadius, Create.RandSmallPlanetMass, Create.SmallLife, world.random.Next(0, 2));
				// Planets are forced to orbit with positive PerpSpeed, which Update reads as not
				// yet fixed.
				if (planet.ownOrbit.PerpSpeed < 0) planet.ownOrbit.PerpSpeed = -planet.ownOrbit.PerpSpeed;
				// Raises planets lighter than 40 to 40 and recomputes their composition from the
				// new mass.
				if (planet.mass < 40f)
				{
					planet.mass = 40f;
					planet.UpdateComposition();
				}
				thePlanets.Add(planet);
				api.MonitorDestruction(0, SomethingDestroyed, planet);
				api.AddMissionObject(planet);
			}
			world.God.Create.createRandomStarShields(body, 0f);

			api.AddMissionObject(body);
			api.AddSimpleIndicator(body, Color.White, 0.6f);
			api.MonitorDestruction(0, SomethingDestroyed, body);
			// Also reapplied in MissionFail when the player changes body but still meets the
			// required type.
			api.SetPlayerShipsIgnoreSystem(body);

			hasDied = false;
		}

		/// <summary>
		/// Any monitored planet or the star being destroyed ends the mission as a failure; the
		/// event id is not used.
		/// </summary>
		private void SomethingDestroyed(int eventID)
		{
			api.EndMission(false);
			api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_orbitfixer_fail"), 8f);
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
					if (world.Player.Control != null && !PlayerIsRequiredType())
						api.EndMission(false);
					else if (world.Player.Control != null)
						api.SetPlayerShipsIgnoreSystem(body);
					break;
				// Death does not end this mission; it only rules out the gentle objective.
				case MissionFailReason.PlayerDestroyed:
					hasDied = true;
					break;
			}
		}

		public override void Reset()
		{
			api.ClearAllMonitors();
			api.ClearAllSimpleIndicators();
			api.ClearAllMissionObjects();
			api.ClearAllQuarantine();

			body = null;
			thePlanets.Clear();
			hasDied = false;
			hadLife = false;
			api.ClearPlayerShipsIgnore();
		}
	}
}
