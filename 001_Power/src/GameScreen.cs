using System;
using Microsoft.Xna.Framework;

namespace Power
{
    /// <summary>
    /// Describes the screen transition state.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }

    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which
    /// can be combined with other layers to build up a complex menu system.
    /// PowerMain keeps the list of screens, updates the topmost first and
    /// draws them bottom to top.
    /// </summary>
    public abstract class GameScreen
    {
        #region Properties

        /// <summary>
        /// A popup screen sits on top of another screen without covering it:
        /// the screens below keep drawing and do not transition off.
        /// </summary>
        public bool IsPopup { get; protected set; }

        /// <summary>
        /// How long the screen takes to transition on when it is activated.
        /// </summary>
        public TimeSpan TransitionOnTime { get; protected set; }

        /// <summary>
        /// How long the screen takes to transition off when it is deactivated.
        /// </summary>
        public TimeSpan TransitionOffTime { get; protected set; }

        /// <summary>
        /// The current position of the screen transition, ranging
        /// from zero (fully active, no transition) to one (transitioned
        /// fully off to nothing).
        /// </summary>
        public float TransitionPosition
        {
            get { return transitionPosition; }
        }

        /// <summary>
        /// A new screen starts at 1, fully transitioned off, so its first Updates fade it in from
        /// nothing instead of popping in.
        /// </summary>
        float transitionPosition = 1;

        /// <summary>
        /// The current alpha of the screen transition, ranging
        /// from 255 (fully active, no transition) to 0 (transitioned
        /// fully off to nothing).
        /// </summary>
        public byte TransitionAlpha
        {
            // Maps position 0..1 onto alpha 255..0. For example, 0.25 gives 255 - 63.75 = 191.25,
            // and the byte cast truncates that to 191.
            get { return (byte)(255 - TransitionPosition * 255); }
        }

        /// <summary>
        /// The current screen transition state.
        /// </summary>
        public ScreenState ScreenState
        {
            get { return screenState; }
        }

        /// <summary>
        /// Matches the starting position of 1: a new screen is transitioning on until
        /// UpdateTransition reaches 0.
        /// </summary>
        ScreenState screenState = ScreenState.TransitionOn;

        /// <summary>
        /// Set once the screen has been told to go away: it transitions off
        /// and then removes itself from PowerMain.
        /// </summary>
        public bool IsExiting { get; internal set; }

        /// <summary>
        /// Whether this screen is active and can respond to user input.
        /// </summary>
        public bool IsActive
        {
            get
            {
                // A screen still fading in already counts as active, but a screen that is fully
                // Active loses input as soon as a screen above takes the focus.
                return !otherScreenHasFocus &&
                       (screenState == ScreenState.TransitionOn ||
                        screenState == ScreenState.Active);
            }
        }

        bool otherScreenHasFocus;

        /// <summary>
        /// The PowerMain this screen belongs to.
        /// </summary>
        public PowerMain Main { get; internal set; }

        /// <summary>
        /// The player controlling this screen, or null if any player may.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Load graphics content for the screen. Screens without content leave it as it is.
        /// </summary>
        public virtual void LoadContent() { }

        /// <summary>
        /// Unload content for the screen. Screens without content leave it as it is.
        /// </summary>
        public virtual void UnloadContent() { }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Runs the transition logic. Called by PowerMain for every screen, active or not.
        /// </summary>
        /// <param name="otherScreenHasFocus">A screen above already took the input this frame (or the window is inactive).</param>
        /// <param name="coveredByOtherScreen">An active screen that is not a popup lies above this one.</param>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Stored each frame so IsActive reflects this frame's input routing.
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                // If the screen is going away to die, it should transition off.
                screenState = ScreenState.TransitionOff;

                // False means the position has reached 1, so the screen is removed only once it is
                // fully faded out.
                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    // When the transition finishes, remove the screen.
                    Main.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // If the screen is covered by another, it should transition off.
                if (UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    // Still moving toward 1.
                    screenState = ScreenState.TransitionOff;
                }
                else
                {
                    // Fully off while covered. The screen stays in the list and will transition
                    // back on once uncovered.
                    screenState = ScreenState.Hidden;
                }
            }
            else
            {
                // Otherwise the screen should transition on and become active.
                if (UpdateTransition(gameTime, TransitionOnTime, -1))
                {
                    // Still moving toward 0.
                    screenState = ScreenState.TransitionOn;
                }
                else
                {
                    // Position has reached 0.
                    screenState = ScreenState.Active;
                }
            }
        }

        /// <summary>
        /// Moves the transition position; returns true while the transition is still running.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            // How much should we move by?
            float transitionDelta;

            // A zero duration jumps the whole 0..1 range in a single frame, which also avoids
            // dividing by zero.
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            // Direction -1 moves toward on (0) and +1 toward off (1). For example, a 16.67 ms
            // frame with a 500 ms transition gives a delta of about 0.033, so the transition takes
            // about 30 frames.
            transitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if (((direction < 0) && (transitionPosition <= 0)) ||
                ((direction > 0) && (transitionPosition >= 1)))
            {
                // Removes the overshoot of the last step. For example, 0.98 + 0.033 = 1.013 is
                // clamped back to 1.
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lets the screen handle user input. Only called when the screen is active and no
        /// screen above took the input. Screens that take no input leave it as it is.
        /// </summary>
        public virtual void HandleInput(InputState input) { }

        /// <summary>
        /// Called when the screen should draw itself.
        /// </summary>
        public abstract void Draw(GameTime gameTime);

        #endregion

        #region Public Methods

        /// <summary>
        /// Tells the screen to go away. Unlike RemoveScreen, which instantly kills
        /// the screen, this lets the screen gradually transition off.
        /// </summary>
        public void ExitScreen()
        {
            // With no off transition there is nothing to animate, so the screen is removed at once
            // and IsExiting is never set.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                // If the screen has a zero transition time, remove it immediately.
                Main.RemoveScreen(this);
            }
            else
            {
                // Otherwise flag that it should transition off and then exit.
                IsExiting = true;
            }
        }

        #endregion
    }
}
