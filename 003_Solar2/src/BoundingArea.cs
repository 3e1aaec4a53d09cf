using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    /// <summary>
    /// A ring of dashes drawn in the world around a target (a body or a position): the area a mission or challenge
    /// asks the player to reach or to stay inside. The dashes make two rings turning against each other,
    /// the second ring SecondRingBuffer further out. It fades in when added and fades out when removed.
    /// </summary>
    public class BoundingArea : IDrawableObject
    {
        /// <summary>
        /// One full turn every 20 units of elapsed time; the second ring negates the angle, so it
        /// turns the other way at the same rate.
        /// </summary>
        private const float rotationSpeed = MathHelper.TwoPi / 20f;

        public BoundingAreaManager manager;

        /// <summary>
        /// Length of each dash
        /// </summary>
        public float LineWidth;
        /// <summary>
        /// Distance along the ring from one dash to the next
        /// </summary>
        public float BetweenLines;
        /// <summary>
        /// Thickness of the dashes, as a scale of the line sprite
        /// </summary>
        public float VerticalScale;
        /// <summary>
        /// How much further out the second ring is
        /// </summary>
        public float SecondRingBuffer;
        /// <summary>
        /// If true the area hides with the interface (BoundingAreaManager.Toggle)
        /// </summary>
        public bool FadesWithInterface;

        private GameObject target;
        private Vector2 targetPosition = Vector2.Zero;
        private Color color = Color.White;
        private float radius;
        private float rotation;

        private EasedFloat alpha = new EasedFloat(0.5f, Ease.quadEaseIn);
        private bool isRemoving;
        private float interfaceAlpha = 1f;

        public BoundingArea(BoundingAreaManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Starts the area around a target; the ring keeps radius away from the target's edge.
        /// </summary>
        public void Activate(GameObject target, Color color, float radius)
        {
            this.target = target;
            // Clear the stored position; GetTargetPosition reads the target whenever one is set.
            targetPosition = Vector2.Zero;
            Activate(color, radius);
        }

        public void Activate(Vector2 targetPosition, Color color, float radius)
        {
            SetTarget(targetPosition);
            Activate(color, radius);
        }

        private void Activate(Color color, float radius)
        {
            this.color = color;
            this.radius = radius;

            // The style resets on every activation because pooled areas are reused; callers that
            // want another style must set it after adding the area.
            LineWidth = 40f;
            BetweenLines = 30f;
            VerticalScale = 1f;
            SecondRingBuffer = 10f;
            FadesWithInterface = false;

            rotation = 0f;
            isRemoving = false;
            // Jump to fully transparent, then ease up to 1 over 0.5, so every reuse fades in from
            // nothing.
            alpha.AbsoluteValue = 0;
            alpha.Value = 1;
        }

        /// <summary>
        /// Moves the area to a position (it no longer follows a target).
        /// </summary>
        public void SetTarget(Vector2 targetPosition)
        {
            target = null;
            this.targetPosition = targetPosition;
        }

        public Vector2 GetTargetPosition()
        {
            if (target == null)
            {
                return targetPosition;
            }
            return target.position;
        }

        /// <summary>
        /// Fades the area away, then gives it back to the manager.
        /// </summary>
        public void Remove()
        {
            // A second call is ignored, so it cannot restart a fade already under way.
            if (isRemoving)
            {
                return;
            }
            // Keep the target's last position so the ring fades out where the target was, not at a
            // stale stored point.
            if (target != null)
            {
                targetPosition = target.position;
            }
            target = null;
            isRemoving = true;
            alpha.Value = 0;
        }

        public void Update(float elapsed, float interfaceAlpha)
        {
            this.interfaceAlpha = interfaceAlpha;

            // A target that stops being active starts the fade-out at its last position.
            if (target != null && !target.isActive)
            {
                Remove();
            }

            alpha.Update(elapsed);
            rotation += rotationSpeed * elapsed;

            // The area is handed back once it is nearly invisible, under 0.01, not exactly 0.
            if (isRemoving && alpha.Value < 0.01f)
            {
                manager.ReturnObject(this);
            }
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
        {
            // Only areas that fade with the interface are multiplied by the manager's transition.
            float drawAlpha = FadesWithInterface ? alpha.Value * interfaceAlpha : alpha.Value;

            // With a target, radius is measured from its edge: target radius 50 and radius 20 put
            // the ring at 70.
            float ringRadius = target == null ? radius : target.radius + radius;
            Vector2 center = GetTargetPosition();

            Rectangle lineRect = spritesheet.GetAnimRect((int)GameplaySheet.orbit);
            Vector2 origin = new Vector2(lineRect.Width / 2f, lineRect.Height / 2f);
            // X stretches the sprite to LineWidth; Y is a plain scale of the sprite's height.
            Vector2 scale = new Vector2(LineWidth / lineRect.Width, VerticalScale);

            // every other dash goes on the second ring, turning the other way
            int numLines = (int)(ringRadius * MathHelper.TwoPi / BetweenLines);
            // An even count lets dashes alternate evenly between the two rings: radius 110 gives
            // 691.2 / 30 = 23 dashes, which becomes 22.
            if (numLines % 2 == 1)
            {
                numLines--;
            }

            for (int i = 0; i < numLines; i++)
            {
                float lineRadius = ringRadius;
                float lineAlpha = drawAlpha;
                float angle = (i / (float)numLines) * MathHelper.TwoPi + rotation;
                if (i % 2 == 1)
                {
                    lineRadius += SecondRingBuffer;
                    lineAlpha *= 0.9f;
                    angle = -angle;
                }

                // A quarter turn keeps a sprite whose length runs along X tangent to the ring.
                spriteBatch.Draw(spritesheet.Texture, center + Funk.Polar(angle, lineRadius), lineRect,
                    color * lineAlpha, angle + MathHelper.PiOver2, origin, scale, SpriteEffects.None, 1f);
            }
        }
    }
}
