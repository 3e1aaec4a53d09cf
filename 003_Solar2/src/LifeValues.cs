/*
 * Holds one life's progress: a phase and a set of counters. Default sets the phase to -1 and
 * everything else to zero, and the constructor calls it, so new and reset instances match.
 */
using System;
using System.Xml.Serialization;

namespace Solar2
{
    [Serializable]
    public class LifeValues
    {
        public int phase;
        public float evolutionTime;
        public float xp;
        public int strikers;
        public int capitals;
        public int heavys;
        public int auras;
        public int turrets;
        public int kills;

        public LifeValues()
        {
            Default();
        }

        /// <summary>
        /// Gives the instance the same values the constructor does.
        /// </summary>
        public void Default()
        {
            phase = -1;
            evolutionTime = 0;
            xp = 0;
            strikers = 0;
            capitals = 0;
            heavys = 0;
            auras = 0;
            turrets = 0;
            kills = 0;
        }
    }
}
