using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Input;

namespace Solar2
{
    /// <summary>
    /// Keyboard keys chosen by the player in controls.txt (next to the game), used by Epsilon instead of the normal keys.
    /// The file holds one control a line as Name=Key, the name being one of the fields below and the key a name
    /// of Microsoft.Xna.Framework.Input.Keys (case does not matter), e.g. "Left=A" or "SmallestAbsorb=Space".
    /// Blank lines and lines starting with // are skipped; a control the file leaves out keeps the normal key.
    /// </summary>
    public class CustomControls
    {
        public Keys Left = Keys.Left;
        public Keys Right = Keys.Right;
        public Keys Up = Keys.Up;
        public Keys Down = Keys.Down;

        public Keys SmallestAbsorb = Keys.Space;
        public Keys AllAsteroidAbsorb = Keys.LeftControl;
        public Keys SelectedAbsorb = Keys.LeftShift;

        public Keys ToggleInterface = Keys.OemPipe;
        public Keys InterfaceUp = Keys.OemCloseBrackets;
        public Keys InterfaceDown = Keys.OemOpenBrackets;

        public Keys MissionContinue = Keys.Enter;
        public Keys MissionAbort = Keys.Delete;

        /// <summary>
        /// Spawn mode: asteroid, dark asteroid, planet, star, black hole
        /// </summary>
        public Keys Spawn1 = Keys.Z;
        public Keys Spawn2 = Keys.X;
        public Keys Spawn3 = Keys.C;
        public Keys Spawn4 = Keys.V;
        public Keys Spawn5 = Keys.B;

        /// <summary>
        /// Reads the control file at path, starting from the default keys, and applies each line in
        /// turn. A control named twice ends up with the later key. A line without '=' or with an
        /// unknown control name throws FormatException. A key name that Enum.Parse does not accept
        /// throws ArgumentException.
        /// </summary>
        public static CustomControls ReadCustomControls(string path)
        {
            CustomControls controls = new CustomControls();

            using (StreamReader stream = new StreamReader(path))
            {
                string line = null;
                while ((line = stream.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("//"))
                    {
                        continue;
                    }

                    int equals = line.IndexOf('=');
                    // With no '=' the whole line is used as the name. The throw below fires
                    // anyway, and it quotes the full line.
                    string name = equals < 0 ? line : line.Substring(0, equals).Trim();
                    FieldInfo control = typeof(CustomControls).GetField(name, BindingFlags.Public | BindingFlags.Instance);
                    if (equals < 0 || control == null)
                    {
                        throw new FormatException(path + ": \"" + line + "\" is not Name=Key with the name of a control");
                    }
                    // Enum.Parse also accepts a plain number here and stores it as that Keys
                    // value.
                    control.SetValue(controls, Enum.Parse(typeof(Keys), line.Substring(equals + 1).Trim(), true));
                }
            }

            return controls;
        }
    }
}
