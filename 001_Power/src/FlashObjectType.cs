namespace Power
{
    /// <summary>
    /// The kind of a FlashObject.
    /// </summary>
    public enum FlashObjectType
    {
        /// <summary>
        /// A plain object with a position, rotation, scale and color.
        /// </summary>
        Object,

        /// <summary>
        /// A sprite sheet animation (FlashGraphic).
        /// </summary>
        Graphic,

        /// <summary>
        /// A polygon from the polygon library (FlashPolygon).
        /// </summary>
        Polygon,

        /// <summary>
        /// A nested timeline (FlashTimelineObject).
        /// </summary>
        Container,
    }
}
