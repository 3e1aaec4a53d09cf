/*
 * Tracks how many of each special asteroid type (alien artifact, plasma, dark matter) a container
 * holds, as a count per type rather than a list of items. Counts change through single adds and
 * removes, through merging another container, or through expanding to and rebuilding from a flat
 * list of types. Callers read the counts directly or through the log and inverse equation helpers,
 * and a player moon can turn its counts into particle effects. AsteroidComparer supplies the
 * dictionary's hashing and equality.
 */
using System.Collections.Generic;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    /// <summary>
    /// The dictionary is filled with a zero count for each type in AllSpecialAsteroids; any other
    /// AsteroidType has no entry.
    /// </summary>
    public class SpecialAsteroidContainer
    {
        public static readonly List<AsteroidType> AllSpecialAsteroids = new List<AsteroidType>()
        {
            AsteroidType.AlienArtifact,
            AsteroidType.Plasma,
            AsteroidType.DarkMatter,
        };

        /// <summary>
        /// Reading or incrementing a type that has no entry throws KeyNotFoundException, so every
        /// method that takes a type accepts only the three special types.
        /// </summary>
        private Dictionary<AsteroidType, int> typeCounts;

        public SpecialAsteroidContainer()
        {
            typeCounts = new Dictionary<AsteroidType, int>(20, AsteroidComparer.Instance);
            for (int i = 0; i < AllSpecialAsteroids.Count; i++)
            {
                typeCounts.Add(AllSpecialAsteroids[i], 0);
            }
        }

        public void Add(AsteroidType type)
        {
            typeCounts[type]++;
        }

        /// <summary>
        /// Decrements without a lower bound.
        /// </summary>
        public void Remove(AsteroidType type)
        {
            typeCounts[type]--;
        }

        /// <summary>
        /// Adds the other container's count for each special type onto this one; the other
        /// container is not changed.
        /// </summary>
        public void Add(SpecialAsteroidContainer container)
        {
            for (int i = 0; i < AllSpecialAsteroids.Count; i++)
            {
                typeCounts[AllSpecialAsteroids[i]] += container.TypeCount(AllSpecialAsteroids[i]);
            }
        }

        public void Clear()
        {
            for (int i = 0; i < AllSpecialAsteroids.Count; i++)
            {
                typeCounts[AllSpecialAsteroids[i]] = 0;
            }
        }

        // You may ONLY use this method if the current type count is of a PLAYER MOON and the body is a PLAYER MOON!
        public void UpdateSpecialOnBody(float elapsed, ParticleCPUSystem particleSystem, Body body)
        {
            // Only alien artifact and dark matter counts drive particles here, each only when its
            // count is positive; plasma has no effect in this method.
            if (typeCounts[AsteroidType.AlienArtifact] > 0)
            {
                body.UpdateAlienArtifactParticles(elapsed, particleSystem, typeCounts[AsteroidType.AlienArtifact]);
            }
            if (typeCounts[AsteroidType.DarkMatter] > 0)
            {
                body.UpdateDarkMatterParticles(elapsed, particleSystem, typeCounts[AsteroidType.DarkMatter]);
            }
        }

        // Equation helpers
        public float FactorLog(AsteroidType type, float equationFactor)
        {
            // Both helpers pass the raw count for the type to the matching Funk equation together
            // with the caller's factor.
            return Funk.FactorLog(typeCounts[type], equationFactor);
        }

        public float FactorInverse(AsteroidType type, float equationFactor)
        {
            return Funk.FactorInverse(typeCounts[type], equationFactor);
        }

        public bool HasType(AsteroidType type)
        {
            return typeCounts[type] > 0;
        }

        public int TypeCount(AsteroidType type)
        {
            return typeCounts[type];
        }

        /// <summary>
        /// Clears the list, then adds each type once per unit of its count; for example, plasma 2
        /// and dark matter 1 give three entries, in dictionary enumeration order.
        /// </summary>
        public void ToList(ref List<AsteroidType> list)
        {
            list.Clear();
            foreach(KeyValuePair<AsteroidType, int> kvp in typeCounts)
            {
                for (int i = 0; i < kvp.Value; i++)
                {
                    list.Add(kvp.Key);
                }
            }
        }

        /// <summary>
        /// Adds onto the existing counts without clearing, so to restore an exact state from a
        /// list, call Clear first.
        /// </summary>
        public void FromList(ref List<AsteroidType> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                Add(list[i]);
            }
        }
    }

    /// <summary>
    /// Compares types with == and hashes each one by its underlying integer value.
    /// </summary>
    public class AsteroidComparer : IEqualityComparer<AsteroidType>
    {
        public static readonly AsteroidComparer Instance = new AsteroidComparer();

        public bool Equals(AsteroidType x, AsteroidType y)
        {
            return x == y;
        }

        public int GetHashCode(AsteroidType obj)
        {
            return (int)obj;
        }

    }
}
