/*
 * Sets up a GPU particle system for short spark bursts. Each particle lives exactly 0.8 s, since
 * the duration has no randomness. It starts moving at up to 14 on each axis in either direction
 * and shrinks from a size of 1–6 to 0.1–0.5. Particles never rotate, and additive blending
 * brightens overlapping sparks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
    public class CutsceneSpark : ParticleGPUSystem
    {

        public CutsceneSpark(ContentManager content) : base(content) { }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/ship_spark";

            // This caps how many particles can be alive at once.
            settings.MaxParticles = 14000;

            settings.Duration = .8f;
            settings.DurationRandomness = 0f;

            settings.InputVelocityMultiplier = 1;

            settings.MinVelocityX = -14f;
            settings.MaxVelocityX = 14f;

            settings.MinVelocityY = -14f;
            settings.MaxVelocityY = 14f;

            settings.EndVelocity = .7f;

            //rotation over lifetime
            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            //size over lifetime
            settings.MinStartSize = 1;
            settings.MaxStartSize = 6;
            settings.MinEndSize = 0.1f;
            settings.MaxEndSize = 0.5f;

            settings.BlendState = BlendState.Additive;
        }
    }
}
