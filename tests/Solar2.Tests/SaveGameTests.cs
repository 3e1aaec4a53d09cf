using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Xna.Framework;
using Xunit;

namespace Solar2.Tests
{
    /// <summary>
    /// The save game as Main writes and reads it, the challenge records it starts with, and the mission
    /// trees that unlock god mode from the completed missions.
    /// </summary>
    public class SaveGameTests
    {
        static SaveGameTests()
        {
            MissionData.LoadMissionsContent();
            MissionTrees.InitMissionTrees();
        }

        /// <summary>
        /// Main's BinaryFormatter as its constructor sets it up: its binder and its Vector2 surrogate.
        /// </summary>
        static BinaryFormatter MainSerializer()
        {
            Assembly game = typeof(Main).Assembly;
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
            formatter.Binder = (SerializationBinder)Activator.CreateInstance(game.GetType("Solar2.BinarySerializationBinder"), true);
            formatter.SurrogateSelector = (ISurrogateSelector)game.GetType("Solar2.Vector2SerializationSurrogate").GetMethod("CreateSelector").Invoke(null, null);
            return formatter;
        }

        [Fact]
        public void SaveGameComesBackAsItWasWritten()
        {
            SaveGame save = SaveGame.CreateDefault();
            save.completeMissions.Add("m_assassin1");
            save.completeMissionsWithCheats.Add("c_atom");
            save.completeObjectives.Add("o_ninja");
            save.bodiesPlayedAs.Add(BodyType.Star);
            save.highestMissionCompletionRatio = 0.5;
            save.stat_c_atom_time = 21000;
            save.SavedOptions().musicVolume = 0.25f;
            save.SavedOptions().resolutionOption = ResolutionOption.R1280x720;
            save.systemSlots[3] = new SavedBody { type = BodyType.Star, mass = 2000f };
            save.systemSlots[3].moons.Add(new SavedBody { type = BodyType.Planet, relativePosition = new Vector2(30f, -40f) });
            World.SpawnMode = SpawnMode.HoldDown;

            MemoryStream stream = new MemoryStream();
            save.BeforeSerialize();
            MainSerializer().Serialize(stream, save);
            World.SpawnMode = SpawnMode.Off;
            stream.Position = 0;
            SaveGame loaded = (SaveGame)MainSerializer().Deserialize(stream);
            loaded.AfterDeSerialize();

            Assert.Equal(new[] { "m_assassin1" }, loaded.completeMissions);
            Assert.Equal(new[] { "c_atom" }, loaded.completeMissionsWithCheats);
            Assert.Equal(new[] { "o_ninja" }, loaded.completeObjectives);
            Assert.Equal(new[] { BodyType.Star }, loaded.bodiesPlayedAs);
            Assert.Equal(0.5, loaded.highestMissionCompletionRatio);
            Assert.Equal(21000, loaded.stat_c_atom_time);
            Assert.Equal(0.25f, loaded.SavedOptions().musicVolume);
            Assert.Equal(ResolutionOption.R1280x720, loaded.SavedOptions().resolutionOption);
            Assert.Equal(Main.systemSlotLength, loaded.systemSlots.Length);
            Assert.Null(loaded.systemSlots[0]);
            Assert.Equal(2000f, loaded.systemSlots[3].mass);
            Assert.Equal(new Vector2(30f, -40f), loaded.systemSlots[3].moons[0].relativePosition);
            Assert.Equal(SpawnMode.HoldDown, World.SpawnMode);

            World.SpawnMode = SpawnMode.Off;
        }

        [Fact]
        public void LowerIsBetterChallengesHaveNoRecordUntilCompleted()
        {
            SaveGame save = SaveGame.CreateDefault();
            Assert.Equal(int.MaxValue, save.stat_c_concertEncore_hits);
            Assert.Equal(0, save.stat_c_planetSurvival_time);

            save.completeMissions.Add("c_concertEncore");
            save.stat_c_concertEncore_hits = 0;
            save.stat_c_starDuel_time = 0;
            save.CheckChallengeStatDefaults();

            Assert.Equal(0, save.stat_c_concertEncore_hits);
            Assert.Equal(int.MaxValue, save.stat_c_starDuel_time);
        }

        [Fact]
        public void GodModeUnlocksWithTheEndOfEveryTreeAndTheFinalBoss()
        {
            foreach (string mission in MissionTrees.StoryEndTierMissions)
            {
                MissionData.SetCompleted(mission, true, false);
            }
            Assert.False(MissionTrees.StoryAllMissionsComplete(true));

            MissionData.SetCompleted("m_finalBoss", true, true);
            Assert.False(MissionTrees.StoryAllMissionsComplete(false));
            Assert.True(MissionTrees.StoryAllMissionsComplete(true));

            MissionData.SetCompleted("m_finalBoss", true, false);
            Assert.True(MissionTrees.StoryAllMissionsComplete(false));

            bool didCheat;
            Assert.Equal(12f / MissionTrees.StoryAllMissions.Count, MissionTrees.StoryCompletionRatio(out didCheat), 5);
            Assert.False(didCheat);

            foreach (string mission in MissionTrees.StoryEndTierMissions)
            {
                MissionData.SetCompleted(mission, false, false);
            }
            MissionData.SetCompleted("m_finalBoss", false, false);
            MissionData.SetCompleted("m_finalBoss", false, true);
        }
    }
}
