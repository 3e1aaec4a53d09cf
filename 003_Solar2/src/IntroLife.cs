/*
 * Intro side mission that starts once no message is showing and the player controls a planet with
 * life. It then queues two input messages and ends if the player is destroyed or switches to a
 * body of the wrong required type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
	public class IntroLife : SideMission
	{
		public IntroLife(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
			: base(world, "m_introLife", requiredPlayerBodyType, requiredMissions)
		{ }

		public override void UpdateSideMission(float elapsed)
		{
			// The cast to Planet is guarded by the isType check before it, which short-circuits
			// when the player is not a planet.
			if(!api.HasActiveMessage() && world.Player.isType(BodyType.Planet) && ((Planet)world.Player.Control).life.isLife)
				api.BeginMission(this);
		}

		public override void Begin()
		{
			api.ClearAllMessages();
			api.AddInputMessageToQueue(0, 3, Strung.Get("mission_introlife_message1"), true, null);
			api.AddInputMessageToQueue(0, 4, Strung.Get("mission_introlife_message2"), true, FinalSuccessMessage);
		}

		public override void MissionFail(MissionFailReason reason)
		{
			switch (reason)
			{
				case MissionFailReason.PlayerControlChange:
					if (world.Player.Control != null && !PlayerIsRequiredType())
						api.EndMission(true);
					break;
				case MissionFailReason.PlayerDestroyed:
					api.EndMission(true);
					break;
			}
		}
	}
}
