/*
 * GPU particle system for body dust, configured once through InitializeSettings. It allows up to
 * 3000 particles lasting about three seconds with randomness, starting from a random velocity
 * within ±10 plus 80% of the input velocity. Particles rotate at up to ±0.5, grow from 5–40 to
 * 5–50 in size, and blend additively.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Power
{
    public class BodyDust : ParticleGPUSystem
    {
        public BodyDust(ContentManager content)
            : base(content)
        {
        }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = @"Particles/body_dust";
            settings.MaxParticles = 3000;
            settings.Duration = 3f;
            settings.DurationRandomness = 2.0f;
            settings.InputVelocityMultiplier = 0.8f;
            settings.MinVelocityX = -10f;
            settings.MaxVelocityX = 10f;
            settings.MinVelocityY = -10f;
            settings.MaxVelocityY = 10f;
            settings.EndVelocity = 0.1f;
            settings.MinRotateSpeed = -0.5f;
            settings.MaxRotateSpeed = .5f;
            settings.MinStartSize = 5;
            settings.MaxStartSize = 40;
            settings.MinEndSize = 5;
            settings.MaxEndSize = 50;
            // Additive blending makes overlapping dust brighter instead of covering it.
            settings.BlendState = BlendState.Additive;
        }
    }
}
