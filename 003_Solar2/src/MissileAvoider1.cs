/*
 * A mission that spawns one wave of missiles aimed at the player and succeeds once all of them are
 * destroyed. When the timer reports done, SpawnMissiles clears the area around two spawn points on
 * opposite sides beyond the screen. It then creates up to four missiles, alternating between the
 * two points, and registers each with the mission API for destruction monitoring. The monitor
 * callback counts the surviving missiles, updates the popup counter and ends the mission when none
 * remain.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class MissileAvoider1 : Mission
    {
        private const int missileAmount = 4;
        private List<Ship> missiles = new List<Ship>(missileAmount);
        /// <summary>
        /// Delays the wave by MessageTimeStandard (8 seconds) so the opening message can be read
        /// first.
        /// </summary>
        private Timer timer = new Timer(MessageTimeStandard, 1);
        private RightPopup popup;
        public MissileAvoider1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_missileAvoider1", requiredPlayerBodyType, missionIndicator, requiredMissions) { }

        public override void Update(float elapsed)
        {
            if (timer.Update(elapsed))
            {
                SpawnMissiles();
            }
        }
        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 8, Strung.Get("mission_missileavoider1_message1"));
        }
        private void SpawnMissiles()
        {
            Vector2 topPos = world.Camera.BeyondScreen(api.SafePlayerPosition(), 0.0f, 200.0f);
            Vector2 bottomPos = world.Camera.BeyondScreen(api.SafePlayerPosition(), MathHelper.Pi, 200.0f);
            // Despawns everything within 300 units of both spawn points so the missiles do not
            // appear inside other objects.
            world.DespawnAllAroundPoint(topPos, 300.0f);
            world.DespawnAllAroundPoint(bottomPos, 300.0f);
            missiles.Clear();
            for (int i = 0; i < missileAmount; i++)
            {
                // Stops early when the missile pool cannot supply another ship, so the wave may be
                // smaller than four.
                if (!world.God.Create.CanCreateShip<Missile>(world.missiles))
                    break;                
                Vector2 pos;
                // Even indices use the angle-0 point and heading 0, and odd indices use the
                // angle-Pi point and heading Pi, so four missiles split two and two.
                if (i % 2 == 0)
                    pos = topPos;
                else pos = bottomPos;
                pos.Y += Funk.RandFloat(-300.0f, 300.0f);
                pos.X += Funk.RandFloat(-100.0f, 100.0f);
                Missile missile = Missile.NewMissile(world.missiles, pos, i % 2 == 0 ? 0.0f : MathHelper.Pi, 2.0f,
                    world.Player.Control, world.Player.Control);
                missile.SetInfiniteFuel();
                missiles.Add(missile);
                // The monitor id is the missile's index in the list, which is why
                // MissileDestroyedMonitor can null out that slot directly.
                api.MonitorDestruction(missiles.IndexOf(missile), new MissionAPI.MonitorEvent(MissileDestroyedMonitor), missile);
                api.AddMissionObject(missile);
            }
            // With no missiles created the mission fails at once, before any popup exists.
            if (missiles.Count == 0)
            {
                api.EndMission(false);
                return;
            }
            popup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_target,
                Strung.Get("mission_missileavoider1_popup"));
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", missileAmount, missileAmount);
        }
        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
                case MissionFailReason.PlayerControlChange:
                    {
                        // if the ship is we control is a ship, and its not a mission ready body;
                        // eg a missile is controlled by the player, but missile not valid for mission, mission failure
                        if (world.Player.Control != null && !PlayerIsRequiredType())
                            api.EndMission(false);
                        break;
                    }
                // The failure message is queued after the mission ends, so it is shown after the
                // mission has finished.
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_missileavoider1_fail"), MessageTimeStandard);
                    break;
            }
        }
        /// <summary>
        /// Clears the monitors, mission objects, list and timer so a later attempt spawns a fresh
        /// wave after the full delay.
        /// </summary>
        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllMissionObjects();
            missiles.Clear();
            timer.Reset();
            if (popup != null)
                popup.BeginFadeOut();
            popup = null;
        }

        /// <summary>
        /// Nulls rather than removes the slot so the indices of the other monitored missiles stay
        /// valid. If 4 were spawned and one dies, the popup reads "3/4", and the mission succeeds
        /// when the count reaches 0.
        /// </summary>
        public void MissileDestroyedMonitor(int id)
        {
            missiles[id] = null;
            int active = TotalActiveMissiles();
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", active, missileAmount);
            if (active == 0)
            {
                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_missileavoider1_success"), MessageTimeStandard);
            }
        }
        private int TotalActiveMissiles()
        {
            int total = 0;
            for (int i = 0; i < missiles.Count; i++)
                if (missiles[i] != null)
                    total++;
            return total;
        }
    }
}
