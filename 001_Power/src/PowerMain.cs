/*
 * Serves as a game base class that runs a list of GameScreen objects. LoadContent loads shared
 * assets and then each screen's content. Update passes input to the topmost active screen and
 * tells each lower screen whether it is covered; Draw then draws every screen from the bottom up,
 * plus an optional debug overlay. The class also counts frames, garbage collections and update and
 * draw times, and provides matrices and mouse mapping that letterbox a 1280x720 layout into the
 * back buffer. An optional moving average can smooth the frame time.
 */
namespace Power
{
    #region Using Statements
    using System;
    using System.Text;
    using System.Collections.Generic;
    using System.Linq;
    using System.Diagnostics;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Input;

    #endregion

    public class PowerMain : Microsoft.Xna.Framework.Game
    {
        public SpriteBatch SpriteBatch;
        public AudioManager GlobalAudio;
        public MusicHandler GlobalMusic;
        public GraphicsDeviceManager graphicsDeviceManager;

        /// <summary>
        /// Scale from the 1280x720 layout to the back buffer, shared by GetMenuMatrix and
        /// GetMenuMouse.
        /// </summary>
        public static float ScaleFactor = 1.0f;

        /// <summary>
        /// A 4x4 white texture created in LoadContent; it stays null until then.
        /// </summary>
        private static Texture2D blankTexture;
        public static Texture2D BlankTexture
        {
            get { return blankTexture; }
        }

        private SpriteFont debugFont;
        private Effect ParticleEffect;
        public Dictionary<string, SpriteFont> FontsContent = new Dictionary<string,SpriteFont>();
                
        protected InputState Input = new InputState();

        /// <summary>
        /// Screens are ordered bottom to top, so the last entry is the topmost. Update works from
        /// screensToUpdate, a copy of this list, so screens can be added or removed while the loop
        /// runs.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();
        int fps = 60;
        /// <summary>
        /// Weakly holds an object that nothing else references. When a collection reclaims it,
        /// Update counts one garbage collection and makes a new tracker. Several collections
        /// between two Update calls therefore count as one.
        /// </summary>
        WeakReference gcTracker = new WeakReference(new object());
        TimeSpan debugElapsedTime = TimeSpan.Zero;
        /// <summary>
        /// Capacity and maximum capacity are both 512, so the overlay text cannot grow past 512
        /// characters without StringBuilder throwing.
        /// </summary>
        StringBuilder debugStringBuilder = new StringBuilder(512, 512);
        /// <summary>
        /// Static so that any code can publish a value through SetDebugValue; every entry is listed
        /// in the debug overlay.
        /// </summary>
        static Dictionary<string, float> debugCustomValues = new Dictionary<string, float>(10);
        
        bool traceEnabled;
        /// <summary>
        /// A single Stopwatch serves both Update and Draw; each one starts, stops and resets it
        /// within its own call.
        /// </summary>
        Stopwatch stopWatch = new Stopwatch();
        bool isInitialized;

        /// <summary>
        /// Null until InitializeSmoothedElapsed runs, which SmoothGameTime requires.
        /// </summary>
        List<float> elapsedSmoother;

        bool showDebug = false;
        bool showLines = false;        

        float updateLag = 0;
        float drawLag = 0;

        /// <summary>
        /// Copies of the lag values taken once per second, so the overlay numbers stay steady long
        /// enough to read.
        /// </summary>
        float internalUpdateLag = 0;
        float internalDrawLag = 0;

        int frameCounter = 0;
        int garbageCollections = 0;

        public PowerMain()
        {
            graphicsDeviceManager = new GraphicsDeviceManager(this);
        }

        protected override void Initialize()
        {
            base.Initialize();

            // In XNA, base.Initialize calls LoadContent, so this flag is still false during that
            // first load. Screens added earlier get their content from the loop in LoadContent
            // instead of from AddScreen.
            isInitialized = true;
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            SpriteBatch = new SpriteBatch(GraphicsDevice);

            try
            {
                blankTexture = CreateBlankTexture(GraphicsDevice, 4, 4, Color.White);
                debugFont = Content.Load<SpriteFont>("PowerAssets/debugFont");
                ParticleEffect = Content.Load<Effect>("PowerAssets/ParticleEffect");
            }
            catch (Exception ex)
            {
                // The original exception is appended to the message text, not attached as
                // InnerException.
                throw new Exception("Have you added the PowerAssets folder?" + ex);
            }

            // The particle system needs the effect loaded above, so it must come after the try
            // block.
            ParticleGPUSystem.Initialize(ParticleEffect, GraphicsDevice);
            DebugShapeRenderer.Initialize(GraphicsDevice);

            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        protected override void UnloadContent()
        {
            Content.Unload();

            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }

            base.UnloadContent();
        }
        public static void SetDebugValue(string valueName, float value)
        {
            if (!debugCustomValues.ContainsKey(valueName))
            {
                // A new name is added and then assigned the same value again; an existing name is
                // simply overwritten.
                debugCustomValues.Add(valueName, value);
            }
            debugCustomValues[valueName] = value;
        }

        public GraphicsAdapter GetCurrentAdapter()
        {
            return GraphicsAdapter.DefaultAdapter;
        }

        public bool IsSupportedResolution(int width, int height)
        {
            GraphicsAdapter adapter = GetCurrentAdapter();
            // Checks whether any display mode of the default adapter matches both the width and
            // the height.
            var displayModes = from a in adapter.SupportedDisplayModes
                               where a.Width == width
                               where a.Height == height
                               select a;
            if(displayModes.Count() > 0)
            {
                return true;
            }      
      
            return false;
        }

        protected override void Update(GameTime gameTime)
        {
            stopWatch.Start();
            base.Update(gameTime);

            Input.Update();

            PlayerIndex playerIndex;

            //turn on and off debug lines
            if (Input.IsNewKeyPress(Keys.OemTilde, null, out playerIndex))
            {
                // The tilde key turns the overlay and lines on or off together, while the D-pad
                // buttons toggle each one on its own.
                showDebug = !showDebug;
                showLines = showDebug;
            }

            if (Input.IsNewButtonPress(Buttons.DPadLeft, null, out playerIndex))
            {
                showDebug = !showDebug;
            }

            if (Input.IsNewButtonPress(Buttons.DPadRight, null, out playerIndex))
            {
                showLines = !showLines;
            }
                              

            debugElapsedTime += gameTime.ElapsedGameTime;

            // Once more than a second has built up, the frame count becomes the FPS and the lag
            // values are latched. Subtracting one second keeps the remainder, so 1.016 s carries
            // 0.016 s into the next period.
            if (debugElapsedTime > TimeSpan.FromSeconds(1 /*speed*/ ))
            {
                debugElapsedTime -= TimeSpan.FromSeconds(1 /*speed*/ );

                fps = frameCounter;
                internalUpdateLag = updateLag;
                internalDrawLag = drawLag;

                frameCounter = 0;
            }
            
            if (!gcTracker.IsAlive)
            {                
                garbageCollections++;
                gcTracker = new WeakReference(new object());
            }
            
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
            {
                screensToUpdate.Add(screen);
            }
            
            // While the window is inactive, input is treated as already taken, so no screen gets
            // HandleInput.
            bool recievedInput = !IsActive;
            bool coveredByOtherScreen = false;

            // Pops screens from the top down, so only the first TransitionOn or Active screen
            // handles input. The first such screen that is not a popup marks every screen below it
            // as covered.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                bool recievedInputTemp = recievedInput;
                bool coveredByOtherScreenTemp = coveredByOtherScreen;

                // The Temp copies keep the flags as they stood before this screen, so each screen
                // learns whether a screen above it took input or covers it, not whether it did so
                // itself.
                if ((screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active))
                {
                    if (!recievedInput)
                    {
                        screen.HandleInput(Input);
                        recievedInput = true;
                    }

                    // If this is the active non-popup screen, block lower screens from seeing the mouse.
                    if (!screen.IsPopup)
                    {
                        coveredByOtherScreen = true;
                    }
                }
                               
                //if the screen is not an overlay then block input from the screen below
                screen.Update(gameTime, recievedInputTemp, coveredByOtherScreenTemp);
            }

            //Update Audio and Music
            if (GlobalAudio != null)
            {
                // Both managers take the frame time in seconds and are skipped while they are
                // unassigned.
                GlobalAudio.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            if (GlobalMusic != null)
            {
                GlobalMusic.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            if (traceEnabled)
            {
                TraceScreens();
            }

            stopWatch.Stop();
            // ElapsedMilliseconds is a whole number, so work taking under 1 ms reads as 0.
            updateLag = stopWatch.ElapsedMilliseconds;
            stopWatch.Reset();
        }

        private void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
            {
                screenNames.Add(screen.GetType().Name);
            }

            Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }

        /// <summary>
        /// Maps a back-buffer mouse position into layout coordinates by removing the letterbox
        /// offset and then dividing by ScaleFactor, the inverse of GetScreenMatrix. With a
        /// 1920x1200 buffer and scale 1.5, yAdjust is 60, so the mouse at (960, 660) maps to (640,
        /// 400).
        /// </summary>
        public Vector2 GetMenuMouse(InputState input)
        {
            Vector2 inputMousePosition = input.MousePosition();

            float xAdjust = 0;
            float yAdjust = 0;
            AspectRatioAdjust(ScaleFactor, out xAdjust, out yAdjust);
            inputMousePosition.Y -= yAdjust;
            inputMousePosition.X -= xAdjust;

            inputMousePosition.X = inputMousePosition.X / ScaleFactor;
            inputMousePosition.Y = inputMousePosition.Y / ScaleFactor;
            return inputMousePosition;
        }

        public static void OpenLink(string sUrl)
        {
            try
            {
                // Passes the string to the shell to open. A Win32Exception ends the method
                // quietly; any other failure retries through IExplore.exe, and a second failure is
                // ignored.
                Process.Start(sUrl);
            }
            catch (Exception exception)
            {
                // Matches the exception by its full type name as a string, not by its type.
                if (exception.GetType().ToString() == "System.ComponentModel.Win32Exception") return;
                try
                {
                    var processInfo = new ProcessStartInfo("IExplore.exe", sUrl);
                    Process.Start(processInfo);
                    processInfo = null;
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }
                
        public Matrix GetMenuMatrix()
        {
            return GetScreenMatrix(ScaleFactor);
        }

        //this is what the screen was designed to be rendered as
        public Matrix GetScreenMatrix(float scaleFactor)
        {         
            float xAdjust = 0;
            float yAdjust = 0;
            AspectRatioAdjust(scaleFactor, out xAdjust, out yAdjust);

            // Maps a layout point p to p * scaleFactor plus the offset. The Z scale of 0 flattens
            // depth.
            return Matrix.Identity * Matrix.CreateScale(new Vector3(scaleFactor, scaleFactor, 0)) * Matrix.CreateTranslation(xAdjust, yAdjust, 0);
        }

        /// <summary>
        /// Centres the scaled 1280x720 layout by offsetting half the leftover space on each axis,
        /// using the preferred buffer size. For a 1920x1080 buffer at scale 1, this gives xAdjust
        /// 320 and yAdjust 180. An offset goes negative when the scaled layout is larger than the
        /// buffer.
        /// </summary>
        public void AspectRatioAdjust(float scaleFactor, out float xAdjust, out float yAdjust)
        {
            float xAspect = ((float)graphicsDeviceManager.PreferredBackBufferWidth) / 1280.0f;
            float yAspect = ((float)graphicsDeviceManager.PreferredBackBufferHeight) / 720.0f;
                       
            xAdjust = 0;
            yAdjust = 0;
           
            if (xAspect > yAspect)
            {
                xAdjust = (graphicsDeviceManager.PreferredBackBufferWidth - (1280.0f * scaleFactor)) / 2.0f;
                yAdjust = (graphicsDeviceManager.PreferredBackBufferHeight - (720.0f * scaleFactor)) / 2.0f;
            }
            else
            {
                yAdjust = (graphicsDeviceManager.PreferredBackBufferHeight - (720.0f*scaleFactor)) / 2.0f;
                xAdjust = (graphicsDeviceManager.PreferredBackBufferWidth - (1280.0f*scaleFactor)) / 2.0f;
            }
        }

        protected void InitializeSmoothedElapsed(int movingAverageCount, float inititalElapsedTime)
        {
            //create a list of consistent elapsed times
            elapsedSmoother = new List<float>();
            // Fills the window with identical samples, so the first averages equal the initial
            // time; movingAverageCount must be at least 1 for SmoothGameTime to average anything.
            for (int i = 0; i < movingAverageCount; i++)
            {
                elapsedSmoother.Add(inititalElapsedTime);
            }
        }

        /// <summary>
        /// Each call appends the newest frame time and drops the oldest, so the window keeps its
        /// size. It then pulls the largest and smallest samples 15% toward the mean and averages
        /// again. These edits stay in the list, so spikes fade over later frames too. For samples
        /// 0.016, 0.016 and 0.05, the mean of 0.0273 moves the max to about 0.0466 and the first
        /// min to about 0.0177, giving about 0.0268.
        /// </summary>
        protected GameTime SmoothGameTime(GameTime gameTime)
        {
            //add new time
            elapsedSmoother.Add((float)gameTime.ElapsedGameTime.TotalSeconds);

            //remove old time
            elapsedSmoother.RemoveAt(0);

            //average time
            float elapsed = 0;
            int maxIndex = 0;
            float max = 0;
            int minIndex = 0;
            float min = float.MaxValue;

            //find max, min and avg
            for(int i = 0; i < elapsedSmoother.Count; ++i)
            {
                elapsed += elapsedSmoother[i];
                if (elapsedSmoother[i] < min)
                {
                    min = elapsedSmoother[i];
                    minIndex = i;
                }
                if (elapsedSmoother[i] > max)
                {
                    max = elapsedSmoother[i];
                    maxIndex = i;
                }
            }

            elapsed /= elapsedSmoother.Count;

            elapsedSmoother[maxIndex] = MathHelper.Lerp(max, elapsed, 0.15f);
            elapsedSmoother[minIndex] = MathHelper.Lerp(min, elapsed, 0.15f);

            elapsed = 0;

            for (int i = 0; i < elapsedSmoother.Count; ++i)
            {
                elapsed += elapsedSmoother[i];
            }

            // The smoothed seconds become ticks for ElapsedGameTime, while TotalGameTime and
            // IsRunningSlowly pass through unchanged.
            elapsed /= elapsedSmoother.Count;
                        
            //make new gametime
            return new GameTime(gameTime.TotalGameTime, new TimeSpan((long)((float)TimeSpan.TicksPerSecond * elapsed)), gameTime.IsRunningSlowly);
        }

        public void SetFullScreenViewport()
        {
            // Covers the whole back buffer as given by the presentation parameters, which undoes
            // any smaller viewport a screen has set.
            GraphicsDevice.Viewport = new Viewport()
            {
                X = 0,
                Y = 0,
                Width = GraphicsDevice.PresentationParameters.BackBufferWidth,
                Height = GraphicsDevice.PresentationParameters.BackBufferHeight,
                MinDepth = 0,
                MaxDepth = 1
            };
        }

        protected override void Draw(GameTime gameTime)
        {
            stopWatch.Start();

            // Only the colour target is cleared.
            GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);

            // Screens are drawn in list order, so higher screens paint over lower ones.
            foreach (GameScreen screen in screens)
            {
                screen.Draw(gameTime);
            }

            // Counted once per Draw, so the FPS shown is draws per second.
            frameCounter++;
            if (showDebug)
            {
                Vector2 debugPosition = new Vector2(20, 20);
                
                // The identity matrix draws the overlay in raw back-buffer pixels, ignoring the
                // layout scaling.
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Matrix.Identity);
                
                debugStringBuilder.Remove(0, debugStringBuilder.Length);
                debugStringBuilder.ConcatFormat("FPS: {0} GC: {1} Update: {2}ms Draw: {3}ms", fps, garbageCollections, internalUpdateLag, internalDrawLag);

                foreach(var key in debugCustomValues)
                {
                    debugStringBuilder.Append("\n");
                    debugStringBuilder.Append(key.Key);
                    debugStringBuilder.Append("  :  ");
                    debugStringBuilder.ConcatFormat("{0}", key.Value);                    
                }

                Vector2 size = debugFont.MeasureString(debugStringBuilder);
                // Draws a 90% black backing padded 6 px on each side and 2 px above and below the
                // measured text.
                SpriteBatch.Draw(blankTexture, new Rectangle((int)debugPosition.X-6, (int)debugPosition.Y - 2, (int)size.X + 12, (int)size.Y + 4), new Color(0, 0, 0) * 0.9f);
                SpriteBatch.DrawString(debugFont, debugStringBuilder, debugPosition, Color.White);

                // Rebuilds just the headline row and draws it again in pink over the white text,
                // leaving the custom values in white below it.
                debugStringBuilder.Remove(0, debugStringBuilder.Length);
                debugStringBuilder.ConcatFormat("FPS: {0} GC: {1} Update: {2}ms Draw: {3}ms", fps, garbageCollections, internalUpdateLag, internalDrawLag);

                SpriteBatch.DrawString(debugFont, debugStringBuilder, debugPosition, Color.Pink);

                SpriteBatch.End();
            }
                        
            base.Draw(gameTime);

            stopWatch.Stop();
            drawLag = stopWatch.ElapsedMilliseconds;
            stopWatch.Reset();
        }

        /// <summary>
        /// The new screen goes on top. Its content loads now if the game is already initialized, or
        /// otherwise in LoadContent.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer = null)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.Main = this;
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // The screen is also removed from screensToUpdate, so an Update loop in progress does
            // not reach it.
            screensToUpdate.Remove(screen);
        }

        public GameScreen[] GetScreens()
        {
            // Returns a copy, so changing the array does not change the screen list.
            return screens.ToArray();
        }

        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            SpriteBatch.Begin();

            // Alpha runs from 0 to 255 and maps to 0 to 1 opacity, so 128 gives about 50% black.
            SpriteBatch.Draw(blankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.Black * ((float)alpha / 255));

            SpriteBatch.End();
        }

        public static Texture2D CreateBlankTexture(GraphicsDevice GraphicsDevice, int width, int height, Color pixelColor)
        {
            Texture2D texture = new Texture2D(GraphicsDevice, width, height);
            // Fills all width * height pixels with the single given colour before uploading them.
            Color[] pixels = new Color[width * height];

            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = pixelColor;
            }

            texture.SetData(pixels);
            return texture;
        }
    }
}
