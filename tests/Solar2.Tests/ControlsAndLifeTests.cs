/*
 * Checks four things: a controls file sets only the keys it names, a malformed line or an unknown
 * key throws, an UpgradeStat climbs the life experience table one level per step, and a
 * StateManager passes time only to its active state. Each controls test writes its lines to a new
 * temporary file through WriteFile and gives that path to CustomControls.ReadCustomControls.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Solar2.Tests
{
    /// <summary>
    /// controls.txt, a life planet's experience levels and the ships' states.
    /// </summary>
    public class ControlsAndLifeTests
    {
        /// <summary>
        /// Writes the lines to a fresh temporary file, one line each, and returns its path, so each
        /// read gets its own file.
        /// </summary>
        static string WriteFile(params string[] lines)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void ControlsFileSetsTheKeysItNamesAndKeepsTheOthers()
        {
            // The reader must skip the comment line and the blank line and trim the spaces around
            // the name and the key. The lowercase "a" must still give Keys.A.
            CustomControls controls = CustomControls.ReadCustomControls(WriteFile(
                "// move with the left hand", "", "Left=a", " SmallestAbsorb = Space ", "Spawn1=NumPad1"));

            Assert.Equal(Keys.A, controls.Left);
            Assert.Equal(Keys.Space, controls.SmallestAbsorb);
            Assert.Equal(Keys.NumPad1, controls.Spawn1);
            // Controls the file does not name keep their defaults, Right and Delete here.
            Assert.Equal(Keys.Right, controls.Right);
            Assert.Equal(Keys.Delete, controls.MissionAbort);
        }

        [Fact]
        public void ControlsFileWithAnUnknownControlOrKeyFails()
        {
            // An unknown control name and a line without '=' must give FormatException. An unknown
            // key name must give ArgumentException instead.
            Assert.Throws<FormatException>(() => CustomControls.ReadCustomControls(WriteFile("Jump=Space")));
            Assert.Throws<FormatException>(() => CustomControls.ReadCustomControls(WriteFile("Left")));
            Assert.Throws<ArgumentException>(() => CustomControls.ReadCustomControls(WriteFile("Left=Joystick")));
        }

        [Fact]
        public void LifeClimbsALevelForEachStepOfItsTableUpToTheTop()
        {
            // The table's whole span is 20 experience, as TotalExperienceInRelative reports below.
            UpgradeStat xp = new UpgradeStat(true, GameStats.Life_XPLevels);

            // 5.9 leaves the level at 1. The next 0.1 makes 6 and lifts it to 2, so reaching a
            // step exactly counts.
            xp.AddExperience(5.9f);
            Assert.Equal(1, xp.Level);
            xp.AddExperience(0.1f);
            Assert.Equal(2, xp.Level);
            // Far more than the table holds: the level stops at the top, 4, and experience is
            // capped at the table's total of 20.
            xp.AddExperience(100f);
            Assert.Equal(4, xp.Level);
            Assert.Equal(20f, xp.Experience);
            Assert.Equal(xp.Experience, xp.MaxExperience);
            Assert.Equal(20f, UpgradeStat.TotalExperienceInRelative(GameStats.Life_XPLevels));

            // Setting the experience back lowers the level as well, here to 0.
            xp.SetExperience(0f);
            Assert.Equal(0, xp.Level);
        }

        [Fact]
        public void OnlyTheActiveStateIsUpdated()
        {
            // Each state's update delegate adds the elapsed time it is given to its own counter,
            // so the counters show which state got each Update.
            float idle = 0f, attacking = 0f;
            StateManager states = new StateManager();
            states.AddState(0, null, elapsed => idle += elapsed, null);
            states.AddState(1, null, elapsed => attacking += elapsed, null);

            // State 0 is active before any ChangeToState, so this first second goes to idle.
            states.Update(1f);
            states.ChangeToState(1);
            states.Update(2f);
            // No state was added under 5. Changing to it is still accepted and ActiveState reports
            // it, but the next Update reaches neither delegate.
            states.ChangeToState(5);
            states.Update(4f);

            Assert.Equal(5, states.ActiveState);
            Assert.Equal(1f, idle);
            Assert.Equal(2f, attacking);
        }
    }
}
