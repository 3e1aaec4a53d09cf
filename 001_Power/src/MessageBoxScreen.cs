using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Power
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    public class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;
        string aText;
        string bText;

        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor uses "OK" as the accept text and no cancel text.
        /// </summary>
        public MessageBoxScreen(string message)
            : this(message, "OK", "")
        { }
        
        /// <summary>
        /// Constructor lets the caller specify the accept and cancel texts.
        /// </summary>
        public MessageBoxScreen(string message, string aText, string bText)
        {
            this.message = message;
            this.aText = aText;
            this.bText = bText;

            IsPopup = true;
        }


        /// <summary>
        /// Gets the shared ContentManager provided by the game.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = Main.Content;
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Select is tested first, so if select and cancel both arrive in one update, only
            // Accepted is raised. Each event fires before ExitScreen is called.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }
        #endregion

        /// <summary>
        /// Splits on single spaces and appends a space after every word, the last included. A word
        /// wider than maxLineWidth still gets a line of its own, unbroken. If that word comes
        /// first, the text starts with a newline.
        /// </summary>
        public string WrapText(SpriteFont spriteFont, string text, float maxLineWidth)
        {
            string[] words = text.Split(' ');
            StringBuilder sb = new StringBuilder();
            float lineWidth = 0f;
            float spaceWidth = spriteFont.MeasureString(" ").X;

            foreach (string word in words)
            {
                Vector2 size = spriteFont.MeasureString(word);
                if (lineWidth + size.X < maxLineWidth)
                {
                    sb.Append(word + " ");
                    lineWidth += size.X + spaceWidth;
                }
                else
                {
                    sb.Append("\n" + word + " ");
                    lineWidth = size.X + spaceWidth;
                }
            }
            return sb.ToString();
        }

        #region Draw


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // This is evaluated as (TransitionAlpha * 2) / 3, so an integer 2 / 3 never collapses
            // to zero. The background fades to two thirds of the transition alpha.
            Main.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
        }


        #endregion
    }
}
