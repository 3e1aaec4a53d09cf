namespace Power
{
    /// <summary>
    /// How a motion tween turns its object ("none", "auto", "clockwise" or "counter-clockwise" in the content).
    /// </summary>
    public enum FlashTweenRotateType
    {
        /// <summary>
        /// The rotation is not tweened.
        /// </summary>
        None,

        /// <summary>
        /// Turns the shorter way to the next keyframe's rotation.
        /// </summary>
        Auto,

        /// <summary>
        /// Turns clockwise, adding the keyframe's number of full turns.
        /// </summary>
        Clockwise,

        /// <summary>
        /// Turns counter-clockwise, adding the keyframe's number of full turns.
        /// </summary>
        CClockwise,
    }
}
