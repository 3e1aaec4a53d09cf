/*
 * Runs a survival challenge in which the player, starting as a normal asteroid, must stay inside a
 * circle while asteroids are fired at it from a ring around the camera. InitChallenge draws the
 * circle and schedules StartChallenge, which sets begun and creates the timer popup. Only after
 * that does Update spawn asteroids, refresh the popup and check the boundary. The score is the
 * survival time in milliseconds, recorded when control of the player's body changes.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class StayYoungChallenge : ChallengeMission
    {
        /// <summary>
        /// Spawns per full turn of the ring: each spawn advances the angle by 2π/40, which is 9
        /// degrees.
        /// </summary>
        const int aroundCircle = 40;
        const float areaRadius = 1000;

        bool begun = false;
        Vector2 startPosition = Vector2.Zero;
        float currentAngle = 0;
        BoundingArea area;
        float time = 0;
        RightPopup popup;

        Timer spawnTimer = new Timer(0.1f);

        public StayYoungChallenge(World world)
            : base(world, "c_stayYoung", "s_stayYoung", 15, 25, 40, false, true)
        {
        }

        public override void Update(float elapsed)
        {
            if (challengeFinished)
                return;

            if (begun)
            {
                //Spawn asteroids aimed at the player.
                if(spawnTimer.Update(elapsed) && !world.stars.objects.IsPoolEmpty())
                {
                    // Spawned 1400 units from the camera centre. Speed and the next interval both
                    // come from Funk functions of the elapsed time, so they change as the
                    // challenge goes on.
                    Vector2 pos = world.Camera.CameraCenter() + Funk.Polar(currentAngle, 1400);
                    Asteroid missile = Asteroid.NewAsteroid(world.asteroids, pos, AsteroidType.Normal);
                    Vector2 direction = Vector2.Subtract(api.SafePlayerPosition(), pos);
                    Funk.SafeNormalize(ref direction);
                
                    missile.velocity = Funk.RandSpread(direction, Funk.FactorLogFunction(time, 200, 600, 140), 0);

                    spawnTimer.Reset(Funk.FactorInverseFunction(time, 0.1f, -0.1f, 180 - 60));
                    currentAngle += MathHelper.TwoPi / aroundCircle;
                }

                time += elapsed;


                // The text is rebuilt every frame in whole milliseconds, so 12.3456 s shows as
                // 12345.
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                FormatTimeAppendToStringBuilder((int)(time*1000), ref popup.UnderBox.TextBuilder);

                float distanceFromStart = Vector2.Distance(startPosition, world.Player.Control.position);
                // Fails once any part of the body leaves the circle. With radius 50, a centre 1060
                // from the start gives 1010, which is beyond 1000.
                if (distanceFromStart - world.Player.Control.radius > areaRadius)
                    MissionFailCircleLeft();



            }
        }

        protected override Body InitPlayerSystem()
        {
            Vector2 position = RandomSpawnPoint(5000);
            return Asteroid.NewAsteroid(world.asteroids, position, AsteroidType.Normal);
        }

        protected override void InitChallenge()
        {
            api.ClearAllMessages();
            api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8, null);
            world.DespawnAllOffscreen(400);
            api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);
            api.AddTimedEvent(StartChallenge, 0, 1f);

            startPosition = world.Player.Control.position;

            area = world.BoundingAreas.AddBoundingArea(startPosition, Color.White, areaRadius);
            world.Music.PlayTrack("music_constel", true);
        }

        protected void StartChallenge(int msgID)
        {
            begun = true;
            popup = world.RightInterface.AddBasicPopup((int)MenuSheet.popupicon_timer, Strung.Get("challenge_units_time"), null, 0);
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            FormatTimeAppendToStringBuilder(0, ref popup.UnderBox.TextBuilder);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            base.MissionFail(reason);
            MissionFailPlayerDestroyed(reason);

            // Every failure goes through MissionFailPlayerDestroyed, but a control change while
            // the challenge is running finishes it with the time survived as the score.
            if (reason == MissionFailReason.PlayerControlChange && !challengeFinished)
                MissionDone(2.0f, (int)(time * 1000));
        }

        /// <summary>
        /// Returns to the pre-start state, so nothing spawns until StartChallenge runs again.
        /// currentAngle is kept, so the ring resumes where it stopped.
        /// </summary>
        protected override void ResetChallenge()
        {
            spawnTimer.Reset();
            if (popup != null)
            {
                popup.BeginFadeOut();
                popup = null;
            }
            if (area != null)
            {
                area.Remove();
                area = null;
            }
            begun = false;
            time = 0;
        }
    }
}
