/*
 * A mission in which the player takes a shielded planet from a small guard star and carries it as
 * a moon to a marked point. Begin queues messages, and dismissing the first one spawns the guard
 * system. Monitors then drive the rest: pulling the planet out of the guard's orbit spawns a
 * hostile fleet and the destination, reaching the destination decides success or failure, and
 * destroying the planet fails the mission. Update watches whether the player still holds the
 * planet and swaps indicators and messages as it is gained or lost, while Reset clears monitors,
 * areas and fields so the mission can run again.
 */
using Microsoft.Xna.Framework;

namespace Solar2
{
    public class PlanetStealer1 : Mission
    {
        /// <summary>
        /// Distance beyond the screen at which the destination is placed, also used as the range of
        /// its distance indicator.
        /// </summary>
        const float moveDistance = 10000f;

        Body swipeCard;
        Body guard;
        Vector2 moveLocation;

        BoundingArea area;
        BoundingArea planetArea;

        /// <summary>
        /// Set once the destination exists; until then Update ignores the planet.
        /// </summary>
        bool moveLocationStarted;
        bool hasInOrbit;
        bool allXenosShipsKilled;

        public PlanetStealer1(World world, BodyType requiredPlayerBodyType, int missionIndicator,
            string[] requiredMissions)
            : base(world, "m_planetStealer1", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        #region Mission

        public override void Update(float elapsed)
        {
            // hasInOrbit records the last seen state, so pickup and loss each fire once per change
            // rather than every frame.
            if (moveLocationStarted && world.Player.Control != null)
            {
                if (!hasInOrbit && world.Player.Control.HasMoon(swipeCard))
                {
                    hasInOrbit = true;
                    SwipeCardPickedUp(0);
                }
                else if (hasInOrbit && !world.Player.Control.HasMoon(swipeCard))
                {
                    hasInOrbit = false;
                    SwipeCardLost(0);
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 4, Power.Strung.Get("mission_planetstealer1_msg1_1"),
                true, SpawnGuard);
            api.AddStaticMessageToQueue(0, 2, Power.Strung.Get("mission_planetstealer1_msg1_2"),
                false);
        }

        void SpawnGuard(int eventID)
        {
            // The guard appears 3000 units beyond the screen at a random angle, and the area
            // within 2000 units is cleared and quarantined first.
            Vector2 pos = world.Camera.BeyondScreen(api.SafePlayerPosition(), Power.Funk.RandAngle(), 3000f);
            world.DespawnAllAroundPoint(pos, 2000f);
            api.AddQuarantine(QuarantineType.Nothing, pos, 2000f);

            float orbitDist;
            guard = world.God.Create.createCustomStar(pos, 1, Create.RandSmallStarMass, out orbitDist);
            // CustomMassValue is read through Create.CustomMass, so it must be set before the
            // planet is created.
            Create.CustomMassValue = 70;
            swipeCard = world.God.Create.createCustomPlanet(guard, ref orbitDist,
                Create.CustomMass, Create.EmptyLife, 0);
            swipeCard.shield.StartShield(50f, 50f);
            api.AddMissionObject(guard);
            api.AddMissionObject(swipeCard);

            api.AddSimpleIndicator(swipeCard, Color.White, 0.6f);
            api.MonitorDestruction(0, SwipeCardDestroyed, swipeCard);
            // Destruction of the planet fails the mission, and its leaving the guard's orbit
            // starts the escape stage.
            api.MonitorNotInOrbit(0, SwipeCardRemovedFromGuard, guard, swipeCard);

            planetArea = world.BoundingAreas.AddBoundingArea(swipeCard, new Color(0, 255, 0), 50f);
            planetArea.LineWidth = 12f;
            planetArea.BetweenLines = 14f;
            planetArea.VerticalScale = 0.35f;
            planetArea.SecondRingBuffer = 4f;

            // Player ships ignore the guard system until the planet is taken out of it.
            api.SetPlayerShipsIgnoreSystem(guard);
        }

        void SwipeCardRemovedFromGuard(int eventID)
        {
            Vector2 direction = guard.position - api.SafePlayerPosition();
            Vector2 pos = world.Camera.BeyondScreen(api.SafePlayerPosition(), Power.Funk.VectorToAngle(direction), 1000f);
            // The fleet's destruction callback only counts toward the objective in default god
            // mode.
            api.SpawnXenosFleet(10, XenosFleetDestroyed, 50, 20, 20);
            moveLocation = world.Camera.BeyondScreen(api.SafePlayerPosition(), Power.Funk.RandAngle(), moveDistance);
            moveLocationStarted = true;
            // Coming within 300 units of the destination calls LocationReached whether or not the
            // planet is still held; that check happens there.
            api.MonitorPositionDistance(0, LocationReached, moveLocation, 300f);
            area = world.BoundingAreas.AddBoundingArea(moveLocation, Color.White, 300f);

            api.ClearPlayerShipsIgnore();
        }

        void SwipeCardPickedUp(int eventID)
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 7, Power.Strung.Get("mission_planetstealer1_msg2_1"),
                false);
            api.RemoveSimpleIndicator(swipeCard);
            api.AddSimpleDistanceIndicator(moveLocation, Color.White, 0.7f, moveDistance);
        }

        void LocationReached(int eventID)
        {
            // Success requires the planet to still exist and still be the player's moon on
            // arrival; otherwise the mission ends as a failure.
            if (swipeCard.isActive && world.Player.Control.HasMoon(swipeCard))
            {
                // The objective additionally needs the whole fleet destroyed and default god mode.
                if (allXenosShipsKilled && api.WasDefaultGodMode())
                    world.WorldObjectives.TryTripObjective("o_iGotThis");

                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 1, Power.Strung.Get("mission_planetstealer1_success"),
                    8f);
            }
            else
            {
                api.EndMission(false);
                api.AddTimedMessageToQueue(0, 3, Power.Strung.Get("mission_planetstealer1_fail_lostcom"),
                    8f);
            }
        }

        void SwipeCardLost(int eventID)
        {
            // Points the player back at the planet instead of the destination.
            api.RemoveSimpleIndicator(moveLocation);
            api.AddSimpleIndicator(swipeCard, Color.White, 0.6f);

            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 5, Power.Strung.Get("mission_planetstealer1_fail_lost"),
                false);
        }

        void XenosFleetDestroyed(int eventID)
        {
            if (api.WasDefaultGodMode())
            {
                allXenosShipsKilled = true;
                api.ClearAllMessages();
                api.AddStaticMessageToQueue(0, 1, Power.Strung.Get("mission_planetstealer1_msg3_1"),
                    false);
            }
        }

        void SwipeCardDestroyed(int eventID)
        {
            api.EndMission(false);
            api.AddTimedMessageToQueue(0, 5, Power.Strung.Get("mission_planetstealer1_fail_swipe"),
                8f);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.Abort:
                    api.EndMission(false);
                    break;

                case MissionFailReason.PlayerControlChange:
                    // A control change ends the mission only when the new body is of the wrong
                    // type; a null control leaves it running.
                    if (world.Player.Control != null && !PlayerIsRequiredType()) api.EndMission(false);
                    break;

                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 2, Power.Strung.Get("mission_planetstealer1_fail_dead"),
                        8f);
                    break;

                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
            }
        }

        public override void Reset()
        {
            // Returns all fields to their starting values; moveLocation is left as it is and
            // replaced when the escape stage starts again.
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllBoundingAreas();
            api.ClearXenosFleet();
            swipeCard = null;
            guard = null;
            allXenosShipsKilled = false;
            if (area != null)
            {
                area.Remove();
                area = null;
            }
            if (planetArea != null)
            {
                planetArea.Remove();
                planetArea = null;
            }
            hasInOrbit = false;
            moveLocationStarted = false;
            api.ClearPlayerShipsIgnore();
        }

        public override void OrbitInitiatedEvent(Body parent, Body moon)
        {
        }

        public override void OrbitTerminatedEvent(Body parent, Body moon)
        {
        }

        #endregion
    }
}
