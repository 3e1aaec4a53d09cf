/*
 * Runs a mission in which a small asteroid is spawned far off-screen and must be grown to planet
 * mass before it is destroyed. Begin creates and marks the asteroid, registers a destruction
 * monitor that routes to AsteroidDead, and opens a popup. While the asteroid lives, Update
 * rewrites the popup counter each frame. FriendLeveledUp ends the mission as a success when the
 * asteroid that leveled up is this one, and MissionFail ends it as a failure only for selected
 * reasons. Reset clears every registration made in Begin and nulls body and popup, so Update does
 * nothing until Begin runs again.
 */
using System;
using System.Collections.Generic;
using SpriteSheetRuntime;
using Power;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public class BestFriend : Mission
    {
        /// <summary>
        /// Set by Begin and nulled by Reset. Update and FriendLeveledUp compare against it by
        /// reference.
        /// </summary>
        public Body body;
        RightPopup popup;


        public BestFriend(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base( world, "m_bestFriend", requiredPlayerBodyType,  missionIndicator, requiredMissions)
        {
            
        }



        public void FriendLeveledUp(Asteroid asteroid)
        {
            // Reference comparison: only the asteroid spawned in Begin counts, not any other
            // asteroid that levels up.
            if (asteroid == body)
            {
                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_bestfriend_success"), 8f, null);
            }
        }
        public override void Update(float elapsed)
        {
            if (body != null && body.isActive)
            {
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                // Mass is floored, so 10.9 shows as 10 until it reaches 11. Update assumes popup
                // was created together with body in Begin.
                popup.UnderBox.TextBuilder.ConcatFormat<int, int>("{0}/{1}", (int)System.Math.Floor(body.mass), Create.MinPlanetMass);
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 8, Strung.Get("mission_bestfriend_message1"), true, null);
            api.AddStaticMessageToQueue(0, 1, Strung.Get("mission_bestfriend_message2"), false, null);
            // The start point is 3000 units past the screen at a random angle. The next two calls
            // clear a 2000-unit area around it and quarantine that area against solar systems.
            Vector2 start = this.world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 3000f);
            this.world.DespawnAllAroundPoint(start, 2000f);
            api.AddQuarantine(QuarantineType.NoSolarSystems, start, 2000f);
            this.body = Asteroid.NewAsteroid(this.world.asteroids, start, AsteroidType.Normal);
            this.body.mass = 10f;
            api.AddMissionObject(this.body);
            api.AddSimpleIndicator(this.body, Color.White, 0.6f);
            // Destruction of the asteroid, not an event raised by this class, fails the mission
            // through AsteroidDead.
            api.MonitorDestruction(0, new MissionAPI.MonitorEvent(this.AsteroidDead), this.body);
            popup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_target, Strung.Get("mission_bestfriend_popup"), null, 0);
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.ConcatFormat<int,int>("{0}/{1}", (int)this.body.mass, Create.MinPlanetMass);

        }
        private void AsteroidDead(int eventID)
        {
            api.EndMission(false);
            api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_bestfriend_fail2"), 8f, null);
        }
        public override void MissionFail(MissionFailReason reason)
        {
            // RespawnSystemElapsed is ignored. Abort and ManualRespawn fail outright. A control
            // change fails only when the player now controls a body of the wrong type. Any other
            // reason leaves the mission running.
            if (reason != MissionFailReason.RespawnSystemElapsed)
            {
                if (reason != MissionFailReason.Abort && reason != MissionFailReason.ManualRespawn)
                {
                    if (reason == MissionFailReason.PlayerControlChange)
                    {
                        if (this.world.Player.Control != null && !PlayerIsRequiredType())
                        {
                            api.EndMission(false);
                            return;
                        }
                    }
                    else if (reason == MissionFailReason.PlayerDestroyed)
                    {
                        api.EndMission(false, true);
                        api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_bestfriend_dead"), 8f, null);
                    }
                }
                else
                {
                    api.EndMission(false);
                }
            }
        }
        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            body = null;
            if (popup != null)
                popup.BeginFadeOut();
            popup = null;
        }
    }
}
