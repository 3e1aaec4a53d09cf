/*
 * Builds a table of the game's controls once, when the screen loads, and draws it each frame after
 * that. LoadContent calls AddRow once per action. Each AddRow puts up to three TextBoxes (action,
 * keys, gamepad button) on the next row, and the rows counter gives that row's place, so the order
 * of the calls is the order on screen. Menu cancel closes the screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    /// <summary>
    /// Lists the game's controls from the pause menu: each action with its keyboard keys
    /// (the ones from controls.txt when the player has custom controls) and its gamepad button.
    /// </summary>
    class ControlsScreen : MenuScreen
    {
        /// <summary>
        /// Top left corner of the table in menu coordinates. Columns are x offsets from it and each
        /// row adds rowHeight in y. For example, the row placed when rows is 1 starts at (140,
        /// 169), with its keys at x 500 and its gamepad button at x 1020.
        /// </summary>
        private Vector2 listPosition = new Vector2(140f, 150f);
        private const float keysColumn = 360f;
        private const float gamePadColumn = 880f;
        private const float rowHeight = 19f;

        /// <summary>
        /// Every cell of the table, filled once in LoadContent and drawn in list order by DrawMenu.
        /// </summary>
        private List<TextBox> textBoxes = new List<TextBox>(60);
        /// <summary>
        /// Rows placed so far. AddRow reads it for the row's y and then increments it, so the
        /// column header row is row 0.
        /// </summary>
        private int rows;

        public ControlsScreen()
        {
        }

        public override void LoadContent()
        {
            base.LoadContent();

            AddBackItem();
            AddHeader(Strung.Get("pause_controls"));

            // Column header row. Its null action leaves the first column empty, so only the
            // keyboard and gamepad labels are drawn.
            AddRow(null, Strung.Get("controls_keyboard"), Strung.Get("controls_gamepad"), MenuHeader);

            string leftMouse = Strung.Get("controls_mouseleft");
            string rightMouse = Strung.Get("controls_mouseright");
            string middleMouse = Strung.Get("controls_mousemiddle");
            string mouseWheel = Strung.Get("controls_mousewheel");

            // The keys Epsilon reads: custom controls replace the normal keys and the mouse buttons, not the middle button or wheel
            CustomControls custom = Main.isCustomControls ? Main.customControls : null;
            // Without custom controls, the built-in keys are listed, and the mouse buttons are
            // added as text to the absorb rows. With custom controls, each row lists the keys from
            // Main.customControls, and only the interface rows add the middle mouse button or the
            // wheel.
            if (custom == null)
            {
                AddRow(Strung.Get("controls_move"), KeyList(Keys.Up, Keys.Left, Keys.Down, Keys.Right, Keys.W, Keys.A, Keys.S, Keys.D), Strung.Get("controls_leftstick"));
                AddRow(Strung.Get("controls_smallestabsorb"), KeyList(Keys.Space, Keys.Q, Keys.K) + ", " + leftMouse, Buttons.A.ToString());
                AddRow(Strung.Get("controls_allabsorb"), KeyList(Keys.LeftControl, Keys.RightControl, Keys.E, Keys.L) + ", " + rightMouse, Buttons.B.ToString());
                AddRow(Strung.Get("controls_selectedabsorb"), KeyList(Keys.LeftShift, Keys.RightShift, Keys.J, Keys.R), Buttons.Y.ToString());
                AddRow(Strung.Get("controls_toggleinterface"), KeyList(Keys.OemPipe, Keys.OemBackslash, Keys.OemQuestion, Keys.I, Keys.D3) + ", " + middleMouse, Buttons.LeftTrigger.ToString());
                AddRow(Strung.Get("controls_interfaceup"), KeyList(Keys.OemCloseBrackets, Keys.OemPeriod, Keys.U, Keys.D2) + ", " + mouseWheel, Buttons.RightShoulder.ToString());
                AddRow(Strung.Get("controls_interfacedown"), KeyList(Keys.OemOpenBrackets, Keys.OemComma, Keys.Y, Keys.D1) + ", " + mouseWheel, Buttons.LeftShoulder.ToString());
                AddRow(Strung.Get("controls_missioncontinue"), KeyList(Keys.Enter), Buttons.X.ToString());
                AddRow(Strung.Get("controls_missionabort"), KeyList(Keys.Delete, Keys.Back), Buttons.Back.ToString());
                AddRow(Strung.Get("controls_spawn1"), KeyList(Keys.Z), Buttons.DPadUp.ToString());
                AddRow(Strung.Get("controls_spawn2"), KeyList(Keys.X), "");
                AddRow(Strung.Get("controls_spawn3"), KeyList(Keys.C), Buttons.DPadLeft.ToString());
                AddRow(Strung.Get("controls_spawn4"), KeyList(Keys.V), Buttons.DPadRight.ToString());
                AddRow(Strung.Get("controls_spawn5"), KeyList(Keys.B), Buttons.DPadDown.ToString());
            }
            else
            {
                AddRow(Strung.Get("controls_move"), KeyList(custom.Up, custom.Left, custom.Down, custom.Right), Strung.Get("controls_leftstick"));
                AddRow(Strung.Get("controls_smallestabsorb"), KeyList(custom.SmallestAbsorb), Buttons.A.ToString());
                AddRow(Strung.Get("controls_allabsorb"), KeyList(custom.AllAsteroidAbsorb), Buttons.B.ToString());
                AddRow(Strung.Get("controls_selectedabsorb"), KeyList(custom.SelectedAbsorb), Buttons.Y.ToString());
                AddRow(Strung.Get("controls_toggleinterface"), KeyList(custom.ToggleInterface) + ", " + middleMouse, Buttons.LeftTrigger.ToString());
                AddRow(Strung.Get("controls_interfaceup"), KeyList(custom.InterfaceUp) + ", " + mouseWheel, Buttons.RightShoulder.ToString());
                AddRow(Strung.Get("controls_interfacedown"), KeyList(custom.InterfaceDown) + ", " + mouseWheel, Buttons.LeftShoulder.ToString());
                AddRow(Strung.Get("controls_missioncontinue"), KeyList(custom.MissionContinue), Buttons.X.ToString());
                AddRow(Strung.Get("controls_missionabort"), KeyList(custom.MissionAbort), Buttons.Back.ToString());
                AddRow(Strung.Get("controls_spawn1"), KeyList(custom.Spawn1), Buttons.DPadUp.ToString());
                AddRow(Strung.Get("controls_spawn2"), KeyList(custom.Spawn2), "");
                AddRow(Strung.Get("controls_spawn3"), KeyList(custom.Spawn3), Buttons.DPadLeft.ToString());
                AddRow(Strung.Get("controls_spawn4"), KeyList(custom.Spawn4), Buttons.DPadRight.ToString());
                AddRow(Strung.Get("controls_spawn5"), KeyList(custom.Spawn5), Buttons.DPadDown.ToString());
            }

            // Keys that controls.txt does not change
            AddRow(Strung.Get("controls_planetnext"), KeyList(Keys.D5), "");
            AddRow(Strung.Get("controls_planetprevious"), KeyList(Keys.D4), "");
            AddRow(Strung.Get("controls_missionyes"), KeyList(Keys.Y), Buttons.X.ToString());
            AddRow(Strung.Get("controls_missionno"), KeyList(Keys.N), Buttons.Y.ToString());

            // The keys Main reads
            AddRow(Strung.Get("controls_fullscreen"), KeyList(Keys.F4), "");
            AddRow(Strung.Get("controls_music"), KeyList(Keys.M), "");
            AddRow(Strung.Get("controls_fullorbits"), KeyList(Keys.O), "");
            AddRow(Strung.Get("controls_motionpaths"), KeyList(Keys.P), "");
            AddRow(Strung.Get("controls_fixedtimestep"), KeyList(Keys.F8), "");
        }

        /// <summary>
        /// Joins the enum names of the keys with commas; for example, Keys.Up and Keys.Left give
        /// "Up, Left". Callers append mouse names to the result with the same separator.
        /// </summary>
        private static string KeyList(params Keys[] keys)
        {
            return string.Join(", ", keys);
        }

        private void AddRow(string action, string keys, string gamePadButton)
        {
            AddRow(action, keys, gamePadButton, MenuBasic);
        }

        private void AddRow(string action, string keys, string gamePadButton, Color actionColor)
        {
            // The y comes from the row count before the increment, so rows stack downwards in call
            // order.
            Vector2 position = listPosition + new Vector2(0f, rowHeight * rows);
            rows++;

            // A null action gets no text box, so that row has only two cells.
            if (action != null)
            {
                AddText(action, position, actionColor);
            }
            AddText(keys, position + new Vector2(keysColumn, 0f), SolarYellow);
            AddText(gamePadButton, position + new Vector2(gamePadColumn, 0f), SolarYellow);
        }

        private void AddText(string text, Vector2 position, Color color)
        {
            // This constructor gives a width of zero and left align, so each cell is one unwrapped
            // line starting at its position.
            TextBox textBox = new TextBox(menuFont, text, GetSize(FontSize.Medium));
            textBox.Position = position;
            textBox.Color = color;
            // With a one pixel outline, each cell is drawn nine times: eight shifted copies in
            // OutlineColor, then the text itself on top.
            textBox.SetOutline(1f, OutlineColor);
            textBoxes.Add(textBox);
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            PlayerIndex playerIndex;
            // The back sound is played before ExitScreen, on the same frame the cancel is read.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                Main.GlobalAudio.PlayBasicCue("menu_back");
                ExitScreen();
            }
        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            // Cell positions are in the coordinates that Main.GetMenuMatrix transforms. A single
            // Begin and End wraps every cell in one deferred batch.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetMenuMatrix(this));
            for (int i = 0; i < textBoxes.Count; i++)
            {
                // Each box multiplies both its text colour and its outline colour by localAlpha,
                // so the whole table fades as one with the screen.
                textBoxes[i].Draw(spriteBatch, localAlpha);
            }
            spriteBatch.End();
        }
    }
}
