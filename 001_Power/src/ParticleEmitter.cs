using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PowerRuntime;


namespace Power
{
    /// <summary>
    /// Used to emit particles systematically. This is stardard code, just moved into a new class.
    /// </summary>
    public class ParticleEmitter
    {
        ParticleGPUSystem particleSystem;
        float timeBetweenParticles;
        Vector2 previousPosition;
        float timeLeftOver;

        /// <summary>
        /// Create an emitter that feeds particles into a particle system.
        /// </summary>
        /// <param name="particlesPerSecond">how many particles to spit out per second</param>
        /// <param name="initialPosition">the position to start at</param>
        public ParticleEmitter(ParticleGPUSystem particleSystem, float particlesPerSecond,
                               Vector2 initialPosition)
        {
            this.particleSystem = particleSystem;
            // Example: 30 per second gives a gap of about 0.0333 s. A rate of zero gives an
            // infinite gap, so nothing is ever emitted.
            this.timeBetweenParticles = 1f / particlesPerSecond;
            this.previousPosition = initialPosition;
        }

        /// <summary>
        /// Update this emitter. This is just the standard update function from PolygonParticleSystem, with variable names changed to clarify what it does,
        /// which is create particles at the right spot.
        /// </summary>
        public void Update(GameTime gameTime, Vector2 newPosition)
        {
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");

            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // A zero-length frame would divide by zero below. Such frames emit nothing, but the
            // position still moves.
            if (elapsedTime > 0)
            {
                // Every particle emitted this frame shares one velocity, the average over the
                // frame.
                Vector2 particleVelocity = (newPosition - previousPosition) / elapsedTime;
                float timeToSpend = timeLeftOver + elapsedTime;
                // Starting at minus the leftover lines the first particle up with the time owed
                // from the last frame. Example: gap 0.0333 s, leftover 0.0167 s puts the first
                // particle at 0.0167 s.
                float currentTime = -timeLeftOver;

                while (timeToSpend > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;

                    float mu = currentTime / elapsedTime;
                    Vector2 particlePosition = Vector2.Lerp(previousPosition, newPosition, mu);

                    particleSystem.AddParticle(particlePosition, particleVelocity);
                }

                // Time below one gap carries over. Because the test is strictly greater, a
                // remainder exactly equal to the gap also carries over.
                timeLeftOver = timeToSpend;
            }

            previousPosition = newPosition;
        }
    }
}
