/*
 * Runs a single-target hunt like the other assassin missions, with a Striker as the target and 300
 * units cleared around its spawn point. That point comes from Camera.BeyondScreen, using the
 * camera centre, a random angle and 500. The destruction monitor calls ShipDestroyed, which always
 * ends the mission as a success and grants achievement credit only if the player never died in the
 * run. MissionFail ends the mission on abort, manual respawn or a wrong-type body, and only
 * records deaths. Reset clears monitors and registrations.
 */
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public class AssassinMission3 : Mission
    {
        Ship targetShip;
        /// <summary>
        /// Marks a player death in this run. It affects only achievement credit, not the mission's
        /// outcome.
        /// </summary>
        bool hasDied;


        public AssassinMission3(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_assassin3", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 4, Power.Strung.Get("mission_assassin3_message1"), false, null);

            Vector2 position = world.Camera.BeyondScreen(world.Camera.CameraCenter(), Power.Funk.RandAngle(), 500);

            // Despawns within 300 units before the Striker is created at that point.
            world.DespawnAllAroundPoint(position, 300);

            targetShip = Striker.NewStriker(world.strikers, position);

            api.AddSimpleIndicator(targetShip, Color.White, 0.6f);

            api.AddMissionObject(targetShip);
            // Event id 0. ShipDestroyed is the completion handler here.
            api.MonitorDestruction(0, ShipDestroyed, targetShip);

            hasDied = false;
        }

        public void ShipDestroyed(int eventID)
        {
            // A death-free run plus WasDefaultGodMode returning true is needed for the achievement
            // call.
            if (!hasDied)
            {
                if (api.WasDefaultGodMode())
                {
                    world.WorldObjectives.MissionCompletedForAchieve(Identifier);
                }
            }
            
            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 1, Power.Strung.Get("mission_assassin3_success"), 8, null);
        }

        /// <summary>
        /// Abort and ManualRespawn fail at once. A control change fails only for a wrong body type.
        /// Death just sets hasDied and shows the death message. Other reasons are ignored.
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
                        // A null Control is not treated as a wrong type, so it never fails the
                        // mission on its own.
                        if (world.Player.Control != null && !PlayerIsRequiredType())
                        {
                            api.EndMission(false);
                        }
                        break;
                    }
                case MissionFailReason.PlayerDestroyed:
                    {
                        hasDied = true;
                        api.ClearAllMessages();
                        api.AddStaticMessageToQueue(0, 3, Power.Strung.Get("mission_assassin3_dead"), false, null);
                    }
                    break;
            }
        }


        public override void Reset()
        {
            // Clears every monitor and unregisters the target, then zeroes both fields so the next
            // Begin starts clean.
            api.ClearAllMonitors();
            api.RemoveMissionObject(targetShip);
            api.RemoveSimpleIndicator(targetShip);
            targetShip = null;
            hasDied = false;
        }
    }
}
