/*
 * Configures a GPU particle system for ship exhaust: up to 6000 additive particles that each live
 * 0.4 seconds, with a random velocity between -14 and 14 on each axis.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
    public class ShipExhaust : ParticleGPUSystem
    {
        public ShipExhaust(ContentManager content)
            : base(content)
        { }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/ai_bullet";
            settings.MaxParticles = 6000;

            settings.Duration = 0.4f;
            // No duration randomness and equal minimum and maximum sizes and rotate speeds give
            // every particle the same lifetime, a constant size of 2, and no spin.
            settings.DurationRandomness = 0f;
            settings.InputVelocityMultiplier = 1f;
            settings.MinVelocityX = -14f;
            settings.MaxVelocityX = 14f;
            settings.MinVelocityY = -14f;
            settings.MaxVelocityY = 14f;
            settings.EndVelocity = 1f;
            settings.MinRotateSpeed = 0f;
            settings.MaxRotateSpeed = 0f;
            settings.MinStartSize = 2f;
            settings.MaxStartSize = 2f;
            settings.MinEndSize = 2f;
            settings.MaxEndSize = 2f;
            settings.BlendState = BlendState.Additive;
        }
    }
}
