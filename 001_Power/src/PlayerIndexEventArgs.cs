using System;
using Microsoft.Xna.Framework;

namespace Power
{
    /// <summary>
    /// Event data naming the player who raised an event; the index is set only by the constructor,
    /// so no handler can change it for later subscribers.
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;
        /// <summary>
        /// Construct a new instance of <c>PlayerIndexEventArgs</c>.
        /// </summary>
        /// <param name="playerIndex">The player (one of the gamepads or the keyboard, depending on platform) associated with the event.</param>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        /// <summary>
        /// Gets the player (gamepad #1/keyboard, etc.) who triggered the event.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
