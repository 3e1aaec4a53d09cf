namespace Power
{
    /// <summary>
    /// Called by an AnimationController when its segment has finished playing.
    /// </summary>
    /// <param name="segmentIndex">The index of the segment in the controller's segments, or -1 for a simple animation</param>
    /// <param name="controller">The controller that played it</param>
    public delegate void AnimationSegmentFinished(int segmentIndex, AnimationController controller);

    /// <summary>
    /// Called by an AnimationController when its segment reaches one of its event frames.
    /// </summary>
    /// <param name="segmentIndex">The index of the segment in the controller's segments</param>
    /// <param name="frame">The frame reached</param>
    /// <param name="controller">The controller that plays it</param>
    public delegate void AnimationSegmentEvent(int segmentIndex, int frame, AnimationController controller);
}
