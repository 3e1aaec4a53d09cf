/*
 * Configures the particle system that ParticleFactory fills through CreateElectrics. It loads the
 * ship electrics texture, holds up to 100 particles with a fixed duration of 1, and sets all
 * velocity ranges to zero. Particles spin randomly, use additive blending, and have start and end
 * sizes drawn from the same 40 to 70 range.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
    public class ShipElectric : ParticleGPUSystem
    {
        public ShipElectric(ContentManager content)
        : base(content)
        {
        }

        protected override void InitializeSettings (ParticleGPUSettings settings)
		{
			settings.TextureName = "Particles/ship_electrics";
			settings.MaxParticles = 100;

			settings.Duration = 1f;
			settings.DurationRandomness = 0; 
			
			settings.InputVelocityMultiplier = 0;
			settings.MinVelocityX = 0F;
			settings.MaxVelocityX = 0F;
			settings.MinVelocityY = 0F;
			settings.MaxVelocityY = 0F;
			
			// Every velocity range above is zero.
			settings.EndVelocity = 0.1f; 
			
			settings.MinRotateSpeed = -10;
			settings.MaxRotateSpeed = 10;
			
			settings.MinStartSize = 40F;
			settings.MaxStartSize = 70F;
			
			settings.MinEndSize = 40F;
			settings.MaxEndSize = 70F;

			settings.BlendState = BlendState.Additive;
		}
    }
}
