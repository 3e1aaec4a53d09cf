namespace Power
{
    /// <summary>
    /// How the GraphicsManager prepares the SpriteBatch for an object before calling its Draw.
    /// Objects next to each other with the same method share one SpriteBatch session.
    /// </summary>
    public enum DrawMethod
    {
        /// <summary>
        /// The manager ends its SpriteBatch and begins none: the object begins and ends its own
        /// drawing (or draws without a SpriteBatch at all).
        /// </summary>
        NoSpriteBatch,

        /// <summary>
        /// Opaque drawing, no blending.
        /// </summary>
        NoBlend,

        /// <summary>
        /// Alpha blended drawing.
        /// </summary>
        AlphaBlend,

        /// <summary>
        /// Additive drawing, for glows.
        /// </summary>
        AdditiveBlend,

        /// <summary>
        /// The usual way world objects are drawn: alpha blended.
        /// </summary>
        Normal = AlphaBlend,

        /// <summary>
        /// Same as AdditiveBlend.
        /// </summary>
        Additive = AdditiveBlend,

        /// <summary>
        /// World layers drawn under the particles (orbits, bounding areas): alpha blended.
        /// Where they end up is decided by the depth they were added at.
        /// </summary>
        BeforeParticles = AlphaBlend,

        /// <summary>
        /// Interface layers drawn over the world whether it is paused or not. They set up their
        /// own SpriteBatch sessions, so the manager begins none for them.
        /// </summary>
        PausedWorld = NoSpriteBatch
    }

    /// <summary>
    /// Which camera matrix the GraphicsManager gives the SpriteBatch for an object.
    /// </summary>
    public enum CameraMethod
    {
        /// <summary>
        /// Screen space: the identity matrix.
        /// </summary>
        NoCamera,

        /// <summary>
        /// The half camera matrix (used for distant layers that move at half speed).
        /// </summary>
        HalfCamera,

        /// <summary>
        /// The full camera matrix.
        /// </summary>
        Camera,

        /// <summary>
        /// Same as Camera: moved and zoomed with the world camera.
        /// </summary>
        AffectedByCamera_NonHalf = Camera,

        /// <summary>
        /// Same as NoCamera: drawn in screen space.
        /// </summary>
        NotAffectedByCamera = NoCamera
    }

    /// <summary>
    /// Asked by the GraphicsManager before drawing an object; returning false skips the object this frame.
    /// </summary>
    public delegate bool ShouldDraw();
}
