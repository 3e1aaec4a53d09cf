using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Power
{
    /// <summary>
    /// Helper for reading input from keyboard, mouse and gamepad. This class tracks both
    /// the current and previous state of the input devices, and implements query methods
    /// for high level input actions such as "move up through the menu" or "pause the game".
    /// </summary>
    public class InputState
    {
        #region Fields

        /// <summary>
        /// Must match the four PlayerIndex values. The arrays are indexed by (int)PlayerIndex, and
        /// Update casts each index back to PlayerIndex.
        /// </summary>
        const int MaxInputs = 4;

        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;
        public MouseState CurrentMouseState;

        readonly KeyboardState[] lastKeyboardStates;
        readonly GamePadState[] lastGamePadStates;
        MouseState lastMouseState;

        /// <summary>
        /// Set when reading the keyboard failed; the game tells the player about it.
        /// </summary>
        public static bool KeyboardError;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            lastKeyboardStates = new KeyboardState[MaxInputs];
            lastGamePadStates = new GamePadState[MaxInputs];
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the latest state of the keyboard, mouse and gamepads.
        /// </summary>
        public void Update()
        {
            // Current moves to last before the new read. In the other order both would hold the
            // same state, and no new-press check could ever succeed.
            for (int i = 0; i < MaxInputs; i++)
            {
                lastKeyboardStates[i] = CurrentKeyboardStates[i];
                lastGamePadStates[i] = CurrentGamePadStates[i];

                // The game applies its own dead zone to the sticks (CustomDeadZone).
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i, GamePadDeadZone.None);
            }

            // One keyboard serves every player.
            KeyboardState keyboardState;
            // If the read throws, an empty state stands in. Every key then reads as up this
            // update, and keys held last update count as released.
            try
            {
                keyboardState = Keyboard.GetState();
            }
            catch (Exception)
            {
                KeyboardError = true;
                keyboardState = new KeyboardState();
            }
            // Every slot gets the same keyboard. So with no controlling player, a key press is
            // always reported as PlayerIndex.One, the first slot checked.
            for (int i = 0; i < MaxInputs; i++)
            {
                CurrentKeyboardStates[i] = keyboardState;
            }

            // Same order as above: keep the old mouse state before reading the new one, or click
            // and scroll deltas would always be zero.
            lastMouseState = CurrentMouseState;
            CurrentMouseState = Mouse.GetState();
        }

        /// <summary>
        /// Helper for checking if a key was newly pressed during this update. The
        /// controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a keypress
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                // Used directly as an array index, so the value must lie in One..Four.
                int i = (int)playerIndex;

                return (CurrentKeyboardStates[i].IsKeyDown(key) &&
                        lastKeyboardStates[i].IsKeyUp(key));
            }
            else
            {
                // Accept input from any player.
                return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
            }
        }

        /// <summary>
        /// Helper for checking if a button was newly pressed during this update.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a button press
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentGamePadStates[i].IsButtonDown(button) &&
                        lastGamePadStates[i].IsButtonUp(button));
            }
            else
            {
                // Accept input from any player.
                return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Four, out playerIndex));
            }
        }

        /// <summary>
        /// Checks if a key or one of two buttons is held down this update,
        /// for the given player or, if it is null, for any player.
        /// </summary>
        bool IsHeldDown(Keys key, Buttons button, Buttons otherButton, PlayerIndex? controllingPlayer)
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                // With no controlling player every slot is tested, so any player holding the input
                // counts.
                if (controllingPlayer.HasValue && (int)controllingPlayer.Value != i)
                    continue;

                if (CurrentKeyboardStates[i].IsKeyDown(key) ||
                    CurrentGamePadStates[i].IsButtonDown(button) ||
                    CurrentGamePadStates[i].IsButtonDown(otherButton))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks for a "menu select" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When the action
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Keys are tested before buttons, so playerIndex comes from the first matching check.
            // When nothing matches, playerIndex holds whatever the last check left.
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu cancel" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When the action
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Escape and Back also count as pausing in IsPauseGame, so one press can satisfy both.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu up" input action.
        /// The controllingPlayer parameter specifies which player to read
        /// input for. If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu down" input action.
        /// The controllingPlayer parameter specifies which player to read
        /// input for. If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu left" input action (a new press).
        /// The controllingPlayer parameter specifies which player to read
        /// input for. If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuLeft(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu right" input action (a new press).
        /// The controllingPlayer parameter specifies which player to read
        /// input for. If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuRight(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks whether "menu left" is held down, for sliders that keep moving.
        /// </summary>
        public bool IsMenuLeftDown(PlayerIndex? controllingPlayer)
        {
            return IsHeldDown(Keys.Left, Buttons.DPadLeft, Buttons.LeftThumbstickLeft, controllingPlayer);
        }

        /// <summary>
        /// Checks whether "menu right" is held down, for sliders that keep moving.
        /// </summary>
        public bool IsMenuRightDown(PlayerIndex? controllingPlayer)
        {
            return IsHeldDown(Keys.Right, Buttons.DPadRight, Buttons.LeftThumbstickRight, controllingPlayer);
        }

        /// <summary>
        /// Checks for a "pause the game" input action.
        /// The controllingPlayer parameter specifies which player to read
        /// input for. If this is null, it will accept input from any player.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// The mouse position in window pixels.
        /// </summary>
        public Vector2 MousePosition()
        {
            return new Vector2(CurrentMouseState.X, CurrentMouseState.Y);
        }

        /// <summary>
        /// True when the left mouse button went down during this update.
        /// </summary>
        public bool IsLeftMouseClick()
        {
            // Edge test against the previous update: a held button reports a click only on the
            // update it went down.
            return CurrentMouseState.LeftButton == ButtonState.Pressed && lastMouseState.LeftButton == ButtonState.Released;
        }

        /// <summary>
        /// True when the right mouse button went down during this update.
        /// </summary>
        public bool IsRightMouseClick()
        {
            return CurrentMouseState.RightButton == ButtonState.Pressed && lastMouseState.RightButton == ButtonState.Released;
        }

        /// <summary>
        /// True when the middle mouse button went down during this update.
        /// </summary>
        public bool IsMiddleMouseClick()
        {
            return CurrentMouseState.MiddleButton == ButtonState.Pressed && lastMouseState.MiddleButton == ButtonState.Released;
        }

        /// <summary>
        /// How far the scroll wheel turned during this update (120 per notch, positive away from the user).
        /// </summary>
        public int ScrollWheelTicks()
        {
            // Both values are running totals. After the first Update the previous state is the
            // default with zero, so the first result can be the whole accumulated total.
            return CurrentMouseState.ScrollWheelValue - lastMouseState.ScrollWheelValue;
        }

        /// <summary>
        /// Applies a round dead zone to a thumbstick: inside deadZone the stick reads zero,
        /// beyond it the length is rescaled so that it still runs smoothly from 0 to 1.
        /// </summary>
        public Vector2 CustomDeadZone(Vector2 thumbStick, float deadZone)
        {
            // Example with deadZone 0.25: a stick of length 0.625 gives (0.625 - 0.25) / 0.75 =
            // 0.5. The direction is kept and the length becomes 0.5. Lengths above 1 count as 1.
            float length = thumbStick.Length();
            // This also returns for a zero-length stick, so the divide by length below never sees
            // zero while deadZone is at least 0. deadZone must stay below 1, or the rescale
            // divides by zero.
            if (length <= deadZone)
                return Vector2.Zero;

            float scaledLength = (Math.Min(length, 1f) - deadZone) / (1f - deadZone);
            return thumbStick * (scaledLength / length);
        }

        #endregion
    }
}
