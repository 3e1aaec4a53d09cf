/*
 * Moves, animates and draws one sprite particle that its manager removes when asked. Init resets
 * every field so an instance can be reused, and picks one of three lifetimes: a timed particle
 * blending colour and scale over a given time, a looping animation that lasts until the controller
 * reports its segment finished, or a one-shot animation whose lifetime is its frame count divided
 * by fps. Update moves and rotates it each call and asks the manager to remove it when its time
 * runs out or the animation finishes. Draw adds an optional followed position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Power
{
    public class ParticleCPU
    {
        public ParticleAnimationType type;
        public Anim anim;
        public AnimationController controller;

        public Color startColor, endColor;
        public Vector2 position;
        public Vector2 velocity;
        public float rotation;
        public float rotationSpeed;

        //Used for timed particles
        public float time, totalTime;
        public Vector2 startScale;
        public Vector2 endScale;

        /// <summary>
        /// Asked to remove this particle when its timer runs out or its animation segment finishes.
        /// </summary>
        private IParticleCPUManager manager;
        private bool lerpColors;
        private bool lerpScale;

        //Animation Rendering Data
        public SpriteEffects mirror;
        public Color color;
        public Vector2 scale;
        public Rectangle animRect;
        public Vector2 animOrigin;

        public IRelativePosition relativePosition;
        /// <summary>
        /// The controller is created once, with AnimationSegmentFinished as its finish callback and
        /// no event callback, and is reused across Init calls.
        /// </summary>
        public ParticleCPU(IParticleCPUManager manager)
        {
            this.manager = manager;

            //Create animation controller for animated particles
            controller = new AnimationController(AnimationSegmentFinished, null);
        }

        public virtual void Init(Anim anim, int fps, ParticleAnimationType type, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float rotationSpeed,
            float time, Color startColor, Color endColor, Vector2 startScale, Vector2 endScale, SpriteEffects mirror)
        {
            this.anim = anim;
            this.type = type;
            this.relativePosition = relativePosition;
            this.position = position;
            this.velocity = velocity;
            this.rotation = rotation;
            this.rotationSpeed = rotationSpeed;

            this.startColor = startColor;
            this.endColor = endColor;

            this.startScale = startScale;
            this.endScale = endScale;

            this.mirror = mirror;

            //Lerp Data
            lerpColors = startColor != endColor;
            lerpScale = startScale != endScale;

            //Animation Rendering Data
            color = startColor;
            scale = startScale;
            animRect = anim.GetRectangle();
            animOrigin = anim.GetOrigin();

            // The default case leaves time and totalTime as the previous use set them. For
            // NonLooped, 12 frames at 24 fps gives a lifetime of 0.5 seconds; with fps 0 the
            // division yields infinity, while the controller itself falls back to its default
            // rate.
            switch (type)
            {
                default:
                    break;
                case ParticleAnimationType.None:
                    this.time = 0;
                    this.totalTime = time;
                    break;
                case ParticleAnimationType.Looped:
                    // Reset drops the segment and frame left over from this particle's previous
                    // use before the new animation is set.
                    controller.Reset();
                    controller.NewSimpleAnimation(anim.TotalFrames, true, fps);
                    break;
                case ParticleAnimationType.NonLooped:
                    controller.Reset();
                    controller.NewSimpleAnimation(anim.TotalFrames, false, fps);
                    this.time = 0;
                    this.totalTime = (float)anim.TotalFrames / fps;
                    break;
            }
        }

        public virtual void Update(float elapsed)
        {
            position.X += velocity.X * elapsed;
            position.Y += velocity.Y * elapsed;
            rotation += rotationSpeed * elapsed;

            // Looped particles skip the timer, so their colour and scale stay at the start values
            // and only the controller's finish callback removes them.
            if (type == ParticleAnimationType.Looped)
            {
                controller.Update(elapsed);
                animRect = anim.GetRectangle(controller.currentFrame);
                animOrigin = anim.GetOrigin(controller.currentFrame);
            }
            else
            {
                time += elapsed;
                // lerpAmount runs from 0 to 1 over totalTime: with totalTime 2 and time 0.5 it is
                // 0.25. Above 1 the particle is removed and colour, scale and frame are left as
                // they were.
                float lerpAmount = time / totalTime;

                if (lerpAmount > 1f)
                {
                    manager.RemoveParticle(this);
                }
                else
                {
                    if (lerpColors)
                        color = Color.Lerp(startColor, endColor, lerpAmount);

                    if (lerpScale)
                        Vector2.Lerp(ref startScale, ref endScale, lerpAmount, out scale);

                    // Either the timer above or the controller's finish callback can trigger
                    // removal of a NonLooped particle, whichever comes first.
                    if (type == ParticleAnimationType.NonLooped)
                    {
                        controller.Update(elapsed);
                        animRect = anim.GetRectangle(controller.currentFrame);
                        animOrigin = anim.GetOrigin(controller.currentFrame);
                    }
                }
            }
        }

        public virtual void Draw(SpriteBatch spriteBatch, SpriteSheet sheet)
        {
            // The followed position is added only when drawing, so position stays an offset from
            // it; the sprite is drawn at layer depth 1.
            Vector2 pos = position;
            if (relativePosition != null)
            {
                pos += relativePosition.Position;
            }
            spriteBatch.Draw(sheet.Texture, pos, animRect, color,
                 rotation, animOrigin, scale, mirror, 1);
        }

        public void AnimationSegmentFinished(int segmentIndex, AnimationController controller)
        {
            manager.RemoveParticle(this);
        }

        /// <summary>
        /// Asks the controller to end the looping segment, either finishing at once or after an
        /// outro plays in later updates; its finish callback then removes the particle.
        /// </summary>
        public void EndLoop()
        {
            controller.EndSegment();
        }
    }
}
