/*
 * Plays the closing sequence of the story. A full-screen animation runs over the game while a new
 * star system is built around the start position, then the animation gives way to a zoom onto one
 * planet and control is handed back to the player. The constructor loads the animation and builds
 * a one-shot Script. Play restarts both, and Update advances them together, releasing the script's
 * hold step once the animation reports it has finished. newPlanet and newStar carry bodies from
 * the build step to the later steps, and the final step sets god-mode unlock flags on the current
 * save and trips objectives.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Power;
using PowerRuntime;

namespace Solar2
{
    public class FinalCutscene : IDrawableObject
    {
        /// <summary>
        /// Camera zoom the reveal starts from before it eases in on the new planet.
        /// </summary>
        const float startZoomValue = 700f;

        World world;
        bool isPlaying;
        public Script cutsceneScript;
        public FlashAnimation animation;
        Planet newPlanet;
        Body newStar;
        /// <summary>
        /// Draw shows the animation only while this is true; the reveal step turns it off.
        /// </summary>
        bool showAnimation = true;
        float zoomValue;

        public FinalCutscene(World world, ContentManager content)
        {
            this.world = world;
            animation = new FlashAnimation(content.Load<FlashAnimationContent>("Cutscenes/cutscene_animation"), 60);
            // Each sheet the animation names is loaded and added to the world graphics first,
            // because InitializeGraphics is then called with that same graphics.
            string[] neededSheets = animation.GetSheetsUsed();
            for (int i = 0; i < neededSheets.Length; i++)
            {
                world.Graphics.AddSheet(content.Load<SpriteSheetRuntime.SpriteSheet>("Cutscenes/" + neededSheets[i]));
            }
            animation.InitializeGraphics(world.Graphics);
            SetScripts();
        }

        /// <summary>
        /// Builds the step sequence once, and Play only restarts it, so these delegates read
        /// newPlanet and newStar when they run, not when they are built.
        /// </summary>
        public void SetScripts()
        {
            cutsceneScript = new Script(true);

            cutsceneScript.Wait(5f);
            // Runs 5 seconds in, under the animation. It takes control from the player, clears
            // offscreen objects, hides mission indicators and the left panel, and builds the new
            // system at World.Start_Position while the camera points 10000 units away on each
            // axis.
            cutsceneScript.Event(delegate
            {
                world.Player.SetControl(null);
                world.DespawnAllOffscreen(-10000f);
                world.God.Missions.ClearAllMissionIndicators();
                if (world.LeftInterface.InterfaceVisible) world.LeftInterface.Toggle();
                world.Player.SetCamera(World.Start_Position + new Vector2(10000f, 10000f), 0.4f);

                world.SetBackgroundAbsoluteFade(0f);
                float orbitDist;
                // orbitDist comes out of the star and is passed by ref to every planet, so each
                // planet is placed further out than the last; the large planet with evolving life
                // is the third of five.
                newStar = world.God.Create.createCustomStar(World.Start_Position, 1,
                    Create.RandLargeStarMass, out orbitDist);
                for (int i = 0; i < 2; i++)
                {
                    world.God.Create.createCustomPlanet(newStar, ref orbitDist,
                    Create.RandSmallPlanetMass, Create.EmptyLife, 0);
                }
                newPlanet = world.God.Create.createCustomPlanet(newStar, ref orbitDist,
                    Create.RandLargePlanetMass, Create.EvolvingLife, 1);
                for (int i = 0; i < 2; i++)
                {
                    world.God.Create.createCustomPlanet(newStar, ref orbitDist,
                    Create.RandSmallPlanetMass, Create.EmptyLife, 0);
                }
                // The planet's life is rebuilt from the evolving template with evolution time set
                // to the full total and phase 0. Its build queue then holds only a turret with a
                // 100000 time until the reveal replaces it.
                Create.EvolvingLife(ref Create.TempLifeValues);
                Create.TempLifeValues.evolutionTime = GameStats.Life_TotalEvolutionTime;
                Create.TempLifeValues.phase = 0;
                newPlanet.life.SetLife(ref Create.TempLifeValues);
                newPlanet.life.queue.Clear();
                newPlanet.life.AddToQueue(100000f, LifeBuildType.Turret);

                world.Player.SetCamera(World.Start_Position, 0.4f);
            });
            // The script waits here until Update sees that the animation has finished and skips
            // past this hold.
            cutsceneScript.Hold();
            // Reveal step: the background returns to full, the planet's queue restarts with an 8
            // second turret and its turret and ship slots are filled, the camera jumps to
            // startZoomValue on the planet, and the animation is hidden.
            cutsceneScript.Event(delegate
            {
                world.SetBackgroundAbsoluteFade(1f);
                newPlanet.life.queue.Clear();
                newPlanet.life.queueTime = 0f;
                newPlanet.life.AddToQueue(8f, LifeBuildType.Turret);
                newPlanet.life.FillTurretSlots();
                newPlanet.life.FillShipSlots();

                world.Camera.SetCamera(newPlanet.position, startZoomValue);
                showAnimation = false;

                GC.Collect();
            });

            // Over 1 second, eases the zoom from startZoomValue toward 0.65 and keeps the camera
            // on the planet each frame.
            cutsceneScript.UpdateEvent(1f, delegate(float elapsed, float time)
            {
                zoomValue = MathHelper.Lerp(startZoomValue, 0.65f, Ease.quadEaseOut((time / 1f), 0, 1f, 1f));
                world.Camera.SetCamera(newPlanet.position, zoomValue);
            });

            // Final step: control passes to the new star at zoom 0.65, the stored bodies are
            // dropped, the game stage returns to None, and clearing isPlaying stops Update and
            // Draw.
            cutsceneScript.Event(delegate
            {
                world.Player.SetCamera(newPlanet.position, 0.65f);
                world.Player.SetControl(newStar);
                newPlanet = null;
                newStar = null;
                world.God.GameStage = GameStage.None;
                isPlaying = false;

                // With neither flag set, finishing the whole story sets both flags, and otherwise
                // only the cheats flag is set. Both paths then queue the second unlock message and
                // save when the game is the full version.
                if (!Main.CurrentSaveGame.godModeUnlocked && !Main.CurrentSaveGame.godModeUnlockedWithCheats)
                {
                    if (MissionTrees.StoryAllMissionsComplete(false))
                    {
                        Main.CurrentSaveGame.godModeUnlocked = true;
                        Main.CurrentSaveGame.godModeUnlockedWithCheats = true;
                        world.God.Missions.AddTimedMessageToQueue(0, -1,
                            Power.Strung.Get("missions_godmodeunlocked_1_1"), 8f);
                        world.WorldObjectives.TryTripObjective("o_iDontSuck");
                    }
                    else
                    {
                        Main.CurrentSaveGame.godModeUnlockedWithCheats = true;
                        world.God.Missions.AddTimedMessageToQueue(0, -1,
                            Power.Strung.Get("missions_godmodeunlocked_1_2"), 12f);
                    }
                    world.God.Missions.AddTimedMessageToQueue(0, -1,
                        Power.Strung.Get("missions_godmodeunlocked_2"), 20f);
                    if (Main.IsFullVersion)
                        world.epsilon.SaveGame(false);
                }
                else if (Main.CurrentSaveGame.godModeUnlockedWithCheats && !Main.CurrentSaveGame.godModeUnlocked)
                {
                    // Here only the cheats flag was set before. Completing the story now sets the
                    // full flag too and saves; otherwise the cheat message is shown again.
                    if (MissionTrees.StoryAllMissionsComplete(false))
                    {
                        Main.CurrentSaveGame.godModeUnlocked = true;
                        Main.CurrentSaveGame.godModeUnlockedWithCheats = true;
                        world.WorldObjectives.TryTripObjective("o_iDontSuck");
                        world.God.Missions.AddTimedMessageToQueue(0, -1,
                            Power.Strung.Get("missions_godmodeunlocked_cheatbeaten"), 8f);
                        if (Main.IsFullVersion)
                            world.epsilon.SaveGame(false);
                    }
                    else
                    {
                        world.God.Missions.AddTimedMessageToQueue(0, -1,
                            Power.Strung.Get("missions_godmodeunlocked_cheat"), 12f);
                    }
                    
                }
                // Tripped every time the cutscene finishes, whatever the unlock state.
                world.WorldObjectives.TryTripObjective("o_entity");
            });

            cutsceneScript.EndBuild();
        }

        /// <summary>
        /// Resets the animation and the script and starts the final music track; newPlanet is
        /// cleared so that the build step supplies a fresh one.
        /// </summary>
        public void Play()
        {
            newPlanet = null;
            showAnimation = true;
            animation.Reset();
            cutsceneScript.Start();
            isPlaying = true;
            world.Music.PlayTrack("music_finalcutscene", false);
        }

        public void Update(float elapsed)
        {
            if (!isPlaying) return;

            cutsceneScript.Update(elapsed);
            animation.Update(elapsed);

            // The hold is only released once both conditions are true, so the reveal never starts
            // before the animation ends.
            if (animation.AnimationFinished && cutsceneScript.IsHolding())
            {
                cutsceneScript.SkipElement();
            }
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {
            // Nothing is drawn after the reveal step hides the animation.
            if (!isPlaying || !showAnimation) return;

            // The animation is drawn with the screen matrix for the current zoom factor rather
            // than the world camera matrix.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null,
                null, null, (world.epsilon.Main as Main).GetScreenMatrix(WorldCamera.ZoomFactor));
            animation.Draw(spriteBatch, spriteSheet);
            spriteBatch.End();
        }
    }
}
