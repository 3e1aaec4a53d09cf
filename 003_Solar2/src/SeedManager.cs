/*
 * Spawns systems around the moving camera. Each seed has an anchor and a random distance; once the
 * camera centre is further away than that, a point beyond the screen roughly along the direction
 * of travel is chosen. That point is checked against circular quarantines. Type Nothing blocks
 * every seed, and other types block only the creation functions listed for them in quarantineData.
 * The seed's creation function runs if the point is allowed, and the seed is re-anchored at the
 * camera either way.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    struct Quarantine
    {
        public QuarantineType type;
        public Vector2 location;
        public float buffer;
        public SeedSystem[] cannotSpawn;

        public Quarantine(QuarantineType type, Vector2 location, float buffer, SeedSystem[] cannotSpawn)
        {
            this.type = type;
            this.location = location;
            this.buffer = buffer;
            this.cannotSpawn = cannotSpawn;
        }

        /// <summary>
        /// A match uses delegate equality, meaning the same method on the same target.
        /// </summary>
        public bool CanSpawn(SeedSystem system)
        {
            for (int i = 0; i < cannotSpawn.Length; i++)
            {
                if (system == cannotSpawn[i])
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Compares the enum keys directly and hashes each by its integer value.
    /// </summary>
    class QuarantineTypeComparer : IEqualityComparer<QuarantineType>
    {

        public static readonly QuarantineTypeComparer Instance = new QuarantineTypeComparer();

        public bool Equals(QuarantineType x, QuarantineType y)
        {
            return x == y; /// enum
        }

        public int GetHashCode(QuarantineType obj)
        {
            return (int)obj;
        }
    }

    /// <summary>
    /// Gives a seed for systems to spawn around the player.
    /// It uses 'quarantines', forbidden spawn locations.
    /// </summary>
    public class SeedManager
    {

        World world;
        /// <summary>
        /// The previous seeds.
        /// </summary>
        List<Seed> seeds;
        List<Quarantine> quarantines;

        /// <summary>
        /// Maps each quarantine type to the creation functions it forbids. Nothing maps to null
        /// because ActivateSeed blocks everything for that type without reading the array.
        /// </summary>
        Dictionary<QuarantineType, SeedSystem[]> quarantineData;
        public SeedManager(World world)
        {
            this.world = world;
            this.seeds = new List<Seed>(10);
            this.quarantines = new List<Quarantine>(10);

            this.quarantineData = new Dictionary<QuarantineType, SeedSystem[]>(10, QuarantineTypeComparer.Instance);

            Create create = world.God.Create;

            quarantineData.Add(QuarantineType.Nothing, null);
            // NoSolarSystems forbids four solar-system creators. Delegates built from the same
            // Create method and instance compare equal, so a seed made the same way matches these
            // entries.
            quarantineData.Add(QuarantineType.NoSolarSystems, new SeedSystem[] { new SeedSystem(create.createSmallSolarSystem),
                                                                                new SeedSystem(create.createSolarSystem),
                                                                                new SeedSystem(create.createSolarSystemOnLifeStageLarge),
                                                                                new SeedSystem(create.createSolarSystemOnLifeStageSmall)});



        }

        public void AddSeed(SeedSystem system, Vector2 location, int minDist, int maxDist, float buffer)
        {
            Seed seed = new Seed(system, minDist, maxDist, buffer);
            seed.UpdatePosition(location);
            this.seeds.Add(seed);
        }

        public void ClearSeeds()
        {
            this.seeds.Clear();
        }

        public void AddQuarantine(QuarantineType type, Vector2 location, float buffer)
        {
            // The quarantine keeps the array of its type. The dictionary indexer throws
            // KeyNotFoundException for a type the constructor did not add.
            quarantines.Add(new Quarantine(type, location, buffer, quarantineData[type]));
        }

        public void ClearQuarantinesOfType(QuarantineType type)
        {
            // Walking backwards means RemoveAt never skips the element that shifts into index i.
            for (int i = quarantines.Count - 1; i >= 0; i--)
            {
                if (quarantines[i].type == type)
                    quarantines.RemoveAt(i);
            }
        }

        public void ClearQuarantines()
        {
            this.quarantines.Clear();
        }

        /// <summary>
        /// Update the seed manager which updates where seeds should be
        /// </summary>
        /// <param name="elapsed"></param>
        public void Update(float elapsed)
        {
            // Distances are measured from the camera centre.
            Vector2 position = world.Camera.CameraCenter();

            for (int i = 0; i < seeds.Count; i++)
            {
                Seed seed = seeds[i];

                /// If the distance between the seed location and the player is past the distance limit, spawn
                /// something and reseed a new, much further location

                float seedPlayerDistance;

                // Squared distances avoid a square root. A seed distance of 500 triggers past
                // 250000.
                Vector2.DistanceSquared(ref seed.position, ref position, out seedPlayerDistance);


                if (seedPlayerDistance > seed.distance * seed.distance)
                {
                    ActivateSeed(ref seed, position);
                }

                // The local struct copy changed by ActivateSeed must be stored back, or the new
                // anchor and distance are lost.
                seeds[i] = seed;
            }
        }

        private void ActivateSeed(ref Seed seed, Vector2 center)
        {
            Vector2 direction;

                // This is the vector from the old anchor to the camera, that is, the way the
                // camera moved.
                direction = (center - seed.position);

                float angle = Funk.VectorToAngle(direction);

                // A random angle within π/4 of the heading is picked. A heading of 0 gives
                // something between -0.785 and 0.785 radians.
                angle = Funk.RandAngle(angle - (float)Math.PI / 4, angle + (float)Math.PI / 4);

            // The spawn point comes from Camera.BeyondScreen along that angle, with the seed's
            // buffer passed in.
            Vector2 castLocation = world.Camera.BeyondScreen(center, angle, seed.buffer);

            bool canSpawn = true;
            //check if it's a forbidden spawn.
            for (int i = 0; i < quarantines.Count; i++)
            {
                Quarantine quarantine = quarantines[i];

                // A point is inside a quarantine when its squared distance is below buffer
                // squared. A point exactly on the edge is allowed.
                if (Vector2.DistanceSquared(castLocation, quarantine.location) < quarantine.buffer * quarantine.buffer)
                {

                    if (quarantine.type == QuarantineType.Nothing)
                    {
                        canSpawn = false;
                        break;
                    }
                    else
                    {
                        for (int j = 0; j < quarantine.cannotSpawn.Length; j++)
                        {
                            if (seed.CreationFunction == quarantine.cannotSpawn[j])
                            {
                                canSpawn = false;
                                break;
                            }
                        }

                    }


                }

                // The inner break only leaves the j loop, so this check ends the outer loop.
                if (canSpawn == false)
                    break;
            }

            if (canSpawn == true)
                seed.CreationFunction(castLocation);

            // The seed is re-anchored even when the spawn was blocked, so it waits for another
            // full trigger distance instead of retrying next frame.
            seed.UpdatePosition(center); // Generate a new distance for the seed
        }
    }
}
