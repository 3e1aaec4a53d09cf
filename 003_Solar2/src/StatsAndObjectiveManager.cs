/*
 * Tracks game statistics and objectives through gameplay event calls and a per-frame Update. Event
 * methods compare the player's body, orbit counts and times to the thresholds below, then call
 * TryTripObjective, which marks an objective complete once and shows its popup. The speed-cycle
 * and flying-blind checks span many frames: BeginSpeedCycle and Update arm or cancel them, and
 * BigCrunchEngaged cashes them in. PlayerManualRespawn cancels both, while BeginMissionTimer and
 * EndMissionTimer bracket a timer that Update advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Power;

namespace Solar2
{
	public class StatsAndObjectiveManager
	{
		const int shipsDestroyedByPlayerLifePlanetAmount = 100;
		const int asteroidNursery = 15;
		const int elite = 6;
		const int grindStar = 40;
		/// <summary>
		/// Limits ending in Time are seconds and are compared with a raw second count. Limits
		/// starting with max are minutes and are compared with TimeSpan.TotalMinutes or multiplied
		/// by 60.
		/// </summary>
		const float speedCycleTime = 1200f; //20mins
		const float maxSpeedCycleTime = 40f; //40mins
		const float hoboStarTime = 180f; //3mins
		const float maxHoboStarTime = 6f; //6mins
		const float imLateTime = 60f; //1min
		const float maximLateTime = 2f; //2mins
		/// <summary>
		/// Black holes lighter than this mass can arm the flying-blind objective.
		/// </summary>
		const int flyingBlindMinBlackHole = 150000;

		World world;
		bool missionTimerActive;
		float missionTimer;
		bool speedCycleActive;
		float currentSpeedCycleTime;
		/// <summary>
		/// Second speed-cycle clock, advanced at 252 times the rate. Divided by 252 it must match
		/// currentSpeedCycleTime within one second or the cycle is dropped; after 10 s it holds
		/// 2520.
		/// </summary>
		float currentSpeedCycleTime2;
		bool flyingBlindActive;

		/// <summary>
		/// Live timer popup, created when the player becomes a massive star or a black hole during
		/// a cycle, and faded out once the cycle ends.
		/// </summary>
		RightPopup speedCycleTimePopup;

		public StatsAndObjectiveManager(World world)
		{
			this.world = world;
		}

		public void AsteroidDestroyedByPlayerCollision(Body body)
		{
		}

		public void PlanetDestroyedByPlayerCollision(Body body)
		{
		}

		public void StarDestroyedByPlayerCollision(Body body)
		{
		}

		public void ShipDestroyedByPlayerCollision(Ship ship)
		{
		}

		public void ShipDestroyedByPlayerWithOwnPlanet(Ship ship)
		{
		}

		public void ShipDestroyedByPlayerLife(Ship ship)
		{
			StatsData.IncrementInteger("s_shipsDestroyedByYourLife", 1);
		}

		public void BodyDestroyedByPlayerLife(Body body)
		{
		}

		public void PlayerLifeDestroyedShip(int totalKills)
		{
			// Trips o_supremacy once the running kill total reaches 100.
			if (!ObjectiveData.IsCompleted("o_supremacy") && totalKills >= shipsDestroyedByPlayerLifePlanetAmount)
			{
				TryTripObjective("o_supremacy");
			}
		}

		public void NewOrbitAroundPlayer()
		{
			Body control = world.Player.Control;
			if (control == null)
			{
				return;
			}

			if (control.bodyType == BodyType.Planet)
			{
				// Counting starts only with at least 15 orbits, and 15 of those orbits must hold
				// asteroids.
				if (!ObjectiveData.IsCompleted("o_asteroidNursery") && control.moonOrbits.Count >= asteroidNursery)
				{
					int asteroidCount = 0;
					foreach (Orbit orbit in control.moonOrbits)
					{
						if (orbit.moon.bodyType == BodyType.Asteroid)
						{
							asteroidCount++;
						}
					}

					if (asteroidCount >= asteroidNursery)
					{
						TryTripObjective("o_asteroidNursery");
					}
				}

				// The record counts every moon, not only asteroids.
				if (control.moonOrbits.Count > StatsData.GetInteger("s_mostAsteroidsAroundPlanet"))
				{
					StatsData.SetInteger("s_mostAsteroidsAroundPlanet", control.moonOrbits.Count);
				}
			}
			else 
			if (control.bodyType == BodyType.MultiStar)
			{
				// o_elite needs six orbits and a star count of six; o_grindStar needs forty stars.
				if (!ObjectiveData.IsCompleted("o_elite") && control.moonOrbits.Count >= elite)
				{
					MultiStar ms = control as MultiStar;
					if (ms.StarCount() >= elite)
					{
						TryTripObjective("o_elite");
					}
				}

				int starCount = (control as MultiStar).StarCount();

				if (starCount > StatsData.GetInteger("s_largestMultiStarSystem"))
				{
					StatsData.SetInteger("s_largestMultiStarSystem", starCount);
				}
				if (starCount >= grindStar && !ObjectiveData.IsCompleted("o_grindStar"))
				{
					TryTripObjective("o_grindStar");
				}
			}
		}

		public void PlayerPlanetCollision(Body other)
		{
		}

		public void PlayerPlanetCompositionChanged()
		{
		}

		public void BeginSpeedCycle()
		{
			speedCycleActive = true;
			currentSpeedCycleTime = 0f;
			currentSpeedCycleTime2 = 0f;
		}

		public void BigCrunchEngaged()
		{
			if (flyingBlindActive)
			{
				TryTripObjective("o_flyingBlind");
			}

			if (speedCycleActive)
			{
				TimeSpan ts = TimeSpan.FromSeconds(currentSpeedCycleTime);
				
				// A cycle over 40 minutes yields no result here, and Update cancels it once its
				// clock passes that limit.
				if (ts.TotalMinutes > maxSpeedCycleTime)
				{
					return;
				}
				
				// Two clocks that disagree by more than one second also yield nothing.
				if (Math.Abs(currentSpeedCycleTime - (currentSpeedCycleTime2 / 252f)) > 1f)
				{
					return;
				}
				
				RightPopup popup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_timer, Strung.Get("missions_speedcycle_over"), null, 10f);
				popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
				popup.UnderBox.TextBuilder.ConcatFormat<int, int>(Strung.Get("missions_timepopup_under"), ts.Minutes, ts.Seconds);
				// A stored 0 means there is no record yet. The record is in whole seconds: 754.6 s
				// shows 12:34 and stores 754.
				if (StatsData.GetInteger("s_fastestSpeedCycle") == 0 || 
					((ts.Minutes * 60) + ts.Seconds) < StatsData.GetInteger("s_fastestSpeedCycle"))
				{
					StatsData.SetInteger("s_fastestSpeedCycle", (ts.Minutes * 60) + ts.Seconds);
				}

				// The objective needs 1200 seconds or less, while any run up to 40 minutes still
				// gets the popup and the record.
				if (currentSpeedCycleTime <= speedCycleTime)
				{
					TryTripObjective("o_speedCycle");
				}

				// Resetting here keeps the same cycle from paying out twice.
				speedCycleActive = false;
				currentSpeedCycleTime = 0f;
				currentSpeedCycleTime2 = 0f;
			}
		}

		public void PlayerManualRespawn()
		{
			speedCycleActive = false;
			currentSpeedCycleTime = 0f;
			currentSpeedCycleTime2 = 0f;
			flyingBlindActive = false;
		}

		public void BeginMissionTimer()
		{
			missionTimer = 0f;
			missionTimerActive = true;
		}

		public float EndMissionTimer()
		{
			missionTimerActive = false;
			return missionTimer;
		}

		public void ImLateCheck(float time)
		{
			TimeSpan ts = TimeSpan.FromSeconds(time);
			
			// Past two minutes no popup is shown, and the objective needs 60 seconds or less; 75 s
			// shows 1:15 without tripping it.
			if (ts.TotalMinutes > maximLateTime)
			{
				return;
			}

			RightPopup popup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_timer, Strung.Get("missions_timepopup_over"), null, 10f);
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			popup.UnderBox.TextBuilder.ConcatFormat<int, int>(Strung.Get("missions_timepopup_under"), ts.Minutes, ts.Seconds);

			if (time <= imLateTime)
			{
				TryTripObjective("o_imLate");
			}
		}

		public void HoboStarCheck(float time)
		{
			TimeSpan ts = TimeSpan.FromSeconds(time);
			
			// Same pattern as ImLateCheck, with a six-minute cutoff and a 180-second objective.
			if (ts.TotalMinutes > maxHoboStarTime)
			{
				return;
			}

			RightPopup popup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_timer, Strung.Get("missions_timepopup_over"), null, 10f);
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			popup.UnderBox.TextBuilder.ConcatFormat<int, int>(Strung.Get("missions_timepopup_under"), ts.Minutes, ts.Seconds);
			
			if (time <= hoboStarTime)
			{
				TryTripObjective("o_hoboStar");
			}
		}

		public void MissionCompletedForAchieve(string mission)
		{
			// The list lives in the save game and is created on first use with room for ten.
			if (Main.CurrentSaveGame.missionsForAchieves == null)
			{
				Main.CurrentSaveGame.missionsForAchieves = new List<string>(10);
			}

			List<string> mlist = Main.CurrentSaveGame.missionsForAchieves;

			if (!mlist.Contains(mission))
			{
				mlist.Add(mission);
			}
			else
			{
				// A repeat completion returns before the o_ninja check, so that check runs only
				// when a new mission is added; it needs all three assassin missions.
				return;
			}
			
			if (mlist.Contains(Mis.assassin1) && mlist.Contains(Mis.assassin2) && mlist.Contains(Mis.assassin3))
			{
				TryTripObjective("o_ninja");
			}
		}

		public void MissionCompletedChallenge()
		{
			// The novice objective needs every challenge mission completed; the pro objective also
			// needs every stat at its hard value.
			if (!ObjectiveData.IsCompleted("o_challengeNovice") && MissionTrees.ChallengeAllMissionsCompleted())
			{
				TryTripObjective("o_challengeNovice");
			}

			if (!ObjectiveData.IsCompleted("o_challengePro") && ChallengeAllMissionsHardCompleted())
			{
				TryTripObjective("o_challengePro");
			}
		}

		public bool ChallengeAllMissionsHardCompleted()
		{
			if (!MissionTrees.ChallengeAllMissionsCompleted())
			{
				return false;
			}

			for (int i = 0; i < MissionTrees.ChallengeAllMissions.Count; i++)
			{
				string mission = MissionTrees.ChallengeAllMissions[i];
				ChallengeMission challengeMission = world.God.Missions.GetMission(mission) as ChallengeMission;
				// Equality with hardValue passes in both directions: with lowerIsBetter and
				// hardValue 30, a stat of 30 passes and 31 fails.
				if (challengeMission.lowerIsBetter)
				{
					if (StatsData.GetInteger(challengeMission.stat) > challengeMission.hardValue)
					{
						return false;
					}
				}
				else
				{
					if (StatsData.GetInteger(challengeMission.stat) < challengeMission.hardValue)
					{
						return false;
					}
				}
			}
			return true;
		}

		public void Update(float elapsed)
		{
			if (speedCycleActive)
			{
				currentSpeedCycleTime += elapsed;
				currentSpeedCycleTime2 += elapsed * 252f;

				//Star check
				if ((world.Player.isType(BodyType.Star) && world.Player.Control.mass > Create.NeutronStarMass) ||
					world.Player.isType(BodyType.BlackHole))
				{
					// While the player is a star above neutron-star mass or a black hole, the
					// popup shows the running time, or the cycle is cancelled if the clocks
					// disagree.
					if (speedCycleTimePopup == null)
					{
						speedCycleTimePopup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_timer, Strung.Get("missions_speedcycle_over"), null, 0f);
					}

					if (Math.Abs(currentSpeedCycleTime - (currentSpeedCycleTime2 / 252f)) > 1f)
					{
						speedCycleActive = false;
						currentSpeedCycleTime = 0f;
						currentSpeedCycleTime2 = 0f;
					}
					else
					{
						TimeSpan ts = TimeSpan.FromSeconds(currentSpeedCycleTime);
						speedCycleTimePopup.UnderBox.TextBuilder.Remove(0, speedCycleTimePopup.UnderBox.TextBuilder.Length);
						speedCycleTimePopup.UnderBox.TextBuilder.ConcatFormat<int, int>(Strung.Get("missions_timepopup_under"), ts.Minutes, ts.Seconds);
					}
				}

				// A non-default God, dark matter, or passing 40 minutes (2400 s) cancels the
				// cycle.
				if (!GameStats.IsDefaultGod() || world.Player.isDarkMatter() || currentSpeedCycleTime > maxSpeedCycleTime * 60f)
				{
					speedCycleActive = false;
					currentSpeedCycleTime = 0f;
					currentSpeedCycleTime2 = 0f;
				}
			}
			else
			{
				if (speedCycleTimePopup != null)
				{
					// Clearing the reference lets the next cycle create a fresh popup.
					speedCycleTimePopup.BeginFadeOut();
					speedCycleTimePopup = null;
				}
			}

			if (missionTimerActive)
			{
				// missionTimer sums elapsed seconds until EndMissionTimer returns the total.
				missionTimer += elapsed;
			}

			if (world.Player.isType(BodyType.Star) || world.Player.isType(BodyType.MultiStar))
			{
				// o_superClock needs at least ten planets in orbit and no planet orbit with a
				// negative PerpSpeed; moons that are not planets are ignored.
				if (!ObjectiveData.IsCompleted("o_superClock") && world.Player.Control.PlanetsInOrbit() >= 10)
				{
					bool check = true;
					for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
					{
						if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet && world.Player.Control.moonOrbits[i].PerpSpeed < 0f)
						{
							check = false;
							break;
						}
					}
					if (check)	
					{
						TryTripObjective("o_superClock");
					}
				}
			}

			if (world.Player.isType(BodyType.BlackHole))
			{
				// Flying blind arms only for a black hole under the mass limit with the left
				// interface hidden. Above the limit it stays armed until the interface is shown.
				// Leaving black-hole form, a non-default God, or dark matter clears it.
				if (world.Player.Control.mass < flyingBlindMinBlackHole)
				{
					if (world.LeftInterface.InterfaceVisible)
					{
						flyingBlindActive = false;
					}
					else
					{
						flyingBlindActive = true;
					}
				}
				else if (world.LeftInterface.InterfaceVisible)
				{
					flyingBlindActive = false;
				}

				if (!GameStats.IsDefaultGod() || world.Player.isDarkMatter())
				{
					flyingBlindActive = false;
				}
			}
			else
			{
				flyingBlindActive = false;
			}
		}

		public void TryTripObjective(string objectiveName)
		{
			// Completed objectives return early, so each popup appears only once.
			if (ObjectiveData.IsCompleted(objectiveName))
			{
				return;
			}
			
			ObjectiveData.SetCompleted(objectiveName, true);
			world.RightInterface.AddObjectivePopup(objectiveName, ObjectiveCompletionLevel.Complete);
		}

		public static bool CheckIntegerObjectiveStat(string objectiveName, int amountDesired, string statName)
		{
			// Both checks report false for an objective already completed; otherwise they report
			// whether the stat has reached the amount.
			if (ObjectiveData.IsCompleted(objectiveName))
			{
				return false;
			}

			return StatsData.GetInteger(statName) >= amountDesired;
		}

		public static bool CheckFloatObjectiveStat(string objectiveName, float amountDesired, string statName)
		{
			if (ObjectiveData.IsCompleted(objectiveName))
			{
				return false;
			}
			return StatsData.GetFloat(statName) >= amountDesired;
		}
	}
}
