/*
 * Particle system for fragment debris, built on the GPU particle base class. The constructor only
 * forwards the ContentManager, and InitializeSettings fills in the settings. Up to 2000 particles,
 * which 0x7d0 encodes, can exist at once. Each has a duration of 5 with randomness 6, takes a
 * fifth of its emitter's velocity, spins up to 7 either way and stays between 3 and 12 in size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Power
{
    public class Fragments : ParticleGPUSystem
    {
        public Fragments(ContentManager content) : base(content)
        {
        }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/fragment";
            settings.MaxParticles = 0x7d0;
            settings.Duration = 5f;
            settings.DurationRandomness = 6f;
            settings.InputVelocityMultiplier = 0.2f;
            settings.MinVelocityX = -10f;
            settings.MaxVelocityX = 10f;
            settings.MinVelocityY = -10f;
            settings.MaxVelocityY = 10f;
            settings.EndVelocity = 0.8f;
            settings.MinRotateSpeed = -7f;
            settings.MaxRotateSpeed = 7f;
            settings.MinStartSize = 3f;
            settings.MaxStartSize = 12f;
            settings.MinEndSize = 3f;
            settings.MaxEndSize = 12f;
            settings.BlendState = BlendState.NonPremultiplied;
        }
    }
}
