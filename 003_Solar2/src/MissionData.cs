/*
 * Keeps a static registry of missions keyed by string identifier, holding display text, an icon
 * index and two completion flags for each. LoadMissionsContent fills the registry and must run
 * before any other static member, since lookups of unknown keys throw and AllMissions is null
 * until then. The query and set methods read and write the flags in place. The save/load pair
 * copies the flags to and from the completion lists of Main.CurrentSaveGame. Completion with and
 * without cheats is tracked separately, so a mission finished only with cheats still reports
 * IsCompleted as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solar2
{
    public class MissionData
    {
        public string Name;
        public string Description;
        public int iconAnimIndex;

        /// <summary>
        /// The two flags are independent; SetCompleted chooses which one to write through its
        /// wasCheating argument.
        /// </summary>
        public bool MissionCompleted;
        public bool MissionCheatCompleted;

        public MissionData(string name, string description, int iconAnimIndex)
        {
            Name = name;
            Description = description;
            this.iconAnimIndex = iconAnimIndex;
        }

        //Used for story mission, no names or descriptions!
        public MissionData()
        { 
        }

        /// <summary>
        /// Story missions with the m_ prefix use the empty constructor, so their Name and
        /// Description stay null. Challenges with the c_ prefix get localised text from Strung.Get
        /// and icon index 0. Dictionary.Add throws on a duplicate key, so a second call fails on
        /// the first entry.
        /// </summary>
        public static void LoadMissionsContent()
        {
            missionsDictionary.Add("m_introCutscene", new MissionData());
            missionsDictionary.Add("m_trialMission", new MissionData());
            missionsDictionary.Add("m_introduction", new MissionData());
            missionsDictionary.Add("m_introPlanet", new MissionData());
            missionsDictionary.Add("m_introLife", new MissionData());
            missionsDictionary.Add("m_introStar", new MissionData());
            missionsDictionary.Add("m_introRespawn", new MissionData());
            missionsDictionary.Add("m_introBlackHole", new MissionData());
            missionsDictionary.Add("m_introSaved", new MissionData());
            missionsDictionary.Add("m_assassin1", new MissionData());
            missionsDictionary.Add("m_assassin2", new MissionData());
            missionsDictionary.Add("m_assassin3", new MissionData());
            missionsDictionary.Add("m_missileAvoider1", new MissionData());
            missionsDictionary.Add("m_missileAvoider2", new MissionData());
            missionsDictionary.Add("m_kamikaze1", new MissionData());
            missionsDictionary.Add("m_kamikaze2", new MissionData());
            missionsDictionary.Add("m_starDodger", new MissionData());
            missionsDictionary.Add("m_bestFriend", new MissionData());
            missionsDictionary.Add("m_xenosPlanet1", new MissionData());
            missionsDictionary.Add("m_xenosPlanet2", new MissionData());
            missionsDictionary.Add("m_xenosPlanet3", new MissionData());
            missionsDictionary.Add("m_duelPlanet1", new MissionData());
            missionsDictionary.Add("m_duelPlanet2", new MissionData());
            missionsDictionary.Add("m_pruning1", new MissionData());
            missionsDictionary.Add("m_pruning2", new MissionData());
            missionsDictionary.Add("m_planetDodger", new MissionData());
            missionsDictionary.Add("m_untouchablePlanet", new MissionData());
            missionsDictionary.Add("m_orbitFixer", new MissionData());
            missionsDictionary.Add("m_xenosStar1", new MissionData());
            missionsDictionary.Add("m_xenosStar2", new MissionData());
            missionsDictionary.Add("m_xenosStar3", new MissionData());
            missionsDictionary.Add("m_duelStar2", new MissionData());
            missionsDictionary.Add("m_duelStar3", new MissionData());
            missionsDictionary.Add("m_duelStar4", new MissionData());
            missionsDictionary.Add("m_stripperStar", new MissionData());
            missionsDictionary.Add("m_untouchableStar", new MissionData());
            missionsDictionary.Add("m_getaway", new MissionData());
            missionsDictionary.Add("m_lifeProtector1", new MissionData());
            missionsDictionary.Add("m_planetStealer1", new MissionData());
            missionsDictionary.Add("m_planetStealer2", new MissionData());
            missionsDictionary.Add("m_finalBossMessage", new MissionData());
            missionsDictionary.Add("m_finalBoss", new MissionData());
            missionsDictionary.Add("c_concertEncore", new MissionData(Power.Strung.Get("challenge_concertencore_name"), Power.Strung.Get("challenge_concertencore_description"), 0)); 
            missionsDictionary.Add("c_planetSurvival", new MissionData(Power.Strung.Get("challenge_planetsurvival_name"), Power.Strung.Get("challenge_planetsurvival_description"), 0));
            missionsDictionary.Add("c_stayYoung", new MissionData(Power.Strung.Get("challenge_stayyoung_name"), Power.Strung.Get("challenge_stayyoung_description"), 0));
            missionsDictionary.Add("c_planetStealer", new MissionData(Power.Strung.Get("challenge_planetstealer_name"), Power.Strung.Get("challenge_planetstealer_description"), 0));
            missionsDictionary.Add("c_getawayAgain", new MissionData(Power.Strung.Get("challenge_getawayagain_name"), Power.Strung.Get("challenge_getawayagain_description"), 0));
            missionsDictionary.Add("c_darkDodger", new MissionData(Power.Strung.Get("challenge_darkdodger_name"), Power.Strung.Get("challenge_darkdodger_description"), 0));
            missionsDictionary.Add("c_atom", new MissionData(Power.Strung.Get("challenge_atom_name"), Power.Strung.Get("challenge_atom_description"), 0));
            missionsDictionary.Add("c_slingshot", new MissionData(Power.Strung.Get("challenge_slingshot_name"), Power.Strung.Get("challenge_slingshot_description"), 0));
            missionsDictionary.Add("c_starDuel", new MissionData(Power.Strung.Get("challenge_starduel_name"), Power.Strung.Get("challenge_starduel_description"), 0));
            missionsDictionary.Add("c_geometry", new MissionData(Power.Strung.Get("challenge_geometry_name"), Power.Strung.Get("challenge_geometry_description"), 0));
            missionsDictionary.Add("c_snowFight", new MissionData(Power.Strung.Get("challenge_snowfight_name"), Power.Strung.Get("challenge_snowfight_description"), 0));

            // Build list of all missions
            AllMissions = new List<string>(missionsDictionary.Count);
            // Every entry added above is non-null, so AllMissions ends up holding every registered
            // key.
            foreach (var pair in missionsDictionary)
                if (pair.Value != null)
                    AllMissions.Add(pair.Key);
            


        }

        //Mission Dictionary
        static Dictionary<string, MissionData> missionsDictionary = new Dictionary<string, MissionData>(50);
        /// <summary>
        /// Null until LoadMissionsContent builds it.
        /// </summary>
        public static List<string> AllMissions;

        /// <summary>
        /// An unknown key throws rather than returning false, so a mistyped identifier surfaces at
        /// once; a null entry reads as not completed.
        /// </summary>
        public static bool IsCompleted(string misName)
        {
           if (!missionsDictionary.ContainsKey(misName))
               throw new Exception("MissionDictionary does not contain: " + misName);
           if (missionsDictionary[misName] == null)
               return false;
           return missionsDictionary[misName].MissionCompleted;
        }

        /// <summary>
        /// Same rules as IsCompleted, but reads the cheat flag.
        /// </summary>
        public static bool IsCheatCompleted(string misName)
        {
            if (!missionsDictionary.ContainsKey(misName))
                throw new Exception("MissionDictionary does not contain: " + misName);
            if (missionsDictionary[misName] == null)
                return false;
            return missionsDictionary[misName].MissionCheatCompleted;
        }

        /// <summary>
        /// Writes only one flag: the cheat flag when wasCheating is true, otherwise the clean one.
        /// Passing isCompleted false clears that flag. Example: SetCompleted("c_atom", true, true)
        /// leaves IsCompleted false while IsEitherCompleted becomes true.
        /// </summary>
        public static void SetCompleted(string misName, bool isCompleted, bool wasCheating)
        {
            if (!missionsDictionary.ContainsKey(misName))
                throw new Exception("MissionDictionary does not contain: " + misName);
            if (missionsDictionary[misName] == null)
                return;

            if(wasCheating)
                missionsDictionary[misName].MissionCheatCompleted = isCompleted;
            else
                missionsDictionary[misName].MissionCompleted = isCompleted;
        }

        /// <summary>
        /// Is true if the mission is either completed or completed with cheats.
        /// </summary>
        /// <param name="misName"></param>
        /// <returns></returns>
        public static bool IsEitherCompleted(string misName)
        {
            // Both calls throw on an unknown key; the first throws before the second is reached.
            return IsCompleted(misName) || IsCheatCompleted(misName);
        }

        /// <summary>
        /// Returns null for story missions, whose names were never set.
        /// </summary>
        public static string GetName(string name)
        {
            if (!missionsDictionary.ContainsKey(name))
                throw new Exception("Mission not found in dictionary: " + name);
            if (missionsDictionary[name] == null)
                return null;
            return missionsDictionary[name].Name;
        }
        
        public static string GetDescription(string name)
        {
            if (!missionsDictionary.ContainsKey(name))
                throw new Exception("Mission not found in dictionary: " + name);
            if (missionsDictionary[name] == null)
                return null;
            return missionsDictionary[name].Description;
        }

        #region Save/Load

        /// <summary>
        /// Rewrites the save's completion lists from the registry. The clean list is cleared and
        /// refilled, so it ends up holding exactly the completed keys. The cheat list is not
        /// cleared: its keys are added or removed one by one, and any key absent from the registry
        /// stays in it.
        /// </summary>
        public static void SaveMissionsToSavegame()
        {
            Main.CurrentSaveGame.completeMissions.Clear();
            foreach (var pair in missionsDictionary)
            {
                if (pair.Value.MissionCompleted)
                {
                    if (!Main.CurrentSaveGame.completeMissions.Contains(pair.Key))
                        Main.CurrentSaveGame.completeMissions.Add(pair.Key);
                }
                else
                {
                    if (Main.CurrentSaveGame.completeMissions.Contains(pair.Key))
                        Main.CurrentSaveGame.completeMissions.Remove(pair.Key);
                }

                if (pair.Value.MissionCheatCompleted)
                {
                    if (!Main.CurrentSaveGame.completeMissionsWithCheats.Contains(pair.Key))
                        Main.CurrentSaveGame.completeMissionsWithCheats.Add(pair.Key);
                }
                else
                {
                    if (Main.CurrentSaveGame.completeMissionsWithCheats.Contains(pair.Key))
                        Main.CurrentSaveGame.completeMissionsWithCheats.Remove(pair.Key);
                }

            }
        }

        /// <summary>
        /// Overwrites both flags on every registered mission from the save's lists, so a key
        /// missing from a list resets that flag to false. Saved keys with no registry entry are
        /// ignored. LoadMissionsContent must run first, or the loop has nothing to set.
        /// </summary>
        public static void LoadMissionsFromSavegame()
        {
            foreach (var pair in missionsDictionary)
            {
                if (Main.CurrentSaveGame.completeMissions.Contains(pair.Key))
                    pair.Value.MissionCompleted = true;
                else
                    pair.Value.MissionCompleted = false;

                if (Main.CurrentSaveGame.completeMissionsWithCheats.Contains(pair.Key))
                    pair.Value.MissionCheatCompleted = true;
                else
                    pair.Value.MissionCheatCompleted = false;
            }
        }
        
        /// <summary>
        /// Keeps the best story completion ratio ever reached, so the stored value only rises.
        /// Example: a stored 0.6 and a current 0.4 keep 0.6. Whether cheats were used comes back
        /// through didCheat but is not looked at here.
        /// </summary>
        public static void UpdateHighestMissionCompletionRatio()
        {
            double ratio;
            bool didCheat;
            ratio = MissionTrees.StoryCompletionRatio(out didCheat);

            Main.CurrentSaveGame.highestMissionCompletionRatio = Math.Max(ratio, Main.CurrentSaveGame.highestMissionCompletionRatio);
        }
        #endregion 

    }
}
