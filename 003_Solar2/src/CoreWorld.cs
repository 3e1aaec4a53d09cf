/*
 * Holds the shared containers for every kind of world object. The pooled containers are one per
 * body or ship type, and the plain lists group live objects by role. OrbitManager and
 * SavedBodyManager sit beside them but are not set here. The constructor does nothing, so each
 * field starts as an empty container, and the two manager fields start as null.
 */
using System.Collections.Generic;

namespace Solar2 {
    public class CoreWorld {
        #region PROPERTIES

        public OrbitManager Orbits;

        public SavedBodyManager SavedBodies;

        /// <summary>
        /// Each pooled depth container holds a single concrete type, so code that needs every
        /// asteroid, planet and so on picks the matching field.
        /// </summary>
        public Power.PooledDepthContainer<Asteroid> asteroids = new Power.PooledDepthContainer<Asteroid>();

        public Power.PooledDepthContainer<Planet> planets = new Power.PooledDepthContainer<Planet>();

        public Power.PooledDepthContainer<Star> stars = new Power.PooledDepthContainer<Star>();

        public Power.PooledDepthContainer<MultiStar> multiStars = new Power.PooledDepthContainer<MultiStar>();

        public Power.PooledDepthContainer<BlackHole> blackHoles = new Power.PooledDepthContainer<BlackHole>();

        public Power.PooledDepthContainer<Striker> strikers = new Power.PooledDepthContainer<Striker>();

        public Power.PooledDepthContainer<Capital> capitals = new Power.PooledDepthContainer<Capital>();

        public Power.PooledDepthContainer<Heavy> heavys = new Power.PooledDepthContainer<Heavy>();

        public Power.PooledDepthContainer<Aura> auras = new Power.PooledDepthContainer<Aura>();

        public Power.PooledDepthContainer<Missile> missiles = new Power.PooledDepthContainer<Missile>();

        public Power.PooledDepthContainer<Turret> turrets = new Power.PooledDepthContainer<Turret>();

        // Bodies
        public List<Planet> allPlanets = new List<Planet>(100);

        /// <summary>
        /// The numbers given to these lists are only starting capacities. A List grows past them,
        /// so they set no limit on counts.
        /// </summary>
        public List<Asteroid> allAsteroids = new List<Asteroid>(1000);

        // Ships
        public List<Star> allStars = new List<Star>(200);

        public List<Ship> allShips = new List<Ship>(200);

        // Life
        public List<Life> activeLife = new List<Life>(30);

        /// <summary>
        /// nomadShips and combatShips are separate lists of the same Ship type, so one ship can be
        /// sorted by role apart from its place in allShips.
        /// </summary>
        public List<Ship> nomadShips = new List<Ship>(200);

        public List<Ship> combatShips = new List<Ship>(200);

        #endregion

        public CoreWorld() {

        }
    }
}
