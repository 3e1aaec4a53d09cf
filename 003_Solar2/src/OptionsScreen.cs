/*
 * Base class for option menus. It keeps a list of menu items with one highlighted entry and can
 * open a mini menu beside an OptionsMenuItem that lists that item's Selections. Subclasses add to
 * options and then call InitMenu, which lays out the items and highlights the first. HandleInput
 * sends keyboard and pad input to sliders (left/right), navigation and select/cancel, targeting
 * the mini menu instead of the main list while it is open. MouseInput does the same for hover and
 * clicks. miniMenu and miniMenuParent are set together in CreateMiniMenu and cleared together in
 * DestroyMiniMenu. A non-null miniMenu means navigation acts on the mini menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public abstract class OptionsScreen : MenuScreen
    {
        protected Epsilon epsilon;
        /// <summary>
        /// Index into options. It changes only through InitMenu and UpdateHighlightedItem, which
        /// keep exactly one item highlighted.
        /// </summary>
        protected int highlightedItem = 0;

        /// <summary>
        /// Item whose Selections are shown in the open mini menu. It is null when no mini menu is
        /// open.
        /// </summary>
        OptionsMenuItem miniMenuParent;
        List<MenuItem> miniMenu;
        int highlightedMiniItem = 0;

        protected List<MenuItem> options = new List<MenuItem>(10);
        /// <summary>
        /// The mini menu is laid out 740 pixels to the right of its parent item.
        /// </summary>
        Vector2 miniMenuBuffer = new Vector2(740, 0);
        /// <summary>
        /// Wrap width passed to AddDescription for the highlighted item's description.
        /// </summary>
        protected int DescriptionWidth = 700;

        public OptionsScreen(Epsilon epsilon)
        {
            this.epsilon = epsilon;
        }

        protected void InitMenu()
        {
            InitMenu(menuPosition);
        }

        /// <summary>
        /// Options must be non-empty before this call, because index 0 is highlighted straight away
        /// and its description is shown.
        /// </summary>
        protected void InitMenu(Vector2 localMenuPosition)
        {
            InitializeOptionsMenu(localMenuPosition, options);

            highlightedItem = 0;
            options[highlightedItem].SetHighlighted(true);
            AddDescription(options[highlightedItem].Description, DescriptionWidth);
        }

        protected void CreateMiniMenuWithCurrent()
        {
            CreateMiniMenu(options[highlightedItem] as OptionsMenuItem);
        }

        /// <summary>
        /// Opening a mini menu for the item that already owns the open one closes it instead, so
        /// selecting the same item twice toggles it. Throws for slider items, which have no
        /// Selections.
        /// </summary>
        void CreateMiniMenu(OptionsMenuItem miniMenuParent)
        {
            if (miniMenuParent.Selections == null)
            {
                throw new Exception("Cannot create mini-menu with slider menu option");
            }

            // If clicking on the parent of the existing minimenu, just close the minimenu.
            if (miniMenu != null && this.miniMenuParent == miniMenuParent)
            {
                DestroyMiniMenu();
                return;
            }

            miniMenu = new List<MenuItem>(10);
            this.miniMenuParent = miniMenuParent;

            Vector2 menuPos = miniMenuParent.Position + miniMenuBuffer;
            // Every entry shares the MiniMenuItemSelected callback, which reads the highlight
            // index rather than which entry fired.
            for (int i = 0; i < miniMenuParent.Selections.Length; i++)
            {
                miniMenu.Add(new OptionsMiniMenuItem(Main.GlobalAudio, MiniMenuItemSelected, menuFont, miniMenuParent.Selections[i]));
            }

            // Wrapping won't work with position
            InitializeStandardMenu(menuPos, miniMenu, null);

            // Highlights the parent's current choice, so CurrentSelected must be a valid index
            // into Selections.
            highlightedMiniItem = miniMenuParent.CurrentSelected;
            miniMenu[highlightedMiniItem].SetHighlighted(true);
            miniMenuParent.SetSelected(true);
        }

        /// <summary>
        /// Applies the highlighted mini-menu entry. The subclass callback runs before the parent
        /// records the selection. DestroyMiniMenu comes last because it nulls miniMenuParent.
        /// </summary>
        void MiniMenuItemSelected()
        {
            int selection = highlightedMiniItem;

            // Callback - allows options menu to deal with it
            if (miniMenuParent.SelectionCallback != null)
            {
                miniMenuParent.SelectionCallback(selection);
            }
            miniMenuParent.SetSelectedSelection(selection);

            DestroyMiniMenu();
        }

        /// <summary>
        /// The parent's selected flag is cleared while the reference is still available.
        /// </summary>
        void DestroyMiniMenu()
        {
            miniMenuParent.SetSelected(false);
            miniMenu = null;
            miniMenuParent = null;
        }

        /// <summary>
        /// Every OptionsMenuItem gets mouse slider input each frame, whichever item is highlighted.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            for (int i = 0; i < options.Count; i++)
            {
                // Slider mouse handling.
                if (options[i] is OptionsMenuItem)
                {
                    (options[i] as OptionsMenuItem).SliderMouseInput(mousePosition, input.IsLeftMouseClick(), input.CurrentMouseState.LeftButton == ButtonState.Pressed);
                }
            }

            // A single left/right press steps only the highlighted slider, and only while no mini
            // menu is open.
            if (input.IsMenuLeft(ControllingPlayer))
            {
                if (miniMenu == null && options[highlightedItem] is OptionsMenuItem)
                {
                    (options[highlightedItem] as OptionsMenuItem).InputStepLeft();
                }
            }
            else if (input.IsMenuRight(ControllingPlayer))
            {
                if (miniMenu == null && options[highlightedItem] is OptionsMenuItem)
                {
                    (options[highlightedItem] as OptionsMenuItem).InputStepRight();
                }
            }

            // While left/right is held, the held step is applied and the method returns early, so
            // up/down, select and cancel are ignored that frame. With no direction held, every
            // slider's step state is reset.
            if (input.IsMenuLeftDown(ControllingPlayer))
            {
                if (miniMenu == null && options[highlightedItem] is OptionsMenuItem)
                {
                    (options[highlightedItem] as OptionsMenuItem).InputStepLeftDown();
                }
                return;
            }
            else if (input.IsMenuRightDown(ControllingPlayer))
            {
                if (miniMenu == null && options[highlightedItem] is OptionsMenuItem)
                {
                    (options[highlightedItem] as OptionsMenuItem).InputStepRightDown();
                }
                return;
            }
            else
            {
                for (int i = 0; i < options.Count; i++)
                {
                    if (options[i] is OptionsMenuItem)
                    {
                        (options[i] as OptionsMenuItem).NoStepInput();
                    }
                }
            }

            PlayerIndex playerIndex;

            // Down wraps from the last entry to 0. With 9 options, index 8 goes to 0. Up from 0
            // goes to Count − 1.
            if (input.IsMenuDown(ControllingPlayer))
            {
                if (miniMenu == null)
                {
                    int newHighlighted = highlightedItem;
                    newHighlighted++;
                    if (newHighlighted >= options.Count)
                    {
                        newHighlighted = 0;
                    }
                    UpdateHighlightedItem(newHighlighted);
                }
                else
                {
                    int newHighlighted = highlightedMiniItem;
                    newHighlighted++;
                    if (newHighlighted >= miniMenu.Count)
                    {
                        newHighlighted = 0;
                    }
                    UpdateHighlightedMiniItem(newHighlighted);
                }
            }
            else if (input.IsMenuUp(ControllingPlayer))
            {
                if (miniMenu == null)
                {
                    int newHighlighted = highlightedItem;
                    newHighlighted--;
                    if (newHighlighted < 0)
                    {
                        newHighlighted = options.Count - 1;
                    }
                    UpdateHighlightedItem(newHighlighted);
                }
                else
                {
                    int newHighlighted = highlightedMiniItem;
                    newHighlighted--;
                    if (newHighlighted < 0)
                    {
                        newHighlighted = miniMenu.Count - 1;
                    }
                    UpdateHighlightedMiniItem(newHighlighted);
                }
            }
            else if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Select fires the highlighted main item or, if a mini menu is open, the
                // highlighted mini entry.
                if (miniMenu == null)
                {
                    options[highlightedItem].Selected();
                }
                else
                {
                    miniMenu[highlightedMiniItem].Selected();
                }
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Cancel first closes an open mini menu. Otherwise it triggers the back item if
                // one exists, or plays the back sound and exits.
                if (miniMenu == null)
                {
                    if (backItem != null)
                    {
                        backItem.Selected();
                    }
                    else
                    {
                        Main.GlobalAudio.PlayBasicCue("menu_back");
                        ExitScreen();
                    }
                }
                else
                {
                    Main.GlobalAudio.PlayBasicCue("menu_back");
                    DestroyMiniMenu();
                }
            }
        }

        /// <summary>
        /// Hovering a main item highlights it. A click on any other main item while a mini menu is
        /// open closes that mini menu.
        /// </summary>
        public override void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            base.MouseInput(mousePosition, mouseClicked);

            for (int i = 0; i < options.Count; i++)
            {
                if (options[i].MouseOver(mousePosition))
                {
                    UpdateHighlightedItem(i);
                }

                if (miniMenuParent != null)
                {
                    if (options[i] != miniMenuParent && options[i].MouseOver(mousePosition))
                    {
                        if (mouseClicked)
                        {
                            DestroyMiniMenu();
                        }
                    }
                }
                // Each item receives the click whether or not it was hovered.
                options[i].MouseClicked(mousePosition, mouseClicked);
            }

                // Clicking a mini entry can select it, and selecting destroys the mini menu and
                // nulls miniMenu. The loop therefore stops as soon as miniMenu becomes null.
                if (miniMenu != null)
                {
                    for (int i = 0; i < miniMenu.Count; i++)
                    {
                        if (miniMenu[i].MouseOver(mousePosition))
                        {
                            UpdateHighlightedMiniItem(i);
                        }

                        miniMenu[i].MouseClicked(mousePosition, mouseClicked);
                        if (miniMenu == null)
                        {
                            break;
                        }
                    }
                }
            }

        /// <summary>
        /// Returns early when the index is unchanged, so a mouse resting on an item does not re-add
        /// its description every frame.
        /// </summary>
        void UpdateHighlightedItem(int newHighlightedItem)
        {
            if (newHighlightedItem == highlightedItem)
            {
                return;
            }

            options[highlightedItem].SetHighlighted(false);
            highlightedItem = newHighlightedItem;
            options[highlightedItem].SetHighlighted(true);
            AddDescription(options[highlightedItem].Description, DescriptionWidth);
        }

        void UpdateHighlightedMiniItem(int newMiniHighlightedItem)
        {
            if (newMiniHighlightedItem == highlightedMiniItem)
            {
                return;
            }

            miniMenu[highlightedMiniItem].SetHighlighted(false);
            highlightedMiniItem = newMiniHighlightedItem;
            miniMenu[highlightedMiniItem].SetHighlighted(true);
        }

       /// <summary>
       /// Advances every item's animation with elapsed seconds, including the mini menu while it is
       /// open.
       /// </summary>
       public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Update each nested MenuItem
            for (int i = 0; i < options.Count; i++)
            {
                options[i].Update(elapsedTime);
            }

            if (miniMenu != null)
            {
                for (int i = 0; i < miniMenu.Count; i++)
                {
                    miniMenu[i].Update(elapsedTime);
                }
            }
        }


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            // One batch is drawn with the screen's menu matrix. The mini menu is drawn after the
            // main list, so it appears on top.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetMenuMatrix(this));

            for (int i = 0; i < options.Count; i++)
            {
                options[i].Draw(spriteBatch, menuSheet, localAlpha);
            }

            if (miniMenu != null)
            {
                for (int i = 0; i < miniMenu.Count; i++)
                {
                    miniMenu[i].Draw(spriteBatch, menuSheet, localAlpha);
                }
            }

            spriteBatch.End();
        }
    }
}
