/*
 * Runs one game world. The constructor builds fixed-size object pools and the list of draw layers
 * once, and Update then advances everything on each frame. Costly ship-to-body and ship-to-ship
 * checks are spread over several calls through saved cursors. Pairwise body physics alternates
 * with ship range checks on a flip flag, unless 60 Hz physics applies. The physics pass tests each
 * pairing of body kinds for overlap, elastic bounce, gravity and orbit capture, and passes
 * collisions to CollisionEvent for rumble and sound. Removal is deferred: RemoveObject deactivates
 * an object and queues it, and Update drains the queue at two fixed points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Power;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    /// <summary>
    /// The pools used here (asteroids, planets, stars, multiStars, blackHoles, strikers and the
    /// rest) and lists such as allShips, allStars, activeLife and nomadShips are not declared in
    /// this class, so they are inherited from CoreWorld.
    /// </summary>
    public class World : CoreWorld
    {
        public Epsilon epsilon;

        public GraphicsManager Graphics;

        public AudioManager AudioXACT;
        public Moosic Music;

        public WorldCamera Camera = new WorldCamera();
        public Player Player;

        public God God;
        public Random random = new Random();

        /// <summary>
        /// Broad phase for asteroid pairs. It is built with 120, the same number as the asteroid
        /// pool filled in the constructor.
        /// </summary>
        public SweepAndPrune AsteroidCollider;
        public Quadrants Quadrants;
        public Quadrants Quadrants2;
        public NebulaBase NebulaBase;
        public StatsAndObjectiveManager WorldObjectives;
        public ParticleFactory Particles;
        public BackgroundMissionText BackgroundMissionText;
        public LeftInterface LeftInterface;
        public RightInterface RightInterface;
        public IndicatorManager Indicators;
        public BoundingAreaManager BoundingAreas;
        public ChaosManager Chaos;

        /// <summary>
        /// Objects queued by RemoveObject. They are already inactive but stay in their lists until
        /// ClearObjectRemovalList pops them. The capacity of 100 only presizes the stack; it is not
        /// a limit.
        /// </summary>
        public Stack<GameObject> objectsToRemove = new Stack<GameObject>(100);

        /// <summary>
        /// Number of ships that run UpdateNearbyBodies on each 60 Hz tick when batching is on.
        /// </summary>
        int nearbyBodyPerFrame = 10;
        /// <summary>
        /// Round-robin cursor into allShips where the next batch of UpdateNearbyBodies starts. It
        /// wraps to 0 after the last ship.
        /// </summary>
        int nearbyBodyCurrent = 0;
        int nomadToLifeFrame = 1;
        int lifeToLifeFrame = 3;

        int nomadToLifeCurrent = 0;
        /// <summary>
        /// Saved pair position (i, j) into activeLife. It lets ResolveShipRanges stop after a few
        /// hostile pairs and resume on a later call. j is always kept past i, so each unordered
        /// pair is visited once.
        /// </summary>
        int lifeToLife_i = 0;
        int lifeToLife_j = 1;
        /// <summary>
        /// Selects even (0) or odd (1) ship indices for the next CheckNearbyBodies pass. It toggles
        /// on every 60 Hz tick.
        /// </summary>
        int nearbyBodyUpdateCount = 0;
       
        /// <summary>
        /// Flipped on every Update. When true, body physics runs. When false, ship ranges run, plus
        /// body physics when 60 Hz physics applies.
        /// </summary>
        bool flipper = false;

        /// <summary>
        /// Runs body collisions and gravity on every Update call instead of every other one. Update
        /// halves the gravity per call to match.
        /// </summary>
        public bool ForceRun60Physics = false;
        /// <summary>
        /// Makes every ship refresh and check its nearby bodies on each 60 Hz tick, instead of in
        /// batches of nearbyBodyPerFrame and on alternating halves.
        /// </summary>
        public bool ForceShipBodyCollisionMax = false;

        /// <summary>
        /// Interval of one sixtieth of a second, given in seconds like elapsed. It drives
        /// frameRate60Trigger.
        /// </summary>
        Timer frameRateTimer = new Timer(16.666666f / 1000);
        public bool frameRate60Trigger = false;

        /// <summary>
        /// Gravity multiplier scaled by frame time. It is recomputed at the end of Update, so the
        /// physics in a frame uses the value from the previous frame.
        /// </summary>
        float localGravFactor = 1.0f;
        float localCollisionDamageFactor = 1.0f;

        /// <summary>
        /// These options are static, so they are shared by every World instance and keep their
        /// values when a new world is built.
        /// </summary>
        public static bool UseTrollFace = false;

        public static bool ShowFullOrbits = false;
        public static StarColorMode StarColorMode = StarColorMode.Normal;
        public static SpawnMode SpawnMode = SpawnMode.Off;
        public static bool FireOnAction = false;
        public static bool ShowMotionPaths = false;
        /// <summary>
        /// Centre around which CreateStartingObjects scatters the opening asteroids.
        /// </summary>
        public static Vector2 Start_Position = new Vector2(273,369);

        /// <summary>
        /// God is created, and its missions built, before the layers are registered, because
        /// several draw layers are mission objects looked up by name with GetMission. SortDepths
        /// runs once, after every AddDepth call.
        /// </summary>
        public World(Epsilon epsilon, SpriteSheet[] sheets)
        {
            this.epsilon = epsilon;

            Graphics = new GraphicsManager();
            Graphics.AddSheets(sheets);

            // Audio comes from Main's shared manager instead of being created for each world, and
            // Music wraps that same manager.
            AudioXACT = epsilon.Main.GlobalAudio;
            Music = new Moosic(AudioXACT);
            
            Player = new Player(this);

            BackgroundMissionText = new BackgroundMissionText(this);
            AsteroidCollider = new SweepAndPrune(120);
            // SavedBodies and Orbits are assigned here but not declared in this class, so they
            // come from CoreWorld.
            SavedBodies = new SavedBodyManager(this);

            Quadrants = new Quadrants(this, 0, 1f);
            NebulaBase = new NebulaBase(this);
            Orbits = new OrbitManager(this);
            Indicators = new IndicatorManager(this);
            RightInterface = new RightInterface(this);
            WorldObjectives = new StatsAndObjectiveManager(this);
            // The chaos manager receives a font straight from the global font dictionary by key.
            Chaos = new ChaosManager(this, epsilon.Main.FontsContent["venus_10_1"]);
            Particles = new ParticleFactory(this);
            BoundingAreas = new BoundingAreaManager(this);

            LeftInterface = new LeftInterface(this);

            // Sets anisotropic filtering on the default sampler that Graphics uses for sprites.
            Graphics.DefaultSamplerState.Filter = TextureFilter.Anisotropic;

            God = new God(this);
            God.CreateMissionAPI();
            God.Missions.CreateMissions();

            // Each pool is filled once with a fixed number of objects created in advance: 120
            // asteroids, 50 planets, 50 stars, 10 multi-stars, 10 black holes, 120 strikers, 80
            // capitals, 80 auras, 80 heavies, 60 missiles and 100 turrets. Each object is given
            // its own pool.
            Asteroid[] asteroidArray = new Asteroid[120];
            for (int i = 0; i < asteroidArray.Length; i++)
            {
                asteroidArray[i] = new Asteroid(this, Graphics, asteroids);
            }
            asteroids.FillPool(asteroidArray);

            Planet[] planetArray = new Planet[50];
            for (int i = 0; i < planetArray.Length; i++)
            {
                planetArray[i] = new Planet(this, Graphics, planets);
            }
            planets.FillPool(planetArray);

            Star[] starArray = new Star[50];
            for (int i = 0; i < starArray.Length; i++)
            {
                starArray[i] = new Star(this, Graphics, stars);
            }
            stars.FillPool(starArray);

            MultiStar[] multiStarArray = new MultiStar[10];
            for (int i = 0; i < multiStarArray.Length; i++)
            {
                multiStarArray[i] = new MultiStar(this, Graphics, multiStars);
            }
            multiStars.FillPool(multiStarArray);

            BlackHole[] blackHoleArray = new BlackHole[10];
            for (int i = 0; i < blackHoleArray.Length; i++)
            {
                blackHoleArray[i] = new BlackHole(this, Graphics, blackHoles);
            }
            blackHoles.FillPool(blackHoleArray);

            // Ship, missile and turret constructors receive only the world and their pool, unlike
            // bodies, which are also handed the GraphicsManager.
            Striker[] strikerArray = new Striker[120];
            for (int i = 0; i < strikerArray.Length; i++)
            {
                strikerArray[i] = new Striker(this, strikers);
            }
            strikers.FillPool(strikerArray);

            Capital[] capitalArray = new Capital[80];
            for (int i = 0; i < capitalArray.Length; i++)
            {
                capitalArray[i] = new Capital(this, capitals);
            }
            capitals.FillPool(capitalArray);

            Aura[] auraArray = new Aura[80];
            for (int i = 0; i < auraArray.Length; i++)
            {
                auraArray[i] = new Aura(this, auras);
            }
            auras.FillPool(auraArray);

            Heavy[] heavyArray = new Heavy[80];
            for (int i = 0; i < heavyArray.Length; i++)
            {
                heavyArray[i] = new Heavy(this, heavys);
            }
            heavys.FillPool(heavyArray);

            Missile[] missileArray = new Missile[60];
            for (int i = 0; i < missileArray.Length; i++)
            {
                missileArray[i] = new Missile(this, missiles);
            }
            missiles.FillPool(missileArray);

            Turret[] turretArray = new Turret[100];
            for (int i = 0; i < turretArray.Length; i++)
            {
                turretArray[i] = new Turret(this, turrets);
            }
            turrets.FillPool(turretArray);

            // Draw layers are registered here. Interface layers pass
            // CameraMethod.NotAffectedByCamera, and world-space overlays pass
            // AffectedByCamera_NonHalf. The order of these calls is not the final draw order,
            // because SortDepths reorders the layers after all of them are added.
            Graphics.AddDepth(God.FinalCutscene);
            Graphics.AddDepth(God.Missions, "menus", DrawMethod.PausedWorld);
            Graphics.AddDepth(LeftInterface, "menus", DrawMethod.PausedWorld, CameraMethod.NotAffectedByCamera);
            Graphics.AddDepth(RightInterface, "menus", DrawMethod.PausedWorld, CameraMethod.NotAffectedByCamera);
            Graphics.AddDepth(Indicators, "menus", DrawMethod.PausedWorld, CameraMethod.NotAffectedByCamera);

            // The three missions fetched by name are also registered as draw layers of their own
            // in the gameplay group, apart from God.Missions.
            Graphics.AddDepth(God.Missions.GetMission("m_planetDodger") as PlanetDodger, "gameplay", DrawMethod.Normal, CameraMethod.AffectedByCamera_NonHalf);
            Graphics.AddDepth(God.Missions.GetMission("c_concertEncore") as ConcertChallenge, "gameplay", DrawMethod.Normal, CameraMethod.AffectedByCamera_NonHalf);
            Graphics.AddDepth(God.Missions.GetMission("c_geometry") as GeometryChallenge, "gameplay", DrawMethod.Normal, CameraMethod.AffectedByCamera_NonHalf);

            Graphics.AddDepth(stars, "gameplay", DrawMethod.Normal);
            Graphics.AddDepth(Particles.StarAbsorbParticles, "gameplay", DrawMethod.Normal, CameraMethod.AffectedByCamera_NonHalf);
            Graphics.AddDepth(Particles.CutsceneParticles, "gameplay", DrawMethod.BeforeParticles, CameraMethod.AffectedByCamera_NonHalf);

            Graphics.AddDepth(Particles.BodySmokeParticles);
            Graphics.AddDepth(Particles.ShipSmokeParticles);
            Graphics.AddDepth(Particles.BodyDustParticles);
            Graphics.AddDepth(Particles.ShipExhaustParticles);
            Graphics.AddDepth(Particles.FragmentParticles);
            Graphics.AddDepth(Particles.CutsceneSparkParticles);
            Graphics.AddDepth(Particles.ShipSparkParticles);
            Graphics.AddDepth(Particles.ZapParticles, "gameplay");
            Graphics.AddDepth(Particles.AbsorbParticles, "gameplay");

            Graphics.AddDepth(planets, "gameplay");
            Graphics.AddDepth(asteroids, "gameplay");
            Graphics.AddDepth(strikers, "gameplay");
            Graphics.AddDepth(missiles, "gameplay");
            Graphics.AddDepth(heavys, "gameplay");
            Graphics.AddDepth(auras, "gameplay");
            Graphics.AddDepth(capitals, "gameplay");
            Graphics.AddDepth(blackHoles, "gameplay");
            Graphics.AddDepth(Particles.BodyExtraParticles, "gameplay", DrawMethod.Normal);

            Graphics.AddDepth(BoundingAreas, "gameplay", DrawMethod.BeforeParticles);
            Graphics.AddDepth(God.Missions.GetMission("m_finalBoss") as FinalBoss, "gameplay", DrawMethod.BeforeParticles, CameraMethod.AffectedByCamera_NonHalf);
            // FullOrbitHelper is created inline, so Graphics holds the only reference to it.
            Graphics.AddDepth(new FullOrbitHelper(this), "gameplay", DrawMethod.BeforeParticles, CameraMethod.AffectedByCamera_NonHalf);
            Graphics.AddDepth(Orbits, "gameplay", DrawMethod.BeforeParticles, CameraMethod.AffectedByCamera_NonHalf);

            Graphics.AddDepth(Quadrants, "backgrounds", DrawMethod.Normal);
            Graphics.AddDepth(NebulaBase);

            // Must come after the last AddDepth, so that every layer takes part in the sort.
            Graphics.SortDepths();

            // Runs last, once God, the missions and the draw layers all exist.
            God.EndGameScenes.SetScripts();
        }

        /// <summary>
        /// Seeds 20 asteroids around Start_Position, but only when the player starts as an asteroid
        /// or a planet. Each asteroid gets a starting drift from Funk.RandVector(0, 15). Any other
        /// starting type gets nothing.
        /// </summary>
        public void CreateStartingObjects()
        {
            if (Player.isType(BodyType.Asteroid) || Player.isType(BodyType.Planet))
            {
                for (int i = 0; i < 20; i++)
                {

                    Vector2 pos = Start_Position + Funk.RandVector(400f, 1400f);
                    Asteroid asteroid = Asteroid.NewAsteroid(asteroids, pos, AsteroidType.Normal);
                    asteroid.velocity = Funk.RandVector(0, 15);
                }
            }
        }

        /// <summary>
        /// Order of each call: drain removals, update bodies and then ships, run the 60 Hz
        /// ship-to-body work, run the alternating physics, update God, drain removals again, then
        /// update particles, the player, the camera, the backgrounds, audio, the interface and
        /// rumble.
        /// </summary>
        public void Update(float elapsed)
        {
            #region/* Update Objects */
            frameRate60Trigger = frameRateTimer.Update(elapsed);
            // Any frame longer than 1/70 s (about 14.3 ms) counts as a 60 Hz tick by itself. At 60
            // fps or slower every frame therefore runs the ship work, and only faster frames rely
            // on the timer.
            if(elapsed > (1f/70f)) frameRate60Trigger = true;
            
            // Drains removals queued since the second drain of the previous call, for example by
            // the player, the interface or particles, before anything loops over the lists.
            ClearObjectRemovalList();
            
            // Count is re-read on every pass. Removal through RemoveObject is deferred, so these
            // lists do not shrink while they are being looped over.
            for (int i = 0; i < planets.objects.Count; i++)
                planets.objects[i].Update(elapsed);
            for (int i = 0; i < asteroids.objects.Count; i++)
                asteroids.objects[i].Update(elapsed);
            for (int i = 0; i < multiStars.objects.Count; i++)
                multiStars.objects[i].Update(elapsed);
            for (int i = 0; i < stars.objects.Count; i++)
                stars.objects[i].Update(elapsed);
            for (int i = 0; i < blackHoles.objects.Count; i++)
                blackHoles.objects[i].Update(elapsed);
            for (int i = 0; i < allShips.Count; i++)
                allShips[i].Update(elapsed);
            // 60 Hz work. A batch of ships refreshes its nearby bodies, then half of all ships
            // check them, alternating even and odd indices, so each ship checks on every second
            // tick.
            if (frameRate60Trigger)
            {
                ResolveShipSearchNearbyBodies();

                if (ForceShipBodyCollisionMax)
                {
                    // Start 0 and step 1 cover every ship on this tick.
                    ResolveShipCheckNearbyBodies(0, 1);
                }
                else
                {
                    ResolveShipCheckNearbyBodies(nearbyBodyUpdateCount, 2);
                    nearbyBodyUpdateCount++;
                    if (nearbyBodyUpdateCount >= 2) nearbyBodyUpdateCount = 0;
                }

            }

            // Players who are an asteroid or a black hole, or the force flag, get body physics on
            // every call instead of every other call.
            bool physics60 = ForceRun60Physics || Player.isType(BodyType.Asteroid) || Player.isType(BodyType.BlackHole);

            // With physics60 false the calls run physics, ranges, physics, ranges. With it true
            // they run physics, ranges plus physics, physics, and so on. Ship ranges always run on
            // every second call.
            if (flipper) ResolveBodyCollisionsAndGravity();
            else
            {
                ResolveShipRanges();
                if (physics60) ResolveBodyCollisionsAndGravity();
            }
            flipper = !flipper;
            God.Update(elapsed);

            // The second drain picks up bodies and ships removed during physics and God.Update,
            // before particles and the interface read them.
            ClearObjectRemovalList();

            Particles.Update(elapsed);

            #endregion

            Player.Update(elapsed,Camera);
            Camera.Update(elapsed);
            Quadrants.Update(elapsed);
            NebulaBase.Update(elapsed);
            BackgroundMissionText.Update(elapsed);
            Music.Update(elapsed);

            // Runs after Camera.Update, so particles and positional audio use this frame's camera.
            UpdateCamera();
            WorldObjectives.Update(elapsed);
            LeftInterface.Update(elapsed);
            Indicators.Update(elapsed);
            RightInterface.Update(elapsed);
            BoundingAreas.Update(elapsed);
            Rumbler.Update(elapsed);

            // Example: with Adjust_Grav_Factor 1 at 60 fps, elapsed × 60 is 1, so the factor is 1.
            // At 30 fps it is 2, so the pull per second stays about the same. With physics60 it
            // halves to 0.5, because physics then runs twice as often.
            localGravFactor = GameStats.Adjust_Grav_Factor.Value * elapsed*60;
            localGravFactor = physics60 ? localGravFactor * 0.5f : localGravFactor;
            localCollisionDamageFactor = GameStats.Adjust_CollisionDamage_Factor.Value;
            // Pool and list sizes are published as debug values on every frame.
            PowerMain.SetDebugValue("Asteroid Count", (float)asteroids.objects.Count);
            PowerMain.SetDebugValue("Planet Count", (float)planets.objects.Count);
            PowerMain.SetDebugValue("Star Count", (float)stars.objects.Count);
            PowerMain.SetDebugValue("BlackHole Count", (float)blackHoles.objects.Count);
            PowerMain.SetDebugValue("Ship Count", (float)allShips.Count);
            PowerMain.SetDebugValue("Missile Count", (float)missiles.objects.Count);
            
        }

        /// <summary>
        /// Pushes the current projection to the particles and the camera to the audio manager, for
        /// positional sound.
        /// </summary>
        public void UpdateCamera()
        {
            Particles.UpdateCamera(Camera.GetProjectionMatrix());
            AudioXACT.UpdateCamera(Camera);
        }

        public void UpdateAllCompositions()
        {
        }

        /// <summary>
        /// Deactivates the object at once, so code that checks isActive treats it as gone straight
        /// away. The Remove call is deferred to ClearObjectRemovalList, so lists being looped over
        /// are not changed mid-loop. A second call for an object that is already queued is ignored.
        /// Contains scans the whole stack.
        /// </summary>
        public void RemoveObject(GameObject obj)
        {
            if (!objectsToRemove.Contains(obj))
            {
                obj.Deactivate();
                objectsToRemove.Push(obj);
            }
        }

        /// <summary>
        /// Pops objects in reverse order of queueing and calls Remove on each. The loop keeps going
        /// until the stack is empty, including any objects pushed while it runs.
        /// </summary>
        private void ClearObjectRemovalList()
        {
            while (objectsToRemove.Count > 0)
            {
                GameObject gameObject = objectsToRemove.Pop();
                gameObject.Remove();
            }
        }

        #region/* Physics */

        /// <summary>
        /// Handles each pairing of body kinds on every call. The overlap test compares the squared
        /// centre distance with the squared sum of the radii, which avoids a square root. Example:
        /// radii 10 and 20 give 900, so centres 29 apart (841) collide. GameStats.Grav_Dist is
        /// compared with the same squared distance, so it is a squared range.
        /// </summary>
        public void ResolveBodyCollisionsAndGravity()
        {
                // Check for collision and details
                Body b1;
                Body b2;

                Vector2 collisionNormal;
                float distSquared;
                float force1;
                float force2;
                bool active1;
                bool active2;

                // Star v Star
                for (int i = 0; i < allStars.Count; i++)
                {
                    // The inner loop starts at i + 1, so each unordered pair of stars is handled
                    // once, and a star is never paired with itself.
                    b1 = (Body)allStars[i];
                    if (!b1.isActive)
                        continue;
                    for (int j = i + 1; j < allStars.Count; j++)
                    {
                        b2 = (Body)allStars[j];
                        if (!b2.isActive)
                            continue;
                        Vector2.DistanceSquared(ref b1.position, ref b2.position,out distSquared);
                        if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius))
                        {

                            // D = b1 − b2 points from b2 to b1. ResolveMomentumCollision expects
                            // it as first minus second and normalises it itself.
                            Vector2.Subtract(ref b1.position, ref b2.position,out collisionNormal);
                            ResolveMomentumCollision(b1, b2, collisionNormal, distSquared, out force1, out force2);

                            // isActive is read before the Collision calls. This lets a body that
                            // goes inactive in this very collision be detected and credited to the
                            // player.
                            active1 = b1.isActive;
                            active2 = b2.isActive;
                            CollisionEvent(b1, b2, force1);

                            // Each body receives the impulse size of its own velocity change:
                            // force2 comes from b1's change and force1 from b2's change.
                            b1.Collision(b2, force2);
                            b2.Collision(b1, force1);

                            if (active1 && !b1.isActive)
                            {
                                // A star counts as destroyed by the player when the other star is
                                // the controlled body or orbits the controlled body.
                                if (b2 == Player.Control || (b2.ownOrbit != null && b2.ownOrbit.parent == Player.Control))
                                {
                                    WorldObjectives.StarDestroyedByPlayerCollision((Star)b1);
                                }
                            }
                            if (active2 && !b2.isActive)
                            {
                                if (b1 == Player.Control || (b1.ownOrbit != null && b1.ownOrbit.parent == Player.Control))
                                {
                                    WorldObjectives.StarDestroyedByPlayerCollision((Star)b2);
                                }
                            }
                        }
                        else if (distSquared < GameStats.Grav_Dist)
                        {

                            Vector2.Subtract(ref b1.position, ref b2.position, out collisionNormal);
                            Funk.SafeNormalize(ref collisionNormal);
                            // Two stars that share an orbit parent skip gravity between them.
                            // Every other pair of stars within range pulls.
                            if (b1.ownOrbit == null || b2.ownOrbit == null || b1.ownOrbit.parent != b2.ownOrbit.parent)
                            {
                                ResolveStarGravity(b1, b2, collisionNormal, distSquared);
                            }
                        }

                    }
                }

                // Planet v Planet
                for (int i = 0; i < allPlanets.Count; i++)
                {
                    b1 = (Body)allPlanets[i];
                    if (!b1.isActive)
                        continue;
                    for (int j = i + 1; j < allPlanets.Count; j++)
                    {
                        b2 = (Body)allPlanets[j];
                        if (!b2.isActive)
                            continue;
                        Vector2.DistanceSquared(ref b1.position, ref b2.position,out distSquared);
                        if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius))
                        {

                            Vector2.Subtract(ref b1.position, ref b2.position, out collisionNormal);
                            ResolveMomentumCollision(b1, b2, collisionNormal, distSquared, out force1, out force2);
                            
                            active1 = b1.isActive;
                            active2 = b2.isActive;
                            CollisionEvent(b1, b2, force1);

                            b1.Collision(b2, force2);
                            b2.Collision(b1, force1);

                            if (active1 && !b1.isActive)
                            {
                                // For planet pairs, only a directly controlled planet is credited.
                                // Orbits are not followed here.
                                if (b2 == Player.Control)
                                {
                                    WorldObjectives.PlanetDestroyedByPlayerCollision((Planet)b1);
                                }

                            }
                            if (active2 && !b2.isActive)
                            {
                                if (b1 == Player.Control)
                                {
                                    WorldObjectives.PlanetDestroyedByPlayerCollision((Planet)b2);
                                }
                            }

                        }
                        else if (distSquared < GameStats.Grav_Dist  )
                        {
                            Vector2.Subtract(ref b1.position, ref b2.position, out collisionNormal);
                            Funk.SafeNormalize(ref collisionNormal);
                            ResolveGravity(b1, b2, collisionNormal, distSquared);
                        }
                    }
                }

                // Planet/Star
                for (int i = 0; i < allStars.Count; i++)
                {
                    // Stars and planets are different kinds, so every pair is visited and j starts
                    // at 0.
                    b1 = (Body)allStars[i];
                    if (!b1.isActive)
                        continue;
                    for (int j = 0; j < allPlanets.Count; j++)
                    {
                        b2 = (Body)allPlanets[j];
                        if (!b2.isActive)
                            continue;
                        Vector2.DistanceSquared(ref b1.position, ref b2.position,out distSquared);
                        if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius))
                        {

                            // The arguments are swapped so the planet comes first. D = planet −
                            // star keeps the first-minus-second rule, so force2 belongs to the
                            // planet and force1 to the star.
                            Vector2.Subtract(ref b2.position, ref b1.position, out collisionNormal);
                            ResolveMomentumCollision(b2, b1, collisionNormal, distSquared, out force1, out force2);

                            active1 = b1.isActive;
                            active2 = b2.isActive;
                            CollisionEvent(b2, b1, force1);

                            b2.Collision(b1, force2);
                            b1.Collision(b2, force1);

                            if (active2 && !b2.isActive)
                            {
                                if (b1 == Player.Control || (b1.ownOrbit != null && b1.ownOrbit.parent == Player.Control))
                                {
                                    WorldObjectives.PlanetDestroyedByPlayerCollision((Planet)b2);
                                }
                            }
                            if (active1 && !b1.isActive)
                            {
                                if (b2 == Player.Control)
                                {
                                    WorldObjectives.StarDestroyedByPlayerCollision((Star)b1);
                                }
                            }

                        }
                        else if (distSquared < GameStats.Grav_Dist)
                        {
                            // Orbit capture is tried first. Gravity still follows, unless the
                            // planet now orbits this star or the two share an orbit parent.
                            if (Orbits.CheckForOrbit(b1, b2, distSquared))
                            {
                                Orbits.TryToMoveIntoOrbit(b1, b2);
                            }

                            if (b2.ownOrbit == null || b2.ownOrbit.parent != b1)
                            {
                                if (b1.ownOrbit == null || b2.ownOrbit == null || b1.ownOrbit.parent != b2.ownOrbit.parent)
                                {

                                    Vector2.Subtract(ref b1.position, ref b2.position, out collisionNormal);
                                    Funk.SafeNormalize(ref collisionNormal);
                                    ResolveStarGravity(b1, b2, collisionNormal, distSquared);

                                }
                            }
                        }
                    }
                }

                // Multistar/Planet Orbit Check
                for (int i = 0; i < multiStars.objects.Count; i++)
                {
                    // Multi-stars only capture planets into orbit in this loop. Collision and
                    // gravity are not resolved for this pairing here.
                    b1 = (Body)multiStars.objects[i];
                    if (!b1.isActive)
                        continue;
                    for (int j = 0; j < allPlanets.Count; j++)
                    {
                        b2 = (Body)allPlanets[j];
                        if (!b2.isActive)
                            continue;
                        Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);
                        if (distSquared < GameStats.Grav_Dist)
                        {
                            if (Orbits.CheckForOrbit(b1, b2, distSquared))
                            {
                                Orbits.TryToMoveIntoOrbit(b1, b2);
                            }

                        }
                    }
                }


                // Planet/Asteroid
                for (int i = 0; i < allPlanets.Count; i++)
                {
                    // Unlike the planet-star case, gravity is applied whether or not the asteroid
                    // was just captured into orbit.
                    b1 = (Body)allPlanets[i];
                    if (!b1.isActive)
                        continue;
                    for (int j = 0; j < allAsteroids.Count; j++)
                    {
                        b2 = (Body)allAsteroids[j];
                        if (!b2.isActive)
                            continue;
                        Vector2.DistanceSquared(ref b1.position, ref b2.position,out distSquared);
                        if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius))
                        {

                            Vector2.Subtract(ref b1.position, ref b2.position, out collisionNormal);
                            ResolveMomentumCollision(b1, b2, collisionNormal, distSquared, out force1, out force2);
                            

                            active1 = b1.isActive;
                            active2 = b2.isActive;
                            CollisionEvent(b1, b2, force1);

                            b1.Collision(b2, force2);
                            b2.Collision(b1, force1);

                            if (active1 && !b1.isActive)
                            {
                                if (b2 == Player.Control)
                                {
                                    WorldObjectives.PlanetDestroyedByPlayerCollision((Planet)b1);
                                }
                            }
                            if (active2 && !b2.isActive )
                            {
                                if (b1 == Player.Control)
                                {
                                    WorldObjectives.AsteroidDestroyedByPlayerCollision((Asteroid)b2);
                                }
                            }
                        }
                        else if (distSquared < GameStats.Grav_Dist)
                        {
                            if (Orbits.CheckForOrbit(b1, b2, distSquared))
                            {
                                Orbits.TryToMoveIntoOrbit(b1, b2);
                            }

                            Vector2.Subtract(ref b1.position, ref b2.position, out collisionNormal);
                            Funk.SafeNormalize(ref collisionNormal);
                            ResolveGravity(b1, b2, collisionNormal, distSquared);
                        }
                    }
                }

                // Star/Asteroid
                for (int i = 0; i < allStars.Count; i++)
                {
                    b1 = (Body)allStars[i];
                    if (!b1.isActive)
                        continue;
                    for (int j = 0; j < allAsteroids.Count; j++)
                    {
                        b2 = (Body)allAsteroids[j];
                        if (!b2.isActive)
                            continue;
                        Vector2.DistanceSquared(ref b1.position, ref b2.position,out distSquared);
                        if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius))
                        {

                            Vector2.Subtract(ref b1.position, ref b2.position, out collisionNormal);
                            ResolveMomentumCollision(b1, b2, collisionNormal, distSquared, out force1, out force2);

                            active1 = b1.isActive;
                            active2 = b2.isActive;
                            CollisionEvent(b1, b2, force1);

                            b1.Collision(b2, force2);
                            b2.Collision(b1, force1);

                            if (active1 && !b1.isActive)
                            {
                                if (this.Player.isControl(b2))
                                {
                                    WorldObjectives.StarDestroyedByPlayerCollision((Star)b1);
                                }
                            }
                            if (active2 && !b2.isActive)
                            {

                                // An asteroid destroyed by a star is credited to the player when
                                // the star is controlled or its orbit parent is controlled.
                                if (this.Player.isControl(b1) || (b1.ownOrbit != null && this.Player.isControl(b1.ownOrbit.parent))) 
                                {
                                    WorldObjectives.AsteroidDestroyedByPlayerCollision((Asteroid)b2);
                                }
                            }
                        }
                        else if (distSquared < GameStats.Grav_Dist)
                        {
                            Vector2.Subtract(ref b1.position, ref b2.position, out collisionNormal);
                            Funk.SafeNormalize(ref collisionNormal);
                            ResolveStarGravity(b1, b2, collisionNormal, distSquared);
                        }
                    }
                }

                // Asteroid/asteroid
                var asterroidCollisions = AsteroidCollider.FindCollisions();
                for (int i = 0; i < asterroidCollisions.Count; i++)
                {
                    // The broad-phase entries carry their body in parent.
                    b1 = asterroidCollisions[i].e1.parent;
                    b2 = asterroidCollisions[i].e2.parent;
                    Vector2.DistanceSquared(ref b1.position, ref b2.position,out distSquared);
                    if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius))
                    {
                        Vector2.Subtract(ref b1.position, ref b2.position, out collisionNormal);
                        ResolveMomentumCollision(b1, b2, collisionNormal, distSquared, out force1, out force2);
                        
                        CollisionEvent(b1, b2, force1);
                        b1.Collision(b2, force2);
                        b2.Collision(b1, force1);

                    }
                    else
                    {
                        Vector2.Subtract(ref b1.position, ref b2.position, out collisionNormal);
                        Funk.SafeNormalize(ref collisionNormal);
                        ResolveGravity(b1, b2, collisionNormal, distSquared);
                    }
                }

                // BlackHole/Star
                for (int i = 0; i < blackHoles.objects.Count; i++)
                {
                    // Black-hole contacts are one-sided. Only the black hole's Collision is
                    // called, with force 0. No bounce, CollisionEvent or call on the other body
                    // happens here.
                    for (int j = 0; j < allStars.Count; j++)
                    {
                        b1 = (Body)blackHoles.objects[i];
                        b2 = (Body)allStars[j];
                        Vector2.DistanceSquared(ref b1.position, ref b2.position,out distSquared);
                        if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius))
                        {
                            ((BlackHole)b1).Collision(b2, 0f);
                        }
                        else if (distSquared < GameStats.Grav_Dist)
                        {
                            // The star is passed first, with D = star − black hole. A star in an
                            // orbit therefore moves its orbit parent instead of itself.
                            Vector2.Subtract(ref b2.position, ref b1.position, out collisionNormal);
                            Funk.SafeNormalize(ref collisionNormal);
                            ResolveStarGravity(b2, b1, collisionNormal, distSquared);
                        }
                    }
                }

                // BlackHole/Planet
                for (int i = 0; i < blackHoles.objects.Count; i++)
                {
                    for (int j = 0; j < allPlanets.Count; j++)
                    {
                        b1 = (Body)blackHoles.objects[i];
                        b2 = (Body)allPlanets[j];
                        Vector2.DistanceSquared(ref b1.position, ref b2.position,out distSquared);
                        if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius))
                        {
                            ((BlackHole)b1).Collision(b2, 0f);
                        }
                        else if (distSquared < GameStats.Grav_Dist)
                        {
                            Vector2.Subtract(ref b1.position, ref b2.position, out collisionNormal);
                            Funk.SafeNormalize(ref collisionNormal);
                            ResolveGravity(b1, b2, collisionNormal, distSquared);
                        }
                    }
                }

                // BlackHole/Asteroid
                for (int i = 0; i < blackHoles.objects.Count; i++)
                {
                    for (int j = 0; j < allAsteroids.Count; j++)
                    {
                        b1 = (Body)blackHoles.objects[i];
                        b2 = (Body)allAsteroids[j];
                        Vector2.DistanceSquared(ref b1.position, ref b2.position,out distSquared);
                        if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius))
                        {
                            ((BlackHole)b1).Collision(b2, 0f);
                        }
                        else if (distSquared < GameStats.Grav_Dist)
                        {
                            Vector2.Subtract(ref b1.position, ref b2.position, out collisionNormal);
                            Funk.SafeNormalize(ref collisionNormal);
                            ResolveGravity(b1, b2, collisionNormal, distSquared);
                        }
                    }
                }

                // BlackHole/BlackHole
                for (int i = 0; i < blackHoles.objects.Count; i++)
                {
                    for (int j = i + 1; j < blackHoles.objects.Count; j++)
                    {
                        b1 = (Body)blackHoles.objects[i];
                        b2 = (Body)blackHoles.objects[j];
                        Vector2.DistanceSquared(ref b1.position, ref b2.position,out distSquared);
                        if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius))
                        {
                            // The heavier black hole takes the other. On equal mass, b2 is the one
                            // whose Collision is called.
                            if (b1.mass > b2.mass)
                                ((BlackHole)b1).Collision(b2, 0f);
                            else
                                ((BlackHole)b2).Collision(b1, 0f);
                        }
                        else if (distSquared < GameStats.Grav_Dist)
                        {
                            Vector2.Subtract(ref b1.position, ref b2.position, out collisionNormal);
                            Funk.SafeNormalize(ref collisionNormal);
                            ResolveGravity(b1, b2, collisionNormal, distSquared);
                        }
                    }
                }

                // BlackHole/Ship
                for (int i = 0; i < blackHoles.objects.Count; i++)
                {
                    for (int j = 0; j < allShips.Count; j++)
                    {
                        b1 = (Body)blackHoles.objects[i];
                        Ship s = allShips[j];
                        Vector2.DistanceSquared(ref b1.position, ref s.position,out distSquared);
                        if (distSquared < (b1.radius + s.radius) * (b1.radius + s.radius))
                        {
                            // Overlapping ships are handed to the black hole's AbsorbShip and are
                            // not pulled.
                            blackHoles.objects[i].AbsorbShip(s);
                        }
                        else if (distSquared < GameStats.Grav_Dist)
                        {
                            // D points from the ship toward the black hole, and ResolveShipGravity
                            // adds it. Only the ship is pulled; the black hole does not move.
                            Vector2.Subtract(ref b1.position, ref s.position, out collisionNormal);
                            Funk.SafeNormalize(ref collisionNormal);

                            ResolveShipGravity(b1, s, collisionNormal, distSquared);
                        }
                    }
                }

                // BlackHole/MultiStar
                for (int i = 0; i < blackHoles.objects.Count; i++)
                {
                    for (int j = 0; j < multiStars.objects.Count; j++)
                    {
                        b1 = (Body)blackHoles.objects[i];
                        b2 = (Body)multiStars.objects[j];
                        Vector2.DistanceSquared(ref b1.position, ref b2.position,out distSquared);
                        if (distSquared < GameStats.Grav_Dist)
                        {
                            Vector2.Subtract(ref b1.position, ref b2.position, out collisionNormal);
                            Funk.SafeNormalize(ref collisionNormal);
                        }
                    }
                }
        }

        /// <summary>
        /// Separates two overlapping bodies and replaces their velocities with a 2D elastic bounce.
        /// The normal parts follow the one-dimensional elastic formula and the tangential parts are
        /// kept. D must be first minus second position and need not be normalised. The outputs are
        /// impulse sizes, velocity change × mass × localCollisionDamageFactor, that callers pass to
        /// each body's Collision.
        /// </summary>
        public void ResolveMomentumCollision(Body b1, Body b2, Vector2 D, float distSquared, out float force1, out float force2)
        {
            float dist = (float)Math.Sqrt(distSquared);
            // collisionMassFactor scales the mass used only for collisions. Gravity uses plain
            // mass.
            float m1 = b1.mass * b1.collisionMassFactor;
            float m2 = b2.mass * b2.collisionMassFactor;
            // A star in an orbit collides with its parent's mass, which is not scaled by
            // collisionMassFactor. Further down, its velocity change goes to the parent, so the
            // whole system reacts.
            if (b1.bodyType == BodyType.Star && b1.ownOrbit != null)
            {
                m1 = b1.ownOrbit.parent.mass;
            }
            if (b2.bodyType == BodyType.Star && b2.ownOrbit != null)
            {
                m2 = b2.ownOrbit.parent.mass;
            }

            // The push-apart distance is the overlap plus one unit, shared in inverse proportion
            // to mass. Example: radii 10 and 10, dist 15, m1 3 and m2 1 give dr 6, n1 0.75 and n2
            // 0.25. b1 moves 1.5 and b2 moves 4.5, so they end 21 apart, one unit clear.
            float dr = b1.radius + b2.radius - dist + 1;
            float n1 = m1 / (m1 + m2);
            float n2 = m2 / (m1 + m2);
            // Avoids dividing by zero when the two centres coincide.
            if (dist == 0)
            {
                dist = 1;
            }
            D.X /= dist;
            D.Y /= dist;
            b1.position.X += D.X * n2 * dr;
            b1.position.Y += D.Y * n2 * dr;
            b2.position.X -= D.X * n1 * dr;
            b2.position.Y -= D.Y * n1 * dr;

            // Each velocity is split in the collision frame: dir1 is the part along D and dir2 the
            // part perpendicular to it, found from the angle difference.
            float collisionDirection = (float)Math.Atan2((double)D.Y, (double)D.X);
            float b1Magnitude = b1.velocity.Length();
            float b2Magnitude = b2.velocity.Length();
            double b1Angle = Math.Atan2(b1.velocity.Y, b1.velocity.X);
            double b2Angle = Math.Atan2(b2.velocity.Y, b2.velocity.X);

            double dir1Vel1 = b1Magnitude * Math.Cos(b1Angle - collisionDirection);
            double dir2Vel1 = b1Magnitude * Math.Sin(b1Angle - collisionDirection);

            double dir1Vel2 = b2Magnitude * Math.Cos(b2Angle - collisionDirection);
            double dir2Vel2 = b2Magnitude * Math.Sin(b2Angle - collisionDirection);



            // v1' = ((m1 − m2)v1 + 2·m2·v2)/(m1 + m2), and the mirrored form for v2. Example:
            // equal masses meeting head-on at 5 and −5 swap to −5 and 5. The tangential parts pass
            // through unchanged.
            double total1Vel1 = ((m1 - m2) * dir1Vel1 + (m2 + m2) * dir1Vel2) / (m1 + m2);
            double total2Vel1 = dir2Vel1;

            double total1Vel2 = ((m1 + m1) * dir1Vel1 + (m2 - m1) * dir1Vel2) / (m1 + m2);
            double total2Vel2 = dir2Vel2;

            // Rotates the new normal and tangential parts back into world axes. Adding π/2 gives
            // the perpendicular axis.
            double finalX1 = Math.Cos((double)collisionDirection) * total1Vel1
                + Math.Cos(collisionDirection + (Math.PI / 2)) * total2Vel1;
            double finalY1 = Math.Sin((double)collisionDirection) * total1Vel1
                + Math.Sin(collisionDirection + (Math.PI / 2)) * total2Vel1;

            double finalX2 = Math.Cos((double)collisionDirection) * total1Vel2
                + Math.Cos(collisionDirection + (Math.PI / 2)) * total2Vel2;
            double finalY2 = Math.Sin((double)collisionDirection) * total1Vel2
                + Math.Sin(collisionDirection + (Math.PI / 2)) * total2Vel2;


            // acc is the velocity change of each body. force2 = |Δv1| × m1 × damage factor, and
            // force1 is the same for body 2.
            double acc1x = finalX1 - b1.velocity.X;
            double acc1y = finalY1 - b1.velocity.Y;
            force2 = (float)Math.Sqrt(acc1x * acc1x + acc1y * acc1y) * m1 * localCollisionDamageFactor;

            double acc2x = finalX2 - b2.velocity.X;
            double acc2y = finalY2 - b2.velocity.Y;
            force1 = (float)Math.Sqrt(acc2x * acc2x + acc2y * acc2y) * m2 * localCollisionDamageFactor;

            // An orbiting star hands its change to its parent by adding it. Any other body takes
            // the new velocity outright.
            if (b1.ownOrbit != null && b1.bodyType == BodyType.Star)
            {
                b1.ownOrbit.parent.velocity += new Vector2((float)acc1x, (float)acc1y);
            }
            else
            {
                b1.velocity = new Vector2((float)finalX1, (float)finalY1);
            }

            if (b2.ownOrbit != null && b2.bodyType == BodyType.Star)
            {
                b2.ownOrbit.parent.velocity += new Vector2((float)acc2x, (float)acc2y);
            }
            else
            {
                b2.velocity = new Vector2((float)finalX2, (float)finalY2);
            }

        }

        /// <summary>
        /// Mutual pull. The acceleration is G/d² × localGravFactor, and each body's velocity
        /// changes by that times the other's mass. D must be normalised and point from b2 to b1.
        /// Example: if G/d² × factor is 0.001, a b2 of mass 50 moves b1 by 0.05 toward b2, and a b1
        /// of mass 10 moves b2 by 0.01 toward b1.
        /// </summary>
        public void ResolveGravity(Body b1, Body b2, Vector2 D, float distSquared)
        {
            float acceleration = (GameStats.Grav_Constant / distSquared) * localGravFactor;
            float gravity = acceleration * b2.mass;
            b1.velocity.X -= D.X * gravity;
            b1.velocity.Y -= D.Y * gravity;

            gravity = acceleration * b1.mass;
            b2.velocity.X += D.X * gravity;
            b2.velocity.Y += D.Y * gravity;

        }

        /// <summary>
        /// Works like ResolveGravity, but redirects pull for bodies in an orbit. A first argument
        /// with an orbit moves its orbit parent by the pull × star.mass / parent.mass. Example: a
        /// star of mass 100 in a system of mass 400 passes a quarter of its pull to the parent. The
        /// second body is redirected only if it is itself an orbiting Star; other kinds take the
        /// pull directly.
        /// </summary>
        public void ResolveStarGravity(Body star, Body maybeStar, Vector2 D, float distSquared)
        {
            float acceleration = (GameStats.Grav_Constant / distSquared) * localGravFactor;
            float gravity = acceleration * maybeStar.mass;

            if (star.ownOrbit != null)
            {
                float massFactor = star.mass / star.ownOrbit.parent.mass;
                star.ownOrbit.parent.velocity.X -= D.X * gravity * massFactor;
                star.ownOrbit.parent.velocity.Y -= D.Y * gravity * massFactor;
            }
            else
            {
                star.velocity.X -= D.X * gravity;
                star.velocity.Y -= D.Y * gravity;
            }

            gravity = acceleration * star.mass;

            if (maybeStar.bodyType == BodyType.Star && maybeStar.ownOrbit != null)
            {
                float massFactor = maybeStar.mass / maybeStar.ownOrbit.parent.mass;
                maybeStar.ownOrbit.parent.velocity.X += D.X * gravity * massFactor;
                maybeStar.ownOrbit.parent.velocity.Y += D.Y * gravity * massFactor;
            }
            else
            {
                maybeStar.velocity.X += D.X * gravity;
                maybeStar.velocity.Y += D.Y * gravity;
            }

        }

        /// <summary>
        /// One-way pull: only affectedByTheGravity changes, by G × inducer mass / d² ×
        /// localGravFactor along D. Because the change is added, D must point from the affected
        /// body toward the inducer to attract.
        /// </summary>
        public void ResolveSingleGravity(Body gravityInducer, Body affectedByTheGravity, Vector2 D, float distSquared)
        {
            float acceleration = GameStats.Grav_Constant * (gravityInducer.mass / distSquared) * localGravFactor;
            affectedByTheGravity.velocity.X += D.X * acceleration;
            affectedByTheGravity.velocity.Y += D.Y * acceleration;

        }

        /// <summary>
        /// Same one-way rule for ships. The ship's own mass does not enter, and the body is left
        /// unchanged.
        /// </summary>
        public void ResolveShipGravity(Body body, Ship ship, Vector2 D, float distSquared)
        {
            float acceleration = GameStats.Grav_Constant * (body.mass / distSquared) * localGravFactor;
            ship.velocity.X += D.X * acceleration;
            ship.velocity.Y += D.Y * acceleration;
        }

        /// <summary>
        /// Example with 25 ships and batches of 10: calls cover 0–9, then 10–19, then max 30 is
        /// capped at 25, ships 20–24 run and the cursor returns to 0. If ships were removed and the
        /// cursor is past the end, the capped loop runs nothing and the cursor resets.
        /// </summary>
        public void ResolveShipSearchNearbyBodies()
        {
            if (ForceShipBodyCollisionMax)
            {
                for (int i = 0; i < allShips.Count; i++)
                {
                    allShips[i].UpdateNearbyBodies();
                }
            }
            else
            {

                int max = nearbyBodyCurrent + nearbyBodyPerFrame;
                bool reset = false;
                if (max >= allShips.Count)
                {
                    max = allShips.Count;
                    reset = true;
                }
                while (nearbyBodyCurrent < max)
                {
                    allShips[nearbyBodyCurrent].UpdateNearbyBodies();
                    nearbyBodyCurrent++;
                }
                if (reset) nearbyBodyCurrent = 0;
            }
            return;
        }

        /// <summary>
        /// Checks every step-th ship starting at startValue. Update passes 0 or 1 with step 2, so
        /// even and odd indices take turns.
        /// </summary>
        public void ResolveShipCheckNearbyBodies(int startValue, int step)
        {
            for (int i = startValue; i < allShips.Count; i += step)
            {
                allShips[i].CheckNearbyBodies();
            }
        }

        /// <summary>
        /// Runs attack-range checks between opposing sides. First, nomad ships are checked against
        /// each active life's ships and turrets. Then pairs of active lives that are within range
        /// and not friendly check each other's ships and turrets. The life-pair part is limited per
        /// call by a saved cursor.
        /// </summary>
        public void ResolveShipRanges()
        {
            Vector2 d;
            float dist = 0;
            Turret turret;

            Life life;
            Life life2;
            Ship s1;
            Ship s2;
            // As these lines run, max always ends as activeLife.Count, so every active life is
            // checked against every nomad ship on each call, and the cursor is back at 0
            // afterwards.
            int max = nomadToLifeCurrent + 1;
            bool reset = false;
            nomadToLifeCurrent = 0;
            max = this.activeLife.Count;

            if (max >= this.activeLife.Count)
            {
                max = this.activeLife.Count;
                reset = true;
            }
            while (this.nomadToLifeCurrent < max)
            {
                life = activeLife[nomadToLifeCurrent];
                for (int i = 0; i < this.nomadShips.Count; i++)
                {
                    s1 = this.nomadShips[i];
                    Vector2.DistanceSquared(ref s1.position, ref life.body.position, out dist);
                    // Coarse test against the life's body position. Only lives within the squared
                    // ship-to-ship range check their individual ships and turrets.
                    if (dist <= GameStats.Physics_ShipToShipMaxDistSquared)
                    {
                        for (int j = 0; j < life.ships.Count; j++)
                        {
                            s2 = life.ships[j];
                            Vector2.DistanceSquared(ref s1.position, ref s2.position, out dist);
                            // Both directions are checked so that either ship may target the
                            // other, and the squared distance is computed only once.
                            s1.CheckAttack(s2, dist);
                            s2.CheckAttack(s1, dist);
                        }
                        for (int j = 0; j < life.turrets.Count; j++)
                        {
                            turret = life.turrets[j];
                            Vector2 pos = turret.Position;
                            Vector2.Subtract(ref s1.position, ref pos, out d);
                            // Turrets receive the squared distance and the angle from the turret
                            // to the ship, from Atan2 of the offset.
                            turret.CheckAttack(s1, (d.X * d.X + d.Y * d.Y), (float)Math.Atan2(d.Y, d.X));
                        }
                    }
                }
                nomadToLifeCurrent++;
            }
            if (reset) nomadToLifeCurrent = 0;
            bool breakOut = false;
            int count = 0;

            // Resume guards for lives removed since the last call. The comparison is >, so a
            // cursor equal to Count skips its loop instead of being reset here.
            if (this.lifeToLife_i > this.activeLife.Count)
            {
                this.lifeToLife_i = 0;
            }
            if (this.lifeToLife_j > this.activeLife.Count)
            {
                this.lifeToLife_j = this.lifeToLife_i + 1;
            }
            while (this.lifeToLife_i < this.activeLife.Count)
            {
                life = activeLife[this.lifeToLife_i];
                while (this.lifeToLife_j < this.activeLife.Count)
                {
                    life2 = activeLife[this.lifeToLife_j];
                    Vector2.DistanceSquared(ref life2.body.position, ref life.body.position, out dist);
                    // Only pairs that are within range and not friendly are checked and counted
                    // toward the budget.
                    if (dist <= GameStats.Physics_ShipToShipMaxDistSquared && !life.FriendlyBody(life2.body))
                    {
                        for (int i = 0; i < life.ships.Count; i++)
                        {
                            for (int j = 0; j < life2.ships.Count; j++)
                            {
                                s1 = life.ships[i];
                                s2 = life2.ships[j];
                                d.X = s1.position.X - s2.position.X;
                                d.Y = s1.position.Y - s2.position.Y;
                                dist = d.X * d.X + d.Y * d.Y;
                                s1.CheckAttack(s2, dist);
                                s2.CheckAttack(s1, dist);
                            }
                        }
                        for (int i = 0; i < life.turrets.Count; i++)
                        {
                            turret = life.turrets[i];
                            Vector2 pos = turret.Position;
                            for (int j = 0; j < life2.ships.Count; j++)
                            {
                                s1 = life2.ships[j];
                                Vector2.Subtract(ref s1.position, ref pos, out d);
                                turret.CheckAttack(s1, (d.X * d.X + d.Y * d.Y), (float)Math.Atan2(d.Y, d.X));
                            }
                        }
                        for (int i = 0; i < life2.turrets.Count; i++)
                        {
                            turret = life2.turrets[i];
                            Vector2 pos = turret.Position;
                            for (int j = 0; j < life.ships.Count; j++)
                            {
                                s1 = life.ships[j];
                                Vector2.Subtract(ref s1.position, ref pos, out d);
                                turret.CheckAttack(s1, (d.X * d.X + d.Y * d.Y), (float)Math.Atan2(d.Y, d.X));
                            }
                        }
                        // After the fourth counted pair, j moves past it and the scan stops, so
                        // the next call resumes at (i, j). Example: if A–B, A–C, A–D and A–E are
                        // all hostile and in range, one call handles those four and leaves j just
                        // past E.
                        count++;
                        if (count > 3)
                        {
                            lifeToLife_j++;
                            breakOut = true;
                            break;
                        }
                    }
                    lifeToLife_j++;
                }
                if (breakOut) break;

                // j = i + 2 followed by i++ leaves j one past the new i.
                lifeToLife_j = lifeToLife_i + 2;
                this.lifeToLife_i++;
            }
            // A full pass that never hits the budget restarts at the first pair, (0, 1), on the
            // next call.
            if (!breakOut)
            {
                lifeToLife_i = 0;
                lifeToLife_j = 1;
            }

        }

        /// <summary>
        /// Pushes and damages each object in the list within explosionRadius, except the creator,
        /// scaled by how close it is. Example: at half the radius, d²/r² is 0.25, so
        /// ExplosionTail(0.75) ≈ 0.871 of maxForce and maxDamage.
        /// </summary>
        public void Explosion<T>(List<T> objectList, GameObject explosionCreator, Vector2 explosionPosition, float explosionRadius, float maxForce, float maxDamage) where T : GameObject
        {
            GameObject explodeObject;
            Vector2 dir;
            float dist;
            float radiusSquared = explosionRadius * explosionRadius;
            for (int i = 0; i < objectList.Count; i++)
            {
                explodeObject = (GameObject)objectList[i];
                if (explodeObject == explosionCreator) continue;

                Vector2.Subtract(ref explodeObject.position, ref explosionPosition,out dir);
                dist = dir.X * dir.X + dir.Y * dir.Y;

                if (dist < radiusSquared)
                {
                    // 1 − d²/r² is 1 at the centre and falls to 0 at the edge before ExplosionTail
                    // shapes it.
                    float factor = ExplosionTail(1f - dist / radiusSquared);
                    Funk.SafeNormalize(ref dir);
                    // dir runs from the explosion to the object, so the push is outward. The
                    // damage angle is that same outward direction.
                    explodeObject.velocity += (dir) * maxForce * factor;
                    explodeObject.Damage(explosionCreator, maxDamage * factor, (float)Math.Atan2(dir.Y, dir.X));
                }
            }
        }

        /// <summary>
        /// Quadratic shaping: 0 maps to about 0.0078, 0.5 to about 0.670 and 1 to about 0.986, so
        /// even an object at the edge feels a small amount.
        /// </summary>
        private float ExplosionTail(float force)
        {
            return -0.693f * force * force + 1.6708f * force + 0.007804f;
        }
        #endregion

        /// <summary>
        /// Reports the contact to the missions. When the controlled body, or a star orbiting it, is
        /// involved, it starts a controller rumble. It then picks an audio cue by the two kinds.
        /// smallerType and largerType order the pair by BodyType value, so each pairing has a
        /// single spelling.
        /// </summary>
        public void CollisionEvent(Body b1, Body b2, float force)
        {
            this.God.Missions.BodyCollisionEvent(b1, b2);
            BodyType smallerType = b1.bodyType < b2.bodyType ? b1.bodyType : b2.bodyType;
            BodyType largerType = b1.bodyType < b2.bodyType ? b2.bodyType : b1.bodyType;
            if (Player.isControl(b1) || Player.isControl(b2) || (
                (b1.bodyType == BodyType.Star && b1.ownOrbit != null && Player.isControl(b1.ownOrbit.parent))
                || (b2.bodyType == BodyType.Star && b2.ownOrbit != null && Player.isControl(b2.ownOrbit.parent))))
            {
                float factor = CollisionFactor(smallerType, largerType, force);
                // Index of the controlling player, used to choose the rumble target.
                int cp = (int)epsilon.ControllingPlayer.Value;


                BodyType playerBodyType, badBodyType;

                // The player's side decides playerBodyType. If both sides count as the player's,
                // b1 is taken.
                if (Player.isControl(b1) || (b1.bodyType == BodyType.Star && b1.ownOrbit != null && Player.isControl(b1.ownOrbit.parent)))

                {
                    badBodyType = b2.bodyType;
                    playerBodyType = b1.bodyType;
                }
                else
                {
                    badBodyType = b1.bodyType;
                    playerBodyType = b2.bodyType;
                }

                    // Rumble length is fixed per pairing, and strength scales with the 0.1–1
                    // factor. Example: planet against planet with factor 0.6 rumbles for 0.6 s,
                    // with both strength arguments at 0.48. Pairings without a case get no rumble.
                    switch (playerBodyType)
                    {
                        case BodyType.Asteroid:
                            if (badBodyType == BodyType.Asteroid)
                            {
                                Rumbler.Player[cp].StartTimedRumble(0.3f, factor * 0.2f, factor * 0.4f);
                            }
                            else
                            {
                                Rumbler.Player[cp].StartTimedRumble(0.5f, factor * 0.6f, factor * 1.0f);
                            }
                            break;
                        case BodyType.Planet:
                            switch (badBodyType)
                            {
                                case BodyType.Asteroid:
                                    Rumbler.Player[cp].StartTimedRumble(0.3f, factor * 0.4f, factor * 0.4f);
                                    break;
                                case BodyType.Planet:
                                    Rumbler.Player[cp].StartTimedRumble(0.6f, factor * 0.8f, factor * 0.8f);
                                    break;
                                case BodyType.Star:
                                case BodyType.MultiStar:
                                    Rumbler.Player[cp].StartTimedRumble(0.6f, factor * 0.8f, factor * 0.8f);
                                    break;
                            }
                            break;
                        case BodyType.Star:
                        case BodyType.MultiStar:
                            switch (badBodyType)
                            {
                                case BodyType.Asteroid:
                                    Rumbler.Player[cp].StartTimedRumble(0.3f, factor * 0.3f, factor * 0.3f);
                                    break;
                                case BodyType.Planet:
                                    Rumbler.Player[cp].StartTimedRumble(0.6f, factor * 0.5f, factor * 0.5f);
                                    break;
                                case BodyType.Star:
                                case BodyType.MultiStar:
                                    Rumbler.Player[cp].StartTimedRumble(0.8f, factor * 1f, factor * 1f);
                                    break;
                            }
                            break;
                    }
                }

            string cueName = null;
            if (smallerType == largerType)
            {
                switch (smallerType)
                {
                    case BodyType.Asteroid:
                        cueName = "collision_asteroid_asteroid";
                        break;
                    case BodyType.Planet:
                        cueName = "collision_planet_planet";
                        break;
                    case BodyType.Star:
                        cueName = "collision_star_star";
                        break;
                }
            }
            else if (smallerType == BodyType.Asteroid)
            {
                if (largerType == BodyType.Planet)
                {
                    cueName = "collision_planet_asteroid";
                    return;
                }
                else
                {
                    cueName = "collision_star_asteroid";
                    return;
                }
            }
            else
            {
                cueName = "collision_star_planet";
            }
            // XACT throws InstancePlayLimitException when a cue is at its instance limit. Catching
            // it means that sound is just not played, and the collision goes on.
            try
            {
                if (AudioXACT.SoundEffectEnabled)
                {
                    CueWrapper cw = AudioXACT.GetCueWrapper(cueName);
                    // The cue's CollisionForceFactor variable gets the same 0.1–1 factor used for
                    // the rumble.
                    cw.SetLocalVariableRPC("CollisionForceFactor", CollisionFactor(smallerType, largerType, force));
                    // Positioned at b1's emitter relative to the shared listener.
                    cw.Play(false, true, AudioXACT.Listener, b1.emitter);
                }
            }
            catch (Microsoft.Xna.Framework.Audio.InstancePlayLimitException)
            {

            }




        }

        /// <summary>
        /// Maps an impulse to a strength from 0.1 to 1, depending on the pairing. Examples:
        /// asteroid against asteroid at 250 gives 0.5, planet against planet at 10000 gives 0.6,
        /// star against star at 500000 gives 0.7, and a mixed pair without an asteroid at 25000
        /// gives 0.7. Larger forces clamp to 1.
        /// </summary>
        public float CollisionFactor(BodyType type1, BodyType type2, float force)
        {
            BodyType smallerType;
            BodyType largerType;
            if (type1 == type2)
            {
                switch (type1)
                {
                    case BodyType.Asteroid:
                        return MathHelper.Clamp(force / 500f, 0.1f, 1f);
                    case BodyType.Planet:
                        return MathHelper.Clamp(force / 20000f + 0.1f, 0.1f, 1f);
                    case BodyType.Star:
                        return MathHelper.Clamp(force / 1000000f + 0.2f, 0.1f, 1f);
                }
                // Same-kind pairs other than asteroid, planet or star reach this throw.
                throw new Exception("wheret CollisionFactor");
            }
            else
            {
                smallerType = (type1 < type2) ? type1 : type2;
                largerType = (type1 < type2) ? type2 : type1;
                if (smallerType == BodyType.Asteroid)
                {
                    if (largerType == BodyType.Planet)
                    {
                        return MathHelper.Clamp(force / 1000f, 0.1f, 1f);
                    }
                    else
                    {
                        return MathHelper.Clamp(force / 1000f, 0.1f, 1f);
                    }
                }
                else
                {
                    return MathHelper.Clamp(force / 50000f + 0.2f, 0.1f, 1f);
                }
            }
        }


        #region/* Despawn Objects */

        /// <summary>
        /// Queues removal of everything that is off screen and within buffer of point. The margin
        /// for the screen test depends on the kind: twice the radius for asteroids and ships, 1.2 ×
        /// systemRadius for planets, stars and multi-stars, and three radii for black holes. A
        /// multi-star with no moon orbits is removed wherever it is.
        /// </summary>
        public void DespawnAllAroundPoint(Vector2 point, float buffer)
        {
            for (int i = allAsteroids.Count - 1; i >= 0; i--)
            {
                if (!Camera.OnScreen(allAsteroids[i].position, allAsteroids[i].radius * 2))
                {
                    if (Vector2.DistanceSquared(allAsteroids[i].position, point) < buffer * buffer)
                    {
                        RemoveObject(allAsteroids[i]);
                    }
                }
            }
            for (int i = allPlanets.Count - 1; i >= 0; i--)
            {
                if (!Camera.OnScreen(allPlanets[i].position, allPlanets[i].systemRadius * 1.2f))
                {
                    if (Vector2.DistanceSquared(allPlanets[i].position, point) < buffer * buffer)
                    {
                        RemoveObject(allPlanets[i]);
                    }
                }
            }
            for (int i = allStars.Count - 1; i >= 0; i--)
            {
                if (!Camera.OnScreen(allStars[i].position, allStars[i].systemRadius * 1.2f))
                {
                    if (Vector2.DistanceSquared(allStars[i].position, point) < buffer * buffer)
                    {
                        RemoveObject(allStars[i]);
                    }
                }
            }

            for (int i = multiStars.objects.Count - 1; i >= 0; i--)
            {
                if (!Camera.OnScreen(multiStars.objects[i].position, multiStars.objects[i].systemRadius * 1.2f) || multiStars.objects[i].moonOrbits.Count == 0)
                {
                    if (Vector2.DistanceSquared(multiStars.objects[i].position, point) < buffer * buffer || multiStars.objects[i].moonOrbits.Count == 0)
                    {
                        RemoveObject(multiStars.objects[i]);
                    }
                }
            }
            for (int i = blackHoles.objects.Count - 1; i >= 0; i--)
            {
                if (!Camera.OnScreen(blackHoles.objects[i].position, blackHoles.objects[i].radius * 3))
                {
                    if (Vector2.DistanceSquared(blackHoles.objects[i].position, point) < buffer * buffer)
                    {
                        RemoveObject(blackHoles.objects[i]);
                    }
                }
            }
            for (int i = allShips.Count - 1; i >= 0; i--)
            {
                if (!Camera.OnScreen(allShips[i].position, allShips[i].radius * 2))
                {
                    if (Vector2.DistanceSquared(allShips[i].position, point) < buffer * buffer)
                    {
                        RemoveObject(allShips[i]);
                    }
                }
            }

        }

        /// <summary>
        /// Queues removal of off-screen objects, with buffer as the screen margin, unless the
        /// player's system protects them. Multi-stars use their own 1.2 × systemRadius margin and
        /// also go when they have no moons, unless they are controlled. Only nomad ships are
        /// removed.
        /// </summary>
        public void DespawnAllOffscreen(float buffer)
        {
            for (int i = allAsteroids.Count - 1; i >= 0; i--)
            {
                if (!Camera.OnScreen(allAsteroids[i].position, buffer))
                {
                    if (!DespawnProtected(allAsteroids[i]))
                    {
                        RemoveObject(allAsteroids[i]);
                    }
                }
            }
            for (int i = allPlanets.Count - 1; i >= 0; i--)
            {
                if (!Camera.OnScreen(allPlanets[i].position, buffer) && !DespawnProtected(allPlanets[i]))
                {
                    RemoveObject(allPlanets[i]);
                }
            }
            for (int i = allStars.Count - 1; i >= 0; i--)
            {
                if (!Camera.OnScreen(allStars[i].position, buffer) && !DespawnProtected(allStars[i]))
                {
                    RemoveObject(allStars[i]);
                }
            }

            for (int i = multiStars.objects.Count - 1; i >= 0; i--)
            {
                if (!Camera.OnScreen(multiStars.objects[i].position, multiStars.objects[i].systemRadius * 1.2f) || multiStars.objects[i].moonOrbits.Count == 0)
                {
                    if (!Player.isControl(multiStars.objects[i]))
                    {
                        RemoveObject(multiStars.objects[i]);
                    }
                }
            }
            for (int i = blackHoles.objects.Count - 1; i >= 0; i--)
            {
                if (!Camera.OnScreen(blackHoles.objects[i].position, buffer) && !DespawnProtected(blackHoles.objects[i]))
                {
                    RemoveObject(blackHoles.objects[i]);
                }
            }
            for (int i = allShips.Count - 1; i >= 0; i--)
            {
                if (!Camera.OnScreen(allShips[i].position, buffer) && allShips[i].isNomad)
                {
                    RemoveObject(allShips[i]);
                }
            }
        }

        /// <summary>
        /// True for the controlled body and for any body whose orbit tree tops out at the
        /// controlled body, so the player's whole system survives. With no controlled body, nothing
        /// is protected.
        /// </summary>
        private bool DespawnProtected(Body body)
        {

            if (Player.Control == null)
            {
                return false;
            }

            return Player.isControl(body) ||
                (body.ownOrbit != null && Orbits.TopOfOrbitTree(body.ownOrbit) == Player.Control);
        }

        #endregion
        
        #region/* Background */

        /// <summary>
        /// Each background call is forwarded to both the quadrant layer and the nebula, so the two
        /// fade with the same timing.
        /// </summary>
        public void SetBackgroundFadeOut(float fadeOutTime)
        {
            Quadrants.SetFadeOut(fadeOutTime);
            NebulaBase.SetFadeOut(fadeOutTime);
        }

        public void SetBackgroundFadeIn(float fadeInTime)
        {
            Quadrants.SetFadeIn(fadeInTime);
            NebulaBase.SetFadeIn(fadeInTime);
        }

        public void SetBackgroundAbsoluteFade(float fade)
        {
            Quadrants.SetAbsoluteFade(fade);
            NebulaBase.SetAbsoluteFade(fade);
        }

        #endregion



        /// <summary>
        /// Everything registered as a layer in the constructor is drawn here through Graphics,
        /// which receives both the camera matrix and the half camera matrix.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            Graphics.Draw(spriteBatch, Camera.GetCameraMatrix(), Camera.GetHalfCameraMatrix());
        }


        /// <summary>
        /// Debug plot of a three-point RPCCurve. It samples x from 0 to 3000 in steps of 25 and
        /// draws each segment with DebugShapeRenderer, scaling x by 0.8 and the curve value by −15.
        /// </summary>
        private void TestCurve()
        {
            RPCCurve c = new RPCCurve();
            c.AddPoint(0, 0, 0);
            c.AddPoint(1250, -40f, 2);
            c.AddPoint(2750, -70f, 0);
            for (int i = 0; i < 3000; i += 25)
            {
                Vector2 a = new Vector2(i * 0.8f, c.GetY(i) * -15f);
                Vector2 b = new Vector2((i + 25) * 0.8f, c.GetY((i + 25)) * -15);
                DebugShapeRenderer.AddLine(a, b, Color.Pink);
            }
        }
    }
}
