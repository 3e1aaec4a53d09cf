/*
 * Runs a mission in which the player must deliver planets into a black hole that spawns away from
 * them. Begin spawns the hole, tags the planets already orbiting the player, and opens a popup
 * counter. OrbitInitiatedEvent tags planets that the player captures later. BlackHoleSucked counts
 * tagged planets eaten by this hole and ends the mission in success at the total. The mission
 * fails if the hole is destroyed, if the player's own body is sucked in, or on the fail reasons in
 * MissionFail. Reset clears the monitors, mission objects, tags and popup so the mission can run
 * again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class StripperStar : Mission
    {
        /// <summary>
        /// Number of tagged planets the hole must swallow; it is also the denominator shown in the
        /// popup.
        /// </summary>
        private const int total = 6;

        private RightPopup popup;
        private Body body;
        /// <summary>
        /// Planets that count when swallowed. Each is removed once counted, so a planet can add to
        /// absorbCount only once.
        /// </summary>
        private List<Body> taggedPlanets = new List<Body>(20);

        private int absorbCount;

        public StripperStar(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_stripperStar", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_stripperstar_message1"), false, null);

            // Places the black hole beyond the screen edge at a random angle from the player, so
            // it starts out of view.
            Vector2 bhpos = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 5000);
            body = BlackHole.NewBlackHole(world.blackHoles, bhpos, Create.MinBlackHoleMass);        
            api.AddMissionObject(body);
            api.AddSimpleDistanceIndicator(body, Color.White, 0.7F, 5000);

            // If the hole is destroyed, BlackHoleDown fails the mission.
            api.MonitorDestruction(0, BlackHoleDown, body);

            // Planets already in orbit around the player at the start also count, not only ones
            // gained later.
            for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
            {
                if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
                {
                    Planet p = world.Player.Control.moonOrbits[i].moon as Planet;
                    taggedPlanets.Add(p);
                }
            }

            popup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_target, Strung.Get("mission_stripperstar_popup"), null);
            // Clears the popup text before writing, so the counter reads "0/6" rather than being
            // appended.
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", 0, total);
        }

        private void BlackHoleDown(int eventID)
        {
            api.EndMission(false);
            api.AddTimedMessageToQueue(0, 7, Strung.Get("mission_stripperstar_fail_hole"), 16);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.PlayerControlChange:
                    // A control change fails the mission only when the player controls a body and
                    // it is not the required type.
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                        api.EndMission(false);
                    break;

                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_stripperstar_fail"), 8);
                    break;

                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;

                default: break;
            }
        }

        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();

            body = null;
            taggedPlanets.Clear();
            if (popup != null)
                popup.BeginFadeOut();
            popup = null;
            absorbCount = 0;
        }

        public override void OrbitInitiatedEvent(Body parent, Body moon)
        {
            // Only planets that enter orbit around the player's body are tagged, and Contains
            // keeps the list free of duplicates.
            if(world.Player.isControl(parent) && moon.bodyType == BodyType.Planet)
                if(!taggedPlanets.Contains(moon))
                    taggedPlanets.Add(moon);
        }

        public override void BlackHoleSucked(BlackHole blackHole, GameObject sucked)
        {
            // The sucked object must be a tagged Body swallowed by this mission's hole; untagged
            // planets and other holes are ignored.
            if (blackHole == body && sucked.objectType == ObjectType.Body && taggedPlanets.Contains(sucked as Body))
            {
                taggedPlanets.Remove(sucked as Body);
                absorbCount +=1;
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", absorbCount, total);
                
                // For example, with total 6, the sixth tagged planet swallowed turns the popup to
                // "6/6" and ends the mission as a success.
                if (absorbCount >= total)
                {
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 4, Strung.Get("mission_stripperstar_success"), 8);
                }
            }
            else if (blackHole == body && sucked.objectType == ObjectType.Body && sucked == world.Player.Control)
            {
                // The player's controlled body was swallowed by the mission hole, which fails the
                // mission.
                api.EndMission(false, true);
                api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_stripperstar_fail_suck"), 8);
            }
        }
    }
}
