/*
 * Holds game and challenge statistics as entries in a static dictionary keyed by stat id, and
 * copies them to and from the current save game. LoadStatsContent must run first. It registers
 * nine general stats, each with a name key, then eleven challenge stats, some with a units
 * description. It then builds the key lists from the entries. Every getter and setter throws for
 * an unknown key and treats a null entry as empty, returning 0 or null or doing nothing. Saving
 * writes all twenty integers. Loading is split into general stats and challenge stats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;

namespace Solar2
{
    public class StatsData
    {
        /// <summary>
        /// General stats set only Name, challenge stats set only Description, and s_stayYoung,
        /// s_darkDodger, s_atom, s_slingshot and s_starDuel set neither.
        /// </summary>
        public string Name;
        public string Description;

        /// <summary>
        /// Each stat uses one of the two values according to IsInteger. Every stat registered below
        /// is integer, so FloatValue stays 0.
        /// </summary>
        public int IntegerValue;
        public float FloatValue;

        /// <summary>
        /// These lists are null until LoadStatsContent runs.
        /// </summary>
        public static List<string> AllStats;
        /// <summary>
        /// Built before the challenge stats are added, so it holds only the nine general stats.
        /// </summary>
        public static List<string> AllSteamStats;
        public static List<string> AllIntegerStats;
        public static List<string> AllFloatStats;

        /// <summary>
        /// Keys are unique: Dictionary.Add throws on a duplicate key, so LoadStatsContent can
        /// succeed only once per run.
        /// </summary>
        static Dictionary<string, StatsData> statsDictionary = new Dictionary<string, StatsData>(100);

        public bool IsInteger = true;

        public StatsData(string name, string description, bool isInteger)
        {
            Name = name;
            Description = description;
            IsInteger = isInteger;
        }

        public static void LoadStatsContent()
        {
            statsDictionary.Add("s_time", new StatsData("stat_time_name", null, true));
            statsDictionary.Add("s_asteroidsDestroyed", new StatsData("stat_asteroidsdestroyed_name", null, true));
            statsDictionary.Add("s_planetsDestroyed", new StatsData("stat_planetsdestroyed_name", null, true));
            statsDictionary.Add("s_starsDestroyed", new StatsData("stat_starsdestroyed_name", null, true));
            statsDictionary.Add("s_shipsDestroyedByYourLife", new StatsData("stat_shipsdestroyedbyyourlife_name", null, true));
            statsDictionary.Add("s_mostAsteroidsAroundPlanet", new StatsData("stat_mostasteroidsaroundplanet_name", null, true));
            statsDictionary.Add("s_fastestSpeedCycle", new StatsData("stat_fastestspeedcycle_name", null, true));
            statsDictionary.Add("s_largestMultiStarSystem", new StatsData("stat_largestMultiStarSystem_name", null, true));
            statsDictionary.Add("s_travelDistance", new StatsData("stat_traveldistance_name", null, true));

            // A snapshot taken between the two groups of Add calls. Moving this loop below the
            // challenge entries would pull them into AllSteamStats too.
            AllSteamStats = new List<string>(statsDictionary.Count);

            foreach (KeyValuePair<string, StatsData> pair in statsDictionary)
            {
                // Every Add above passes a new object, so this check passes for all nine entries.
                if (pair.Value != null)
                {
                    AllSteamStats.Add(pair.Key);
                }
            }

            statsDictionary.Add("s_concertEncore", new StatsData(null, "challenge_units_hits", true));
            statsDictionary.Add("s_planetSurvival", new StatsData(null, "challenge_units_kills", true));
            statsDictionary.Add("s_stayYoung", new StatsData(null, null, true));
            statsDictionary.Add("s_planetStealer", new StatsData(null, "challenge_units_stolen", true));
            statsDictionary.Add("s_getawayAgain", new StatsData(null, "challenge_units_damage", true));
            statsDictionary.Add("s_darkDodger", new StatsData(null, null, true));
            statsDictionary.Add("s_atom", new StatsData(null, null, true));
            statsDictionary.Add("s_slingshot", new StatsData(null, null, true));
            statsDictionary.Add("s_starDuel", new StatsData(null, null, true));
            statsDictionary.Add("s_geometry", new StatsData(null, "challenge_units_collisions", true));
            statsDictionary.Add("s_snowFight", new StatsData(null, "challenge_units_points", true));

            // These lists cover all twenty stats. Since every entry is integer, AllFloatStats ends
            // up empty.
            AllStats = new List<string>(statsDictionary.Count);
            AllIntegerStats = new List<string>(statsDictionary.Count);
            AllFloatStats = new List<string>(statsDictionary.Count);

            // List order follows Dictionary enumeration, which the framework does not guarantee to
            // be insertion order.
            foreach (KeyValuePair<string, StatsData> pair in statsDictionary)
            {
                if (pair.Value != null)
                {
                    AllStats.Add(pair.Key);

                    if (pair.Value.IsInteger)
                    {
                        AllIntegerStats.Add(pair.Key);
                    }
                    else
                    {
                        AllFloatStats.Add(pair.Key);
                    }
                }
            }
        }

        /// <summary>
        /// An unknown key throws, and a key mapped to null gives 0. After SetInteger("s_time", 42),
        /// this returns 42.
        /// </summary>
        public static int GetInteger(string name)
        {
            if (!statsDictionary.ContainsKey(name))
            {
                throw new Exception("Stat name not found in dictionary: " + name);
            }


            if (statsDictionary[name] == null)
            {
                return 0;
            }

            return statsDictionary[name].IntegerValue;
        }

        public static void SetInteger(string name, int value)
        {
            if (!statsDictionary.ContainsKey(name))
            {
                throw new Exception("Stat name not found in dictionary: " + name);
            }

            if (statsDictionary[name] == null)
            {
                return;
            }

            statsDictionary[name].IntegerValue = value;
        }

        /// <summary>
        /// Plain int addition, which wraps on overflow unless checked arithmetic is enabled.
        /// </summary>
        public static void IncrementInteger(string name, int addToValue)
        {
            if (!statsDictionary.ContainsKey(name))
            {
                throw new Exception("Stat name not found in dictionary: " + name);
            }

            if (statsDictionary[name] == null)
            {
                return;
            }

            statsDictionary[name].IntegerValue = statsDictionary[name].IntegerValue + addToValue;
        }

        /// <summary>
        /// Reads FloatValue, which remains 0 for every stat registered here, since all are integer.
        /// </summary>
        public static float GetFloat(string name)
        {
            if (!statsDictionary.ContainsKey(name))
            {
                throw new Exception("Stat name not found in dictionary: " + name);
            }

            if (statsDictionary[name] == null)
            {
                return 0;
            }

            return statsDictionary[name].FloatValue;
        }

        public static void SetFloat(string name, float value)
        {
            if (!statsDictionary.ContainsKey(name))
            {
                throw new Exception("Stat name not found in dictionary: " + name);
            }

            if (statsDictionary[name] == null)
            {
                return;
            }

            statsDictionary[name].FloatValue = value;
        }

        /// <summary>
        /// Adds to FloatValue without checking IsInteger, so the call also works on integer stats.
        /// </summary>
        public static void IncrementFloat(string name, float addToValue)
        {
            if (!statsDictionary.ContainsKey(name))
            {
                throw new Exception("Stat name not found in dictionary: " + name);
            }

            if (statsDictionary[name] == null)
            {
                return;
            }

            statsDictionary[name].FloatValue = statsDictionary[name].FloatValue + addToValue;
        }

        /// <summary>
        /// Returns the Name key, which is null for every challenge stat because they are registered
        /// without one.
        /// </summary>
        public static string GetName(string name)
        {
            if (!statsDictionary.ContainsKey(name))
            {
                throw new Exception("Stat name not found in dictionary: " + name);
            }

            if (statsDictionary[name] == null)
            {
                return null;
            }

            return statsDictionary[name].Name;
        }

        /// <summary>
        /// Returns the units description, which is null for all general stats and for the five
        /// challenge stats registered with none.
        /// </summary>
        public static string GetDescription(string name)
        {
            if (!statsDictionary.ContainsKey(name))
            {
                throw new Exception("Stat name not found in dictionary: " + name);
            }

            if (statsDictionary[name] == null)
            {
                return null;
            }

            return statsDictionary[name].Description;
        }

        /// <summary>
        /// Copies all twenty integers into Main.CurrentSaveGame through GetInteger, so it throws if
        /// LoadStatsContent has not registered the keys.
        /// </summary>
        public static void SaveStatsToSavegame()
        {
            SaveGame SE = Main.CurrentSaveGame;

            SE.stat_time = GetInteger("s_time");
            SE.stat_travelDistance = GetInteger("s_travelDistance");
            SE.stat_asteroidsDestroyed = GetInteger("s_asteroidsDestroyed");
            SE.stat_planetsDestroyed = GetInteger("s_planetsDestroyed");
            SE.stat_starsDestroyed = GetInteger("s_starsDestroyed");
            SE.stat_fastestSpeedCycle = GetInteger("s_fastestSpeedCycle");
            SE.stat_mostAsteroidsAroundPlanet = GetInteger("s_mostAsteroidsAroundPlanet");
            SE.stat_largestMultiStarSystem = GetInteger("s_largestMultiStarSystem");
            SE.stat_shipsDestroyedByOwnLife = GetInteger("s_shipsDestroyedByYourLife");

            SE.stat_c_concertEncore_hits = GetInteger("s_concertEncore");
            SE.stat_c_planetSurvival_time = GetInteger("s_planetSurvival");
            SE.stat_c_stayYoung_time = GetInteger("s_stayYoung");
            SE.stat_c_planetStealer_count = GetInteger("s_planetStealer");
            SE.stat_c_getawayAgain_hits = GetInteger("s_getawayAgain");
            SE.stat_c_darkDodger_time = GetInteger("s_darkDodger");
            SE.stat_c_atom_time = GetInteger("s_atom");
            SE.stat_c_slingshot_time = GetInteger("s_slingshot");
            SE.stat_c_starDuel_time = GetInteger("s_starDuel");
            SE.stat_c_geometry_time = GetInteger("s_geometry");
            SE.stat_c_snowFight_points = GetInteger("s_snowFight");
        }

        /// <summary>
        /// Restores only the nine general stats. Challenge values in memory are left as they are.
        /// </summary>
        public static void LoadGameStatsFromSavegame()
        {
            SaveGame SE = Main.CurrentSaveGame;

            SetInteger("s_time", SE.stat_time);
            SetInteger("s_travelDistance", SE.stat_travelDistance);
            SetInteger("s_asteroidsDestroyed", SE.stat_asteroidsDestroyed);
            SetInteger("s_planetsDestroyed", SE.stat_planetsDestroyed);
            SetInteger("s_starsDestroyed", SE.stat_starsDestroyed);
            SetInteger("s_fastestSpeedCycle", SE.stat_fastestSpeedCycle);
            SetInteger("s_mostAsteroidsAroundPlanet", SE.stat_mostAsteroidsAroundPlanet);
            SetInteger("s_largestMultiStarSystem", SE.stat_largestMultiStarSystem);
            SetInteger("s_shipsDestroyedByYourLife", SE.stat_shipsDestroyedByOwnLife);
        }

        /// <summary>
        /// Restores the eleven challenge stats from the save game, overwriting their in-memory
        /// values. It throws the same way for unregistered keys.
        /// </summary>
        public static void LoadChallengeStatsFromSavegame()
        {
            SaveGame SE = Main.CurrentSaveGame;

            SetInteger("s_concertEncore", SE.stat_c_concertEncore_hits);
            SetInteger("s_planetSurvival", SE.stat_c_planetSurvival_time);
            SetInteger("s_stayYoung", SE.stat_c_stayYoung_time);
            SetInteger("s_planetStealer", SE.stat_c_planetStealer_count);
            SetInteger("s_getawayAgain", SE.stat_c_getawayAgain_hits);
            SetInteger("s_darkDodger", SE.stat_c_darkDodger_time);
            SetInteger("s_atom", SE.stat_c_atom_time);
            SetInteger("s_slingshot", SE.stat_c_slingshot_time);
            SetInteger("s_starDuel", SE.stat_c_starDuel_time);
            SetInteger("s_geometry", SE.stat_c_geometry_time);
            SetInteger("s_snowFight", SE.stat_c_snowFight_points);
        }

    }
}
