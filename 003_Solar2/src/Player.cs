/*
 * Tracks which body the player controls and drives it. Input stores a movement vector, and Update
 * turns it into acceleration for that body while easing the camera toward a point ahead of it.
 * When the body is lost, Respawn stores one of the spawn delegates and clears control; Update
 * waits past 1.5 seconds and then calls the delegate, which places a new body beyond the screen
 * edge and hands it to SetControl. SaveCurrentPlayerState and the in-game-state spawn function
 * share savedPlayer and savedRespawnFunction, so a save can restore either the exact body or the
 * pending respawn. Pooled background text items reveal themselves one character per update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
    public delegate void RespawnPlayerFunction();

    public class Player
    {
        public const float MinZoom = 0.21f;
        public const float MaxZoom = 0.65f;

        private World world;

        private Body control;
        public Body Control { get { return control; } }

        /// <summary>
        /// These delegates are created once in the constructor. That lets SaveCurrentPlayerState
        /// and SpawnPlayerFromIngameStateFunction compare stored delegates against these fields by
        /// equality.
        /// </summary>
        private RespawnPlayerFunction spawnPlayerAsteroid;
        private RespawnPlayerFunction spawnPlayerDarkMatterAsteroid;
        private RespawnPlayerFunction spawnPlayerPlanet;
        private RespawnPlayerFunction spawnPlayerStar;
        private RespawnPlayerFunction spawnPlayerNeutronStar;
        private RespawnPlayerFunction spawnPlayerBinaryStar;
        private RespawnPlayerFunction spawnPlayerBlackhole;
        private RespawnPlayerFunction spawnPlayerFromIngameState;
        private RespawnPlayerFunction spawnPlayerFromSavedBody;

        /// <summary>
        /// Holds the pending spawn delegate. It is non-null only between Respawn and the update
        /// that invokes it.
        /// </summary>
        private RespawnPlayerFunction respawnFunction;

        private bool currentlyRespawning;
        public bool CurrentlyRespawning { get { return currentlyRespawning; } }
        private float currentSpawnTime;

        private Vector2 movementFactor = Vector2.Zero;

        /// <summary>
        /// Records the body type last controlled outside challenge missions. It decides what to
        /// respawn as when a save holds no body snapshot.
        /// </summary>
        private BodyType lastSavedBodyType = BodyType.Asteroid;
        /// <summary>
        /// Holds the body to load on the next saved-body respawn. ManualRespawnPlayer sets it, and
        /// it is cleared once loaded.
        /// </summary>
        private SavedBody savedBodyRespawn;
        /// <summary>
        /// Holds the snapshot of the controlled body taken by SaveCurrentPlayerState. It is handed
        /// back to the SavedBodies pool whenever it is replaced or discarded.
        /// </summary>
        private SavedBody savedPlayer;
        private RespawnPlayerFunction savedRespawnFunction;

        /// <summary>
        /// This is updated only while a body is controlled, so after destruction it still describes
        /// the lost body. The spawn functions read it to carry dark matter into the next body.
        /// </summary>
        private bool wasDarkMatter;

        public Vector2 cameraTargetPosition = World.Start_Position; 
        public Vector2 cameraVelocityBuffer = World.Start_Position; //buffer between target and current for some reason or another.
        public Vector2 cameraCurrentPosition = World.Start_Position; 
        public float cameraTargetZoom = MinZoom;
        public float cameraCurrentZoom = MinZoom;

        /// <summary>
        /// Travelled distance for the stats is sampled only when this timer fires, not every frame.
        /// </summary>
        private Timer distanceCheck = new Timer(1f);
        private Vector2 previousPosition = World.Start_Position;

        /// <summary>
        /// When set, Update uses CameraLockPosition and CameraLockZoom in place of the values
        /// derived from the body.
        /// </summary>
        private bool CameraLockedToPosition = false;
        private Vector2 CameraLockPosition = Vector2.Zero;
        private float CameraLockZoom = 1.0f;

        public Player(World world)
        {
            // The constructor only binds the spawn methods to delegate fields; no body is
            // controlled until a spawn or SetControl runs.
            this.world = world;

            spawnPlayerAsteroid = SpawnPlayerAsteroidFunction;
            spawnPlayerDarkMatterAsteroid = SpawnPlayerDarkMatterAsteroidFunction;
            spawnPlayerPlanet = SpawnPlayerPlanetFunction;
            spawnPlayerStar = SpawnPlayerStarFunction;
            spawnPlayerNeutronStar = SpawnPlayerNeutronStarFunction;
            spawnPlayerBinaryStar = SpawnPlayerBinaryStarFunction;
            spawnPlayerBlackhole = SpawnPlayerBlackholeFunction;
            spawnPlayerFromIngameState = SpawnPlayerFromIngameStateFunction;
            spawnPlayerFromSavedBody = RespawnPlayerFromSavedBodyFunction;
        }

        /////// Control Functions - Responsible for setting up player to control a body///////////
        public void SetControl(Body body)
        {
            // Respawn passes null here to clear control, and missions are notified in that case
            // too.
            control = body;
            world.God.Missions.PlayerControlChanged();
            if (control != null)
            {
                // Each body type is recorded in the save at most once.
                if (!Main.CurrentSaveGame.bodiesPlayedAs.Contains(control.bodyType))
                {
                    Main.CurrentSaveGame.bodiesPlayedAs.Add(control.bodyType);
                }
            }
        }

        public void SetControlChallenge(Body body)
        {
            // Unlike SetControl, this neither notifies missions nor records the body type, and it
            // cancels any pending respawn.
            control = body;
            currentlyRespawning = false;
            currentSpawnTime = 0;
        }

        public bool isControl(Body body)
        {
            // Returns false while no body is controlled, for example during the respawn wait.
            if (Control == null)
                return false;
            return body == Control;
        }

        public bool isType(BodyType type)
        {
            if (Control == null)
                return false;
            return Control.bodyType == type;
        }

        public bool isDarkMatter()
        {
            return wasDarkMatter;
        }

        public void SetCamera(Vector2 cameraPosition, float zoom)
        {
            cameraTargetPosition = cameraPosition;
            // Setting target, buffer and current to the same values stops Update's smoothing from
            // easing in from the old camera position.
            cameraVelocityBuffer = cameraPosition;
            cameraCurrentPosition = cameraPosition;
            cameraTargetZoom = zoom;
            cameraCurrentZoom = zoom;
            world.Camera.SetCamera(cameraPosition, zoom);
            world.UpdateCamera();
        }

        public void SetCameraLock(bool lockOn, Vector2 lockPosition, float lockZoom)
        {
            // The lock takes effect only inside Update's controlled-body branch.
            CameraLockedToPosition = lockOn;
            CameraLockPosition = lockPosition;
            CameraLockZoom = lockZoom;
        }

        /////// Player Respawn Functions //////////
        public void PlayerDestroyed()
        {
            // Missions are told before Respawn clears control, while Control still refers to the
            // destroyed body.
            world.God.Missions.PlayerDestroyedEvent();
            if (control != null)
            {
                // A neutron star keeps its kind on respawn. Any other body maps through
                // BodyTypeToRespawnType, which throws for types outside its switch.
                if (Control.bodyType == BodyType.Star && ((Star)Control).wasNeutron == true) //If neutron star, respawn as neutron star
                    Respawn(spawnPlayerNeutronStar);
                else
                    Respawn(BodyTypeToRespawnType(Control.bodyType));           
            }                
        }

        public void ManualRespawnPlayer(BasicPlayerRespawn respawnType)
        {
            world.God.Missions.PlayerManualRespawnEvent();
            world.WorldObjectives.PlayerManualRespawn();
            Respawn(respawnType);
            // This is cleared after Respawn but before the delegate runs 1.5 s later, so the
            // manually chosen body never inherits dark matter.
            wasDarkMatter = false; //doing manually, turning off darkmatter status
        }

        public void ManualRespawnPlayer(SavedBody manualSavedBody)
        {
            world.God.Missions.PlayerManualRespawnEvent();
            world.WorldObjectives.PlayerManualRespawn();
            // RespawnPlayerFromSavedBodyFunction reads this field later and throws if it is null
            // when it runs.
            savedBodyRespawn = manualSavedBody;
            Respawn(spawnPlayerFromSavedBody);
            wasDarkMatter = false; //doing manually, turning off darkmatter status
        }

        public void RespawnPlayerFromSaved()
        {
            // The in-game-state delegate loads savedPlayer if present, otherwise it calls
            // savedRespawnFunction.
            Respawn(spawnPlayerFromIngameState);
        }

        private void Respawn(BasicPlayerRespawn respawnType)
        {
            // Enum values outside these cases leave the respawn state unchanged.
            switch (respawnType)
            {
                case BasicPlayerRespawn.Asteroid:
                    Respawn(spawnPlayerAsteroid);
                    break;
                case BasicPlayerRespawn.DarkMatter:
                    Respawn(spawnPlayerDarkMatterAsteroid);
                    break;
                case BasicPlayerRespawn.Planet:
                    Respawn(spawnPlayerPlanet);
                    break;
                case BasicPlayerRespawn.Star:
                    Respawn(spawnPlayerStar);
                    break;
                case BasicPlayerRespawn.NeutronStar:
                    Respawn(spawnPlayerNeutronStar);
                    break;
                case BasicPlayerRespawn.BinaryStar:
                    Respawn(spawnPlayerBinaryStar);
                    break;
                case BasicPlayerRespawn.BlackHole:
                    Respawn(spawnPlayerBlackhole);
                    break;
            }
        }

        private void Respawn(RespawnPlayerFunction newRespawnFunction)
        {
            respawnFunction = newRespawnFunction;
            // Control is cleared at once. Update then accumulates currentSpawnTime past 1.5 s
            // before calling the delegate.
            currentlyRespawning = true;
            currentSpawnTime = 0;
            SetControl(null);
        }

        private BasicPlayerRespawn BodyTypeToRespawnType(BodyType bodyType)
        {
            switch (bodyType)
            {
                case BodyType.Asteroid:
                    return BasicPlayerRespawn.Asteroid;
                case BodyType.Planet:
                    return BasicPlayerRespawn.Planet;
                case BodyType.Star:
                    return BasicPlayerRespawn.Star;
                case BodyType.MultiStar:
                    // A MultiStar respawns as a binary star.
                    return BasicPlayerRespawn.BinaryStar;
                case BodyType.BlackHole:
                    return BasicPlayerRespawn.BlackHole;
                default:
                    throw new Exception("What body type? " + bodyType);
            }
        }

        /////// Input and Update function for player ///////////
        public void Input(Vector2 movement, bool smallestAbsorb, bool allAsteroidAbsorb)
        {
            // With no controlled body, movementFactor keeps its previous value and no absorb is
            // attempted.
            if (Control == null)
            {
                return;
            }
            movementFactor = movement;

            // Inputs longer than 1 are scaled to unit length so diagonals are not faster; shorter
            // inputs keep their magnitude for partial speed.
            if (movementFactor.LengthSquared() > 1)
            {
                Funk.SafeNormalize(ref movementFactor);
            }

            // When both flags are set, smallestAbsorb takes precedence.
            if (smallestAbsorb)
                Control.AbsorbSmallest();
            else if (allAsteroidAbsorb)
                Control.AbsorbAllAsteroids();
        }

        public void Update(float elapsed, WorldCamera camera)
        {
            if (control == null)
            {
                if (currentlyRespawning)
                {
                    currentSpawnTime += elapsed;
                    // For example, with steps of 1/60 s the delegate runs on the 91st update after
                    // Respawn.
                    if (currentSpawnTime > 1.5f)
                    {
                        respawnFunction();
                        // Moving previousPosition onto the new body keeps the jump from the old
                        // position out of the travel-distance stat.
                        previousPosition = world.Player.Control.position;
                        currentlyRespawning = false;
                        currentSpawnTime = 0;
                        respawnFunction = null;
                    }
                }
            }
            else
            {
                // Challenge bodies do not overwrite the type used when respawning from a save.
                if(world.God.Missions.IsChallengeMission == false)
                    lastSavedBodyType = control.bodyType;

                //Check for darkmatter inside the currently controlled body, a bit expensive to do every frame.
                switch(Control.bodyType)
                {
                    case BodyType.Asteroid:
                        wasDarkMatter = ((Asteroid)Control).asteroidType == AsteroidType.DarkMatter;
                        break;
                    case BodyType.Planet:
                        // A planet or star counts as dark matter once its dark matter specials
                        // reach Body.DarkMatterToBeSpecial.
                        wasDarkMatter = ((Planet)Control).specials.TypeCount(AsteroidType.DarkMatter) >= Body.DarkMatterToBeSpecial;
                        break;
                    case BodyType.Star:
                        wasDarkMatter = ((Star)Control).specials.TypeCount(AsteroidType.DarkMatter) >= Body.DarkMatterToBeSpecial;
                        break;
                    case BodyType.MultiStar:
                        // For a multi star, the dark matter counts of all Star moons are summed
                        // before being compared with the same threshold.
                        int darkMatterCount = 0;
                        for (int i = 0; i < Control.moonOrbits.Count; ++i)
                        {
                            if (Control.moonOrbits[i].moon.bodyType == BodyType.Star)
                            {
                                darkMatterCount += ((Star)Control.moonOrbits[i].moon).specials.TypeCount(AsteroidType.DarkMatter);
                            }
                        }
                        wasDarkMatter = darkMatterCount >= Body.DarkMatterToBeSpecial;
                        break;
                    case BodyType.BlackHole:
                        wasDarkMatter = false;
                        break;
                }

                if (distanceCheck.Update(elapsed))
                {
                    // The distance is the straight line between two samples, rounded to whole
                    // units for the stat.
                    float distanceTravelled = Vector2.Distance(previousPosition, world.Player.Control.position);
                    StatsData.IncrementInteger("s_travelDistance", (int)Math.Round(distanceTravelled));
                    previousPosition = world.Player.Control.position;
                }

                switch (control.bodyType)
                {
                    case BodyType.Asteroid:
                        // Acceleration is input times a per-type rate times elapsed times the
                        // speed factor. For example, full input on an asteroid with factor 1 over
                        // 1/60 s adds about 5.83 to velocity.
                        control.velocity += movementFactor * 350f * elapsed * GameStats.Adjust_PlayerSpeed_Factor.Value;
                        Funk.FIMultiplier(ref control.velocity, 3f, elapsed);
                        cameraTargetZoom = 0.6f;

                        break;
                    case BodyType.Planet:
                        control.velocity += movementFactor * 300f * elapsed * GameStats.Adjust_PlayerSpeed_Factor.Value;
                        Funk.FIMultiplier(ref control.velocity, 3f, elapsed);
                        // Zoom falls as the system grows. A systemRadius of 1000 gives 0.6 -
                        // 0.2786 = 0.3214, and from about 1400 the result reaches MinZoom.
                        cameraTargetZoom = -0.0002786f * Control.systemRadius + 0.6f;
                        cameraTargetZoom = MathHelper.Clamp(cameraTargetZoom, MinZoom, 0.56f);

                        break;
                    case BodyType.Star:
                        control.velocity += movementFactor * 280f * elapsed * GameStats.Adjust_PlayerSpeed_Factor.Value;
                        Funk.FIMultiplier(ref control.velocity, 3.35f, elapsed);
                        cameraTargetZoom = -0.0002786f * Control.systemRadius + 0.567485f;
                        cameraTargetZoom = MathHelper.Clamp(cameraTargetZoom, MinZoom, 0.5f);
                        break;
                    case BodyType.MultiStar:
                        control.velocity += movementFactor * 280f * elapsed * GameStats.Adjust_PlayerSpeed_Factor.Value;
                        Funk.FIMultiplier(ref control.velocity, 3.35f, elapsed);
                        float starZoom1 = -0.0002786f * Control.systemRadius + 0.567485f;
                        float starZoom2 = -0.0003086f * Control.radius + 0.427485f;
                        // The smaller of a system-based and a radius-based zoom is used, so a
                        // multi star zooms out by whichever measure calls for more.
                        cameraTargetZoom = MathHelper.Clamp(MathHelper.Min(starZoom1, starZoom2), MinZoom, 0.5f);
                        break;
                    case BodyType.BlackHole:
                        control.velocity += movementFactor * 380f * elapsed * GameStats.Adjust_PlayerSpeed_Factor.Value;
                        Funk.FIMultiplier(ref control.velocity, 7f, elapsed);
                        cameraTargetZoom = 0.3f;
                        break;
                }

                //Zoom space restriction
                cameraTargetZoom = MathHelper.Clamp(cameraTargetZoom, MinZoom, MaxZoom);
                // The lock zoom replaces the clamped value, so it is not limited to
                // MinZoom..MaxZoom.
                if (CameraLockedToPosition == true)
                    cameraTargetZoom = CameraLockZoom;

                // Each update moves zoom a fraction of the remaining gap, so it eases toward the
                // target instead of jumping.
                cameraCurrentZoom += (cameraTargetZoom - cameraCurrentZoom) * Funk.FIDividor(60f, elapsed, 60f);

                //Camera Position lerping
                cameraTargetPosition = Control.position + ((0.45f / GameStats.Adjust_PlayerSpeed_Factor.Value) * Control.velocity);
                if(CameraLockedToPosition == true)
                    cameraTargetPosition = CameraLockPosition;

                // Two easings are chained: the buffer follows the target and the visible position
                // follows the buffer, with different rates passed to FIDividor.
                cameraVelocityBuffer += (cameraTargetPosition - cameraVelocityBuffer) * Funk.FIDividor(10f, elapsed, 60f);
                cameraCurrentPosition += (cameraVelocityBuffer - cameraCurrentPosition) * Funk.FIDividor(3f, elapsed, 60f);
                
                camera.SetCamera(cameraCurrentPosition, cameraCurrentZoom);

            }
        }

        /////// Spawn body functions ///////////

        private void SpawnPlayerAsteroidFunction()
        {
            // Each spawn picks a random angle beyond the screen from the current camera position,
            // then despawns bodies within 200 of that point before creating the new one.
            Vector2 currentSpawnPoint = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 700);
            world.DespawnAllAroundPoint(currentSpawnPoint, 200);

            Asteroid newAsteroid = Asteroid.NewAsteroid
            (
                world.asteroids,
                currentSpawnPoint,
                wasDarkMatter == false ? AsteroidType.Normal : AsteroidType.DarkMatter //Keeps some special properties
            );
            // A respawned asteroid always starts at mass 2.
            newAsteroid.mass = 2f;
            SetControl(newAsteroid);
        }

        private void SpawnPlayerDarkMatterAsteroidFunction()
        {
            Vector2 currentSpawnPoint = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 700);
            world.DespawnAllAroundPoint(currentSpawnPoint, 200);

            Asteroid newAsteroid = Asteroid.NewAsteroid
            (
                world.asteroids,
                currentSpawnPoint,
                AsteroidType.DarkMatter //Keeps some special properties
            );
            newAsteroid.mass = 2f;
            SetControl(newAsteroid);
        }

        private void SpawnPlayerPlanetFunction()
        {
            Vector2 currentSpawnPoint = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 700);
            world.DespawnAllAroundPoint(currentSpawnPoint, 200);

            Planet newPlanet;
            if (wasDarkMatter == true)
            {
                newPlanet = Planet.NewPlanet
                    (
                        world.planets,
                        currentSpawnPoint,
                        (float)Create.RandSmallPlanetMass(),
                        new Microsoft.Xna.Framework.Color(80, 80, 80),
                        new Microsoft.Xna.Framework.Color(40, 40, 40),
                        Funk.R.Next(0, 6),
                        Funk.R.Next(1, 14),
                        Funk.RandAngle()
                    );
                // Next excludes its upper bound, so between 1 and 4 more than
                // DarkMatterToBeSpecial specials are added. That is enough for Update to flag the
                // planet as dark matter again.
                newPlanet.AddSpecials(Funk.R.Next(Body.DarkMatterToBeSpecial + 1, Body.DarkMatterToBeSpecial + 5));
            }
            else
            {
                newPlanet = Planet.NewPlanet
                    (
                        world.planets,
                        currentSpawnPoint,
                        (float)Create.RandSmallPlanetMass()
                    );
            }

            SetControl(newPlanet);
        }

        private void SpawnPlayerStarFunction()
        {
            // Stars spawn with a margin of 1000 beyond the screen, compared with 700 for asteroids
            // and planets.
            Vector2 currentSpawnPoint = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 1000);
            world.DespawnAllAroundPoint(currentSpawnPoint, 200);

            float mass = Create.RandSmallStarMass();
            // Outside the full version, star mass is capped at 1499.
            if(Main.IsFullVersion == false)
            {
                mass = MathHelper.Clamp(mass, 0, 1499);
            }

            Star newStar = Star.NewStar
            (
                world.stars,
                currentSpawnPoint,
                mass
            );
            if (wasDarkMatter == true)
            {
                newStar.AddSpecials(Funk.R.Next(Body.DarkMatterToBeSpecial + 1, Body.DarkMatterToBeSpecial + 5));
            }

            SetControl(newStar);
        }

        private void SpawnPlayerNeutronStarFunction()
        {
            Vector2 currentSpawnPoint = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 1000);
            world.DespawnAllAroundPoint(currentSpawnPoint, 200);

            float mass = Create.RandSmallNeutronStarMass();

            Star newStar = Star.NewStar
            (
                world.stars,
                currentSpawnPoint,
                mass
            );
            if (wasDarkMatter == true)
            {
                newStar.AddSpecials(Funk.R.Next(Body.DarkMatterToBeSpecial + 1, Body.DarkMatterToBeSpecial + 5));
            }

            SetControl(newStar);
        }

        private void SpawnPlayerBinaryStarFunction()
        {
            Vector2 currentSpawnPoint = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 1000);
            world.DespawnAllAroundPoint(currentSpawnPoint, 300);

            MultiStar newMulti = MultiStar.NewMultiStar
            (
                world.multiStars,
                currentSpawnPoint
            );

            int starCount = 2;
            // With two stars this is half a turn, so they start on opposite sides, each 50 from
            // the centre.
            float anglePer = MathHelper.TwoPi / (float)starCount;

            for (int i = 0; i < starCount; i++)
            {
                float angle = (float)i * anglePer;
                float distance = 50f;
                Vector2 target = Create.OrbitPosition(newMulti, distance, angle);
                Star newStar = Star.NewStar(world.stars, target, Create.RandSmallStarMass());
                world.Orbits.InitiateOrbit(newMulti, newStar, -40f, angle);
            }

            SetControl(newMulti);
        }

        private void SpawnPlayerBlackholeFunction()
        {
            Vector2 currentSpawnPoint = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 2000);
            world.DespawnAllAroundPoint(currentSpawnPoint, 300);

            BlackHole newBlackhole = BlackHole.NewBlackHole
                                        (
                                            world.blackHoles,
                                            currentSpawnPoint,
                                            Create.MinBlackHoleMass + world.random.Next(0, 20000)
                                        );

            SetControl(newBlackhole);
        }

        ////Saves the current player state - so player can re-enter under the same conditions as the save. Save manager does the rest.
        public void SaveCurrentPlayerState()
        {
            if (Control == null)
            {
                // A pending in-game-state respawn cannot be saved as itself, because
                // SpawnPlayerFromIngameStateFunction throws when savedRespawnFunction equals it.
                if (respawnFunction != null && respawnFunction == spawnPlayerFromIngameState)
                {
                    if (savedPlayer == null)
                    {
                        // Without a body snapshot, the last non-challenge body type picks the
                        // respawn; MultiStar and any unlisted type fall back to an asteroid.
                        switch (lastSavedBodyType)
                        {
                            case BodyType.Asteroid:
                                savedRespawnFunction = spawnPlayerAsteroid;
                                break;
                            case BodyType.Planet:
                                savedRespawnFunction = spawnPlayerPlanet;
                                break;
                            case BodyType.Star:
                                savedRespawnFunction = spawnPlayerStar;
                                break;
                            case BodyType.BlackHole:
                                savedRespawnFunction = spawnPlayerBlackhole;
                                break;
                            default:
                                savedRespawnFunction = spawnPlayerAsteroid;
                                break;
                        }
                    }
                    else
                    {
                        //No respawn function exists to save as the saved bodies will respawn the player
                        savedRespawnFunction = null;
                    }
                }
                else
                {
                    if (respawnFunction != null)
                    {
                        //poolback the saved manual respawn body if it exists, we're doing a different respawn
                        if (savedPlayer != null)
                            world.SavedBodies.ReturnSavedBodyToPool(savedPlayer);
                        savedPlayer = null;

                        //We are currently in pause respawn, just save the respawn function that way.
                        savedRespawnFunction = respawnFunction;
                    }
                    else
                    {
                        //We don't have a Control but aren't respawning something... weird
                        throw new Exception("No respawn function and no Control... weird");
                    }
                }
            }
            else
            {
                //poolback the player saved manual respawn body if it exists, removing it and replacing it with the save of the current state of control
                if (savedPlayer != null)
                    world.SavedBodies.ReturnSavedBodyToPool(savedPlayer);

                //We have a body to save... do it.
                savedPlayer = world.SavedBodies.SaveIngameBody(Control);

                //No respawn function exists to save as the saved bodies will respawn the player
                savedRespawnFunction = null;

            }

        }

        ////Spawns from the saved ingame state.
        private void SpawnPlayerFromIngameStateFunction()
        {
            //Check if there is a manual save on - if so, we want to load that body
            if (savedPlayer != null)
            {
                // Saved bodies come back with a margin of 5000 beyond the screen, with a radius of
                // 1000 cleared and quarantined around them.
                Vector2 currentSpawnPoint = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 5000);
                world.DespawnAllAroundPoint(currentSpawnPoint, 1000);
                world.God.Seeds.AddQuarantine(QuarantineType.Nothing, currentSpawnPoint, 1000);

                SetControl(world.SavedBodies.LoadIngameSavedBody(savedPlayer, currentSpawnPoint, clear: true));
                // The snapshot is consumed once loaded, so a later in-game-state respawn falls
                // through to savedRespawnFunction.
                savedPlayer = null;
            }
            else
            {
                // Invoking itself would recurse, so that case throws instead.
                if (savedRespawnFunction != spawnPlayerFromIngameState)
                {
                    savedRespawnFunction();
                }
                else
                {
                    throw new Exception("Trying to function respawn from SpawnPlayerFromIngameStateFunction.... where's savedPlayer?");
                }
            }
        }

        private void RespawnPlayerFromSavedBodyFunction()
        {
            if (savedBodyRespawn == null)
            {
                throw new Exception("Tried to create a savedBody respawn when none exists in saved");
            }
            else
            {
                Vector2 currentSpawnPoint = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 5000);
                world.DespawnAllAroundPoint(currentSpawnPoint, 1000);
                world.God.Seeds.AddQuarantine(QuarantineType.Nothing, currentSpawnPoint, 1000);

                // This load passes clear: false, unlike the in-game-state load, which passes true.
                SetControl(world.SavedBodies.LoadIngameSavedBody(savedBodyRespawn, currentSpawnPoint, clear: false));
                savedBodyRespawn = null;
            }
        }


    }

    ///// Classes for creating background space mission text
    public class BackgroundMissionTextItem : IDrawableObject
    {
        public Vector2 position = Vector2.Zero;
        private TextBox textBox;
        private string message;
        private int characterCount;

        private const float alphaFactor = 0.5f;

        /// <summary>
        /// Eased alpha; Draw multiplies it by alphaFactor, so the text never exceeds half opacity.
        /// </summary>
        private EasedFloat transitionAlpha = new EasedFloat(1.0f, Ease.quartEaseOut);

        private Color solarYellow = new Color(255, 255, 152);

        public BackgroundMissionTextItem(SpriteFont font)
        {
            textBox = new TextBox(font, null, new Vector2(1.7f, 1.7f), 0f, TextBoxAlign.Center);
            textBox.Color = solarYellow;
        }

        public void Activate(string message, Vector2 position)
        {
            this.position = position;

            this.message = message;
            textBox.Position = position;
            // AbsoluteValue is zeroed before Value is set to 1, so the fade restarts from zero
            // each time a pooled item is reused.
            transitionAlpha.AbsoluteValue = 0.0f;
            transitionAlpha.Value = 1.0f;
            textBox.TextBuilder.Remove(0, textBox.TextBuilder.Length);
            // The full message is placed in the box before SetAlign runs, then cleared again, so
            // Draw reveals it starting from zero characters.
            textBox.TextBuilder.Append(message, 0, message.Length);
            textBox.SetAlign(TextBoxAlign.Center);
            textBox.TextBuilder.Remove(0, textBox.TextBuilder.Length);
            characterCount = 0;
        }

        public void Update(float elapsed)
        {
            transitionAlpha.Update(elapsed);

            // The count grows by one character per update call, not per second. It keeps growing,
            // and Draw caps it at the message length.
            characterCount += 1;
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spritesheet)
        {

            textBox.Alpha = transitionAlpha.Value * alphaFactor;
            int subs = characterCount;
            // For example, a 20-character message shows in full from the 20th update onward.
            if (subs > message.Length)
            {
                subs = message.Length;
            }
            textBox.TextBuilder.Remove(0, textBox.TextBuilder.Length);
            textBox.TextBuilder.Append(message, 0, subs);
            textBox.Draw(spriteBatch);
        }
    }

    public class BackgroundMissionText : PooledDepthContainer<BackgroundMissionTextItem>
    {
        public World world;

        public BackgroundMissionText(World world)
        {
            this.world = world;
        }

        public void AddText(string message, Vector2 position)
        {
            // GetNewObject supplies a pooled item, and Activate resets all of its per-message
            // state.
            BackgroundMissionTextItem newObj = GetNewObject();
            newObj.Activate(message, position);
        }

        public void Update(float elapsed)
        {
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                BackgroundMissionTextItem obj = objects[i];

                //Remove when not on screen
                if (world.Camera.OnScreen(obj.position, 4000f) == false)
                {
                    ReturnObject(obj);
                    continue;
                }
                obj.Update(elapsed);
            }
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {
            // The text is drawn in its own batch with additive blending, the world's blur effect
            // and the camera matrix, so positions are in world space.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, world.epsilon.blurEffect, world.Camera.GetCameraMatrix());
            base.Draw(spriteBatch, spriteSheet);
            spriteBatch.End();
        }
    }
}
