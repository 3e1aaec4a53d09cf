/*
 * Sets up and scores a challenge where the player's star and a rival star each get eight orbiting
 * ice planets. InitChallenge spawns the rival, both rings, the collision monitors and a points
 * popup, then sets begun so Update starts checking end conditions. The collision callbacks add a
 * point when a planet hits the rival and subtract one when a planet hits the player. The mission
 * ends on a star-to-star collision, on the rival being destroyed, on leaving the area, or when
 * either star has no orbiting moons left. ResetChallenge drops the popup and zeroes the shared
 * fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Power;

namespace Solar2 {
	public class SnowballFight : ChallengeMission {
		private const float areaRadius = 3000;
		private const int achieveNum = 4;

		bool begun;
		RightPopup popup;
		Body body;
		int points;

		public SnowballFight(World world) : base(world, "c_snowFight", "s_snowFight", 2, 4, 6, false, false) {}

		public override void Update(float elapsed) {
			if(challengeFinished) { return; }

			if(begun) {

				// The checks run in order. An inactive rival ends with the destroy text, and an
				// empty moon list on either star ends with the score. Only otherwise is the
				// distance tested.
				if(!body.isActive) {
					MissionDone(3f, Strung.Get("challenge_snowfight_destroy"));
				} else if(body.moonOrbits.Count == 0 || world.Player.Control.moonOrbits.Count == 0) {
					MissionDone(2f, points);
				} else {
					float dist = Vector2.Distance(body.position, world.Player.Control.position);
					// Distance runs from the rival's centre to the player's surface. For example,
					// centres 3200 apart with a player radius of 150 give 3050, which is over
					// areaRadius 3000, so the run ending fires.
					float value = (dist - world.Player.Control.radius);
					
					if(value > areaRadius) {
						MissionDone(3f, Strung.Get("challenge_snowfight_run"));
					}
				}
			}
		}

		private Planet IcePlanet(PooledDepthContainer<Planet> container, Vector2 spawnPosition, float mass) {
			return Planet.NewPlanet(container,
				spawnPosition, mass,
				new Color(Funk.R.Next(240, 250), Funk.R.Next(230, 250), 255),
				new Color(Funk.R.Next(100, 140), Funk.R.Next(100, 140), Funk.R.Next(210, 255)),
				Funk.R.Next(0, 6), Funk.RandChoice(11, 7, 9, 0), Funk.RandAngle());
		}

		protected override Body InitPlayerSystem() {
			Vector2 starSpawnPoint = RandomSpawnPoint(8000);

			Star starBody = Star.NewStar(world.stars, starSpawnPoint, 2450);
			return starBody;
		}

		protected override void InitPhysicsOptions() {
			GameStats.Adjust_PlayerSpeed_Factor.SetOverride(true, 2f);
			GameStats.Adjust_Grav_Factor.SetOverride(true, 3/10f);
		}

		protected override void InitChallenge() {
			api.ClearAllMessages();
			api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 24);
			
			world.DespawnAllOffscreen(400);
			api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

			// The rival appears 1700 units left or right of the player at random, with the same
			// mass, 2450, that InitPlayerSystem gives the player's star.
			Star star = Star.NewStar(world.stars, api.SafePlayerPosition() + new Vector2(Funk.Coin() ? -1700 : 1700, 0), 2450);
			body = star;
			api.AddMissionObject(star);
			api.AddSimpleIndicator(star, Color.White, 0.6f);
			api.MonitorCollision(0, StarsCollide, world.Player.Control, star);

			// Each ring planet is pushed out past the previous one. The distance grows by a 50 gap
			// plus the new planet's radius to reach its centre, then by that radius again to reach
			// its outer edge. With a star radius of 100 the start is 140, a radius-10 planet is
			// centred at 200, and the next planet starts from 210.
			var distance = (star.radius + 40);

			for(int i = 0; i < 8; i++) {
				var angle = Funk.RandAngle();
				var spawnPosition = Funk.Polar(angle, distance + 50) + star.position;
				// The planet is first created at a provisional spot because its radius is only
				// known after creation; it is then moved out to its final ring distance.
				var planet = IcePlanet(world.planets, spawnPosition, 20);

				distance += 50;
				distance += planet.radius;

				planet.position = Funk.Polar(angle, distance) + star.position;
				distance += planet.radius;

				world.Orbits.InitiateOrbit(star, planet, Create.OrbitSpeed(), angle);

				api.MonitorCollision(0, PlanetHitsEnemy, star, planet);
				api.MonitorCollision(0, PlanetHitsPlayer, world.Player.Control, planet);
			}

			distance = (world.Player.Control.radius + 40);

			// Uses the same ring layout around the player's body. Both hit monitors are added here
			// too, so any planet in either ring can score for or against the player.
			for(int i = 0; i < 8; i++) {
				var angle = Funk.RandAngle();
				var spawnPosition = Funk.Polar(angle, distance + 50) + world.Player.Control.position;
				var planet = IcePlanet(world.planets, spawnPosition, 20);

				distance += 50;
				distance += planet.radius;

				planet.position = Funk.Polar(angle, distance) + world.Player.Control.position;
				distance += planet.radius;

				world.Orbits.InitiateOrbit(world.Player.Control, planet, Create.OrbitSpeed(), angle);

				api.MonitorCollision(0, PlanetHitsEnemy, star, planet);
				api.MonitorCollision(0, PlanetHitsPlayer, world.Player.Control, planet);
			}

			world.Music.PlayTrack("music_discoveries", true);
			popup = world.RightInterface.AddBasicPopup(-1, Strung.Get("challenge_units_points"));
			// Clears the popup text before writing the starting points, which ResetChallenge left
			// at 0.
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			popup.UnderBox.TextBuilder.Append(points);
			popup.UnderBox.Color = Color.White;

			begun = true;
		}

		/// <summary>
		/// The colour follows the sign of the score: red below zero, green above zero and white at
		/// zero.
		/// </summary>
		private void PlanetHitsEnemy(int msgID) {
			if(challengeFinished) { return; }
			points++;
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			popup.UnderBox.TextBuilder.Append(points);

			if(points < 0) {
				popup.UnderBox.Color = Color.Red;
			} else if(points > 0) {
				popup.UnderBox.Color = new Color(0, 255, 0);
			} else {
				popup.UnderBox.Color = Color.White;
			}
		}
		/// <summary>
		/// Mirrors PlanetHitsEnemy but decrements. One hit on each side brings points back to 0 and
		/// the text back to white.
		/// </summary>
		private void PlanetHitsPlayer(int msgID) {
			if(challengeFinished) { return; }
			points--;
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			popup.UnderBox.TextBuilder.Append(points);

			if(points < 0) {
				popup.UnderBox.Color = Color.Red;
			} else if(points > 0) {
				popup.UnderBox.Color = new Color(0, 255, 0);
			} else {
				popup.UnderBox.Color = Color.White;
			}
		}

		private void StarsCollide(int msgID) {
			if(challengeFinished) { return; }
			MissionDone(3f, Strung.Get("challenge_snowfight_destroy"));
		}

		public override void MissionFail(MissionFailReason reason) {
			base.MissionFail(reason);
			MissionFailPlayerDestroyed(reason);
			MissionFailControlChanged(reason);
		}

		/// <summary>
		/// Clears everything InitChallenge set. Because begun goes back to false, Update does
		/// nothing until setup runs again.
		/// </summary>
		protected override void ResetChallenge() {
			if(popup != null) {
				popup.BeginFadeOut();
				popup = null;
			}
			body = null;
			begun = false;
			points = 0;
		}
	}
}
