namespace Power
{
    /// <summary>
    /// Sets some basic physics things like gravity.
    /// </summary>
    public class PhysicsSettings
    {
        /// <summary>
        /// Defaults are gravity 15 and steepFactor 0.5. Both are public and writable.
        /// </summary>
        public float gravity = 15, steepFactor = .5f;

        public PhysicsSettings()
        {

        }
    }
}
