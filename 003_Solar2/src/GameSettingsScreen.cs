/*
 * Builds the game options menu and commits the player's choices to the display, audio, language
 * and current save. Resolution, display mode and language picks are only stored in local index
 * fields, and they take effect when the back item runs ApplySettingsAndDuck. Volume and rumble
 * changes go to Main as soon as they are made. The clear actions first push a confirmation
 * MessageBoxScreen, and its Accepted event runs the handler that does the work. LoadContent must
 * run before ApplySettingsAndDuck, because it fills resolutionOptions and
 * resolutionRepresentation, which the apply step reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;
using Microsoft.Xna.Framework.Audio;

namespace Solar2
{
    class GameSettingsScreen : OptionsScreen
    {
        /// <summary>
        /// Labels indexed by the InternalDisplayMode values, so entry 0 is fullscreen and entry 1
        /// is windowed; the order here has to match the enum.
        /// </summary>
        String[] displayMode = { Strung.Get("options_fullscreen"), Strung.Get("options_windowed")};

        /// <summary>
        /// Cast to int so each value lines up with an index in displayMode and with
        /// localDisplayMode.
        /// </summary>
        enum InternalDisplayMode
        {
            Fullscreen,
            Windowed,
        }

        /// <summary>
        /// Display labels of the resolutions the adapter supports, in enum order;
        /// localResolutionOption indexes this array.
        /// </summary>
        private string[] resolutionOptions;
        private int localResolutionOption;
        /// <summary>
        /// Maps each display label back to its ResolutionOption, so ApplySettingsAndDuck can turn
        /// the chosen index into an enum value.
        /// </summary>
        private Dictionary<string, ResolutionOption> resolutionRepresentation;

        /// <summary>
        /// Index into displayMode; it is only written to the save in ApplySettingsAndDuck.
        /// </summary>
        private int localDisplayMode;

        /// <summary>
        /// Index 0 means rumble on and 1 means off, as used in LoadContent and RumbleChanged.
        /// </summary>
        String[] rumbleMode = { Strung.Get("options_rumble1"), Strung.Get("options_rumble2") };
        
        /// <summary>
        /// Culture display names in the order Strung.GetAllCultures returns them;
        /// ApplySettingsAndDuck uses localLanguageOption to index a fresh call, so both calls must
        /// give the same order.
        /// </summary>
        private string[] languageOptions;
        private int localLanguageOption;

        private PauseMenuScreen pauseScreen;

        /// <summary>
        /// showGodMode decides whether the god-mode entry is added; isFullGodMode is only passed on
        /// to GodModeScreen.
        /// </summary>
        private bool showGodMode;
        private bool isFullGodMode;

        public GameSettingsScreen(Epsilon epsilon, PauseMenuScreen pauseScreen, bool showGodMode, bool isFullGodMode)
            : base(epsilon)
        {
            this.pauseScreen = pauseScreen;
            this.showGodMode = showGodMode;
            this.isFullGodMode = isFullGodMode;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The back item applies the pending settings before leaving, rather than only closing
            // the screen.
            AddBackItem(ApplySettingsAndDuck, Strung.Get("menu_applyandexit"));
            
            AddHeader(Strung.Get("options_title"));

            // Determine resolution options
            var all = Enum.GetNames(typeof(ResolutionOption));
            // The loop below casts each index i to ResolutionOption, so it relies on the enum
            // values being 0 to n-1 in the same order Enum.GetNames returns them.
            var resolutionStrings = new List<string>(10);
            resolutionRepresentation = new Dictionary<string, ResolutionOption>(10);
            GraphicsAdapter adapter = Main.GetCurrentAdapter();

            for (int i = 0; i < all.Length; i++)
            {
                int width, height;
                Main.GetScreenDimensionsOnResolution((ResolutionOption)i, adapter, out width, out height);
                if (Main.IsSupportedResolution(width, height))
                {
                    // TrimStart removes every leading 'R' from the enum name to make the label;
                    // Dictionary.Add throws if two names trim to the same label.
                    string str = all[i].TrimStart('R');
                    resolutionStrings.Add(str);
                    resolutionRepresentation.Add(str, (ResolutionOption)i);
                }
            }
            resolutionOptions = resolutionStrings.ToArray();

            // Try to find the current resolution
            string currentResolution = Enum.GetName(typeof(ResolutionOption), Main.CurrentResolution);
            currentResolution = currentResolution.TrimStart('R');

            // -1 marks that the current resolution was not found among the supported labels.
            localResolutionOption = -1;
            for (int i = 0; i < resolutionOptions.Length; i++)
            {
                if (currentResolution == resolutionOptions[i])
                {
                    localResolutionOption = i;
                    break;
                }
            }
            // Falls back to the first supported option, for example when the saved resolution is
            // not supported on this adapter; applying then sees a different resolution and resets
            // the display.
            if (localResolutionOption == -1)
            {
                localResolutionOption = 0;
            }

            // Determine display mode
            localDisplayMode = Solar2.Main.CurrentSaveGame.SavedOptions().fullscreenMode ? (int)InternalDisplayMode.Fullscreen : (int)InternalDisplayMode.Windowed;

            // Mini-menu items get the label array and the starting index, and the callback
            // receives the newly chosen index.
            options.Add(new OptionsMenuItem(Main.GlobalAudio, CreateMiniMenuWithCurrent, menuFont, Strung.Get("options_resolution"), Strung.Get("options_resolution_description"), ResolutionChanged,
                resolutionOptions, localResolutionOption));
            options.Add(new OptionsMenuItem(Main.GlobalAudio, CreateMiniMenuWithCurrent, menuFont, Strung.Get("options_displaymode"), Strung.Get("options_displaymode_description"), DisplayModeChanged,
                displayMode, localDisplayMode));

            // Volumes are stored from 0 to 1 but shown from 0 to 100 in steps of 5; for example, a
            // saved 0.35 appears as 35.
            options.Add(new OptionsMenuItem(Main.GlobalAudio, menuFont, Strung.Get("options_musicvolume"), Strung.Get("options_musicvolume_description"), MusicVolumeChanged, Solar2.Main.CurrentSaveGame.SavedOptions().musicVolume * 100f, 0f, 100f, 5f));
            options.Add(new OptionsMenuItem(Main.GlobalAudio, menuFont, Strung.Get("options_soundvolume"), Strung.Get("options_soundvolume_description"), SoundVolumeChanged, Solar2.Main.CurrentSaveGame.SavedOptions().soundVolume * 100f, 0f, 100f, 5f));
            if (Solar2.Main.XboxControls)
            {
                // The starting index is 0 when rumble is active and 1 when it is not, matching
                // rumbleMode.
                options.Add(new OptionsMenuItem(Main.GlobalAudio, CreateMiniMenuWithCurrent, menuFont, Strung.Get("options_rumble"), Strung.Get("options_rumble_description"), RumbleChanged,
                                 rumbleMode, Solar2.Main.CurrentSaveGame.SavedOptions().rumbleActive ? 0 : 1));
            }

            // If Strung has a language file loaded, allow the languages to be selectable
            if (Strung.HasALanguageFile)
            {
                List<System.Globalization.CultureInfo> cultureList = Strung.GetAllCultures();
                languageOptions = new string[cultureList.Count];
                // Stays 0, the first culture, when the saved language code matches no culture in
                // the list.
                localLanguageOption = 0;
                for (int i = 0; i < cultureList.Count; i++)
                {
                    languageOptions[i] = cultureList[i].DisplayName;
                    // Matched by two-letter ISO code, which is the same form ApplySettingsAndDuck
                    // saves.
                    if (cultureList[i].TwoLetterISOLanguageName == Solar2.Main.CurrentSaveGame.SavedOptions().language)
                        localLanguageOption = i;
                }

                options.Add(new OptionsMenuItem(Main.GlobalAudio, CreateMiniMenuWithCurrent, menuFont, Strung.Get("options_language"), Strung.Get("options_language_description"), LanguageChanged,
                    languageOptions, localLanguageOption));
            }

            options.Add(new StandardMenuItem(Main.GlobalAudio, ClearAllSelected, menuFont, Strung.Get("options_clearall"), Strung.Get("options_clearall_description")));
            options.Add(new StandardMenuItem(Main.GlobalAudio, ClearTutorialsSelected, menuFont, Strung.Get("options_tutorials"), Strung.Get("options_tutorials_description")));

            if (showGodMode)
            {
                options.Add(new StandardMenuItem(Main.GlobalAudio, GodSelected, menuFont, Strung.Get("options_god"), Strung.Get("options_god_description")) { Special = true });
            }

            // Hook up menu events.
            InitMenu();
        }

        /// <summary>
        /// Only records the index; the display is not touched until ApplySettingsAndDuck.
        /// </summary>
        void ResolutionChanged(int newOption)
        {
            localResolutionOption = newOption;
        }

        void DisplayModeChanged(int newOption)
        {
            localDisplayMode = newOption;
        }

        void LanguageChanged(int newOption)
        {
            localLanguageOption = newOption;
        }

        /// <summary>
        /// Applied at once: index 0 turns rumble on, and any other index turns it off.
        /// </summary>
        void RumbleChanged(int newOption)
        {
            Main.SetRumble(newOption == 0);
        }

        /// <summary>
        /// Converts the 0 to 100 slider value back to the 0 to 1 range Main uses, so 75 becomes
        /// 0.75.
        /// </summary>
        void MusicVolumeChanged(float newVolume)
        {
            Main.SetMusicVolume(newVolume / 100.0f);
        }

        void SoundVolumeChanged(float newVolume)
        {
            Main.SetSoundVolume(newVolume / 100.0f);
        }

        void GodSelected()
        {
            // The pause screen, this screen and the full-mode flag are handed to the new screen,
            // which is pushed for the same controlling player.
            Main.AddScreen(new GodModeScreen(epsilon, pauseScreen, this, isFullGodMode), ControllingPlayer);
        }

        void ClearAllSelected()
        {
                // Nothing is cleared here; the wipe happens only if the player accepts, through
                // ActuallyClearAll.
                MessageBoxScreen confirmClear = new MessageBoxScreen(Strung.Get("options_clearareyousure"), Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
                confirmClear.Accepted += ActuallyClearAll;
                Main.AddScreen(confirmClear, ControllingPlayer);
        }

        /// <summary>
        /// Replaces the whole save with defaults except the options, reloads every data set from
        /// it, resets world modes and reloads a fresh Epsilon through the loading screen.
        /// </summary>
        void ActuallyClearAll(object s, PlayerIndexEventArgs pIndex)
        {
            pauseScreen.BackToGame();
            // The options are captured before the save is replaced, so display, audio and language
            // settings survive the wipe.
            SavedOptions options = Solar2.Main.CurrentSaveGame.savedOptions;

            Solar2.Main.CurrentSaveGame = SaveGame.CreateDefault();
            Solar2.Main.CurrentSaveGame.savedOptions = options;

            // These loads must come after CurrentSaveGame is replaced so they read the default
            // data and not the old progress.
            MissionData.LoadMissionsFromSavegame();
            ObjectiveData.LoadObjectivesFromSavegame();
            StatsData.LoadGameStatsFromSavegame();
            StatsData.LoadChallengeStatsFromSavegame();
            GameStats.DefaultPhysics();
            World.StarColorMode = StarColorMode.Normal;
            World.SpawnMode = Solar2.SpawnMode.Off;
            World.FireOnAction = false;

            // The loading screen is given a new Epsilon as the only screen to load, for the player
            // who accepted the dialog.
            GameScreen[] screens = new GameScreen[] { new Epsilon() };
            LoadingScreen.Load(Main, false, pIndex.PlayerIndex, screens);
        }

        void ClearMissionsSelected()
        {
                MessageBoxScreen confirmClear = new MessageBoxScreen(Strung.Get("options_clearmissionsareyousure"), Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
                confirmClear.Accepted += ActuallyClearMissions;
                Main.AddScreen(confirmClear, ControllingPlayer);
        }

        void ActuallyClearMissions(object s, PlayerIndexEventArgs pIndex)
        {
            MissionData.SaveMissionsToSavegame();
            Solar2.Main.CurrentSaveGame.completeMissions.Clear();
            Solar2.Main.CurrentSaveGame.completeMissions.Add("m_introCutscene");
            MissionData.LoadMissionsFromSavegame();
        }

        void ClearTutorialsSelected()
        {
            MessageBoxScreen confirmClear = new MessageBoxScreen(Strung.Get("options_cleartutorialsareyousure"), Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
            confirmClear.Accepted += ActuallyClearTutorials;
            Main.AddScreen(confirmClear, ControllingPlayer);
        }

        void ActuallyClearTutorials(object s, PlayerIndexEventArgs pIndex)
        {
            // Writes the live mission state into the save first, so the removals below act on
            // current lists and the reload at the end does not bring back stale data.
            MissionData.SaveMissionsToSavegame();
            Solar2.Main.CurrentSaveGame.completeMissions.Remove("m_introduction");
            Solar2.Main.CurrentSaveGame.completeMissions.Remove("m_introPlanet");
            Solar2.Main.CurrentSaveGame.completeMissions.Remove("m_introLife");
            Solar2.Main.CurrentSaveGame.completeMissions.Remove("m_introRespawn");
            Solar2.Main.CurrentSaveGame.completeMissions.Remove("m_introStar");
            Solar2.Main.CurrentSaveGame.completeMissions.Remove("m_introBlackHole");
            Solar2.Main.CurrentSaveGame.completeMissions.Remove("m_introSaved");

            // The same tutorial ids are also removed from the cheat-completed list, so they count
            // as not done in either form.
            Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introduction");
            Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introPlanet");
            Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introLife");
            Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introRespawn");
            Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introStar");
            Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introBlackHole");
            Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introSaved");
            MissionData.LoadMissionsFromSavegame();
        }

        /// <summary>
        /// Applies the settings that were only staged while the menu was open, and then closes the
        /// screen.
        /// </summary>
        public void ApplySettingsAndDuck()
        {
            // If changed, reset display
            ResolutionOption selectedResolution = resolutionRepresentation[resolutionOptions[localResolutionOption]];
            bool selectedFullscreen = localDisplayMode == (int)InternalDisplayMode.Fullscreen;
            // The display is reset only when something changed; for example, keeping the same
            // resolution but switching from windowed to fullscreen still triggers
            // ChangeFullScreen.
            if (selectedResolution != Main.CurrentResolution || selectedFullscreen != Solar2.Main.CurrentSaveGame.SavedOptions().fullscreenMode)
            {
                Main.CurrentResolution = selectedResolution;
                // Both the resolution and the fullscreen flag are stored before ChangeFullScreen
                // is called.
                Solar2.Main.CurrentSaveGame.SavedOptions().fullscreenMode = selectedFullscreen;

                Main.ChangeFullScreen(Solar2.Main.CurrentSaveGame.SavedOptions().fullscreenMode);
            }

            if (Strung.HasALanguageFile)
            {
                // The culture list is fetched again and indexed with the stored choice; the saved
                // language is then taken from the culture just set.
                List<System.Globalization.CultureInfo> cultureList = Strung.GetAllCultures();
                Strung.Culture = cultureList[localLanguageOption];
                Solar2.Main.CurrentSaveGame.SavedOptions().language = Strung.Culture.TwoLetterISOLanguageName;
            }

            ExitScreen();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Update the options menu.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            base.DrawMenu(spriteBatch, localAlpha);
        }
    }
}
