/*
 * Checks that a save game written to disk by Main reads back with the same values, that a new save
 * game starts with the right challenge records, and how story mission completion decides god mode.
 * The static constructor loads the content once for the whole class. LoadDefaultSaveGame then
 * gives each test a fresh default save game to start from. Main is used only inside
 * GraphicsThread.Run. Tests in the shared "Main.CurrentSaveGame" collection run one at a time, so
 * they never change the static save game or World.SpawnMode at the same moment.
 */
using System;
using System.IO;
using System.Reflection;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Solar2.Tests
{
    /// <summary>
    /// The save game as Main writes and reads it, the challenge
    /// records a save game starts with, and the mission trees that unlock god mode. Main is a Game: it is made on
    /// the graphics thread, under Xvfb.
    /// </summary>
    [Collection("Main.CurrentSaveGame")]
    public class SaveGameTests
    {
        /// <summary>
        /// Resolved against the working directory. The round-trip test deletes this folder first,
        /// so its search for solar_save_game can only find the file this run writes.
        /// </summary>
        static readonly string saveFolder = Path.GetFullPath("UserData");

        /// <summary>
        /// A static constructor runs once, before the first test in the class uses it, so mission,
        /// objective and stats content is not reloaded for every test.
        /// </summary>
        static SaveGameTests()
        {
            MissionData.LoadMissionsContent();
            ObjectiveData.LoadObjectivesContent();
            StatsData.LoadStatsContent();
            MissionTrees.InitMissionTrees();
        }

        /// <summary>
        /// Starts from a first run's save game: no mission or objective completed.
        /// </summary>
        static void LoadDefaultSaveGame()
        {
            Main.CurrentSaveGame = SaveGame.CreateDefault();
            // Called after the assignment, so mission and objective state is read from the fresh
            // save game and not from one left by an earlier test.
            MissionData.LoadMissionsFromSavegame();
            ObjectiveData.LoadObjectivesFromSavegame();
        }

        [Fact]
        public void SaveGameComesBackAsMainWroteIt()
        {
            LoadDefaultSaveGame();
            if (Directory.Exists(saveFolder))
            {
                Directory.Delete(saveFolder, true);
            }
            Exception refused = null;
            GraphicsThread.Run(main =>
            {
                {
                    // The third argument sorts the completion. m_assassin1, completed without
                    // cheats, is expected in completeMissions, while c_atom, completed with
                    // cheats, is expected in completeMissionsWithCheats.
                    MissionData.SetCompleted("m_assassin1", true, false);
                    MissionData.SetCompleted("c_atom", true, true);
                    ObjectiveData.SetCompleted("o_ninja", true);
                    // The asserts expect s_atom to come back as stat_c_atom_time, and s_time as
                    // stat_time.
                    StatsData.SetInteger("s_atom", 21000);
                    StatsData.SetInteger("s_time", 3600);
                    Main.CurrentSaveGame.bodiesPlayedAs.Add(BodyType.Star);
                    Main.CurrentSaveGame.SavedOptions().musicVolume = 0.25f;
                    Main.CurrentSaveGame.systemSlots[3] = new SavedBody { type = BodyType.Star, mass = 2000f };
                    Main.CurrentSaveGame.systemSlots[3].moons.Add(new SavedBody { type = BodyType.Planet, relativePosition = new Vector2(30f, -40f) });
                    // These two values live outside the save game, so the asserts only pass if
                    // SaveTheGame copies them into the file.
                    main.CurrentResolution = ResolutionOption.R1280x720;
                    World.SpawnMode = SpawnMode.HoldDown;

                    main.SaveTheGame();

                    // The in-memory state is reset before reading, so the later asserts can only
                    // be satisfied by values read from the file.
                    Main.CurrentSaveGame = SaveGame.CreateDefault();
                    World.SpawnMode = SpawnMode.Off;
                    // Single throws if no file or more than one file matches.
                    string file = Directory.GetFiles(saveFolder, "solar_save_game", SearchOption.AllDirectories).Single();
                    using (FileStream stream = File.OpenRead(file))
                    {
                        typeof(Main).GetMethod("DeserializeTest", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { stream });
                    }

                    // A save file replaced by one holding other types is refused, not read
                    using (MemoryStream replaced = new MemoryStream())
                    {
                        new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(replaced, new System.Text.StringBuilder("not a save game"));
                        replaced.Position = 0;
                        // Invoke wraps the thrown exception in a TargetInvocationException, which
                        // is why the check below looks at InnerException.
                        refused = Record.Exception(() => typeof(Main).GetMethod("DeserializeTest", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { replaced }));
                    }
                }
            });
            SaveGame loaded = Main.CurrentSaveGame;
            Assert.IsType<System.Runtime.Serialization.SerializationException>(refused.InnerException);

            Assert.Equal(new[] { "m_assassin1" }, loaded.completeMissions);
            Assert.Equal(new[] { "c_atom" }, loaded.completeMissionsWithCheats);
            Assert.Equal(new[] { "o_ninja" }, loaded.completeObjectives);
            Assert.Equal(new[] { BodyType.Star }, loaded.bodiesPlayedAs);
            // One completed story mission out of StoryAllMissions.Count, compared to five decimal
            // places.
            Assert.Equal(1.0 / MissionTrees.StoryAllMissions.Count, loaded.highestMissionCompletionRatio, 5);
            Assert.Equal(21000, loaded.stat_c_atom_time);
            Assert.Equal(3600, loaded.stat_time);
            Assert.Equal(0.25f, loaded.SavedOptions().musicVolume);
            Assert.Equal(ResolutionOption.R1280x720, loaded.SavedOptions().resolutionOption);
            Assert.Equal(Main.systemSlotLength, loaded.systemSlots.Length);
            Assert.Null(loaded.systemSlots[0]);
            Assert.Equal(2000f, loaded.systemSlots[3].mass);
            Assert.Equal(new Vector2(30f, -40f), loaded.systemSlots[3].moons[0].relativePosition);
            Assert.Equal(SpawnMode.HoldDown, World.SpawnMode);

            // Resets the spawn mode so later tests in the collection start with it off.
            World.SpawnMode = SpawnMode.Off;
        }

        [Fact]
        public void LowerIsBetterChallengesHaveNoRecordUntilCompleted()
        {
            SaveGame save = SaveGame.CreateDefault();
            // For a lower-is-better record such as hits, int.MaxValue stands for no record yet.
            // Planet survival starts at 0 instead.
            Assert.Equal(int.MaxValue, save.stat_c_concertEncore_hits);
            Assert.Equal(0, save.stat_c_planetSurvival_time);

            save.completeMissions.Add("c_concertEncore");
            save.stat_c_concertEncore_hits = 0;
            save.stat_c_starDuel_time = 0;
            // c_concertEncore is completed, so its 0 is kept. c_starDuel is not completed, so its
            // 0 is put back to int.MaxValue.
            save.CheckChallengeStatDefaults();

            Assert.Equal(0, save.stat_c_concertEncore_hits);
            Assert.Equal(int.MaxValue, save.stat_c_starDuel_time);
        }

        [Fact]
        public void GodModeUnlocksWithTheEndOfEveryTreeAndTheFinalBoss()
        {
            LoadDefaultSaveGame();
            foreach (string mission in MissionTrees.StoryEndTierMissions)
            {
                MissionData.SetCompleted(mission, true, false);
            }
            // Even when cheated completions are counted, finishing every end-tier mission without
            // m_finalBoss is not enough.
            Assert.False(MissionTrees.StoryAllMissionsComplete(true));

            MissionData.SetCompleted("m_finalBoss", true, true);
            // The boss was completed with cheats, so it counts only when the argument is true.
            Assert.False(MissionTrees.StoryAllMissionsComplete(false));
            Assert.True(MissionTrees.StoryAllMissionsComplete(true));

            // Completing the boss again without cheats makes it count in the no-cheat case too.
            MissionData.SetCompleted("m_finalBoss", true, false);
            Assert.True(MissionTrees.StoryAllMissionsComplete(false));

            bool didCheat;
            // The assert expects 12 completions and no cheating, since the boss has now been
            // completed without cheats.
            Assert.Equal(12f / MissionTrees.StoryAllMissions.Count, MissionTrees.StoryCompletionRatio(out didCheat), 5);
            Assert.False(didCheat);
        }
    }
}
