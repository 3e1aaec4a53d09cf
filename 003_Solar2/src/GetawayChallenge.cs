/*
 * Runs a timed getaway race where the player, as a star, must stay inside a corridor edged by two
 * streams of small stars that are spawned off-screen and sweep past. The constructor builds a
 * fixed script of events and waits that ease the corridor's width and vertical offset and launch
 * obstacle stars and asteroid waves; InitChallenge calls StartRace, which starts that script, and
 * its last event calls EndRace to score the mass lost. Each Update spawns and culls edge stars,
 * fails the mission if the player stays outside the corridor too long, advances the eased values
 * and the script, and refreshes the damage popup. ResetChallenge undoes the physics flag, the
 * script and the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Power;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Solar2
{
    public class GetawayChallenge : ChallengeMission
    {
        /// <summary>
        /// Seconds the player may spend continuously on one side of every edge star before the
        /// mission fails; the timer is reset on any frame the player is between them.
        /// </summary>
        const float aboveOrBelowAmount = 2f;
        /// <summary>
        /// Added to the player's current X velocity, so edge stars always move 1600 units per
        /// second in +X relative to the player whatever the player's own speed.
        /// </summary>
        const float trackStarSpeed = 1600f;
        /// <summary>
        /// Mass of the player's star at the start; the damage shown and scored is this minus the
        /// current mass, so a mass of 2650 reads as 150.
        /// </summary>
        const int startMass = 2800;

        // Methods

        public GetawayChallenge(World world)
            : base(world, "c_getawayAgain", "s_getawayAgain", 1500, 500, 150, true, false)
        {
            // The script is built once here as an ordered chain of Event and Wait calls and only
            // runs after raceScript.Start in StartRace; EndBuild closes the chain.
            raceScript = new Script(true);

            // Opens with the corridor centred on the start height and 3000 wide, then narrows it
            // toward 800 over the 4 second transition.
            raceScript.Event(delegate()
            {
                trackWidth.TransitionTime = 4f;
                trackWidth.AbsoluteValue = 3000f;
                trackWidth.Value = 800f;
                trackY.AbsoluteValue = 0f;
            });

            // Most waits equal the preceding transition time, so the next change begins as the
            // previous easing finishes.
            raceScript.Wait(4f);

            raceScript.Event(delegate()
            {
                trackY.TransitionTime = 8f;
                trackY.Value = 1000f;
            });

            raceScript.Wait(8f);

            raceScript.Event(delegate()
            {
                trackY.TransitionTime = 12f;
                trackY.Value = -1000f;
            });

            raceScript.Wait(12f);

            raceScript.Event(delegate()
            {
                trackY.TransitionTime = 8f;
                trackY.Value = -500f;
                trackWidth.TransitionTime = 8f;
                trackWidth.Value = 400f;
            });

            raceScript.Wait(8f);

            raceScript.Event(delegate()
            {
                trackY.TransitionTime = 2f;
                trackY.Value = -300f;
                trackWidth.TransitionTime = 2f;
                trackWidth.Value = 800f;
            });

            raceScript.Wait(4f);

            // Red obstacle stars appear within the middle half of the corridor (relative -0.5 to
            // 0.5, a quarter of the width either side of centre), moving 500 faster than the
            // player.
            raceScript.Event(delegate()
            {
                SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 500f, Create.RandRedStarMass());
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 600f, Create.RandRedStarMass());
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 600f, Create.RandRedStarMass());
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 700f, Create.RandRedStarMass());
            });

            raceScript.Wait(4f);

            // The three asteroid waves alternate between the two halves of the corridor (0 to 0.7,
            // then -0.7 to 0, then 0 to 0.7), leaving the other half open each time.
            raceScript.Event(delegate()
            {
                for (int i = 0; i < 20; i++)
                    SpawnObstacleAsteroid(Funk.RandFloat(0f, 0.7f), 800f);
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                for (int i = 0; i < 20; i++)
                    SpawnObstacleAsteroid(Funk.RandFloat(-0.7f, 0f), 800f);
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                for (int i = 0; i < 20; i++)
                    SpawnObstacleAsteroid(Funk.RandFloat(0f, 0.7f), 800f);
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                trackY.TransitionTime = 4f;
                trackY.Value = 0f;
                trackWidth.TransitionTime = 4f;
                trackWidth.Value = 400f;
            });

            raceScript.Wait(4f);

            raceScript.Event(delegate()
            {
                for (int i = 0; i < 20; i++)
                    SpawnObstacleAsteroid(Funk.RandFloat(-0.4f, 0.4f), 600f);
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                // Coin picks a side for each asteroid, so the 40 fill both outer bands and leave
                // the band from -0.4 to 0.4 clear.
                for (int i = 0; i < 40; i++)
                    SpawnObstacleAsteroid(Funk.Coin() ? Funk.RandFloat(-0.8f, -0.4f) : Funk.RandFloat(0.4f, 0.8f), 600f);

                trackY.TransitionTime = 4f;
                trackY.Value = 500f;
                trackWidth.TransitionTime = 1f;
                trackWidth.Value = 1000f;
            });

            raceScript.Wait(6f);

            raceScript.Event(delegate()
            {
                SpawnObstacleStar(0f, 800f, Create.RandRedStarMass());
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                // Stars at -0.4 and 0.4 leave the gap at the centre, right after a star was sent
                // down the centre.
                SpawnObstacleStar(-0.4f, 800f, Create.RandRedStarMass());
                SpawnObstacleStar(0.4f, 800f, Create.RandRedStarMass());
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                SpawnObstacleStar(0f, 800f, Create.RandRedStarMass());

                for (int i = 0; i < 40; i++)
                    SpawnObstacleAsteroid(Funk.Coin() ? Funk.RandFloat(-0.8f, -0.3f) : Funk.RandFloat(0.3f, 0.8f), 800f);
            });

            raceScript.Wait(6f);

            raceScript.Event(delegate()
            {
                trackWidth.TransitionTime = 2f;
                trackWidth.Value = 600f;
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                trackY.TransitionTime = 2f;
                trackY.Value = 500f;
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                trackY.TransitionTime = 6f;
                trackY.Value = -500f;
            });

            raceScript.Wait(6f);

            raceScript.Event(delegate()
            {
                trackY.TransitionTime = 6f;
                trackY.Value = 500f;
            });

            raceScript.Wait(6f);

            raceScript.Event(delegate()
            {
                trackY.TransitionTime = 6f;
                trackY.Value = -500f;
            });

            raceScript.Wait(6f);

            raceScript.Event(delegate()
            {
                trackWidth.TransitionTime = 6f;
                trackWidth.Value = 400f;
            });

            raceScript.Wait(6f);

            // Width pulses between 1000 and 400 once a second for three steps before settling at
            // 800.
            raceScript.Event(delegate()
            {
                trackWidth.TransitionTime = 1f;
                trackWidth.Value = 1000f;
            });

            raceScript.Wait(1f);

            raceScript.Event(delegate()
            {
                trackWidth.TransitionTime = 1f;
                trackWidth.Value = 400f;
            });

            raceScript.Wait(1f);

            raceScript.Event(delegate()
            {
                trackWidth.TransitionTime = 1f;
                trackWidth.Value = 1000f;
            });

            raceScript.Wait(1f);

            raceScript.Event(delegate()
            {
                trackWidth.TransitionTime = 1f;
                trackWidth.Value = 800f;
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700f, Create.RandRedStarMass());
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700f, Create.RandRedStarMass());
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700f, Create.RandRedStarMass());
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700f, Create.RandRedStarMass());
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700f, Create.RandRedStarMass());
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700f, Create.RandRedStarMass());
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                // The last obstacle pair sits at both ends of the obstacle range, leaving the
                // middle free.
                SpawnObstacleStar(0.8f, 700f, Create.RandRedStarMass());
                SpawnObstacleStar(-0.8f, 700f, Create.RandRedStarMass());
            });

            raceScript.Wait(2f);

            raceScript.Event(delegate()
            {
                // Opens the corridor back out to 3000 before the race ends.
                trackWidth.TransitionTime = 6f;
                trackWidth.Value = 3000f;
            });

            raceScript.Wait(6f);

            // The final event ends the race and reports the score.
            raceScript.Event(new ScriptEvent(EndRace));

            raceScript.EndBuild();
        }

        public override void Update(float elapsed)
        {
            // Nothing runs without a controlled player body or once the challenge has finished.
            if (world.Player.Control == null || challengeFinished)
                return;

            // Until StartRace resets it to 0.25 seconds the interval is float.MaxValue, so no edge
            // stars spawn; afterwards one star goes to each edge (relative 1 and -1) every
            // interval, each drifting 20 units per second away from the centre in Y.
            if (starTrackTimer.Update(elapsed))
            {
                Star starTop = Star.NewStar(world.stars, SpawnPosition(1f), Create.RandSmallStarMass());
                Star starBottom = Star.NewStar(world.stars, SpawnPosition(-1f), Create.RandSmallStarMass());
                starTop.velocity = new Vector2(trackStarSpeed + world.Player.Control.velocity.X, 20f);
                starBottom.velocity = new Vector2(trackStarSpeed + world.Player.Control.velocity.X, -20f);
                trackStars.Add(starTop);
                trackStars.Add(starBottom);
            }

            // Iterates backwards so RemoveAt does not skip entries; inactive stars are only
            // dropped from the list, while those more than 200 past the camera's right edge are
            // also removed from the world.
            for (int i = trackStars.Count - 1; i >= 0; i--)
            {
                if (!trackStars[i].isActive)
                {
                    trackStars.RemoveAt(i);
                }
                else if (trackStars[i].position.X > world.Camera.CameraRight() + 200f)
                {
                    world.RemoveObject(trackStars[i]);
                    trackStars.RemoveAt(i);
                }
            }

            // The side check waits until at least six edge stars (three pairs) are tracked. A star
            // with smaller Y than the player clears the first flag and one with larger Y clears
            // the second; a star at exactly the player's Y clears neither. A surviving flag means
            // every tracked star is on one side, so the player has left the corridor.
            if (trackStars.Count >= 6)
            {
                bool mightAllBeAbove = true;
                bool mightAllBeBelow = true;

                for (int i = trackStars.Count - 1; i >= 0; i--)
                {
                    if (trackStars[i].position.Y < world.Player.Control.position.Y) // Remember, positive Y is down!
                        mightAllBeAbove = false;
                    else if (trackStars[i].position.Y > world.Player.Control.position.Y)
                        mightAllBeBelow = false;
                }

                if (mightAllBeAbove || mightAllBeBelow)
                {
                    aboveOrBelowTimer += elapsed;

                    if (aboveOrBelowTimer >= aboveOrBelowAmount)
                    {
                        // Reached after 2 continuous seconds outside, e.g. 120 frames of 1/60
                        // second.
                        api.EndMission(false, true);
                        api.AddTimedMessageToQueue(0, -1, Strung.Get("mission_stripperstar_fail_hole"), 8f, null);
                    }
                }
                else
                {
                    // Any frame spent inside restarts the count.
                    aboveOrBelowTimer = 0f;
                }
            }

            trackWidth.Update(elapsed);
            trackY.Update(elapsed);

            raceScript.Update(elapsed);

            if (hitsPopup != null)
            {
                // The popup text is cleared and refilled in place each frame with the rounded mass
                // lost.
                hitsPopup.UnderBox.TextBuilder.Remove(0, hitsPopup.UnderBox.TextBuilder.Length);
                hitsPopup.UnderBox.TextBuilder.Append((int)Math.Round(startMass - world.Player.Control.mass));
            }
        }

        protected override Body InitPlayerSystem()
        {
            Vector2 playerPos = RandomSpawnPoint(8000f);
            // The player is a star of exactly startMass, so damage starts at zero.
            Star control = Star.NewStar(world.stars, playerPos, startMass);
            return control;
        }

        protected override void InitPhysicsOptions()
        {
            // Because having the edges of the track hurt is kind of silly:
            GameStats.Adjust_CollisionDamage_Factor.SetOverride(true, 0.5f);
            // Raises player speed by a factor of 1.2 for this challenge.
            GameStats.Adjust_PlayerSpeed_Factor.SetOverride(true, 1.2f);
        }

        protected override void InitChallenge()
        {
            api.ClearAllMessages();
            api.AddTimedMessageToQueue(0, -1, Solar2.MissionData.GetDescription(Identifier), 8f, null);

            // The edge-star timer is parked until StartRace, and the track origin is zeroed.
            starTrackTimer.Reset(float.MaxValue);
            trackStartPosition = Vector2.Zero;
            world.DespawnAllOffscreen(400f);
            api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

            // Cleared again in ResetChallenge.
            world.ForceRun60Physics = true;

            // The event ID is not read by StartRace; 0 is passed.
            StartRace(0);

            world.Music.PlayTrack("music_constel", true);
        }

        private void StartRace(int eventID)
        {
            // The corridor is laid out relative to this origin's Y, the player's safe position
            // plus one second of current velocity.
            trackStartPosition = api.SafePlayerPosition() + world.Player.Control.velocity;
            starTrackTimer.Reset(0.25f);

            raceScript.Start();

            // The damage popup opens reading 0 and is updated each frame by Update.
            hitsPopup = world.RightInterface.AddBasicPopup(-1, Strung.Get("challenge_units_damage") + ":", null, 0f);
            hitsPopup.UnderBox.TextBuilder.Remove(0, hitsPopup.UnderBox.TextBuilder.Length);
            hitsPopup.UnderBox.TextBuilder.Append(0);
        }

        private void EndRace()
        {
            // The score passed on is the mass lost, rounded to an int.
            MissionDone(0f, (int)Math.Round(startMass - world.Player.Control.mass));
        }

        private Vector2 SpawnPosition(float relativeToTrack)
        {
            // X comes from a point 200 beyond the screen edge in direction Pi from the player; Y
            // is origin plus offset plus half the width times relativeToTrack. For example, with
            // trackY 1000, width 800 and relativeToTrack -1, Y is origin.Y + 1000 - 400 = origin.Y
            // + 600.
            float randX = world.Camera.BeyondScreen(api.SafePlayerPosition(), MathHelper.Pi, 200f).X;
            Vector2 pos = new Vector2(randX,
                trackStartPosition.Y + trackY.Value + trackWidth.Value * 0.5f * relativeToTrack);

            return pos;
        }

        private void SpawnObstacleStar(float relativeToTrack, float speed, float mass)
        {
            // Obstacle stars move at speed relative to the player's X velocity with no vertical
            // drift.
            Star newStar = Star.NewStar(world.stars, SpawnPosition(relativeToTrack), mass);
            newStar.velocity = new Vector2(speed + world.Player.Control.velocity.X, 0f);
        }

        private void SpawnObstacleAsteroid(float relativeToTrack, float speed)
        {
            // A random X shift of up to 500 back spreads each wave of asteroids into a cloud
            // rather than a single column.
            Asteroid ast = Asteroid.NewAsteroid(world.asteroids, SpawnPosition(relativeToTrack) + new Vector2(Funk.RandFloat(-500f, 0f), 0f), AsteroidType.Normal);
            ast.velocity = new Vector2(speed + world.Player.Control.velocity.X, 0f);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            // The base handler runs before the control-changed and player-destroyed handlers, each
            // given the same reason.
            base.MissionFail(reason);

            MissionFailControlChanged(reason);
            MissionFailPlayerDestroyed(reason);
        }

        protected override void ResetChallenge()
        {
            world.ForceRun60Physics = false;
            // Only the list is cleared; edge stars already in the world are left there.
            trackStars.Clear();

            if (raceScript.IsRunning)
                raceScript.Abort();

            if (hitsPopup != null)
            {
                // Nulling the popup stops Update from writing to it while it fades.
                hitsPopup.BeginFadeOut();
                hitsPopup = null;
            }
        }

        // Variables

        private Script raceScript;
        private Vector2 trackStartPosition;

        /// <summary>
        /// Edge stars currently spawned by this challenge, both sides mixed; obstacle stars and
        /// asteroids are not tracked.
        /// </summary>
        private List<Body> trackStars = new List<Body>(40);

        private Timer starTrackTimer = new Timer(float.MaxValue);

        private float aboveOrBelowTimer;

        private RightPopup hitsPopup;

        /// <summary>
        /// Both ease with quadEaseInOut; trackWidth is the full distance between the edges and
        /// trackY the centre's offset from trackStartPosition.Y, each retargeted by the script.
        /// </summary>
        private EasedFloat trackWidth = new EasedFloat(2f, Ease.quadEaseInOut);
        private EasedFloat trackY = new EasedFloat(2f, Ease.quadEaseInOut);
    }
}
