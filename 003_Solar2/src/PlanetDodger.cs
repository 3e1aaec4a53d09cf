/*
 * Runs a timed light show around the player while hazards are flung at them: a Script steps
 * through phases that retune eight ConcertLight objects and switch which of planets, asteroids and
 * stars spawn. Begin queues a message whose callback starts the script and its music, and the
 * script's last event ends the mission as a success. Update advances the script, the lights and
 * any active spawner, and latches whether the player's planet ever evolved life, which EndTheShow
 * checks before tripping an objective. Reset aborts the script and returns timers, flags and
 * lights to their idle state; the constructor calls it once the script is built.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power;
namespace Solar2
{
    public class PlanetDodger : Mission, IDrawableObject
    {
        /// <summary>
        /// Timeline of show phases, built once in the constructor and only started by StartTheShow.
        /// </summary>
        private Script showScript;
        /// <summary>
        /// Spawn intervals: one planet per 1 unit of elapsed time, one asteroid per 0.5 and one
        /// star per 2.2, but only while the matching spawn flag is set.
        /// </summary>
        private Timer planetSpawnTimer = new Timer(1);
        private Timer asteroidSpawnTimer = new Timer(.5f);
        private Timer starSpawnTimer = new Timer(2.2f);
        /// <summary>
        /// Set by the first show event; Draw skips the lights until then.
        /// </summary>
        private bool showLights = false;
        /// <summary>
        /// Spawn flags are only changed by show events and Reset, and Update reads them each frame.
        /// </summary>
        private bool spawnPlanets = false;
        private bool spawnAsteroids = false;
        private bool spawnStars = false;
        /// <summary>
        /// Latches true once the player's planet has evolved life; Reset clears it, and EndTheShow
        /// reads it.
        /// </summary>
        private bool hadLife = false;

        /// <summary>
        /// 0.15 * 2.5 = 0.375, used both as a rotation period in the show and as the ease time of
        /// each light's beat pulse.
        /// </summary>
        public const float beat = .15f * 2.5f;

        /// <summary>
        /// Eight lights in four pairs; even and odd indices are the two members of a pair, so loops
        /// stepping by 2 from 0 or 1 address one member of every pair.
        /// </summary>
        private List<ConcertLight> concertLights = new List<ConcertLight>(8);

        public PlanetDodger(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) :
            base(world, "m_planetDodger", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
            // pairIndex = floor(i / 2) gives 0,0,1,1,2,2,3,3, so the angles are pi/4, 3pi/4, 5pi/4
            // and 7pi/4: each pair shares one of four angles spaced a quarter turn apart, offset
            // by 45 degrees.
            for (int i = 0; i < 8; i++)
            {
                int pairIndex = (int)Math.Floor((float)i / 2);
                float rotation = (float)pairIndex / 4 * MathHelper.TwoPi + MathHelper.PiOver4;
                concertLights.Add(new ConcertLight(rotation));
            }

            showScript = new Script(true);
            // Opening phase: lights appear, with even lights starting their swing on the upper
            // bound and odd lights on the lower, so the two lights of a pair sweep in opposite
            // phase; no hazards spawn yet.
            showScript.Event(delegate
                {
                    for (int i = 0; i < concertLights.Count; i++)
                    {
                        concertLights[i].SetRotation(4.5f, 0.3f, 0.7f, i % 2 == 0);
                        concertLights[i].SetColor(Color.White);
                        concertLights[i].SetScale();
                    }
                    showLights = true;
                });
            // The waits add up to four of 12 and sixteen of 6, so the show lasts 144 units of the
            // elapsed time fed to Update before EndTheShow runs.
            showScript.Wait(12);

            // Colours start changing at random every 1.5 and the beat pulse is armed at 0.75,
            // replacing the float.MaxValue interval Reset left on it; asteroids alone now spawn.
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].SetRotation(2.25f, 0, 1, false);
                    concertLights[i].SetColor(1.5f);
                    concertLights[i].beatTimer.Reset(.75f);
                }
                spawnAsteroids = true;
                spawnPlanets = false;
                spawnStars = false;
            });
            showScript.Wait(12);

            // Splits each pair into an orange light and an aquamarine light that swing at
            // different speeds, with the odd lights starting on the upper bound.
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(1.5f, 0, 1, false);
                    concertLights[i].SetColor(Color.Orange);
                    concertLights[i].SetScale(1.5f);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(2.25f, 0, 1, true);
                    concertLights[i].SetColor(Color.Aquamarine);
                    concertLights[i].SetScale(1.5f);
                }
            });
            showScript.Wait(12);

            // Switches hazards to planets only; even lights aim at a new random target every beat
            // instead of swinging between bounds.
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(beat, false);
                }
                spawnAsteroids = false;
                spawnPlanets = true;
                spawnStars = false;
            });
            showScript.Wait(12);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(1.125f, 0, 1, false);
                    concertLights[i].SetColor(new Color(255, 150, 150));
                    concertLights[i].SetScale(1.125f);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(1.125f, 0, 1, true);
                    concertLights[i].SetColor(new Color(150, 255, 150));
                    concertLights[i].SetScale(1.125f);
                }
            });
            showScript.Wait(6);

            // In SetRotation, true makes each tick jump straight to a random angle rather than
            // easing toward it.
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(.15f, true);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(.09375f, true);
                }
            });
            showScript.Wait(6);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetColor(new Color(150, 255, 150));
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(.75f, 0, 1, true);
                    concertLights[i].SetColor(new Color(150, 150, 255));
                    concertLights[i].SetScale(1.125f);
                }
            });
            showScript.Wait(6);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(.09375f, true);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(.1875f, true);
                }
            });
            showScript.Wait(6);

            // Both hazard kinds spawn together from here, with smaller, faster-swinging lights.
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(.5625f, 0, 1, false);
                    concertLights[i].SetColor(new Color(150, 150, 255));
                    concertLights[i].SetScale(.75f);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(.75f, 0, 1, true);
                    concertLights[i].SetColor(new Color(255, 150, 150));
                    concertLights[i].SetScale(.75f);
                }
                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = false;
            });
            showScript.Wait(6);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(.09375f, true);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(beat, true);
                }
            });
            showScript.Wait(6);

            // A colour interval of 0.075 re-targets each light's colour about thirteen times per
            // unit of time, giving a flicker.
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].SetRotation(1.5f, 0, 1, true);
                    concertLights[i].SetColor(.075f);
                }
            });
            showScript.Wait(6);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(beat, false);
                    concertLights[i].SetColor(Color.YellowGreen);
                }
            });
            showScript.Wait(6);

            // Every light jumps to a random angle each beat, and stars alone now spawn.
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].SetRotation(beat, true);
                    concertLights[i].SetColor(Color.OrangeRed);
                }
                spawnAsteroids = false;
                spawnPlanets = false;
                spawnStars = true;
            });
            showScript.Wait(6);

            showScript.Event(delegate
            {
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(.1875f, true);
                    concertLights[i].SetColor(Color.White);
                }
            });
            showScript.Wait(6);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].SetRotation(.1875f, true);
                    concertLights[i].SetColor(.09375f);
                }
            });
            showScript.Wait(6);

            // Asteroids and stars spawn together; odd lights take a fixed colour and swing between
            // 0 and 1.
            showScript.Event(delegate
            {
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(beat, 0, 1, false);
                    concertLights[i].SetColor(MenuScreen.SolarYellow);
                }
                spawnAsteroids = true;
                spawnPlanets = false;
                spawnStars = true;
            });
            showScript.Wait(6);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(.1875f, false);
                    concertLights[i].SetColor(.09375f);
                }
            });
            showScript.Wait(6);

            showScript.Event(delegate
            {
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(.075f, true);
                    concertLights[i].SetColor(.1875f);
                }
                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = false;
            });
            showScript.Wait(6);

            // Final phases spawn all three hazard kinds at once.
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(.75f, 0, 1, true);
                    concertLights[i].SetColor(Color.Purple);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(.1875f, false);
                }
                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = true;
            });
            showScript.Wait(6);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].SetRotation(.09375f, true);
                    concertLights[i].SetColor(.0375f);
                }
            });
            showScript.Wait(6);

            // The last event ends the mission as a success; EndBuild closes the timeline after it.
            showScript.Event(EndTheShow);
            showScript.EndBuild();

            // Puts timers, flags and lights into the same idle state a later Reset would leave.
            Reset();
        }

        /// <summary>
        /// Advances the script first, so spawn flags changed by an event take effect in the same
        /// frame.
        /// </summary>
        public override void Update(float elapsed)
        {
            showScript.Update(elapsed);

            for (int i = 0; i < concertLights.Count; i++)
            {
                concertLights[i].Update(elapsed);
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

            // Only a player controlling a Planet is checked; once hadLife is true the check is
            // skipped until Reset.
            if (!hadLife && world.Player.isType(BodyType.Planet))
            {
                if ((world.Player.Control as Planet).life.HasEvolvedLife == true)
                {
                    hadLife = true;
                }
            }
        }

        /// <summary>
        /// Spawns one planet each time the timer reports that it fired, aimed back at the player.
        /// </summary>
        private void SpawnPlanets(float elapsed)
        {
            if (planetSpawnTimer.Update(elapsed))
            {
                float randomAngle = 0;
                // A player moving faster than 100 gets hazards from ahead of them, within pi/8
                // (22.5 degrees) either side of their heading; a slower or absent body gets a
                // fully random angle.
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100)
                {
                    randomAngle = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-MathHelper.PiOver4 * .5f, MathHelper.PiOver4 * .5f);
                }
                else
                {
                    randomAngle = Funk.RandAngle();
                }
                // The spawn point comes from Camera.BeyondScreen using the player's safe position,
                // the chosen angle and 100.
                Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), randomAngle, 100);
                Planet planet = Planet.NewPlanet(world.planets, position, (float)Create.RandPlanetMass());
                // Despite its name, this vector points from the spawn point toward the player, so
                // after normalising, the planet is launched at the player with a speed of 300 to
                // 500, spread by RandSpread with 300.
                Vector2 awayFromCamera = Vector2.Subtract(api.SafePlayerPosition(), position);
                Funk.SafeNormalize(ref awayFromCamera);
                planet.velocity = Funk.RandSpread(awayFromCamera, Funk.RandFloat(300, 500), 300);
            }
        }
        /// <summary>
        /// Same pattern as SpawnPlanets, but aims ahead of the player already above a speed of 50
        /// and launches asteroids faster, at 400 to 600.
        /// </summary>
        private void SpawnAsteroids(float elapsed)
        {
            if (asteroidSpawnTimer.Update(elapsed))
            {
                float randomAngle = 0;
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 50)
                {
                    randomAngle = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-MathHelper.PiOver4 * .5f, MathHelper.PiOver4 * .5f);
                }
                else
                {
                    randomAngle = Funk.RandAngle();
                }
                Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), randomAngle, 100);
                Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, position, AsteroidType.Normal);
                Vector2 awayFromCamera = Vector2.Subtract(api.SafePlayerPosition(), position);
                Funk.SafeNormalize(ref awayFromCamera);
                asteroid.velocity = Funk.RandSpread(awayFromCamera, Funk.RandFloat(400, 600), 300);
            }
        }
        /// <summary>
        /// Same pattern again for small stars, with 200 passed to BeyondScreen and a slower launch
        /// of 300 to 400 with a spread of 200.
        /// </summary>
        private void SpawnStars(float elapsed)
        {
            if (starSpawnTimer.Update(elapsed))
            {
                float randomAngle = 0;
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100)
                {
                    randomAngle = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-MathHelper.PiOver4 * .5f, MathHelper.PiOver4 * .5f);
                }
                else
                {
                    randomAngle = Funk.RandAngle();
                }
                Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), randomAngle, 200);
                Star star = Star.NewStar(world.stars, position, Create.RandSmallStarMass());
                Vector2 awayFromCamera = Vector2.Subtract(api.SafePlayerPosition(), position);
                Funk.SafeNormalize(ref awayFromCamera);
                star.velocity = Funk.RandSpread(awayFromCamera, Funk.RandFloat(300, 400), 200);
            }
        }

        /// <summary>
        /// The show does not start here: StartTheShow is the input message's callback, so script
        /// and music begin only when it fires.
        /// </summary>
        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, (int)MenuSheet.entity_happy, Strung.Get("mission_planetdodger_message1"), true, StartTheShow);
        }
        /// <summary>
        /// The eventID argument is not used; the music track is played with false.
        /// </summary>
        private void StartTheShow(int eventID)
        {
            showScript.Start();
            world.Music.PlayTrack("music_mom", false);
        }
        private void EndTheShow()
        {
            // The o_phantom objective is tripped only if the player never had a planet with
            // evolved life during the show and WasDefaultGodMode reports true.
            if (!hadLife && api.WasDefaultGodMode())
            {
                world.WorldObjectives.TryTripObjective("o_phantom");
            }
            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_planetdodger_success"), 8, null);
        }

        /// <summary>
        /// Abort and manual respawn end the mission as a failure and return to ambient music;
        /// destruction also queues a fail message; any reason not listed is ignored.
        /// </summary>
        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    world.Music.PlayAmbient();
                    break;
                case MissionFailReason.PlayerControlChange:
                    // A change of control ends the mission only when the player still has a body
                    // that is not the required type; a null control does not end it.
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                    {
                        api.EndMission(false);
                        world.Music.PlayAmbient();
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_planetdodger_fail"), 8, null);
                    world.Music.PlayAmbient();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Restores the idle state without rebuilding the script, so the same timeline can be
        /// started again.
        /// </summary>
        public override void Reset()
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
            hadLife = false;
            // Centres each light's swing (0.5 gives no offset in ConcertLight.Draw), zeroes scale
            // and beat, and pushes every light timer to float.MaxValue so none fires until a show
            // event re-arms it; colours are not reset.
            for (int i = 0; i < concertLights.Count; i++)
            {
                concertLights[i].rotationRange.AbsoluteValue = .5f;
                concertLights[i].scale.AbsoluteValue = 0;
                concertLights[i].beat.AbsoluteValue = 0;
                concertLights[i].beatTimer.Reset(float.MaxValue);
                concertLights[i].colorTimer.Reset(float.MaxValue);
                concertLights[i].rotationTimer.Reset(float.MaxValue);
                concertLights[i].scaleTimer.Reset(float.MaxValue);
            }
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            // Nothing is drawn unless the show is running and the player has a body, since each
            // light is placed relative to that body.
            if (!showScript.IsRunning || world.Player.Control == null)
            {
                return;
            }

            if (showLights)
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].Draw(spriteBatch, spriteSheet, world.Player.Control);
                }
            }
        }
    }

    /// <summary>
    /// One light fixed to the player's rim at a set angle, whose swing, colour, size and brightness
    /// pulse are eased values retargeted by their own repeating timers.
    /// </summary>
    class ConcertLight
    {
        /// <summary>
        /// Each eased value carries its own transition time and curve, which the Set methods
        /// overwrite to match the timer interval.
        /// </summary>
        EasedColor color = new EasedColor(2, new EaseFunction(Ease.quadEaseInOut));
        public EasedFloat rotationRange = new EasedFloat(2, new EaseFunction(Ease.quadEaseOut));
        public EasedFloat scale = new EasedFloat(2, new EaseFunction(Ease.quadEaseInOut));
        /// <summary>
        /// Brightness pulse: eased from 0 toward 1 over 0.375 with quadEaseIn each time beatTimer
        /// fires.
        /// </summary>
        public EasedFloat beat = new EasedFloat(PlanetDodger.beat, new EaseFunction(Ease.quadEaseIn));

        /// <summary>
        /// Angle in radians around the player where this light sits; Draw also uses it as the base
        /// of the light's facing.
        /// </summary>
        float rotationRelativeToPlayer;

        /// <summary>
        /// Public so PlanetDodger.Reset can re-arm them directly.
        /// </summary>
        public Timer colorTimer;
        public Timer rotationTimer;
        public Timer scaleTimer;
        public Timer beatTimer;

        float colorSpeed;
        float rotationSpeed;
        float scaleSpeed;

        /// <summary>
        /// Chooses what RotationTimerTick does: 0 and 1 alternate between the bounds, 2 eases to a
        /// random target, 3 jumps to a random value.
        /// </summary>
        int rotationHelper = 0;
        float rotationLower = 0;
        float rotationUpper = 1;

        /// <summary>
        /// Each light starts with a random colour and a centred swing; the beat timer is created
        /// with a float.MaxValue interval so pulses wait until a show event re-arms it.
        /// </summary>
        public ConcertLight(float rotationRelativeToPlayer)
        {
            this.rotationRelativeToPlayer = rotationRelativeToPlayer;
            color.AbsoluteValue = Funk.RandColor(100);
            rotationRange.AbsoluteValue = .5f;
            colorTimer = new Timer(ColorTimerTick, 10);
            rotationTimer = new Timer(RotationTimerTick, 10);
            scaleTimer = new Timer(ScaleTimerTick, 10);
            beatTimer = new Timer(BeatTimerTick, float.MaxValue);
        }

        /// <summary>
        /// Swings between the two bounds, with the ease time equal to the tick interval so each
        /// swing ends as the next tick starts; startOnUpper sets AbsoluteValue to the upper bound
        /// and Value to the lower, and mode 1 then makes the first tick target the upper bound
        /// again.
        /// </summary>
        public void SetRotation(float rotationSpeed, float lowerValue, float upperValue, bool startOnUpper)
        {
            this.rotationSpeed = rotationSpeed;
            rotationRange.TransitionTime = rotationSpeed;
            rotationTimer.Reset(rotationSpeed);
            rotationLower = lowerValue;
            rotationUpper = upperValue;
            if (startOnUpper)
            {
                rotationHelper = 1;
                rotationRange.AbsoluteValue = rotationUpper;
                rotationRange.Value = rotationLower;
            }
            else
            {
                rotationHelper = 0;
                rotationRange.AbsoluteValue = rotationLower;
                rotationRange.Value = rotationUpper;
            }
        }
        /// <summary>
        /// Random motion: with absolute the light jumps to a new random angle on every tick;
        /// otherwise it eases toward a fresh random target over the same interval.
        /// </summary>
        public void SetRotation(float rotationSpeed, bool absolute)
        {
            this.rotationSpeed = rotationSpeed;
            rotationRange.TransitionTime = rotationSpeed;
            rotationTimer.Reset(rotationSpeed);
            if (absolute)
            {
                rotationHelper = 3;
                rotationRange.AbsoluteValue = Funk.RandFloat();
            }
            else
            {
                rotationHelper = 2;
                rotationRange.Value = Funk.RandFloat();
            }
        }

        /// <summary>
        /// A fixed colour is set through AbsoluteValue, and both the transition time and the colour
        /// timer interval become float.MaxValue, so random recolouring stops.
        /// </summary>
        public void SetColor(Color absoluteColor)
        {
            colorSpeed = float.MaxValue;
            color.TransitionTime = colorSpeed;
            colorTimer.Reset(colorSpeed);
            color.AbsoluteValue = absoluteColor;
        }
        /// <summary>
        /// Picks a random colour target now and again on every tick, blending over the whole
        /// interval so colours drift continuously.
        /// </summary>
        public void SetColor(float colorSpeed)
        {
            this.colorSpeed = colorSpeed;
            color.TransitionTime = colorSpeed;
            colorTimer.Reset(colorSpeed);
            color.Value = Funk.RandColor(100);
        }

        /// <summary>
        /// Sets the scale target to 0.7 and stops random rescaling by giving the timer a
        /// float.MaxValue interval.
        /// </summary>
        public void SetScale()
        {
            scale.Value = .7f;
            scaleTimer.Reset(float.MaxValue);
        }
        /// <summary>
        /// Starts random rescaling at this interval; the current target is left unchanged until the
        /// first tick.
        /// </summary>
        public void SetScale(float scaleSpeed)
        {
            this.scaleSpeed = scaleSpeed;
            scale.TransitionTime = scaleSpeed;
            scaleTimer.Reset(scaleSpeed);
        }

        private float ColorTimerTick(float totalTime)
        {
            color.Value = Funk.RandColor(100);
            return totalTime;
        }
        /// <summary>
        /// Modes 0 and 1 flip each other, so successive ticks alternate between the lower and upper
        /// bound.
        /// </summary>
        private float RotationTimerTick(float totalTime)
        {
            switch (rotationHelper)
            {
                case 0:
                    rotationRange.Value = rotationLower;
                    rotationHelper = 1;
                    break;
                case 1:
                    rotationRange.Value = rotationUpper;
                    rotationHelper = 0;
                    break;
                case 2:
                    rotationRange.Value = Funk.RandFloat();
                    break;
                case 3:
                    rotationRange.AbsoluteValue = Funk.RandFloat();
                    break;
            }
            return totalTime;
        }
        private float ScaleTimerTick(float totalTime)
        {
            scale.Value = Funk.RandFloat();
            return totalTime;
        }
        /// <summary>
        /// Setting AbsoluteValue to 0 and then Value to 1 restarts the pulse on every beat.
        /// </summary>
        private float BeatTimerTick(float totalTime)
        {
            beat.AbsoluteValue = 0;
            beat.Value = 1;
            return totalTime;
        }

        /// <summary>
        /// Eased values are advanced before the timers, so a value retargeted by a tick starts
        /// easing on the next frame.
        /// </summary>
        public void Update(float elapsed)
        {
            color.Update(elapsed);
            rotationRange.Update(elapsed);
            scale.Update(elapsed);
            beat.Update(elapsed);

            colorTimer.Update(elapsed);
            rotationTimer.Update(elapsed);
            scaleTimer.Update(elapsed);
            beatTimer.Update(elapsed);
        }
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, Body player)
        {
            // Planets report their size through GetRadius scaled by the body, and other bodies use
            // the radius field, so the light sits on the visible edge.
            float radius = player.radius;
            if (player.bodyType == BodyType.Planet)
            {
                radius = ((Planet)player).GetRadius(player.scale);
            }
            Vector2 position = player.position + Funk.Polar(rotationRelativeToPlayer, radius);
            // The swing is centred on the light's angle minus 90 degrees: rotationRange 0 gives 0
            // - 54 = -54 degrees, 0.5 gives 54 - 54 = 0, and 1 gives 108 - 54 = +54 degrees.
            float rotation = rotationRelativeToPlayer - MathHelper.PiOver2 + (rotationRange.Value * MathHelper.Pi) * .6f - MathHelper.ToRadians(54);
            // Scale 0 draws at 1x and scale 1 at 1.2x; the beat likewise maps to 50% to 70% of the
            // colour.
            float lightScale = MathHelper.Lerp(1, 1.2f, scale.Value);
            float colorPercent = MathHelper.Lerp(.5f, .7f, beat.Value);
            spriteBatch.Draw(spriteSheet.Texture, position, spriteSheet.GetAnimRect((int)GameplaySheet.concert_light), color.Value * colorPercent, rotation, spriteSheet.GetAnimOrigin((int)GameplaySheet.concert_light), lightScale, SpriteEffects.None, 1);
        }
    }
}
