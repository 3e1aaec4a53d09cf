/*
 * Draws one frame of a sprite-sheet animation as a node of a Flash-style timeline, with position,
 * rotation, scale, flip and tint taken from the FlashObject transform chain. The constructor
 * stores only the sheet name. InitializeGraphics must run before Draw to resolve the Anim and
 * SpriteSheet through the GraphicsManager. Draw records the relative frame in the base class, maps
 * it to a frame of the animation, and hands the source rectangle and composed transform to
 * SpriteBatch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using PowerRuntime;

namespace Power
{
    public class FlashGraphic : FlashObject
    {
        private string sheet;
        public string Sheet
        {
            get { return sheet; }
        }
        /// <summary>
        /// Null until InitializeGraphics runs. It is looked up by sheet name plus this object's
        /// name.
        /// </summary>
        private Anim anim;
        private SpriteSheet spriteSheet;
        
        public FlashGraphic(FlashGraphicContent content, FlashKeyFrame keyFrame, FlashObject parent)
            : base(content, keyFrame, parent)
        {
            type = FlashObjectType.Graphic;
            sheet = content.Sheet;
        }

        public void InitializeGraphics(GraphicsManager graphicsManager)
        {
            anim = graphicsManager.GetAnim(sheet, name);
            spriteSheet = graphicsManager.GetSheetOnName(sheet);
        }

        public override void Draw(SpriteBatch spriteBatch, int relativeFrame)
        {
            // Must come first: it stores relativeFrame as CurrentRelativeFrame, which children of
            // this node read when composing their transforms.
            base.Draw(spriteBatch, relativeFrame);

            // With FlashAnimationType.None the frame stays at currentFrame. Once clamps to the
            // last frame: currentFrame 3, relativeFrame 10, 8 frames gives 13, clamped to 7. Loop
            // wraps instead: (3 + 10) % 8 = 5.
            int drawFrame = currentFrame;
            switch (animation)
            {
                case FlashAnimationType.Once:
                    drawFrame = drawFrame + relativeFrame;
                    if (drawFrame >= anim.TotalFrames)
                        drawFrame = anim.TotalFrames - 1;
                    break;
                case FlashAnimationType.Loop:
                    drawFrame = (drawFrame + relativeFrame) % anim.TotalFrames;
                    break;

            }

            Rectangle rectangle = anim.GetRectangle(drawFrame);
            SpriteEffects effects = GetFlip(relativeFrame);
            Color color = GetColor(relativeFrame);
            // The tint is scaled by its own alpha fraction, so every channel, alpha included, is
            // multiplied again. For example, A = 128 scales each channel by about 0.5.
            float multiAlpha = (float)color.A / 255f;
            // The frame's origin goes through Funk.FlippedOrigin with the same effects and
            // rectangle, so a horizontally flipped sprite still rotates around its origin. Layer
            // depth is fixed at 0.
            spriteBatch.Draw(spriteSheet.Texture, GetPosition(relativeFrame), rectangle, color * multiAlpha, GetRotation(relativeFrame),
                Funk.FlippedOrigin(effects, anim.GetOrigin(drawFrame), rectangle), GetScale(relativeFrame), effects, 0f);
        }
    }
}
