/*
 * A survival mission in which stars are launched at the player until a 20-second countdown runs
 * out, which counts as success. After the start timer reports done, Update spawns a star beyond
 * the screen each time the spawn timer fires and the star pool is not empty. Each star is aimed at
 * the player. The countdown also drives the timer popup that Begin creates, so Begin must run
 * before the countdown starts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class StarDodger : Mission
    {
        private const float totalTime = 20.0f;
        private Timer startTimer = new Timer(MessageTimeStandard, 1);
        private Timer spawnTimer = new Timer(1);
        private bool begun;
        private float timeLeft = totalTime;
        private RightPopup popup;
        public StarDodger(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_starDodger", requiredPlayerBodyType, missionIndicator, requiredMissions) { }

        public override void Update(float elapsed)
        {
            if (!begun)
            {
                // The two checks are separate ifs, so the frame on which begun becomes true also
                // runs the spawning and countdown.
                if (startTimer.Update(elapsed))
                    begun = true;
            }
            if (begun)
            {
                if (spawnTimer.Update(elapsed) && !world.stars.objects.IsPoolEmpty())
                {
                    float angle = 0.0f;
                    // Above a speed of 100, the star spawns ahead of the player's direction of
                    // travel, within ±Pi/8 (22.5 degrees). Otherwise it spawns at a random angle.
                    if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100.0f)
                    {
                        angle = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-(float)(Math.PI / 8.0f), (float)(Math.PI / 8.0f));
                    }
                    else angle = Funk.RandAngle();
                    Vector2 pos = world.Camera.BeyondScreen(api.SafePlayerPosition(), angle, 100.0f);
                    Star star = Star.NewStar(world.stars, pos, Create.RandLargeStarMass());
                    Vector2 dir = api.SafePlayerPosition() - pos;
                    Funk.SafeNormalize(ref dir);
                    // The star heads toward the player at a random speed from 400 to 600, spread
                    // by 200.
                    star.velocity = Funk.RandSpread(dir, Funk.RandFloat(400.0f, 600.0f), 200.0f);
                }
                timeLeft -= elapsed;
                // Rounds for display and clamps at zero. At -0.6 the rounded value would be -1, so
                // the popup shows 0.
                int timeLeftRound = (int)Math.Round(timeLeft);
                if (timeLeftRound < 0)
                    timeLeftRound = 0;
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat("{0}", timeLeftRound);
                // Success needs the exact time to drop below zero. At 0.3 the popup already reads
                // 0, but the mission keeps running.
                if (timeLeft < 0.0f)
                {
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_stardodger_success"), MessageTimeStandard);
                }
            }
        }
        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 8, Strung.Get("mission_stardodger_message1"));
            popup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_timer, Strung.Get("missions_timeremaining"));
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            // Shows 20 at the start, since timeLeft still holds totalTime.
            popup.UnderBox.TextBuilder.ConcatFormat("{0}", (int)timeLeft);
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
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_stardodger_fail"), MessageTimeStandard);
                    break;
            }
        }
        /// <summary>
        /// Restores the full 20 seconds and clears begun, so a retry waits through the start delay
        /// again.
        /// </summary>
        public override void Reset()
        {
            startTimer.Reset();
            spawnTimer.Reset();
            if (popup != null)
            {
                popup.BeginFadeOut();
                popup = null;
            }
            begun = false;
            timeLeft = totalTime;
        }
    }
}
