/*
 * Spawns stars, multi-star systems, planets with life, asteroid fields, black holes and nomad ship
 * fleets into the world, with masses and counts drawn at random and tuned by the game's current
 * stage. The public create methods roll their parameters and hand them to the base functions.
 * Those take a MassFunction and a LifeFunction delegate, so a system builder can pass its mass and
 * life rules down to every planet it makes. Nothing is spawned at a point that is on camera. A
 * solar system is built in a fixed order: the central star, then planets placed outward by growing
 * a running radius, then ArrangeOrbitTree, then shields.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

using Power;

namespace Solar2
{
    public class Create
    {
        /// <summary>
        /// Fills a LifeValues passed by reference. Static life functions and the instance methods
        /// createSystemLifeOnLifeStage and createSoloLifeOnLifeStage both fit this shape, so either
        /// kind can be passed to createCustomPlanet.
        /// </summary>
        public delegate void LifeFunction(ref LifeValues lifeValues);
        /// <summary>
        /// Returns a mass value. createCustomSolarSystem calls it once per star, and
        /// createCustomPlanet calls it once per planet.
        /// </summary>
        public delegate int MassFunction();

        /// <summary>
        /// Shared scratch buffer. createCustomPlanet fills it through a life function and then
        /// passes it to planet.life.SetLife. Every life function calls Default first, so values
        /// from the previous planet do not carry over.
        /// </summary>
        public static LifeValues TempLifeValues = new LifeValues();

        /// <summary>
        /// Static delegate instances over the private life functions. lifeFunctionOnChance returns
        /// one of these rather than building a new delegate on each call.
        /// </summary>
        public static LifeFunction EmptyLife = new LifeFunction(createEmptyLife);
        public static LifeFunction EvolvingLife = new LifeFunction(createEvolvingLife);
        public static LifeFunction SmallLife = new LifeFunction(createSmallLife);
        public static LifeFunction MediumLife = new LifeFunction(createMediumLife);
        public static LifeFunction LargeLife = new LifeFunction(createLargeLife);
        public static LifeFunction MaxedLife = new LifeFunction(createMaxedLife);

        /// <summary>
        /// Static delegate instances over the private mass functions further down, each one a
        /// random range over the mass constants below.
        /// </summary>
        public static MassFunction RandStarMass = new MassFunction(randStarMass);
        public static MassFunction RandStarMassWithNeutron = new MassFunction(randStarMassWithNeutron);
        public static MassFunction RandLargeStarMassWithNeutron = new MassFunction(randLargeStarMassWithNeutron);
        public static MassFunction RandSmallStarMass = new MassFunction(randSmallStarMass);
        public static MassFunction RandLargeStarMass =
            new MassFunction(randLargeStarMass);
        public static MassFunction RandRedStarMass = new MassFunction(randRedStarMass);
        public static MassFunction RandSmallNeutronStarMass = new MassFunction(randSmallNeutronStarMass);
        public static MassFunction RandNeutronStarMass =
            new MassFunction(randNeutronStarMass);
        public static MassFunction RandPlanetMass = new MassFunction(randPlanetMass);
        public static MassFunction RandSmallPlanetMass = new MassFunction(randSmallPlanetMass);
        public static MassFunction RandLargePlanetMass =
            new MassFunction(randLargePlanetMass);
        public static MassFunction RandMaxPlanetMass = new MassFunction(randMaxPlanetMass);
        public static MassFunction RandBlackHoleMass = new MassFunction(randBlackHoleMass);
        public static MassFunction CustomMass = new MassFunction(customMass);

        /// <summary>
        /// Shared by all the static mass functions and the instance methods. Random.Next(min, max)
        /// excludes max, so r.Next(3, 7) gives 3 to 6.
        /// </summary>
        private static Random r = new Random();

        /// <summary>
        /// Only planets heavier than LifePlanetMass get life and shields in createCustomPlanet. The
        /// planet mass ranges are set around these four values.
        /// </summary>
        public const int MinPlanetMass = 20;
        public const int LifePlanetMass = 80;
		public const int LargePlanetMass = 120;
        public const int MaxPlanetMass = 180;
        /// <summary>
        /// MaxPlanetsAllowedStar splits stars into bands at YellowStarMass, RedStarMass and
        /// NeutronStarMass, which sets how many planets each star can hold.
        /// </summary>
        public const int BlueStarMass = 1000;
        public const int YellowStarMass = 1500;
        public const int RedStarMass = 2000;
        public const int NeutronStarMass = 3000;
		public const int MaxStarMass = 4000;
        /// <summary>
        /// Mini Black Hole.
        /// </summary>
        public const int MiniBlackHoleMass = 30000;
        public const int MinBlackHoleMass = 100000;
        public const int MaxBlackHoleMass = 150000;

        public const int EndGameMass = 1000000;

        /// <summary>
        /// Planets on a Blue Star
        /// </summary>
        public const int BlueStarPlanets = 3;
        /// <summary>
        /// Planets on a Yellow Star
        /// </summary>
        public const int YellowStarPlanets = 6;
        /// <summary>
        /// Planets on a Red Star
        /// </summary>
        public const int RedStarPlanets = 8;
        /// <summary>
        /// Planets on a Multistar
        /// </summary>
        public const int MultiStarPlanets = 10;
        /// <summary>
        /// Planets on a Neutron Star
        /// </summary>
        public const int NeutronPlanets = 4;

        /// <summary>
        /// The buffer for estimating system size for planets and asteroids.
        /// </summary>
        public const float OrbitBaseBufferPlanet = 15f;
        /// <summary>
        /// The buffer for estimating system size for stars and planets.
        /// </summary>
        public const float OrbitBaseBufferStar = 40f;
        /// <summary>
        /// For anything larger.
        /// </summary>
        public const float OrbitBaseBufferMultiStar = 30f;
        /// <summary>
        /// Additional multistar buffer.
        /// </summary>
        public const float OrbitBufferBetweenMultiStars = OrbitBaseBufferMultiStar - 2;
        /// <summary>
        /// The distance between subsequent planet orbits.
        /// </summary>
        public const float OrbitBufferPlanetOnStar = 50f;
        /// <summary>
        /// The distance between subsequent asteroid orbits.
        /// </summary>
        public const float OrbitBufferAsteroidOnPlanet = 5f;

        /// <summary>
        /// Fixed size for a multi-star system: 1200 plus the 30 buffer, which is 1230.
        /// </summary>
        public const float MaxSystemSizeMultiStar = 1200 + OrbitBaseBufferMultiStar;

        /// <summary>
        /// Maps star mass to a planet cap. Below 1500 gives 3, 1500 to 1999 gives 6, 2000 to 2999
        /// gives 8, and 3000 and above gives 4. For example, a star of mass 2200 can hold 8
        /// planets.
        /// </summary>
        public static int MaxPlanetsAllowedStar(float mass)
        {
            if (mass < YellowStarMass) { return BlueStarPlanets; }
            else if (mass >= YellowStarMass && mass < RedStarMass) { return YellowStarPlanets; }
            else if (mass >= RedStarMass && mass < NeutronStarMass) { return RedStarPlanets; }
            else { return NeutronPlanets; }
        }
        /// <summary>
        /// Budgets 120 per allowed planet plus both base buffers. For example, mass 1800 allows 6
        /// planets, so 120 * 6 + 40 + 30 = 790.
        /// </summary>
        public static float MaxSystemSizeStar(float mass)
        {
            return 120 * MaxPlanetsAllowedStar(mass) + OrbitBaseBufferStar + OrbitBaseBufferMultiStar;
        }

        /// <summary>
        /// Source of the camera, the God stage values, the player, the object pools and the orbit
        /// manager used by every create method.
        /// </summary>
        World world;

       public Create(World world)
        {
            this.world = world;
        }

        /// <summary>
        /// The three field sizes differ only in the asteroid count range and the scatter radius.
        /// Asteroids that land on screen are skipped, so the final count can be lower.
        /// </summary>
        public void createSmallAsteroidField(Vector2 position)
        {
            createCustomAsteroidField(position, r.Next(3, 7), 200);
        }
        public void createMediumAsteroidField(Vector2 position)
        {
            createCustomAsteroidField(position, r.Next(8, 15), 500);
        }
        public void createLargeAsteroidField(Vector2 position)
        {
            createCustomAsteroidField(position, r.Next(10, 20), 700);
        }
        /// <summary>
        /// Free-floating planets whose life level follows the current LifeStage. Asteroid moons
        /// come from Funk.RandInt(0, 3).
        /// </summary>
        public void createPlanetOnLifeStageSystemLife(Vector2 position)
        {
            createCustomPlanet(position, RandPlanetMass, createSystemLifeOnLifeStage, Power.Funk.RandInt(0, 3));
        }
        public void createPlanetOnLifeStageSoloLife(Vector2 position)
        {
            createCustomPlanet(position, RandPlanetMass, createSoloLifeOnLifeStage, Power.Funk.RandInt(0, 3));
        }
        public void createPlanet(Vector2 position)
        {
            // Equal weights, so large, medium, small and evolving life are equally likely. Life is
            // only applied if the rolled mass is above 80.
            createCustomPlanet(position, RandPlanetMass, lifeFunctionOnChance(20, 20, 20, 20), Power.Funk.RandInt(0, 3));
        }
        public void createSmallPlanet(Vector2 position)
        {
            // RandSmallPlanetMass yields at most 77, which is below LifePlanetMass, so this planet
            // never receives the life function or a shield.
            createCustomPlanet(position, RandSmallPlanetMass, lifeFunctionOnChance(1, 1, 1, 1), Power.Funk.RandInt(0, 3));
        }
        public void createLargePlanet(Vector2 position)
        {
            createCustomPlanet(position, RandLargePlanetMass, lifeFunctionOnChance(20, 30, 30, 20), Power.Funk.RandInt(0, 3));
        }
        public void createSolarSystem(Vector2 position)
        {
            // The count rolled here is passed as the starCount argument of
            // createCustomSolarSystem, so it sets how many stars form the central body. A value of
            // 1 means a single star.
            int planetCount = 1;
            if (Power.Funk.Chance(15f))
            {
                // Each later roll can override the one before it, so a 5 win replaces an earlier
                // 4, 3 or 2. Every upgrade needs the outer roll to pass first.
                planetCount = Power.Funk.Chance(15f) ? 3 : 2;
                planetCount = Power.Funk.Chance(4) ? 4 : planetCount;
                planetCount = Power.Funk.Chance(2) ? 5 : planetCount;
            }

            MassFunction massFunction;
            // In the LargeStar and MultiStar stages, and for single stars, the mass can be a
            // neutron star. Multi-star groups in other stages use plain star masses only.
            if (world.God.GameStage == GameStage.LargeStar || world.God.GameStage == GameStage.MultiStar)
                massFunction = RandStarMassWithNeutron;
            else if (planetCount == 1)
                massFunction = RandStarMassWithNeutron;
            else
                massFunction = RandStarMass;

            // lifePLanetChance is drawn from 0 to 1 here, so the share of heavy, life-capable
            // planets varies from system to system.
            createCustomSolarSystem(position, planetCount, massFunction, Power.Funk.RandFloat(0, 1), lifeFunctionOnChance(20, 20, 20, 20), false);
        }
        public void createSmallSolarSystem(Vector2 position)
        {
            int planetCount = 1;
            if (Power.Funk.Chance(10))
            {
                planetCount = Power.Funk.Chance(10) ? 3 : 2;
                planetCount = Power.Funk.Chance(1) ? 4 : planetCount;
            }

            // Star masses are 1250 to 1749, which gives the planet caps of blue and yellow stars.
            // A life-capable planet chance of at most 0.2 and weights of (0, 0, 20, 20) keep life
            // small or still evolving.
            createCustomSolarSystem(position, planetCount, RandSmallStarMass, Power.Funk.RandFloat(0, 0.2f), lifeFunctionOnChance(0, 0, 20, 20), false);
        }
        public void createSolarSystemOnLifeStageSmall(Vector2 position)
        {
            int planetCount = 1;
            if (Power.Funk.Chance(15f))
            {
                planetCount = Power.Funk.Chance(15f) ? 3 : 2;
                planetCount = Power.Funk.Chance(4) ? 4 : planetCount;
                planetCount = Power.Funk.Chance(2) ? 5 : planetCount;
            }
            MassFunction massFunction;
            if (world.God.GameStage == GameStage.LargeStar || world.God.GameStage == GameStage.MultiStar)
                massFunction = RandStarMassWithNeutron;
            else if (planetCount == 1)
                massFunction = RandStarMassWithNeutron;
            else
                massFunction = RandStarMass;

            // Passing true makes the planet count's lower bound rise with LifeStage inside
            // createCustomSolarSystem. Each life-capable planet gets its life level from
            // createSystemLifeOnLifeStage.
            createCustomSolarSystem(position, planetCount, massFunction, Power.Funk.RandFloat(0.4f, 0.8f), createSystemLifeOnLifeStage, true);
        }
        public void createSolarSystemOnLifeStageLarge(Vector2 position)
        {
            // The star count scales with the player's own multi-star size when the player controls
            // a MultiStar. Otherwise the player counts as 1.
            int starCount = world.Player.isType(BodyType.MultiStar) ? (world.Player.Control as MultiStar).StarCount() : 1;

            int planetCount = 1;

            if (starCount > 3)
            {
                if (Power.Funk.Chance(75))
                {
                    float rand = Power.Funk.RandFloat();
                    // Cubing the random value pulls the result toward small counts. For example, 6
                    // stars with rand 0.5 gives 6 * 0.125 = 0.75, which rounds to 1.
                    planetCount = (int)Math.Round((double)(starCount * rand * rand * rand));
                }
                else
                {
                    float rand = Power.Funk.RandFloat();
                    // This branch lands near or above the player's count. With 6 stars, rand 0
                    // gives 6 + floor(-1.8) = 4, rand 0.5 gives 6 + floor(0.15) = 6, and rand 1
                    // gives 6 + 6 = 12.
                    planetCount = starCount + (int)Math.Floor((double)(rand * rand * starCount * 1.3f - starCount * 0.3f));
                }
                // The cube branch can round to 0, and that would produce no star at all, so the
                // count is raised to at least 1.
                if (planetCount < 1) planetCount = 1;
            }
            else if (Power.Funk.Chance(20))
            {
                planetCount = Power.Funk.Chance(20) ? 3 : 2;
                planetCount = Power.Funk.Chance(4) ? 4 : planetCount;
                planetCount = Power.Funk.Chance(2) ? 5 : planetCount;
            }

            MassFunction massFunction;
            if (world.God.GameStage == GameStage.LargeStar || world.God.GameStage == GameStage.MultiStar)
                massFunction = Power.Funk.Chance(2) ? RandNeutronStarMass : RandLargeStarMassWithNeutron;
            else if (planetCount == 1)
                massFunction = RandLargeStarMassWithNeutron;
            else
                massFunction = RandLargeStarMass;
            // A last roll can replace any mass choice above with a neutron-star mass, whatever the
            // stage or count.
            if (Power.Funk.Chance(0.1f)) massFunction = RandNeutronStarMass;
            createCustomSolarSystem(position, planetCount, massFunction, Power.Funk.RandFloat(0.8f, 1f), createSystemLifeOnLifeStage, true);
        }
        public void createNomadsOnLifeStageSmall(Vector2 position)
        {
            // Picks a fleet size from the life stage. This variant runs one size smaller than
            // createNomadsOnLifeStageLarge at the Small and Medium stages.
            switch (world.God.LifeStage)
            {
                case LifeStage.NoLife: createSmallNomadFleet(position); break;
                case LifeStage.Small: createSmallNomadFleet(position); break;
                case LifeStage.Medium: createMediumNomadFleet(position); break;
                case LifeStage.Large: createLargeNomadFleet(position); break;
                default: break;
            }
        }
        public void createNomadsOnLifeStageLarge(Vector2 position)
        {
            switch (world.God.LifeStage)
            {
                case LifeStage.NoLife: createSmallNomadFleet(position); break;
                case LifeStage.Small: createMediumNomadFleet(position); break;
                case LifeStage.Medium: createLargeNomadFleet(position); break;
                case LifeStage.Large: createLargeNomadFleet(position); break;
                default: break;
            }
        }
        public void createSmallNomadFleet(Vector2 position)
        {
            // Arguments are scatter radius, strikers, capitals and heavies. r.Next excludes the
            // upper bound, so this small fleet has 1 to 3 strikers, 0 or 1 capital and no heavies.
            createCustomNomadFleet(position, 100, r.Next(1, 4), r.Next(0, 2), 0);
        }
        public void createMediumNomadFleet(Vector2 position)
        {
            createCustomNomadFleet(position, 200, r.Next(3, 6), r.Next(1, 5), r.Next(0, 5));
        }
        public void createLargeNomadFleet(Vector2 position)
        {
            createCustomNomadFleet(position, 300, r.Next(6, 12), r.Next(5, 9), r.Next(4, 8));
        }
        public void createBlackHole(Vector2 position)
        {
            // When the player is a black hole, the new one is sized relative to the player. The
            // roll gives it a chance to be heavier or lighter than the player.
            if (world.Player.isType(BodyType.BlackHole))
            {
                float mass = world.Player.Control.mass;
                if (Funk.Chance(80))
                    mass += r.Next(80000, 120000);
                else mass += r.Next(-100000, -40000);
                // Keeps the result between 100000 and 1000000, and the int cast drops any
                // fraction. For example, a player of 120000 losing 90000 would reach 30000, which
                // is raised to 100000.
                mass = (int)MathHelper.Clamp(mass, MinBlackHoleMass, EndGameMass);
                createCustomBlackHole(position, mass);
            }
            else
                createCustomBlackHole(position, RandBlackHoleMass());
        }


        //====================================================================================================//
        private static int randStarMass() { return r.Next(1250, 2500); }
        /// <summary>
        /// Each chance roll either switches to a neutron-star mass or falls through to the normal
        /// range.
        /// </summary>
        private static int randStarMassWithNeutron() { return Power.Funk.Chance(3) ? randNeutronStarMass() : randStarMass(); }
        private static int randLargeStarMassWithNeutron() { return Power.Funk.Chance(6) ? randNeutronStarMass() : randLargeStarMass(); }
        private static int randSmallStarMass() { return r.Next(1250, 1750); }
        private static int randLargeStarMass() { return r.Next(1750, 2500); }
        /// <summary>
        /// Red stars are 2500 to 2989, which stays under NeutronStarMass so the 8-planet band
        /// applies.
        /// </summary>
        private static int randRedStarMass() { return r.Next(2500, NeutronStarMass - 10); }
        private static int randSmallNeutronStarMass() { return r.Next(NeutronStarMass + 50, NeutronStarMass + 200); }
        /// <summary>
        /// Neutron masses are 3100 to 3899, all at or above NeutronStarMass, so such a star gets
        /// the 4-planet cap.
        /// </summary>
        private static int randNeutronStarMass() { return r.Next(NeutronStarMass + 100, MaxStarMass - 100); }
        private static int randPlanetMass() { return r.Next(MinPlanetMass, LargePlanetMass); }
        /// <summary>
        /// Small planets are 20 to 77 and large ones 90 to 119. Only the large range crosses
        /// LifePlanetMass (80), so only large planets can hold life.
        /// </summary>
        private static int randSmallPlanetMass() { return r.Next(MinPlanetMass, LifePlanetMass - 2); }
        private static int randLargePlanetMass() { return r.Next(LifePlanetMass + 10, LargePlanetMass); }
        private static int randMaxPlanetMass() { return r.Next(LargePlanetMass + 20, MaxPlanetMass - 5); }
        private static int randBlackHoleMass() { return r.Next(MaxBlackHoleMass, MaxBlackHoleMass); }
        /// <summary>
        /// Returns whatever CustomMassValue holds at call time, so a caller sets that field before
        /// passing CustomMass as a mass function.
        /// </summary>
        private static int customMass() { return Create.CustomMassValue; }
        public static int CustomMassValue = 0; // Used along with MassFunction for CustomMass()
        //====================================================================================================//

        #region Base Functions
        public Body createCustomSolarSystem(Vector2 position, int starCount, MassFunction starMassFunction, float lifePLanetChance, LifeFunction lifeFunction, bool planetCountOnLifeStage)
        {
            // createCustomStar sets this to the star's outer edge. Each planet then grows it
            // outward, and ArrangeOrbitTree resets it at the end.
            float systemRadius = 0;
            Body centralBody = createCustomStar(position, starCount, starMassFunction, out systemRadius);
            // A null result means the star position was on screen. The whole system is then
            // skipped and null goes back to the caller.
            if (centralBody == null) return null;

            int planetCount = 0;
            // Any multi-star system gets 10 planet slots. A single star gets the cap for its
            // actual rolled mass.
            int maxPlanetCount = starCount > 1 ? MultiStarPlanets : MaxPlanetsAllowedStar(centralBody.mass);
            int minPlanetCount = 1;
            if (planetCountOnLifeStage)
            {
                switch (world.God.LifeStage)
                {
                    case LifeStage.NoLife: minPlanetCount = 1; break;
                    // The lower bound is a random fraction of the cap, rounded up. For example,
                    // Large with a cap of 6 and a roll of 0.8 gives ceil(4.8) = 5. The fraction
                    // never exceeds 1, so the minimum stays at or below the cap.
                    case LifeStage.Small: minPlanetCount = (int)Math.Ceiling(Power.Funk.RandFloat(0.1f, 0.4f) * maxPlanetCount); break;
                    case LifeStage.Medium: minPlanetCount = (int)Math.Ceiling(Power.Funk.RandFloat(0.2f, 0.6f) * maxPlanetCount); break;
                    case LifeStage.Large: minPlanetCount = (int)Math.Ceiling(Power.Funk.RandFloat(0.6f, 1.0f) * maxPlanetCount); break;
                }
            }
            // Adding 1 makes the cap inclusive, since r.Next excludes its upper bound. For
            // example, (5, 7) yields 5 or 6.
            planetCount = r.Next(minPlanetCount, maxPlanetCount + 1);

            for (int i = 0; i < planetCount; i++)
            {
                MassFunction massFunction;
                // Planets rolled under lifePLanetChance get the heavy mass range and so receive
                // life. The rest get the light range and receive none.
                if (Power.Funk.RandFloat(0, 1) < lifePLanetChance)
                    massFunction = RandLargePlanetMass;
                else
                    massFunction = RandSmallPlanetMass;

                // A planet that would land on screen is not created and does not advance
                // systemRadius. The next planet then tries the same ring at a new angle.
                createCustomPlanet(centralBody, ref systemRadius, massFunction, lifeFunction, r.Next(0, 3));
            }

            // Recomputes the layout of the whole orbit tree once all bodies exist, so systemRadius
            // becomes the arranged size.
            world.Orbits.ArrangeOrbitTree(centralBody, out systemRadius);
            // A lower limit of 0 lets the star shield roll anywhere from zero to its phase
            // maximum.
            createRandomStarShields(centralBody, 0);

            return centralBody;
        }
        public Body createCustomStar(Vector2 position, int starCount, MassFunction starMassFunction, out float systemRadius)
        {
            systemRadius = 0;
            // Uses a wider on-screen margin than planets (200 against 60), so a star never appears
            // in view.
            if (world.Camera.OnScreen(position, 200)) return null;
            Body centralBody;
            if (starCount > 1)
            {
                centralBody = MultiStar.NewMultiStar(world.multiStars, position);
                // Spreads the stars at equal angles. For example, 3 stars sit at 0, 2.09 and 4.19
                // radians.
                float angleQ = MathHelper.TwoPi / starCount;
                for (int i = 0; i < starCount; i++)
                {
                    float angle = i * angleQ;
                    float orbitDistance = starCount * 20 + 20;
                    Vector2 pos = OrbitPosition(centralBody, orbitDistance, angle);

                    Star star = Star.NewStar(world.stars, pos, starMassFunction());
                    // After the star's radius is known, it is moved so it sits starCount * 20 out
                    // from the centre plus its own radius. The first position only served to
                    // create it.
                    star.position = Funk.Polar(angle, starCount * 20 + star.radius) + centralBody.position;
                    // Every star in the group orbits the centre at the same fixed speed of -40,
                    // starting from its own angle.
                    world.Orbits.InitiateOrbit(centralBody, star, -40, angle);
                    if (Power.Funk.Chance(40f) && world.Player.isDarkMatter())
                    {
                        star.AddSpecials(Power.Funk.R.Next(5, 18), 0);
                    }
                }

                MultiStar ms = centralBody as MultiStar;
                // The temp state must be filled before EaseStarsInTemp runs. That easing is then
                // repeated ten times.
                ms.FillTemp();

                for (int i = 0; i < 10; i++)
                {
                    ms.EaseStarsInTemp();
                }



                world.Orbits.ArrangeOrbitTree(centralBody, out systemRadius);
            }
            else
            {
                centralBody = Star.NewStar(world.stars, position, starMassFunction());
                // A single star's system starts at its radius plus the star buffer, and planets
                // are placed outward from there.
                systemRadius = centralBody.radius + OrbitBaseBufferStar;
                if (Power.Funk.Chance(40f) && world.Player.isDarkMatter())
                {
                    (centralBody as Star).AddSpecials(Power.Funk.R.Next(5, 18), 0);
                }
            }
            return centralBody;
        }
        public void createRandomStarShields(Body centralBody, float lowerLimitRatio)
        {
            // A shield is given only from GameStats.Shield_StarMinPhase upward. Its maximum is
            // phase * Shield_StarPerPhase.
            int phase = centralBody.TotalPhase();
            if (centralBody.bodyType == BodyType.Star)
            {
                if (phase >= GameStats.Shield_StarMinPhase)
                {
                    centralBody.shield.ShieldActive = true;
                    centralBody.shield.SetShield(Power.Funk.RandFloat(lowerLimitRatio * phase * GameStats.Shield_StarPerPhase, phase * GameStats.Shield_StarPerPhase));
                }
            }
            else if (centralBody.bodyType == BodyType.MultiStar && phase >= GameStats.Shield_StarMinPhase)
            {
                float shieldValue = Power.Funk.RandFloat(lowerLimitRatio * phase * GameStats.Shield_StarPerPhase, phase * GameStats.Shield_StarPerPhase);
                // Counts the Star moons first, because one rolled total is shared equally among
                // them. Non-star moons of the multi-star are left out of the split.
                int starCount = 0;
                for (int i = 0; i < centralBody.moonOrbits.Count; i++)
                {
                    if (centralBody.moonOrbits[i].moon.bodyType == BodyType.Star)
                    {
                        starCount++;
                    }
                }
                for (int i = 0; i < centralBody.moonOrbits.Count; i++)
                {
                    if (centralBody.moonOrbits[i].moon.bodyType == BodyType.Star)
                    {
                        // Each star gets an equal share of the total. The division only runs for a
                        // Star moon, so starCount is at least 1 there.
                        centralBody.moonOrbits[i].moon.shield.StartShield(shieldValue / starCount, shieldValue / starCount);
                    }
                }
            }
        }
        public void createCustomAsteroidField(Vector2 position, int amount, float maxRadius)
        {
            for (int i = 0; i < amount; i++)
            {
                Vector2 pos = position + Power.Funk.RandVector(0, maxRadius);
                if (!world.Camera.OnScreen(pos, 30f))
                {
                    Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, pos, AsteroidType.Normal);
                    asteroid.velocity = Power.Funk.RandVector(10, 30f);
                }
            }
            if (world.God.GameStage == GameStage.BlackHole || world.Player.isDarkMatter())
            {
                // Squaring before scaling by 8 skews toward few dark-matter asteroids. The loop
                // runs ceil(rand) times. For example, 0.6 becomes 0.36 * 8 = 2.88, which gives 3
                // tries, and 0.5 becomes 2.0, which gives 2.
                float rand = (float)r.NextDouble();
                rand *= rand;
                rand *= 8;
                for (int i = 0; i < rand; i++)
                {
                    Vector2 pos = position + Power.Funk.RandVector(0, maxRadius);
                    if (!world.Camera.OnScreen(pos, 50f))
                    {
                        Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, pos, AsteroidType.DarkMatter);
                        asteroid.velocity = Power.Funk.RandVector(10, 30f);
                    }
                }
            }
        }
        public Planet createCustomPlanet(Vector2 position, MassFunction massFunction, LifeFunction lifeFunction, int asteroidMoons)
        {
            // A free planet has no parent orbit. The radius is local and thrown away after the
            // call.
            float sytemRadius = 0;
            return createCustomPlanet(position, null, ref sytemRadius, massFunction, lifeFunction, asteroidMoons);
        }
        public Planet createCustomPlanet(Body orbiting, ref float sytemRadius, MassFunction massFunction, LifeFunction lifeFunction, int asteroidMoons)
        {
            // The position is ignored when there is a body to orbit, because it is computed from
            // the orbiting body's position and sytemRadius.
            return createCustomPlanet(Vector2.Zero, orbiting, ref sytemRadius, massFunction, lifeFunction, asteroidMoons);
        }
        public Planet createCustomPlanet(Vector2 position, Body orbiting, ref float sytemRadius, MassFunction massFunction, LifeFunction lifeFunction, int asteroidMoons)
        {
            Planet planet;
            float systemR = 0;
            if (orbiting == null)
            {
                if (world.Camera.OnScreen(position, 60)) return null;
                planet = Planet.NewPlanet(world.planets, position, (float)massFunction());
                // A free planet drifts with a random velocity. An orbiting planet gets its motion
                // from InitiateOrbit instead.
                planet.velocity = Power.Funk.RandVector(0, 20);
            }
            else
            {
                float angle = Power.Funk.RandAngle();
                // Before the planet exists, its radius is unknown, so the on-screen check uses the
                // inner edge of the new ring.
                Vector2 pos = Funk.Polar(angle, sytemRadius + OrbitBufferPlanetOnStar) + orbiting.position;
                if (world.Camera.OnScreen(pos, 60)) return null;
                planet = Planet.NewPlanet(world.planets, pos, (float)massFunction());
                // The radius advances by the gap, then by one planet radius to its centre, then by
                // another radius to its outer edge for the next body. For example, starting at 100
                // with a gap of 50 and radius 10, the centre is at 160 and the next ring starts
                // from 170.
                sytemRadius += OrbitBufferPlanetOnStar;
                sytemRadius += planet.radius;
                planet.position = Funk.Polar(angle, sytemRadius) + orbiting.position;
                sytemRadius += planet.radius;
                world.Orbits.InitiateOrbit(orbiting, planet, OrbitSpeed(), angle);
            }
            // Asteroid moons start just outside the planet's own surface, separate from the parent
            // system's radius.
            systemR = planet.radius + OrbitBaseBufferPlanet;
            if (planet.mass > LifePlanetMass)
            {
                // The life function fills the shared TempLifeValues, and SetLife reads it straight
                // away. The shield maximum below depends on the level that SetLife produces.
                lifeFunction(ref TempLifeValues);
                planet.life.SetLife(ref TempLifeValues);
                float maxShield = planet.life.xp.Level * GameStats.Shield_PerLevel + GameStats.Shield_Base;
                // The current shield is rolled from 0 to the maximum, so a life planet can start
                // partly or fully shielded.
                planet.shield.SetShield(Power.Funk.RandFloat(0, maxShield));
                planet.shield.SetMaxShield(maxShield);
            }
            for (int i = 0; i < asteroidMoons; i++)
            {
                createAsteroidMoon(planet, ref systemR);
            }
            if (Funk.Chance(30f) && world.Player.isDarkMatter())
            {
                planet.AddSpecials(Funk.R.Next(1, 8), 0);
            }
            return planet;
        }
        public void createAsteroidMoon(Planet planet, ref float sytemRadius)
        {
            float angle = Funk.RandAngle();
            // Same ring-stacking as planet orbits, but with a gap of 5. A moon that lands on
            // screen is skipped without advancing sytemRadius.
            Vector2 pos = Funk.Polar(angle, sytemRadius + Create.OrbitBufferAsteroidOnPlanet) + planet.position;
            if (world.Camera.OnScreen(pos, 30f)) return;
            Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, pos, AsteroidType.Normal);
            sytemRadius += Create.OrbitBufferAsteroidOnPlanet;
            sytemRadius += asteroid.radius;
            asteroid.position = Funk.Polar(angle, sytemRadius) + planet.position;
            sytemRadius += asteroid.radius;
            world.Orbits.InitiateOrbit(planet, asteroid, OrbitSpeed(), angle);
        }
        public void createCustomBlackHole(Vector2 position, float mass)
        {
            if (world.Camera.OnScreen(position, 300)) return;
            BlackHole blackHole = BlackHole.NewBlackHole(world.blackHoles, position, mass);
            blackHole.velocity = Funk.RandVector(0, 20);
        }
        public void createCustomNomadFleet(Vector2 position, float maxRadius, int strikerAmount, int capitalAmount, int heavyAmount)
        {
            // A unit direction toward the camera centre, turned by up to 90 degrees either side.
            // The whole fleet shares it, so all ships head the same general way.
            Vector2 moveDir = Funk.Polar(Funk.VectorToAngle(world.Camera.CameraCenter() - position) + Funk.RandFloat(-(float)Math.PI / 2, (float)Math.PI / 2), 1);
            for (int i = 0; i < strikerAmount; i++)
            {
                // Each ship is placed at a random angle and distance up to maxRadius around the
                // fleet centre. Ships that land on screen are dropped inside createNomad.
                Vector2 pos = position + Funk.Polar(Funk.RandAngle(), Funk.RandFloat(0, maxRadius));
                createNomad(pos, ShipType.Striker, moveDir);
            }
            for (int i = 0; i < capitalAmount; i++)
            {
                Vector2 pos = position + Funk.Polar(Funk.RandAngle(), Funk.RandFloat(0, maxRadius));
                createNomad(pos, ShipType.Capital, moveDir);
            }
            for (int i = 0; i < heavyAmount; i++)
            {
                Vector2 pos = position + Funk.Polar(Funk.RandAngle(), Funk.RandFloat(0, maxRadius));
                createNomad(pos, ShipType.Heavy, moveDir);
            }
        }
        public void createNomad(Vector2 position, ShipType type, Vector2 moveDir)
        {
            // Each ship is checked against the camera and the ship cap on its own, so a fleet can
            // spawn only part of its members.
            if (world.Camera.OnScreen(position, 30f)) return;
            Ship ship = null;
            switch (type)
            {
                case ShipType.Striker:
                    if (!CanCreateShip<Striker>(world.strikers)) return;
                    ship = Striker.NewStriker(world.strikers, position);
                    break;
                case ShipType.Capital:
                    if (!CanCreateShip<Capital>(world.capitals)) return;
                    ship = Capital.NewCapital(world.capitals, position);
                    break;
                case ShipType.Heavy:
                    if (!CanCreateShip<Heavy>(world.heavys)) return;
                    ship = Heavy.NewHeavy(world.heavys, position);
                    break;
            }
            if (ship != null)
                ship.homePosition = position + moveDir * 3000 * 0.6f;
        }
        #endregion

        #region Life Functions
        public void createSystemLifeOnLifeStage(ref LifeValues lifeValues)
        {
            // Weights are large, medium, small and evolving. As LifeStage rises they shift from
            // evolving life toward large life. For example, NoLife gives large about 5 in 85.
            LifeFunction lifeFunction = null;
            switch (world.God.LifeStage)
            {
                case LifeStage.NoLife: lifeFunction = lifeFunctionOnChance(5, 10, 30f, 40f); break;
                case LifeStage.Small: lifeFunction = lifeFunctionOnChance(10, 15f, 40f, 20); break;
                case LifeStage.Medium: lifeFunction = lifeFunctionOnChance(20, 40f, 20, 10); break;
                case LifeStage.Large: lifeFunction = lifeFunctionOnChance(60, 20, 10, 00); break;
            }
            lifeFunction(ref lifeValues);
        }
        public void createSoloLifeOnLifeStage(ref LifeValues lifeValues)
        {
            LifeFunction lifeFunction = null;
            switch (world.God.LifeStage)
            {
                // Solo planets are weighted toward evolving and small life more than system
                // planets at the same stage.
                case LifeStage.NoLife: lifeFunction = lifeFunctionOnChance(0, 0, 20, 60); break;
                case LifeStage.Small: lifeFunction = lifeFunctionOnChance(0, 10, 30f, 40f); break;
                case LifeStage.Medium: lifeFunction = lifeFunctionOnChance(5, 10, 30f, 30f); break;
                case LifeStage.Large: lifeFunction = lifeFunctionOnChance(10, 20, 30f, 20); break;
            }
            lifeFunction(ref lifeValues);
        }
        public LifeFunction lifeFunctionOnChance(float largeChance, float mediumChance, float smallChance, float evolvingChance)
        {
            // Picks a tier by where a random draw falls in the cumulative weights. Weights need
            // not sum to 100. For example, with (20, 30, 30, 20), a draw of 45 lies above 20 and
            // at or below 50, so it returns MediumLife.
            float maxChance = largeChance + mediumChance + smallChance + evolvingChance;
            float rand = Power.Funk.RandFloat(0, maxChance);
            if (rand <= largeChance)
                return LargeLife;
            else if (rand > largeChance && rand <= largeChance + mediumChance)
                return MediumLife;
            else if (rand > largeChance + mediumChance && rand <= largeChance + mediumChance + smallChance)
                return SmallLife;
            else
                return EvolvingLife;
        }

        private static void createEmptyLife(ref LifeValues lifeValues)
        {
            lifeValues.Default();
            // Only the evolution time differs from the defaults. Evolving life rolls it from -25
            // to 25.
            lifeValues.evolutionTime = 0;
        }
        private static void createEvolvingLife(ref LifeValues lifeValues)
        {
            lifeValues.Default();
            lifeValues.evolutionTime = Funk.RandFloat(-25, 25);
        }
        private static void createSmallLife(ref LifeValues lifeValues)
        {
            lifeValues.Default();
            // The small, medium and large tiers differ in ship and turret counts and in the XP
            // band, which covers 0 to 40%, 40 to 70% and 70 to 100% of the total XP.
            lifeValues.phase = 2;
            lifeValues.evolutionTime = GameStats.Life_TotalEvolutionTime;
            lifeValues.strikers = Funk.RandInt(0, 3);
            lifeValues.capitals = Funk.Chance(20) ? 1 : 0;
            lifeValues.heavys = Funk.Chance(20) ? 1 : 0;
            lifeValues.auras = 0;
            lifeValues.turrets = Funk.RandInt(1, 3);
            // XP is a share of the total experience across all Life_XPLevels. The level it reaches
            // then sets the planet's shield maximum in createCustomPlanet.
            float maxXP = UpgradeStat.TotalExperienceInRelative(GameStats.Life_XPLevels);
            lifeValues.xp = maxXP * Power.Funk.RandFloat(0, 0.4f);
        }
        private static void createMediumLife(ref LifeValues lifeValues)
        {
            lifeValues.Default();
            lifeValues.phase = 2;
            lifeValues.evolutionTime = GameStats.Life_TotalEvolutionTime;
            lifeValues.strikers = Funk.RandInt(1, 4);
            lifeValues.capitals = Funk.RandInt(0, 2);
            lifeValues.heavys = Funk.RandInt(0, 2);
            lifeValues.auras = 0;
            lifeValues.turrets = Funk.RandInt(2, 4);
            float maxXP = UpgradeStat.TotalExperienceInRelative(GameStats.Life_XPLevels);
            lifeValues.xp = maxXP * Power.Funk.RandFloat(0.4f, 0.7f);
        }
        private static void createLargeLife(ref LifeValues lifeValues)
        {
            lifeValues.Default();
            lifeValues.phase = 2;
            lifeValues.evolutionTime = GameStats.Life_TotalEvolutionTime;
            lifeValues.strikers = Funk.RandInt(1, 4);
            lifeValues.capitals = Funk.RandInt(1, 3);
            lifeValues.heavys = Funk.RandInt(1, 3);
            lifeValues.auras = 0;
            lifeValues.turrets = Funk.RandInt(3, 6);
            float maxXP = UpgradeStat.TotalExperienceInRelative(GameStats.Life_XPLevels);
            lifeValues.xp = maxXP * Power.Funk.RandFloat(0.7f, 1);
        }
        private static void createMaxedLife(ref LifeValues lifeValues)
        {
            // Fixed values with no randomness: full XP, 3 strikers, 2 capitals, 2 heavies and 5
            // turrets.
            lifeValues.Default();
            lifeValues.phase = 2;
            lifeValues.evolutionTime = GameStats.Life_TotalEvolutionTime;
            lifeValues.strikers = 3;
            lifeValues.capitals = 2;
            lifeValues.heavys = 2;
            lifeValues.auras = 0;
            lifeValues.turrets = 5;
            float maxXP = UpgradeStat.TotalExperienceInRelative(GameStats.Life_XPLevels);
            lifeValues.xp = maxXP;
        }
        #endregion

        #region Helper                   
        public static float OrbitSpeed()
        {
            // Magnitude from 20 to 160 with a random sign, so bodies orbit in either direction.
            float speed = Funk.RandFloat(20, 160);
            if (Funk.Coin())
            {
                speed = -speed;
            }
            return speed;
        }
        public static Vector2 OrbitPosition(Body body, float orbitDistance, float orbitAngle)
        {
            // The point at orbitDistance from the body along orbitAngle. createCustomStar uses it
            // for the first placement of each star.
            return Funk.Polar(orbitAngle, orbitDistance) + body.position;
        }

        public bool CanCreateShip<T>(Power.PooledDepthContainer<T> container) where T : Power.IDrawableObject
        {
            if (typeof(T) == typeof(Missile)) return true; // Missiles shouldn't be capped
            // The cap counts world.combatShips as a whole, not the passed container. Every
            // non-missile ship type therefore shares one limit, GameStats.TotalShips.
            return world.combatShips.Count < GameStats.TotalShips;
        }
        #endregion
    }
}
