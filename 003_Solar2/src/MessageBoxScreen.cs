using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Solar2;
using Power;

namespace Solar2
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    internal class MessageBoxScreen : MenuScreen
    {
        #region Fields

        string messageTxt;
        string aTxt;
        string bTxt;
        TextBox messageBox;
        ControlMenuItem aTextBox;
        ControlMenuItem bTextBox;
        Vector2 messageBoxPosition = new Vector2 (190, 230);

        /// <summary>
        /// Event raised when the user selects ok/cancel on the MessageBox.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        #region Initialization

        public MessageBoxScreen(string message, string aText, string bText)
        {
            messageTxt = message;
            aTxt = aText;
            bTxt = bText;

            // Flag that there is no need for the game to transition
            // off when the message box exits.
            IsPopup = true;
        }


        /// <summary>
        /// Loads graphics content for this screen.
        /// </summary>
        public override void LoadContent()
        {
            // Must run first: menuFont and menuSheet are loaded by the base.
            base.LoadContent();
            string aMessage = "";
            string bMessage = "";
            if (Solar2.Main.XboxControls)
            {
                aMessage = Strung.Get("message_selectx");
                bMessage = Strung.Get("message_cancelx");
            }
            else
            {
                aMessage = Strung.Get("message_select");
                bMessage = Strung.Get("message_cancel");
            }

            messageBox = new TextBox (menuFont, messageTxt, GetSize(FontSize.Large), 900);
            messageBox.Position = messageBoxPosition;
            messageBox.WrapText();
            messageBox.SetOutline(1.0f, OutlineColor);

            if (!string.IsNullOrEmpty(aTxt))
            {

                aTextBox = new ControlMenuItem(new MenuItemSelected(ATxtClicked), menuFont, aTxt, aMessage);
                // The two buttons sit 35 px apart under the message, positioned relative to
                // messageBoxPosition.
                aTextBox.Position = messageBoxPosition + new Vector2(120, 130);
                aTextBox.ControlHitArea(7, 7, 2, 0);
                aTextBox.SetAudio(Main.GlobalAudio, "menu_rollover", "menu_select");
            }

            if (!string.IsNullOrEmpty(bTxt))
            {

                bTextBox = new ControlMenuItem(new MenuItemSelected (BTxtClicked), menuFont, bTxt, bMessage);
                bTextBox.Position = messageBoxPosition + new Vector2(120, 165);
                bTextBox.ControlHitArea(7, 7, 2, 0);
                bTextBox.SetAudio(Main.GlobalAudio, "menu_rollover", "menu_back");
            }
        }

        #endregion

        #region Handle Input

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (aTextBox != null)
            {
                aTextBox.Update(elapsed);
            }
            if (bTextBox != null)
            {
                bTextBox.Update(elapsed);
            }
        }


        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            PlayerIndex playerIndex;
            // Events are raised before ExitScreen, so handlers run while this screen is still on
            // the stack. A cue plays only when the matching button exists.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                if (Accepted != null)
                {
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));
                }
                if (aTextBox != null)
                {
                    aTextBox.PlaySelectedCue();
                }
                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (Cancelled != null)
                {
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                }
                if (bTextBox != null)
                {
                    bTextBox.PlaySelectedCue();
                }
                ExitScreen();
            }
        }

        /// <summary>
        /// Detects mouse input for this screen
        /// </summary>
        /// <param name="mousePosition">The position of the mouse</param>
        /// <param name="mouseClicked">Whether the mouse was clicked</param>
        public override void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            base.MouseInput(mousePosition, mouseClicked);

            if (aTextBox != null)
            {
                aTextBox.MouseInput(mousePosition, mouseClicked);
            }
            if (bTextBox != null)
            {
                bTextBox.MouseInput(mousePosition, mouseClicked);
            }
        }

        /// <summary>
        /// Mouse clicks carry no player, so PlayerIndex.One is always reported here.
        /// </summary>
        void ATxtClicked()
        {

            if (Accepted != null)
            {
                Accepted(this, new PlayerIndexEventArgs(PlayerIndex.One));
            }

            ExitScreen();
        }

        void BTxtClicked()
        {
            if (Cancelled != null)
            {
                Cancelled(this, new PlayerIndexEventArgs(PlayerIndex.One));
            }

            ExitScreen();
        }



        #endregion

        #region Draw

        /// <summary>
        /// Draw the message box screen.
        /// </summary>
        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            // Dims whatever lies beneath, because as a popup the screens behind keep drawing.
            Main.FadeBackBufferToBlack((int) TransitionAlpha);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetMenuMatrix(this));
            

            messageBox.Draw(spriteBatch, localAlpha);

            if (aTextBox != null)
            {

                aTextBox.Draw(spriteBatch, menuSheet, localAlpha);
            }
            if (bTextBox != null)
            {

                bTextBox.Draw(spriteBatch, menuSheet, localAlpha);
            }

            spriteBatch.End();
        }


        #endregion
    }
}
