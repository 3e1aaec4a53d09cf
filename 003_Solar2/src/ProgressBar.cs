/*
 * Draws a horizontal bar whose filled width follows an eased ratio kept in progressEase.
 * InitProgress assigns the clamped ratio through AbsoluteValue and UpdateProgress through Value;
 * Update advances the eases each frame. Only the Draw overload with position, scale and alpha
 * renders: a grey lower sprite, then the upper sprite cropped to the eased width.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Content;

namespace Solar2
{
    public class ProgressBar : IDrawableObject
    {
        private bool isComposition;

        private DynamicEasedFloat progressEase = new DynamicEasedFloat(8);
        private DynamicEasedFloat rightProgressEase = new DynamicEasedFloat(8);

        private Color barColor = Color.White;

        public ProgressBar(bool isComposition, Color barColor)
        {
            this.isComposition = isComposition;
            this.barColor = barColor;

            progressEase.AbsoluteValue = 0;
            rightProgressEase.AbsoluteValue = 0;
        }

        public void InitProgress(float ratio)
        {
            // Ratios outside 0..1 are clamped, so 1.4 becomes 1 and -0.2 becomes 0.
            this.progressEase.AbsoluteValue = MathHelper.Clamp(ratio, 0, 1);           
        }

        public void UpdateProgress(float ratio)
        {
            this.progressEase.Value = MathHelper.Clamp(ratio, 0, 1);
        }

        public void Update(float elapsed)
        {
            progressEase.Update(elapsed);
            rightProgressEase.Update(elapsed);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            // This overload only throws, so callers must use the one that takes a position, scale
            // and alpha.
            throw new NotImplementedException("Can't call this in progress bar, needs position");
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, Vector2 localPosition, float localScale, float localAlpha)
        {
            Anim barAnim = spriteSheet.GetAnim((int)MenuSheet.interface_bar_lower);
            Anim bar2Anim = spriteSheet.GetAnim((int)MenuSheet.interface_bar_upper);

            // The lower sprite is tinted light grey as the empty track. The fill is drawn second
            // with the same position, scale and depth, so it goes on top when the batch draws in
            // call order.
            spriteBatch.Draw(spriteSheet.Texture, localPosition, barAnim.GetRectangle(), Color.LightGray * localAlpha, 0, Vector2.Zero, localScale, SpriteEffects.None, 1);
            Rectangle barRectangle = bar2Anim.GetRectangle();
            // The fill width is the eased ratio times 100 source pixels, rounded: 0.456 gives 46.
            // X is left alone, so the crop grows from the left edge.
            barRectangle.Width = (int)Math.Round(progressEase.Value * 100);
            spriteBatch.Draw(spriteSheet.Texture, localPosition, barRectangle, barColor * localAlpha, 0, Vector2.Zero, localScale, SpriteEffects.None, 1);

           
        }
    }
}
