/*
 * Acts as a drawable object that, on each draw, has DebugShapeRenderer render with the world
 * camera's projection matrix.
 */
using Power;
using Solar2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public class FullOrbitHelper : IDrawableObject
    {
        World world;

        public FullOrbitHelper(World world)
        {
            this.world = world;
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {
            // The sprite batch and sheet go unused; a fixed 1/60 second step and an identity view
            // matrix are passed whatever the real frame time.
            DebugShapeRenderer.Draw(1 / 60f, Matrix.Identity, world.Camera.GetProjectionMatrix());
        }
    }
}
