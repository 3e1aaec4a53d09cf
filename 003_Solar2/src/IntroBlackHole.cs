/*
 * Intro side mission that starts as soon as no message is showing and queues a single input
 * message carrying FinalSuccessMessage. It ends if the player is destroyed, or if they change
 * control to a body that is not a black hole.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
	public class IntroBlackHole : SideMission
	{
		public IntroBlackHole(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
			: base(world, "m_introBlackHole", requiredPlayerBodyType, requiredMissions)
		{ }

        public override void UpdateSideMission(float elapsed)
        {
            // Polled every update; the mission waits for the message queue to go idle so it does
            // not start over another message.
            if( !api.HasActiveMessage())
            api.BeginMission(this);
        }

        public override void Begin()
        {
			api.ClearAllMessages();
            api.ClearAllMissionObjects();
            api.ClearAllMonitors();
			api.AddInputMessageToQueue(0, 1, Strung.Get("mission_introblackhole_message1"), true, FinalSuccessMessage);
        }

		public override void MissionFail(MissionFailReason reason)
		{
			switch (reason)
			{
				case MissionFailReason.PlayerControlChange:
					// A null control is ignored, so only switching to a real non-black-hole body
					// ends the mission.
					if (world.Player.Control != null && !world.Player.isType(BodyType.BlackHole))
						api.EndMission(true);
					break;
				case MissionFailReason.PlayerDestroyed:
					api.EndMission(true);
					break;
			}
		}
	}
}
