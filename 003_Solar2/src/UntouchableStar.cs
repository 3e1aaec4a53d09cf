/*
 * Runs a mission in which the player, holding at least four planets, must reach a point 18300
 * units away without their body or any orbiting planet or star colliding. Once the four-planet
 * condition holds, Begin or Update calls CreateMessages. Acknowledging its first message calls
 * SpawnPosition, which places the target, indicator, bounding area and progress popup. Update
 * shows progress and fails on lost planets or on a hit flagged by BodyCollisionEvent, and arriving
 * within 300 units calls MadeItToPosition. Reset removes the area and popup and clears the flags.
 */
namespace Solar2
{
	using Microsoft.Xna.Framework;
	using Power;
	using System;

	public class UntouchableStar : Mission
	{
		/// <summary>
		/// Distance used for the progress scale and the indicator. The target sits 300 further out,
		/// matching the 300-unit goal radius.
		/// </summary>
		private const float distance = 18000f;
		private bool readyToStart;
		private bool missionBegun;
		private bool somethingHit;
		private Vector2 gamePosition = Vector2.Zero;
		private BoundingArea area;
		private RightPopup popup;
		/// <summary>
		/// True only if the player had exactly ten planets when the target was placed and has not
		/// dropped below ten since.
		/// </summary>
		private bool startedWith10;

		public UntouchableStar(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) :
			base(world, "m_untouchableStar", requiredPlayerBodyType, missionIndicator, requiredMissions)
		{ }

		public override void Update(float elapsed)
		{
			// readyToStart makes this fire at most once per run.
			if (!this.readyToStart && (this.world.Player.Control.PlanetsInOrbit() >= 4))
			{
				this.CreateMessages();
			}
			if (this.missionBegun)
			{
				float distanceToPoint = Vector2.Distance(this.gamePosition, this.world.Player.Control.position);
				// Progress counts the distance left beyond the goal radius. At 9300 units away,
				// (9000 / 18000) * 100 = 50, giving 50%, and the result is clamped to 0..100.
				int percentage = 100 - ((int) Math.Round((double) ((distanceToPoint - 300f) / distance * 100f)));
				if (percentage < 0)
				{
					percentage = 0;
				}
				if (percentage > 100)
				{
					percentage = 100;
				}
				this.popup.UnderBox.TextBuilder.Remove(0, this.popup.UnderBox.TextBuilder.Length);
				Power.StringBuilderExtensions.ConcatFormat<int>(this.popup.UnderBox.TextBuilder, "{0}%", percentage);
				int planetsInOrbit = this.world.Player.Control.PlanetsInOrbit();
				// Falling below four planets fails the mission.
				if (planetsInOrbit < 4)
				{
					this.api.EndMission(false);
					this.api.AddTimedMessageToQueue(0, 3, Strung.Get("mission_untouchablestar_lostplanet"), 8f, null);
				}
				if (planetsInOrbit < 10)
				{
					this.startedWith10 = false;
				}
				// Each frame, every orbiting planet with evolved life has its asteroid attack
				// cooldown set back to 10.
				for (int i = 0; i < this.world.Player.Control.moonOrbits.Count; i++)
				{
					if (this.world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
					{
						Planet moon = (Planet) this.world.Player.Control.moonOrbits[i].moon;
						if (moon.life.HasEvolvedLife)
						{
							moon.life.asteroidAttackCooldown = 10f;
						}
					}
				}
			}
			// BodyCollisionEvent only sets the flag; the failure happens here. The message depends
			// on whether six or more planets remain.
			if ((this.api.CurrentMission != null) && this.somethingHit)
			{
				this.api.EndMission(false);
				if (this.world.Player.Control.PlanetsInOrbit() >= 6)
				{
					this.api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_untouchablestar_failmany"), 8f, null);
				}
				else
				{
					this.api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_untouchablestar_fail"), 8f, null);
				}
			}
		}

		public override void Begin()
		{
			if (this.world.Player.Control.PlanetsInOrbit() >= 4)
			{
				this.CreateMessages();
			}
			else
			{
				this.api.ClearAllMessages();
				this.api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_untouchablestar_msg1_1"), false, null);
			}
		}

		private void CreateMessages()
		{
			this.readyToStart = true;
			this.api.ClearAllMessages();
			this.api.AddInputMessageToQueue(0, 4, Strung.Get("mission_untouchablestar_msg2_1"), true, new MissionAPI.MessageEvent(this.SpawnPosition));
			this.api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_untouchablestar_msg2_2"), false, null);
		}

		private void SpawnPosition(int msgID)
		{
			this.missionBegun = true;
			// Picks an angle within 45 degrees of the positive x axis, then flips it to the
			// opposite side on a coin toss. The target therefore lies within 45 degrees of either
			// horizontal direction.
			float randAngle = Funk.RandFloat(-MathHelper.PiOver4, MathHelper.PiOver4);
			randAngle = Funk.Coin() ? randAngle : randAngle + MathHelper.Pi;
			this.gamePosition = this.api.SafePlayerPosition() + Funk.Polar(randAngle, distance + 300f);
			this.api.MonitorPositionDistance(0, new MissionAPI.MonitorEvent(this.MadeItToPosition), this.gamePosition, 300f);
			this.api.AddSimpleDistanceIndicator(this.gamePosition, Color.White, 0.7f, distance);
			this.area = this.world.BoundingAreas.AddBoundingArea(this.gamePosition, Color.White, 300f);
			this.popup = this.world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_target, Strung.Get("missions_distancetravelled"), null, 0f);
			this.popup.UnderBox.TextBuilder.Remove(0, this.popup.UnderBox.TextBuilder.Length);
			this.popup.UnderBox.TextBuilder.Append("0%");
			// Uses == 10, so any other count, including more than ten, does not qualify for the
			// bonus.
			this.startedWith10 = this.world.Player.Control.PlanetsInOrbit() == 10;
		}

		/// <summary>
		/// Both branches succeed; the ten-planet branch also adds a special to every orbiting
		/// planet.
		/// </summary>
		private void MadeItToPosition(int eventID)
		{
			if (this.startedWith10)
			{
				this.api.EndMission(true);
				this.api.AddTimedMessageToQueue(0, 7, Strung.Get("mission_untouchablestar_success10"), 8f, null);
				for (int i = 0; i < this.world.Player.Control.moonOrbits.Count; i++)
				{
					if (this.world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
					{
						Planet moon = (Planet) this.world.Player.Control.moonOrbits[i].moon;
						moon.AddSpecials(1, 0);
					}
				}
			}
			else
			{
				this.api.EndMission(true);
				this.api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_untouchablestar_success"), 8f, null);
			}
		}

		public override void MissionFail(MissionFailReason reason)
		{
			switch (reason)
			{
				case MissionFailReason.Abort:
				case MissionFailReason.ManualRespawn:
					this.api.EndMission(false);
					break;
				case MissionFailReason.PlayerDestroyed:
					this.api.EndMission(false, true);
					this.api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_untouchablestar_fail"), 8f, null);
					break;
				case MissionFailReason.PlayerControlChange:
					if ((this.world.Player.Control != null) && !base.PlayerIsRequiredType())
					{
						this.api.EndMission(false);
					}
					break;
			}
		}

		public override void Reset()
		{
			this.api.ClearAllMonitors();
			this.api.ClearAllSimpleIndicators();
			this.missionBegun = false;
			this.readyToStart = false;
			if (this.area != null)
			{
				this.area.Remove();
				this.area = null;
			}
			if (this.popup != null)
			{
				this.popup.BeginFadeOut();
				this.popup = null;
			}
			this.startedWith10 = false;
			this.somethingHit = false;
		}

		/// <summary>
		/// Counts only collisions after the target was placed. A hit is one where either body is
		/// the player's body or a planet or star orbiting it; other moon types are ignored.
		/// </summary>
		public override void BodyCollisionEvent(Body body1, Body body2)
		{
			if (this.missionBegun)
			{
				bool systemHit = false;
				if ((this.world.Player.Control == body1) || (this.world.Player.Control == body2))
				{
					systemHit = true;
				}
				for (int i = 0; i < this.world.Player.Control.moonOrbits.Count; i++)
				{
					if (this.world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
					{
						Planet moon = (Planet) this.world.Player.Control.moonOrbits[i].moon;
						if ((moon != body1) && (moon != body2))
						{
							continue;
						}
						systemHit = true;
						break;
					}
					if (this.world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Star)
					{
						Star star = (Star) this.world.Player.Control.moonOrbits[i].moon;
						if ((star == body1) || (star == body2))
						{
							systemHit = true;
							break;
						}
					}
				}
				if (systemHit)
				{
					this.somethingHit = true;
				}
			}
		}
	}
}
