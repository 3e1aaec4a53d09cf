/*
 * Runs a timed chase mission in which the player must stay between two streams of small stars
 * moving along X, while a prebuilt script reshapes that track and adds obstacle stars and
 * asteroids to it. Begin queues an input message with StartRace as its callback. StartRace fixes
 * the track origin, starts the track-star timer and starts the script. After that, Update spawns
 * and culls track stars, checks whether the player has left the track, and advances the two eased
 * values and the script. SpawnPosition places both the track edges and the obstacles, using the
 * shared trackStartPosition, trackY and trackWidth.
 */
using System.Collections.Generic;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Solar2
{
    public class Getaway : Mission
    {
        /// <summary>
        /// Live track stars. Update culls them from this list and tests the player's Y against
        /// them; the capacity of 40 is only an initial size.
        /// </summary>
        List<Body> trackStars = new List<Body>(40);
        Vector2 trackStartPosition = Vector2.Zero;
        /// <summary>
        /// Constructed with, and reset in Begin to, the largest float duration. Only StartRace
        /// gives it 0.25 seconds, and each time Update reports that it fired, one top and one
        /// bottom track star are spawned.
        /// </summary>
        Timer starTrackTimer = new Timer(float.MaxValue);
        /// <summary>
        /// Distance between the two track edges; SpawnPosition puts half of it on each side of the
        /// centre line. Both eased values start with a 2-second quadratic in-out transition, which
        /// script events override for each change.
        /// </summary>
        EasedFloat trackWidth = new EasedFloat(2.0f, Ease.quadEaseInOut);
        /// <summary>
        /// Offset of the track centre line from trackStartPosition.Y.
        /// </summary>
        EasedFloat trackY = new EasedFloat(2.0f, Ease.quadEaseInOut);
        /// <summary>
        /// Seconds spent outside the band of all track stars; reaching aboveOrBelowAmount ends the
        /// mission.
        /// </summary>
        float aboveOrBelowTimer = 0.0f;
        const float aboveOrBelowAmount = 2.0f;
        /// <summary>
        /// Added on top of the player's own X velocity, so track stars move at this speed relative
        /// to the player.
        /// </summary>
        const float trackStarSpeed = 1600.0f;
        /// <summary>
        /// Timeline of Event callbacks separated by Wait delays; the waits add up to 127 seconds
        /// before EndRace.
        /// </summary>
        Script raceScript;

        public Getaway(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_getaway", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
            // Built once here, but only started by StartRace and advanced by Update.
            raceScript = new Script(true);
            // Sets the width to 3000 through AbsoluteValue and gives it 800 as its Value over 4
            // seconds, and puts the centre at offset 0. The Wait of 4 that follows matches that
            // narrowing.
            raceScript.Event(delegate
            {
                trackWidth.TransitionTime = 4.0f;
                trackWidth.AbsoluteValue = 3000.0f;
                trackWidth.Value = 800.0f;
                trackY.AbsoluteValue = 0.0f;
            });
            raceScript.Wait(4.0f);
            raceScript.Event(delegate
            {
                // Each TransitionTime here matches the Wait after it, so the centre line sweeps to
                // 1000, then to -1000, then to -500, and each target is set only when the previous
                // sweep's time is up.
                trackY.TransitionTime = 8.0f;
                trackY.Value = 1000.0f;
            });
            raceScript.Wait(8.0f);
            raceScript.Event(delegate
            {
                trackY.TransitionTime = 12.0f;
                trackY.Value = -1000.0f;
            });
            raceScript.Wait(12.0f);
            raceScript.Event(delegate
            {
                trackY.TransitionTime = 8.0f;
                trackY.Value = -500.0f;
                trackWidth.TransitionTime = 8.0f;
                trackWidth.Value = 400.0f;
            });
            raceScript.Wait(8.0f);
            raceScript.Event(delegate
            {
                trackY.TransitionTime = 2.0f;
                trackY.Value = -300.0f;
                trackWidth.TransitionTime = 2.0f;
                trackWidth.Value = 800.0f;
            });
            raceScript.Wait(4.0f);
            raceScript.Event(delegate
            {
                // Obstacle offsets are fractions of half the width. A range of -0.5 to 0.5 keeps
                // the star in the middle half of the track, for example within 200 of the centre
                // line when the width is 800.
                SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 500.0f, Create.RandRedStarMass());
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 600.0f, Create.RandRedStarMass());
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 600.0f, Create.RandRedStarMass());
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 700.0f, Create.RandRedStarMass());
            });
            raceScript.Wait(4.0f);
            raceScript.Event(delegate
            {
                // Twenty asteroids go only on the positive side of the centre line (0 to 0.7),
                // then the negative side, then the positive side again, two seconds apart.
                // SpawnObstacleAsteroid also shifts each one up to 500 back along X.
                for (int i = 0; i < 20; i++)
                    SpawnObstacleAsteroid(Funk.RandFloat(0.0f, 0.7f), 800.0f);
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                for (int i = 0; i < 20; i++)
                    SpawnObstacleAsteroid(Funk.RandFloat(-0.7f, 0.0f), 800.0f);
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                for (int i = 0; i < 20; i++)
                    SpawnObstacleAsteroid(Funk.RandFloat(0.0f, 0.7f), 800.0f);
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                trackY.TransitionTime = 4.0f;
                trackY.Value = 0.0f;
                trackWidth.TransitionTime = 4.0f;
                trackWidth.Value = 400.0f;
            });
            raceScript.Wait(4.0f);
            raceScript.Event(delegate
            {
                for (int i = 0; i < 20; i++)
                    SpawnObstacleAsteroid(Funk.RandFloat(-0.4f, 0.4f), 600.0f);
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                // Coin picks a side, and the offset is 0.4 to 0.8 of the half width, leaving a
                // clear lane around the centre. With a width of 1000 that is 200 to 400 away from
                // the centre on either side.
                for (int i = 0; i < 40; i++)
                    SpawnObstacleAsteroid(Funk.Coin() ? Funk.RandFloat(-0.8f, -0.4f) : Funk.RandFloat(0.4f, 0.8f), 600.0f);
                trackY.TransitionTime = 4.0f;
                trackY.Value = 500.0f;
                trackWidth.TransitionTime = 1.0f;
                trackWidth.Value = 1000.0f;
            });
            raceScript.Wait(6.0f);
            raceScript.Event(delegate
            {
                SpawnObstacleStar(0.0f, 800.0f, Create.RandRedStarMass());
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                SpawnObstacleStar(-0.4f, 800.0f, Create.RandRedStarMass());
                SpawnObstacleStar(0.4f, 800.0f, Create.RandRedStarMass());
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                SpawnObstacleStar(0.0f, 800.0f, Create.RandRedStarMass());
                for (int i = 0; i < 40; i++)
                    SpawnObstacleAsteroid(Funk.Coin() ? Funk.RandFloat(-0.8f, -0.3f) : Funk.RandFloat(0.3f, 0.8f), 800.0f);
            });
            raceScript.Wait(6.0f);
            raceScript.Event(delegate
            {
                trackWidth.TransitionTime = 2.0f;
                trackWidth.Value = 600.0f;
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                trackY.TransitionTime = 2.0f;
                trackY.Value = 500.0f;
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                trackY.TransitionTime = 6.0f;
                trackY.Value = -500.0f;
            });
            raceScript.Wait(6.0f);
            raceScript.Event(delegate
            {
                trackY.TransitionTime = 6.0f;
                trackY.Value = 500.0f;
            });
            raceScript.Wait(6.0f);
            raceScript.Event(delegate
            {
                trackY.TransitionTime = 6.0f;
                trackY.Value = -500.0f;
            });
            raceScript.Wait(6.0f);
            raceScript.Event(delegate
            {
                trackWidth.TransitionTime = 6.0f;
                trackWidth.Value = 400.0f;
            });
            raceScript.Wait(6.0f);
            raceScript.Event(delegate
            {
                // The width alternates 1000, 400, 1000, 800, with one-second transitions matched
                // by one-second waits.
                trackWidth.TransitionTime = 1.0f;
                trackWidth.Value = 1000.0f;
            });
            raceScript.Wait(1.0f);
            raceScript.Event(delegate
            {
                trackWidth.TransitionTime = 1.0f;
                trackWidth.Value = 400.0f;
            });
            raceScript.Wait(1.0f);
            raceScript.Event(delegate
            {
                trackWidth.TransitionTime = 1.0f;
                trackWidth.Value = 1000.0f;
            });
            raceScript.Wait(1.0f);
            raceScript.Event(delegate
            {
                trackWidth.TransitionTime = 1.0f;
                trackWidth.Value = 800.0f;
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700.0f, Create.RandRedStarMass());
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700.0f, Create.RandRedStarMass());
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700.0f, Create.RandRedStarMass());
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700.0f, Create.RandRedStarMass());
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700.0f, Create.RandRedStarMass());
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700.0f, Create.RandRedStarMass());
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                // The final obstacle pair sits at ±0.8, near both edges, leaving the centre open.
                SpawnObstacleStar(0.8f, 700.0f, Create.RandRedStarMass());
                SpawnObstacleStar(-0.8f, 700.0f, Create.RandRedStarMass());
            });
            raceScript.Wait(2.0f);
            raceScript.Event(delegate
            {
                // Widening to 3000 over 6 seconds, with a matching 6-second Wait, opens the track
                // before EndRace runs as the last event.
                trackWidth.TransitionTime = 6.0f;
                trackWidth.Value = 3000.0f;
            });
            raceScript.Wait(6.0f);
            raceScript.Event(EndRace);
            raceScript.EndBuild();
        }

        /// <summary>
        /// Per-frame mission logic. It is skipped entirely while the player controls no body, which
        /// also stops the eased values and the script from advancing.
        /// </summary>
        public override void Update(float elapsed)
        {
            if (world.Player.Control == null)
                return;

            if (starTrackTimer.Update(elapsed))
            {
                // Create a pair of track stars, ahead of the player
                Star top = Star.NewStar(world.stars, SpawnPosition(1.0f), Create.RandSmallStarMass());
                // SpawnPosition(1) and SpawnPosition(-1) put the pair on the two edges. With
                // trackY 1000 and width 800, their Y values are trackStartPosition.Y + 1400 and +
                // 600.
                Star bottom = Star.NewStar(world.stars, SpawnPosition(-1.0f), Create.RandSmallStarMass());

                // The track stars are ahead of the player, so add the player's velocity
                top.velocity = new Vector2(trackStarSpeed + world.Player.Control.velocity.X, 20.0f);
                // The opposite ±20 Y velocities make the two stars of each pair drift slowly apart
                // after spawning.
                bottom.velocity = new Vector2(trackStarSpeed + world.Player.Control.velocity.X, -20.0f);

                // Save them so we can deactivate them if they go off-screen
                trackStars.Add(top);
                trackStars.Add(bottom);
            }

            // Drop track stars that are inactive or have gone off-screen
            for (int i = trackStars.Count - 1; i >= 0; --i)
            {
                // Remove inactive objects
                if (!trackStars[i].isActive)
                    trackStars.RemoveAt(i);
                else if (trackStars[i].position.X > world.Camera.CameraRight() + 200.0f)
                {
                    // Stars more than 200 past the camera's right edge are removed from the world
                    // as well as from the list, while inactive ones are only dropped from the
                    // list. The loop runs backward so that RemoveAt does not shift entries not yet
                    // visited.
                    world.RemoveObject(trackStars[i]);
                    trackStars.RemoveAt(i);
                }
            }

            // The off-track test needs at least six stars (three pairs). While there are fewer,
            // aboveOrBelowTimer is neither advanced nor reset.
            if (trackStars.Count >= 6)
            {
                bool isAbove = true;
                bool isBelow = true;
                for (int i = trackStars.Count - 1; i >= 0; --i)
                {
                    // isAbove survives only if no star has a smaller Y than the player, and
                    // isBelow only if no star has a larger Y. A star at exactly the player's Y
                    // clears neither flag.
                    if (trackStars[i].position.Y < world.Player.Control.position.Y)
                        isAbove = false;
                    else if (trackStars[i].position.Y > world.Player.Control.position.Y)
                        isBelow = false;
                }

                // Either flag means the player is outside the band of all tracked stars. Any
                // checked frame back inside resets the timer, so the 2 seconds must be continuous.
                if (isAbove || isBelow)
                {
                    aboveOrBelowTimer += elapsed;

                    if (aboveOrBelowTimer >= aboveOrBelowAmount)
                    {
                        // The o_lost objective is tripped only when WasDefaultGodMode returns
                        // true; the mission ends either way, with the off-road message queued.
                        if (api.WasDefaultGodMode())
                            world.WorldObjectives.TryTripObjective("o_lost");

                        api.EndMission(true);
                        api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_getaway_offroad"), 8.0f);
                    }
                }
                else
                    aboveOrBelowTimer = 0.0f;
            }

            // Update the width/y of our track stars
            trackWidth.Update(elapsed);
            trackY.Update(elapsed);

            // Update the race script
            raceScript.Update(elapsed);
        }

        /// <summary>
        /// Prepares the mission without starting the race. Resetting the track timer to the largest
        /// duration holds back track stars, and StartRace is handed to the input message as its
        /// callback. ForceRun60Physics stays on until Reset.
        /// </summary>
        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 7, Strung.Get("mission_getaway_message1"), true, StartRace);
            starTrackTimer.Reset(float.MaxValue);
            trackStartPosition = Vector2.Zero;
            world.ForceRun60Physics = true;
        }

        void StartRace(int eventID)
        {
            // The track origin is the player's position offset by its velocity vector; every Y
            // that SpawnPosition computes is measured from this origin's Y.
            trackStartPosition = api.SafePlayerPosition() + world.Player.Control.velocity;
            // Giving the timer 0.25 seconds is what lets Update begin spawning track stars.
            starTrackTimer.Reset(0.25f);
            raceScript.Start();
            world.AudioXACT.PlayBasicCue("mission_alarm");
        }

        void EndRace()
        {
            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_getaway_success"), 8.0f);
        }

        Vector2 SpawnPosition(float relativeToTrack)
        {
            // Y is origin Y + trackY + half the width × relativeToTrack, so ±1 are the edges and 0
            // is the centre line. For example, trackY -500, width 400 and relative 0.5 give origin
            // Y - 400.
            float spawnX = world.Camera.BeyondScreen(api.SafePlayerPosition(), MathHelper.Pi, 200.0f).X;
            return new Vector2(spawnX, trackStartPosition.Y + trackY.Value + (trackWidth.Value * 0.5f) * relativeToTrack);
        }

        void SpawnObstacleStar(float relativeToTrack, float speed, float mass)
        {
            // Create an obstacle star ahead of the player
            Star star = Star.NewStar(world.stars, SpawnPosition(relativeToTrack), mass);
            // Unlike track stars, obstacle stars have no Y velocity, and they move at the given
            // speed relative to the player along X.
            star.velocity = new Vector2(speed + world.Player.Control.velocity.X, 0.0f);
        }

        void SpawnObstacleAsteroid(float relativeToTrack, float speed)
        {
            // Create an obstacle asteroid ahead of the player
            Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, SpawnPosition(relativeToTrack) + new Vector2(Funk.RandFloat(-500.0f, 0.0f), 0.0f), AsteroidType.Normal);
            asteroid.velocity = new Vector2(speed + world.Player.Control.velocity.X, 0.0f);
        }

        /// <summary>
        /// Maps each fail reason to an ending; a reason not listed leaves the mission running.
        /// </summary>
        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                // If we crashed or aborted, don't say anything
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;

                // If we changed form, end without a hassle
                case MissionFailReason.PlayerControlChange:
                    // A control change ends the mission only when a body is controlled and it is
                    // not the required type. With no body (null), the mission continues, though
                    // Update does nothing meanwhile.
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                        api.EndMission(false);
                    break;

                // We've died, so criticize
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_getaway_fail"), 8.0f);
                    break;
            }
        }

        /// <summary>
        /// Undoes the state set up by Begin and StartRace: ForceRun60Physics goes back off, and the
        /// script is aborted if running. Clearing trackStars drops the list's references without
        /// calling world.RemoveObject on them.
        /// </summary>
        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            world.ForceRun60Physics = false;
            trackStars.Clear();

            if (raceScript.IsRunning)
                raceScript.Abort();
        }
    }
}
