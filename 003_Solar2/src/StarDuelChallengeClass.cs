/*
 * Runs a timed duel between the player's two-star system and a rival body, scored in elapsed
 * milliseconds. InitPlayerSystem builds a MultiStar with two stars on opposite sides, ten planets,
 * eased star positions and shields. InitChallenge spawns the rival near the player and adds
 * planets and shields. Every star-type moon of the rival becomes a monitored mission object with
 * an indicator. Update counts time up into the popup. EnemyDefeated finishes the challenge at the
 * second star destruction if the player still controls a body. A control change to a black hole
 * ends it with a control-change message instead.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Solar2
{
    public class StarDuelChallenge : ChallengeMission
    {
        bool begun;
        float time;
        RightPopup popup;

        /// <summary>
        /// The rival body created in InitChallenge. It is registered as a mission object, but its
        /// own destruction is not monitored.
        /// </summary>
        Body body;
        int deadStars;
        /// <summary>
        /// Rival stars still being tracked. EnemyDefeated prunes those that are no longer active.
        /// </summary>
        List<Body> activeStars = new List<Body>(2);

        public StarDuelChallenge(World world)
            : base(world, "c_starDuel", "s_starDuel", 180, 120, 60, true, true)
        {
        }

        public override void Update(float elapsed)
        {
            if (begun && !challengeFinished)
            {
                time += elapsed;

                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                // Counts up in whole milliseconds truncated by the cast, so 65.4321 seconds is
                // shown as 65432.
                FormatTimeAppendToStringBuilder((int)(time * 1000), ref popup.UnderBox.TextBuilder);
            }
        }

        protected override Body InitPlayerSystem()
        {
            Vector2 pos = RandomSpawnPoint(5000);

            MultiStar ms = MultiStar.NewMultiStar(world.multiStars, pos);

            int count = 2;            
            // With count 2, delta is pi, so the stars sit at offsets 0 and pi, 60 units from the
            // centre on opposite sides.
            float delta = MathHelper.TwoPi / count;

            for (int sign = 0; sign < count; sign++)
            {
                float offset = sign * delta;
                float distance = 60;

                Vector2 place = Create.OrbitPosition(ms, distance, offset);

                Star star = Star.NewStar(world.stars, place, 1700);

                world.Orbits.InitiateOrbit(ms, star, -40, offset);
            }

            float systemRadius = 0;
            // The first arrangement produces systemRadius, which each createCustomPlanet call then
            // takes and updates by ref.
            world.Orbits.ArrangeOrbitTree(ms, out systemRadius);

            for (int i = 0; i < 10; i++)
            {
                // world.random.Next(0, 2) yields 0 or 1 for the last argument.
                world.God.Create.createCustomPlanet(ms, ref systemRadius, Create.RandMaxPlanetMass, Create.MaxedLife, world.random.Next(0, 2));
            }

            ms.FillTemp();

            // After FillTemp, EaseStarsInTemp runs ten times, and then the orbit tree is arranged
            // again, refreshing systemRadius.
            for (int i = 0; i < 10; i++)
            {
                ms.EaseStarsInTemp();
            }

            world.Orbits.ArrangeOrbitTree(ms, out systemRadius);

            world.God.Create.createRandomStarShields(ms, 1);
                        
            return ms;
        }

        protected override void InitPhysicsOptions()
        {
            Solar2.GameStats.Adjust_ExtraShips_Factor.SetOverride(true, 10);
            Solar2.GameStats.Adjust_ExtraTurrets_Factor.SetOverride(true, 6);
            Solar2.GameStats.Adjust_LifeCreationTime_Factor.SetOverride(true, 0.1f);
            Solar2.GameStats.Adjust_Grav_Factor.SetOverride(true, 0.05f);
        }

        protected override void InitChallenge()
        {
            api.ClearAllMessages();
            api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8, null);

            world.DespawnAllOffscreen(400);

            api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

            // Places the rival at a random offset from RandVector(3000) around the player's safe
            // position.
            Vector2 position = api.SafePlayerPosition() + Power.Funk.RandVector(3000);
        
            // Set before createCustomStar, which is given Create.CustomMass for this star.
            Create.CustomMassValue = 3800;

            float systemRadius;

            body = world.God.Create.createCustomStar(position, 2, Create.CustomMass, out systemRadius);

            for (int i = 0; i < 10; i++)
            {
                world.God.Create.createCustomPlanet(body, ref systemRadius, Create.RandMaxPlanetMass, Create.MaxedLife, world.random.Next(0, 2));
            }

            world.God.Create.createRandomStarShields(body, 1);

            world.Orbits.ArrangeOrbitTree(body, out systemRadius);

            // Only moons whose bodyType is Star are monitored, indicated and tracked. Planets
            // around the rival are ignored for completion.
            for (int i = 0; i < body.moonOrbits.Count; i++)
            {
                if (body.moonOrbits[i].moon.bodyType == BodyType.Star)
                {
                    api.MonitorDestruction(0, EnemyDefeated, body.moonOrbits[i].moon);

                    api.AddMissionObject(body.moonOrbits[i].moon);
                    api.AddSimpleIndicator(body.moonOrbits[i].moon, Color.White, 0.7f);

                    activeStars.Add(body.moonOrbits[i].moon);
                }
            }

            api.AddMissionObject(body);

            // Set at once, with no delay event, so the clock starts on the first Update after
            // setup.
            begun = true;

            popup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_timer, Power.Strung.Get("challenge_units_time"), null, 0);
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            FormatTimeAppendToStringBuilder(0, ref popup.UnderBox.TextBuilder);

            world.Music.PlayTrack("music_discoveries", true);
        }

        /// <summary>
        /// Every monitored star's destruction increments deadStars. The list pruning does not
        /// affect completion, which depends only on the counter. Reaching exactly 2 with a
        /// controlled body finishes with the elapsed milliseconds as the score.
        /// </summary>
        private void EnemyDefeated(int eventID)
        {
            deadStars++;
            for (int i = activeStars.Count - 1; i >= 0; i--)
            {
                if (!activeStars[i].isActive)
                {
                    activeStars.RemoveAt(i);
                }
            }

            if (deadStars == 2 && world.Player.Control != null)
            {
                MissionDone(2, (int)(time * 1000));
            }
        }

        /// <summary>
        /// Player destruction is handled by MissionFailPlayerDestroyed. A change to a black hole,
        /// while a mission is active and this one is unfinished, ends the challenge with the
        /// control-change text.
        /// </summary>
        public override void MissionFail(MissionFailReason reason)
        {            
            base.MissionFail(reason);

            MissionFailPlayerDestroyed(reason);

            if (reason == MissionFailReason.PlayerControlChange && !challengeFinished)
            {
                if (api.HasActiveMission && world.Player.Control != null && world.Player.isType(BodyType.BlackHole))
                {
                    MissionDone(3, Strung.Get("challenges_controlchange"));
                }
            }
        }

        /// <summary>
        /// Fades the popup and clears the timer, start flag, tracked stars and death count, so a
        /// new run needs two fresh destructions.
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

            activeStars.Clear();
            deadStars = 0;
        }
    }
}
