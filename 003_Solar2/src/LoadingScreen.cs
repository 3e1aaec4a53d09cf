/*
 * Screen that covers the swap to new screens. Load exits every current screen and adds one of
 * these. Draw notes when this screen is active and the only one left, and the next Update then
 * removes it and adds the queued screens, once. When loading is flagged slow, a background thread
 * repeatedly clears the device, calls Draw and presents, so the "Loading" text keeps animating
 * while Update is busy. Update signals that thread to stop and joins it before finishing, so Draw
 * and its tick fields are shared between the two threads only during that window.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Solar2
{
    internal class LoadingScreen : GameScreen
    {
        /// <summary>
        /// Set only at construction. When true, the thread, exit event and device are created, and
        /// Draw renders the text.
        /// </summary>
        private bool loadingIsSlow;
        /// <summary>
        /// Set by Draw and read by Update, so the swap happens on the first Update after a Draw
        /// that saw this as the sole active screen.
        /// </summary>
        private bool otherScreensAreGone;
        private GameScreen[] screensToLoad;
        private Thread backgroundThread;
        /// <summary>
        /// A manual-reset event stays signalled once Set, so the worker's WaitOne returns true and
        /// its loop ends.
        /// </summary>
        private EventWaitHandle backgroundThreadExit;
        private GraphicsDevice graphicsDevice;
        /// <summary>
        /// Captured just before the thread starts; every GameTime the worker builds reuses its
        /// TotalGameTime.
        /// </summary>
        private GameTime loadStartTime;
        private TextBox loadingBox;
        private int currentTick = 0;
        private float currentTime = 0.0f;
        private bool loadStarted = false;
        private bool doneLoad = false;

        private LoadingScreen(PowerMain screenManager, bool loadingIsSlow, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(2.0);

            if (loadingIsSlow)
            {
                this.backgroundThread = new Thread(BackgroundWorkerThread);
                this.backgroundThreadExit = new ManualResetEvent(false);
                this.graphicsDevice = screenManager.GraphicsDevice;
            }

            loadingBox = new TextBox(screenManager.FontsContent["venus_30"], null, new Vector2(0.62f, 0.62f))
            {
                Position = new Vector2(960, 580),
            };
        }

        public static void Load(PowerMain screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            LoadingScreen loadingScreen = new LoadingScreen(screenManager, loadingIsSlow, screensToLoad);
            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (otherScreensAreGone && !doneLoad)
            {
                if (backgroundThread != null)
                {
                    this.loadStartTime = gameTime;
                    backgroundThread.Start();
                }

                // Removing this screen and adding the new ones happens while the worker is already
                // drawing; null entries in screensToLoad are skipped.
                Main.RemoveScreen(this);
                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                        Main.AddScreen(screen, ControllingPlayer);
                }

                if (backgroundThread != null)
                {
                    // Set and Join come after the adds, so the animation covers them, and Join
                    // ensures the worker has stopped drawing before Update returns.
                    backgroundThreadExit.Set();
                    backgroundThread.Join();
                }

                Main.ResetElapsedTime();

                // Keeps this block from running on later Updates.
                doneLoad = true;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (ScreenState == ScreenState.Active && Main.GetScreens().Length == 1)
                this.otherScreensAreGone = true;

            if (this.loadingIsSlow)
            {
                SpriteBatch spriteBatch = Main.SpriteBatch;

                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                currentTime += elapsed;
                // The dots advance through ticks 0 to 6 and wrap back to 0. Because currentTime is
                // zeroed rather than reduced by 0.25, each tick lasts slightly more than a quarter
                // second.
                if (currentTime > 0.25f)
                {
                    currentTime = 0.0f;
                    ++currentTick;
                    if (currentTick > 6)
                        currentTick = 0;
                }

                switch (currentTick)
                {
                    case 0: loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length); loadingBox.TextBuilder.Append("Loading"); break;
                    case 1: loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length); loadingBox.TextBuilder.Append("Loading."); break;
                    case 2: loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length); loadingBox.TextBuilder.Append("Loading.."); break;
                    case 3: loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length); loadingBox.TextBuilder.Append("Loading..."); break;
                    case 4: loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length); loadingBox.TextBuilder.Append("Loading...."); break;
                    case 5: loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length); loadingBox.TextBuilder.Append("Loading....."); break;
                    case 6: loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length); loadingBox.TextBuilder.Append("Loading......"); break;
                }
                
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetMenuMatrix());
                // Dividing TransitionAlpha by 255 turns it into the text box's alpha fraction.
                loadingBox.Alpha = TransitionAlpha / 255.0f;
                loadingBox.Draw(spriteBatch);
                spriteBatch.End();
            }
        }

        private void BackgroundWorkerThread()
        {
            long lastTime = Stopwatch.GetTimestamp();

            // WaitOne with 1000/30 = 33 ms returns false on timeout, so about 30 frames a second
            // are drawn until the exit event is set.
            while (!backgroundThreadExit.WaitOne(1000 / 30))
            {
                GameTime gameTime = GetGameTime(ref lastTime);
                DrawLoadAnimation(gameTime);
            }
        }

        private GameTime GetGameTime(ref long lastTime)
        {
            long time = Stopwatch.GetTimestamp();
            long elapsedTicks = time - lastTime;
            lastTime = time;

            // Stopwatch ticks are converted to TimeSpan ticks. With a Frequency of 10,000,000 the
            // two are equal; with 3,000,000, 100,000 Stopwatch ticks become 333,333 TimeSpan ticks
            // (33.3 ms).
            TimeSpan elapsed = TimeSpan.FromTicks(elapsedTicks * TimeSpan.TicksPerSecond / Stopwatch.Frequency);

            return new GameTime(this.loadStartTime.TotalGameTime, elapsed);
        }

        private void DrawLoadAnimation(GameTime gameTime)
        {
            // The device is null when loading is not slow or after a failed draw, so the worker
            // then keeps waking but draws nothing.
            if (this.graphicsDevice == null || this.graphicsDevice.IsDisposed)
                return;

            try
            {
                graphicsDevice.Clear(Color.Black);
                this.Draw(gameTime);
                graphicsDevice.Present();
            }
            catch
            {
                // We don't want to errors to bring down the main thread, so ignore any problems that may 
                // occur whilst trying to draw.
                this.graphicsDevice = null;
            }
        }
    }
}
