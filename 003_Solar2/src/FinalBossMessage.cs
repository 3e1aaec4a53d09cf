/*
 * Side mission that begins once no message is showing and the player controls a body, then queues
 * three input messages. After the third, WhichBody calls FinalSuccessMessage directly for a star
 * or multistar player. Otherwise it first queues a fourth message that leads to it. Aborting ends
 * the mission counted as a success.
 */
namespace Solar2
{
    public class FinalBossMessage : SideMission
    {
		public FinalBossMessage(World world, BodyType requiredPlayerBodyType, string[] requiredMissions) :
			base(world, "m_finalBossMessage", requiredPlayerBodyType, requiredMissions)
		{ }

		public override void UpdateSideMission(float elapsed)
		{
			if (!this.api.HasActiveMessage() && (this.world.Player.Control != null))
			{
				this.api.BeginMission(this);
			}
		}

		public override void Begin()
		{
			this.api.ClearAllMessages();
			this.api.AddInputMessageToQueue(0, 2, Power.Strung.Get("mission_finalbossmessage_message1"), true, null);
			this.api.AddInputMessageToQueue(0, 1, Power.Strung.Get("mission_finalbossmessage_message2"), true, null);
			this.api.AddInputMessageToQueue(0, 8, Power.Strung.Get("mission_finalbossmessage_message3"), true, this.WhichBody);
		}

		private void WhichBody(int eventID)
		{
			if (this.world.Player.isType(BodyType.Star) || this.world.Player.isType(BodyType.MultiStar))
			{
				this.FinalSuccessMessage(0);
			}
			else
			{
				this.api.AddInputMessageToQueue(0, 2, Power.Strung.Get("mission_finalbossmessage_message4"), false, this.FinalSuccessMessage);
			}
		}

		public override void MissionFail(MissionFailReason reason)
		{
			if (reason == MissionFailReason.Abort)
			{
				this.api.EndMission(true);
			}
		}
	}
}
