/*
 * Runs three escalating defence missions. Each one spawns a hostile Xenos fleet just off screen
 * and ends in success once every ship in it is destroyed. Begin queues an intro message and spawns
 * the fleet, handing it AllShipsDead as the completion callback. MissionFail maps the base class's
 * failure reasons to a failed end, and Reset clears every message, monitor, mission object,
 * indicator and the fleet. The three classes differ only in their mission key, message keys and
 * the numeric arguments given to the fleet and the message queue.
 */
using Power;
using Microsoft.Xna.Framework;

namespace Solar2
{
    /// <summary>
    /// First of the three missions; the key "m_xenosPlanet1" passed to the base constructor
    /// identifies it, and the same string prefixes its message keys.
    /// </summary>
    public class XenosPlanet1 : Mission
    {
        public XenosPlanet1(World world, BodyType requiredPlayerBodyType, int missionIndicator,
string[] requiredMissions)
            : base(world, "m_xenosPlanet1", requiredPlayerBodyType, missionIndicator,
            requiredMissions)
        {
        }

        /// <summary>
        /// Clears leftover messages before queueing the intro, so the intro is not shown behind
        /// text from an earlier mission.
        /// </summary>
        public override void Begin()
        {
            api.ClearAllMessages();

            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_xenosplanet1_message1"), false, null);

            // Places the spawn point beyond the camera's view in a random direction from the
            // player's safe position, so the fleet arrives from off screen rather than appearing
            // in sight.
            Vector2 spawnPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 300);

            // AllShipsDead is registered here as the callback; it is the only path in this class
            // to a successful end.
            api.SpawnXenosFleet(6, AllShipsDead, 2, 2, 2, spawnPosition, 200);
        }

        /// <summary>
        /// Reasons without a case here are ignored and the mission keeps running.
        /// </summary>
        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                // A control change fails the mission only when the player again controls something
                // and that body is not the required type; a change to no control (Control is null)
                // is let through.
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                    {
                        api.EndMission(false);
                    }
                    break;
                // Ends the mission as failed with the extra flag set, then queues a timed failure
                // message after the end call.
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_xenosplanet1_fail"), 8, null);
                    break;
                // Abort and a manual respawn both fall through to a plain failed end with no
                // message.
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
            }
        }

        /// <summary>
        /// Also removes the fleet, so a restarted mission does not find ships left over from the
        /// last attempt.
        /// </summary>
        public override void Reset()
        {
            api.ClearAllMessages();
            api.ClearAllMonitors();
            api.ClearAllMissionObjects();
            api.ClearAllSimpleIndicators();
            api.ClearXenosFleet();
        }

        /// <summary>
        /// Invoked by the fleet once its ships are all dead; the event ID is not used.
        /// </summary>
        private void AllShipsDead(int eventID)
        {
            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 9, Strung.Get("mission_xenosplanet1_success"), 8, null);
        }
    }

    /// <summary>
    /// Same flow as XenosPlanet1, with its own mission key, message keys and larger fleet
    /// arguments.
    /// </summary>
    public class XenosPlanet2 : Mission
    {
        public XenosPlanet2(World world, BodyType requiredPlayerBodyType, int missionIndicator,
string[] requiredMissions)
            : base(world, "m_xenosPlanet2", requiredPlayerBodyType, missionIndicator,
            requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();

            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_xenosplanet2_message1"), false, null);

            Vector2 spawnPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 300);

            api.SpawnXenosFleet(8, AllShipsDead, 3, 3, 3, spawnPosition, 200);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                    {
                        api.EndMission(false);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_xenosplanet2_fail"), 8, null);
                    break;
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
            }
        }

        public override void Reset()
        {
            api.ClearAllMessages();
            api.ClearAllMonitors();
            api.ClearAllMissionObjects();
            api.ClearAllSimpleIndicators();
            api.ClearXenosFleet();
        }

        private void AllShipsDead(int eventID)
        {
            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 9, Strung.Get("mission_xenosplanet2_success"), 8, null);
        }
    }

    /// <summary>
    /// Same flow again, with the largest fleet arguments; its failure and success messages also use
    /// different numeric queue arguments from the other two missions.
    /// </summary>
    public class XenosPlanet3 : Mission
    {
        public XenosPlanet3(World world, BodyType requiredPlayerBodyType, int missionIndicator,
string[] requiredMissions)
            : base(world, "m_xenosPlanet3", requiredPlayerBodyType, missionIndicator,
            requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();

            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_xenosplanet3_message1"), false, null);

            Vector2 spawnPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 300);

            api.SpawnXenosFleet(10, AllShipsDead, 4, 3, 4, spawnPosition, 200);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                    {
                        api.EndMission(false);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 7, Strung.Get("mission_xenosplanet3_fail"), 8, null);
                    break;
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
            }
        }

        public override void Reset()
        {
            api.ClearAllMessages();
            api.ClearAllMonitors();
            api.ClearAllMissionObjects();
            api.ClearAllSimpleIndicators();
            api.ClearXenosFleet();
        }

        private void AllShipsDead(int eventID)
        {
            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_xenosplanet3_success"), 8, null);
        }
    }
}
