/*
 * Runs the two scripted endgame cutscenes. bigSuck pulls every remaining body into the player's
 * black hole. bigBang is a particle explosion that ends with the player respawned as an asteroid.
 * SetScripts must run before Update, because both script fields are null until it builds them.
 * Update then advances both scripts each frame, and the script steps drive the world's camera,
 * background fade, music, particle systems and game stage. bigSuck cancels itself if the player
 * stops being a black hole, and otherwise hands over to the big bang stage through the game's
 * controller.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;
using System;

namespace Solar2
{
    public class EndGame
    {
        World world;

        public Script bigBang;
        public Script bigSuck;

        public EndGame(World world)
        {
            this.world = world;
        }

        public void SetScripts()
        {
            bigBang = new Script(true);
            // The camera is placed at a fixed offset from the world start position, and the
            // background starts fully faded out.
            bigBang.Event(() =>
            {
                Vector2 startpos = World.Start_Position + new Vector2(320, 0);
                world.Player.SetCamera(startpos, 0.6f);
                world.SetBackgroundAbsoluteFade(0f);
                world.Music.PlayTrack("music_bigbang", false);
            });
            bigBang.Wait(2f);
            // The camera is set again here after the flash particle is spawned at the camera
            // centre.
            bigBang.Event(() =>
            {
                world.Particles.CutsceneParticles.NewParticle(world.Graphics.GetAnim("gameplay", 1), 0, ParticleAnimationType.Once, null, 
                    world.Camera.CameraCenter(), Vector2.Zero, 0f, 20f, 3.2f, Color.White, Color.White, new Vector2(0f), new Vector2(7f), SpriteEffects.None);
                Vector2 startpos = World.Start_Position + new Vector2(320, 0);
                world.Player.SetCamera(startpos, 0.6f);
            });
            bigBang.Wait(3f);
            // Spawns 5000 sparks from the camera centre in one burst while the background fades
            // back in over 6 seconds.
            bigBang.Event(() =>
            {

                Vector2 center = world.Camera.CameraCenter();
                for (int i = 0; i < 5000; i++)
                {
                    // The eased random value only scales distance, so distance stays between 0 and
                    // 1500; it becomes the lower bound passed to RandVector, whose upper bound
                    // stays 3000.
                    float distance = 1500 * Ease.quadEaseIn((float)Funk.R.NextDouble(), 0, 1, 1);
                    Vector2 endPos = Funk.RandVector(3000 - distance, 3000);
                    world.Particles.CutsceneSparkParticles.AddParticle(center, endPos, Color.White, 4f);
                }
                world.SetBackgroundFadeIn(6f);
            });
            // For 4 seconds BigBangObjectParticles runs each update and keeps streaming sparks and
            // stars.
            bigBang.UpdateEvent(4f, BigBangObjectParticles);
            bigBang.Wait(0.5f);
            bigBang.Event(BigBangOver);
            bigBang.EndBuild();
            bigSuck = new Script(true);
            bigSuck.Event(() =>
            {
                world.SetBackgroundFadeOut(4f);
                world.Music.PlayTrack("music_bigcrunch", false);
            });
            // This step runs over 3 seconds, and its body only acts on frames where
            // frameRate60Trigger is set.
            bigSuck.UpdateEvent(3f, (float elapsed, float time) =>
            {
                if (world.frameRate60Trigger == false)
                    return;
                // If the player is no longer a black hole, the cutscene is cancelled: the
                // background returns, the script aborts, the stage resets and ambient music
                // resumes.
                if (!world.Player.isType(BodyType.BlackHole))
                {
                    world.SetBackgroundFadeIn(1f);
                    bigSuck.Abort();
                    world.God.GameStage = GameStage.None;
                    world.Music.PlayAmbient();
                    return;
                }
                Anim arrow = world.Graphics.GetAnim("gameplay", 1);
                for (int i = 0; i < 5; i++)
                {
                    // Each arrow gets an offset from the player to a point beyond the screen edge
                    // at a random angle, and starts from that offset scaled by minus 0.8 to 2.
                    Vector2 centerpoint = world.Camera.BeyondScreen(world.Player.Control.Position, Funk.RandAngle(), 100) - world.Player.Control.Position;
                    float scale = Funk.RandFloat(0.8f, 2f);
                    Vector2 initialPosition = centerpoint * -scale;
                    world.Particles.CutsceneParticles.NewSimpleParticle(arrow, world.Player.Control, centerpoint, initialPosition, 4f, 1 / scale, Color.White, 1f, 0f, 6f, 2f, SpriteEffects.None);
                }

                // Only the first entry of each list is absorbed per triggered frame, so bodies
                // vanish one at a time rather than all at once.
                BlackHole bh = world.Player.Control as BlackHole;
                if (world.allPlanets.Count > 0)
                {
                    bh.Absorb(world.allPlanets[0]);
                }
                if (world.allStars.Count > 0)
                {
                    bh.Absorb(world.allStars[0]);
                }
                if (world.allAsteroids.Count > 0)
                {
                    bh.Absorb(world.allAsteroids[0]);
                }
                if (world.allShips.Count > 0)
                {
                    bh.AbsorbShip(world.allShips[0]);
                }
            });
            bigSuck.Wait(2f);
            // This check repeats the same cancel path, because the player may have changed body
            // during the 2-second wait.
            bigSuck.Event(() =>
            {
                if (!world.Player.isType(BodyType.BlackHole))
                {
                    world.SetBackgroundFadeIn(1f);
                    bigSuck.Abort();
                    world.God.GameStage = GameStage.None;
                    world.Music.PlayAmbient();
                    return;
                }
                BlackHole bh = world.Player.Control as BlackHole;
                // These loops count down from the end, which keeps each index valid if absorbing
                // removes the entry from its list.
                for (int i = world.allPlanets.Count - 1; i >= 0; i--)
                {
                    bh.Absorb(world.allPlanets[i]);
                }
                for (int i = world.allStars.Count - 1; i >= 0; i--)
                {
                    bh.Absorb(world.allStars[i]);
                }
                for (int i = world.allAsteroids.Count - 1; i >= 0; i--)
                {
                    bh.Absorb(world.allAsteroids[i]);
                }
                for (int i = world.blackHoles.objects.Count - 1; i >= 0; i--)
                {
                    bh.Absorb(world.blackHoles.objects[i]);
                }
                for (int i = world.allShips.Count - 1; i >= 0; i--)
                {
                    bh.AbsorbShip(world.allShips[i]);
                }

                // Player control is cleared once everything is absorbed, so the final step starts
                // the big bang with no controlled body.
                world.Player.SetControl(null);
            });
            bigSuck.Wait(2f);
            bigSuck.Event(() =>
            {
                world.God.BeginEndgame(GameStage.BigBang);
            });
            bigSuck.EndBuild();
        }

        public void Update(float elapsed)
        {
            bigBang.Update(elapsed);
            bigSuck.Update(elapsed);
        }

        /// <summary>
        /// Called by the bigBang UpdateEvent. Up to scriptTime 3 it emits 160 sparks per triggered
        /// frame, then fades them out linearly. For example, at 3.5 t is 0.5, giving 80 sparks at
        /// half-white, and at 4 it gives none.
        /// </summary>
        public void BigBangObjectParticles(float elapsed, float scriptTime)
        {
            if (world.frameRate60Trigger == false)
                return;
            Vector2 center = world.Camera.CameraCenter();
            int numParticles = 160;
            if (scriptTime > 3f)
            {
                float t = (scriptTime - 3f) / 1f;
                numParticles = 160 - (int)(t * 160);
            }
            Color color = Color.White;
            if (scriptTime > 3f)
            {
                float t = (scriptTime - 3f) / 1f;
                color = Color.White * (1 - t);
            }
            for (int i = 0; i < numParticles; i++)
            {
                Vector2 endPos = Funk.RandVector(0, 2600f);
                world.Particles.CutsceneSparkParticles.AddParticle(center, endPos, color, 4f);
            }
            // Stars spawn only between 0.2 and 3.5. Two of the three random cases give Blue, so
            // Blue comes up twice as often as Yellow.
            if (scriptTime > 0.2f && scriptTime < 3.5f)
            {
                StarColorType starType = StarColorType.None;
                switch (Funk.R.Next(3))
                {
                    case 0:
                        starType = StarColorType.Blue;
                        break;
                    case 1:
                        starType = StarColorType.Blue;
                        break;
                    case 2:
                        starType = StarColorType.Yellow;
                        break;
                }
                MakeStar(starType, center, Funk.RandFloat(0.3f, 0.9f));
            }
            // The camera is pinned each triggered frame so it stays on the same point for the
            // whole sequence.
            Vector2 startpos = World.Start_Position + new Vector2(320, 0);
            world.Player.SetCamera(startpos, 0.6f);
        }

        /// <summary>
        /// Emits one glow particle and 12 star particles that travel together from startPosition.
        /// time is both the particle lifetime and a divisor of the travel vector, so a short-lived
        /// star goes farther: 0.3 scales the vector by about 3.3, 0.9 by about 1.1.
        /// </summary>
        public void MakeStar(StarColorType starType, Vector2 startPosition, float time)
        {
            SpriteSheet sheet = world.Graphics.GetSheetOnName("gameplay");
            Vector2 endpos = Funk.RandVector(1300) / time;
            float size = 0.35f;
            // This random size in 0.2 to 0.5 replaces the 0.35 set just above, and each particle
            // grows from a tenth of it to the full size.
            size = Funk.RandFloat(0.2f, 0.5f);
            Anim anim = sheet.GetAnim((int)GameplaySheet.sun_glow);
            // The glow colour is the type's glow colour moved 30% toward white, then multiplied by
            // 0.8.
            Color color = Color.Lerp(Star.GlowColorOnType(starType), Color.White, 0.3f) * 0.8f;
            world.Particles.StarAbsorbParticles.NewSimpleParticle(anim, null,
                startPosition, endpos, 0f, time, color, 1f, 1f, size * 0.1f * 1.8f, size * 1.8f, SpriteEffects.None);
            for (int i = 0; i < 12; i++)
            {
                // Colours step from white at i = 0 toward the star colour; i = 6 gives a half-way
                // blend, and the last reaches 11/12.
                float amount = i / 12f;
                Color color2 = Color.Lerp(Color.White, Star.StarColorOnType(starType), amount);
                world.Particles.StarAbsorbParticles.NewSimpleParticle(sheet.GetAnim((int)GameplaySheet.star_particle), null,
                    startPosition, endpos, Funk.RandAngle(), time, color2, 1f, 1f, size * 0.1f, size, SpriteEffects.None);
            }
        }

        /// <summary>
        /// Final step of bigBang. It records Asteroid as a played body, respawns the player as an
        /// asteroid, clears the game stage and scatters 30 slowly drifting asteroids beyond the
        /// screen.
        /// </summary>
        public void BigBangOver()
        {
            if (!Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Asteroid))
            {
                Main.CurrentSaveGame.bodiesPlayedAs.Add(BodyType.Asteroid);
            }

            world.Player.ManualRespawnPlayer(BasicPlayerRespawn.Asteroid);
            world.God.GameStage = GameStage.None;
            world.WorldObjectives.BeginSpeedCycle();
            for (int i = 0; i < 30; i++)
            {
                Vector2 position = world.Camera.BeyondScreen(world.Camera.CameraCenter(), Funk.RandAngle(), Funk.RandFloat(200f, 1700f));
                Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, position, AsteroidType.Normal);
                asteroid.velocity = Funk.RandVector(10f, 30f);
            }
            // Forces a garbage collection once the cutscene's bodies and particles have been
            // replaced.
            GC.Collect();
            // The first run only marks the intro cutscene complete. Later runs queue the
            // missions_bigcrunch message unless god mode is already unlocked, either normally or
            // with cheats.
            if (!MissionData.IsCompleted("m_introCutscene"))
            {
                MissionData.SetCompleted("m_introCutscene", true, false);
            }
            else
            {
                if (!Main.CurrentSaveGame.godModeUnlocked && !Main.CurrentSaveGame.godModeUnlockedWithCheats)
                {
                    world.God.Missions.AddTimedMessageToQueue(0, 3, Strung.Get("missions_bigcrunch"), 16f, null);
                }
            }
        }
    }
}
