namespace Power
{
    /// <summary>
    /// How a symbol inside a Flash animation plays its own frames ("none", "loop" or "once" in the content).
    /// </summary>
    public enum FlashAnimationType
    {
        /// <summary>
        /// Stays on its current frame.
        /// </summary>
        None,

        /// <summary>
        /// Plays from its current frame and wraps around at its end.
        /// </summary>
        Loop,

        /// <summary>
        /// Plays from its current frame and stops on its last frame.
        /// </summary>
        Once,
    }
}
