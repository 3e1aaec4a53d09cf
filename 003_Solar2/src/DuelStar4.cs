/*
 * Runs a duel against a multiple-star system with ten planets created with Create.MaxedLife, won
 * after three star deaths. Begin collects every star orbiting the central body into activeStars
 * and monitors each one for destruction and black hole capture. EnemyDefeated counts deaths and
 * prunes inactive stars, and Update ends the mission as a flight if any remaining star leaves a
 * wide margin once the system has been seen. A mission timer starts only when the player began as
 * a lone star with no planets, and its time feeds HoboStarCheck if that state held throughout.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;
using SpriteSheetRuntime;

namespace Solar2 {
    public class DuelStar4 : Mission {
        
        List<Body> activeStars;
        Body body;
        int deadStars;
        bool wasOnScreen;
        /// <summary>
        /// True only when the player began as a star with no planets in orbit and no tracked star
        /// has since triggered BlackHoleSuck; it gates HoboStarCheck.
        /// </summary>
        bool startedWithNoPlanetsAndSingleStar;

        public DuelStar4(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_duelStar4", requiredPlayerBodyType, missionIndicator, requiredMissions) {
            activeStars = new List<Body>(3);
        }

        public override void Update(float elapsed) {

            if (body != null) {
                if(!wasOnScreen){
                    if(world.Camera.OnScreen(body.position, 300)){
                        wasOnScreen = true;
                        
                    }

                }
                else{
                    // Every still-active star is checked, so any single star outside a 4000 margin
                    // ends the mission; the return stops EndMission and the message from repeating
                    // for later stars in the same frame.
                    for (int i = 0; i < activeStars.Count; i++) {
                        if(!world.Camera.OnScreen(activeStars[i].position, 4000)){
                            api.EndMission();
                            api.AddTimedMessageToQueue(0, 0, Strung.Get("mission_duelstar4_run"), 8); 
                            return;
                        }
                    }
                }
            }
        }


        public override void Begin() {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_duelstar4_message1"));

            Vector2 spawnPos = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 5000);
            world.DespawnAllAroundPoint(spawnPos, 4000);
            api.AddQuarantine(QuarantineType.Nothing, spawnPos, 4000);

            // createCustomStar is given Create.CustomMass, so this static value is set just before
            // the call; because it is static, it stays at 2200 after Begin.
            Create.CustomMassValue = 2200;
            float minPlanetDist;
            body = world.God.Create.createCustomStar(spawnPos, 3, Create.CustomMass, out minPlanetDist);

            for (int i = 0; i < 10; i++) {
                world.God.Create.createCustomPlanet(body, ref minPlanetDist, Create.RandMaxPlanetMass, Create.MaxedLife, world.random.Next(0, 2));
            }

            world.God.Create.createRandomStarShields(body, .5f);
            world.Orbits.ArrangeOrbitTree(body, out minPlanetDist);

            // Only the central body's moons that are stars are tracked; they all share event id 0,
            // which EnemyDefeated ignores.
            for (int i = 0; i < body.moonOrbits.Count; i++) {
                if (body.moonOrbits[i].moon.bodyType == BodyType.Star) {
                    api.MonitorDestruction(0, EnemyDefeated, body.moonOrbits[i].moon);
                    api.AddMissionObject(body.moonOrbits[i].moon);
                    api.AddSimpleIndicator(body.moonOrbits[i].moon, Color.White, 0.7f);
                    api.MonitorBlackHoleSuck(0, BlackHoleSuck, body.moonOrbits[i].moon);
                    activeStars.Add(body.moonOrbits[i].moon);
                }
            }
            api.AddMissionObject(body);

            // The timer starts only in this case, although EndMissionTimer is called on every win;
            // the time reaches HoboStarCheck only while this flag is still true.
            if (world.Player.Control.PlanetsInOrbit()==0 && world.Player.isType(BodyType.Star)) {
                startedWithNoPlanetsAndSingleStar = true;
                world.WorldObjectives.BeginMissionTimer();
            }
            else
                startedWithNoPlanetsAndSingleStar = false;

        }

        void EnemyDefeated(int eventID) {
            deadStars++;
            // Walking backwards lets RemoveAt drop destroyed stars without skipping the next
            // entry.
            for (int i = activeStars.Count-1; i >= 0; i--) {
                if (!activeStars[i].isActive)
                    activeStars.RemoveAt(i);
            }
            // Counts deaths rather than remaining stars, so the third destruction wins.
            if (deadStars == 3) {
                float time = world.WorldObjectives.EndMissionTimer();

                if(startedWithNoPlanetsAndSingleStar && api.WasDefaultGodMode())
                    world.WorldObjectives.HoboStarCheck(time);
                
                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_duelstar4_success"), 8);
            }
        }


        void BlackHoleSuck(int eventID) {
            startedWithNoPlanetsAndSingleStar = false;
        }
        public override void MissionFail(MissionFailReason reason) {
            switch (reason) {
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType()) {
                        api.EndMission(false);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_duelstar4_fail"), 8);                   
                    break;
                default:
                    break;
            }
        }
       



        public override void Reset() {
            
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            body = null;
            wasOnScreen = false;
            deadStars = 0;
            activeStars.Clear();
            startedWithNoPlanetsAndSingleStar = false;
        }
        
    }
}
