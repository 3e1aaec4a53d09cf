namespace Power
{
    /// <summary>
    /// The material of a polygon, used as an index into the PhysicsManager's per-material polygon lists
    /// and collision table.
    /// </summary>
    public enum Material
    {
        /// <summary>
        /// The material that every polygon has unless given another
        /// </summary>
        All
    }
}
