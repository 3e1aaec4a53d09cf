namespace Power
{
    /// <summary>
    /// A MusicHandler follows the game's music through its Segments: a segment's intro plays once,
    /// then its loop repeats, and its outro ends it (see Segment). The position is kept in frames at
    /// the segment's frames per second, stepped the same way an AnimationController steps animation
    /// segments. The first segment starts when the handler is created; a handler made without
    /// segments has no music to follow.
    /// </summary>
    public class MusicHandler
    {
        private AnimationController controller = new AnimationController();

        /// <summary>
        /// Creates a handler of the provided music segments and starts the first one from its intro.
        /// </summary>
        public MusicHandler( Segment[] segments )
        {
            controller.NewSegments( segments );
            // The check guards only the start. Null still goes to NewSegments, and an empty array
            // passes the check and still asks for segment 0.
            if ( segments != null )
            {
                controller.SetSegmentIndex( 0, true, true, 0 );
            }
        }

        /// <summary>
        /// Moves the music position forward.
        /// </summary>
        /// <param name="elapsed">The time in seconds that has passed since the last update call.</param>
        public void Update( float elapsed )
        {
            // Takes seconds; the controller steps frames at the segment's rate.
            controller.Update( elapsed );
        }
    }
}
