/*
 * Follows the same duel flow against a red star with eight planets created with Create.LargeLife.
 * Begin spawns the system 4000 beyond the screen in a random direction after clearing and
 * quarantining a 3000 radius, then watches the star for destruction, which ends the mission in
 * EnemyDefeated. Update ends the mission with the run message once the player, having seen the
 * star, lets it fall outside a 3000 margin, and MissionFail turns aborts, respawns, wrong control
 * changes and the player's death into failure.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2 {
    public class DuelStar3 : Mission {
        
        Body body;
        bool wasOnScreen;


        public DuelStar3(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_duelStar3", requiredPlayerBodyType, missionIndicator, requiredMissions) {
        }

        public override void Update(float elapsed) {
            
            if(body != null){
                // wasOnScreen only turns true once, at a 200 margin, so the flee test never runs
                // for a star the player has not yet found.
                if(!wasOnScreen){
                    if(world.Camera.OnScreen(body.position, 200)){
                        wasOnScreen = true;                      
                    }

                }
                else if(!world.Camera.OnScreen(body.position, 3000)){
                    api.EndMission();
                    api.AddTimedMessageToQueue(0, 3, Strung.Get("mission_duelstar3_run"), 8); 
                }
            }
        }


        public override void Begin() {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_duelstar3_message1"));

            Vector2 spawnPos = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 4000);
            world.DespawnAllAroundPoint(spawnPos, 3000);
            api.AddQuarantine(QuarantineType.Nothing, spawnPos, 3000);

            float minPlanetDist;
            body = world.God.Create.createCustomStar(spawnPos, 1, Create.RandRedStarMass, out minPlanetDist);

            for (int i = 0; i < 8; i++) {
                world.God.Create.createCustomPlanet(body, ref minPlanetDist, Create.RandLargePlanetMass, Create.LargeLife, world.random.Next(0, 2));
            }

            // The star's shields are made after all eight planets, and the orbits are arranged
            // last, once every body exists.
            world.God.Create.createRandomStarShields(body, .5f);
            world.Orbits.ArrangeOrbitTree(body, out minPlanetDist);

            api.AddMissionObject(body);

            api.AddSimpleIndicator(body, Color.White, 0.7f);
            api.MonitorDestruction(0, EnemyDefeated, body);
        }

        void EnemyDefeated(int eventID) {
            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_duelstar3_success"), 8);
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
                    // true is passed as a second argument only on the player's death; abort and
                    // respawn pass false alone.
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_duelstar3_fail"), 8);
                   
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
        }
        
    }
}
