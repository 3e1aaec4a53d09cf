/*
 * Side mission for a three-message star tutorial. Update starts it as soon as no message is
 * active. Begin then clears messages, mission objects and monitors, and queues the three messages,
 * choosing the x-suffixed string keys when Main.XboxControls is set.
 */
using Power;

namespace Solar2
{
    public class IntroStar : SideMission
    {
        public IntroStar(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, "m_introStar", requiredPlayerBodyType, requiredMissions)
        {
        }

        /// <summary>
        /// Polled each frame; it calls BeginMission whenever HasActiveMessage returns false.
        /// </summary>
        public override void UpdateSideMission(float elapsed)
        {
            // Whenever our advice runs out, start the mission for the player
            if (!api.HasActiveMessage())
                api.BeginMission(this);
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.ClearAllMissionObjects();
            api.ClearAllMonitors();

            string message1 = Strung.Get(Main.XboxControls ? "mission_introstar_message1x" : "mission_introstar_message1");
            string message2 = Strung.Get(Main.XboxControls ? "mission_introstar_message2x" : "mission_introstar_message2");
            string message3 = Strung.Get(Main.XboxControls ? "mission_introstar_message3x" : "mission_introstar_message3");

            api.AddInputMessageToQueue(0, 2, message1, true);
            api.AddInputMessageToQueue(0, 1, message2, true);
            // Only the third message carries FinalSuccessMessage as its callback.
            api.AddInputMessageToQueue(0, 4, message3, true, FinalSuccessMessage);
        }

        /// <summary>
        /// Both handled reasons end the mission with true. A control change counts only when a body
        /// is controlled and it is not the required type; other reasons are ignored.
        /// </summary>
        public override void MissionFail(MissionFailReason reason)
        {
            if (reason == MissionFailReason.PlayerControlChange)
            {
                if (world.Player.Control != null && !PlayerIsRequiredType())
                    api.EndMission(true);
            }
            else if (reason == MissionFailReason.Abort)
                api.EndMission(true);
        }
    }
}
