using System;
using System.Collections.Generic;

namespace Solar2
{
	/// <summary>
	/// Everything Solar 2 keeps between runs: completed missions and objectives, stats and challenge records,
	/// the bodies played as, the saved systems, the player's own system, the god mode settings and the options.
	/// Main writes it with a BinaryFormatter (BeforeSerialize first) and reads it back (AfterDeSerialize after).
	/// </summary>
	[Serializable]
	public class SaveGame
	{
		// Missions and objectives
		public List<string> completeMissions;
		/// <summary>
		/// Missions finished with cheats are kept apart from completeMissions. The challenge
		/// defaults count either list.
		/// </summary>
		public List<string> completeMissionsWithCheats;
		public List<string> completeObjectives;
		public List<string> missionsForAchieves;
		public double highestMissionCompletionRatio;
		public bool godModeUnlocked;
		public bool godModeUnlockedWithCheats;

		// Bodies
		public List<BodyType> bodiesPlayedAs;
		/// <summary>
		/// A neutron star is a Star body, so bodiesPlayedAs cannot record it. The respawn screen
		/// reads this flag instead.
		/// </summary>
		public bool playedAsNeutron;
		public SavedBody player;
		/// <summary>
		/// Main.systemSlotLength entries; an empty slot is null.
		/// </summary>
		public SavedBody[] systemSlots;

		public bool interfaceVisible;
		public SavedOptions savedOptions;

		// God mode settings (World's), taken in BeforeSerialize, given back in AfterDeSerialize
		public StarColorMode god_starColorMode;
		public SpawnMode god_spawnMode;
		public bool god_fireOnAction;

		// Stats
		public int stat_time;
		public int stat_travelDistance;
		public int stat_asteroidsDestroyed;
		public int stat_planetsDestroyed;
		public int stat_starsDestroyed;
		public int stat_fastestSpeedCycle;
		public int stat_mostAsteroidsAroundPlanet;
		public int stat_largestMultiStarSystem;
		public int stat_shipsDestroyedByOwnLife;

		// Challenge records
		public int stat_c_concertEncore_hits;
		public int stat_c_planetSurvival_time;
		public int stat_c_stayYoung_time;
		public int stat_c_planetStealer_count;
		public int stat_c_getawayAgain_hits;
		public int stat_c_darkDodger_time;
		public int stat_c_atom_time;
		public int stat_c_slingshot_time;
		public int stat_c_starDuel_time;
		public int stat_c_geometry_time;
		public int stat_c_snowFight_points;

		/// <summary>
		/// The save game of a first run: nothing completed or played as, empty system slots, no challenge records.
		/// The player's body is the asteroid the Big Bang leaves the player as: once the intro is done Epsilon starts
		/// from it, and a save only replaces it while the player controls a body (not while respawning).
		/// The options are made when first asked for (SavedOptions()).
		/// </summary>
		public static SaveGame CreateDefault()
		{
			SaveGame saveGame = new SaveGame();
			saveGame.completeMissions = new List<string>();
			saveGame.completeMissionsWithCheats = new List<string>();
			saveGame.completeObjectives = new List<string>();
			saveGame.bodiesPlayedAs = new List<BodyType>();
			saveGame.systemSlots = new SavedBody[Main.systemSlotLength];
			// Colours are stored packed and read back with Funk.UnpackColor. Mass 2 lies inside
			// the range of 1 to Create.MinPlanetMass that an asteroid is clamped to on load.
			saveGame.player = new SavedBody { type = BodyType.Asteroid, mass = 2f, asteroidType = AsteroidType.Normal,
				color1 = Asteroid.AsteroidColorOnType(AsteroidType.Normal).PackedValue };
			// Must come after the mission lists are made, since IsEitherCompleted reads both.
			saveGame.CheckChallengeStatDefaults();
			return saveGame;
		}

		/// <summary>
		/// The options kept in this save game, made with their defaults the first time they are asked for.
		/// </summary>
		public SavedOptions SavedOptions()
		{
			// Also gives defaults to a save game read back with no options.
			if (savedOptions == null)
			{
				savedOptions = new SavedOptions();
			}
			return savedOptions;
		}

		/// <summary>
		/// A challenge where a lower score is better (ChallengeMission.lowerIsBetter) has no record until it is first
		/// completed: its stat stays at int.MaxValue so that any score beats it.
		/// </summary>
		public void CheckChallengeStatDefaults()
		{
			if (!IsEitherCompleted("c_concertEncore"))
			{
				stat_c_concertEncore_hits = int.MaxValue;
			}
			if (!IsEitherCompleted("c_getawayAgain"))
			{
				stat_c_getawayAgain_hits = int.MaxValue;
			}
			if (!IsEitherCompleted("c_atom"))
			{
				stat_c_atom_time = int.MaxValue;
			}
			if (!IsEitherCompleted("c_starDuel"))
			{
				stat_c_starDuel_time = int.MaxValue;
			}
		}

		private bool IsEitherCompleted(string mission)
		{
			// Both lists must be non-null.
			return completeMissions.Contains(mission) || completeMissionsWithCheats.Contains(mission);
		}

		/// <summary>
		/// Takes the god mode settings the game is playing with (star colours, spawn mode, fire on action) into the save game.
		/// </summary>
		public void BeforeSerialize()
		{
			// These settings live as statics on World, not in this object. A new god mode setting
			// needs a field here and a line in both this method and AfterDeSerialize.
			god_starColorMode = World.StarColorMode;
			god_spawnMode = World.SpawnMode;
			god_fireOnAction = World.FireOnAction;
		}

		/// <summary>
		/// Gives the god mode settings of a loaded save game back to the game.
		/// </summary>
		public void AfterDeSerialize()
		{
			World.StarColorMode = god_starColorMode;
			World.SpawnMode = god_spawnMode;
			World.FireOnAction = god_fireOnAction;
		}
	}
}
