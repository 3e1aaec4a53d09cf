/*
 * Lists the save game's system slots, previews the highlighted slot's saved body in a small
 * preview world, and lets the player respawn into a slot or save the controlled body into it.
 * Choosing a slot, by keyboard select or a click, marks it selected and opens a two-item mini
 * menu. While that menu is active it takes all keyboard input, and the preview stays on the
 * selected slot. Saving writes Player.Control into Main.CurrentSaveGame.systemSlots, asking for
 * confirmation before replacing a filled slot, then refreshes the labels and preview; loading
 * respawns the player from the slot and resumes play through the pause screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
    class SystemSlotScreen : MenuScreen
    {
        /// <summary>
        /// One item per entry of systemSlots, so index i here is slot i.
        /// </summary>
        List<StandardMenuItem> menuItems = new List<StandardMenuItem>(10);
        /// <summary>
        /// The slot under the cursor; selectedItem is the slot whose mini menu is open, or -1 when
        /// none is.
        /// </summary>
        int highlightedItem;
        int selectedItem = -1;

        /// <summary>
        /// Slot currently loaded into the preview; -1 forces the next DisplayedBodyAsHighlighted
        /// call to reload.
        /// </summary>
        int latestDisplayed;
        /// <summary>
        /// Holds the slot index for ActualSave, which a confirmation box may call later, after
        /// MiniMenuDestroyed may have reset selectedItem to -1.
        /// </summary>
        int tempSelected;

        Epsilon epsilon;
        PauseMenuScreen pauseScreen;

        StandardMiniMenu miniMenu;

        MicroWorld microWorld;
        /// <summary>
        /// Recomputed for each previewed system; centerPos is divided by it so the scaled body
        /// lands on centerPos.
        /// </summary>
        float microZoom = 0.6f;
        Vector2 centerPos = new Vector2(640f, 360f);

        public SystemSlotScreen(Epsilon epsilon, PauseMenuScreen pauseScreen)
        {
            this.epsilon = epsilon;
            this.pauseScreen = pauseScreen;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // MiniMenuDestroyed is handed to the mini menu here and clears selectedItem when
            // called.
            miniMenu = new StandardMiniMenu(Main.GlobalAudio, true, null, MiniMenuDestroyed);

            AddBackItem(BackSelected);
            AddHeader(Strung.Get("slots_title"));
            AddDescription(Strung.Get("slots_description"));
            description.WrapText();

            microWorld = new MicroWorld(Main.Content, Main.GraphicsDevice);

            for (int i = 0; i < Main.CurrentSaveGame.systemSlots.Length; i++)
                menuItems.Add(new StandardMenuItem(Main.GlobalAudio, SlotSelected, menuFont, "wut"));

            InitializeStandardMenu<StandardMenuItem>(menuPosition, menuItems);

            highlightedItem = 0;
            menuItems[highlightedItem].SetHighlighted(true);

            // highlightedItem and latestDisplayed would both be 0 here, so resetting to -1 is what
            // makes the first call load slot 0.
            latestDisplayed = -1;
            DisplayedBodyAsHighlighted();

            UpdateSlotNames();
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // While the mini menu is open it gets the input instead, so up and down cannot move
            // the slot highlight.
            if (miniMenu.MenuActive)
            {
                miniMenu.HandleInput(input, ControllingPlayer);
                return;
            }

            PlayerIndex other;
            // Up and down wrap: down on the last slot goes to slot 0, and up on slot 0 goes to the
            // last.
            if (input.IsMenuDown(ControllingPlayer))
            {
                int i = highlightedItem; i++;
                if (i >= menuItems.Count)
                    i = 0;
                UpdateHighlightedItem(i);
            }
            else if (input.IsMenuUp(ControllingPlayer))
            {
                int i = highlightedItem; i--;
                if (i < 0)
                    i = menuItems.Count - 1;
                UpdateHighlightedItem(i);
            }
            else if (input.IsMenuSelect(ControllingPlayer, out other))
            {
                // Select opens the mini menu even for an empty slot; LoadSelected checks for
                // emptiness later.
                Main.GlobalAudio.PlayBasicCue("menu_select");
                SlotSelected();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out other))
            {
                Main.GlobalAudio.PlayBasicCue("menu_back");
                ExitScreen();
            }
        }

        public override void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            base.MouseInput(mousePosition, mouseClicked);

            // Slot items receive mouse input even while the mini menu is open; each was created
            // with SlotSelected as its action.
            for (int i = 0; i < menuItems.Count; i++)
            {
                if (menuItems[i].MouseOver(mousePosition))
                    UpdateHighlightedItem(i);
                menuItems[i].MouseClicked(mousePosition, mouseClicked);
            }

            if (miniMenu.MenuActive)
                miniMenu.MouseInput(mousePosition, mouseClicked);

        }

        void BackSelected()
        {
            ExitScreen();
        }

        void SlotSelected()
        {
            // Any open mini menu is destroyed before the new selection is stored, so a reset of
            // selectedItem by MiniMenuDestroyed cannot undo it.
            if (miniMenu.MenuActive)
                miniMenu.DestroyMiniMenu();

            selectedItem = highlightedItem;
            menuItems[selectedItem].SetSelected(true);
            // Makes sure the preview shows this slot before UpdateHighlightedItem stops following
            // the highlight.
            DisplayedBodyAsHighlighted();

            // Now, create the mini menu
            List<MenuItem> menuItem = new List<MenuItem>();
            menuItem.Add(new StandardMenuItem(Main.GlobalAudio, LoadSelected, menuFont, Strung.Get("slots_respawn"), null, FontSize.Medium));
            menuItem.Add(new StandardMenuItem(Main.GlobalAudio, SaveSelected, menuFont, Strung.Get("slots_savecurrent"), null, FontSize.Medium));

            miniMenu.CreateMiniMenu(menuItem, 0);
            // x = 1280 - menuPosition.X - 300, for example 880 when menuPosition.X is 100, with y
            // taken from the selected slot's row.
            miniMenu.InitMediumMiniMenu(new Vector2(1280 - menuPosition.X - 300, menuItems[selectedItem].Position.Y));
        }

        void SaveSelected()
        {
            // The mission flag is set before any check, so even a refused save marks it.
            MissionData.SetCompleted("m_introSaved", true, false);

            // A null Control means there is no body to save, so the slot is left untouched.
            if (epsilon.world.Player.Control == null)
            {
                // FOOL! You are not in a system right now!
                //  you have no system to save!
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("slots_nosystemtosave"),
                    null, Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
                return;
            }
            // Saving is refused while a challenge mission is active.
            if (epsilon.world.God.Missions.HasActiveMission &&
                epsilon.world.God.Missions.IsChallengeMission)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("slots_challenge"), null, 
                    Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
                return;
            }
            // A filled slot needs confirmation; ActualSave runs only if the box raises Accepted.
            if (Main.CurrentSaveGame.systemSlots[selectedItem] != null)
            {
                tempSelected = selectedItem;
                // Confirm the override
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("slots_override"),
                    Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
                messageBox.Accepted += ActualSave;
                Main.AddScreen(messageBox, ControllingPlayer);
                return;
            }
            tempSelected = selectedItem;
            // ActualSave ignores its arguments, so an empty slot is written at once with nulls.
            ActualSave(null, null);        
        }

        void ActualSave(object s, PlayerIndexEventArgs pIndex)
        {
            Main.CurrentSaveGame.systemSlots[tempSelected] =
                epsilon.world.SavedBodies.SaveBodyForSaveGame(epsilon.world.Player.Control);
            UpdateSlotNames();
            // The highlighted slot hasn't changed, so without this reset the preview would keep
            // the slot's old content.
            latestDisplayed = -1;
            // After this, epsilon.SaveGame is called only in the full version; otherwise the
            // change stays only in Main.CurrentSaveGame.
            DisplayedBodyAsHighlighted();

            // Now we need to re-save. 
            if (Solar2.Main.IsFullVersion)
                epsilon.SaveGame(false);
        }

        void LoadSelected()
        {
            // An empty slot shows a message and leaves both menus open.
            if (Main.CurrentSaveGame.systemSlots[selectedItem] == null)
            {
                // Nothing in this slot
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("slots_loadempty"), null, 
                    Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
                return;
            }

            // The slot entry is not cleared here, so the same slot can be loaded again.
            epsilon.world.Player.ManualRespawnPlayer(Main.CurrentSaveGame.systemSlots[selectedItem]);

            // GO BACK!
            ExitScreen();
            pauseScreen.BackToGame();
        }

        void MiniMenuDestroyed()
        {
            // Only removes the selected mark; the highlight stays where it was.
            if (selectedItem != -1)
                menuItems[selectedItem].SetSelected(false);
            selectedItem = -1;
        }

        void UpdateHighlightedItem(int newHighlightedItem)
        {
            if (newHighlightedItem == highlightedItem)
                return;

            menuItems[highlightedItem].SetHighlighted(false);
            highlightedItem = newHighlightedItem;
            menuItems[highlightedItem].SetHighlighted(true);

            // While a slot is selected the preview stays on it, so moving the highlight under an
            // open mini menu changes nothing shown.
            if (selectedItem == -1)
                DisplayedBodyAsHighlighted();
        }

        void DisplayedBodyAsHighlighted()
        {
            if (latestDisplayed == highlightedItem)
                return;

            latestDisplayed = highlightedItem;
            // An empty slot clears the preview instead.
            if (Main.CurrentSaveGame.systemSlots[highlightedItem] != null)
            {
                microWorld.LoadInSaved(Main.CurrentSaveGame.systemSlots[highlightedItem], centerPos / microZoom);
                if (microWorld.displayedBody != null)
                {
                    // ArrangeOrbitTree must run first because the zoom below is computed from the
                    // treeRadius it reports.
                    microWorld.Orbits.ArrangeOrbitTree(microWorld.displayedBody, out float treeRadius);

                    const float upper = 0.767485f;
                    const float lower = -0.0004486f;
                    // Larger systems zoom out linearly: treeRadius 0 gives 0.767, 500 gives
                    // 0.767485 - 0.2243 = 0.543, and 1500 gives 0.095. The clamp raises that last
                    // value to 0.1 and caps any value at 0.8.
                    microZoom = lower * treeRadius + (upper);
                    // The body was placed using the previous zoom, so after clamping it is moved
                    // again to centerPos divided by the new value.
                    microZoom = MathHelper.Clamp(microZoom, 0.1f, 0.8f);

                    // Recalculate the position?
                    microWorld.DisplayedBodyPosition(centerPos / microZoom);
                }
            }
            else
                microWorld.ClearDisplayed();
        }

        void UpdateSlotNames()
        {
            for (int i = 0; i < Main.CurrentSaveGame.systemSlots.Length; i++)
            {
                // Null means empty; a filled slot is labelled by its body type plus a count of its
                // companions.
                if (Main.CurrentSaveGame.systemSlots[i] == null)
                    menuItems[i].TextBox.Text = Strung.Get("slots_empty");
                else
                {
                    SavedBody savedBody = Main.CurrentSaveGame.systemSlots[i];

                    // Types without a case here keep whatever text the item had before.
                    switch (savedBody.type)
                    {
                        case BodyType.Asteroid:
                        case BodyType.BlackHole:
                            // Asteroids and black holes show only their mass-based title.
                            menuItems[i].TextBox.Text = LeftInterface.GetTitleOnMass(savedBody.mass, savedBody.type);
                            break;
                        case BodyType.Planet:
                            // Every moon of a planet is counted under the asteroid word, singular
                            // for exactly one and plural otherwise.
                            int n = savedBody.moons.Count;
                            if (n == 0)
                                menuItems[i].TextBox.Text = string.Format("{0}", LeftInterface.GetTitleOnMass(savedBody.mass, savedBody.type));
                            else if (n == 1)
                                menuItems[i].TextBox.Text = string.Format("{0}, {1} {2}", LeftInterface.GetTitleOnMass(savedBody.mass, savedBody.type),
                                    n, Strung.Get("slots_asteroid"));
                            else
                                menuItems[i].TextBox.Text = string.Format("{0}, {1} {2}", LeftInterface.GetTitleOnMass(savedBody.mass, savedBody.type),
                                    n, Strung.Get("slots_asteroids"));
                            break;
                        case BodyType.Star:
                            // For a star, only moons of type Planet are counted; other moons are
                            // left out of the label.
                            int planets = 0;

                            for (int j = 0; j < savedBody.moons.Count; j++)
                            {
                                if (savedBody.moons[j].type == BodyType.Planet)
                                    planets++;
                            }

                            if (planets == 0)
                                menuItems[i].TextBox.Text = string.Format("{0}", LeftInterface.GetTitleOnMass(savedBody.mass, savedBody.type));
                            else if (planets == 1)
                                menuItems[i].TextBox.Text = string.Format("{0}, {1} {2}", LeftInterface.GetTitleOnMass(savedBody.mass, savedBody.type),
                                    planets, Strung.Get("slots_planet"));
                            else
                                menuItems[i].TextBox.Text = string.Format("{0}, {1} {2}", LeftInterface.GetTitleOnMass(savedBody.mass, savedBody.type),
                                    planets, Strung.Get("slots_planets"));
                            break;
                        case BodyType.MultiStar:
                            // p counts planets and s counts stars. Stars always use the plural
                            // word, so 2 stars and 1 planet give "2 {slots_stars}, 1
                            // {slots_planet}".
                            int p = 0;
                            int s = 0;
                            for (int j = 0; j < savedBody.moons.Count; j++)
                            {
                                if (savedBody.moons[j].type == BodyType.Planet)
                                    p++;
                                else if (savedBody.moons[j].type == BodyType.Star)
                                    s++;
                            }                            
                            if (p == 0)
                                menuItems[i].TextBox.Text = string.Format("{0} {1}", s, Strung.Get("slots_stars"));
                            else if (p == 1)
                                menuItems[i].TextBox.Text = string.Format("{0} {1}, {2} {3}", s, Strung.Get("slots_stars"), p, Strung.Get("slots_planet"));
                            else
                                menuItems[i].TextBox.Text = string.Format("{0} {1}, {2} {3}", s, Strung.Get("slots_stars"), p, Strung.Get("slots_planets"));
                            break;
                    }
                }
            }

            // Runs again whenever the texts change, as it did once in LoadContent.
            InitializeStandardMenu<StandardMenuItem>(menuPosition, menuItems);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            float time = (float)(gameTime.ElapsedGameTime.TotalSeconds);

            // The preview, slot items and mini menu all advance by the same elapsed seconds each
            // frame.
            microWorld.Update(time);

            for (int i = 0; i < menuItems.Count; i++)
                menuItems[i].Update(time);

            miniMenu.Update(time);
        }

        public override void DrawPreRenderTarget(SpriteBatch spriteBatch)
        {
            // Drawn from Vector2.Zero at the current zoom; with positions divided by microZoom,
            // this puts the body at centerPos.
            microWorld.DrawRenderTarget(spriteBatch, Vector2.Zero, microZoom, Main.GetMenuMatrix(this));
        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            Main.FadeBackBufferToBlack((int)(TransitionAlpha * 1.0f));

            //Draw here
            // First we draw the micro world
            microWorld.Draw(spriteBatch, localAlpha);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null,
                Main.GetMenuMatrix(this));

            for (int i = 0; i < menuItems.Count; i++)
                menuItems[i].Draw(spriteBatch, menuSheet, localAlpha);

            // Drawn last in the batch so it sits above the slot list.
            miniMenu.Draw(spriteBatch, menuSheet, localAlpha);

            spriteBatch.End();
        }
    }
}
