namespace Solar2
{
    /// <summary>
    /// Names of Solar 2's assets that the code refers to.
    /// </summary>
    public static class SolarAssets
    {
        /// <summary>
        /// The XACT sound categories (solar2audio.xgs) whose volume the options set.
        /// </summary>
        public enum SoundSets
        {
            Music,
            MusicPause,
            IngameSounds,
            IngameSoundLoops,
            MenuSounds,
        }
    }
}
