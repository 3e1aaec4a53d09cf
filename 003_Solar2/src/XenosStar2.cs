/*
 * Runs the second Xenos mission with the same chain as the first. Begin sets wave to -1 and calls
 * AllShipsDead itself. Each fleet's destruction calls AllShipsDead again, raising wave and
 * spawning a fleet for waves 0, 1 and 2. The call that reaches wave 3 ends the mission in success.
 * Failure handling matches the first mission: abort, manual respawn and destruction end it, and so
 * does a control change only when a body of the wrong type is controlled.
 */
using Power;
using Solar2;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public class XenosStar2 : Mission
    {
        /// <summary>
        /// Wave counter: -1 before spawning, 0 to 2 for the fleets, 3 or more for completion.
        /// </summary>
        int wave;

        public XenosStar2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_xenosStar2", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            base.api.ClearAllMessages();
            base.api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_xenosstar2_message1"));
            // Set below zero so the increment in the first AllShipsDead call lands on wave 0.
            wave = -1;
            AllShipsDead(0);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    {
                        base.api.EndMission(false);
                        break;
                    }
                case MissionFailReason.PlayerControlChange:
                    {
                        // Having no controlled body at all does not count as failure here.
                        if (world.Player.Control != null && !PlayerIsRequiredType())
                        {
                            base.api.EndMission(false);
                        }
                        break;
                    }
                case MissionFailReason.PlayerDestroyed:
                    {
                        base.api.EndMission(false, true);
                        // The failure message is queued after the mission ends.
                        base.api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_xenosstar2_fail"), 8, null);
                        break;
                    }
            }
        }

        public override void Reset()
        {
            base.api.ClearAllMessages();
            base.api.ClearAllMonitors();
            base.api.ClearAllMissionObjects();
            base.api.ClearAllSimpleIndicators();
            base.api.ClearXenosFleet();
            wave = 0;
        }

        void AllShipsDead(int eventID)
        {
            wave++;

            switch (wave)
            {
                case 0:
                    {
                        // A random angle puts each wave beyond the screen from the player's safe
                        // position, in a new direction.
                        Vector2 spawnPoint = world.Camera.BeyondScreen(base.api.SafePlayerPosition(), Funk.RandAngle(), 500);
                        // The fleet calls AllShipsDead back when it is destroyed, which moves on
                        // to wave 1.
                        base.api.SpawnXenosFleet(6, AllShipsDead, 12, 8, 0, spawnPoint, 400);
                    }
                    break;
                case 1:
                    {
                        Vector2 spawnPoint = world.Camera.BeyondScreen(base.api.SafePlayerPosition(), Funk.RandAngle(), 500);
                        base.api.SpawnXenosFleet(6, AllShipsDead, 6, 14, 8, spawnPoint, 400);
                    }
                    break;
                case 2:
                    {
                        Vector2 spawnPoint = world.Camera.BeyondScreen(base.api.SafePlayerPosition(), Funk.RandAngle(), 500);
                        base.api.SpawnXenosFleet(8, AllShipsDead, 0, 20, 0, spawnPoint, 400);
                    }
                    break;
                default:
                    {
                        // The default branch covers wave 3, reached once the third fleet is gone.
                        base.api.EndMission(true);
                        base.api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_xenosstar2_success"), 8, null);
                    }
                    break;
            }
        }
    }
}
