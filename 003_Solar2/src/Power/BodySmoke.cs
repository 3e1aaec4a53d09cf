/*
 * Configures a GPU particle system for additive smoke puffs: up to 2000 particles, each lasting
 * about a second, with random velocity within ±30 on each axis plus 0.4 of the input velocity.
 * Puffs start at size 5 and grow to between 60 and 120, and they spin at up to one unit either
 * way.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
    public class BodySmoke : ParticleGPUSystem
    {
        public BodySmoke(ContentManager content)
            : base(content)
        {
        }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/explosion_particle";
            settings.MaxParticles = 2000;
            settings.Duration = 1f;
            settings.DurationRandomness = 1f;
            settings.InputVelocityMultiplier = 0.4f;
            settings.MinVelocityX = -30.0f;
            settings.MaxVelocityX = 30.0f;
            settings.MinVelocityY = -30.0f;
            settings.MaxVelocityY = 30.0f;
            settings.EndVelocity = 0;
            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;
            settings.MinStartSize = 5;
            settings.MaxStartSize = 5;
            settings.MinEndSize = 60;
            settings.MaxEndSize = 120;
            settings.BlendState = BlendState.Additive;
        }
    }
}
