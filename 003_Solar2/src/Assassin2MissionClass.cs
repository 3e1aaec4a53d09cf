/*
 * Runs a single-target hunt like the first assassin mission, but the target is a Heavy ship and a
 * wider 300-unit radius is cleared around its spawn point. That point comes from
 * Camera.BeyondScreen, using the camera centre, a random angle and 500. The target is indicated,
 * registered as a mission object and watched so that its destruction calls MissionSuccessful.
 * MissionFail records a player death in hasDied, which withholds achievement credit without ending
 * the mission. Reset clears monitors and registrations.
 */
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public class AssassinMission2 : Mission
    {
        Ship targetShip;
        /// <summary>
        /// True once the player is destroyed in this run. The kill still counts as success, but it
        /// no longer counts toward the achievement.
        /// </summary>
        bool hasDied;


        public AssassinMission2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_assassin2", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 4, Power.Strung.Get("mission_assassin2_message1"), false, null);

            Vector2 position = world.Camera.BeyondScreen(world.Camera.CameraCenter(), Power.Funk.RandAngle(), 500);

            // Despawns within 300 units so the Heavy has room at the spawn point.
            world.DespawnAllAroundPoint(position, 300);

            targetShip = Heavy.NewHeavy(world.heavys, position);

            api.AddSimpleIndicator(targetShip, Color.White, 0.6f);

            api.AddMissionObject(targetShip);
            // Destruction of targetShip under event id 0 is the only route to success.
            api.MonitorDestruction(0, MissionSuccessful, targetShip);

            hasDied = false;
        }

        public void MissionSuccessful(int eventID)
        {
            if (!hasDied)
            {
                // Credit requires both no death this run and WasDefaultGodMode being true.
                if (api.WasDefaultGodMode())
                {
                    world.WorldObjectives.MissionCompletedForAchieve(Identifier);
                }
            }

            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 2, Power.Strung.Get("mission_assassin2_success"), 8, null);
        }

        /// <summary>
        /// Abort and ManualRespawn end the mission as failed. A control change fails it only when a
        /// body is controlled and PlayerIsRequiredType is false. Player death keeps the mission
        /// going with a new message. Any other reason does nothing.
        /// </summary>
        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
                default:
                    break;
                case MissionFailReason.PlayerControlChange:
                    {
                        // Skipping a null Control avoids failing during a gap with no controlled
                        // body.
                        if (world.Player.Control != null && !PlayerIsRequiredType())
                        {
                            api.EndMission(false);
                        }
                        break;
                    }
                case MissionFailReason.PlayerDestroyed:
                    {
                        // The mission is not ended here. Only hasDied changes, so a later kill
                        // still ends it as a success.
                        hasDied = true;
                        api.ClearAllMessages();
                        api.AddStaticMessageToQueue(0, 3, Power.Strung.Get("mission_assassin2_dead"), false, null);
                    }
                    break;
            }
        }


        public override void Reset()
        {
            // Monitors are cleared first so the old target cannot trigger MissionSuccessful after
            // it is unregistered.
            api.ClearAllMonitors();
            api.RemoveMissionObject(targetShip);
            api.RemoveSimpleIndicator(targetShip);
            targetShip = null;
            hasDied = false;
        }
    }
}
