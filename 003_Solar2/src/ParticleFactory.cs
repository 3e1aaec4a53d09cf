/*
 * Owns the game's particle systems and spawns bursts into them. These are several CPU systems, a
 * zap pool, and systems built from world.epsilon.content. Update must run each frame to advance
 * them all, and UpdateCamera passes the view matrix to the content-based ones. Each Create method
 * returns early when the position is not within 100 of the screen. It then colours each particle
 * with a random blend between a darkened and a lightened copy of the tint. Velocity is either the
 * given one, the given one plus a random vector, or a random sideways spray perpendicular to a hit
 * direction.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class ParticleFactory
    {
        private World world;
        public static bool DebugDrawParticles = true;

        public ParticleCPUSystem AbsorbParticles;
        public ParticleCPUSystem StarAbsorbParticles;
        public ParticleCPUSystem BodyExtraParticles;
        public ParticleCPUSystem CutsceneParticles; //used in cutscenes
        public ZapPool ZapParticles;

        public ShipExhaust ShipExhaustParticles;
        public BodySmoke BodySmokeParticles;
        public ShipSmoke ShipSmokeParticles;
        public Fragments FragmentParticles;
        public ShipElectric ShipElectricParticles;
        public ShipSpark ShipSparkParticles;
        public BodyDust BodyDustParticles;
        public CutsceneSpark CutsceneSparkParticles;

        /// <summary>
        /// One static generator shared by all instances and used for the colour blends; the other
        /// randomness comes from Funk.
        /// </summary>
        private static Random random = new Random();
        /// <summary>
        /// Scratch list reused by CreateCircularFragments; it is cleared on each call, so it holds
        /// only the latest call's points.
        /// </summary>
        public List<Vector2> tempParticlePoints = new List<Vector2>(200);

        public ParticleFactory(World world)
		{
            this.world = world;

            CutsceneParticles = new ParticleCPUSystem(200);
            AbsorbParticles = new ParticleCPUSystem(200);
            ZapParticles = new ZapPool(100);
            StarAbsorbParticles = new ParticleCPUSystem(559);
            BodyExtraParticles = new ParticleCPUSystem(1000);
            // These systems load from the world's content manager, so the world and its content
            // must exist before this constructor runs.
            BodySmokeParticles = new BodySmoke(world.epsilon.content);
            ShipExhaustParticles = new ShipExhaust(world.epsilon.content);
            FragmentParticles = new Fragments(world.epsilon.content);
            ShipSmokeParticles = new ShipSmoke(world.epsilon.content);
            BodyDustParticles = new BodyDust(world.epsilon.content);
            ShipSparkParticles = new ShipSpark(world.epsilon.content);
            ShipElectricParticles = new ShipElectric(world.epsilon.content);
            CutsceneSparkParticles = new CutsceneSpark(world.epsilon.content);

            // The zap pool needs the graphics manager for its animation before any zap is spawned.
            ZapParticles.SetAnim(world.Graphics);
		}
		
		/// <summary>
		/// Every system is stepped here; a system left out of this list would freeze on screen.
		/// </summary>
		public void Update (float elapsed)
		{
            AbsorbParticles.Update(elapsed);
            StarAbsorbParticles.Update(elapsed);
            ZapParticles.Update(elapsed);
            BodyExtraParticles.Update(elapsed);
            CutsceneParticles.Update(elapsed);
            ShipExhaustParticles.Update(elapsed);
            BodySmokeParticles.Update(elapsed);
            ShipSmokeParticles.Update(elapsed);
            FragmentParticles.Update(elapsed);
            BodyDustParticles.Update(elapsed);
            ShipSparkParticles.Update(elapsed);
            ShipElectricParticles.Update(elapsed);
            CutsceneSparkParticles.Update(elapsed);
        }


        /// <summary>
        /// Only the content-based systems receive the matrix; the CPU systems and the zap pool are
        /// not given it here.
        /// </summary>
        public void UpdateCamera(Matrix matrix)
        {
            ShipExhaustParticles.SetCamera(matrix);
            BodySmokeParticles.SetCamera(matrix);
            FragmentParticles.SetCamera(matrix);
            ShipSmokeParticles.SetCamera(matrix);
            BodyDustParticles.SetCamera(matrix);
            ShipSparkParticles.SetCamera(matrix);
            ShipElectricParticles.SetCamera(matrix);
            CutsceneSparkParticles.SetCamera(matrix);
        }




        public void CreateBodyHitSmoke(Vector2 position, Vector2 velocity, Vector2 DOut, float velocitySpeed, Color tint, int amount, float scaleFactor)
        {
            // Bursts whose position is more than 100 outside the screen are skipped entirely.
            if (!world.Camera.OnScreen(position, 100)) return;

            // The colour range runs from 30% toward black to 30% toward white, and each particle
            // gets a random point in it.
            var tintMin = Color.Lerp(tint, Color.Black, 0.3F);
            var tintMax = Color.Lerp(tint, Color.White, 0.3F);

            // f1 and f2 are the two perpendiculars of DOut, so the smoke sprays sideways across
            // the hit direction.
            Vector2 f1 = new Vector2(DOut.Y, -DOut.X);
            Vector2 f2 = new Vector2(-DOut.Y, DOut.X);
            for (int i = 0; i < amount; i++)
            {
                // Subtracting a product of two random draws biases speeds toward full
                // velocitySpeed; for example, draws of 0.5 and 0.5 give 0.75 × velocitySpeed.
                var randomness = (1 - Funk.RandFloat() * Funk.RandFloat()) * velocitySpeed;
                // A coin flip picks one of the perpendiculars for each particle, and the source
                // velocity is added to the spread.
                var particleVelocity = Funk.RandSpread(Funk.Coin() ? f1 : f2, randomness, randomness) + velocity;
                var color = Color.Lerp(tintMin, tintMax, (float)random.NextDouble());

                BodySmokeParticles.AddParticle(position, particleVelocity, color, scaleFactor);
            }
        }

        
        public void CreateBodyHitFragments(Vector2 position, Vector2 velocity, Vector2 DOut, float velocitySpeed, Color tint, int amount, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            // Lerping 0 toward black leaves the tint unchanged, so fragments range from the tint
            // itself up to 80% toward white.
            var tintMin = Color.Lerp(tint, Color.Black, 0F);
            var tintMax = Color.Lerp(tint, Color.White, 0.8F);

            Vector2 f1 = new Vector2(DOut.Y, -DOut.X);
            Vector2 f2 = new Vector2(-DOut.Y, DOut.X);
            for (int i = 0; i < amount; i++)
            {
                // Unlike smoke, fragment speeds are drawn evenly between 0 and velocitySpeed.
                var randomness = Funk.RandFloat(0, velocitySpeed);
                var particleVelocity = Funk.RandSpread(Funk.Coin() ? f1 : f2, randomness, randomness) + velocity;
                var color = Color.Lerp(tintMin, tintMax, (float)random.NextDouble());

                FragmentParticles.AddParticle(position, particleVelocity, color, scaleFactor);
            }
        }

        public void CreateSmokePlume(Vector2 position, Vector2 velocity, Color tint, int amount, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            var tintMin = Color.Lerp(tint, Color.Black, 0.3F);
            var tintMax = Color.Lerp(tint, Color.White, 0.3F);

            for (int i = 0; i < amount; i++)
            {
                var color = Color.Lerp(tintMin, tintMax, (float)random.NextDouble());
                // All particles share position and velocity here; only their colour differs.
                BodySmokeParticles.AddParticle(position, velocity, color, scaleFactor);
            }
        }

        public void CreateCircularSmokePlume(Vector2 position, Vector2 velocity, Color tint, int amount, float minVelocity, float maxVelocity, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            var tintMin = Color.Lerp(tint, Color.Black, 0.3F);
            var tintMax = Color.Lerp(tint, Color.White, 0.3F);

            for (int i = 0; i < amount; i++)
            {
                var color = Color.Lerp(tintMin, tintMax, (float)random.NextDouble());

                // Each particle gets the shared velocity plus its own Funk.RandVector(minVelocity,
                // maxVelocity).
                BodySmokeParticles.AddParticle(position, velocity + Funk.RandVector(minVelocity, maxVelocity), color, scaleFactor);
            }
        }

        public void CreateFragments(Vector2 position, Vector2 velocity, Color tint, int amount, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            var tintMin = Color.Lerp(tint, Color.Black, 0F);
            var tintMax = Color.Lerp(tint, Color.White, 0.8F);

            for (int i = 0; i < amount; i++)
            {
                var color = Color.Lerp(tintMin, tintMax, (float)random.NextDouble());
                FragmentParticles.AddParticle(position, velocity, color, scaleFactor);
            }
        }

        public void CreateCircularFragments(Vector2 position, Vector2 velocity, Color tint, float radius, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            tempParticlePoints.Clear();
            // The particle count comes from the points produced for this radius, not from an
            // amount argument.
            Funk.FillCircleWithPoints(ref tempParticlePoints, radius, 4);

            var tintMin = Color.Lerp(tint, Color.Black, 0F);
            var tintMax = Color.Lerp(tint, Color.White, 0.8F);

            for (int i = 0; i < tempParticlePoints.Count; i++)
            {
                var color = Color.Lerp(tintMin, tintMax, (float)random.NextDouble());
                // Particles start at scattered points across the circle but share one velocity.
                FragmentParticles.AddParticle(position + tempParticlePoints[i], velocity, color, scaleFactor);
            }
        }
        
        /// <summary>
        /// Unlike CreateCircularFragments, these particles start from a single point, take their
        /// count from amount and get random velocities.
        /// </summary>
        public void CreateCircularFragmentsProper(Vector2 position, Vector2 velocity, Color tint, int amount, float minVelocity, float maxVelocity, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            var tintMin = Color.Lerp(tint, Color.Black, 0F);
            var tintMax = Color.Lerp(tint, Color.White, 0.8F);

            for (int i = 0; i < amount; i++)
            {
                var color = Color.Lerp(tintMin, tintMax, (float)random.NextDouble());

                FragmentParticles.AddParticle(position, velocity + Funk.RandVector(minVelocity, maxVelocity), color, scaleFactor);
            }
        }

        public void CreateElectrics(Vector2 position, Vector2 velocity, int amount, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            // Electrics ignore any tint and always range from light yellow to white.
            var tintMin = Color.LightYellow;
            var tintMax = Color.White;

            for (int i = 0; i < amount; i++)
            {
                var color = Color.Lerp(tintMin, tintMax, (float)random.NextDouble());
                ShipElectricParticles.AddParticle(position, velocity, color, scaleFactor);
            }
        }

        public void CreateCircularSparks(Vector2 position, Vector2 velocity, int amount, float minVelocity, float maxVelocity, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            var tintMin = Color.LightYellow;
            var tintMax = Color.White;


            for (int i = 0; i < amount; i++)
            {
                var color = Color.Lerp(tintMin, tintMax, (float)random.NextDouble());
                ShipSparkParticles.AddParticle(position, velocity + Funk.RandVector(minVelocity, maxVelocity), color, scaleFactor);
            }
        }
        /// <summary>
        /// Unlike CreateCircularSparks, every spark here shares the given velocity.
        /// </summary>
        public void CreatePlumeSparks(Vector2 position, Vector2 velocity, int amount, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            var tintMin = Color.LightYellow;
            var tintMax = Color.White;


            for (int i = 0; i < amount; i++)
            {
                var color = Color.Lerp(tintMin, tintMax, (float)random.NextDouble());
                ShipSparkParticles.AddParticle(position, velocity, color, scaleFactor);
            }
        }
        public void CreateCircularShipPlume(Vector2 position, Vector2 velocity, Color tint, int amount, float minVelocity, float maxVelocity, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;


            // Ship plumes use a wider range, 40% toward black to 40% toward white.
            var tintMin = Color.Lerp(tint, Color.Black, 0.4F);
            var tintMax = Color.Lerp(tint, Color.White, 0.4F);

            for (int i = 0; i < amount; i++)
            {
                var color = Color.Lerp(tintMin, tintMax, (float)random.NextDouble());
                ShipSmokeParticles.AddParticle(position, velocity + Funk.RandVector(minVelocity, maxVelocity), color, scaleFactor);
            }
        }

        public void CreateDustPlume(Vector2 position, Vector2 velocity, Color tint, int amount, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            // Dust is lightened more than it is darkened: 10% toward black and 30% toward white.
            var tintMin = Color.Lerp(tint, Color.Black, 0.1F);
            var tintMax = Color.Lerp(tint, Color.White, 0.3F);

            for (int i = 0; i < amount; i++)
            {
                var color = Color.Lerp(tintMin, tintMax, (float)random.NextDouble());
                BodyDustParticles.AddParticle(position, velocity, color, scaleFactor);
            }
        }

        public void CreateBodyHitDust(Vector2 position, Vector2 velocity, Vector2 DOut, float velocitySpeed, Color tint, int amount, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            var tintMin = Color.Lerp(tint, Color.Black, 0.3F);
            var tintMax = Color.Lerp(tint, Color.White, 0.3F);

            Vector2 f1 = new Vector2(DOut.Y, -DOut.X);
            Vector2 f2 = new Vector2(-DOut.Y, DOut.X);
            for (int i = 0; i < amount; i++)
            {
                var randomness = (1 - Funk.RandFloat() * Funk.RandFloat()) * velocitySpeed;
                var particleVelocity = Funk.RandSpread(Funk.Coin() ? f1 : f2, randomness, randomness) + velocity;
                var color = Color.Lerp(tintMin, tintMax, (float)random.NextDouble());
                BodyDustParticles.AddParticle(position, particleVelocity, color, scaleFactor);
            }
        }
        public void CreateCircularDust(Vector2 position, Vector2 velocity, Color tint, int amount, float minVelocity, float maxVelocity, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            // The circular dust range is 20% toward black to 40% toward white.
            var tintMin = Color.Lerp(tint, Color.Black, 0.2F);
            var tintMax = Color.Lerp(tint, Color.White, 0.4F);

            for (int i = 0; i < amount; i++)
            {
                var color = Color.Lerp(tintMin, tintMax, (float)random.NextDouble());
                BodyDustParticles.AddParticle(position, velocity + Funk.RandVector(minVelocity, maxVelocity), color, scaleFactor);
            }
        }

        /// <summary>
        /// Both endpoints are objects with offsets, which are handed to the pool as given.
        /// </summary>
        public void CreateZap(IRelativePosition startPosition, Vector2 relativeToStart, IRelativePosition endPosition, Vector2 relativeToEnd, Color color)
        {
            ZapParticles.NewParticle(startPosition, relativeToStart, endPosition, relativeToEnd, color);
        }
    }
}
