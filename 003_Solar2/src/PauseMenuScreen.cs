/*
 * Shows a pause menu over the running game, with a selectable list of actions, a stats panel, a
 * credits panel and two status labels. LoadContent saves and forces the fixed time step, starts
 * the pause music when audio is enabled, and builds all text boxes and the menu. Keyboard, pad and
 * mouse input move one highlighted index and call the selected item's callback, which opens a
 * child screen or a message box depending on full-version, endgame and challenge state. BackToGame
 * undoes the time step change and ends the pause, and Update rebuilds the menu whenever
 * full-version status changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    public class PauseMenuScreen : MenuScreen
    {
        /// <summary>
        /// Null when XACT audio is disabled, and set back to null once UnloadContent has stopped
        /// it.
        /// </summary>
        private Cue pauseMusic;
        private Epsilon epsilon;
        /// <summary>
        /// Holds 10 items, or 11 when the purchase entry is added for a non-full version.
        /// </summary>
        private List<StandardMenuItem> menuItems = new List<StandardMenuItem>(10);
        /// <summary>
        /// Index into menuItems of the one item drawn highlighted; BuildMenu resets it to 0.
        /// </summary>
        private int highlightedItem;

        /// <summary>
        /// Parallel lists: entry i of the name list is drawn together with entry i of the title
        /// list, so both must always be added in pairs.
        /// </summary>
        private List<TextBox> creditsTextBoxes = new List<TextBox>(10);
        private List<TextBox> creditsNameTextBoxes = new List<TextBox>(10);

        /// <summary>
        /// Parallel like the credits lists; each title is paired with its value at the same index.
        /// </summary>
        private List<TextBox> statsTextBoxes = new List<TextBox>(10);
        private List<TextBox> statsValueTextBoxes = new List<TextBox>(10);
        private TextBox statsTitle;

        private TextBox versionText;

        /// <summary>
        /// Time step setting in force before the pause, restored by BackToGame.
        /// </summary>
        private bool wasFixedTimeStep;

        /// <summary>
        /// Full-version state when the menu was last built; Update compares it to detect a change
        /// and rebuild.
        /// </summary>
        private bool isFullVersionOnMenuBuild;

        /// <summary>
        /// Whether the G and A keys were held at the last input pass; they decide the extra flags
        /// passed to the physics, respawn and options screens.
        /// </summary>
        private bool hackWasGOn = false;
        private bool hackWasAOn = false;

        private TextBox physicsOn;
        private TextBox darkOn;

        /// <summary>
        /// Marks the screen as a popup that sits over the game screen.
        /// </summary>
        public PauseMenuScreen(Epsilon epsilon)
        {
            this.epsilon = epsilon;
            IsPopup = true;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The previous value is captured before being overwritten, otherwise BackToGame could
            // not restore it.
            wasFixedTimeStep = Main.IsFixedTimeStep;
            Main.IsFixedTimeStep = true;
            PowerMain.SetDebugValue("IsFixedTimeStep: ", Main.IsFixedTimeStep ? 1 : 0);

            if (Main.GlobalAudio.XACTEnabled)
            {
                // Only fetched when XACT is enabled, which is why UnloadContent checks pauseMusic
                // for null.
                pauseMusic = Main.GlobalAudio.MusicBank.GetCue("music_pause");
                pauseMusic.Play();
            }

            versionText = new TextBox(menuFont, "v1.10 PC", MenuScreen.GetSize(FontSize.Small));
            versionText.Position = new Vector2(240, 196);
            versionText.SetOutline(1f, OutlineColor);

            BuildMenu();

            // Stat rows start here and each one is pushed 22 pixels lower by AddStatsText; the
            // title sits 10 left and 30 above the first row.
            Vector2 statsPosition = new Vector2(560f, 350);
            statsTitle = new TextBox(menuFont, Power.Strung.Get("pause_stats"), MenuScreen.GetSize(FontSize.Medium), 500f, Power.TextBoxAlign.Left);
            statsTitle.Position = statsPosition - new Vector2(10, 30);
            statsTitle.SetOutline(1f, OutlineColor);

            // TimeSpan's default string is hh:mm:ss below one day, and it gains a leading day
            // count above that.
            AddStatsText(menuFont, Power.Strung.Get(StatsData.GetName("s_time")) + " (HH:MM:SS):", System.TimeSpan.FromSeconds(StatsData.GetInteger("s_time")).ToString(), statsPosition);
            AddStatsText(menuFont, Power.Strung.Get(StatsData.GetName("s_travelDistance")) + ":", StatsData.GetInteger("s_travelDistance").ToString(), statsPosition);
            AddStatsText(menuFont, Power.Strung.Get(StatsData.GetName("s_asteroidsDestroyed")) + ":", StatsData.GetInteger("s_asteroidsDestroyed").ToString(), statsPosition);
            AddStatsText(menuFont, Power.Strung.Get(StatsData.GetName("s_planetsDestroyed")) + ":", StatsData.GetInteger("s_planetsDestroyed").ToString(), statsPosition);
            AddStatsText(menuFont, Power.Strung.Get(StatsData.GetName("s_starsDestroyed")) + ":", StatsData.GetInteger("s_starsDestroyed").ToString(), statsPosition);
            AddStatsText(menuFont, Power.Strung.Get(StatsData.GetName("s_shipsDestroyedByYourLife")) + ":", StatsData.GetInteger("s_shipsDestroyedByYourLife").ToString(), statsPosition);
            AddStatsText(menuFont, Power.Strung.Get(StatsData.GetName("s_mostAsteroidsAroundPlanet")) + ":", StatsData.GetInteger("s_mostAsteroidsAroundPlanet").ToString(), statsPosition);
            AddStatsText(menuFont, Power.Strung.Get(StatsData.GetName("s_largestMultiStarSystem")) + ":", StatsData.GetInteger("s_largestMultiStarSystem").ToString(), statsPosition);
            // Only the Minutes and Seconds parts reach the format string, so hours are dropped;
            // for example 3725 seconds is 1:02:05 and shows as 2 and 5.
            System.TimeSpan ts = System.TimeSpan.FromSeconds(StatsData.GetInteger("s_fastestSpeedCycle"));
            AddStatsText(menuFont, Power.Strung.Get(StatsData.GetName("s_fastestSpeedCycle")) + ":", String.Format(Power.Strung.Get("missions_timepopup_under"), ts.Minutes, ts.Seconds), statsPosition);

            // Credit entries are spaced 60 pixels apart, starting at this point.
            Vector2 creditsPosition = new Vector2(620f, 140f);
            AddCreditsText(menuFont, Power.Strung.Get("pause_credits1"), "Alex Rowan (Studio)", creditsPosition);
            AddCreditsText(menuFont, Power.Strung.Get("pause_credits2"), "Sam Porter (Coder)", creditsPosition);

            // Shown by DrawMenu only when GameStats reports a non-default God setting.
            physicsOn = new TextBox(menuFont, Power.Strung.Get("pause_godon"), MenuScreen.GetSize(FontSize.Small), 600f, Power.TextBoxAlign.Right);
            physicsOn.Position = new Vector2(560f, 270f);
            physicsOn.Color = MenuSelected;
            physicsOn.SetOutline(1f, OutlineColor);

            // Shown by DrawMenu only while the player is dark matter.
            darkOn = new TextBox(menuFont, Power.Strung.Get("pause_darkon"), MenuScreen.GetSize(FontSize.Small), 600f, Power.TextBoxAlign.Right);
            darkOn.Position = new Vector2(560f, 290f);
            darkOn.Color = MenuSelected;

            darkOn.SetOutline(1f, OutlineColor);
        }

        /// <summary>
        /// Rebuilds the item list from scratch, so it is safe to call again from Update; it also
        /// resets the highlight to the first item.
        /// </summary>
        private void BuildMenu()
        {
            menuItems.Clear();
            Solar2.Main.PlanetAchievementInit();
            // Recorded after PlanetAchievementInit so the value matches the one Update compares
            // against, since Update also calls PlanetAchievementInit before checking.
            isFullVersionOnMenuBuild = Solar2.Main.IsFullVersion;

            // Maps an item index to extra gap in pixels before that item; each key is the count of
            // items added so far, so the key 3 here puts a 12-pixel gap before the fourth item.
            Dictionary<int, float> spaceSize = new Dictionary<int, float>();

            // Create the menu entries.
            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, ReturnToGameSelected, menuFont, Power.Strung.Get("pause_return")));
            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, SystemSlotsSelected, menuFont, Power.Strung.Get("pause_savedsystems")));
            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, RespawnSelected, menuFont, Power.Strung.Get("pause_basicrespawn")));
            spaceSize.Add(menuItems.Count, 12f);

            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, MissionsSelected, menuFont, Power.Strung.Get("pause_missions")));
            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, ChallengesSelected, menuFont, Power.Strung.Get("pause_challenge")));
            spaceSize.Add(menuItems.Count, 12f);

            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, PhysicsSelected, menuFont, Power.Strung.Get("pause_physics")));
            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, ObjectivesSelected, menuFont, Power.Strung.Get("pause_objectives")));

            if (!Solar2.Main.IsFullVersion)
            {
                // Only present when the game is not the full version; Special marks it out from
                // the other items.
                menuItems.Add(new StandardMenuItem(Main.GlobalAudio, FullVersionSelected, menuFont, Power.Strung.Get("pause_purchase")) { Special = true });
            }

            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, ControlsSelected, menuFont, Power.Strung.Get("pause_controls")));
            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, OptionsSelected, menuFont, Power.Strung.Get("pause_options")));
            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, ExitSelected, menuFont, Power.Strung.Get("pause_exit")));

            this.InitializeStandardMenu<StandardMenuItem>(new Vector2(120f, 250f), menuItems, spaceSize);
            highlightedItem = 0;
            // Without this initial highlight no item would appear selected until the first input.
            menuItems[highlightedItem].SetHighlighted(true);
        }

        /// <summary>
        /// Each call adds one row below the previous ones: the row's y offset is 22 times the rows
        /// already added, so the first row is at y 350 and the ninth at 350 + 176 = 526.
        /// </summary>
        private void AddStatsText(SpriteFont font, string title, string value, Vector2 statsPosition)
        {
            Color statsColor = new Color(255, 255, 102);
            // The title is left-aligned and the value right-aligned in boxes of the same 600 width
            // at the same position, putting both on one line at opposite edges.
            Vector2 position = statsPosition + new Vector2(0f, (float)(22 * statsTextBoxes.Count));
            TextBox titleBox = new TextBox(font, title, MenuScreen.GetSize(FontSize.Medium), 600f, Power.TextBoxAlign.Left);
            titleBox.Position = position;
            titleBox.Color = statsColor;
            TextBox valueBox = new TextBox(font, value, MenuScreen.GetSize(FontSize.Medium), 600f, Power.TextBoxAlign.Right);
            valueBox.Position = position;
            valueBox.Color = Color.White;

            titleBox.SetOutline(1f, OutlineColor);
            valueBox.SetOutline(1f, OutlineColor);

            statsTextBoxes.Add(titleBox);
            statsValueTextBoxes.Add(valueBox);
        }

        /// <summary>
        /// Each entry is a title with its name indented 30 right and 25 down; entries stack 60
        /// pixels apart.
        /// </summary>
        private void AddCreditsText(SpriteFont font, string title, string name, Vector2 creditsPosition)
        {
            Color creditsColor = new Color(255, 255, 102);
            Vector2 position = creditsPosition + new Vector2(0f, (float)(60 * creditsTextBoxes.Count));
            TextBox titleBox = new TextBox(font, title, MenuScreen.GetSize(FontSize.Medium), 500f, Power.TextBoxAlign.Left);
            titleBox.Position = position;
            titleBox.Color = creditsColor;
            TextBox nameBox = new TextBox(font, name, MenuScreen.GetSize(FontSize.Medium), 500f, Power.TextBoxAlign.Left);
            nameBox.Position = position + new Vector2(30f, 25f);
            nameBox.Color = Color.White;

            titleBox.SetOutline(1f, OutlineColor);
            nameBox.SetOutline(1f, OutlineColor);

            creditsTextBoxes.Add(titleBox);
            creditsNameTextBoxes.Add(nameBox);
        }

        public override void UnloadContent()
        {
            if (pauseMusic != null)
            {
                // AsAuthored lets the cue end as its audio content defines instead of cutting it
                // off.
                pauseMusic.Stop(AudioStopOptions.AsAuthored);
                pauseMusic = null;
            }
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // Look up inputs for the active player profile.
            if (ControllingPlayer != null)
            {
                // Read from the keyboard state slot of the controlling player; with no controlling
                // player the flags keep their last values. They are sampled before selection is
                // handled below, so a selection in this same pass sees the keys as currently held.
                hackWasGOn = input.CurrentKeyboardStates[(int)ControllingPlayer.Value].IsKeyDown(Keys.G);
                hackWasAOn = input.CurrentKeyboardStates[(int)ControllingPlayer.Value].IsKeyDown(Keys.A);
            }

            // Only one action is handled per call, checked in the order down, up, select, cancel.
            if (input.IsMenuDown(ControllingPlayer))
            {
                // Move to the next menu entry?
                int newHighlightedItem = highlightedItem + 1;
                // Moving down from the last item wraps to the first: with 10 items, index 9 goes
                // to 0.
                if (newHighlightedItem >= menuItems.Count)
                {
                    newHighlightedItem = 0;
                }

                UpdateHighlightedItem(newHighlightedItem);
            }
            else if (input.IsMenuUp(ControllingPlayer))
            {
                // Move to the previous menu entry?
                int newHighlightedItem = highlightedItem - 1;
                // Moving up from the first item wraps to the last: index 0 becomes Count - 1.
                if (newHighlightedItem < 0)
                {
                    newHighlightedItem = menuItems.Count - 1;
                }

                UpdateHighlightedItem(newHighlightedItem);
            }
            else if (input.IsMenuSelect(ControllingPlayer, out PlayerIndex playerIndex))
            {
                menuItems[highlightedItem].Selected();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Cancel closes the menu directly, with the same effect as choosing the return
                // item.
                BackToGame();
            }
        }

        public override void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            base.MouseInput(mousePosition, mouseClicked);

            // Hovering over an item moves the highlight to it, and every item is given the click,
            // which lets it decide whether the click falls on it.
            for (int i = 0; i < menuItems.Count; i++)
            {
                if (menuItems[i].MouseOver(mousePosition))
                {
                    UpdateHighlightedItem(i);
                }
                menuItems[i].MouseClicked(mousePosition, mouseClicked);
            }
        }

        private void UpdateHighlightedItem(int newHighlightedItem)
        {
            // Skipping the same index avoids clearing the highlight and setting it again on the
            // same item.
            if (newHighlightedItem == highlightedItem)
            {
                return;
            }

            menuItems[highlightedItem].SetHighlighted(false);
            highlightedItem = newHighlightedItem;
            menuItems[highlightedItem].SetHighlighted(true);
        }

        private void ReturnToGameSelected()
        {
            BackToGame();
        }

        private void MissionsSelected()
        {
            Main.AddScreen(new MissionsScreen(epsilon), ControllingPlayer);
        }

        private void ChallengesSelected()
        {
            Main.AddScreen(new ChallengesAllScreen(epsilon, this), ControllingPlayer);
        }

        private void ObjectivesSelected()
        {
            Main.AddScreen(new ObjectivesScreen(), ControllingPlayer);
        }

        private void RespawnSelected()
        {
            // Respawning is refused during the endgame and a message box is shown instead.
            if (epsilon.world.God.isEndgame)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Power.Strung.Get("pause_cannotrespawn"), null, Power.Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
                return;
            }

            // The extra flag is true only if A was held at the last input pass and the game is the
            // full version.
            Main.AddScreen(new RespawnScreen(epsilon, this, (hackWasAOn && Solar2.Main.IsFullVersion)), ControllingPlayer);
        }

        private void SystemSlotsSelected()
        {
            // Saved systems need the full version; otherwise a message box is shown. In the full
            // version they are also blocked during the endgame, with the same message used for
            // respawn.
            if (!Solar2.Main.IsFullVersion)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Power.Strung.Get("menu_notdemo"), null, Power.Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
                return;
            }
            else
            {
                if (epsilon.world.God.isEndgame)
                {
                    MessageBoxScreen messageBox = new MessageBoxScreen(Power.Strung.Get("pause_cannotrespawn"), null, Power.Strung.Get("menu_back"));
                    Main.AddScreen(messageBox, ControllingPlayer);
                    return;
                }
                else
                    Main.AddScreen(new SystemSlotScreen(epsilon, this), ControllingPlayer);
            }
        }

        private void FullVersionSelected()
        {
            PowerMain.OpenLink("http://www.game-studio.example/buy");
        }

        private void PhysicsSelected()
        {
            if (!Solar2.Main.IsFullVersion)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Power.Strung.Get("menu_notdemo"), null, Power.Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
                return;
            }
            else
            {
                // Physics cannot be changed while a challenge mission is active.
                if (epsilon.world.God.Missions.HasActiveMission && epsilon.world.God.Missions.IsChallengeMission)
                {
                    MessageBoxScreen messageBox = new MessageBoxScreen(Power.Strung.Get("challenges_triedtosetphysicspopup"), null, Power.Strung.Get("menu_back"));
                    Main.AddScreen(messageBox, ControllingPlayer);
                    return;
                }
                else
                    Main.AddScreen(new PhysicsOptionsScreen(epsilon, this, (hackWasGOn && Solar2.Main.IsFullVersion)), ControllingPlayer);
            }
        }

        private void ControlsSelected()
        {
            Main.AddScreen(new ControlsScreen(), ControllingPlayer);
        }

        private void OptionsSelected()
        {
            // Both flags require the full version. The first is true if god mode was unlocked
            // normally or with cheats, or if G is held. The second leaves out the with-cheats
            // unlock.
            Main.AddScreen(new GameSettingsScreen(epsilon, this, ((Solar2.Main.CurrentSaveGame.godModeUnlockedWithCheats || Solar2.Main.CurrentSaveGame.godModeUnlocked || hackWasGOn) && Solar2.Main.IsFullVersion), ((Solar2.Main.CurrentSaveGame.godModeUnlocked || hackWasGOn) && Solar2.Main.IsFullVersion)), ControllingPlayer);
        }

        private void ExitSelected()
        {
            // Achievement state is refreshed before the confirmation box appears.
            Solar2.Main.PlanetAchievementInit();

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(Power.Strung.Get("pause_areyousure"), Power.Strung.Get("pause_saveandexit"), Power.Strung.Get("menu_back"));
            // Only accepting the box saves and exits; the back choice just closes the box and
            // leaves the menu open.
            confirmExitMessageBox.Accepted += delegate(object s, PlayerIndexEventArgs e)
            {
                epsilon.SaveGame(true);
                Main.Exit();
            };
            Main.AddScreen(confirmExitMessageBox, ControllingPlayer);
        }

        /// <summary>
        /// Opens the challenges screen like the menu item does, but returns the new screen so the
        /// caller can keep working with it.
        /// </summary>
        public ChallengesAllScreen ChallengesSelectedForChallenge()
        {
            ChallengesAllScreen challengesScreen = new ChallengesAllScreen(epsilon, this);
            Main.AddScreen(challengesScreen, ControllingPlayer);
            return challengesScreen;
        }

        public void BackToGame()
        {
            // Restores the time step saved in LoadContent before the screen exits, so the game
            // resumes with its earlier setting.
            Main.IsFixedTimeStep = wasFixedTimeStep;
            PowerMain.SetDebugValue("IsFixedTimeStep: ", Main.IsFixedTimeStep ? 1 : 0);
            Main.GlobalAudio.PlayBasicCue("menu_back");
            ExitScreen();
            epsilon.EndPause();

            // Forces a garbage collection while leaving the menu, after the screen has exited.
            GC.Collect();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Skip updating the menu while another screen has focus or covers it.
            if (otherScreenHasFocus || coveredByOtherScreen)
            {
                return;
            }

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = 0; i < menuItems.Count; i++)
            {
                menuItems[i].Update(dt);
            }

            Solar2.Main.PlanetAchievementInit();
            // If the full-version state has changed since the last build, for example after a
            // purchase, the menu is rebuilt; the purchase entry disappears and the highlight goes
            // back to the first item.
            if (isFullVersionOnMenuBuild != Solar2.Main.IsFullVersion)
                BuildMenu();
        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            // Everything is drawn in one batch, using the menu transform that Main provides for
            // this screen.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetMenuMatrix(this));
            // The title sprite is drawn at 0.36 scale and faded by localAlpha.
            spriteBatch.Draw(menuSheet.Texture, new Vector2(90, 132), menuSheet.GetAnimRect((int)MenuSheet.solar_title), Color.White * localAlpha, 0.0f, Vector2.Zero, .36f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1.0f);

            for (int i = 0; i < creditsTextBoxes.Count; i++)
            {
                creditsTextBoxes[i].Draw(spriteBatch, localAlpha);
                creditsNameTextBoxes[i].Draw(spriteBatch, localAlpha);
            }

            statsTitle.Draw(spriteBatch, localAlpha);
            for (int i = 0; i < statsTextBoxes.Count; i++)
            {
                statsTextBoxes[i].Draw(spriteBatch, localAlpha);
                statsValueTextBoxes[i].Draw(spriteBatch, localAlpha);
            }

            // Menu items fade with TransitionAlpha scaled to 0..1, while the other text uses
            // localAlpha.
            for (int i = 0; i < menuItems.Count; ++i)
            {
                menuItems[i].Draw(spriteBatch, menuSheet, TransitionAlpha / 255f);
            }
            versionText.Draw(spriteBatch, localAlpha);

            // These labels are checked on every draw, so they follow the current state rather than
            // the state at load time.
            if (epsilon.world.Player.isDarkMatter())
                darkOn.Draw(spriteBatch, localAlpha);

            if (!GameStats.IsDefaultGod())
                physicsOn.Draw(spriteBatch, localAlpha);
            spriteBatch.End();
        }
    }
}
