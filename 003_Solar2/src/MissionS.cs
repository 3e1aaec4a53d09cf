/*
 * Sets up two "pruning" missions that each build a star system beyond the screen in a cleared,
 * quarantined area. Begin creates the system and registers monitors that end the mission in
 * failure on collisions, destructions or planets leaving the star's orbit. Update polls the star's
 * orbiting planets each frame: Pruning1 succeeds when none of them has anything in orbit, and
 * Pruning2 succeeds when all of them have dropped below Create.LifePlanetMass. MissionFail handles
 * aborts, respawns, control changes and player death, and Reset clears everything Begin registered
 * and nulls the star so that Update stops checking.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using Power;
using SpriteSheetRuntime;

namespace Solar2
{	
	public class Pruning1 : Mission
	{
		/// <summary>
		/// The mission's star, set in Begin and nulled in Reset; while it is null, Update does no
		/// checks.
		/// </summary>
		Body body;

		public Pruning1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) :
			base(world, "m_pruning1", requiredPlayerBodyType, missionIndicator, requiredMissions)
		{}

		public override void Update(float elapsed)
		{
			if (body != null)
			{
				// Remains true when the star has no planets, so an empty system also counts as
				// success.
				bool allDead = true;

				for (int i = 0; i < body.moonOrbits.Count; i++)
				{
					if (body.moonOrbits[i].moon.bodyType == BodyType.Planet)
					{
						Planet planet = body.moonOrbits[i].moon as Planet;

						// A planet that still has any moon orbit blocks success.
						if (planet.moonOrbits.Count != 0)
							allDead = false;
					}
				}

				if (allDead)
				{
					api.EndMission(true);
					api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_pruning1_success"), 8);
				}
			}
		}

		public override void Begin()
		{
			api.ClearAllMessages();
			api.AddInputMessageToQueue(0, 1, Strung.Get("mission_pruning1_message1"), true, null);
			api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_pruning1_message2"), false);

			// Picks a point 4000 units beyond the screen in a random direction, then clears and
			// quarantines a 3000-unit radius around it so the system spawns into empty space.
			Vector2 point = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 4000);
			world.DespawnAllAroundPoint(point, 3000);
			api.AddQuarantine(QuarantineType.Nothing, point, 3000);

			body = Star.NewStar(world.stars, point, 2800);
			// createCustomPlanet advances this by ref, so each planet is placed farther out,
			// starting 40 units past the star's surface.
			float distToNextPlanet = body.radius + 40; 

			for (int i = 0; i < 8; i++)
			{
				// Produces the sequence 1,0,1,0,1,0 for the first six planets, then 2 for planets
				// 6 and 7.
				int idx = i % 2 == 0 ? 1 : 0;

				// special cases
				if (i > 5) idx = 2;

				Planet planet = world.God.Create.createCustomPlanet(body, ref distToNextPlanet, Create.RandSmallPlanetMass, Create.EvolvingLife, idx);

				// A planet that fails to spawn is skipped, so it gets no monitors.
				if (planet != null)
				{
					// special cases
					switch (i)
					{
						case 5:	planet.ownOrbit.CurrentAngle = MathHelper.Pi; planet.ownOrbit.PerpSpeed = 1.0f; break;	// change angles to show star
						case 6:	planet.ownOrbit.CurrentAngle = -0.25f * MathHelper.Pi; planet.ownOrbit.PerpSpeed = -1.0f; break;
						case 7:	planet.ownOrbit.CurrentAngle = 0; planet.ownOrbit.PerpSpeed = 1.0f; break;
					}

					// react to player
					api.MonitorCollision(0, new MissionAPI.MonitorEvent(SomethingCollided), world.Player.Control, planet);
					api.MonitorDestruction(0, new MissionAPI.MonitorEvent(SomethingDestroyed), planet);

					// must stay in orbit with the star
					api.MonitorNotInOrbit(0, new MissionAPI.MonitorEvent(SomethingDestroyed), body, planet);
				}
			}

			// Only the star is registered as a mission object here; the planets are not.
			api.AddMissionObject(body);
			api.AddSimpleIndicator(body, Color.White, 0.6f);

			// react to destruction of the star
			api.MonitorDestruction(0, new MissionAPI.MonitorEvent(StarDestroyed), body);

			// allows player ships to ignore system while in mission
			api.SetPlayerShipsIgnoreSystem(body);
		}

		/// <summary>
		/// The three handlers ignore eventID and end the mission the same way, with the same
		/// message.
		/// </summary>
		private void SomethingCollided(int eventID)
		{
			api.EndMission(false);
			api.AddTimedMessageToQueue(0, 0, Strung.Get("mission_pruning1_fail_destroyed"), 8);
		}
		private void SomethingDestroyed(int eventID)
		{
			api.EndMission(false);
			api.AddTimedMessageToQueue(0, 0, Strung.Get("mission_pruning1_fail_destroyed"), 8);
		}
		private void StarDestroyed(int eventID)
		{
			api.EndMission(false);
			api.AddTimedMessageToQueue(0, 0, Strung.Get("mission_pruning1_fail_destroyed"), 8);
		}

		public override void MissionFail(MissionFailReason reason)
		{
			switch (reason)
			{
				case MissionFailReason.Abort:
				case MissionFailReason.ManualRespawn:
					api.EndMission(false);
					break;

				// Losing control entirely leaves the mission running; it fails only when the
				// player controls a body of the wrong type.
				case MissionFailReason.PlayerControlChange:
					if (world.Player.Control != null && !PlayerIsRequiredType())
						api.EndMission(false);
					break;

				// This is the only path that passes a second argument to EndMission, and its
				// message is queued with a delay of 5.
				case MissionFailReason.PlayerDestroyed:
					api.EndMission(false, true);
					api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_pruning1_fail"), 8);
					break;
			}
		}

		// clean up
		public override void Reset()
		{
			api.ClearAllMonitors();
			api.ClearAllSimpleIndicators();
			api.ClearAllMissionObjects();
			api.ClearAllQuarantine();
			
			body = null;

			api.ClearPlayerShipsIgnore();
		}
	}

	public class Pruning2 : Mission
	{
		Body body;

		public Pruning2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) :
			base(world, "m_pruning2", requiredPlayerBodyType, missionIndicator, requiredMissions)
		{ }

		public override void Update(float elapsed)
		{
			if (body != null)
			{
				// As in Pruning1, a star with no planets counts as success.
				bool allDead = true;

				for (int i = 0; i < body.moonOrbits.Count; i++)
				{
					if (body.moonOrbits[i].moon.bodyType == BodyType.Planet)
					{
						Planet planet = body.moonOrbits[i].moon as Planet;

						// Success requires every orbiting planet to be pushed below life-planet
						// mass.
						if (planet.mass >= Create.LifePlanetMass)
							allDead = false;
					}
				}

				if (allDead)
				{
					api.EndMission(true);
					api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_pruning2_success"), 8);
				}
			}
		}

		public override void Begin()
		{
			api.ClearAllMessages();
			api.AddInputMessageToQueue(0, 3, Strung.Get("mission_pruning2_message1"), true, null);
			api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_pruning2_message2"), false);

			Vector2 point = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 4000);
			world.DespawnAllAroundPoint(point, 3000);
			api.AddQuarantine(QuarantineType.Nothing, point, 3000);

			body = Star.NewStar(world.stars, point, Create.RandLargeStarMass());
			float distToNextPlanet = body.radius + 40;

			for (int i = 0; i < 5; i++)
			{
				// must be a large planet with no life
				if (i == 0 || i == 3)
					Create.CustomMassValue = 70;
				else
					Create.CustomMassValue = 85;

				Planet planet = world.God.Create.createCustomPlanet(body, ref distToNextPlanet, Create.CustomMass, Create.EmptyLife, 0);
				
				// react to destruction of the planet
				api.MonitorDestruction(0, new MissionAPI.MonitorEvent(AnythingDestroyed), planet);

				// must stay in orbit with the star
				api.MonitorNotInOrbit(0, new MissionAPI.MonitorEvent(AnythingDestroyed), body, planet);

				// Unlike Pruning1, every planet is a mission object.
				api.AddMissionObject(planet);
			}

			api.AddMissionObject(body);
			api.AddSimpleIndicator(body, Color.White, 0.7f);

			// react to destruction of the star
			api.MonitorDestruction(0, new MissionAPI.MonitorEvent(AnythingDestroyed), body);
		}

		/// <summary>
		/// Handles destruction of the star or any planet, and any planet leaving orbit.
		/// </summary>
		private void AnythingDestroyed(int eventID)
		{
			api.EndMission(false);
			api.AddTimedMessageToQueue(0, 0, Strung.Get("mission_pruning2_fail2"), 8);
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
					break;

				case MissionFailReason.PlayerDestroyed:
					api.EndMission(false, true);
					api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_pruning2_fail"), 8);
					break;
			}
		}

		// clean up
		public override void Reset()
		{
			api.ClearAllMonitors();
			api.ClearAllSimpleIndicators();
			api.ClearAllMissionObjects();
			api.ClearAllQuarantine();

			body = null;
		}
	}
}
