/*
 * Runs the game's startup and platform layer on top of PowerMain. The constructor reads the
 * optional display.txt and controls.txt files, sets frame timing, the graphics profile and the
 * save device, and then queues the splash screen. LoadContent loads fonts, sprite sheets, language
 * files, mission data and audio. It then calls LoadTheGame, which reads the save through the
 * shared binary formatter, applies its options and ends in ChangeFullScreen to size the back
 * buffer. Update smooths frame time and handles global hotkeys, SaveTheGame writes the static
 * CurrentSaveGame back, and BinarySerializationBinder and Vector2SerializationSurrogate limit and
 * adapt the types the formatter reads and writes.
 */
using System;
using System.IO;
using EasyStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    /// <summary>
    /// Power Game extension that accounts for Solar 2's unique settings.
    /// </summary>
    public class Main : PowerMain
	{
        public const string Who = "PC";
		public const string AmDemo = "";

		static bool HerpyDerpy = false;
		/// <summary>
		/// True only after PlanetAchievementInit has run, because that method sets all three of the
		/// values compared here; until the constructor calls it, the getter returns false.
		/// </summary>
		public static bool IsFullVersion
		{
			get
			{
				return HerpyDerpy && SideMission.HerpyDerpy == "star_collision" && Body.HerpyDurrrrrrrrrr == 23425;
			}
		}
		
		/// <summary>
		/// Starts as a default save so its options can be read before any load. LoadTheGame
		/// replaces it from the save device, and the methods here read and write it through this
		/// static field.
		/// </summary>
		public static SaveGame CurrentSaveGame = SaveGame.CreateDefault();
		public static bool XboxControls = false;
		public static bool MouseControls = false;
		/// <summary>
		/// Set together with customControls in the constructor when controls.txt exists; otherwise
		/// it stays false and customControls stays null.
		/// </summary>
		public static bool isCustomControls = false;
		public static CustomControls customControls = null;

        public const string Version = "v1.10 PC";
        /// <summary>
        /// Full name of the game and version.
        /// </summary>
        public const string FullName = "Solar 2 v1.10 PC";

        #region Saving System

        public const int systemSlotLength = 10;
        /// <summary>
        /// The same container and file names are passed to the save device for saving, for the
        /// existence check and for loading, so changing either one leaves earlier saves unfound.
        /// </summary>
        private const string containerName = "solar2_save";
        private const string fileName = "solar_save_game";
        private ISaveDevice saveDevice;

		/// <summary>
		/// SerializeTest and DeserializeTest share this one formatter. The constructor attaches the
		/// Vector2 surrogate selector, and each call sets the binder and assembly style again
		/// before use.
		/// </summary>
		private readonly System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binSerializer;
		private readonly BinarySerializationBinder binder;
        #endregion

        public ResolutionOption CurrentResolution;

		/// <summary>
		/// Set only when display.txt supplies Width, Height and Fullscreen values that all parse.
		/// ChangeFullScreen then uses overrideWidth, overrideHeight and overrideIsFullscreen in
		/// place of the chosen option and the requested mode.
		/// </summary>
		private bool resolutionOverrideActive;
		private int overrideWidth;
		private int overrideHeight;
		private bool overrideIsFullscreen;
		/// <summary>
		/// Each of these two flags makes its warning appear at most once per run.
		/// </summary>
		private bool vsyncMessageDisplayed;
		private bool keyboardMessageDisplayed;

        public Main()
		{
			binSerializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			binder = new BinarySerializationBinder();
			binSerializer.SurrogateSelector = Vector2SerializationSurrogate.CreateSelector();

            Content.RootDirectory = "Solar2Content";

			int frameRate = 60;
			bool vSyncActive = true;
			// The game starts with a variable time step: Update smooths the elapsed time itself,
			// and F8 toggles this setting at run time.
			IsFixedTimeStep = false;

			// Each line of display.txt is a key and a value, such as Width: 1280. Lines starting
			// with // are skipped, unknown keys are ignored, and a later line for the same key
			// overwrites an earlier one.
			if (File.Exists("display.txt"))
			{
				bool assignmentSuccess1 = false;
				bool assignmentSuccess2 = false;
				bool assignmentSuccess3 = false;

				using (StreamReader stream = new StreamReader("display.txt"))
				{
					string line = null;
					while ((line = stream.ReadLine()) != null)
					{
						if (!line.StartsWith("//"))
						{
							if (line.StartsWith("Width:"))
							{
								// Replace removes the key and Trim removes the surrounding spaces,
								// so "Width: 1280" becomes "1280". A value that does not parse
								// sets the success flag to false and the out field to 0.
								line = line.Replace("Width:", "");
								line = line.Trim();
								assignmentSuccess1 = int.TryParse(line, out overrideWidth);
							}
							if (line.StartsWith("Height:"))
							{
								line = line.Replace("Height:", "");
								line = line.Trim();
								assignmentSuccess2 = int.TryParse(line, out overrideHeight);
							}
							if (line.StartsWith("Fullscreen:"))
							{
								line = line.Replace("Fullscreen:", "");
								line = line.Trim();
								assignmentSuccess3 = bool.TryParse(line, out overrideIsFullscreen);
							}
							if (line.StartsWith("VSync:"))
							{
								line = line.Replace("VSync:", "");
								line = line.Trim();
								// VSync and FrameRate have no success flag: a value that fails to
								// parse sets the variable to false or 0, replacing the defaults of
								// true and 60.
								bool.TryParse(line, out vSyncActive);
							}
							if (line.StartsWith("FrameRate:"))
							{
								line = line.Replace("FrameRate:", "");
								line = line.Trim();
								int.TryParse(line, out frameRate);
							}
						}
					}
				}

				// The override turns on only when width, height and fullscreen all parsed; a
				// missing or bad value leaves the saved resolution option in charge.
				if (assignmentSuccess1)
				{
					if (assignmentSuccess2)
					{
						if (assignmentSuccess3)
						{
							resolutionOverrideActive = true; //Certain, at least, that they replaced all the values
						}
					}
				}
			}

			graphicsDeviceManager.SynchronizeWithVerticalRetrace = vSyncActive;
			InitializeSmoothedElapsed(40, 1.0f / frameRate);

			// A TimeSpan tick is 100 ns, so at 60 frames per second the target is 10,000,000 / 60
			// ≈ 166,666 ticks, about 16.67 ms per frame.
			TargetElapsedTime = TimeSpan.FromTicks((long)(10000000f / frameRate));
			SetDebugValue("IsFixedTimeStep: ", IsFixedTimeStep?1:0);
			SetDebugValue("VSync: ", vSyncActive ? 1 : 0);

            // Initialize the save device,
            // and set it to automatically prompt for device selection if none was previously chosen.
            EasyStorageSettings.SetSupportedLanguages(Language.English);

			graphicsDeviceManager.PreparingDeviceSettings += delegate(object sender, PreparingDeviceSettingsEventArgs e)
			{
				// PreserveContents keeps the contents of a render target when it is set again,
				// instead of letting the device discard them.
				e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
			};
            saveDevice = new SharedSaveDevice();
            (saveDevice as SharedSaveDevice).PromptForDevice();

            // Force the save device to update so its file container is ready to use when we need it.
			(saveDevice as SharedSaveDevice).Update(new GameTime(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1.0 / 60)));

			// Must run before any IsFullVersion check, since it sets the three values that getter
			// compares.
			PlanetAchievementInit();

			// The file's presence alone turns on custom controls;
			// CustomControls.ReadCustomControls parses its contents.
			if (File.Exists("controls.txt"))
			{
				isCustomControls = true;
				customControls = CustomControls.ReadCustomControls("controls.txt");
			}

			// HiDef is chosen when the current adapter supports it, and Reach otherwise. If the
			// check throws, the profile keeps its earlier value and only the debug entry records
			// the error.
			try
			{
				if (GetCurrentAdapter().IsProfileSupported(GraphicsProfile.HiDef))
				{
					graphicsDeviceManager.GraphicsProfile = GraphicsProfile.HiDef;
					SetDebugValue("GraphicsProfile:      HiDef", 0);
				}
				else
				{
					graphicsDeviceManager.GraphicsProfile = GraphicsProfile.Reach;
					SetDebugValue("GraphicsProfile:      Reach", 0);
				}
			}
			catch (System.Exception)
			{
				SetDebugValue("GraphicsProfile:      Error", 0);
			}

			// The splash screen is queued last, after the settings, the save device and the
			// graphics profile are in place.
			AddScreen(new SplashScreen());
		}

		/// <summary>
		/// Wraps an exception to be thrown again later (from a message box's callback): its message is "inner" and the
		/// stack trace of where it happened, which Program shows with the message of the wrapped exception.
		/// </summary>
		public static Exception BuildRethrowException(Exception e)
		{
			return new Exception("inner" + e.StackTrace, e);
		}

		public static void PlanetAchievementInit()
		{
			HerpyDerpy = true;
			SideMission.HerpyDerpy = "star_collision";
			Body.HerpyDurrrrrrrrrr = 23425;
		}

        protected override void LoadContent()
		{
			FontsContent.Add("venus_10_1", Content.Load<SpriteFont>("Fonts/Venus_10"));
			FontsContent.Add("venus_12", Content.Load<SpriteFont>("Fonts/Venus_12"));
			FontsContent.Add("venus_14", Content.Load<SpriteFont>("Fonts/Venus_14"));
			FontsContent.Add("venus_30", Content.Load<SpriteFont>("Fonts/Venus_30"));

			Content.Load<SpriteSheetRuntime.SpriteSheet>("Menus/menus");
			Content.Load<SpriteSheetRuntime.SpriteSheet>("Gameplay/gameplay");

			//Do this after the menus sheet loads but before languages load because of chinese character set
			if (Directory.Exists("Languages"))
			{
				// Every file in the Languages folder is passed to Strung, in the order the file
				// system lists them.
				foreach (string file in Directory.EnumerateFiles("Languages"))
				{
					Strung.AddLanguageFile(file);
				}
			}

			MissionData.LoadMissionsContent();
			ObjectiveData.LoadObjectivesContent();
			StatsData.LoadStatsContent();

			MissionTrees.InitMissionTrees();

			GlobalAudio = new SolarAudio(true, SolarAudio.CueExceptions);
			GlobalMusic = new MusicHandler(null);
			LoadAudio();

			// Runs after GlobalAudio is created because it calls SetMusicVolume and SetSoundVolume
			// on it. It runs here rather than in the constructor because the ChangeFullScreen call
			// at its end reads GraphicsDevice.Viewport and creates render targets.
			LoadTheGame();
			base.LoadContent();
		}

        /// <summary>
        /// The XACT banks and the sound-effect sheet load in separate try blocks, so a failure in
        /// one still lets the other load. If both fail, the second exception replaces the first.
        /// </summary>
        public void LoadAudio()
        {
			bool problem = false;
			System.Exception audioException = null;
			try
			{
				Microsoft.Xna.Framework.Audio.AudioEngine engine = new AudioEngine(@"Solar2Content/AudioXACT/solar2audio.xgs");
				SoundBank bank1 = new SoundBank(engine, @"Solar2Content/AudioXACT/Solar2Sounds.xsb");
				SoundBank bank2 = new SoundBank(engine, @"Solar2Content/AudioXACT/Solar2Music.xsb");
				WaveBank bank3 = new WaveBank(engine, @"Solar2Content/AudioXACT/Solar2SoundWaves.xwb");
				WaveBank bank4 = new WaveBank(engine, @"Solar2Content/AudioXACT/Solar2MusicWaves.xwb");

				GlobalAudio.LoadXACT(engine, bank1, bank2, bank3, bank4);
			}
			catch (System.Exception e)
			{
				problem = true;
				audioException = BuildRethrowException(e);
			}

			try
			{
				GlobalAudio.LoadSoundEffects(new WaveSheet[] { WaveSheet.Load("AudioSoundEffect/audio", Content) });
				GlobalAudio.ScriptCues();

			}
			catch (System.Exception e)
			{
				problem = true;
				audioException = BuildRethrowException(e);
			}

			// A loading problem does not stop the game: the okay choice continues playing, and the
			// Cancelled handler throws the stored exception from the screen callback so the error
			// surfaces then.
			if (problem)
			{
				MessageBoxScreen message2 = new MessageBoxScreen("Audio Loading Error: \nThere may be an issue with the audio. \nYou can exit to show the error or continue playing as normal.",
					Strung.Get("menu_okay"), Strung.Get("menu_exit"));
				message2.Cancelled += delegate(object sender, PlayerIndexEventArgs e)
				{
					throw audioException;
				};
				AddScreen(message2);
			}
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// When the display.txt override is active, both the mode and the size come from it, so the
        /// F4 toggle cannot change the mode.
        /// </summary>
        public void ChangeFullScreen(bool toFullScreen)
        {
        	bool showMessage = false;

        	if (resolutionOverrideActive)
        	{
        		toFullScreen = overrideIsFullscreen;
        	}

            if (toFullScreen == false)
            {
                GraphicsAdapter a = GetCurrentAdapter();

                int width = systemSlotLength;
                int height = systemSlotLength;

                // Assigns both out values for every listed option, replacing the placeholder
                // values above, or throws for an unlisted one.
                GetScreenDimensionsOnResolution(CurrentResolution, a, out width, out height);
				if(resolutionOverrideActive)
				{
					width = overrideWidth;
					height = overrideHeight;
				}

        		// Without HiDef support, any side above 2048 lowers the size. 2560x1440 becomes
        		// 1920x1080, and anything else, for example 2560x1600 or an override of 3840x2160,
        		// becomes 1920x1200. CurrentResolution is updated to match, so a later SaveTheGame
        		// stores the reduced option.
        		if (!a.IsProfileSupported(GraphicsProfile.HiDef))
        		{
        			if (width > 2048 || height > 2048)
        			{
        				showMessage = true;

        				if (width == 2560 && height == 1440)
        				{
							CurrentResolution = ResolutionOption.R1920x1080;
							width = 1920;
            				height = 1080;
        				}
						else
						{
							CurrentResolution = ResolutionOption.R1920x1200;
							width = 1920;
            				height = 1200;
						}
        			}
        		}
        		
                graphicsDeviceManager.PreferredBackBufferWidth = width;
                graphicsDeviceManager.PreferredBackBufferHeight = height;
                // Windowed mode takes the size as it is; unlike the fullscreen branch, it is not
                // checked against IsSupportedResolution.
                graphicsDeviceManager.IsFullScreen = false;
            }
            else
            {
                GraphicsAdapter a = GetCurrentAdapter();

                int width = systemSlotLength;
                int height = systemSlotLength;

                GetScreenDimensionsOnResolution(CurrentResolution, a, out width, out height);
				if(resolutionOverrideActive)
				{
					width = overrideWidth;
					height = overrideHeight;
				}

                // A size the adapter cannot show in fullscreen falls back to the desktop size
                // through RAutomatic. This check comes after the override, so an unsupported
                // override size is replaced too.
                if (!IsSupportedResolution(width, height))
                {
                    CurrentResolution = ResolutionOption.RAutomatic;
                    GetScreenDimensionsOnResolution(CurrentResolution, a, out width, out height);
                }

        		if (!a.IsProfileSupported(GraphicsProfile.HiDef))
        		{
        			if (width > 2048 || height > 2048)
        			{
        				showMessage = true;

						if (width == 2560 && height == 1440)
						{
						    CurrentResolution = ResolutionOption.R1920x1080;
						    width = 1920;
							height = 1080;
						}
						else
						{
						    CurrentResolution = ResolutionOption.R1920x1200;
						    width = 1920;
						    height = 1200;
						}
					}
				}
                
                graphicsDeviceManager.PreferredBackBufferWidth = width;
                graphicsDeviceManager.PreferredBackBufferHeight = height;
                graphicsDeviceManager.IsFullScreen = true;
            }
            // ApplyChanges has to come first, because the steps below read the new back buffer
            // size and the device viewport.
            graphicsDeviceManager.ApplyChanges();

            WorldCamera.DefaultWidth = graphicsDeviceManager.PreferredBackBufferWidth;
            WorldCamera.DefaultHeight = graphicsDeviceManager.PreferredBackBufferHeight;

			// At 1920x1200, 1920/1280 = 1.5 and 1200/720 ≈ 1.667, so ZoomFactor takes the larger
			// value, 1.667, and ScaleFactor the smaller, 1.5. At 1280x720 both are 1.
			WorldCamera.ZoomFactor = Math.Max((float)graphicsDeviceManager.PreferredBackBufferWidth / 1280f, (float)graphicsDeviceManager.PreferredBackBufferHeight / 720f);
			ScaleFactor = Math.Min((float)graphicsDeviceManager.PreferredBackBufferWidth / 1280f, (float)graphicsDeviceManager.PreferredBackBufferHeight / 720f);
			
			LeftInterface.SetViewport(GraphicsDevice.Viewport);
			MissionAPI.SetViewport(GraphicsDevice.Viewport);
			IndicatorManager.SetViewport(GraphicsDevice.Viewport);
			RightInterface.SetViewport(GraphicsDevice.Viewport);
            // Both render targets are recreated at the new back buffer size on every call.
            MicroWorld.LoadRenderTarget(GraphicsDevice, graphicsDeviceManager.PreferredBackBufferWidth, graphicsDeviceManager.PreferredBackBufferHeight);
			Epsilon.LoadRenderTarget(GraphicsDevice, graphicsDeviceManager.PreferredBackBufferWidth, graphicsDeviceManager.PreferredBackBufferHeight);

			// The warning is queued only after the reduced size has been applied, once for each
			// call that had to lower it.
			if (showMessage)
			{
				MessageBoxScreen message = new MessageBoxScreen("Resolution Error: " +
					"\nYour graphics card can't run the game at such a high resolution. " +
					"\nYou may need to select a new resolution in the options screen.",
					Strung.Get("menu_okay"), null);

				AddScreen(message);
			}
        }

        public void GetScreenDimensionsOnResolution(ResolutionOption option, GraphicsAdapter adapter, out int width, out int height)
        {
            switch (option)
            {
                // Uses the desktop mode, with each side capped at 4096; for example, 5120x2880
                // gives 4096x2880.
                case ResolutionOption.RAutomatic:
                    width = adapter.CurrentDisplayMode.Width;
                    height = adapter.CurrentDisplayMode.Height;
					//4096 or bust
					if(width > 4096)
					{
						width = 4096;
					}
					if(height > 4096)
					{
						height = 4096;
					}
                    return;
                case ResolutionOption.R2560x1600:
                    width = 2560;
                    height = 1600;
                    return;
                case ResolutionOption.R2560x1440:
                    width = 2560;
                    height = 1440;
                    return;
                case ResolutionOption.R1920x1200:
                    width = 1920;
                    height = 1200;
                    return;
                case ResolutionOption.R1920x1080:
                    width = 1920;
                    height = 1080;
                    return;
                case ResolutionOption.R1600x900:
                    width = 1600;
                    height = 900;
                    return;
                case ResolutionOption.R1680x1050:
                    width = 1680;
                    height = 1050;
                    return;
                case ResolutionOption.R1600x1200:
                    width = 1600;
                    height = 1200;
                    return;
                case ResolutionOption.R1440x900:
                    width = 1440;
                    height = 900;
                    return;
                case ResolutionOption.R1366x768:
                    width = 1366;
                    height = 768;
                    return;
                case ResolutionOption.R1360x768:
                    width = 1360;
                    height = 768;
                    return;
                case ResolutionOption.R1280x1024:
                    width = 1280;
                    height = 1024;
                    return;
                case ResolutionOption.R1280x960:
                    width = 1280;
                    height = 960;
                    return;
                case ResolutionOption.R1280x800:
                    width = 1280;
                    height = 800;
                    return;
                case ResolutionOption.R1280x768:
                    width = 1280;
                    height = 768;
                    return;
                case ResolutionOption.R1280x720:
                    width = 1280;
                    height = 720;
                    return;
                case ResolutionOption.R1280x600:
                    width = 1280;
                    height = 600;
                    return;
                case ResolutionOption.R1152x864:
                    width = 1152;
                    height = 864;
                    return;
                case ResolutionOption.R1024x768:
                    width = 1024;
                    height = 768;
                    return;
                case ResolutionOption.R1024x600:
                    width = 1024;
                    height = 600;
                    return;
                case ResolutionOption.R640x480:
                    width = 640;
                    height = 480;
                    return;
                // An option without a case throws here, so ChangeFullScreen fails for any
                // ResolutionOption value not listed above.
                default:
                    throw new Exception("Resoluewption whawappt???" + option);
            }
        }

        public void SetMusicVolume(float volume)
        {
            // Stores the value in the save options as well as applying it to both music
            // categories, so the next SaveTheGame keeps it.
            CurrentSaveGame.SavedOptions().musicVolume = volume;
            GlobalAudio.SetCategoryVolume(SolarAssets.SoundSets.Music.ToString(), volume);
			GlobalAudio.SetCategoryVolume(SolarAssets.SoundSets.MusicPause.ToString(), volume);
        }

        public void SetSoundVolume(float volume)
        {
            // Applies one volume to all three sound categories and to the static
            // SolarAudio.GlobalSoundVolume, and stores it for saving.
            CurrentSaveGame.SavedOptions().soundVolume = volume;
            GlobalAudio.SetCategoryVolume(SolarAssets.SoundSets.IngameSounds.ToString(), volume);
            GlobalAudio.SetCategoryVolume(SolarAssets.SoundSets.IngameSoundLoops.ToString(), volume);
            GlobalAudio.SetCategoryVolume(SolarAssets.SoundSets.MenuSounds.ToString(), volume);
            SolarAudio.GlobalSoundVolume = volume;
        }

        public void SetRumble(bool activate)
        {
			// Kept in the save options and in Rumbler, so the saved value and the live setting
			// stay the same.
			CurrentSaveGame.SavedOptions().rumbleActive = activate;
			Rumbler.RumbleActive = activate;
        }

        public Matrix GetMenuMatrix(GameScreen screen)
        {
            // Shifts the menu along x by an eased offset toward -150 while the screen transitions
            // off and toward 150 otherwise, applied before the base menu matrix.
            if (screen.ScreenState == ScreenState.TransitionOff)
                return Matrix.Identity * Matrix.CreateTranslation(new Vector3(Ease.quintEaseIn(screen.TransitionPosition, 0, -150, 1), 0, 0)) * GetMenuMatrix();
            else
                return Matrix.Identity * Matrix.CreateTranslation(new Vector3(Ease.quintEaseIn(screen.TransitionPosition, 0, 150, 1), 0, 0)) * GetMenuMatrix();
        }

        protected override void Update(GameTime gameTime)
        {
			if (!IsFixedTimeStep)
			{
				// Smoothing runs only with a variable time step, because fixed steps already give
				// steady elapsed times.
				gameTime = SmoothGameTime(gameTime);
				if (!vsyncMessageDisplayed)
				{
					// A smoothed frame shorter than 2 ms, which is more than 500 frames per
					// second, shows this warning once per run.
					if (gameTime.ElapsedGameTime.TotalSeconds < 0.002f)
					{
						vsyncMessageDisplayed = true;
						MessageBoxScreen message = new MessageBoxScreen("VSync Warning: " +
							"\nThe game doesn't run well faster than 120hz. " +
							"If strange things happen turn on reduce FPS or turn on VSync.",
							Strung.Get("menu_okay"), null);
						AddScreen(message);
					}
				}
			}

			SetDebugValue("Elapsed (ms): ", (float)gameTime.ElapsedGameTime.TotalSeconds * 1000);
			// InputState.KeyboardError is checked every frame but reported only once.
			if (InputState.KeyboardError && !keyboardMessageDisplayed)
			{
				keyboardMessageDisplayed = true;
				MessageBoxScreen message = new MessageBoxScreen("Keyboard Error: " +
					"\nThere was an error reading your keyboard. " +
					"\nTry allowing Solar 2 through your firewall and restarting your computer. " +
					"\nXbox 360 controllers will still work.",
					Strung.Get("menu_okay"), null);
            	AddScreen(message);
			}

            base.Update(gameTime);

			Keys resolutionChangeKey = Keys.F4;
			Keys fpsModeChangeKey = Keys.F8;

			PlayerIndex dummyIndex;

			// F4 requests the opposite of the current mode; with the display override active,
			// ChangeFullScreen ignores the request and keeps the overridden mode.
			if (Input.IsNewKeyPress(resolutionChangeKey, null, out dummyIndex))
			{
				ChangeFullScreen(!graphicsDeviceManager.IsFullScreen);
			}

			if (Input.IsNewKeyPress(Keys.M, null, out dummyIndex))
			{
				// M mutes the music, or sets it to 0.6 when it is already at 0. Either way the new
				// value is written to the save options.
				if (CurrentSaveGame.SavedOptions().musicVolume != 0)
				{
					SetMusicVolume(0f);
				}
				else
				{
					SetMusicVolume(0.6f);
				}
			}

			if (Input.IsNewKeyPress(Keys.O, null, out dummyIndex))
			{
				World.ShowFullOrbits = !World.ShowFullOrbits;
			}
			if (Input.IsNewKeyPress(Keys.P, null, out dummyIndex))
			{
				World.ShowMotionPaths = !World.ShowMotionPaths;
			}

			if (Input.IsNewKeyPress(fpsModeChangeKey, null, out dummyIndex))
			{
				// F8 switches between fixed and variable time steps; in fixed mode Update skips
				// both the smoothing and the VSync warning check.
				IsFixedTimeStep = !IsFixedTimeStep;
				SetDebugValue("IsFixedTimeStep: ", IsFixedTimeStep ? 1 : 0);
			}
        }

        public void SaveTheGame()
        {
            // Copies the resolution, mission, objective and stats data into CurrentSaveGame before
            // writing it. When the save device is not ready, nothing is written and no message is
            // shown.
            CurrentSaveGame.SavedOptions().resolutionOption = CurrentResolution;

            MissionData.SaveMissionsToSavegame();
            ObjectiveData.SaveObjectivesToSavegame();
			StatsData.SaveStatsToSavegame();

			MissionData.UpdateHighestMissionCompletionRatio();

            if (saveDevice.IsReady)
                saveDevice.Save(containerName, fileName, SerializeTest);
        }

        public void LoadTheGame()
        {
            // When the device is not ready, the existing CurrentSaveGame is kept (the default one
            // at startup), and its options are still applied below.
            if (saveDevice.IsReady)
            {
                if (saveDevice.FileExists(containerName, fileName))
                {
                    saveDevice.Load(containerName, fileName, DeserializeTest);
                }
                else
                {
                    CurrentSaveGame = SaveGame.CreateDefault();
                }
            }

            SetMusicVolume(CurrentSaveGame.SavedOptions().musicVolume);
            SetSoundVolume(CurrentSaveGame.SavedOptions().soundVolume);
            SetRumble(CurrentSaveGame.SavedOptions().rumbleActive);

            Strung.TrySetLanguageFromTwoLetterName(CurrentSaveGame.SavedOptions().language);
			
			// Mission data is loaded from the save before the completion checks below query the
			// mission trees.
			MissionData.LoadMissionsFromSavegame();
			// StoryAllMissionsComplete(false) sets both unlock flags, while
			// StoryAllMissionsComplete(true) alone sets only godModeUnlockedWithCheats. Either
			// flag fixes highestMissionCompletionRatio at 1.
			if (!CurrentSaveGame.godModeUnlocked)
			{
				if (MissionTrees.StoryAllMissionsComplete(false))
				{
					CurrentSaveGame.godModeUnlocked = true;
					CurrentSaveGame.godModeUnlockedWithCheats = true;
				}
			}
			if (!CurrentSaveGame.godModeUnlockedWithCheats)
			{
				if (MissionTrees.StoryAllMissionsComplete(true))
				{
					CurrentSaveGame.godModeUnlockedWithCheats = true;
				}
			}
			if (CurrentSaveGame.godModeUnlockedWithCheats || CurrentSaveGame.godModeUnlocked)
			{
				CurrentSaveGame.highestMissionCompletionRatio = 1f;
			}
			else
			{
				MissionData.UpdateHighestMissionCompletionRatio();
			}
			
			// Saves that already have god mode unlocked get o_iDontSuck marked complete; this
			// happens before objectives are loaded from the save below.
			if (!ObjectiveData.IsCompleted("o_iDontSuck"))
			{
				if (CurrentSaveGame.godModeUnlocked)
				{
					ObjectiveData.SetCompleted("o_iDontSuck", true);
				}
			}
			CurrentSaveGame.CheckChallengeStatDefaults();
			ObjectiveData.LoadObjectivesFromSavegame();
			StatsData.LoadGameStatsFromSavegame();
			StatsData.LoadChallengeStatsFromSavegame();

			// The resolution is applied last, once all save data has been loaded.
			CurrentResolution = CurrentSaveGame.SavedOptions().resolutionOption;
            ChangeFullScreen(CurrentSaveGame.SavedOptions().fullscreenMode);
        }

        void SerializeTest(Stream stream)
        {
            // BeforeSerialize runs outside the try, so an exception from it does not reach the
            // save error message.
            CurrentSaveGame.BeforeSerialize();

            try
            {
				// The simple assembly style writes assembly names without version details, which
				// lets the binder match them by name on load.
				binSerializer.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
				binSerializer.Binder = binder;
                binSerializer.Serialize(stream, CurrentSaveGame);
            }
            catch (System.Exception e)
            {
                // The save failure is wrapped and kept for the exit choice. Continue leaves the
                // game running unsaved, while the Cancelled handler throws the wrapped exception.
                e = BuildRethrowException(e);
                MessageBoxScreen message2 = new MessageBoxScreen("Saving Error: " +
                    "\nGame was not saved. You can either continue without saving or exit to show the error message.",
                    Strung.Get("menu_continue"), Strung.Get("menu_exit"));
                message2.Cancelled += delegate(object sender, PlayerIndexEventArgs e2)
                {
                    throw e;
                };
                AddScreen(message2);
            }
        }

        void DeserializeTest(Stream stream)
        {
			binSerializer.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
			binSerializer.Binder = binder;
			// The binder is in place before Deserialize, so the stream can produce only types that
			// IsSaveGameType accepts. AfterDeSerialize then runs on the loaded save.
			CurrentSaveGame = binSerializer.Deserialize(stream) as SaveGame;
            CurrentSaveGame.AfterDeSerialize();
        }
    }

	/// <summary>
	/// Resolves each type name read from a save. Assembly names of the XNA and the MonoGame Mac and
	/// Linux frameworks are rewritten to the framework assembly loaded now, so a Vector2 saved
	/// under one is found under another. The resolved type must then pass IsSaveGameType, or a
	/// SerializationException stops the load.
	/// </summary>
	class BinarySerializationBinder : System.Runtime.Serialization.SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (assemblyName.Contains("Microsoft.Xna.Framework"))
			{
				assemblyName = typeof(Microsoft.Xna.Framework.Vector2).Assembly.FullName;
			}
			else if (assemblyName.Contains("MonoGame.Framework.MacOS"))
			{
				assemblyName = typeof(Microsoft.Xna.Framework.Vector2).Assembly.FullName;
			}
			else if (assemblyName.Contains("MonoGame.Framework.Linux"))
			{
				assemblyName = typeof(Microsoft.Xna.Framework.Vector2).Assembly.FullName;
			}

			string resultTypeName = string.Format("{0}, {1}", typeName, assemblyName);
			// Type.GetType returns null for a name it cannot find, and IsSaveGameType rejects
			// null.
			Type type = Type.GetType(resultTypeName);
			if (!IsSaveGameType(type))
			{
				throw new System.Runtime.Serialization.SerializationException("Not a save game type: " + resultTypeName);
			}
			return type;
		}

		/// <summary>
		/// The types a SaveGame is made of: the game's own, Vector2, strings and primitives, and arrays and lists of these.
		/// A null (an unknown name) is not one: the formatter would otherwise look the name up itself.
		/// </summary>
		static bool IsSaveGameType(Type type)
		{
			if (type == null)
			{
				return false;
			}
			if (type.IsArray)
			{
				return IsSaveGameType(type.GetElementType());
			}
			if (type.IsGenericType)
			{
				// Of the generic types, only List<T> is accepted, and only when its element type
				// passes too; a Dictionary, for example, is refused.
				return type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>) && IsSaveGameType(type.GetGenericArguments()[0]);
			}
			// Enums and other types declared in the game's own assembly pass through the first
			// test.
			return type.Assembly == typeof(SaveGame).Assembly || type == typeof(Vector2) || type == typeof(string) || type.IsPrimitive;
		}
	}

	/// <summary>
	/// Writes and reads a Vector2 (the saved bodies hold them) as its X and Y, as XNA's serializable Vector2 was written:
	/// MonoGame's Vector2 is not marked serializable.
	/// </summary>
	class Vector2SerializationSurrogate : System.Runtime.Serialization.ISerializationSurrogate
	{
		public static System.Runtime.Serialization.SurrogateSelector CreateSelector()
		{
			System.Runtime.Serialization.SurrogateSelector selector = new System.Runtime.Serialization.SurrogateSelector();
			// Registered for all streaming contexts, so the surrogate applies both when saving and
			// when loading.
			selector.AddSurrogate(typeof(Vector2), new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.All),
				new Vector2SerializationSurrogate());
			return selector;
		}

		public void GetObjectData(object obj, System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			Vector2 vector = (Vector2)obj;
			// The names X and Y must match the ones read back in SetObjectData.
			info.AddValue("X", vector.X);
			info.AddValue("Y", vector.Y);
		}

		public object SetObjectData(object obj, System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context,
			System.Runtime.Serialization.ISurrogateSelector selector)
		{
			// The formatter uses the returned object as the deserialized value, so a new Vector2
			// is built from the stored X and Y.
			return new Vector2(info.GetSingle("X"), info.GetSingle("Y"));
		}
	}
}
