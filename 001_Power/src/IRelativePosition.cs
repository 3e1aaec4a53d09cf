using Microsoft.Xna.Framework;

namespace Power
{
    /// <summary>
    /// Something with a position in the world that other things (such as particles) can follow,
    /// placing themselves relative to it.
    /// </summary>
    public interface IRelativePosition
    {
        /// <summary>
        /// Getter only: followers can read the target's position but can never move it.
        /// </summary>
        Vector2 Position { get; }
    }
}
