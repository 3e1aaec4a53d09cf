/*
 * Runs a 60-second survival challenge in which the player controls a planet with maxed life while
 * growing Xenos fleets attack. InitPlayerSystem builds the planet and InitPhysicsOptions overrides
 * ship, turret and life-creation factors. InitChallenge shows the description, clears offscreen
 * objects and schedules StartChallenge through a timed event. StartChallenge opens the countdown
 * popup, sets begun and spawns the first fleet. Each destroyed fleet makes FleetDestroyed spawn a
 * bigger one. The run ends through MissionOver when time runs out, when the planet loses evolved
 * life or falls below LifePlanetMass, or when the player dies. The score is the last kill count.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Solar2
{
    public class PlanetSurvivalChallenge : ChallengeMission
    {
        /// <summary>
        /// Length of the challenge in seconds. It sets both the countdown and the thresholds given
        /// to the base class.
        /// </summary>
        const int totalTime = 60; //seconds

        bool begun;
        float time;
        RightPopup popup;
        /// <summary>
        /// Kill count copied from the planet's life while it is still evolved. It is the score
        /// reported at the end.
        /// </summary>
        int latestKills;

        /// <summary>
        /// Composition of the next fleet. These values only grow, raised by FleetDestroyed after
        /// each wave.
        /// </summary>
        int strikerCount = 8;
        int capitalCount = 2;
        int heavyCount = 2;

        /// <summary>
        /// Integer division gives the base thresholds 20, 40 and 60 from totalTime / 3, 2 *
        /// totalTime / 3 and totalTime.
        /// </summary>
        public PlanetSurvivalChallenge(World world)
            : base(world, "c_planetSurvival", "s_planetSurvival", totalTime / 3, 2 * totalTime / 3, totalTime, false, false)
        {
        }

        public override void Update(float elapsed)
        {
            // Nothing runs before StartChallenge sets begun, or after the base marks the challenge
            // finished.
            if (begun && !challengeFinished)
            {
                time += elapsed;

                // Kills are copied only while life is evolved, so the score keeps the last value
                // seen before life was lost.
                if ((world.Player.Control as Planet).life.HasEvolvedLife)
                {
                    latestKills = (world.Player.Control as Planet).life.kills;
                }

                // Dropping below Create.LifePlanetMass or losing evolved life ends the challenge
                // immediately with the kills recorded so far.
                if (world.Player.Control.mass < Create.LifePlanetMass || !(world.Player.Control as Planet).life.HasEvolvedLife)
                {
                    MissionOver();
                    return;
                }

                if (time >= totalTime)
                {
                    MissionOver();
                    return;
                }


                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                // Shows the remaining time in floored milliseconds. With time at 12.3456, (60 -
                // 12.3456) * 1000 = 47654.4 is shown as 47654.
                FormatTimeAppendToStringBuilder((int)Math.Floor((double)((totalTime - time) * 1000)), ref popup.UnderBox.TextBuilder);
            }
        }

        protected override Body InitPlayerSystem()
        {
            Vector2 pos = RandomSpawnPoint(6000);
            
            Planet planet = Planet.NewPlanet(world.planets, pos, 90);

            // Starts from MaxedLife in the shared TempLifeValues, then raises turrets to 15 and
            // capitals and strikers to 10 before the planet's life is set from it.
            Create.MaxedLife(ref Create.TempLifeValues);

            Create.TempLifeValues.turrets = 15;
            Create.TempLifeValues.capitals = 10;
            Create.TempLifeValues.strikers = 10;

            planet.life.SetLife(ref Create.TempLifeValues);

            planet.shield.SetFullStrength();

            return planet;
        }

        protected override void InitPhysicsOptions()
        {
            Solar2.GameStats.Adjust_ExtraShips_Factor.SetOverride(true, 10);
            Solar2.GameStats.Adjust_ExtraTurrets_Factor.SetOverride(true, 10);
            Solar2.GameStats.Adjust_LifeCreationTime_Factor.SetOverride(true, 0.1f);
        }

        protected override void InitChallenge()
        {
            api.ClearAllMessages();
            api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8, null);

            world.DespawnAllOffscreen(400);

            api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

            api.AddTimedEvent(StartChallenge, 0, 4);

            world.Music.PlayTrack("music_constel", true);
        }

        protected void StartChallenge(int msgID)
        {
            popup = world.RightInterface.AddBasicPopup(-1, Power.Strung.Get("challenge_units_timeleft"), null, 0);
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            // Fills the popup with the full 60 seconds before the first Update runs, since time is
            // still 0 here.
            FormatTimeAppendToStringBuilder((int)Math.Floor((double)((totalTime - time) * 1000)), ref popup.UnderBox.TextBuilder);
            
            begun = true;
            SpawnFleetOnCounts();
        }

        private void SpawnFleetOnCounts()
        {
            // Picks angle 0 or pi at random, so each fleet arrives from one of two opposite sides
            // of the player.
            float side = Funk.Coin() ? 0 : MathHelper.Pi;

            Vector2 pos = world.Camera.BeyondScreen(api.SafePlayerPosition(), side, 400);

            // The first argument is the ship total divided by 4 with integer division. The first
            // wave gives 12 / 4 = 3, and the second gives 20 / 4 = 5.
            api.SpawnXenosFleet(
                (this.strikerCount + this.capitalCount + this.heavyCount) / 4,
                FleetDestroyed,
                strikerCount,
                capitalCount,
                heavyCount,
                pos, 
                300);
        }

        /// <summary>
        /// Called when the spawned fleet is destroyed. Each wave adds 5 strikers, 2 capitals and 1
        /// heavy, so the second wave has 13, 4 and 3.
        /// </summary>
        private void FleetDestroyed(int msgID)
        {
            strikerCount += 5;
            capitalCount += 2;
            heavyCount += 1;

            SpawnFleetOnCounts();
        }

        private void MissionOver()
        {            
            MissionDone(2, latestKills);
        }
               
        /// <summary>
        /// Base handling and control-change handling run first. A player death before the challenge
        /// is finished also ends it through MissionOver, with the kills so far.
        /// </summary>
        public override void MissionFail(MissionFailReason reason)
        {
            base.MissionFail(reason);

            MissionFailControlChanged(reason);

            if (reason == MissionFailReason.PlayerDestroyed && !challengeFinished)
            {
                MissionOver();
            }
        }
        

        /// <summary>
        /// Fades out and drops the popup, and zeroes the timer, start flag and kill count so Update
        /// stays idle until the next StartChallenge.
        /// </summary>
        protected override void ResetChallenge()
        {
            if (popup != null)
            {
                popup.BeginFadeOut();
                popup = null;
            }

            time = 0;
            begun = false;
            latestKills = 0;
        }
    }
}
