/*
 * Advances particle positions by position Verlet integration: each particle's velocity is implied
 * by the gap between its current and previous position, so no velocity is stored. Update calls the
 * AccumulateForces and SatisfyConstraints hooks around the integration step; they do nothing here,
 * and derived classes such as VerletChain fill them in.
 */
using Microsoft.Xna.Framework;

namespace Power
{
#pragma warning disable 1591
    public class VerletSystem
    {
        public int totalParticles;
        public Vector2[] currentPositions, previousPositions, forces;
        public float friction = .97f;

        public VerletSystem(Vector2[] points)
        {
            totalParticles = points.Length;


            currentPositions = new Vector2[totalParticles];
            previousPositions = new Vector2[totalParticles];
            forces = new Vector2[totalParticles];

            for (int i = 0; i < totalParticles; i++)
            {
                currentPositions[i] = points[i];
                previousPositions[i] = points[i];
                forces[i] = Vector2.Zero;
            }
        }

        /// <summary>
        /// Setting both the current and the previous position leaves particle 0 with no implied
        /// velocity, so the jump is not carried into the next step.
        /// </summary>
        public void SetPosition(Vector2 position)
        {
            currentPositions[0].X = position.X;
            currentPositions[0].Y = position.Y;

            previousPositions[0].X = position.X;
            previousPositions[0].Y = position.Y;
        }

        public void SetAllPosition(Vector2 position)
        {
            for (int i = 0; i < currentPositions.Length; i++)
            {
                currentPositions[i].X = position.X;
                currentPositions[i].Y = position.Y;

                previousPositions[i].X = position.X;
                previousPositions[i].Y = position.Y;
            }
        }

        public virtual void AccumulateForces(Vector2 force)
        { }

        public virtual void SatisfyConstraints()
        { }

        public void Verlet(float elapsed)
        {
            for (int i = 0; i < totalParticles; i++)
            {
                Vector2 current = currentPositions[i];
                Vector2 previous = previousPositions[i];


                Vector2 force = forces[i];
                previousPositions[i] = currentPositions[i];

                // Friction scales the carried motion: with friction .97, a particle that moved 10
                // units last step carries 9.7 into this one, plus force times elapsed.
                currentPositions[i].X += friction * (current.X - previous.X) + (force.X * elapsed);
                currentPositions[i].Y += friction * (current.Y - previous.Y) + (force.Y * elapsed);
            }
        }

        public void Update(float elapsed, Vector2 force)
        {
            AccumulateForces(force);
            Verlet(elapsed);
            SatisfyConstraints();
        }
    }
}
