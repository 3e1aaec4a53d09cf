/*
 * Tracks which stage of growth the player's controlled body is in and keeps the world's spawning,
 * end-game sequences and black-hole indicators in step with it. Update runs each frame. It
 * advances missions, seeds and cutscenes, then reads the controlled body's type and mass to pick a
 * GameStage, and its life total to pick a LifeStage. A new GameStage makes ChangeToStage replace
 * every seed around the camera centre. BeginEndgame fixes the stage to an end-game value that
 * Update will no longer overwrite. CreateMissionAPI must run before ChangeToStage, BeginEndgame or
 * Update, because they use Seeds and Missions, which only it creates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    public class God
    {
        public World world;
        public SeedManager Seeds;
        public Create Create;

        public EndGame EndGameScenes;
        public FinalCutscene FinalCutscene;

        public MissionAPI Missions;

        /// <summary>
        /// Starts as None, the enum default, so the first frame with a controlled body of a listed
        /// type always differs from it and triggers ChangeToStage.
        /// </summary>
        public GameStage GameStage;
        /// <summary>
        /// Recomputed by Update whenever a body is controlled; it keeps its last value while none
        /// is.
        /// </summary>
        public LifeStage LifeStage;

        /// <summary>
        /// True only for the three closing stages; Update checks it so that normal stage switching
        /// cannot undo BeginEndgame.
        /// </summary>
        public bool isEndgame
        {
            get
            {
                return GameStage == GameStage.BigCrunch ||
                       GameStage == GameStage.BigBang ||
                       GameStage == GameStage.Final;
            }
        }

        /// <summary>
        /// Maps each black hole to the indicator made for it, so a hole has at most one indicator
        /// and that indicator can be found again to remove.
        /// </summary>
        Dictionary<Body, Indicator> blackHoleIndicators = new Dictionary<Body, Indicator>(10);
        /// <summary>
        /// Reused every frame to collect inactive holes, because entries cannot be removed from
        /// blackHoleIndicators while it is being enumerated; Update always leaves it empty.
        /// </summary>
        List<Body> blackHolesToRemove = new List<Body>(10);

        /// <summary>
        /// Creates the spawner factory and both end-game sequences up front, all bound to the same
        /// world; FinalCutscene takes its content manager from world.epsilon.
        /// </summary>
        public God(World world)
        {
            this.world = world;
            this.Create = new Create(world);
            EndGameScenes = new EndGame(world);
            FinalCutscene = new FinalCutscene(world, world.epsilon.content);
        }

        /// <summary>
        /// Until this runs, Seeds and Missions are null, so Update, ChangeToStage and BeginEndgame
        /// would throw NullReferenceException.
        /// </summary>
        public void CreateMissionAPI()
        {
            Seeds = new SeedManager(world);
            Missions = new MissionAPI(world);
        }

        /// <summary>
        /// Replaces the spawn rules with the set for newStage, all anchored at the camera centre at
        /// the moment of the call. Each AddSeed pairs a Create factory with the numbers shown.
        /// Seeds are cleared first, so rules never carry over from an earlier stage.
        /// </summary>
        public void ChangeToStage(GameStage newStage)
        {
            Seeds.ClearSeeds();

            Vector2 center = world.Camera.CameraCenter();

            switch (newStage)
            {
                case GameStage.Asteroid:
                    Seeds.AddSeed(new SeedSystem(Create.createMediumAsteroidField), center, 1000, 1500, 700.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createSmallPlanet), center, 3000, 5000, 600.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createSolarSystem), center, 3000, 10000, 1000.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createSmallNomadFleet), center, 10000, 18000, 800.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createBlackHole), center, 120000, 250000, 3000.0f);
                    break;
                case GameStage.SmallPlanet:
                    Seeds.AddSeed(new SeedSystem(Create.createMediumAsteroidField), center, 1000, 2000, 800.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createSmallPlanet), center, 2000, 5000, 600.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createPlanet), center, 3000, 8000, 600.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createSolarSystem), center, 4000, 10000, 1000.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createSmallNomadFleet), center, 5000, 14000, 800.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createBlackHole), center, 120000, 250000, 3000.0f);
                    break;
                case GameStage.LargePlanet:
                    Seeds.AddSeed(new SeedSystem(Create.createMediumAsteroidField), center, 1000, 2000, 800.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createPlanetOnLifeStageSystemLife), center, 2000, 4000, 600.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createPlanetOnLifeStageSystemLife), center, 3000, 8000, 600.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createSolarSystemOnLifeStageSmall), center, 4000, 10000, 1000.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createNomadsOnLifeStageSmall), center, 5000, 12000, 800.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createBlackHole), center, 120000, 250000, 3000.0f);
                    break;
                case GameStage.SmallStar:
                    Seeds.AddSeed(new SeedSystem(Create.createLargeAsteroidField), center, 1500, 3000, 800.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createSmallPlanet), center, 2000, 5000, 600.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createPlanetOnLifeStageSoloLife), center, 4000, 8000, 600.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createSolarSystemOnLifeStageSmall), center, 5000, 10000, 1000.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createNomadsOnLifeStageLarge), center, 6000, 14000, 800.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createBlackHole), center, 120000, 250000, 3000.0f);
                    break;
                case GameStage.MedianStar:
                    Seeds.AddSeed(new SeedSystem(Create.createLargeAsteroidField), center, 1500, 3500, 800.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createSmallPlanet), center, 2000, 5000, 600.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createPlanetOnLifeStageSoloLife), center, 5000, 9000, 600.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createSolarSystemOnLifeStageLarge), center, 6000, 12000, 1500.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createNomadsOnLifeStageLarge), center, 6000, 12000, 800.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createBlackHole), center, 120000, 250000, 3000.0f);
                    break;
                // MultiStar falls through and gets exactly the same seeds as LargeStar.
                case GameStage.LargeStar:
                case GameStage.MultiStar:
                    Seeds.AddSeed(new SeedSystem(Create.createLargeAsteroidField), center, 1500, 3500, 800.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createSmallPlanet), center, 4000, 7000, 600.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createPlanetOnLifeStageSoloLife), center, 3000, 9000, 600.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createSolarSystemOnLifeStageLarge), center, 6000, 12000, 1500.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createNomadsOnLifeStageLarge), center, 6000, 12000, 800.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createBlackHole), center, 120000, 250000, 3000.0f);
                    break;
                // Only here is the black hole seed given far smaller numbers, 8000 to 14000
                // instead of 120000 to 250000.
                case GameStage.BlackHole:
                    Seeds.AddSeed(new SeedSystem(Create.createMediumAsteroidField), center, 1500, 2000, 800.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createPlanet), center, 2000, 5000, 500.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createSolarSystem), center, 3000, 5000, 1100.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createMediumNomadFleet), center, 4000, 7000, 600.0f);
                    Seeds.AddSeed(new SeedSystem(Create.createBlackHole), center, 8000, 14000, 4000.0f);
                    break;
                // None and the three end-game stages register nothing, so after the ClearSeeds
                // above no seeds remain.
                default:
                    {
                        break;
                    }
            }

            // Stored after setup; Update compares against it, so the table is applied once per
            // transition rather than every frame.
            GameStage = newStage;
        }

        /// <summary>
        /// Entering the same end-game stage twice throws. Moving from one end-game stage to a
        /// different one is allowed.
        /// </summary>
        public void BeginEndgame(GameStage endGame)
        {
            if (isEndgame && GameStage == endGame)
                throw new Exception("Can't do a second duplicate endgame : " + endGame);

            // Set before anything starts, so from the next Update isEndgame holds and
            // ChangeToStage is no longer called. Clearing the seeds stops new spawns during the
            // sequence.
            GameStage = endGame;
            Seeds.ClearSeeds();

            switch (endGame)
            {
                case GameStage.BigBang:
                    EndGameScenes.bigBang.Start();
                    break;
                case GameStage.BigCrunch:
                    EndGameScenes.bigSuck.Start();
                    world.WorldObjectives.BigCrunchEngaged();
                    break;
                case GameStage.Final:
                    FinalCutscene.Play();
                    break;
            }

        }

        /// <summary>
        /// Subsystems update first. Stage, life stage and indicators are then derived from
        /// world.Player.Control; with no controlled body, the stages are left unchanged and all
        /// indicators are removed.
        /// </summary>
        public void Update(float elapsed)
        {
            Missions.Update(elapsed);
            Seeds.Update(elapsed);

            EndGameScenes.Update(elapsed);
            FinalCutscene.Update(elapsed);

            if (world.Player.Control != null)
            {
                //Check for game stage changes
                GameStage newStage = GameStage.None;
                Body body = world.Player.Control;
                // Body type picks the stage, and the mass thresholds on Create split planets and
                // stars further. Example: a star at least YellowStarMass but below RedStarMass
                // maps to MedianStar. BodyType.None matches no case and leaves None, which then
                // calls ChangeToStage(None) and clears all seeds.
                switch (body.bodyType)
                {
                    case BodyType.Asteroid:
                        newStage = GameStage.Asteroid;
                        break;
                    case BodyType.Planet:
                        if (body.mass < Create.LifePlanetMass)
                            newStage = GameStage.SmallPlanet;
                        else
                            newStage = GameStage.LargePlanet;
                        break;
                    case BodyType.Star:
                        if (body.mass < Create.YellowStarMass)
                            newStage = GameStage.SmallStar;
                        else if (body.mass >= Create.YellowStarMass && body.mass < Create.RedStarMass)
                            newStage = GameStage.MedianStar;
                        else
                            newStage = GameStage.LargeStar;
                        break;
                    case BodyType.MultiStar:
                        newStage = GameStage.MultiStar;
                        break;
                    case BodyType.BlackHole:
                        newStage = GameStage.BlackHole;
                        break;
                }

                // Skipped once an end-game stage is set, so the closing sequences keep their empty
                // seed list.
                if (newStage != GameStage && !isEndgame)
                {
                    ChangeToStage(newStage);
                }
                
                //Check for life stage changes
                LifeStage newLifeStage = LifeStage.None;
                switch (body.bodyType)
                {
                    case BodyType.Asteroid:
                    case BodyType.BlackHole:
                        newLifeStage = LifeStage.NoLife;
                        break;
                    case BodyType.Planet:
                        // Assumes every body of type Planet is a Planet instance; otherwise
                        // checkMe would be null.
                        Planet checkMe = body as Planet;
                        if (checkMe.life.isLife)
                        {
                            // Phases up to 2 count as Small and anything higher as Medium; a
                            // planet never reaches Large here.
                            if (checkMe.life.phase <= 2)
                                newLifeStage = LifeStage.Small;
                            else
                                newLifeStage = LifeStage.Medium;
                        }
                        else
                            newLifeStage = LifeStage.NoLife;
                        break;
                    case BodyType.Star:
                    case BodyType.MultiStar:
                        // Besides choosing the life stage, this total feeds the overcrowding
                        // objective. That objective trips once the total reaches ten times one
                        // more than the number of XP levels (with four levels, 50), but only when
                        // no mission is active or the active one is not a challenge. The check
                        // repeats every frame while the total stays that high.
                        int totalLife = body.TotalPhase();
                        // Bands: 0 is NoLife, 1 to 10 Small, 11 to 20 Medium, above 20 Large.
                        // Example: 15 gives Medium. A negative total matches no branch and leaves
                        // None.
                        if (totalLife == 0)
                            newLifeStage = LifeStage.NoLife;
                        else if (totalLife > 0 && totalLife <= 10)
                            newLifeStage = LifeStage.Small;
                        else if (totalLife > 10 && totalLife <= 20)
                            newLifeStage = LifeStage.Medium;
                        else if (totalLife > 20 && totalLife <= 40)
                            newLifeStage = LifeStage.Large;
                        else if (totalLife > 40)
                            newLifeStage = LifeStage.Large;


                        // Special overcrowding objective handling
                        if(totalLife >= 10*(GameStats.Life_XPLevels.Length + 1))
                            if (!Missions.HasActiveMission || !Missions.IsChallengeMission)
                                world.WorldObjectives.TryTripObjective("o_overCrowding");
                                     
                        break;
                }

                if (newLifeStage != LifeStage)
                {
                    LifeStage = newLifeStage;
                }
            }

                //Special blackhole indicators
            if (world.Player.Control != null)
            {
                // Skips inactive holes and the one the player controls.
                for (int i = 0; i < world.blackHoles.objects.Count; i++)
                {
                    BlackHole blackHole = world.blackHoles.objects[i];
                    if (blackHole.isActive && !world.Player.isControl(blackHole))
                    {
                        // In the black-hole stage, indicators follow relative mass each frame.
                        // Holes lighter than the player lose theirs, and holes at least as heavy
                        // gain one, so a hole of equal mass keeps or gains an indicator.
                        if (GameStage == GameStage.BlackHole)
                            //On black hole mode, black holes lower then the player have indicators
                        {
                            if (blackHole.mass < world.Player.Control.mass &&
                                blackHoleIndicators.ContainsKey(blackHole))
                            {
                                blackHoleIndicators[blackHole].Remove();
                                blackHoleIndicators.Remove(blackHole);
                            }
                            else if (blackHole.mass >= world.Player.Control.mass &&
                                     !blackHoleIndicators.ContainsKey(blackHole))
                            {
                                Indicator indicator = world.Indicators.AddBlackHoleIndicator(blackHole);
                                blackHoleIndicators.Add(blackHole, indicator);
                            }
                        }
                        else //Not black hole mode means all black holes have indicators
                        {
                            // In any other stage, every active hole gains an indicator once and
                            // keeps it; none are removed here.
                            if (!blackHoleIndicators.ContainsKey(blackHole))
                            {
                                Indicator indicator = world.Indicators.AddBlackHoleIndicator(blackHole);
                                blackHoleIndicators.Add(blackHole, indicator);
                            }
                        }
                    }
                }

                // Entries for holes that became inactive are collected first and then dropped,
                // since removing inside the foreach would invalidate the enumerator.
                foreach (KeyValuePair<Body, Indicator> pair in blackHoleIndicators)
                {
                    if (!pair.Key.isActive)
                    {
                        blackHolesToRemove.Add(pair.Key);
                    }
                }
                while (blackHolesToRemove.Count > 0)
                {
                    blackHoleIndicators.Remove(blackHolesToRemove[0]);
                    blackHolesToRemove.RemoveAt(0);
                }

            }
            else
            {
                // Calls Remove on every indicator and empties the map, so indicators are rebuilt
                // from scratch once a body is controlled again.
                if (blackHoleIndicators.Count > 0)
                {
                    foreach (KeyValuePair<Body, Indicator> pair in blackHoleIndicators)
                        pair.Value.Remove();
                    blackHoleIndicators.Clear();
                }
            }

            
        }

    }
}
