/*
 * Runs a timed light-show challenge. A script built once in the constructor restyles eight
 * rotating concert lights and switches which of three kinds of body (planets, asteroids, small
 * stars) are flung toward the player. Update advances the script, then each light, then any
 * spawner whose flag the current script step has set, and then rewrites the hits popup. Each
 * collision involving the player's controlled body adds one to collisions, and that count becomes
 * the result passed to MissionDone when the script's final event fires. InitChallenge schedules
 * StartTheShow, which starts the script; ResetChallenge aborts it and returns the lights, flags,
 * timers and count to their idle values.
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
using SpriteSheetRuntime;

namespace Solar2
{
    public class ConcertChallenge : ChallengeMission, IDrawableObject
    {
        /// <summary>
        /// Length of one beat, 0.375. Most durations in the show are multiples of it: 12 = 32
        /// beats, 6 = 16 beats, 4.5 = 12 beats, 2.25 = 6 beats, 1.5 = 4 beats, 1.125 = 3 beats,
        /// 0.75 = 2 beats, 0.1875 = half a beat and 0.09375 = a quarter beat.
        /// </summary>
        public const float beat = 375f / 1000f;

        /// <summary>
        /// Each spawn timer is updated only while its matching flag is set, and it is not reset
        /// when a script step changes that flag; only ResetChallenge resets it. The periods are 1
        /// for planets, 0.5 for asteroids and 2.2 for stars.
        /// </summary>
        private Power.Timer planetSpawnTimer = new Power.Timer(1f);
        private Power.Timer asteroidSpawnTimer= new Power.Timer(0.5f);
        private Power.Timer starSpawnTimer = new Power.Timer(2.2f);
        /// <summary>
        /// Eight lights, filled in the constructor. Most script steps style the even-index and
        /// odd-index lights as two separate groups.
        /// </summary>
        private List<ConcertLight> concertLights = new List<ConcertLight>(8);
        private Power.Script showScript;
        /// <summary>
        /// Set by the first script step and cleared only in ResetChallenge; Draw shows the lights
        /// only while it is true.
        /// </summary>
        private bool showLights;
        private bool spawnPlanets;
        private bool spawnAsteroids;
        private bool spawnStars;
        /// <summary>
        /// Collisions involving the player's controlled body since the last reset; this is the
        /// score handed to MissionDone.
        /// </summary>
        private int collisions;
        /// <summary>
        /// Null until StartTheShow creates it, and null again after ResetChallenge fades it out;
        /// Update skips the text refresh while it is null.
        /// </summary>
        private RightPopup hitsPopup;

        public ConcertChallenge(World world)
            : base(world, "c_concertEncore", "s_concertEncore", 100, 50, 20, true, false)
        {
            // The lights are built in pairs that share one angle. n = floor(f / 2) gives
            // 0,0,1,1,2,2,3,3, so angle = n / 4 × 2π + π/4 places the pairs at π/4, 3π/4, 5π/4 and
            // 7π/4 (45°, 135°, 225°, 315°).
            for (int f = 0; f < 8; f++)
            {
                int n = (int)Math.Floor(f / 2f);
                float n2 = ((float)n / 4f) * MathHelper.TwoPi + MathHelper.PiOver4;
                concertLights.Add(new ConcertLight(n2));
            }

            // Steps run in order after Start, with each Event separated from the next by its Wait.
            // The step start times are 0, 12, 24 and 36, then every 6 from 48 to 138. The waits
            // sum to 4 × 12 + 16 × 6 = 144, when EndTheShow runs. Changing or inserting a Wait
            // shifts every later step and the end time.
            showScript = new Script(true);

            // Step at 0: every light becomes visible in white, and the last SetRotation argument
            // alternates (true for even indices). No spawn flag is set yet, so the first 12 are
            // lights only.
            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f++)
                {
                    concertLights[f].SetRotation(4.5f, 0.3f, 0.7f, f % 2 == 0);
                    concertLights[f].SetColor(Color.White);
                    concertLights[f].SetScale();
                }

                showLights = true;
            });

            showScript.Wait(12f);

            // Step at 12: asteroids only. This step first restarts the beat timers, which
            // ResetChallenge leaves at float.MaxValue, with 0.75 (two beats).
            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f++)
                {
                    concertLights[f].SetRotation(2.25f, 0f, 1f, false);
                    concertLights[f].SetColor(1.5f);
                    concertLights[f].beatTimer.Reset(0.75f);
                }

                spawnAsteroids = true;
                spawnPlanets = false;
                spawnStars = false;
            });

            showScript.Wait(12f);

            // Step at 24: even lights turn orange and odd lights aquamarine, with opposite final
            // SetRotation arguments. Spawning stays as set at 12.
            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(1.5f, 0f, 1f, false);
                    concertLights[f].SetColor(Color.Orange);
                    concertLights[f].SetScale(1.5f);
                }

                for (int f = 1; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(2.25f, 0f, 1f, true);
                    concertLights[f].SetColor(Color.Aquamarine);
                    concertLights[f].SetScale(1.5f);
                }
            });

            showScript.Wait(12f);

            // Step at 36: only the even lights change, switching to the two-argument SetRotation
            // with one beat. Spawning switches to planets only.
            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(beat, false);
                }

                spawnAsteroids = false;
                spawnPlanets = true;
                spawnStars = false;
            });

            showScript.Wait(12f);

            // Step at 48, the first of the 6-apart steps: both groups get a three-beat 1.125 with
            // opposite directions flags.
            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(1.125f, 0f, 1f, false);
                    concertLights[f].SetColor(new Color(255, 150, 150));
                    concertLights[f].SetScale(1.125f);
                }

                for (int f = 1; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(1.125f, 0f, 1f, true);
                    concertLights[f].SetColor(new Color(150, 255, 150));
                    concertLights[f].SetScale(1.125f);
                }
            });

            showScript.Wait(6f);

            // Step at 54: even lights get 0.15 (0.4 of a beat) and odd lights 0.09375 (a quarter
            // beat).
            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(150f / 1000f, true);
                }

                for (int f = 1; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(93.75f / 1000f, true);
                }
            });

            showScript.Wait(6f);

            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetColor(new Color(150, 255, 150));
                }

                for (int f = 1; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(0.75f, 0f, 1f, true);
                    concertLights[f].SetColor(new Color(150, 150, 255));
                    concertLights[f].SetScale(1.125f);
                }
            });

            showScript.Wait(6f);

            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(93.75f / 1000f, true);
                }

                for (int f = 1; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(0.1875f, true);
                }
            });

            showScript.Wait(6f);

            // Step at 72: asteroids and planets spawn together. Even lights get 0.5625 (1.5 beats)
            // and odd lights 0.75 (2 beats), and both groups are scaled to 0.75.
            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(0.5625f, 0f, 1f, false);
                    concertLights[f].SetColor(new Color(150, 150, 255));
                    concertLights[f].SetScale(0.75f);
                }

                for (int f = 1; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(0.75f, 0f, 1f, true);
                    concertLights[f].SetColor(new Color(255, 150, 150));
                    concertLights[f].SetScale(0.75f);
                }

                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = false;
            });

            showScript.Wait(6f);

            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(93.75f / 1000f, true);
                }

                for (int f = 1; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(beat, true);
                }
            });

            showScript.Wait(6f);

            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f++)
                {
                    concertLights[f].SetRotation(1.5f, 0f, 1f, true);
                    concertLights[f].SetColor(75f / 1000f);
                }
            });

            showScript.Wait(6f);

            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(beat, false);
                    concertLights[f].SetColor(Color.YellowGreen);
                }
            });

            showScript.Wait(6f);

            // Step at 96: stars only, and every light turns orange-red on a one-beat rotation.
            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f++)
                {
                    concertLights[f].SetRotation(beat, true);
                    concertLights[f].SetColor(Color.OrangeRed);
                }

                spawnAsteroids = false;
                spawnPlanets = false;
                spawnStars = true;
            });

            showScript.Wait(6f);

            showScript.Event(() =>
            {
                for (int f = 1; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(187.5f / 1000f, true);
                    concertLights[f].SetColor(Color.White);
                }
            });

            showScript.Wait(6f);

            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f++)
                {
                    concertLights[f].SetRotation(187.5f / 1000f, true);
                    concertLights[f].SetColor(93.75f / 1000f);
                }
            });

            showScript.Wait(6f);

            // Step at 114: asteroids and stars spawn, and the odd lights switch to the
            // four-argument SetRotation with one beat.
            showScript.Event(() =>
            {
                for (int f = 1; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(beat, 0f, 1f, false);
                    concertLights[f].SetColor(MenuScreen.SolarYellow);
                }

                spawnAsteroids = true;
                spawnPlanets = false;
                spawnStars = true;
            });

            showScript.Wait(6f);

            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(187.5f / 1000f, false);
                    concertLights[f].SetColor(93.75f / 1000f);
                }
            });

            showScript.Wait(6f);

            // Step at 126: asteroids and planets spawn. Odd lights get 0.075, one fifth of a beat.
            showScript.Event(() =>
            {
                for (int f = 1; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(75f / 1000f, true);
                    concertLights[f].SetColor(187.5f / 1000f);
                }

                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = false;
            });

            showScript.Wait(6f);

            // Step at 132: all three spawners run at once for the last 12 before the show ends.
            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(0.75f, 0f, 1f, true);
                    concertLights[f].SetColor(Color.Purple);
                }

                for (int f = 1; f < concertLights.Count; f += 2)
                {
                    concertLights[f].SetRotation(187.5f / 1000f, false);
                }

                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = true;
            });

            showScript.Wait(6f);

            showScript.Event(() =>
            {
                for (int f = 0; f < concertLights.Count; f++)
                {
                    concertLights[f].SetRotation(93.75f / 1000f, true);
                    concertLights[f].SetColor(37.5f / 1000f);
                }
            });

            showScript.Wait(6f);

            // Final step at 144. EndBuild closes the script after this event, so nothing can
            // follow it.
            showScript.Event(EndTheShow);
            showScript.EndBuild();

            Reset();
        }

        /// <summary>
        /// Order each frame: the script runs first, so a step that flips a spawn flag or restyles a
        /// light takes effect in the same frame. Then each light updates, then the enabled spawners
        /// run, then the popup text.
        /// </summary>
        public override void Update(float elapsed)
        {
            showScript.Update(elapsed);

            for (int f = 0; f < concertLights.Count; f++)
            {
                concertLights[f].Update(elapsed);
            }

            if (spawnPlanets)
            {
                SpawnPlanets(elapsed);
            }
            if (spawnAsteroids)
            {
                SpawnAsteroids(elapsed);
            }
            if (spawnStars)
            {
                SpawnStars(elapsed);
            }

            if (hitsPopup != null)
            {
                hitsPopup.UnderBox.TextBuilder.Remove(0, hitsPopup.UnderBox.TextBuilder.Length);
                hitsPopup.UnderBox.TextBuilder.Append(collisions);
            }
        }

        /// <summary>
        /// Either body of the pair may be the player's, so each reported collision involving it
        /// counts once. Collisions between other bodies are ignored.
        /// </summary>
        public override void BodyCollisionEvent(Body body1, Body body2)
        {
            if (world.Player.isControl(body1) || world.Player.isControl(body2))
            {
                collisions++;
            }
        }

        /// <summary>
        /// Once per planet-timer period, a planet of random mass appears at a point from
        /// Camera.BeyondScreen and is sent toward the player. When the controlled body moves faster
        /// than 100, the angle is its heading plus a random offset within ±π/8 (±22.5°), so planets
        /// appear in the direction of travel. When it is slower, or no body is controlled, the
        /// angle is random. The velocity aims at the player with a random speed of 300–500 and goes
        /// through Funk.RandSpread with 300.
        /// </summary>
        private void SpawnPlanets(float elapsed)
        {
            if (planetSpawnTimer.Update(elapsed))
            {
                float angle = 0f;
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100f)
                {
                    angle = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-MathHelper.PiOver4 / 2f, MathHelper.PiOver4 / 2f);
                }
                else
                {
                    angle = Funk.RandAngle();
                }
                Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), angle, 100f);

                Planet planet = Planet.NewPlanet(world.planets, position, (float)Create.RandPlanetMass());

                Vector2 toward = Vector2.Subtract(api.SafePlayerPosition(), position);
                Funk.SafeNormalize(ref toward);
                planet.velocity = Funk.RandSpread(toward, Funk.RandFloat(300f, 500f), 300f);
            }
        }
        /// <summary>
        /// Follows the same pattern as SpawnPlanets, using normal asteroids every 0.5. The heading
        /// is followed above a speed of 50 rather than 100, and the speed range is 400–600.
        /// </summary>
        private void SpawnAsteroids(float elapsed)
        {
            if (asteroidSpawnTimer.Update(elapsed))
            {
                float angle = 0f;
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 50f)
                {
                    angle = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-MathHelper.PiOver4 / 2f, MathHelper.PiOver4 / 2f);
                }
                else
                {
                    angle = Funk.RandAngle();
                }
                Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), angle, 100f);

                Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, position, AsteroidType.Normal);

                Vector2 toward = Vector2.Subtract(api.SafePlayerPosition(), position);
                Funk.SafeNormalize(ref toward);
                asteroid.velocity = Funk.RandSpread(toward, Funk.RandFloat(400f, 600f), 300f);
            }
        }
        /// <summary>
        /// Follows the same pattern for small stars every 2.2, with a BeyondScreen margin of 200
        /// instead of 100, a speed of 300–400 and a RandSpread argument of 200.
        /// </summary>
        private void SpawnStars(float elapsed)
        {
            if (starSpawnTimer.Update(elapsed))
            {
                float angle = 0f;
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100f)
                {
                    angle = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-MathHelper.PiOver4 / 2f, MathHelper.PiOver4 / 2f);
                }
                else
                {
                    angle = Funk.RandAngle();
                }
                Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), angle, 200f);

                Star star = Star.NewStar(world.stars, position, Create.RandSmallStarMass());

                Vector2 toward = Vector2.Subtract(api.SafePlayerPosition(), position);
                Funk.SafeNormalize(ref toward);
                star.velocity = Funk.RandSpread(toward, Funk.RandFloat(300f, 400f), 200f);
            }
        }

        /// <summary>
        /// The player starts as a planet of mass 120 at RandomSpawnPoint(5000).
        /// Create.TempLifeValues is a static scratch value: MediumLife fills it and SetLife reads
        /// it, so the two calls must stay together and in this order.
        /// </summary>
        protected override Body InitPlayerSystem()
        {
            Vector2 position = RandomSpawnPoint(5000f);

            Planet planet = Planet.NewPlanet(world.planets, position, 120f);

            Create.MediumLife(ref Create.TempLifeValues);
            planet.life.SetLife(ref Create.TempLifeValues);

            return planet;
        }
        /// <summary>
        /// Shows the description for 8 and despawns off-screen bodies with 400. It adds a
        /// Nothing-type quarantine at the controlled body's position with float.MaxValue as its
        /// size, which needs Control to be set here. It then schedules StartTheShow with a 1 delay
        /// instead of starting the script directly.
        /// </summary>
        protected override void InitChallenge()
        {
            api.ClearAllMessages();
            api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8f, null);

            world.DespawnAllOffscreen(400f);
            api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

            api.AddTimedEvent(StartTheShow, 0, 1f);
        }
        /// <summary>
        /// Starts the script and the track in the same call, so step times count from the frame
        /// playback begins. It then creates the hits popup showing the current count.
        /// </summary>
        private void StartTheShow(int eventID)
        {
            showScript.Start();
            world.Music.PlayTrack("music_mom", false);

            hitsPopup = world.RightInterface.AddBasicPopup(-1, Strung.Get("challenge_units_hits") + ":", null, 0f);
            hitsPopup.UnderBox.TextBuilder.Remove(0, hitsPopup.UnderBox.TextBuilder.Length);
            hitsPopup.UnderBox.TextBuilder.Append(collisions);
        }
        /// <summary>
        /// Run by the script's last event; the collision count is the result, and 0 is the first
        /// argument.
        /// </summary>
        private void EndTheShow()
        {
            MissionDone(0f, collisions);
        }

        /// <summary>
        /// Passes the reason to both helpers after the base handling; which of them acts depends on
        /// the reason.
        /// </summary>
        public override void MissionFail(MissionFailReason reason)
        {
            base.MissionFail(reason);

            MissionFailPlayerDestroyed(reason);
            MissionFailControlChanged(reason);
        }

        /// <summary>
        /// Returns all show state to idle. It aborts a running script, resets the three spawn
        /// timers and clears every flag. Each light goes back to rotation range 0.5, scale 0 and
        /// beat 0, with all four of its timers reset to float.MaxValue; of these, the script itself
        /// restarts only the beat timer (at 12).
        /// </summary>
        protected override void ResetChallenge()
        {
            if (showScript.IsRunning)
            {
                showScript.Abort();
            }

            planetSpawnTimer.Reset();
            starSpawnTimer.Reset();
            asteroidSpawnTimer.Reset();

            showLights = false;
            spawnAsteroids = false;
            spawnPlanets = false;
            spawnStars = false;

            for (int i = 0; i < concertLights.Count; i++)
            {
                concertLights[i].rotationRange.AbsoluteValue = 0.5f;
                concertLights[i].scale.AbsoluteValue = 0f;
                concertLights[i].beat.AbsoluteValue = 0f;
                concertLights[i].beatTimer.Reset(float.MaxValue);
                concertLights[i].colorTimer.Reset(float.MaxValue);
                concertLights[i].rotationTimer.Reset(float.MaxValue);
                concertLights[i].scaleTimer.Reset(float.MaxValue);
            }

            collisions = 0;

            world.Music.PlayAmbient();

            if (hitsPopup != null)
            {
                hitsPopup.BeginFadeOut();
                // Dropping the reference stops Update from writing into the fading popup.
                hitsPopup = null;
            }
        }

        /// <summary>
        /// Draws nothing while the script is not running or the player controls no body. Otherwise,
        /// once the first step has set showLights, each light is drawn with the controlled body
        /// passed in.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            if (!showScript.IsRunning || world.Player.Control == null)
            {
                return;
            }

            if (showLights)
            {
                for (int f = 0; f < concertLights.Count; f++)
                {
                    concertLights[f].Draw(spriteBatch, spriteSheet, world.Player.Control);
                }
            }
        }
    }
}
