/*
 * Runs a survival challenge in which the player is a star that must stay inside a circle of radius
 * 800 around where it started while dark matter asteroids are launched across it. InitChallenge
 * clears the surroundings, draws the circle and queues StartChallenge as a timed event. From then
 * on, Update spawns asteroids on a timer, turns back any that drift outward past the rim, counts
 * elapsed time into a popup, and calls MissionFailCircleLeft if the star's edge leaves the circle.
 * Being destroyed completes the challenge with the survival time in milliseconds as its result,
 * and ResetChallenge clears the per-run state.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public class DarkDodgerChallenge : ChallengeMission
    {
        const int aroundCircle = 21;
        const float areaRadius = 800;

        Power.Timer spawnTimer = new Power.Timer(0f);
        float currentAngle = 0;

        BoundingArea area;

        Vector2 startPosition = Vector2.Zero;

        bool begun = false;

        float time = 0f;

        /// <summary>
        /// Holds every asteroid this challenge spawned. Entries that are no longer active are
        /// skipped rather than removed, and only ResetChallenge empties the list.
        /// </summary>
        List<Body> activeAsteroids = new List<Body>(20);

        RightPopup popup;

        public DarkDodgerChallenge(World world) :
            base(world, "c_darkDodger", "s_darkDodger", 15, 25, 35, false, true)
        { }

        public override void Update(float elapsed)
        {
            // Once the challenge is finished, nothing more spawns or counts, so the recorded time
            // stays fixed.
            if (challengeFinished == true)
                return;

            // Only StartChallenge sets begun, so until that timed event fires nothing spawns and
            // the clock stays at zero.
            if(begun)
            {
                if(spawnTimer.Update(elapsed))
                {
                    // When the asteroid pool has no free object, this spawn is skipped and the
                    // timer is not reset.
                    if(world.asteroids.objects.IsPoolEmpty() == false)
                    {
                        // playerDirection points from the player to the start point, so start +
                        // playerDirection * 798 lands on the rim opposite the player. For example,
                        // with start (0,0) and the player at (500,0), distance 500 > 400 and the
                        // target is (-798,0). Within 400 of the centre, RandVector supplies the
                        // offset instead.
                        Vector2 playerDirection = Vector2.Subtract(startPosition, world.Player.Control.position);
                        float distance = playerDirection.Length();
                        Power.Funk.SafeNormalizeNeverZero(ref playerDirection);
                        Vector2 target = startPosition + (distance > 400f ? playerDirection * (areaRadius - 2) : Power.Funk.RandVector(areaRadius - 2));

                        Asteroid newAsteroid = Asteroid.NewAsteroid(world.asteroids, target, AsteroidType.DarkMatter);
                        activeAsteroids.Add(newAsteroid);
                        api.AddMissionObject(newAsteroid);

                        // Turned by pi, the direction points from the start toward the player's
                        // side, so a rim spawn crosses the centre toward the player.
                        Power.Funk.RotateVector(ref playerDirection, MathHelper.Pi); //shooting inwards
                        newAsteroid.velocity = Power.Funk.RandSpread(playerDirection, 120, 100); //shot at player - may be aggro

                        // The next delay is derived from total challenge time, so the spawn rate
                        // follows how long the player has survived.
                        spawnTimer.Reset(Power.Funk.FactorInverseFunction(time, 1f, 3f, 60f));
                        currentAngle += MathHelper.TwoPi / aroundCircle;
                    }
                }

                time += elapsed;
                // The popup text is cleared before appending, because otherwise each frame's time
                // would pile onto the previous one.
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                FormatTimeAppendToStringBuilder((int)(time * 1000.0f), ref popup.UnderBox.TextBuilder);

                //Bounce asteroids inwards
                for (int i = 0; i < activeAsteroids.Count; i++)
                {
                    Body body = activeAsteroids[i];
                    if(body.isActive == false)
                        continue;

                    Vector2 fromCenter = Vector2.Subtract(body.position, startPosition);
                    Power.Funk.SafeNormalizeNeverZero(ref fromCenter);
                    float funk = Power.Funk.VectorToAngle(fromCenter);
                    
                    // Only asteroids beyond the radius whose heading is within 90 degrees of
                    // outward get reflected about the outward normal, which flips the outward part
                    // of their velocity. Ones already heading inward are left alone, so they are
                    // not flipped back out on a later frame.
                    if(Vector2.Distance(body.position, startPosition) > areaRadius)
                    {
                        if (Power.Funk.AbsAngleDiff(funk, Power.Funk.VectorToAngle(body.velocity)) < MathHelper.Pi / 2)
                        {
                            body.velocity = Vector2.Reflect(body.velocity, fromCenter);
                        }
                    }
                }

                float playerDistance = Vector2.Distance(startPosition, world.Player.Control.position);
                // This tests the star's far edge, not its centre. For example, with radius 100 it
                // triggers once the centre is more than 900 from the start.
                if( playerDistance - world.Player.Control.radius > areaRadius)
                {
                    MissionFailCircleLeft();
                }
            }
        }

        protected override Body InitPlayerSystem()
        {
            // The player body is a single star of mass 3500 placed by RandomSpawnPoint(5000f).
            Vector2 spawnPosition = RandomSpawnPoint(5000f);
            Star player = Star.NewStar(world.stars, spawnPosition, 3500f);
            return player;
        }

        protected override void InitPhysicsOptions()
        {
            // Player.Update multiplies acceleration by this speed factor and divides the camera
            // lead by it.
            GameStats.Adjust_PlayerSpeed_Factor.SetOverride(true, 4.0f);
            GameStats.Adjust_Grav_Factor.SetOverride(true, 2);
        }

        protected override void InitChallenge()
        {
            api.ClearAllMessages();
            api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8.0f);

            world.DespawnAllOffscreen(400);
            api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

            api.AddTimedEvent(StartChallenge, 0, 1.0f);
            // The circle centre is captured once, here. Every distance check in Update measures
            // from it.
            startPosition = world.Player.Control.position;
            area = world.BoundingAreas.AddBoundingArea(startPosition, Color.White, areaRadius);

            world.Music.PlayTrack("music_suspense", true);
        }

        protected void StartChallenge(int msgID)
        {
            begun = true;

            // The popup exists only from this point on, so Update touches it only while begun is
            // true.
            popup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_timer, Power.Strung.Get("challenge_units_time"));

            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            FormatTimeAppendToStringBuilder(0, ref popup.UnderBox.TextBuilder);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            base.MissionFail(reason);
            MissionFailControlChanged(reason);

            // Dying while unfinished completes the challenge rather than failing it, scoring the
            // survival time in milliseconds. For example, 42.5 s gives 42500.
            if(reason == MissionFailReason.PlayerDestroyed && challengeFinished == false)
            {
                MissionDone(2f, (int)(time * 1000));
            }
        }

        protected override void ResetChallenge()
        {
            spawnTimer.Reset();

            if(popup != null)
            {
                popup.BeginFadeOut();
                popup = null;
            }

            if(area != null)
            {
                area.Remove();
                area = null;
            }

            // Only the references are dropped here; the asteroid bodies themselves are not
            // despawned by this method.
            activeAsteroids.Clear();
            begun = false;
            time = 0f;
        }
    }
}
