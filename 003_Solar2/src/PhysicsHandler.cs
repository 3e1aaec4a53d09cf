namespace Solar2 {
    /// <summary>
    /// Keeps the world passed at construction; nothing shown reassigns it afterwards.
    /// </summary>
    public class PhysicsHandler {
        World world;
        
        /// <summary>
        /// Construct the physics handler with the world
        /// </summary>
        public PhysicsHandler(World world) {
            this.world = world;
        }
    }
}
