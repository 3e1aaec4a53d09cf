/*
 * Holds one spawn seed: a creation callback, an anchor position and a trigger distance.
 * UpdatePosition re-anchors the seed and draws a new distance from Funk.RandFloat over
 * minDist..maxDist.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Power;

namespace Solar2
{
    /// <summary>
    /// Being a struct, a Seed read from a list is a copy. SeedManager writes each modified copy
    /// back.
    /// </summary>
    struct Seed
    {
        public SeedSystem CreationFunction;
        public float buffer;

        public float minDist, maxDist;
        public Vector2 position;
        public float distance;

        public Seed(SeedSystem CreationFunction, float minDist, float maxDist, float buffer)
        {
            this.CreationFunction = CreationFunction;
            this.buffer = buffer;

            this.minDist = minDist;
            this.maxDist = maxDist;

            this.position = Vector2.Zero;
            this.distance = 0;
        }

        public void UpdatePosition(Vector2 newPosition)
        {
            this.position = newPosition;
            this.distance = Funk.RandFloat(minDist, maxDist);
        }

    }
}
