/*
 * One square cell of the scrolling star background. It holds the world position that
 * Quadrants.Update assigns, a random mirror, and a list of randomly placed sprites that the owning
 * Quadrants regenerates on Activate and Shifted.
 */
using System.Collections.Generic;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Solar2
{
    public class QuadrantTile : ITile, IDrawableObject
    {
        public Vector2 worldPosition = Vector2.Zero;
        public Quadrants quadrants;

        private SpriteEffects tileFlip = Funk.RandMirror();
	    private List<QuadrantGraphic> backgroundGraphics = new List<QuadrantGraphic>(20);
        private List<QuadrantGraphic> nebulaGraphics = new List<QuadrantGraphic>(10);
        public Rectangle starsRect;

        /// <summary>
        /// Must run before Draw or Shifted, since both read quadrants.
        /// </summary>
        public void Activate(Quadrants quadrants)
        {
            this.quadrants = quadrants;
            this.starsRect = quadrants.GetStarsRectangle();
            quadrants.UpdateBackgroundGraphics(ref this.backgroundGraphics);
        }

        public void Shifted()
        {
            quadrants.UpdateBackgroundGraphics(ref this.backgroundGraphics);
            tileFlip = Funk.RandMirror();
        }

        public void AddBackgroundGraphic(QuadrantGraphic graphic)
        {
            backgroundGraphics.Add(graphic);
        }

        // Interface IDrawableObject
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, float localAlpha)
        {
            // Culls with a 1600-unit square starting 50 units before the tile corner, a margin
            // around the 1500-unit tile. The star texture is darkened toward black by localAlpha,
            // while the sprites on top scale their colour by it instead.
            if (!quadrants.world.Camera.OnScreen(worldPosition-new Vector2(50f,50f), 1600, 1600))
                return;

            Color col = Color.Lerp(Color.Black, Color.White, localAlpha);
            spriteBatch.Draw(spritesheet.Texture, worldPosition, starsRect, col, 0, Vector2.Zero, 2, tileFlip, 1);

            for (int i = 0; i < backgroundGraphics.Count; i++)
            {
                QuadrantGraphic graphic = backgroundGraphics[i];
                spriteBatch.Draw(spritesheet.Texture, worldPosition + graphic.relativePosition, graphic.animRect, graphic.color*localAlpha,
                                 graphic.rotation, graphic.origin, graphic.scale, graphic.spriteEffects, 1);
            }
        }

        /// <summary>
        /// Empty overload; Quadrants draws tiles through the version that takes an alpha.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
        {
        }
    }
}
