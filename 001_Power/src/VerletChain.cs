/*
 * Simulates a chain of particles kept a fixed distance apart, with the first particle pinned by a
 * zero inverse mass. VerletSystem.Update runs AccumulateForces, then Verlet, then
 * SatisfyConstraints, which pulls each neighbouring pair back to chainDist.
 */
using System;
using Microsoft.Xna.Framework;

namespace Power
{
    /// <summary>
    /// A rotating chain of particles.
    /// </summary>
    public class VerletChain : VerletSystem
    {
        public float[] invMasses;
        public float chainDist;
        public int steps = 1;

        public VerletChain(Vector2[] points, float chainDist) : base(points)
        {
            this.chainDist = chainDist;

            invMasses = new float[totalParticles];
            for (int i = 0; i < totalParticles; i++)
            {
                //make the first segment have infinite mass
                invMasses[i] = i == 0 ? 0.0f : 1.0f;
            }
            
            // Each pass corrects one pair after another, and fixing one link can stretch the next,
            // so three passes bring the whole chain closer to chainDist than one would.
            steps = 3;
        }

        public override void  AccumulateForces(Vector2 force)
        {
            for (int i = 0; i < totalParticles; i++)
            {
                // Dividing by the inverse mass multiplies by the mass. The pinned particle has no
                // finite mass, so it gets the force as given.
                if (invMasses[i] != 0.0f)
                {
                    forces[i].X = force.X / invMasses[i];
                    forces[i].Y = force.Y / invMasses[i];
                }
                else
                {
                    forces[i].X = force.X;
                    forces[i].Y = force.Y;
                }
            }
        }

        public override void SatisfyConstraints()
        {
            for (int j = 0; j < steps; j++)
            {
                for (int i = 0; i < (totalParticles - 1); i++)
                {
                    //get inv masses
                    float m1 = invMasses[i];
                    float m2 = invMasses[i + 1];

                    float posx1 = currentPositions[i].X;
                    float posy1 = currentPositions[i].Y;

                    float posx2 = currentPositions[i + 1].X;
                    float posy2 = currentPositions[i + 1].Y;

                    float dx = posx2 - posx1;
                    float dy = posy2 - posy1;

                    //calculate actual length between the two particles
                    float actualLength = (float)Math.Sqrt(dx * dx + dy * dy);
                    // Coincident particles give no direction to push along and would divide by
                    // zero below.
                    if (actualLength == 0.0f)
                        continue;

                    //calculate offset from the ideal distance
                    float dist = (actualLength - chainDist) / (actualLength * (m1 + m2));

                    //adjust the particles to be closer together, based on inverse masses
                    currentPositions[i].X += m1 * dx * dist;
                    // For the first link, m1 = 0 and m2 = 1. At length 12 and chainDist 10, dist
                    // is 2/12, so particle 0 stays and particle 1 moves 2 units back, exactly 10
                    // away.
                    currentPositions[i].Y += m1 * dy * dist;

                    currentPositions[i + 1].X -= m2 * dx * dist;
                    currentPositions[i + 1].Y -= m2 * dy * dist;
                }
            }
        }
    }
#pragma warning restore 1591
}
