/*
 * Checks PowerMain's screen stack as it steps through time, and the menu, mouse and stick queries
 * of InputState. WithMain empties the screen list before each screen test, so screens left by
 * other tests cannot cover the ones added here. Step advances the game by the given number of
 * seconds. The input tests write the Current* states directly and then call Update. Update moves
 * those states into last frame's and reads fresh ones from the test display, where nothing is
 * pressed. Setting the same state again then reads as held rather than newly pressed. The
 * dead-zone test does no SDL reads and runs on the test thread.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Power;
using Xunit;

namespace Solar2.Tests
{
    /// <summary>
    /// PowerMain's screen list and the InputState it reads. PowerMain is the tests' one Game and InputState.Update reads
    /// SDL, so both run on the graphics thread, under Xvfb.
    /// </summary>
    public class ScreenAndInputTests
    {
        /// <summary>
        /// A screen that draws nothing, with equal on and off transition times, so only the stack's
        /// state changes are tested.
        /// </summary>
        class Screen : Power.GameScreen
        {
            /// <summary>
            /// A popup leaves the screen below drawn; a non-popup covers it.
            /// </summary>
            public Screen(double transitionSeconds, bool isPopup)
            {
                TransitionOnTime = TimeSpan.FromSeconds(transitionSeconds);
                TransitionOffTime = TimeSpan.FromSeconds(transitionSeconds);
                IsPopup = isPopup;
            }

            public override void Draw(GameTime gameTime) { }
        }

        /// <summary>
        /// Runs the test on the graphics thread's PowerMain, its screen list emptied first.
        /// </summary>
        static void WithMain(Action<SteppedMain> test)
        {
            GraphicsThread.Run(main =>
            {
                // Each screen left on main by an earlier test is removed before the test runs.
                foreach (Power.GameScreen screen in main.GetScreens())
                {
                    main.RemoveScreen(screen);
                }
                test(main);
            });
        }

        [Fact]
        public void ScreenTransitionsOnIsCoveredAndExits()
        {
            WithMain(main =>
            {
                Screen bottom = new Screen(0.5, false);
                main.AddScreen(bottom);
                // After 0.25 s of a 0.5 s transition the screen is halfway on, so
                // TransitionPosition is 0.5.
                main.Step(0.25);
                Assert.Equal(ScreenState.TransitionOn, bottom.ScreenState);
                Assert.Equal(0.5f, bottom.TransitionPosition, 3);
                // The second 0.25 s completes the transition: the screen is Active and fully
                // opaque at alpha 255.
                main.Step(0.25);
                Assert.Equal(ScreenState.Active, bottom.ScreenState);
                Assert.Equal(255, bottom.TransitionAlpha);

                // A screen that is not a popup covers the one below: it transitions off, then hides.
                Screen top = new Screen(0.5, false);
                // The player index passed here becomes the screen's ControllingPlayer.
                main.AddScreen(top, PlayerIndex.One);
                // Halfway into the top screen's transition the covered bottom screen is
                // transitioning off; after the full 0.5 s it is Hidden.
                main.Step(0.25);
                Assert.Equal(ScreenState.TransitionOff, bottom.ScreenState);
                main.Step(0.25);
                Assert.Equal(ScreenState.Hidden, bottom.ScreenState);
                Assert.Equal(ScreenState.Active, top.ScreenState);
                Assert.Equal(PlayerIndex.One, top.ControllingPlayer);

                // An exiting screen transitions off, leaves Main, and the one below comes back.
                top.ExitScreen();
                // The exiting screen takes its whole 0.5 s off time before it is removed from the
                // list.
                main.Step(0.25);
                Assert.Equal(ScreenState.TransitionOff, top.ScreenState);
                // Once the top screen is gone, the bottom one is uncovered and starts
                // transitioning on again.
                main.Step(0.25);
                Assert.Equal(new Power.GameScreen[] { bottom }, main.GetScreens());
                Assert.Equal(ScreenState.TransitionOn, bottom.ScreenState);
            });
        }

        [Fact]
        public void PopupKeepsScreenBelowDrawnButTakesItsFocus()
        {
            WithMain(main =>
            {
                Screen bottom = new Screen(0.5, false);
                main.AddScreen(bottom);
                // A full 0.5 s step makes the bottom screen Active before the popup arrives.
                main.Step(0.5);

                // With a zero transition time the popup is Active after a single step.
                Screen popup = new Screen(0, true);
                main.AddScreen(popup);
                main.Step(0.25);
                Assert.Equal(ScreenState.Active, popup.ScreenState);
                // The screen below stays Active and drawn, but IsActive is false, so it no longer
                // takes input.
                Assert.Equal(ScreenState.Active, bottom.ScreenState);
                Assert.False(bottom.IsActive);

                // Without a transition-off time the screen goes at once.
                popup.ExitScreen();
                Assert.Equal(new Power.GameScreen[] { bottom }, main.GetScreens());
            });
        }

        [Fact]
        public void MenuActionsReadKeysAndPadButtons()
        {
            GraphicsThread.Run(main =>
            {
                InputState input = new InputState();
                PlayerIndex player;
                // Array slots follow PlayerIndex: keyboard 0 is player One, pad 1 is player Two
                // and keyboard 2 is player Three.
                input.CurrentKeyboardStates[0] = new KeyboardState(Keys.Up, Keys.Left, Keys.Escape);
                input.CurrentGamePadStates[1] = new GamePadState(Vector2.Zero, Vector2.Zero, 0f, 0f, Buttons.DPadDown | Buttons.B);
                input.CurrentKeyboardStates[2] = new KeyboardState(Keys.Enter);

                Assert.True(input.IsMenuUp(PlayerIndex.One));
                Assert.False(input.IsMenuUp(PlayerIndex.Two));
                Assert.True(input.IsMenuDown(PlayerIndex.Two));
                // Escape on player One's keyboard pauses; B on player Two's pad cancels.
                Assert.True(input.IsPauseGame(PlayerIndex.One));
                Assert.True(input.IsMenuCancel(PlayerIndex.Two, out player));
                Assert.True(input.IsMenuLeft(PlayerIndex.One));
                // A null player checks every player and reports who pressed: only keyboard 2 holds
                // Enter, so player Three.
                Assert.True(input.IsMenuSelect(null, out player));
                Assert.Equal(PlayerIndex.Three, player);
                Assert.False(input.IsMenuSelect(PlayerIndex.One, out player));

                // Held down (Update moves the states to last frame; no key is down on the test display): no longer a new
                // press, still down for sliders.
                input.Update();
                // Writing the same keys after Update makes Left and Enter held keys rather than
                // new presses.
                input.CurrentKeyboardStates[0] = new KeyboardState(Keys.Left);
                input.CurrentKeyboardStates[2] = new KeyboardState(Keys.Enter);
                Assert.False(input.IsMenuSelect(null, out player));
                Assert.False(input.IsMenuLeft(PlayerIndex.One));
                // The …Down queries test only whether the key is down now, which lets sliders
                // repeat while Left is held.
                Assert.True(input.IsMenuLeftDown(PlayerIndex.One));
                Assert.False(input.IsMenuRightDown(PlayerIndex.One));
            });
        }

        [Fact]
        public void MouseClickCountsOnceAndWheelReportsItsTurn()
        {
            GraphicsThread.Run(main =>
            {
                InputState input = new InputState();
                // Arguments are x, y, wheel value and then left, middle, right, X1 and X2 buttons:
                // left and right pressed, middle released.
                MouseState pressed = new MouseState(10, 20, 240, ButtonState.Pressed, ButtonState.Released,
                    ButtonState.Pressed, ButtonState.Released, ButtonState.Released);
                input.CurrentMouseState = pressed;
                Assert.True(input.IsLeftMouseClick());
                Assert.True(input.IsRightMouseClick());
                Assert.False(input.IsMiddleMouseClick());
                // The wheel reading is the change from last frame's 0, so a wheel value of 240
                // reports 240 ticks.
                Assert.Equal(240, input.ScrollWheelTicks());
                Assert.Equal(new Vector2(10, 20), input.MousePosition());

                // Update makes the pressed state last frame's; with the same state current, left
                // is held rather than clicked, and the wheel has not moved (240 − 240 = 0).
                input.Update();
                input.CurrentMouseState = pressed;
                Assert.False(input.IsLeftMouseClick());
                Assert.Equal(0, input.ScrollWheelTicks());
            });
        }

        [Fact]
        public void CustomDeadZoneZeroesSmallTiltAndRescalesTheRest()
        {
            InputState input = new InputState();
            // A tilt of 0.04 is under the 0.05 dead zone and becomes zero.
            Assert.Equal(Vector2.Zero, input.CustomDeadZone(new Vector2(0.04f, 0f), 0.05f));
            // The expected values match rescaling past the dead zone: (0.525 − 0.05) / (1 − 0.05)
            // = 0.5, and full tilt 1 stays 1.
            Vector2 half = input.CustomDeadZone(new Vector2(0f, 0.525f), 0.05f);
            Assert.Equal(0.5f, half.Y, 4);
            Assert.Equal(1f, input.CustomDeadZone(new Vector2(1f, 0f), 0.05f).X, 4);
        }
    }
}
