/*
 * Runs the main gameplay screen: it loads content and builds a World, reads gamepad, keyboard and
 * mouse each frame and turns them into player movement, interface, mission and body-spawning
 * actions, advances the world, and draws it. Pausing is shared state across several methods:
 * BeginPause sets isPaused, mutes audio and pushes a pause menu; Update and HandleInput then
 * return early; Draw renders the world once into an off-screen target and redraws that frozen
 * image until EndPause clears the flag. A static render size must be supplied through
 * LoadRenderTarget before LoadContent, because the pause target is sized from it. A fade from
 * black runs over the first second of unobscured play.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    /// <summary>
    /// Gameplay screen hosted by the screen manager; owns the World for its lifetime and releases
    /// its content and audio in UnloadContent.
    /// </summary>
    public class Epsilon : GameScreen
    {
        public ContentManager content;
        public Effect blurEffect;
        public Effect nebulaEffect;
        public World world;
        /// <summary>
        /// When true, EndPause does nothing, so the game stays paused until ForcePause(false) is
        /// called.
        /// </summary>
        bool forcePause;
        /// <summary>
        /// Set only by BeginPause and cleared only by EndPause; while true, Update and HandleInput
        /// skip all work and Draw shows the cached frame.
        /// </summary>
        public bool isPaused;
        /// <summary>
        /// Tracks whether the frozen pause image in pauseTarget is current; reset on each new pause
        /// and whenever the target is recreated, so Draw knows to render the world once more.
        /// </summary>
        bool drawnToRenderTargetYet;

        #region Timers

        /// <summary>
        /// Each time this reports true in Update, the played-time statistic "s_time" goes up by
        /// one.
        /// </summary>
        Timer gameTimeTimer = new Timer(1.0f);
        /// <summary>
        /// Gates held-button planet spawning: Update stores its result in canSpawnPlanet every
        /// frame.
        /// </summary>
        Timer planetSpawnTimer = new Timer(0.1f);
        /// <summary>
        /// Gates held-button star and black hole spawning through canSpawnStar.
        /// </summary>
        Timer starSpawnTimer = new Timer(0.2f);

        #endregion

        Stopwatch elapsedTimer = new Stopwatch();
        /// <summary>
        /// Seconds left in the opening fade; starts at 1 and counts down in Update, and Draw
        /// darkens the back buffer in proportion while it is above zero.
        /// </summary>
        float firstMadeTime;

        /// <summary>
        /// Recomputed every unpaused Update from the timers; HandleInput only spawns planets, stars
        /// or black holes in the hold-down modes while these are true.
        /// </summary>
        bool canSpawnPlanet;
        bool canSpawnStar;

        /// <summary>
        /// Off-screen image of the last world frame before pausing, created with PreserveContents
        /// so the captured frame keeps its contents between draws.
        /// </summary>
        RenderTarget2D pauseTarget;
        public Texture2D nebulaTexture;

        /// <summary>
        /// Static so they can be set before any Epsilon exists; LoadContent sizes the pause target
        /// from them and Draw recreates it whenever they change.
        /// </summary>
        static int renderWidth, renderHeight;

        public Epsilon()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Gives a full one-second fade-in, which Draw maps to an alpha of 255 at the start.
            firstMadeTime = 1f;
        }

        /// <summary>
        /// Only records the size; the target itself is built in LoadContent and rebuilt in Draw
        /// when the stored size differs from it.
        /// </summary>
        public static void LoadRenderTarget(GraphicsDevice device, int width, int height)
        {
            renderWidth = width;
            renderHeight = height;
        }

        public override void LoadContent()
        {
            // A private ContentManager rooted at "Solar2Content", so content.Unload in
            // UnloadContent frees just what this screen loaded.
            content = new ContentManager(Main.Services, "Solar2Content");

            nebulaTexture = content.Load<Texture2D>("nebula_full");
            nebulaEffect = content.Load<Effect>("NebulaShader");

            // The three sheets are handed to World in this fixed order: gameplay, backgrounds,
            // menus.
            SpriteSheet[] Sheets = new SpriteSheet[3];
            Sheets[0] = content.Load<SpriteSheet>("Gameplay/gameplay");
            Sheets[1] = content.Load<SpriteSheet>("Backgrounds/backgrounds");
            Sheets[2] = content.Load<SpriteSheet>("Menus/menus");

            world = new World(this, Sheets);

            // Until the intro cutscene mission is marked complete, play starts at the BigBang
            // endgame stage with an eight-second intro message, and no saved player body is
            // loaded.
            if (!MissionData.IsCompleted("m_introCutscene"))
            {
                world.God.BeginEndgame(GameStage.BigBang);
                world.God.Missions.AddTimedMessageToQueue(0, -1, Strung.Get("missions_introcutscene"), 8, null);
            }
            else
            {
                // Restores the player's saved body at World.Start_Position and gives the player
                // control of it before the starting objects are created around it and the ambient
                // music starts.
                world.Player.SetControl(world.SavedBodies.LoadBodyFromSaveGame(Main.CurrentSaveGame.player, World.Start_Position));
                world.CreateStartingObjects();
                world.Music.PlayAmbient();
            }

            // Brings the left interface in line with the saved visibility: one Toggle flips it
            // when they differ; otherwise two Toggles leave the visibility unchanged.
            if (world.LeftInterface.InterfaceVisible != Main.CurrentSaveGame.interfaceVisible)
            {
                world.LeftInterface.Toggle();
            }
            else
            {
                world.LeftInterface.Toggle();
                world.LeftInterface.Toggle();
            }

            // Needs renderWidth and renderHeight from LoadRenderTarget; this is the same setup
            // Draw uses when it rebuilds the target.
            pauseTarget = new RenderTarget2D(Main.GraphicsDevice, renderWidth, renderHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

            // Losing window focus opens the pause menu; the handler is removed again in
            // UnloadContent so the screen is not kept alive by the event.
            Main.Deactivated += Main_Deactivated;

            // Forces a garbage collection right after loading, so the garbage left by loading is
            // collected here.
            GC.Collect();
        }

        /// <summary>
        /// Delegates to BeginPause, which ignores the call if the game is already paused.
        /// </summary>
        void Main_Deactivated(object sender, EventArgs e)
        {
            BeginPause();
        }

        public override void UnloadContent()
        {
            // Stops sounds before the music and content are unloaded, then disposes the pause
            // target, which this screen created itself.
            world.AudioXACT.StopAllSoundEffects();
            world.Music.Unload();

            content.Unload();

            pauseTarget.Dispose();

            Main.Deactivated -= Main_Deactivated;
        }

        /// <summary>
        /// Always writes the save file; saveSystem only controls whether the player's current body
        /// is stored first.
        /// </summary>
        public void SaveGame(bool saveSystem)
        {
            // During an active challenge mission the player's body is never written into the save.
            if (world.God.Missions.HasActiveMission && world.God.Missions.IsChallengeMission)
                saveSystem = false;

            if (saveSystem)
            {
                // With no controlled body the previous saved player entry stays as it was.
                if (world.Player.Control != null)
                {
                    Main.CurrentSaveGame.player = world.SavedBodies.SaveBodyForSaveGame(world.Player.Control);
                }
            }

            Main.SaveTheGame();
        }
        /// <summary>
        /// Used together with EndPause: while the flag is set, EndPause returns without resuming.
        /// </summary>
        public void ForcePause(bool isForcePause)
        {
            forcePause = isForcePause;
        }

        /// <summary>
        /// Returns the pause menu it opened, or null when already paused, so callers can tell
        /// whether a new menu was created.
        /// </summary>
        public PauseMenuScreen BeginPause()
        {
            if (isPaused)
                return null;
            isPaused = true;
            // Makes the next Draw capture the current world into pauseTarget before showing the
            // frozen image.
            drawnToRenderTargetYet = false;

            // Pauses the three in-game audio categories and every playing sound effect; EndPause
            // resumes the same set.
            world.AudioXACT.PauseCategory("IngameSounds");
            world.AudioXACT.PauseCategory("IngameSoundLoops");
            world.AudioXACT.PauseCategory("Music");
            world.AudioXACT.PauseAllSoundEffects();

            var pauseMenu = new PauseMenuScreen(this);
            // ControllingPlayer is a nullable PlayerIndex, and reading .Value throws if no
            // controlling player has been assigned.
            Main.AddScreen(pauseMenu, ControllingPlayer.Value);
            return pauseMenu;
        }

        public void EndPause()
        {
            // Does nothing when not paused or when a forced pause is active, so audio is never
            // resumed twice.
            if (!isPaused || forcePause)
                return;
            isPaused = false;

            world.AudioXACT.ResumeCategory("IngameSounds");
            world.AudioXACT.ResumeCategory("IngameSoundLoops");
            world.AudioXACT.ResumeCategory("Music");
            world.AudioXACT.ResumeAllSoundEffects();

            // Lets the mission system refresh its on-screen indicators once play resumes.
            world.God.Missions.UpdateMissionIndicatorsIfRequired();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base update runs first so screen transition state is current even on frames
            // where the rest is skipped.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!IsActive)
                return;

            if (isPaused)
                return;

            // Elapsed time in seconds; the same value drives the world, the fade and all three
            // timers.
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            world.Update(elapsedTime);

            // The fade only counts down while this screen is visible and focused, so it is not
            // spent behind another screen; e.g. at 60 fps it drops by about 0.0167 per frame and
            // ends after about one second.
            if (!otherScreenHasFocus && !coveredByOtherScreen && firstMadeTime > 0f)
            {
                firstMadeTime -= elapsedTime;
            }

            // Overwritten every frame, so a spawn permission lasts only as long as its timer
            // reports true.
            canSpawnPlanet = planetSpawnTimer.Update(elapsedTime);
            canSpawnStar = starSpawnTimer.Update(elapsedTime);

            if (gameTimeTimer.Update(elapsedTime))
                StatsData.IncrementInteger("s_time", 1);
        }
        /// <summary>
        /// Builds each action flag from the gamepad first and falls back to keyboard or mouse only
        /// if the pad did not trigger it, then dispatches the flags to the player, interface,
        /// missions and spawning.
        /// </summary>
        public override void HandleInput(InputState newInput)
        {
            if (isPaused)
                return;

            // The out parameter player receives the index reported by each press check, but its
            // value is not read afterwards.
            PlayerIndex whichPlayer = ControllingPlayer.Value;

            PlayerIndex player;

            KeyboardState keyboardState = newInput.CurrentKeyboardStates[(int)whichPlayer];

            GamePadState gamePadState = newInput.CurrentGamePadStates[(int)whichPlayer];

            bool isSpawnModeWithShootInput = false;


            bool pauseInput = newInput.IsPauseGame(whichPlayer);

            // Pausing returns at once, so no other input from the same frame is applied.
            if (pauseInput || isSpawnModeWithShootInput)
            {
                BeginPause();
                return;
            }

            // The left stick with a 0.05 dead zone; Y is negated because the stick reports up as
            // positive while screen Y grows downward.
            Vector2 direction = newInput.CustomDeadZone(gamePadState.ThumbSticks.Left, 0.05f);

            direction.Y = -direction.Y;

            bool sAbsrbInput = newInput.IsNewButtonPress(Buttons.A, whichPlayer, out player);
            bool allAbsrbInput = newInput.IsNewButtonPress(Buttons.B, whichPlayer, out player);
            bool selAbsrbInput = newInput.IsNewButtonPress(Buttons.Y, whichPlayer, out player);

            bool toggleIntfInput = newInput.IsNewButtonPress(Buttons.LeftTrigger, whichPlayer, out player);

            bool upPrefInput = newInput.IsNewButtonPress(Buttons.RightShoulder, whichPlayer, out player);
            bool dwnPrefInput = newInput.IsNewButtonPress(Buttons.LeftShoulder, whichPlayer, out player);
            bool upPlanPrefInput = false;
            bool dwnPlanPrefInput = false;

            bool startMissionInput = newInput.IsNewButtonPress(Buttons.X, whichPlayer, out player);
            // Y on the pad and the Y key each feed two actions, so one press can raise both flags.
            bool yesMissionInput = newInput.IsNewButtonPress(Buttons.X, whichPlayer, out player);
            bool noMissionInput = newInput.IsNewButtonPress(Buttons.Y, whichPlayer, out player);
            bool abortMissionInput = newInput.IsNewButtonPress(Buttons.Back, whichPlayer, out player);

            bool spawnAsteroidInput = newInput.IsNewButtonPress(Buttons.DPadUp, whichPlayer, out player);
            bool spawnDarkAsteroidInput = false;
            bool spawnAsteroidInputHold = gamePadState.IsButtonDown(Buttons.DPadUp);
            bool spawnDarkAsteroidInputHold = false;
            bool spawnPlanetInput = newInput.IsNewButtonPress(Buttons.DPadLeft, whichPlayer, out player);
            bool spawnPlanetInputHold = gamePadState.IsButtonDown(Buttons.DPadLeft);
            bool spawnStarInput = newInput.IsNewButtonPress(Buttons.DPadRight, whichPlayer, out player);
            bool spawnStarInputHold = gamePadState.IsButtonDown(Buttons.DPadRight);
            bool spawnBlackHoleInput = newInput.IsNewButtonPress(Buttons.DPadDown, whichPlayer, out player);
            bool spawnBlackHoleInputHold = gamePadState.IsButtonDown(Buttons.DPadDown);

            // Keyboard directions set full-strength axis values and overwrite the stick; when
            // opposite keys are both held the later check wins, e.g. Left and Right together give
            // X = 1.
            if (Main.isCustomControls == false)
            {
                if (keyboardState.IsKeyDown(Keys.Left) || keyboardState.IsKeyDown(Keys.A))
                    direction.X = -1;
                if (keyboardState.IsKeyDown(Keys.Right) || keyboardState.IsKeyDown(Keys.D))
                    direction.X = 1;
                if (keyboardState.IsKeyDown(Keys.Up) || keyboardState.IsKeyDown(Keys.W))
                    direction.Y = -1;
                if (keyboardState.IsKeyDown(Keys.Down) || keyboardState.IsKeyDown(Keys.S))
                    direction.Y = 1;
            }
            else
            {
                if (keyboardState.IsKeyDown(Main.customControls.Left))
                    direction.X = -1;
                if (keyboardState.IsKeyDown(Main.customControls.Right))
                    direction.X = 1;
                if (keyboardState.IsKeyDown(Main.customControls.Up))
                    direction.Y = -1;
                if (keyboardState.IsKeyDown(Main.customControls.Down))
                    direction.Y = 1;
            }

            // Keyboard and mouse are read only when the gamepad button was not newly pressed; with
            // custom controls on, the assignment inside the branch replaces the default-key
            // result, so only the custom key counts.
            if (!sAbsrbInput)
            {
                sAbsrbInput = newInput.IsNewKeyPress(Keys.Space, whichPlayer, out player);
                sAbsrbInput = sAbsrbInput
                    || newInput.IsNewKeyPress(Keys.Q, whichPlayer, out player)
                    || newInput.IsNewKeyPress(Keys.K, whichPlayer, out player)
                    || newInput.IsLeftMouseClick();

                if (Main.isCustomControls)
                {
                    sAbsrbInput = newInput.IsNewKeyPress(Main.customControls.SmallestAbsorb, whichPlayer, out player);
                }
            }
            if (!allAbsrbInput)
            {
                allAbsrbInput = newInput.IsNewKeyPress(Keys.LeftControl, whichPlayer, out player) || newInput.IsNewKeyPress(Keys.RightControl, whichPlayer, out player);
                allAbsrbInput = allAbsrbInput || newInput.IsNewKeyPress(Keys.E, whichPlayer, out player) || newInput.IsNewKeyPress(Keys.L, whichPlayer, out player) || newInput.IsRightMouseClick();

                if (Main.isCustomControls)
                {
                    allAbsrbInput = newInput.IsNewKeyPress(Main.customControls.AllAsteroidAbsorb, whichPlayer, out player);
                }
            }
            if (!selAbsrbInput)
            {
                selAbsrbInput = newInput.IsNewKeyPress(Keys.LeftShift, whichPlayer, out player) || newInput.IsNewKeyPress(Keys.RightShift, whichPlayer, out player);
                selAbsrbInput = selAbsrbInput || newInput.IsNewKeyPress(Keys.J, whichPlayer, out player) || newInput.IsNewKeyPress(Keys.R, whichPlayer, out player);

                if (Main.isCustomControls)
                {
                    selAbsrbInput = newInput.IsNewKeyPress(Main.customControls.SelectedAbsorb, whichPlayer, out player);
                }
            }
            if (!toggleIntfInput)
            {
                toggleIntfInput = newInput.IsNewKeyPress(Keys.OemPipe, whichPlayer, out player)
                    || newInput.IsNewKeyPress(Keys.OemBackslash, whichPlayer, out player)
                    || newInput.IsNewKeyPress(Keys.OemQuestion, whichPlayer, out player)
                    || newInput.IsNewKeyPress(Keys.I, whichPlayer, out player)
                    || newInput.IsNewKeyPress(Keys.D3, whichPlayer, out player);

                if (Main.isCustomControls)
                {
                    toggleIntfInput = newInput.IsNewKeyPress(Main.customControls.ToggleInterface, whichPlayer, out player);
                }
            }
            if (!upPrefInput)
            {
                upPrefInput = newInput.IsNewKeyPress(Keys.OemCloseBrackets, whichPlayer, out player)
                    || newInput.IsNewKeyPress(Keys.OemPeriod, whichPlayer, out player)
                    || newInput.IsNewKeyPress(Keys.U, whichPlayer, out player)
                    || newInput.IsNewKeyPress(Keys.D2, whichPlayer, out player);

                if (Main.isCustomControls)
                {
                    upPrefInput = newInput.IsNewKeyPress(Main.customControls.InterfaceUp, whichPlayer, out player);
                }
            }
            if (!dwnPrefInput)
            {
                dwnPrefInput = newInput.IsNewKeyPress(Keys.OemOpenBrackets, whichPlayer, out player)
                    || newInput.IsNewKeyPress(Keys.OemComma, whichPlayer, out player)
                    || newInput.IsNewKeyPress(Keys.Y, whichPlayer, out player)
                    || newInput.IsNewKeyPress(Keys.D1, whichPlayer, out player);

                if (Main.isCustomControls)
                {
                    dwnPrefInput = newInput.IsNewKeyPress(Main.customControls.InterfaceDown, whichPlayer, out player);
                }
            }
            // The planet cycling actions have no pad button and are read only from the 5 and 4
            // keys.
            if (!upPlanPrefInput)
            {
                upPlanPrefInput = newInput.IsNewKeyPress(Keys.D5, whichPlayer, out player);
            }
            if (!dwnPlanPrefInput)
            {
                dwnPlanPrefInput = newInput.IsNewKeyPress(Keys.D4, whichPlayer, out player);
            }
            // Whole wheel notches, assuming 120 units per notch; integer division truncates toward
            // zero, e.g. 240 gives 2, -120 gives -1 and 60 gives 0.
            int scrollWheelTicks = newInput.ScrollWheelTicks() / 120;

            int absTicks = Math.Abs(scrollWheelTicks);

            if (!toggleIntfInput)
                toggleIntfInput = newInput.IsMiddleMouseClick();

            // Cycles once per notch, forward for positive ticks and backward for negative, e.g.
            // -240 gives two backward cycles.
            if (absTicks != 0)
                while (absTicks > 0)
                {
                    absTicks--;
                    world.LeftInterface.Cycle(scrollWheelTicks > 0);
                }

            if (!startMissionInput)
            {
                startMissionInput = newInput.IsNewKeyPress(Keys.Enter, whichPlayer, out player);

                if (Main.isCustomControls)
                {
                    startMissionInput = newInput.IsNewKeyPress(Main.customControls.MissionContinue, whichPlayer, out player);
                }
            }
            if (!yesMissionInput)
            {
                yesMissionInput = newInput.IsNewKeyPress(Keys.Y, whichPlayer, out player);
            }
            if (!noMissionInput)
            {
                noMissionInput = newInput.IsNewKeyPress(Keys.N, whichPlayer, out player);
            }
            if (!abortMissionInput)
            {
                abortMissionInput = newInput.IsNewKeyPress(Keys.Delete, whichPlayer, out player)
                    || newInput.IsNewKeyPress(Keys.Back, whichPlayer, out player);

                if (Main.isCustomControls)
                {
                    abortMissionInput = newInput.IsNewKeyPress(Main.customControls.MissionAbort, whichPlayer, out player);
                }
            }

            if (!spawnAsteroidInput)
            {
                spawnAsteroidInput = newInput.IsNewKeyPress(Keys.Z, whichPlayer, out player);

                if (Main.isCustomControls)
                {
                    spawnAsteroidInput = newInput.IsNewKeyPress(Main.customControls.Spawn1, whichPlayer, out player);
                }
            }
            // Hold flags use the raw key state, so they stay true on every frame the key is down
            // rather than just the first.
            if (!spawnAsteroidInputHold)
            {
                spawnAsteroidInputHold = keyboardState.IsKeyDown(Keys.Z);
                if (Main.isCustomControls)
                {
                    spawnAsteroidInputHold = keyboardState.IsKeyDown(Main.customControls.Spawn1);
                }
            }
            if (!spawnDarkAsteroidInput)
            {
                spawnDarkAsteroidInput = newInput.IsNewKeyPress(Keys.X, whichPlayer, out player);

                if (Main.isCustomControls)
                {
                    spawnDarkAsteroidInput = newInput.IsNewKeyPress(Main.customControls.Spawn2, whichPlayer, out player);
                }
            }
            if (!spawnDarkAsteroidInputHold)
            {
                spawnDarkAsteroidInputHold = keyboardState.IsKeyDown(Keys.X);
                if (Main.isCustomControls)
                {
                    spawnDarkAsteroidInputHold = keyboardState.IsKeyDown(Main.customControls.Spawn2);
                }
            }
            if (!spawnPlanetInput)
            {
                spawnPlanetInput = newInput.IsNewKeyPress(Keys.C, whichPlayer, out player);

                if (Main.isCustomControls)
                {
                    spawnPlanetInput = newInput.IsNewKeyPress(Main.customControls.Spawn3, whichPlayer, out player);
                }
            }
            if (!spawnPlanetInputHold)
            {
                spawnPlanetInputHold = keyboardState.IsKeyDown(Keys.C);
                if (Main.isCustomControls)
                {
                    spawnPlanetInputHold = keyboardState.IsKeyDown(Main.customControls.Spawn3);
                }
            }
            if (!spawnStarInput)
            {
                spawnStarInput = newInput.IsNewKeyPress(Keys.V, whichPlayer, out player);

                if (Main.isCustomControls)
                {
                    spawnStarInput = newInput.IsNewKeyPress(Main.customControls.Spawn4, whichPlayer, out player);
                }
            }
            if (!spawnStarInputHold)
            {
                spawnStarInputHold = keyboardState.IsKeyDown(Keys.V);
                if (Main.isCustomControls)
                {
                    spawnStarInputHold = keyboardState.IsKeyDown(Main.customControls.Spawn4);
                }
            }
            if (!spawnBlackHoleInput)
            {
                spawnBlackHoleInput = newInput.IsNewKeyPress(Keys.B, whichPlayer, out player);

                if (Main.isCustomControls)
                {
                    spawnBlackHoleInput = newInput.IsNewKeyPress(Main.customControls.Spawn5, whichPlayer, out player);
                }
            }
            if (!spawnBlackHoleInputHold)
            {
                spawnBlackHoleInputHold = keyboardState.IsKeyDown(Keys.B);
                if (Main.isCustomControls)
                {
                    spawnBlackHoleInputHold = keyboardState.IsKeyDown(Main.customControls.Spawn5);
                }
            }

            // Movement and both absorb actions go to the player every frame, even when nothing was
            // pressed.
            world.Player.Input(direction, sAbsrbInput, allAbsrbInput);

            if (selAbsrbInput)
            {
                world.LeftInterface.AbsorbSelected();
            }

            if (toggleIntfInput)
            {
                world.LeftInterface.Toggle();
            }

            // Down takes priority when both cycle directions arrive in the same frame.
            if (dwnPrefInput)
            {
                world.LeftInterface.Cycle(false);
            }
            else if (upPrefInput)
            {
                world.LeftInterface.Cycle(true);
            }

            if (dwnPlanPrefInput)
            {
                world.LeftInterface.CyclePlanets(false);
            }
            else if (upPlanPrefInput)
            {
                world.LeftInterface.CyclePlanets(true);
            }

            if (startMissionInput)
            {
                world.God.Missions.SingleInputPressed();
            }
            if (yesMissionInput)
            {
                world.God.Missions.YesInputPressed();
            }
            if (noMissionInput)
            {
                world.God.Missions.NoInputPressed();
            }
            if (abortMissionInput)
            {
                world.God.Missions.AbortMission();
            }


            // Spawning needs a controlled body, because CreateThing positions bodies relative to
            // it, and is disabled once the endgame has begun.
            if (world.Player.Control != null && !world.God.isEndgame)
            {
                // In the two shoot modes spawned bodies are launched from the player instead of
                // scattered around it.
                var shoot = World.SpawnMode == SpawnMode.PerPressShoot || World.SpawnMode == SpawnMode.HoldDownShoot;

                // Without god mode unlocked, dark matter asteroid requests are discarded before
                // the spawn switch.
                if (!Main.CurrentSaveGame.godModeUnlocked)
                {
                    spawnDarkAsteroidInputHold = false;
                    spawnDarkAsteroidInput = false;
                }

                switch (World.SpawnMode)
                {
                    // Per-press modes spawn at most one body of each kind per frame, on the frame
                    // a key or button first goes down.
                    case SpawnMode.PerPress:
                    case SpawnMode.PerPressShoot:
                        if (spawnAsteroidInput)
                        {
                            CreateThing(BodyType.Asteroid, false, shoot, direction);
                        }
                        if (spawnDarkAsteroidInput)
                        {
                            CreateThing(BodyType.Asteroid, true, shoot, direction);
                        }
                        if (spawnPlanetInput)
                        {
                            CreateThing(BodyType.Planet, false, shoot, direction);
                        }
                        if (spawnStarInput)
                        {
                            CreateThing(BodyType.Star, false, shoot, direction);
                        }
                        if (spawnBlackHoleInput)
                        {
                            CreateThing(BodyType.BlackHole, false, shoot, direction);
                        }
                        break;
                    // Hold modes spawn asteroids on every frame the key is held, while planets
                    // wait for canSpawnPlanet and stars and black holes share canSpawnStar.
                    case SpawnMode.HoldDown:
                    case SpawnMode.HoldDownShoot:
                        if (spawnAsteroidInputHold)
                        {
                            CreateThing(BodyType.Asteroid, false, shoot, direction);
                        }
                        if(spawnDarkAsteroidInputHold)
                        {
                            CreateThing(BodyType.Asteroid, true, shoot, direction);
                        }
                        if (canSpawnPlanet)
                        {
                            if (spawnPlanetInputHold)
                            {
                                CreateThing(BodyType.Planet, false, shoot, direction);
                            }
                        }
                        if (canSpawnStar)
                        {
                            if (spawnStarInputHold)
                            {
                                CreateThing(BodyType.Star, false, shoot, direction);
                            }
                            if (spawnBlackHoleInputHold)
                            {
                                CreateThing(BodyType.BlackHole, false, shoot, direction);
                            }
                        }
                        break;
                }
            }

        }

        /// <summary>
        /// Creates one body of the requested type in the world's matching collection, either offset
        /// from the player by Funk.RandVector(400f) or, when shooting, in front of the player
        /// moving away fast.
        /// </summary>
        void CreateThing(BodyType bodyType, bool darkMatterAsteroid, bool shoot, Vector2 shootDirection)
        {
            var position = Vector2.Zero;
            Funk.SafeNormalizeNeverZero(ref shootDirection);
            // In shoot mode the position stays zero here and is replaced after creation, once the
            // new body's radius is known.
            if (!shoot)
            {
                position = world.Player.Control.position + Funk.RandVector(400f);
            }
            Body minion;
            switch (bodyType)
            {
                case BodyType.Asteroid:
                    // The dark matter flag only affects asteroids; the other body types ignore it.
                    minion = Asteroid.NewAsteroid(world.asteroids, position, darkMatterAsteroid ? AsteroidType.DarkMatter : AsteroidType.Normal);
                    break;
                case BodyType.Planet:
                    minion = Planet.NewPlanet(world.planets, position, (float)Create.RandPlanetMass());
                    break;
                case BodyType.Star:
                    minion = Star.NewStar(world.stars, position, Create.RandStarMassWithNeutron());
                    break;
                case BodyType.BlackHole:
                    minion = BlackHole.NewBlackHole(world.blackHoles, position, Create.RandBlackHoleMass());
                    break;
                default:
                    // Only the four handled body types are valid; any other value throws.
                    throw new Exception("wut? " + bodyType);
            }


            if (shoot)
            {
                // The launch direction comes from the player's velocity, not from the
                // shootDirection argument.
                var shootDir = world.Player.Control.velocity;
                Funk.SafeNormalizeNeverZero(ref shootDir);

                // Places the body twice the sum of both radii ahead of the player's center, e.g.
                // radii 50 and 10 put it 120 units ahead, and gives it the player's velocity plus
                // 1000 along that direction.
                minion.position = world.Player.Control.position + shootDir * ((world.Player.Control.radius + minion.radius) * 2.0f);
                minion.velocity = world.Player.Control.velocity + shootDir * 1000;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Rebuilds the pause target when the render size has changed since it was created,
            // marking the frozen image stale and updating the player against the camera with zero
            // elapsed time.
            if (pauseTarget.Bounds.Width != renderWidth || pauseTarget.Bounds.Height != renderHeight)
            {
                pauseTarget.Dispose();
                pauseTarget = new RenderTarget2D(Main.GraphicsDevice, renderWidth, renderHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

                drawnToRenderTargetYet = false;
                world.Player.Update(0f, world.Camera);
            }

            // On the first draw after pausing, output goes into the pause target so the last world
            // frame is captured.
            if (isPaused && !drawnToRenderTargetYet)
            {
                Main.SpriteBatch.GraphicsDevice.SetRenderTarget(pauseTarget);
                Main.SpriteBatch.GraphicsDevice.Clear(Color.Black);
            }

            Main.SetFullScreenViewport();

            // The world is drawn every frame while running, but only once per pause, on the
            // capture frame.
            if (!isPaused || isPaused && !drawnToRenderTargetYet)
            {
                world.Draw(Main.SpriteBatch);
            }

            // Restores the back buffer and marks the capture done, so later paused frames skip
            // world.Draw.
            if (isPaused && !drawnToRenderTargetYet)
            {
                Main.SpriteBatch.GraphicsDevice.SetRenderTarget(null);
                drawnToRenderTargetYet = true;
            }

            // While paused the captured image is drawn to the screen at the origin with no tint,
            // on the capture frame as well as after it.
            if (isPaused && drawnToRenderTargetYet)
            {
                Main.SpriteBatch.Begin();
                Main.SpriteBatch.Draw(pauseTarget, Vector2.Zero, Color.White);
                Main.SpriteBatch.End();
            }

            // Fade strength is the remaining fraction of one second scaled to 0–255, e.g. 0.5
            // seconds left gives 127.
            if (firstMadeTime > 0f)
            {
                Main.FadeBackBufferToBlack((int)((firstMadeTime / 1.0f) * 255f));
            }
        }
    }
}
