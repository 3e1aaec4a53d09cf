/*
 * A side mission that starts itself once the player has become a multi-star or has at least five
 * moons in orbit. It shows two input messages and ends as a success when the second one is
 * finished. A control change to a body of the wrong type, or a manual respawn, also ends it as a
 * success.
 */
using Power;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public class IntroSaved : SideMission
    {
        public IntroSaved(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, "m_introSaved", requiredPlayerBodyType, requiredMissions) { }
        public override void UpdateSideMission(float elapsed)
        {
            // The trigger is checked only while no message is active, so it does not start on top
            // of another message.
            if (!api.HasActiveMessage())
            {
                if (world.Player.isType(BodyType.MultiStar) || (world.Player.Control != null && world.Player.Control.moonOrbits.Count >= 5))
                {
                    api.BeginMission(this);
                }
            }
        }
        public override void  Begin()
        {
            api.AddInputMessageToQueue(0, 4, Strung.Get("mission_introsaved_message1"), true, null);
            // Only this second message has a callback; when the player finishes it,
            // MessageFinished ends the mission.
            api.AddInputMessageToQueue(0, 1, Strung.Get("mission_introsaved_message2"), true, MessageFinished);
        }
        public override void MissionFail(MissionFailReason reason)
        {
            if (reason == MissionFailReason.PlayerControlChange)
            {
                if (world.Player.Control != null && !PlayerIsRequiredType())
                    api.EndMission(true);
            }
            else if (reason == MissionFailReason.ManualRespawn)
                 api.EndMission(true);
        }
        private void MessageFinished(int eventID)
        {
            api.EndMission(true);
        }
    }
}
