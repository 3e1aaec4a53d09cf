/*
 * Runs a short mission: it clears pending messages and queues one input message whose callback is
 * the inherited FinalSuccessMessage, then treats the fail reasons below as a successful end.
 */
using Power;
using Microsoft.Xna.Framework;
namespace Solar2
{
    public class IntroRespawn : Mission
    {
        public IntroRespawn(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, "m_introRespawn", requiredPlayerBodyType, -1, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, (int)MenuSheet.entity_happy, Strung.Get("mission_introrespawn_message1"), true, FinalSuccessMessage);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            // Destruction, manual respawn and abort all end the mission with true; any other fail
            // reason leaves it running.
            if (reason == MissionFailReason.PlayerDestroyed || reason == MissionFailReason.ManualRespawn)
            {
                api.EndMission(true);
            }
            else if (reason == MissionFailReason.Abort)
            {
                api.EndMission(true);
            }
        }
    }
}
