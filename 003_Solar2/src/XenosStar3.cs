/*
 * Runs the third Xenos mission, which has four fleet waves instead of three. Begin sets wave to -1
 * and calls AllShipsDead. Each destroyed fleet calls it back, raising wave and spawning waves 0 to
 * 3. Wave 3 passes larger values, 600 and 500, in place of the 500 and 400 used by the earlier
 * waves. The call that reaches wave 4 ends the mission in success. MissionFail ends the mission on
 * abort, manual respawn, destruction, or control of a body of the wrong type.
 */
using Power;
using Solar2;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public class XenosStar3 : Mission
    {
        /// <summary>
        /// Runs from -1 before the first spawn through 0 to 3 for the fleets, and 4 means success.
        /// </summary>
        int wave;

        public XenosStar3(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_xenosStar3", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            base.api.ClearAllMessages();
            base.api.AddStaticMessageToQueue(0, 7, Strung.Get("mission_xenosstar3_message1"));
            // -1 so the first increment in AllShipsDead gives wave 0.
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
                        // Only a change to a controlled body of the wrong type fails the mission;
                        // a null control does not.
                        if (world.Player.Control != null && !PlayerIsRequiredType())
                        {
                            base.api.EndMission(false);
                        }
                        break;
                    }
                case MissionFailReason.PlayerDestroyed:
                    {
                        base.api.EndMission(false, true);
                        base.api.AddTimedMessageToQueue(0, 4, Strung.Get("mission_xenosstar3_fail"), 8, null);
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
                        // The spawn point lies beyond the screen, in a random direction from the
                        // player's safe position.
                        Vector2 spawnPoint = world.Camera.BeyondScreen(base.api.SafePlayerPosition(), Funk.RandAngle(), 500);
                        // Giving AllShipsDead as the callback makes this fleet's destruction start
                        // wave 1.
                        base.api.SpawnXenosFleet(10, AllShipsDead, 10, 10, 10, spawnPoint, 400);
                    }
                    break;
                case 1:
                    {
                        Vector2 spawnPoint = world.Camera.BeyondScreen(base.api.SafePlayerPosition(), Funk.RandAngle(), 500);
                        base.api.SpawnXenosFleet(12, AllShipsDead, 18, 10, 10, spawnPoint, 400);
                    }
                    break;
                case 2:
                    {
                        Vector2 spawnPoint = world.Camera.BeyondScreen(base.api.SafePlayerPosition(), Funk.RandAngle(), 500);
                        base.api.SpawnXenosFleet(12, AllShipsDead, 22, 12, 12, spawnPoint, 400);
                    }
                    break;
                case 3:
                    {
                        // This last wave is the only one passing 600 to BeyondScreen, and it gives
                        // the fleet 500 where earlier waves give 400.
                        Vector2 spawnPoint = world.Camera.BeyondScreen(base.api.SafePlayerPosition(), Funk.RandAngle(), 600);
                        base.api.SpawnXenosFleet(10, AllShipsDead, 20, 20, 20, spawnPoint, 500);
                    }
                    break;
                default:
                    {
                        // Reached at wave 4, once the fourth fleet is destroyed.
                        base.api.EndMission(true);
                        base.api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_xenosstar3_success"), 8, null);
                    }
                    break;
            }
        }
    }
}
