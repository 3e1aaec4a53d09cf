using Power;

namespace Solar2
{
    /// <summary>
    /// The base of the game's screens: a Power.GameScreen whose Main is the game's own Main.
    /// Typed this way, the name Main inside a screen reaches both the running game
    /// (Main.AddScreen, Main.GlobalAudio) and the static members of the Main class
    /// (Main.CurrentSaveGame, Main.customControls).
    /// </summary>
    public abstract class GameScreen : Power.GameScreen
    {
        /// <summary>
        /// The Main this screen belongs to.
        /// </summary>
        public new Main Main
        {
            // The cast assumes every screen is added to a Solar2.Main; any other Power.Main would
            // throw InvalidCastException here.
            get { return (Main)base.Main; }
        }
    }
}
