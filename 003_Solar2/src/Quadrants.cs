/*
 * Builds and drives a parallax background layer made of a 6 by 6 grid of 1500-unit QuadrantTiles,
 * each filled with 5 to 11 random star sprites. The constructor adds every tile to this depth
 * container, activates each one against this instance and places the grid at the start position,
 * along with a faint title sprite there. Each Update relocates the grid around the camera with a
 * parallax offset, writes every tile's world position and advances the black fade. Draw passes the
 * fade times alphaFactor to each tile as its alpha.
 */
using System;
using System.Collections.Generic;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Solar2
{
    public class Quadrants : BasicDepthContainer<QuadrantTile>
    {
        public World world;
        private TileManager<QuadrantTile> tiles;
        private List<QuadrantTile> allTiles;
        /// <summary>
        /// Overall brightness of the layer; it starts at 1 so the background shows at once, and
        /// values near 0 hide it.
        /// </summary>
        private EasedFloat blackFade = new EasedFloat(5, Ease.quadEaseInOut);
        private QuadrantGraphic titleGraphic;
        public float parallaxFactor = 1f;
        public float alphaFactor = 1f;
        public static bool DebugDrawQuadrants = true;

		/// <summary>
		/// Quadrants are the backgrounds that constantly update around the player.
		/// To have a giant mass of graphics that surround the player and move with the camera.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="parallaxFactor"></param>
        public Quadrants(World world, float parallaxFactor, float alphaFactor)
		{
            this.world = world;
            this.parallaxFactor = parallaxFactor;
            this.alphaFactor = alphaFactor;
            blackFade.AbsoluteValue = 1;
            tiles = new TileManager<QuadrantTile>(1500f, 6,6);
            allTiles = tiles.GetAllTiles();

            // add all of the tiles to this depthcontainer
            for (int i = 0; i < allTiles.Count; i++)
                AddObject(allTiles[i]);

            // Activation runs after world is set, because each tile's Activate calls back into
            // GetStarsRectangle and UpdateBackgroundGraphics, which read world.
            for (int i = 0; i < allTiles.Count; i++)
                allTiles[i].Activate(this);

            tiles.UpdateTileLocations(World.Start_Position);

            titleGraphic = new QuadrantGraphic();
            SpriteSheet cstars = world.Graphics.GetSheetOnName("backgrounds");
            titleGraphic.animRect = cstars.GetAnimRect((int)BackgroundsSheet.background_title);
            // The title sprite uses this fixed world position directly, so it gets no parallax
            // offset, unlike the tiles.
            titleGraphic.relativePosition = World.Start_Position;
            titleGraphic.color = Color.White * 0.26f;
            titleGraphic.scale = 2.4f;
            titleGraphic.spriteEffects = SpriteEffects.None;
            titleGraphic.origin = cstars.GetAnimOrigin((int)BackgroundsSheet.background_title);
        }

        /// <summary>
        /// Starts an eased transition of the fade toward 0 over the given time; SetFadeIn does the
        /// same toward 1.
        /// </summary>
        public void SetFadeOut(float fadeOutTime)
        {
            this.blackFade.TransitionTime = fadeOutTime;
            this.blackFade.Value = 0f;
        }

        public void SetFadeIn(float fadeInTime)
        {
            this.blackFade.TransitionTime = fadeInTime;
            this.blackFade.Value = 1f;
        }

        public void SetAbsoluteFade(float fade)
        {
            this.blackFade.AbsoluteValue = fade;
        }

        public Rectangle GetStarsRectangle()
        {
            Anim anim = this.world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.startexture);
            return anim.GetRectangle();
        }

        public Anim GetRandomBackground()
        {
            // Next(16) returns 0 to 15, so one of the sixteen star sprites is picked and the
            // default case is not reached.
            switch (world.random.Next(16))
            {
                case 0: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars1);
                case 1: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars2);
                case 2: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars3);
                case 3: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars4);
                case 4: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars5);
                case 5: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars6);
                case 6: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars7);
                case 7: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars8);
                case 8: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars9);
                case 9: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars10);
                case 10: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars11);
                case 11: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars12);
                case 12: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars13);
                case 13: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars14);
                case 14: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars15);
                case 15: return world.Graphics.GetAnim("backgrounds", (int)BackgroundsSheet.stars16);
                default: throw new Exception("Wa");
            }
        }

        /// <summary>
        /// Replaces the list's contents in place with Next(5, 12) sprites, that is 5 to 11, since
        /// the upper bound is exclusive.
        /// </summary>
        public void UpdateBackgroundGraphics(ref List<QuadrantGraphic> graphics)
        {
            graphics.Clear();

            int amount = world.random.Next(5, 12);
            for (int i=0; i < amount; i++)
            {
                QuadrantGraphic graphic = new QuadrantGraphic();
                graphic.animRect = GetRandomBackground().GetRectangle();
                graphic.rotation = Funk.RandAngle();
                graphic.color = Color.White*.8f;
                graphic.scale = Funk.RandFloat(.8f, 1.2f);

                // r is half the sprite rectangle's diagonal, and positions are drawn from r to
                // 1500 − r on each axis, so an unscaled sprite rotated about its centre stays
                // inside the tile. A 200 by 100 rectangle gives r ≈ 111.8 and a range of about
                // 111.8 to 1388.2.
                float r = (float)Math.Sqrt(Math.Pow((double)(graphic.animRect.Width/2f), 2) + Math.Pow((double)(graphic.animRect.Height/2f), 2));
                graphic.relativePosition = Funk.RandPosition(r, 1500 - r, r, 1500 - r);
                graphic.spriteEffects = Funk.RandMirror();
                graphic.origin = new Vector2(graphic.animRect.Width/2f, graphic.animRect.Height/2f);

                graphics.Add(graphic);
            }
        }

        /// <summary>
        /// Hides rather than overrides the base Update, so it runs only when called through a
        /// Quadrants reference.
        /// </summary>
        public new void Update(float elapsed)
        {
            Vector2 cameraOffset = world.Camera.CameraCenter() * parallaxFactor;
            // The offset is added to the point the grid is laid out around and then subtracted
            // from every tile, which produces the parallax. With parallaxFactor 0.5 and camera
            // centre (1000, 0), the offset is (500, 0): the grid is placed around (1500, 0) and
            // each tile is drawn 500 units left of its grid slot.
            tiles.UpdateTileLocations(world.Camera.CameraCenter()+cameraOffset);
            blackFade.Update(elapsed);

            for (int x = 0; x < tiles.gridWidth; x++)
            {
                for (int y = 0; y < tiles.gridHeight; y++)
                {
                    QuadrantTile tile = tiles.GetTileAt(x, y);
                    tile.worldPosition = tiles.GridPosition;
                    tile.worldPosition.X += x*tiles.tileSize;
                    tile.worldPosition.Y += y*tiles.tileSize;
                    tile.worldPosition -= cameraOffset;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            // Below 0.01 the whole layer, title included, is skipped.
            if (blackFade.Value < 0.01f)
                return;

            for (int i = 0; i < objects.Count; i++)
                objects[i].Draw(spriteBatch, spriteSheet, blackFade.Value*alphaFactor);

            // Draw title graphic
            if (!world.Camera.OnScreen(World.Start_Position, 2000))
                return;

            // Drawn only while Camera.OnScreen accepts the start position at size 2000, faded by
            // the same alpha as the tiles.
            spriteBatch.Draw(spriteSheet.Texture, titleGraphic.relativePosition, titleGraphic.animRect, titleGraphic.color * (blackFade.Value*alphaFactor),
                             titleGraphic.rotation, titleGraphic.origin, titleGraphic.scale, titleGraphic.spriteEffects, 1);
        }
    }
}
