/*
 * Runs a duel against one planet placed beyond the screen. Begin spawns it, clears and quarantines
 * the area around it, and, if it is heavy enough, arms it with levelled life and a matching
 * shield. Update watches for the player running away once the planet has been seen, destroying the
 * planet ends the mission through EnemyDefeated, and MissionFail handles the other ways out. Reset
 * drops the body and the seen flag along with every monitor, indicator, mission object and
 * quarantine the mission registered.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2 {
    public class DuelPlanet1 : Mission {
        
        Body body;
        bool wasOnScreen;

        public DuelPlanet1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_duelPlanet1", requiredPlayerBodyType, missionIndicator, requiredMissions) {
        }

        public override void Update(float elapsed) {

            // Two margins work as hysteresis: the planet counts as seen at a 200 margin, but the
            // player only counts as having fled once it is outside a 2000 margin, so drifting just
            // past the screen edge does not end the duel.
            if (body != null && body.isActive) {
                if(!wasOnScreen){
                    if(world.Camera.OnScreen(body.position, 200)){
                        wasOnScreen = true;
                    }
                }
                else if(!world.Camera.OnScreen(body.position, 2000)){
                    api.EndMission();
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_duelplanet1_run"), 8); 
                }
            }
        }


        public override void Begin() {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_duelplanet1_message1"));

            // The spawn point is 3500 beyond the screen from the player's safe position, in a
            // random direction, and the 2500 radius cleared and quarantined around it keeps other
            // bodies out of the arena.
            Vector2 spawnPos = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 3500);
            world.DespawnAllAroundPoint(spawnPos, 2500);
            api.AddQuarantine(QuarantineType.Nothing, spawnPos, 2500);

            body = Planet.NewPlanet(world.planets, spawnPos, 160);
            Planet myPlanet = body as Planet;
            // Planets at or below Create.LifePlanetMass get none of the life or shield setup that
            // follows.
            if (myPlanet.mass > Create.LifePlanetMass) {
                Create.MaxedLife(ref Create.TempLifeValues);
                Create.TempLifeValues.xp = GameStats.Life_XPLevels.ExperienceToLevelInRelative(4);
                Create.TempLifeValues.strikers = 4;
                Create.TempLifeValues.capitals = 1;
                Create.TempLifeValues.heavys = 2;
                myPlanet.life.SetLife(ref Create.TempLifeValues);
                myPlanet.life.asteroidAttackCooldown = float.MaxValue;

                // The shield grows linearly with the life's level; for example, level 4 gives 4 *
                // Shield_PerLevel + Shield_Base, and setting both current and maximum to that
                // value starts the shield full.
                float desiredShield = myPlanet.life.xp.Level * GameStats.Shield_PerLevel + GameStats.Shield_Base;
                myPlanet.shield.SetShield(desiredShield);
                myPlanet.shield.SetMaxShield(desiredShield);
            }

            api.AddMissionObject(body);

            api.AddSimpleIndicator(body, Color.White, 0.6f);
            api.MonitorDestruction(0, EnemyDefeated, body);
        }

        void EnemyDefeated(int eventID) {
            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_duelplanet1_success"), 16);
        }


        public override void MissionFail(MissionFailReason reason) {
            switch (reason) {
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
                case MissionFailReason.PlayerControlChange:
                    // A control change fails the duel only when the player now controls something
                    // that is not the required body type; a null control is ignored.
                    if (world.Player.Control != null && !PlayerIsRequiredType()) {
                        api.EndMission(false);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_duelplanet1_fail"), 8);
                   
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
