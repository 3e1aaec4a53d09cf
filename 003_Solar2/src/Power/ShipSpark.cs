/*
 * Sets up a GPU particle system for ship sparks: additively blended and capped at 1000 particles,
 * with lifetimes around 1.5 s plus randomness. Each spark gets a random ±40 velocity per axis plus
 * 0.4 of the emitter's velocity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Power;

namespace Power {
    public class ShipSpark : ParticleGPUSystem {
        public ShipSpark(ContentManager content)
            : base(content) {
        }
        protected override void InitializeSettings(ParticleGPUSettings settings) {
            settings.TextureName = "Particles/ship_spark";
            settings.MaxParticles = 1000;
            settings.Duration = 1.5f;
            settings.DurationRandomness = 2;
            settings.InputVelocityMultiplier = 0.4f;
            settings.MinVelocityX = -40;
            settings.MaxVelocityX = 40;
            settings.MinVelocityY = -40;
            settings.MaxVelocityY = 40;
            // End velocity 0 and zero rotate speed: sparks slow to a stop and never spin, while
            // their size stays between 1 and 5.
            settings.EndVelocity = 0;
            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;
            settings.MinStartSize = 1;
            settings.MaxStartSize = 5;
            settings.MinEndSize = 1;
            settings.MaxEndSize = 5;

            settings.BlendState = BlendState.Additive;
        }
    }
}
