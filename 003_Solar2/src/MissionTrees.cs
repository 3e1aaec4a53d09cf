/*
 * Holds the static mission-id lists for the story trees and the challenge groups. It answers
 * progress queries against MissionData: the fraction of the story done, whether the story is
 * finished and whether every challenge is done. InitMissionTrees must run first, because it builds
 * StoryAllMissions and ChallengeAllMissions, which start null. It flattens the lists by copying
 * their contents at call time.
 */
using System.Collections.Generic; 		//containers
using Microsoft.Xna.Framework;  		//Vector2
using Microsoft.Xna.Framework.Graphics; //SpriteBatch
using Microsoft.Xna.Framework.Input;	//keyboard
using Microsoft.Xna.Framework.Content;	//XML 4 serializer
using Power;

namespace Solar2
{
	public static class MissionTrees
	{

		public static void InitMissionTrees() {
			// Twelve story trees with 31 ids in total are concatenated in tree order.
			StoryAllMissions = new List<string>();
			StoryAllMissions.AddRange(AsteroidTree1);
			StoryAllMissions.AddRange(AsteroidTree2);
			StoryAllMissions.AddRange(AsteroidTree3);
			StoryAllMissions.AddRange(AsteroidTree4);
			StoryAllMissions.AddRange(PlanetTree1);
			StoryAllMissions.AddRange(PlanetTree2);
			StoryAllMissions.AddRange(PlanetTree3);
			StoryAllMissions.AddRange(PlanetTree4);
			StoryAllMissions.AddRange(StarTree1);
			StoryAllMissions.AddRange(StarTree2);
			StoryAllMissions.AddRange(StarTree3);
			StoryAllMissions.AddRange(StarTree4);


			// Only four challenge groups are merged, ten ids in total; the black-hole, god and
			// dark lists, each holding a single null, are left out.
			ChallengeAllMissions = new List<string>();
			ChallengeAllMissions.AddRange(ChallengeAsteroidMissions);
			ChallengeAllMissions.AddRange(ChallengePlanetMissions);
			ChallengeAllMissions.AddRange(ChallengeStarMissions);
			ChallengeAllMissions.AddRange(ChallengeMultiStarMissions);
		}

		/// <summary>
		/// Counts a mission if it is normally completed or cheat-completed. For example, 20 of 31
		/// done gives about 0.645. IsCompleted is tested first, so didCheat becomes true only for a
		/// mission that is cheat-completed without a normal completion.
		/// </summary>
		public static float StoryCompletionRatio(out bool didCheat) {
			int myCount = 0;
			didCheat = false;


			for (int i = 0; i < StoryAllMissions.Count; i++) {
				if (MissionData.IsCompleted (StoryAllMissions [i])) {
					myCount++;
				} else if (MissionData.IsCheatCompleted (StoryAllMissions [i])) {
					myCount++;
					didCheat = true;
				}
			}

			return (float)myCount / StoryAllMissions.Count;
		}


		/// <summary>
		/// Two tallies run side by side: allNormalComplete needs a normal completion of every
		/// end-tier mission and of "m_finalBoss", while allCheatedComplete also accepts a cheat
		/// completion. The missionsCheated flag chooses which tally is returned.
		/// </summary>
		public static bool StoryAllMissionsComplete(bool missionsCheated) {
			bool allNormalComplete = true;
			bool allCheatedComplete = true;

			for (int i = 0; i < StoryEndTierMissions.Length; i++) {
				if(!MissionData.IsCheatCompleted(StoryEndTierMissions[i]) &&
					!MissionData.IsCompleted(StoryEndTierMissions[i])) {
					allCheatedComplete = false;
				}

				if(!MissionData.IsCompleted (StoryEndTierMissions[i])) {
					allNormalComplete = false;
				}
			}

			if (!MissionData.IsCheatCompleted ("m_finalBoss") && !MissionData.IsCompleted ("m_finalBoss")) {
				allCheatedComplete = false;
			}

			if (!MissionData.IsCompleted ("m_finalBoss")) {
				allNormalComplete = false;
			}

			if (!missionsCheated) {
				return allNormalComplete;
			} else {
				return allCheatedComplete;
			}
		}

		/// <summary>
		/// Returns false at the first challenge that is not completed in either way, and true only
		/// after all of ChallengeAllMissions passes.
		/// </summary>
		public static bool ChallengeAllMissionsCompleted() {
			for (int i = 0; i < ChallengeAllMissions.Count; i++) {
				if (!MissionData.IsEitherCompleted (ChallengeAllMissions [i])) {
					return false;
				}
			}

			return true;
		}

		public static List<string> AsteroidTree1 = new List<string> {
			"m_assassin1",
			"m_assassin2",
			"m_assassin3",
		};

		public static List<string> AsteroidTree2 = new List<string> {
			"m_missileAvoider1",
			"m_missileAvoider2",
			"m_starDodger",
		};

		public static List<string> AsteroidTree3 = new List<string> {
			"m_kamikaze1",
			"m_kamikaze2",
		};
		public static List<string> AsteroidTree4 = new List<string> {
			"m_bestFriend",
		};


		public static List<string> PlanetTree1 = new List<string> {
			"m_xenosPlanet1",
			"m_xenosPlanet2",
			"m_xenosPlanet3",
		};

		public static List<string> PlanetTree2 = new List<string> {
			"m_duelPlanet1",
			"m_duelPlanet2",
		};

		public static List<string> PlanetTree3 = new List<string> {
			"m_pruning1",
			"m_orbitFixer",
			"m_pruning2",
		};
		
		public static List<string> PlanetTree4 = new List<string> {
			"m_untouchablePlanet",
			"m_planetDodger",
		};



		public static List<string> StarTree1 = new List<string> {
			"m_duelStar2",
			"m_duelStar3",
			"m_duelStar4",
		};
		public static List<string> StarTree2 = new List<string> {
			"m_xenosStar1",
			"m_xenosStar2",
			"m_xenosStar3",
		};
		public static List<string> StarTree3 = new List<string> {
			"m_lifeProtector1",
			"m_untouchableStar",
			"m_stripperStar",
		};
		public static List<string> StarTree4 = new List<string> {
			"m_planetStealer1",
			"m_planetStealer2",
			"m_getaway",
		};



		/// <summary>
		/// Each entry is the last id of one of the twelve story trees above, in the same order.
		/// </summary>
		public static string[] StoryEndTierMissions = new string[] {
			"m_assassin3",
			"m_starDodger",
			"m_kamikaze2",
			"m_bestFriend",
			"m_xenosPlanet3",
			"m_duelPlanet2",
			"m_pruning2",
			"m_planetDodger",
			"m_duelStar4",
			"m_xenosStar3",
			"m_stripperStar",
			"m_getaway",
		};

		public static List<string> StoryAllMissions = null;


		public static List<string> ChallengeAsteroidMissions = new List<string> {
			"c_geometry",
			"c_stayYoung",
		};

		public static List<string> ChallengePlanetMissions = new List<string> {
			"c_concertEncore",
			"c_planetSurvival",
			"c_atom",
		};

		public static List<string> ChallengeStarMissions = new List<string> {
			"c_getawayAgain",
			"c_darkDodger",
			"c_snowFight",
		};


		public static List<string> ChallengeMultiStarMissions = new List<string> {
			"c_planetStealer",
			"c_starDuel",
		};

		public static List<string> ChallengeBlackHoleMissions = new List<string> {
			null,
		};

		public static List<string> ChallengeGodMissions = new List<string> {
			null,
		};

		public static List<string> ChallengeDarkMissions = new List<string> {
			null,
		};

		public static List<string> ChallengeAllMissions = null;
	}
}
