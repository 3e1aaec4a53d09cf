/*
 * Draws the scrolling nebula background by sampling a 2048-pixel square texture that wraps, in two
 * passes: an additive detail layer, then a coarser layer through an optional effect. Each pass
 * sets a scale and an offset, maps the camera's top-left corner into texture space, and draws up
 * to four source rectangles when the sampled square crosses the texture's right or bottom edge. A
 * single eased fade value scales both passes and skips drawing when it is near zero. SetValues and
 * SetOffset write shared fields that VectorToSamplePos and DrawWrapped read, so both must be
 * called before each pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using Power;

namespace Solar2
{
    public class NebulaBase : IDrawableObject
    {
        /// <summary>
        /// Side length of the nebula texture in pixels; all sample coordinates are wrapped into the
        /// range 0 to 2047.
        /// </summary>
        const int textureSize = 2048;

        public World world;
        Texture2D nebulaTexture;
        SamplerState wrapSamplerState;

        /// <summary>
        /// Number of texture pixels drawn per side in one pass.
        /// </summary>
        int sampleSize;
        int sizeRequired;
        int sampleOffsetX;
        int sampleOffsetY;
        /// <summary>
        /// World units per texture pixel, equal to sizeRequired divided by sampleSize.
        /// </summary>
        float scaleUp;

        /// <summary>
        /// Random offsets give each world a different part of the texture. Next excludes its upper
        /// bound, so the detail offsets fall in 0 to 599 and the nebula offsets in 0 to 1799.
        /// </summary>
        int detailSampleOffsetX;
        int detailSampleOffsetY;
        int nebulaSampleOffsetX;
        int nebulaSampleOffsetY;
        /// <summary>
        /// Visibility of the whole nebula, where 1 is fully shown and 0 is hidden, eased over its
        /// transition time. It starts at 1 with no transition.
        /// </summary>
        EasedFloat blackFade = new EasedFloat(5f, Ease.quadEaseInOut);
        Color nebulaDrawColor = Color.White;
        float alphaFactor = 1f;

        public NebulaBase(World world)
        {
            this.world = world;
            nebulaTexture = world.epsilon.nebulaTexture;
            blackFade.AbsoluteValue = 1f;
            detailSampleOffsetX = Funk.R.Next(0, 600);
            detailSampleOffsetY = Funk.R.Next(0, 600);
            nebulaSampleOffsetX = Funk.R.Next(0, 1800);
            nebulaSampleOffsetY = Funk.R.Next(0, 1800);

            // Wrap addressing on all axes lets the texture repeat under the sampler as well.
            wrapSamplerState = new SamplerState();
            wrapSamplerState.AddressU = TextureAddressMode.Wrap;
            wrapSamplerState.AddressV = TextureAddressMode.Wrap;
            wrapSamplerState.AddressW = TextureAddressMode.Wrap;
            wrapSamplerState.Filter = TextureFilter.Anisotropic;
        }

        #region NebulaStuff

        public void SetValues(int sizeRequired, int sampleSize)
        {
            this.sampleSize = sampleSize;
            this.sizeRequired = sizeRequired;
            // For example, 6144 / 1720 gives about 3.57 world units per pixel, and 6144 / 252
            // gives about 24.4.
            scaleUp = (float)sizeRequired / sampleSize;
        }

        public void SetOffset(int offsetX, int offsetY)
        {
            sampleOffsetX = offsetX;
            sampleOffsetY = offsetY;
        }     

        /// <summary>
        /// Eases toward hidden over the given time. SetFadeIn eases back to shown, and
        /// SetAbsoluteFade jumps to a value with no easing.
        /// </summary>
        public void SetFadeOut(float fadeOutTime)
        {
            blackFade.TransitionTime = fadeOutTime;
            blackFade.Value = 0f;
        }

        public void SetFadeIn(float fadeInTime)
        {
            blackFade.TransitionTime = fadeInTime;
            blackFade.Value = 1f;
        }

        public void SetAbsoluteFade(float fade)
        {
            blackFade.AbsoluteValue = fade;
        }

        public void Update(float elapsed)
        {
            blackFade.Update(elapsed);
        }

        /// <summary>
        /// Maps a world position to a texture pixel: divide by scaleUp, round up, add the offset,
        /// then wrap into 0 to 2047. C# % keeps the sign, so negative results need the extra add.
        /// Example with scaleUp 3.5721 and offset 500: X of -10000 gives -2799.48, ceiling -2799,
        /// plus 500 is -2299, % 2048 is -251, and adding 2048 gives 1797.
        /// </summary>
        public void VectorToSamplePos(Vector2 pos, out int sampleX, out int sampleY)
        {
            sampleX = (int)Math.Ceiling(pos.X / scaleUp) + sampleOffsetX;
            sampleY = (int)Math.Ceiling(pos.Y / scaleUp) + sampleOffsetY;
            sampleX = sampleX % textureSize;
            sampleY = sampleY % textureSize;
            if (sampleX < 0) sampleX = textureSize + sampleX;
            if (sampleY < 0) sampleY = textureSize + sampleY;
        }

        #endregion

        public void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {
            // Below 0.01, both passes are skipped.
            if (blackFade.Value < 0.01f) return;
            nebulaDrawColor = new Color(255, 220, 255);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, wrapSamplerState, null,
                null, null, world.Camera.GetCameraMatrix());
            // alphaFactor is not reset before the second pass, so the fade scales that pass's
            // colour as well as the effect's FadeFactor.
            alphaFactor = 0.95f * blackFade.Value;
            // First pass: 1720 texture pixels stretched over 6144 world units and drawn
            // additively.
            SetValues(6144, 1720);
            SetOffset(detailSampleOffsetX, detailSampleOffsetY);
            DrawWrapped(spriteBatch, null);
            spriteBatch.End();

            // The second pass runs only when the effect exists.
            if (world.epsilon.nebulaEffect == null) return;
            world.epsilon.nebulaEffect.Parameters["FadeFactor"].SetValue(blackFade.Value);
            world.epsilon.nebulaEffect.Parameters["alphaFactor"].SetValue(0.95f);
            nebulaDrawColor = new Color(255, 140, 255);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, wrapSamplerState, null,
                null, world.epsilon.nebulaEffect, world.Camera.GetCameraMatrix());
            // Second pass: 252 pixels over the same 6144 units, so each pixel covers a much larger
            // area.
            SetValues(6144, 252);
            SetOffset(nebulaSampleOffsetX, nebulaSampleOffsetY);
            DrawWrapped(spriteBatch, null);
            spriteBatch.End();
        }

        /// <summary>
        /// Covers the view from the camera's top-left corner with one sampleSize square of the
        /// texture, split wherever it runs past the texture edge.
        /// </summary>
        public void DrawWrapped(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {
            Vector2 topLeft = world.Camera.CameraTopLeft();
            // differenceX is the position within one pixel cell, in the range (0, 1]; for example,
            // 279.95 gives 0.95. Shifting the draw back by that many cells keeps each texel at a
            // fixed world position as the camera moves, instead of sliding with it.
            float differenceX = (topLeft.X / scaleUp) - (float)Math.Ceiling(topLeft.X / scaleUp) + 1;
            float differenceY = (topLeft.Y / scaleUp) - (float)Math.Ceiling(topLeft.Y / scaleUp) + 1;
            Vector2 adjustFactor = new Vector2(differenceX * scaleUp, differenceY * scaleUp);

            int sampleX;
            int sampleY;
            VectorToSamplePos(topLeft, out sampleX, out sampleY);

            // Example: sampleX 1000 with sampleSize 1720 ends at 2720, which is 672 past the edge.
            // The first piece is therefore 1048 wide starting at 1000, and the second piece,
            // placed 1048 pixels times scaleUp to the right, is 672 wide and starts back at 0.
            // When both axes cross the edge, four pieces are needed.
            if (sampleX + sampleSize > textureSize && sampleY + sampleSize > textureSize)
            {
                int firstWidth = sampleX + sampleSize - textureSize;
                int firstHeight = sampleY + sampleSize - textureSize;
                Vector2 topRightOffset = new Vector2((sampleSize - firstWidth) * scaleUp, 0);
                Vector2 bottomLeftOffset = new Vector2(0, (sampleSize - firstHeight) * scaleUp);
                Vector2 bottomRightOffset = topRightOffset + bottomLeftOffset;
                int topRightX;
                int topRightY;
                VectorToSamplePos(topLeft + topRightOffset, out topRightX, out topRightY);
                int bottomLeftX;
                int bottomLeftY;
                VectorToSamplePos(topLeft + bottomLeftOffset, out bottomLeftX, out bottomLeftY);
                int bottomRightX;
                int bottomRightY;
                VectorToSamplePos(topLeft + bottomRightOffset, out bottomRightX, out bottomRightY);
                DrawNebula(spriteBatch, topLeft, adjustFactor, Vector2.Zero, sampleX, sampleY, sampleSize - firstWidth, sampleSize - firstHeight);
                DrawNebula(spriteBatch, topLeft, adjustFactor, topRightOffset, topRightX, topRightY, firstWidth, sampleSize - firstHeight);
                DrawNebula(spriteBatch, topLeft, adjustFactor, bottomLeftOffset, bottomLeftX, bottomLeftY, sampleSize - firstWidth, firstHeight);
                DrawNebula(spriteBatch, topLeft, adjustFactor, bottomRightOffset, bottomRightX, bottomRightY, firstWidth, firstHeight);
            }
            else if (sampleX + sampleSize > textureSize)
            {
                int firstWidth = sampleX + sampleSize - textureSize;
                Vector2 topRightOffset = new Vector2((sampleSize - firstWidth) * scaleUp, 0);
                int topRightX;
                int topRightY;
                VectorToSamplePos(topLeft + topRightOffset, out topRightX, out topRightY);
                DrawNebula(spriteBatch, topLeft, adjustFactor, Vector2.Zero, sampleX, sampleY, sampleSize - firstWidth, sampleSize);
                DrawNebula(spriteBatch, topLeft, adjustFactor, topRightOffset, topRightX, topRightY, firstWidth, sampleSize);
            }
            else if (sampleY + sampleSize > textureSize)
            {
                int firstHeight = sampleY + sampleSize - textureSize;
                Vector2 bottomLeftOffset = new Vector2(0, (sampleSize - firstHeight) * scaleUp);
                int bottomLeftX;
                int bottomLeftY;
                VectorToSamplePos(topLeft + bottomLeftOffset, out bottomLeftX, out bottomLeftY);
                DrawNebula(spriteBatch, topLeft, adjustFactor, Vector2.Zero, sampleX, sampleY, sampleSize, sampleSize - firstHeight);
                DrawNebula(spriteBatch, topLeft, adjustFactor, bottomLeftOffset, bottomLeftX, bottomLeftY, sampleSize, firstHeight);
            }
            else
            {
                // No edge is crossed, so one rectangle covers the view.
                DrawNebula(spriteBatch, topLeft, adjustFactor, Vector2.Zero, sampleX, sampleY, sampleSize, sampleSize);
            }
        }

        /// <summary>
        /// Draws one source rectangle scaled by scaleUp at topLeft plus its offset, minus the
        /// alignment shift, tinted by nebulaDrawColor times alphaFactor.
        /// </summary>
        public void DrawNebula(SpriteBatch spriteBatch, Vector2 topLeft, Vector2 adjustFactor,
            Vector2 positionOffset, int sampleX, int sampleY, int sampleWidth, int sampleHeight)
        {
            spriteBatch.Draw(nebulaTexture, topLeft + positionOffset - adjustFactor,
                new Rectangle(sampleX, sampleY, sampleWidth, sampleHeight),
                nebulaDrawColor * alphaFactor, 0f,
                Vector2.Zero,
                scaleUp, SpriteEffects.None, 1f);
        }
    }
}
