/*
 * Runs a mission against a star with three planets created with Create.MediumLife, where the goal
 * is to destroy every planet. Begin creates the star and planets and registers each planet with a
 * destruction monitor whose event id is its index in planets, and PlanetDestroyed uses that id to
 * null out the matching slot. The mission succeeds once every slot is null, and Update ends it
 * with the save message if the player moves away before any planet has been destroyed. Reset must
 * clear planets because Begin only appends to it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2 {
    public class DuelPlanet2 : Mission {

        List<Body> planets;
        Body body;
        bool wasPlanetDestroyed;

        public DuelPlanet2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_duelPlanet2", requiredPlayerBodyType, missionIndicator, requiredMissions) {
                planets = new List<Body>(7);
        }

        public override void Update(float elapsed) {
            // Leaving before the first planet falls ends the mission with true and the save
            // message; once any planet is destroyed this check stops, and only total destruction
            // or failure can end the mission. body is assigned in Begin, which has to run before
            // this.
            if (!wasPlanetDestroyed && body.isActive && !world.Camera.OnScreen(body.position, 5500)) {
                //Save. End. Mission
                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_duelplanet2_save"), 8);
            }
        }

        public override void Begin() {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_duelplanet2_message1"));

            Vector2 spawnPos = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 3000);
            world.DespawnAllAroundPoint(spawnPos, 2000);
            api.AddQuarantine(QuarantineType.Nothing, spawnPos, 2000);

            float minDist;
            // minDist comes back from the star and is passed by ref into each planet call, so each
            // planet is placed using the value the previous call left.
            body = world.God.Create.createCustomStar(spawnPos, 1, Create.RandLargeStarMass, out minDist);
            for (int i = 0; i < 3; i++) {
                Body p = world.God.Create.createCustomPlanet(body, ref minDist, Create.RandLargePlanetMass, Create.MediumLife, world.random.Next(0, 2));
                // Index i is the planet's slot in planets and is also its event id, so
                // PlanetDestroyed can look the planet up.
                planets.Add(p);

                //monitor the planet's destruction
                api.MonitorDestruction(i, this.PlanetDestroyed, p);

                //show an indicator for the planet
                api.AddSimpleIndicator(p, Color.White, 0.6f);
                api.AddMissionObject(p);
            }

            world.God.Create.createRandomStarShields(body, 0);
            api.AddMissionObject(body);
        }

        void PlanetDestroyed(int eventID) {
            if (!wasPlanetDestroyed) {
                api.ClearAllMessages();
                //If this is our first time destroying a planet, spout some wisdom.
                api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_duelplanet2_msgdestroy"), 8);
            }

            //and play the sound
            world.AudioXACT.PlayBasicCue("mission_kittyplanetdestroyed", planets[eventID].emitter, world.Camera);
            
            //and remove the planet that was destroyed
            planets[eventID] = null;
            // The slot is nulled rather than removed so later event ids still index the right
            // planets; setting the flag after the message check limits the destroy message to the
            // first loss and also turns off the save exit in Update.
            wasPlanetDestroyed = true;

            //and check whether all planets are gone
            bool noneRemaining = true;
            // Example: with slots [null, p1, null] the loop stops at p1 and the mission goes on;
            // only three null slots reach the success branch.
            for (int i = 0; i < planets.Count; i++) {
                if (planets[i] != null) {
                    noneRemaining = false;
                    break;
                }
            }
            //and if there aren't any remaining
            if (noneRemaining) {
                //and if that was in the default god mode
                if (api.WasDefaultGodMode()) {
                    //and set to win objective
                    world.WorldObjectives.TryTripObjective("o_kitties");
                }
                //end the mission
                api.EndMission(true);
                //And report back to the player.
                api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_duelplanet2_success"), 16);
            }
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
                    //End the mission.
                    api.EndMission(false, true);
                    //And tell the player.
                    api.AddTimedMessageToQueue(0, 4, Strung.Get("mission_duelplanet2_fail"), 8);
           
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
            wasPlanetDestroyed = false;
            planets.Clear();
        }
        
    }
}
