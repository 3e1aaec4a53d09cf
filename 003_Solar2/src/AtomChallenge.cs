/*
 * Runs the atom challenge: the player must knock a cluster of red planets out of a marked circle
 * while keeping the single blue planet inside it. InitChallenge builds the circle, the planets and
 * a start event. ActuallyStarted then shows the timer popup and sets begun, and from that point
 * Update advances the clock and checks win and loss every frame. ResetChallenge tears down the
 * popup, the area and the planet lists so the challenge can be set up again.
 */
using System;
using System.Collections.Generic; 		//containers
using Microsoft.Xna.Framework;  		//Vector2
using Microsoft.Xna.Framework.Graphics; //SpriteBatch
using Microsoft.Xna.Framework.Input;	//keyboard
using Microsoft.Xna.Framework.Content;	//XML 4 serializer
using Microsoft.Xna.Framework.Audio;	//sound
using Power;





namespace Solar2
{
	public class AtomChallenge : ChallengeMission
	{
		/// <summary>
		/// Planet counts and the two radii used both for spawning and for the win and loss checks
		/// in Update.
		/// </summary>
		private const int redPlanetCount = 7;
		private const int bluePlanetCount = 1;
		private const float atomRadius = 160.0f;
		private const float circleRadius = 800.0f;
		
		/// <summary>
		/// Centre of the circle, set in InitChallenge 1000 units left of the player.
		/// </summary>
		private Vector2 startPosition = Vector2.Zero;
		/// <summary>
		/// Stays false until ActuallyStarted runs, so the clock and the checks wait for the timed
		/// start.
		/// </summary>
		private bool begun = false;
		private float time = 0.0f;


		/// <summary>
		/// Created in ActuallyStarted and released in ResetChallenge; Update only touches it once
		/// begun is true.
		/// </summary>
		private RightPopup popup;
		private BoundingArea area;
		private List<Body> redPlanets = new List<Body>(10);
		private List<Body> bluePlanets = new List<Body>(10);

		private Random rand;



		/// <summary>
		/// "c_atom" is the same identifier listed in MissionTrees.ChallengePlanetMissions.
		/// </summary>
		public AtomChallenge(World world) : base(world, "c_atom", "s_atom", 40, 25, 15, true, true)
		{
		
		}


	
		
		public override void Update(float elapsed)
		{
			if (begun && !challengeFinished) {
				time += elapsed;
				// The popup text is cleared and rebuilt each frame from whole milliseconds, so
				// 1.2345 s shows as 1234.
				popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
				FormatTimeAppendToStringBuilder((int)(time * 1000f), ref popup.UnderBox.TextBuilder);

				bool outside = false;
				int i;
				// Loss test: a blue planet counts as out only when its centre is farther than
				// circleRadius plus its own radius, meaning no part of it still overlaps the
				// circle.
				for(i = 0; i < bluePlanets.Count; i++) {
					if (bluePlanets [i].isActive &&
					    Vector2.Distance (bluePlanets [i].position, startPosition) > circleRadius + bluePlanets [i].radius) {
						outside = true;
						break;
					}
				}

				if (outside) {
					MissionDone (3, Strung.Get ("challenge_atom_fail"));
				} else {
					bool noneInside = true;
					// Win test: a red planet still counts as inside while any part of it touches
					// the circle. With radius 40, a centre at 830 < 840 still blocks the win.
					// Inactive planets are skipped, so destroyed ones count as cleared.
					for (int x = 0; x < redPlanets.Count; x++) {
						if (redPlanets [x].isActive &&
						    Vector2.Distance (redPlanets [x].position, startPosition) < circleRadius + redPlanets [x].radius) {
							noneInside = false;
							break;
						}
					}

					if (noneInside) {
						// The loss is checked first, so a frame where the blue planet leaves and
						// the last red clears is scored as a failure.
						MissionDone (2, (int)(time * 1000.0f));
					}
				}
			}
		}




		protected override Body InitPlayerSystem()
		{
			Vector2 playerPosition = RandomSpawnPoint(8000.0f);
			return Planet.NewPlanet(world.planets, playerPosition, 70.0f);
		}

		protected override void InitPhysicsOptions()
		{
			// Collision damage is set to zero, gravity scaled by 0.8 and player speed by 2.2 for
			// this challenge only.
			GameStats.Adjust_CollisionDamage_Factor.SetOverride(true, 0.0f);
			GameStats.Adjust_Grav_Factor.SetOverride(true, 0.8f);
			GameStats.Adjust_PlayerSpeed_Factor.SetOverride(true, 2.2f);
		}

		protected override void InitChallenge()
		{
			api.ClearAllMessages();
			api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8.0f, null);
			world.DespawnAllOffscreen(400.0f);
			
			
			// The player position is read here, before startPosition is derived from it below.
			api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

			startPosition = world.Player.Control.position + new Vector2(-1000.0f, 0.0f);


			area = world.BoundingAreas.AddBoundingArea(startPosition, Color.White, circleRadius);

			rand = new Random();
			// Red planets are spread at a uniform random angle and a distance in [32, 160):
			// atomRadius * 0.8 = 128, plus the 32 offset.
			for (int i = 0; i < redPlanetCount; i++)
			{
				Vector2 newPos = startPosition;
				float angle = (float)rand.NextDouble() * MathHelper.TwoPi;
				float distance = (float)rand.NextDouble () * atomRadius * 0.8f + 32.0f;
				newPos.X += (float)(distance * Math.Cos(angle));
				newPos.Y += (float)(distance * Math.Sin(angle));
				Planet lastPlanet = Planet.NewPlanet(world.planets, newPos, 40.0f, new Color(255, 100, 100), Color.Red, 3);
				api.AddMissionObject(lastPlanet);
				redPlanets.Add(lastPlanet);
			}

			for(int i = 0; i < bluePlanetCount; i++) {
				Vector2 newPos = startPosition;
				float angle = (float)rand.NextDouble () * MathHelper.TwoPi;
				float distance = (float)rand.NextDouble() * atomRadius;
				newPos.X += (float)(distance * Math.Cos(angle));
				newPos.Y += (float)(distance * Math.Sin(angle));
				newPos = startPosition;
				Planet lastPlanet = Planet.NewPlanet(world.planets, newPos, 70.0f, new Color(100, 100, 255), Color.Blue, 2);
				api.AddMissionObject(lastPlanet);
				bluePlanets.Add(lastPlanet);
			}

			// Cleared again so the timer cannot run before the scheduled ActuallyStarted call.
			begun = false;

			api.AddTimedEvent(new MissionAPI.TimedEvent(ActuallyStarted), 0, 2f);
			
			world.Music.PlayTrack("music_suspense", true);

		}


	
		void ActuallyStarted(int msgID) {
			popup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_timer, Strung.Get ("challenge_units_time"), null);
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			FormatTimeAppendToStringBuilder(0, ref popup.UnderBox.TextBuilder);
			begun = true;
		}


		/// <summary>
		/// Forwards the reason to the base class and then to the two shared failure helpers, in
		/// that order.
		/// </summary>
		public override void MissionFail(MissionFailReason reason)
		{
			base.MissionFail(reason);
			MissionFailPlayerDestroyed(reason);
			MissionFailControlChanged(reason);
		}

	
		protected override void ResetChallenge()
		{
			// Fields are nulled after release so a second reset does not fade or remove the same
			// object twice.
			if (popup != null) {
				popup.BeginFadeOut();
				popup = null;
			}

			if (area != null) {
				area.Remove();
				area = null;
			}

			begun = false;
			time = 0.0f;
			// Only the tracking lists are emptied; with both lists empty and begun false, Update
			// does nothing.
			redPlanets.Clear();
			bluePlanets.Clear();
		}



	}
}
