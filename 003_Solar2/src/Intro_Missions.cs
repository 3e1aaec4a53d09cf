/*
 * Runs the opening tutorial side mission. It begins as soon as no message is on screen, shows two
 * queued messages, and finishes through FinalSuccessMessage after the second.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
	public class IntroPlanet : SideMission
	{
		public IntroPlanet(World world, BodyType requiredPlayerBodyType, string[] requiredMissions) :
			base(world, Mis.introPlanet, requiredPlayerBodyType, requiredMissions)
		{
		}

		public override void UpdateSideMission(float elapsed)
		{
			if (!api.HasActiveMessage())
			{
				api.BeginMission(this);
			}
		}

		public override void Begin()
		{
			api.ClearAllMessages();
			api.ClearAllMissionObjects();
			api.ClearAllMonitors();

			// The second message uses different text when Xbox controls are active.
			string message2 = Strung.Get(Main.XboxControls ? "mission_introplanet_message2x" : "mission_introplanet_message2");

			api.AddInputMessageToQueue(0, (int)MenuSheet.entity_happy, Strung.Get("mission_introplanet_message1"), true, null);
			api.AddInputMessageToQueue(0, (int)MenuSheet.entity_normal, message2, true, FinalSuccessMessage);
		}

		public override void MissionFail(MissionFailReason reason)
		{
			// Only two failure reasons end the mission: a change to a body of the wrong type while
			// the player still controls one, or a failed dependency. Any other reason is ignored.
			if (reason == MissionFailReason.PlayerControlChange)
			{
				if (world.Player.Control != null)
				{
					if (!PlayerIsRequiredType())
					{
						api.EndMission(true);
					}
				}
			}
			else if (reason == MissionFailReason.MissionDependency)
			{
				api.EndMission(true);
			}
		}
	}
}
