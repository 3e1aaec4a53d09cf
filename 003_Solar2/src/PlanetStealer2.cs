/*
 * A mission to have three stolen planets orbiting the player at once. Planets already stolen and
 * held when it begins are exempt, so only new thefts count, and an exemption drops when that
 * planet leaves orbit or stops being active. Each frame Update counts qualifying moons, writes the
 * count out of 3 into a right-side popup, and ends the mission with success at 3. Orbit events add
 * a green ring to each stolen planet the player captures, and Update removes rings whose planet is
 * no longer active.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class PlanetStealer2 : Mission
    {
        const int total = 3;

        /// <summary>
        /// Stolen planets already orbiting at Begin; they are not counted until released and
        /// captured again.
        /// </summary>
        readonly List<Body> exemptPlanets = new List<Body>(10);
        /// <summary>
        /// Ring shown on each stolen planet the player has captured, keyed by planet.
        /// </summary>
        readonly Dictionary<Body, BoundingArea> boundingAreas = new Dictionary<Body, BoundingArea>(7);
        /// <summary>
        /// Collects planets to remove, so the dictionary is not changed while it is being
        /// enumerated.
        /// </summary>
        readonly List<Body> tempList = new List<Body>(4);
        RightPopup popup;

        public PlanetStealer2(World world, BodyType requiredPlayerBodyType, int missionIndicator,
            string[] requiredMissions)
            : base(world, "m_planetStealer2", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        #region Mission

        public override void Update(float elapsed)
        {
            // The count covers only current moons, so a ringed planet that has left orbit stops
            // counting.
            if (world.Player.Control != null)
            {
                int count = 0;
                for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
                {
                    if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet
                        && !exemptPlanets.Contains(world.Player.Control.moonOrbits[i].moon))
                    {
                        // A non-exempt planet counts if it is stolen or has a ring.
                        if ((world.Player.Control.moonOrbits[i].moon as Planet).HasBeenStolen ||
                            boundingAreas.ContainsKey(world.Player.Control.moonOrbits[i].moon))
                        {
                            count++;
                        }
                    }
                }
                // The popup text is cleared and rewritten every frame.
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", count, total);
                if (count >= total)
                {
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 1, Power.Strung.Get("mission_planetstealer2_success"),
                        8f);
                }
            }
            // Iterates backward so that RemoveAt does not skip entries.
            for (int i = exemptPlanets.Count - 1; i >= 0; i--)
            {
                if (!exemptPlanets[i].isActive) exemptPlanets.RemoveAt(i);
            }

            // Make sure there is not a bounding area for planets that have been removed
            tempList.Clear();
            foreach (KeyValuePair<Body, BoundingArea> pair in boundingAreas)
            {
                if (!pair.Key.isActive) tempList.Add(pair.Key);
            }
            for (int i = 0; i < tempList.Count; i++)
            {
                boundingAreas[tempList[i]].Remove();
                boundingAreas.Remove(tempList[i]);
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 4, Power.Strung.Get("mission_planetstealer2_msg1_1"),
                true);
            api.AddStaticMessageToQueue(0, 2, Power.Strung.Get("mission_planetstealer2_msg1_2"),
                false);

            popup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_target, Power.Strung.Get("mission_planetstealer2_popup"), null, 0f);
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", 0, total);

            // Relies on the player controlling a body when the mission begins.
            for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
            {
                if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
                {
                    Planet planet = world.Player.Control.moonOrbits[i].moon as Planet;
                    if (planet.HasBeenStolen) exemptPlanets.Add(planet);
                }
            }
        }

        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.Abort:
                    api.EndMission(false);
                    break;

                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType()) api.EndMission(false);
                    break;

                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 6, Power.Strung.Get("mission_planetstealer2_fail_dead"),
                        8f);
                    break;

                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
            }
        }

        public override void Reset()
        {
            // The popup fades out rather than being removed at once.
            if (popup != null) popup.BeginFadeOut();
            popup = null;
            foreach (KeyValuePair<Body, BoundingArea> pair in boundingAreas)
            {
                pair.Value.Remove();
            }
            boundingAreas.Clear();
            exemptPlanets.Clear();
            tempList.Clear();
        }

        public override void OrbitInitiatedEvent(Body parent, Body moon)
        {
            // Adds a ring only for stolen planets captured by the player's current body, and only
            // once per planet.
            if (parent == world.Player.Control && moon.bodyType == BodyType.Planet)
            {
                if ((moon as Planet).HasBeenStolen && !boundingAreas.ContainsKey(moon))
                {
                    BoundingArea boundingArea = world.BoundingAreas.AddBoundingArea(moon, new Color(0, 255, 0), 50f);
                    boundingArea.LineWidth = 12f;
                    boundingArea.BetweenLines = 14;
                    boundingArea.VerticalScale = 0.35f;
                    boundingArea.SecondRingBuffer = 4f;
                    boundingAreas.Add(moon, boundingArea);
                }
            }
        }

        public override void OrbitTerminatedEvent(Body parent, Body moon)
        {
            // Releasing an exempt planet clears its exemption, so capturing it again counts toward
            // the total.
            if (exemptPlanets.Contains(moon))
                exemptPlanets.Remove(moon);
        }

        #endregion
    }
}
