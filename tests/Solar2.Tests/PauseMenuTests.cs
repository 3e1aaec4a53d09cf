using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Solar2.Tests
{
    /// <summary>
    /// The pause menu's screens as the player uses them with the mouse. The font is TextBoxTests' one, made in code:
    /// every character is 10 wide and lines are 20 high.
    /// </summary>
    [Collection("Main.CurrentSaveGame")]
    public class PauseMenuTests
    {
        [Fact]
        public void ChallengeRowIsLaidOutAndClickedWhereItIsDrawn()
        {
            bool started = false;
            GraphicsThread.Run(game =>
            {
                // The challenge screens lay out each row as ChallengeSelectionScreen does
                Epsilon epsilon = new Epsilon();
                game.AddScreen(epsilon);
                ChallengeSelectionPopup row = new ChallengeSelectionPopup(TextBoxTests.MakeFont(), epsilon, () => started = true);
                row.Position = new Vector2(95, 180);
                row.HitAreaOnSet(0, 0, 1090, 42);
                game.RemoveScreen(epsilon);

                Assert.Equal(42, row.HitArea.Height);
                Assert.False(row.MouseClicked(new Vector2(300, 100), true));
                Assert.True(row.MouseClicked(new Vector2(300, 200), true));
            });
            Assert.True(started);
        }

        [Fact]
        public void FirstRunSaveGameKeepsABodyToStartFrom()
        {
            // Exit saves the player's body only while the player controls one (not while respawning), so a first run's
            // save game must come back from Main with a body for Epsilon to start from once the intro is done
            SaveGame loaded = null;
            GraphicsThread.Run(main =>
            {
                SaveGame current = Main.CurrentSaveGame;
                Main.CurrentSaveGame = SaveGame.CreateDefault();
                using (MemoryStream stream = new MemoryStream())
                {
                    typeof(Main).GetMethod("SerializeTest", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { stream });
                    stream.Position = 0;
                    typeof(Main).GetMethod("DeserializeTest", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { stream });
                }
                loaded = Main.CurrentSaveGame;
                Main.CurrentSaveGame = current;
            });

            Assert.Equal(BodyType.Asteroid, loaded.player.type);
            Assert.Equal(AsteroidType.Normal, loaded.player.asteroidType);
            Assert.Equal(255, new Color(loaded.player.color1).A);
        }
    }
}
