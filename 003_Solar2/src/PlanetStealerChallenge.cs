/*
 * Scores how many stolen planets the player, who starts as a two-star system, gathers into orbit.
 * OrbitInitiatedEvent records each planet with HasBeenStolen that starts orbiting the controlled
 * body, marks it with a green ring and keys it in boundingAreas. Update shows the count and ends
 * the mission at 10. The mission also ends with the current count when a recorded planet leaves
 * the player's orbit, when the player is destroyed, or when control passes to a body that is not a
 * star or multistar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    public class PlanetStealerChallenge : ChallengeMission
    {
        private RightPopup popup;
        /// <summary>
        /// Keyed by planet body, so a planet reported again is counted only once; Count is the
        /// score.
        /// </summary>
        private System.Collections.Generic.Dictionary<Body, BoundingArea> boundingAreas = new System.Collections.Generic.Dictionary<Body, BoundingArea>(7);

        public PlanetStealerChallenge(World world)
            : base(world, "c_planetStealer", "s_planetStealer", 2, 4, 6, false, false)
        {

        }

        public override void Update(float elapsed)
        {
            if (world.Player.Control != null && !challengeFinished)
            {
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat("{0}", boundingAreas.Count);

                // Reaching 10 ends the mission at once, and MissionOver then trips the objective.
                if (boundingAreas.Count >= 10)
                {
                    MissionOver();
                }
            }
        }

        protected override Body InitPlayerSystem()
        {
            Vector2 position = RandomSpawnPoint(6000f);

            // Two stars of mass 1600 sit at angles 0 and π (TwoPi / 2 apart), each at orbit
            // distance 50 about the multistar, with -40 passed to InitiateOrbit. The multistar is
            // returned as the player's body.
            int starCount = 2;
            MultiStar multiStar = MultiStar.NewMultiStar(world.multiStars, position);

            float planetTheta = MathHelper.TwoPi / starCount;
            for (int f = 0; f < starCount; f++)
            {
                float angle = f * planetTheta;
                float orbitDistance = 50f;

                Vector2 orbitPosition = Create.OrbitPosition(multiStar, orbitDistance, angle);
                Star star = Star.NewStar(world.stars, orbitPosition, 1600f);
                world.Orbits.InitiateOrbit(multiStar, star, -40f, angle);
            }

            return multiStar;
        }
        /// <summary>
        /// Collisions deal no damage (factor 0), and gravity is scaled to 0.8 for this challenge.
        /// </summary>
        protected override void InitPhysicsOptions()
        {
            GameStats.Adjust_CollisionDamage_Factor.SetOverride(true, 0f);
            GameStats.Adjust_Grav_Factor.SetOverride(true, 0.8f);
        }

        protected override void InitChallenge()
        {
            api.ClearAllMessages();
            api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 16f, null);

            popup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_target, Strung.Get("challenge_units_stolen"), null, 0f);
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.Append(0);

            world.God.Seeds.AddSeed(new SeedSystem(world.God.Create.createSolarSystemOnLifeStageLarge), world.Camera.CameraCenter(), 3000, 6000, 1500f);

            world.Music.PlayTrack("music_solar2v3", true);
        }

        /// <summary>
        /// Also reached from the fail and orbit-loss paths with fewer than 10 planets, so the
        /// objective is tripped only on the 10 check here. The count is the result in every case.
        /// </summary>
        private void MissionOver()
        {
            if (boundingAreas.Count >= 10)
            {
                world.WorldObjectives.TryTripObjective("o_masterThief");
            }

            MissionDone(2f, boundingAreas.Count);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            base.MissionFail(reason);

            // Control moving to another star or multistar keeps the challenge going. Moving to any
            // other body type, or losing the body, ends it with the planets gathered so far.
            if (!challengeFinished)
            {
                if (reason == MissionFailReason.PlayerControlChange && world.Player.Control != null && world.Player.Control.bodyType != BodyType.Star && world.Player.Control.bodyType != BodyType.MultiStar)
                {
                    MissionOver();
                }
                else if (reason == MissionFailReason.PlayerDestroyed)
                {
                    MissionOver();
                }
            }
        }

        protected override void ResetChallenge()
        {
            if (popup != null)
            {
                popup.BeginFadeOut();
            }
            popup = null;

            foreach (KeyValuePair<Body, BoundingArea> pair in boundingAreas)
            {
                pair.Value.Remove();
            }
            boundingAreas.Clear();
        }

        /// <summary>
        /// A ring is added only for a planet that orbits the player's current body, has
        /// HasBeenStolen set and is not already in the dictionary.
        /// </summary>
        public override void OrbitInitiatedEvent(Body parent, Body moon)
        {
            if (!challengeFinished && parent == world.Player.Control && moon.bodyType == BodyType.Planet)
            {
                Planet planet = moon as Planet;
                if (planet.HasBeenStolen && !boundingAreas.ContainsKey(moon))
                {
                    BoundingArea boundingArea = world.BoundingAreas.AddBoundingArea(moon, new Color(0, 255, 0, 255), 50f);
                    boundingArea.LineWidth = 12f;
                    boundingArea.BetweenLines = 14f;
                    boundingArea.VerticalScale = 0.35f;
                    boundingArea.SecondRingBuffer = 4f;

                    boundingAreas.Add(moon, boundingArea);
                }
            }
        }
        /// <summary>
        /// Losing any recorded planet ends the mission. The planet is still in the dictionary at
        /// that point, so it counts toward the result: with 4 recorded and one escaping, the result
        /// is 4.
        /// </summary>
        public override void OrbitTerminatedEvent(Body parent, Body moon)
        {
            if (!challengeFinished && parent == world.Player.Control && boundingAreas.ContainsKey(moon))
            {
                MissionOver();
            }
        }
    }
}
