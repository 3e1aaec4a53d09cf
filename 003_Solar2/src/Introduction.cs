/*
 * Runs the opening tutorial as a side mission. Whenever no message is showing, UpdateSideMission
 * begins the mission, and Begin clears old messages, mission objects and monitors before queuing
 * the intro texts. The second text opens the left interface through ShowInterface, and the last
 * one calls WaitForAbsorb, which sets waitingForAbsorb and queues a static hint.
 * AbsorbAsteroidCompleted acts only while that flag is set: it clears the flag and calls
 * ShowArrows. ShowArrows ends the mission as successful and queues either the demo texts or the
 * full-version closing texts.
 */
namespace Solar2 {
	public class Introduction : SideMission {
		private bool waitingForAbsorb;

		public Introduction(World world, BodyType requiredPlayerBodyType, string[] requiredMissions) : base(world, "m_introduction", requiredPlayerBodyType, requiredMissions) { }

		public override void UpdateSideMission(float elapsed) {
			if(!api.HasActiveMessage()) {
				api.BeginMission(this);
			}
		}

		public override void Begin() {
			waitingForAbsorb = false;
			api.ClearAllMessages();
			api.ClearAllMissionObjects();
			api.ClearAllMonitors();
			api.AddInputMessageToQueue(0, 1, Power.Strung.Get("mission_intro_message1"), true, null);
			// Main.XboxControls picks the text key ending in x for controller players.
			api.AddInputMessageToQueue(0, 4, Power.Strung.Get(Main.XboxControls ? "mission_intro_message2x" : "mission_intro_message2"), true, ShowInterface);
			api.AddInputMessageToQueue(0, 2, Power.Strung.Get(Main.XboxControls ? "mission_intro_message4x" : "mission_intro_message4"), true, null);
			api.AddInputMessageToQueue(0, 2, Power.Strung.Get(Main.XboxControls ? "mission_intro_message5x" : "mission_intro_message5"), false, WaitForAbsorb);
		}

		private void WaitForAbsorb(int eventID) {
			waitingForAbsorb = true;
			api.AddStaticMessageToQueue(0, 1, Power.Strung.Get("mission_intro_message3"), true, null);
		}

		public void AbsorbAsteroidCompleted(int eventID) {
			// An absorb reported before the last intro message has called WaitForAbsorb is
			// ignored. Clearing the flag also keeps a second absorb from ending the mission again.
			if(!waitingForAbsorb) { return; }

			waitingForAbsorb = false;
			ShowArrows(0);
		}

		private void ShowInterface(int msgID) {
			if(!world.LeftInterface.InterfaceVisible) {
				world.LeftInterface.Toggle();
			}
		}

		private void ShowArrows(int msgID) {
			if(!world.LeftInterface.InterfaceVisible) {
				world.LeftInterface.Toggle();
			}

			api.EndMission(true);

			bool demo = !Main.IsFullVersion;
			if(demo) {
				api.AddInputMessageToQueue(0, 6, Power.Strung.Get("mission_intro_demo1"), true, null);
				api.AddInputMessageToQueue(0, 6, Power.Strung.Get("mission_intro_demo2"), true, null);
			} else {
				api.AddInputMessageToQueue(0, 1, Power.Strung.Get("mission_intro_message6"), true, null);
				api.AddInputMessageToQueue(0, 3, Power.Strung.Get(Main.XboxControls ? "mission_intro_message7x" : "mission_intro_message7"), true, null);
				api.AddInputMessageToQueue(0, 2, Power.Strung.Get("mission_intro_message8"), true, null);
			}
		}

		public override void MissionFail(MissionFailReason reason) {
			switch(reason) {
				case MissionFailReason.PlayerControlChange:
					// A control change ends the mission only when the player still controls a body
					// and that body is not the required type; a null Control leaves the mission
					// running.
					if(world.Player.Control != null && !PlayerIsRequiredType()) {
						api.EndMission(true);
					}
					break;
				case MissionFailReason.PlayerDestroyed:
					api.EndMission(true);
					break;
			}
		}
	}
}
