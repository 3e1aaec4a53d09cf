/*
 * Configures a GPU particle system for ship smoke. Up to 2000 particles last about a second with
 * randomised duration and take 0.4 of the input velocity plus up to ±20 on each axis. They grow
 * from size 5 to between 30 and 60.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Power;

namespace Power {
	public class ShipSmoke : ParticleGPUSystem {

		public ShipSmoke(ContentManager content) : base(content) { }

		protected override void InitializeSettings(ParticleGPUSettings settings) {
			settings.TextureName = "Particles/ship_smoke";

			settings.MaxParticles = 2000;

			settings.Duration = 1f;

			settings.DurationRandomness = 1.5f;

			settings.InputVelocityMultiplier = 0.4f;

			settings.MinVelocityX = -20;
			settings.MaxVelocityX = 20;

			settings.MinVelocityY = -20;
			settings.MaxVelocityY = 20;

			settings.EndVelocity = 0.2f;

			settings.MinRotateSpeed = -1;
			settings.MaxRotateSpeed = 1;

			settings.MinStartSize = 5;
			settings.MaxStartSize = 5;

			settings.MinEndSize = 30;
			settings.MaxEndSize = 60;

			// Additive blending adds each particle's colour onto what lies behind, so overlapping
			// smoke brightens rather than covering.
			settings.BlendState = BlendState.Additive;
		}

	}
}
