/*
 * Builds a cheat options menu. Its choice items write straight into static World settings (star
 * colour, spawn mode, fire on action) as soon as a selection changes, so nothing needs applying on
 * exit. Its action items each open a confirmation box, and the change happens only in the Accepted
 * handler. The dark matter respawn item appears only when fullGodMode is set. After it respawns
 * the player, it closes this screen, the settings screen and the pause screen in turn. Clear boss
 * progress edits the save game's mission lists between a save and a reload of mission data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    class GodModeScreen : OptionsScreen
    {
        /// <summary>
        /// Entries are indexed by menu selection, and StarColorChanged casts that index straight to
        /// StarColorMode, so their order must follow the enum's values.
        /// </summary>
        readonly string[] starColorOptions = { Strung.Get("god_starcolor0"), Strung.Get("god_starcolor1"), Strung.Get("god_starcolor2"), Strung.Get("god_starcolor3"), };
        /// <summary>
        /// Same rule as above: the selected index is cast directly to SpawnMode.
        /// </summary>
        readonly string[] spawnModeOptions = { Strung.Get("god_spawnmode0"), Strung.Get("god_spawnmode1"), Strung.Get("god_spawnmode2"), Strung.Get("god_spawnmode3"), Strung.Get("god_spawnmode4"), };
        /// <summary>
        /// Index 0 maps to FireOnAction false and index 1 to true.
        /// </summary>
        readonly string[] actionModeOptions = { Strung.Get("god_actionmode0"), Strung.Get("god_actionmode1"), };

        /// <summary>
        /// Kept as fields so ApplyDefault can reset the selection each one shows, not only the
        /// World value.
        /// </summary>
        OptionsMenuItem starColorOption, spawnModeOption, actionModeOption;

        /// <summary>
        /// Screens beneath this one, closed after a dark matter respawn so play resumes without
        /// stepping back through them.
        /// </summary>
        PauseMenuScreen pauseScreen;
        GameSettingsScreen settingsScreen;
        
        /// <summary>
        /// Adds the dark matter item and picks the longer spawn mode description when Xbox controls
        /// are off.
        /// </summary>
        bool fullGodMode;

        public GodModeScreen(Epsilon epsilon, PauseMenuScreen pauseScreen, GameSettingsScreen settingsScreen, bool fullGodMode) : base(epsilon)
        {
            this.pauseScreen = pauseScreen;
            this.settingsScreen = settingsScreen;
            this.fullGodMode = fullGodMode;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // Back only exits, because each choice item has already written its value to World.
            AddBackItem(ApplySettingsAndDuck, Strung.Get("menu_back"));
            AddHeader(Strung.Get("god_title"));
            // Each item starts on the current World value, so the menu shows the live state when
            // it opens.
            starColorOption = new OptionsMenuItem(Main.GlobalAudio, CreateMiniMenuWithCurrent, menuFont, Strung.Get("god_starcolor"), Strung.Get("god_starcolor_description"),
                StarColorChanged, starColorOptions, (int)World.StarColorMode);
            // Xbox controls take precedence: their description is used even when fullGodMode is
            // set.
            spawnModeOption = new OptionsMenuItem(Main.GlobalAudio, CreateMiniMenuWithCurrent, menuFont, Strung.Get("god_spawnmode"), Strung.Get(Main.XboxControls ? "god_spawnmode_descriptionx" : (fullGodMode ? "god_spawnmode_description2" : "god_spawnmode_description")),
                SpawnModeChanged, spawnModeOptions, (int)World.SpawnMode);
            actionModeOption = new OptionsMenuItem(Main.GlobalAudio, CreateMiniMenuWithCurrent, menuFont, Strung.Get("god_actionmode"), Strung.Get("god_actionmode_description"),
                ActionModeChanged, actionModeOptions, World.FireOnAction ? 1 : 0);
            // The order of these Add calls is the order of the menu.
            options.Add(new StandardMenuItem(Main.GlobalAudio, ClearBossProgressSelected, menuFont, Strung.Get("god_clearboss"), Strung.Get("god_clearboss_description")));
            options.Add(starColorOption);
            options.Add(spawnModeOption);
            options.Add(actionModeOption);
            if (fullGodMode)
                options.Add(new StandardMenuItem(Main.GlobalAudio, DarkMatterModeSelected, menuFont, Strung.Get("god_darkmatter"), Strung.Get("god_darkmatter_description")) { Special = true });
            options.Add(new StandardMenuItem(Main.GlobalAudio, DefaultSelected, menuFont, Strung.Get("god_default"), Strung.Get("god_default_description")));
            // Runs after every item is added, so the menu is set up with the full list.
            InitMenu();
        }

        private OptionsMenuItem MenuItemOnAdjustableFloat(string name, string description, SliderRatioCallback sliderCallback, AdjustableFloat adjustableFloat)
        {
            OptionsMenuItem menuItem = new OptionsMenuItem(Main.GlobalAudio, menuFont, name, description,
                sliderCallback, adjustableFloat.Value, adjustableFloat.MinValue, adjustableFloat.MaxValue, SliderBox.StepFromRange(0.025f, adjustableFloat.MinValue, adjustableFloat.MaxValue), 2);
            return menuItem;
        }
        private OptionsMenuItem MenuItemOnAdjustableInt(string name, string description, SliderRatioCallback sliderCallback, AdjustableFloat adjustableFloat, float stepRatio)
        {
            OptionsMenuItem menuItem = new OptionsMenuItem(Main.GlobalAudio, menuFont, name, description,
                sliderCallback, adjustableFloat.Value, adjustableFloat.MinValue, adjustableFloat.MaxValue, SliderBox.StepFromRange(stepRatio, adjustableFloat.MinValue, adjustableFloat.MaxValue), 0);
            return menuItem;
        }

        /// <summary>
        /// Called by the item with the new index, and it takes effect immediately.
        /// </summary>
        private void StarColorChanged(int newOption)
        {
            World.StarColorMode = (StarColorMode)newOption;
        }

        private void SpawnModeChanged(int newOption)
        {
            World.SpawnMode = (SpawnMode)newOption;
        }

        private void ActionModeChanged(int newOption)
        {
            // Any index other than 1 counts as off.
            World.FireOnAction = (newOption == 1);
        }

        private void DarkMatterModeSelected()
        {
            // During the endgame, only a back button is offered and the respawn is refused.
            if (epsilon.world.God.isEndgame)
            {
                MessageBoxScreen fatalScreen = new MessageBoxScreen(Strung.Get("pause_cannotrespawn"), null, Strung.Get("menu_back"));
                Main.AddScreen(fatalScreen, ControllingPlayer);
                return;
            }

            MessageBoxScreen confirmScreen = new MessageBoxScreen(Strung.Get("god_darkmatterareyousure"), Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
            // The respawn runs only if the player confirms. Cancelling leaves everything
            // unchanged.
            confirmScreen.Accepted += ApplyDarkMatterMode;
            Main.AddScreen(confirmScreen, ControllingPlayer);
        }

        void ApplyDarkMatterMode(object s, PlayerIndexEventArgs pIndex)
        {
            // A dark matter asteroid is created at the origin with its mass set to 2. It is then
            // stored as a saved body, which is what ManualRespawnPlayer takes.
            Asteroid dmBody = Asteroid.NewAsteroid(epsilon.world.asteroids, Vector2.Zero, AsteroidType.DarkMatter);
            dmBody.mass = 2;
            SavedBody sBody = epsilon.world.SavedBodies.SaveBodyForSaveGame(dmBody);
            epsilon.world.Player.ManualRespawnPlayer(sBody);
            // Screens are closed from the top down before returning to the game.
            ExitScreen();
            settingsScreen.ExitScreen();
            pauseScreen.BackToGame();
        }

        private void ClearBossProgressSelected()
        {
            MessageBoxScreen confirmScreen = new MessageBoxScreen(Strung.Get("god_clearbossareyousure"), Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
            confirmScreen.Accepted += ApplyClearBossProgress;
            Main.AddScreen(confirmScreen, ControllingPlayer);
        }

        void ApplyClearBossProgress(object s, PlayerIndexEventArgs pIndex)
        {
            // Current mission state is written to the save first, so the edits below apply to
            // up-to-date lists. The reload afterwards makes MissionData reflect them.
            MissionData.SaveMissionsToSavegame();
            // The Contains check stops a second copy of the entry from being added.
            if (!Main.CurrentSaveGame.completeMissions.Contains("m_finalBossMessage"))
                Main.CurrentSaveGame.completeMissions.Add("m_finalBossMessage");
            // The boss entry is removed from both the normal and the cheat completion lists, so
            // neither still counts it as done.
            Main.CurrentSaveGame.completeMissions.Remove("m_finalBoss");
            Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_finalBoss");
            MissionData.LoadMissionsFromSavegame();
        }

        private void DefaultSelected()
        {
            MessageBoxScreen confirmScreen = new MessageBoxScreen(Strung.Get("god_defaultareyousure"), Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
            confirmScreen.Accepted += ApplyDefault;
            Main.AddScreen(confirmScreen, ControllingPlayer);
        }

        void ApplyDefault(object s, PlayerIndexEventArgs pIndex)
        {
            // Each item and its World setting are reset together: index 0 matches Normal, Off and
            // false.
            starColorOption.SetSelectedSelection(0);
            World.StarColorMode = StarColorMode.Normal;
            spawnModeOption.SetSelectedSelection(0);
            World.SpawnMode = SpawnMode.Off;
            actionModeOption.SetSelectedSelection(0);
            World.FireOnAction = false;
        }

        public void ApplySettingsAndDuck()
        {
            // Only closes the screen, because settings are applied the moment they change.
            ExitScreen();
        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            base.DrawMenu(spriteBatch, localAlpha);
        }
    }
}
