/*
 * Mission where the player must ram a large planet, which spawns beyond the screen with ships and
 * a random shield. Begin calls BodyDestroyed to spawn the first target. A destruction monitor
 * calls BodyDestroyed again whenever the planet is lost another way, spawning a replacement.
 * Update adds asteroid moons to each new planet after a short timer. BodyCollisionEvent ends the
 * mission with success once the tracked player body touches the planet.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2 {
    public class Kamikaze1 : Mission {
        Body body;
        Body playerBody;
        /// <summary>
        /// Reset each time a planet is spawned, so moons are added once per new target and only
        /// while it is still active.
        /// </summary>
        Timer hackCreateAsteroidsTimer = new Timer(2f, 1);

        public Kamikaze1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_kamikaze1", requiredPlayerBodyType, missionIndicator, requiredMissions) { }

        public override void Begin() {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 7, Strung.Get("mission_kamikaze1_msg1_1"), true, null);
            api.AddStaticMessageToQueue(0, 1, Strung.Get("mission_kamikaze1_msg1_2"), false, null);
            // Called with -1 so the first planet spawns without the "destroyed" message that only
            // event 0 shows.
            BodyDestroyed(-1);
            // playerBody is stored so BodyCollisionEvent can recognise the player's body, and
            // MissionFail keeps it current.
            playerBody = world.Player.Control;
        }

        public override void Update(float elapsed) {
            if (hackCreateAsteroidsTimer.Update(elapsed) && body.isActive) {
                float surfaceRadius = body.radius;
                for (int i = 0; i < 6; i++) {
                    // surfaceRadius is passed by reference, so each of the six calls works from
                    // the value the previous one left.
                    world.God.Create.createAsteroidMoon(body as Planet, ref surfaceRadius);
                }
            }
        }

        /// <summary>
        /// Spawns a target planet 2500 beyond the screen from the player, clearing and quarantining
        /// a 2000 radius around it first.
        /// </summary>
        void BodyDestroyed(int eventID) {
            if (eventID == 0) {
                api.ClearAllMessages();
                api.AddStaticMessageToQueue(0, 0, Strung.Get("mission_kamikaze1_msg2_1"), false, null);
            }
            Vector2 startPos = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 2500f);
            world.DespawnAllAroundPoint(startPos, 2000f);
            api.AddQuarantine(QuarantineType.Nothing, startPos, 2000f);
            body = Planet.NewPlanet(world.planets, startPos, (float)Create.RandLargePlanetMass());
            body.velocity = Funk.RandVector(0f, 20f);

            Planet planet = body as Planet;

            hackCreateAsteroidsTimer.Reset();

            // The life values start maxed, and are then overridden to 0 strikers, 5 capitals and 1
            // heavy before being applied.
            Create.MaxedLife(ref Create.TempLifeValues);
            Create.TempLifeValues.strikers = 0;
            Create.TempLifeValues.capitals = 5;
            Create.TempLifeValues.heavys = 1;
            planet.life.SetLife(ref Create.TempLifeValues);

            planet.life.SetHatesAsteroidsForever();
            // The maximum shield is level times the per-level gain plus the base, and the starting
            // shield is random between 0 and that maximum.
            float shield = planet.life.xp.Level * GameStats.Shield_PerLevel + GameStats.Shield_Base;
            planet.shield.SetShield(Funk.RandFloat(0f, shield));
            planet.shield.SetMaxShield(shield);

            api.AddMissionObject(body);
            api.AddSimpleIndicator(body, Color.White, 0.6f);
            api.MonitorDestruction(0, BodyDestroyed, body);
        }

        public override void MissionFail(MissionFailReason reason) {
            switch (reason) {
                case MissionFailReason.PlayerDestroyed:
                    api.ClearAllMessages();
                    api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_kamikaze1_dead"), false, null);
                    break;
                // A new controlled body becomes the tracked player body, and the mission ends only
                // if that body is of the wrong type.
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null) {
                        playerBody = world.Player.Control;
                    }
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
            body = null;
            playerBody = null;
        }

        public override void BodyCollisionEvent(Body body1, Body body2) {
            // Either argument order counts. Monitors are cleared before the planet is removed so
            // the destruction monitor does not spawn a replacement.
            if ((body1 == playerBody && body2 == body) || (body1 == body && body2 == playerBody)) {
                api.ClearAllMonitors();
                world.RemoveObject(body);
                (body as Planet).Explode();
                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_kamikaze1_success"), 8f, null);
            }
        }
    }
}
