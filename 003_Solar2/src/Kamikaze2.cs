/*
 * Three-stage mission tracked by state. In state 0 the player reaches a command post seeded with a
 * dark matter asteroid and 15 normal ones. In state 1 the player destroys a distant star system
 * while Update keeps launching asteroids at it. In state 2 the player returns to the command post.
 * Distance and destruction monitors move the mission between stages through the callbacks below,
 * and reaching the post a second time ends it with success.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2 {
    public class Kamikaze2 : Mission {
        Body body;
        Vector2 commandPost;
        public Body darkMatterAsteroid;
        /// <summary>
        /// 0 means heading to the command post, 1 means attacking the star (troop asteroids spawn
        /// only here), and 2 means returning to the post.
        /// </summary>
        int state;
        Timer troopTimer = new Timer(0.05f);

        public Kamikaze2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) : base(world, "m_kamikaze2", requiredPlayerBodyType, missionIndicator, requiredMissions) {
        }

        public override void Begin() {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 4, Strung.Get("mission_kamikaze2_msg1_1"), true, null);
            api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_kamikaze2_msg1_2"), false, null);
            // The command post lies 2000 beyond the screen from the player, with a 1200 radius
            // cleared and quarantined around it; reaching within 300 triggers the next stage.
            commandPost = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 2000f);
            world.DespawnAllAroundPoint(commandPost, 1200f);
            api.AddQuarantine(QuarantineType.Nothing, commandPost, 1200f);
            api.AddBoundingArea(commandPost, Color.White, 300f);
            api.AddSimpleIndicator(commandPost, Color.White, 0.6f);
            api.MonitorPositionDistance(0, CommandPostFirstReached, commandPost, 300f);
            darkMatterAsteroid = Asteroid.NewAsteroid(world.asteroids, commandPost + Funk.RandVector(100), AsteroidType.DarkMatter);
            api.AddMissionObject(darkMatterAsteroid);
            for (int i = 0; i < 15; i++) {
                Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, commandPost + Funk.RandVector(300), AsteroidType.Normal);
                asteroid.velocity = Funk.RandVector(0f, 10f);
                api.AddMissionObject(asteroid);
            }
            state = 0;
        }

        void CommandPostFirstReached(int eventID) {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 2, Strung.Get("mission_kamikaze2_msg2_1"), true, null);
            api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_kamikaze2_msg2_2"), false, null);
            // The star system is placed 5000 beyond the screen. Its quarantine radius of 3000 is
            // wider than the 2000 radius cleared around it.
            Vector2 startPos = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 5000f);
            world.DespawnAllAroundPoint(startPos, 2000f);
            api.AddQuarantine(QuarantineType.Nothing, startPos, 3000f);
            float radius;
            body = world.God.Create.createCustomStar(startPos, 1, Create.RandLargeStarMass, out radius);
            for (int i = 0; i < 6; i++) {
                // world.random.Next(0, 2) yields 0 or 1 for the last argument of each of the six
                // planets.
                Planet planet = world.God.Create.createCustomPlanet(body, ref radius, Create.RandLargePlanetMass, Create.LargeLife, world.random.Next(0, 2));
                if (planet.life.isLife) {
                    planet.life.SetHatesAsteroidsForever();
                }
            }
            // Indicators are rebuilt, keeping the dark matter asteroid marked only if it still
            // exists.
            api.ClearAllSimpleIndicators();
            if (darkMatterAsteroid.isActive) {
                api.AddSimpleIndicator(darkMatterAsteroid, Color.White, 0.6f);
            }
            api.AddMissionObject(body);
            api.AddSimpleDistanceIndicator(body, Color.White, 0.7f, 5000f);
            api.MonitorDestruction(0, EnemyDestroyed, body);
            state = 1;
        }

        public override void Update(float elapsed) {
            // On each timer tick in state 1, the code tries up to 10 random points 1200 to 2000
            // from the star and keeps the first one that is off screen with a 50 margin.
            if (state == 1 && troopTimer.Update(elapsed)) {
                int num = 0;
                Vector2 startPos;
                do {
                    startPos = body.position + Funk.RandVector(1200f, 2000f);
                    if (!world.Camera.OnScreen(startPos, 50f)) {
                        break;
                    }
                    num++;
                }
                while (num < 10);
                // When all 10 tries land on screen, num reaches 10 and no asteroid is launched
                // that tick.
                if (num < 10) {
                    Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, startPos, AsteroidType.Normal);
                    Vector2 target = body.position - startPos;
                    Funk.SafeNormalize(ref target);
                    // The asteroid aims at the star with a random speed of 200 to 500 and a spread
                    // of 300.
                    asteroid.velocity = Funk.RandSpread(target, Funk.RandFloat(200.0f, 500.0f), 300.0f);
                }
            }
        }

        /// <summary>
        /// Moving to state 2 stops the troop launches and sends the player back to the command
        /// post.
        /// </summary>
        void EnemyDestroyed(int eventID) {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 2, Strung.Get("mission_kamikaze2_msg3_1"), false, null);
            api.AddSimpleIndicator(commandPost, Color.White, 0.7f);
            api.MonitorPositionDistance(0, CommandPostSecondReached, commandPost, 300f);
            state = 2;
        }

        void CommandPostSecondReached(int eventID) {
            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_kamikaze2_success"), 8f, null);
        }

        public override void MissionFail(MissionFailReason reason) {
            switch (reason) {
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 3, Strung.Get("mission_kamikaze2_dead"), 8f, null);
                    break;
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType()) {
                        api.EndMission(false);
                    }
                    break;
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
            }
        }

        public override void Reset() {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            api.ClearAllBoundingAreas();
            body = null;
            darkMatterAsteroid = null;
            state = 0;
        }
    }
}
