/*
 * Runs a distance mission: after the player confirms the first message, a target point is placed
 * far away and the player must reach it without their body touching any other body. Update shows
 * progress as a percentage in a popup and, for a planet with evolved life, keeps holding off
 * asteroid attacks. The position monitor calls MadeItToPosition on arrival for success, while
 * BodyCollisionEvent only raises planetHit and Update ends the mission on the next frame. Reset
 * removes the marker area and popup and clears the flags.
 */
using System;

using Microsoft.Xna.Framework;

using Power;

namespace Solar2
{
	public class UntouchablePlanet : Mission
	{
		/// <summary>
		/// Distance the player must cover; the target sits 300 further out, which is the arrival
		/// radius.
		/// </summary>
		private const float distance = 41500f;

		bool missionBegun;
		bool planetHit;

		Vector2 gamePosition = Vector2.Zero;
		BoundingArea area;
		RightPopup popup;


		public UntouchablePlanet(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) : base(world, "m_untouchablePlanet", requiredPlayerBodyType, missionIndicator, requiredMissions) 
		{}


		public override void Update(float elapsed)
		{
			if (missionBegun)
			{
				float distanceToPoint = Vector2.Distance(gamePosition, world.Player.Control.position);
				// Example: 41800 away gives 100 - 100 = 0%, 21050 away gives 50%, and 300 away
				// gives 100%; the result is clamped to 0 to 100.
				int percentage = 100 - (int)Math.Round((distanceToPoint - 300) / distance * 100f);
				if (percentage < 0) percentage = 0;
				if (percentage > 100) percentage = 100;

				popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
				popup.UnderBox.TextBuilder.ConcatFormat("{0}%", percentage);
				if (world.Player.Control.bodyType == BodyType.Planet)
				{
					Planet pla = (Planet)world.Player.Control;
					// Held at 10 every frame, so an evolved-life planet gets no asteroid attacks
					// during the mission.
					if (pla.life.HasEvolvedLife) pla.life.asteroidAttackCooldown = 10;
				}
			}

			// Set only by BodyCollisionEvent once the mission has begun, and acted on here so the
			// failure happens during Update.
			if (planetHit)
			{
				api.EndMission(false);
				api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_untouchableplanet_fail"), 8f);
			}
		}

		public override void Begin()
		{
			api.ClearAllMessages();

			api.AddInputMessageToQueue(0, 1, Strung.Get("mission_untouchableplanet_message1"), true, SpawnPosition);
			api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_untouchableplanet_message2"));
		}

		/// <summary>
		/// Called when the player confirms the first message; nothing is tracked until then.
		/// </summary>
		private void SpawnPosition(int msgID)
		{
			missionBegun = true;

			// The angle lies within 45 degrees of one direction, and a coin flip may turn it half
			// a circle, so the target is left or right of the player.
			float angle = Funk.RandFloat(-MathHelper.PiOver4, MathHelper.PiOver4);
			angle = Funk.Coin() ? angle : angle + MathHelper.Pi;
			gamePosition = api.SafePlayerPosition() + Funk.Polar(angle, distance + 300f);
			// Arrival is reaching within 300 of the target, which matches the shown bounding area.
			api.MonitorPositionDistance(0, MadeItToPosition, gamePosition, 300f);

			api.AddSimpleDistanceIndicator(gamePosition, Color.White, 0.8f, distance);
			area = world.BoundingAreas.AddBoundingArea(gamePosition, Color.White, 300f);
			popup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_target, Strung.Get("missions_distancetravelled"), null);
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			popup.UnderBox.TextBuilder.Append("0%");

			world.WorldObjectives.BeginMissionTimer();
		}

		private void MadeItToPosition(int eventID)
		{
			float time = world.WorldObjectives.EndMissionTimer();
			if (api.WasDefaultGodMode()) world.WorldObjectives.ImLateCheck(time);

			api.EndMission(true);
			api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_untouchableplanet_success"), 8f);
		}

		public override void MissionFail(MissionFailReason reason)
		{
			switch (reason)
			{
				case MissionFailReason.Abort:
				case MissionFailReason.ManualRespawn:
					api.EndMission(false);
					break;
				case MissionFailReason.PlayerControlChange:
					if (world.Player.Control != null && !PlayerIsRequiredType())
						api.EndMission(false);
					break;
				case MissionFailReason.PlayerDestroyed:
					// Unlike other failures, death ends the mission with an extra argument and
					// shows the failure message.
					api.EndMission(false, true);
					api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_untouchableplanet_fail"), 8f);
					break;
			}
		}

		public override void Reset()
		{
			api.ClearAllMonitors();
			api.ClearAllSimpleIndicators();

			missionBegun = false;

			if (area != null) { area.Remove(); area = null; }
			// The popup is faded out rather than removed at once; both references are cleared so a
			// repeat Reset skips them.
			if (popup != null) { popup.BeginFadeOut(); popup = null; }
			planetHit = false;
		}

		public override void BodyCollisionEvent(Body body1, Body body2)
		{
			// Collisions before the player confirms the start message are ignored.
			if (!missionBegun) return;

			// Any collision involving the player's body fails, whatever the other body is.
			if (world.Player.Control == body1 || world.Player.Control == body2)
			{
				planetHit = true;
			}
		}
	}
}
