/*
 * Checks engine helpers one at a time with plain numbers: a pooled depth container, a tile grid
 * that follows a position, easing functions and EasedVector, Timer, AdjustableFloat, the Funk
 * factor curves, and Strung's language files. None of these tests needs a graphics device. The
 * Strung tests change the static Strung.Culture and put back the one they found in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;
using Xunit;

namespace Solar2.Tests
{
    /// <summary>
    /// The engine's pools, tiles, easing, timers, adjustable settings and language text.
    /// </summary>
    public class EngineRulesTests
    {
        /// <summary>
        /// Counts its Draw calls, so the pool test can see which objects were drawn.
        /// </summary>
        class Drawn : IDrawableObject
        {
            public int draws;
            public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet) { draws++; }
        }

        /// <summary>
        /// Counts Shifted calls, which the grid makes when it moves a tile to the other side.
        /// </summary>
        class Tile : ITile
        {
            public int shifts;
            public void Shifted() { shifts++; }
        }

        [Fact]
        public void PooledContainerReusesReturnedObjectsAndDrawsOnlyActiveOnes()
        {
            Drawn a = new Drawn(), b = new Drawn();
            PooledDepthContainer<Drawn> pool = new PooledDepthContainer<Drawn>();
            // Objects come out in the order they were filled, so a comes out first. Only objects
            // handed out count towards Count and get drawn.
            pool.FillPool(new[] { a, b });

            Assert.Same(a, pool.GetNewObject());
            pool.Draw(null, null);
            Assert.Equal(1, pool.Count);
            Assert.Equal(new[] { 1, 0 }, new[] { a.draws, b.draws });

            // A returned object goes in behind those still pooled, so b comes out before a. With
            // both out the pool is empty, and one more GetNewObject throws
            // InvalidOperationException.
            pool.ReturnObject(a);
            Assert.Equal(0, pool.Count);
            Assert.Same(b, pool.GetNewObject());
            Assert.Same(a, pool.GetNewObject());
            Assert.True(pool.IsPoolEmpty());
            Assert.Throws<InvalidOperationException>(() => pool.GetNewObject());
        }

        [Fact]
        public void TileGridReusesOnlyTheTilesThatLeaveIt()
        {
            // A 3 by 3 grid of tiles 10 units wide, covering 0..30 while the grid sits at the
            // origin.
            TileManager<Tile> tiles = new TileManager<Tile>(10f, 3, 3);
            // (15, 15) is inside the middle tile of the grid at the origin, so nothing moves and
            // no tile is shifted.
            tiles.UpdateTileLocations(new Vector2(15, 15));
            Assert.All(tiles.GetAllTiles(), t => Assert.Equal(0, t.shifts));

            Tile middle = tiles.GetTileAt(1, 1);
            // Moving 10 to the right, one tile width, moves the grid one column to (10, 0). The
            // old middle tile becomes column 0, and the three tiles of the old column 0 are reused
            // as the new column 2, each shifted once.
            tiles.UpdateTileLocations(new Vector2(25, 15));

            Assert.Equal(new Vector2(10, 0), tiles.GridPosition);
            Assert.Same(middle, tiles.GetTileAt(0, 1));
            for (int y = 0; y < 3; y++)
                Assert.Equal(1, tiles.GetTileAt(2, y).shifts);
            Assert.Equal(3, tiles.GetAllTiles().FindAll(t => t.shifts == 1).Count);
        }

        [Fact]
        public void EasesStartAtTheStartAndEndAtTheTarget()
        {
            // Each ease is called as (time, start, change, duration). At time 0 it must give the
            // start, 5, and at the full duration 2 it must give start plus change, 15.
            EaseFunction[] eases = { Ease.linear, Ease.quadEaseIn, Ease.quadEaseOut, Ease.quadEaseInOut, Ease.cubicEaseIn,
                Ease.cubicEaseOut, Ease.quartEaseOut, Ease.quartEaseInOut, Ease.quintEaseIn, Ease.sineEaseInOut };
            foreach (EaseFunction ease in eases)
            {
                Assert.Equal(5f, ease(0, 5, 10, 2), 4);
                Assert.Equal(15f, ease(2, 5, 10, 2), 4);
            }
            // Halfway through, ease-in is still below half the change and ease-out is already past
            // it.
            Assert.True(Ease.quadEaseIn(1, 0, 1, 2) < 0.5f && Ease.quadEaseOut(1, 0, 1, 2) > 0.5f);

            // Duration 1 with a linear ease. Setting Value starts a move from zero, so 0.5 s gives
            // half the target. A total of 1.1 s passes the duration and ends on the target without
            // overshooting.
            EasedVector vector = new EasedVector(1f, Ease.linear);
            vector.Value = new Vector2(10, 20);
            vector.Update(0.5f);
            Assert.Equal(new Vector2(5, 10), vector.Value);
            vector.Update(0.6f);
            Assert.Equal(new Vector2(10, 20), vector.Value);
        }

        [Fact]
        public void TimersTickEachIntervalAsOftenAsAllowed()
        {
            // Interval 1: 0.6 falls short, and 1.2 in total ticks. The 0.2 left over plus 0.9
            // makes 1.1 and ticks again, so the remainder carries over.
            Timer forever = new Timer(1f);
            Assert.False(forever.Update(0.6f));
            Assert.True(forever.Update(0.6f));
            Assert.True(forever.Update(0.9f));

            // The second argument allows two ticks, so the third Update returns false. Reset()
            // restores both, while after Reset(0, 0) even a full second gives no tick.
            Timer twice = new Timer(0.5f, 2);
            Assert.Equal(new[] { true, true, false }, new[] { twice.Update(0.5f), twice.Update(0.5f), twice.Update(0.5f) });
            twice.Reset();
            Assert.True(twice.Update(0.5f));
            twice.Reset(0, 0);
            Assert.False(twice.Update(1f));

            List<float> intervals = new List<float>();
            // The callback gets 0 and then 2 and always returns 2. The first Update ticks at once,
            // 1.5 seconds then fall short, and the added 0.5 reaches the 2.
            Timer called = new Timer(interval => { intervals.Add(interval); return 2f; });
            Assert.True(called.Update(0.1f));
            Assert.False(called.Update(1.5f));
            Assert.True(called.Update(0.5f));
            Assert.Equal(new[] { 0f, 2f }, intervals);
        }

        [Fact]
        public void AdjustableFloatClampsAndOverridesWithoutLosingTheSetValue()
        {
            // Default 1 with range 0..10. Values set outside the range are clamped to its ends, so
            // 20 reads as 10 and -1 as 0.
            AdjustableFloat gravity = new AdjustableFloat(1f, 0f, 10f);
            Assert.True(gravity.IsDefault());

            gravity.Value = 20f;
            Assert.Equal(10f, gravity.Value);
            gravity.Value = -1f;
            Assert.Equal(0f, gravity.Value);
            Assert.False(gravity.IsDefault());

            // An override equal to the default reads as default. Turning the override off brings
            // back the 0 that was set, which it had hidden but kept.
            gravity.SetOverride(true, 1f);
            Assert.Equal(1f, gravity.Value);
            Assert.True(gravity.IsDefault());
            gravity.SetOverride(false, 1f);
            Assert.Equal(0f, gravity.Value);

            gravity.SetDefault();
            Assert.True(gravity.IsDefault());
        }

        [Fact]
        public void FactorCurvesStartAtTheirStartAndApproachTheirLimit()
        {
            // FactorInverseFunction starts at its second argument and reaches 2.5 at its fourth,
            // 60. It stays below 4 even at 1e6, so it levels off under a limit.
            Assert.Equal(0f, Funk.FactorLog(0, 0.2f));
            Assert.Equal(0.5f, Funk.FactorInverse(5, 0.2f), 4);
            Assert.Equal(1f, Funk.FactorInverseFunction(0, 1f, 3f, 60f));
            Assert.Equal(2.5f, Funk.FactorInverseFunction(60, 1f, 3f, 60f), 4);
            Assert.True(Funk.FactorInverseFunction(1e6f, 1f, 3f, 60f) < 4f);
            Assert.True(Funk.FactorLogFunction(280, 200, 600, 140) > Funk.FactorLogFunction(140, 200, 600, 140));
        }

        [Fact]
        public void StrungGivesTextInTheChosenLanguage()
        {
            string folder = Path.Combine(Path.GetTempPath(), "strung-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // "\\n" puts a backslash and an n into the file, and Get must return a real line break
            // for it. The "#" line and the blank line must be skipped.
            File.WriteAllText(Path.Combine(folder, "fr.txt"), "fr\n# menu\n\ntest_hello=Bonjour\ntest_lines=un\\ndeux\n");
            File.WriteAllText(Path.Combine(folder, "de.txt"), "de\ntest_hello=Hallo\n");
            File.WriteAllText(Path.Combine(folder, "bad.txt"), "de\nno equals sign\n");
            // Culture is static, so the one in use before is put back in finally for the tests
            // that follow.
            System.Globalization.CultureInfo before = Strung.Culture;
            try
            {
                Strung.AddLanguageFile(Path.Combine(folder, "fr.txt"));
                Strung.AddLanguageFile(Path.Combine(folder, "de.txt"));
                Assert.True(Strung.HasALanguageFile);
                Assert.Contains(Strung.GetAllCultures(), c => c.Name == "de");

                Assert.True(Strung.TrySetLanguageFromTwoLetterName("fr"));
                Assert.Equal("Bonjour", Strung.Get("test_hello"));
                Assert.Equal("un\ndeux", Strung.Get("test_lines"));
                // A key the chosen language lacks comes back as the key itself.
                Assert.Equal("test_missing", Strung.Get("test_missing"));

                // No file was added for xx, so the call fails and the culture stays French.
                Assert.False(Strung.TrySetLanguageFromTwoLetterName("xx"));
                Strung.Culture = Strung.GetAllCultures().Find(c => c.Name == "de");
                Assert.Equal("Hallo", Strung.Get("test_hello"));
                // de has no test_lines, so the key comes back rather than the French text.
                Assert.Equal("test_lines", Strung.Get("test_lines"));

                // bad.txt has a line without '=', which makes AddLanguageFile throw
                // FormatException.
                Assert.Throws<FormatException>(() => Strung.AddLanguageFile(Path.Combine(folder, "bad.txt")));
            }
            finally
            {
                Strung.Culture = before;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ShippedEnglishFileLoadsWithItsPlaceholders()
        {
            // Climbs from the test output folder to the game project's shipped English file.
            Strung.AddLanguageFile(Path.Combine("..", "..", "..", "..", "..", "003_Solar2", "Languages", "en.txt"));
            System.Globalization.CultureInfo before = Strung.Culture;
            try
            {
                Assert.True(Strung.TrySetLanguageFromTwoLetterName("en"));
                Assert.Equal("Confirm", Strung.Get("menu_confirm"));
                // The placeholders must take ordinary string.Format arguments: 2 and 5 give "2m
                // 5s", and 40 shows as a percentage.
                Assert.Equal("2m 5s", string.Format(Strung.Get("missions_timepopup_under"), 2, 5));
                Assert.Contains("40%", string.Format(Strung.Get("god_unlock"), 40));
            }
            finally
            {
                Strung.Culture = before;
            }
        }
    }
}
