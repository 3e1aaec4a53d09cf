/*
 * Draws the left-side info panel for one monitored body, which is either the player's controlled
 * body or a moon directly in its orbit. Update checks that choice again each frame, eases the
 * shown mass toward the real mass, and moves the progress, shield, evolution and XP bars. Draw
 * then paints a targeting sprite in world space, followed by the panel through a
 * scale-and-translate matrix whose x offset slides with the eased visibility value. Toggle and the
 * Cycle methods change visibility and the monitored body. SetViewport is static and fixes the
 * shared InterfacePosition and InterfaceScale that Draw reads. The special asteroid icons come
 * from a private pool, filled in the constructor with one display asteroid per special type.
 */
using Power;

namespace Solar2 {
    public class LeftInterface : Power.IDrawableObject {
        #region PROPERTIES

        private World world;

        /// <summary>
        /// The body whose stats are shown. IsLegitMonitor treats it as valid only when it is
        /// null-free and is either the player's Control or a body whose ownOrbit parent is Control.
        /// </summary>
        private Body monitor;

        private Power.TextBox systemTitleText;

        private Power.TextBox massText;

        private Power.TextBox massNumberText;

        private Power.TextBox progressText;

        private Power.TextBox shieldText;

        private Power.TextBox evolutionText;

        private Power.TextBox XPText;

        private Power.TextBox killsText;

        private Power.TextBox killsNumberText;

        private Power.TextBox totalPlanetsText;

        private Power.TextBox totalPlanetsNumberText;

        private Power.TextBox specialAsteroidCountText;

        /// <summary>
        /// Eased copy of monitor.mass, so the mass number counts toward a new value over a few
        /// frames instead of jumping.
        /// </summary>
        private Power.DynamicEasedFloat monitorMass = new Power.DynamicEasedFloat(5);

        private ProgressBar progressBar = new ProgressBar(false, Microsoft.Xna.Framework.Color.White);

        private ProgressBar shieldBar = new ProgressBar(false, Microsoft.Xna.Framework.Color.LightSkyBlue);

        private ProgressBar evolutionBar = new ProgressBar(false, Microsoft.Xna.Framework.Color.White);

        private ProgressBar XPBar = new ProgressBar(false, Microsoft.Xna.Framework.Color.White);

        /// <summary>
        /// Set to 1 and then aimed at 0 each time the selection changes. The targeting sprite
        /// therefore flashes and fades with a quint ease-in.
        /// </summary>
        private Power.EasedFloat targeterAlpha = new Power.EasedFloat(4f, Power.Ease.quintEaseIn);

        /// <summary>
        /// 0 means hidden and 1 means shown. Draw uses it both as the panel alpha and as the slide
        /// factor in the x translation.
        /// </summary>
        private Power.EasedFloat transition = new Power.EasedFloat(0.2f, Power.Ease.quadEaseOut);

        /// <summary>
        /// Holds only the display asteroids built in the constructor, one per special type. It
        /// never holds gameplay bodies.
        /// </summary>
        private Power.PooledDepthContainer<Asteroid> specialAsteroidPool = new Power.PooledDepthContainer<Asteroid>();

        /// <summary>
        /// Maps each special asteroid type to its display body in specialAsteroidPool.
        /// AsteroidComparer supplies the key comparison.
        /// </summary>
        private System.Collections.Generic.Dictionary<AsteroidType, Body> specialAsteroids = new System.Collections.Generic.Dictionary<AsteroidType, Body>(20, AsteroidComparer.Instance);

        private bool isVisible;

        public bool InterfaceVisible {
            #region GET
            get {
                return isVisible;
            }
            #endregion
        }

        // EXTRA STUFF
        private Power.ParticleCPUSystem BodyExtraParticles;

        /// <summary>
        /// Static, so every LeftInterface shares one screen offset and scale, and SetViewport must
        /// run before Draw gives them their viewport-based values.
        /// </summary>
        public static Microsoft.Xna.Framework.Vector2 InterfacePosition = new Microsoft.Xna.Framework.Vector2(100);

        public static float InterfaceScale = 1f;

        #endregion

        public LeftInterface(World world) {
            this.world = world;

            // Fonts are looked up by key in the loaded font content. A missing key fails in this
            // constructor.
            var smallFont = world.epsilon.Main.FontsContent["venus_10_1"];
            var largeFont = world.epsilon.Main.FontsContent["venus_12"];
            Microsoft.Xna.Framework.Color descriptionColor = new Microsoft.Xna.Framework.Color(200, 200, 200);
            Microsoft.Xna.Framework.Vector2 basicScale = new Microsoft.Xna.Framework.Vector2(0.8f, 1f);

            // All positions below are in panel-local units. Draw's transform matrix scales them by
            // InterfaceScale and moves them to the panel's screen position.
            systemTitleText = new Power.TextBox(largeFont, null, Microsoft.Xna.Framework.Vector2.One) { Position = new Microsoft.Xna.Framework.Vector2(30, 15), };

            massNumberText = new Power.TextBox(largeFont, null, Microsoft.Xna.Framework.Vector2.One) { Position = new Microsoft.Xna.Framework.Vector2(150, 67), };

            massText = new Power.TextBox(smallFont, Power.Strung.Get("interface_mass"), basicScale) { Position = new Microsoft.Xna.Framework.Vector2(150, 50), Color = descriptionColor };

            progressText = new Power.TextBox(smallFont, null, basicScale) { Position = new Microsoft.Xna.Framework.Vector2(150, 93), Color = descriptionColor };

            shieldText = new Power.TextBox(smallFont, Power.Strung.Get("interface_shield"), basicScale) { Position = new Microsoft.Xna.Framework.Vector2(150, 123), Color = descriptionColor };

            evolutionText = new Power.TextBox(smallFont, Power.Strung.Get("interface_evolution"), basicScale) { Position = new Microsoft.Xna.Framework.Vector2(20, 172), Color = descriptionColor };

            XPText = new Power.TextBox(smallFont, Power.Strung.Get("interface_xp"), basicScale) { Position = new Microsoft.Xna.Framework.Vector2(20, 172), Color = descriptionColor };

            killsText = new Power.TextBox(smallFont, Power.Strung.Get("interface_kills"), basicScale) { Position = new Microsoft.Xna.Framework.Vector2(20, 192), Color = descriptionColor };

            killsNumberText = new Power.TextBox(largeFont, null, basicScale) { Position = new Microsoft.Xna.Framework.Vector2(140, 191), Color = Microsoft.Xna.Framework.Color.White };

            totalPlanetsText = new Power.TextBox(smallFont, Power.Strung.Get("interface_planets"), basicScale) { Position = new Microsoft.Xna.Framework.Vector2(20, 172), Color = descriptionColor };

            totalPlanetsNumberText = new Power.TextBox(largeFont, null, basicScale) { Position = new Microsoft.Xna.Framework.Vector2(140, 171), Color = Microsoft.Xna.Framework.Color.White };

            // Starts at zero and right-aligned, but DrawSpecialAsteroids sets the alignment to
            // Left and moves the position for every count it prints.
            specialAsteroidCountText = new Power.TextBox(smallFont, null, basicScale, 0f, Power.TextBoxAlign.Right) { Position = Microsoft.Xna.Framework.Vector2.Zero, Color = Microsoft.Xna.Framework.Color.White };

            systemTitleText.SetOutline(1f, MenuScreen.OutlineColor);
            massNumberText.SetOutline(1f, MenuScreen.OutlineColor);
            totalPlanetsNumberText.SetOutline(1f, MenuScreen.OutlineColor);
            specialAsteroidCountText.SetOutline(1f, MenuScreen.OutlineColor);
            killsNumberText.SetOutline(1f, MenuScreen.OutlineColor);

            // Setting both the absolute and target values to 0 makes the panel start fully hidden
            // with no easing from a default value.
            transition.AbsoluteValue = 0;
            transition.Value = 0;

            targeterAlpha.AbsoluteValue = 0;
            targeterAlpha.Value = 0;

            // The pool gets exactly as many asteroids as there are special types, so the setup
            // loop below takes one per type from it.
            Asteroid[] asteroids = new Asteroid[SpecialAsteroidContainer.AllSpecialAsteroids.Count];
            for (int i = 0; i < asteroids.Length; i++) {
                asteroids[i] = new Asteroid(null, world.Graphics, specialAsteroidPool);
            }

            specialAsteroidPool.FillPool(asteroids);

            #region StandardAsteroidSetup
            for (int i = 0; i < SpecialAsteroidContainer.AllSpecialAsteroids.Count; i++) {
                // NewAsteroid draws from specialAsteroidPool and gives the asteroid the special
                // type i. The result is then stored under that type for drawing.
                var asteroid = Asteroid.NewAsteroid(specialAsteroidPool, Microsoft.Xna.Framework.Vector2.Zero, SpecialAsteroidContainer.AllSpecialAsteroids[i]);

                asteroid.missionObject = true;

                specialAsteroids.Add(SpecialAsteroidContainer.AllSpecialAsteroids[i], asteroid);
            }
            #endregion

            BodyExtraParticles = new Power.ParticleCPUSystem(100);
        }

        /// <summary>
        /// Scales the panel offset for the current viewport. For 1280x720 and up, widthLerp is 0 at
        /// width 1280 and 1 at 1920, and InterfaceScale stays 1. For example, width 1600 gives 0.5,
        /// so X = floor(20 + 30) = 50 and Y = floor(40 + 20) = 60. Widths above 1920 push widthLerp
        /// past 1 and keep moving the panel inward. Smaller viewports scale the base offset (20,
        /// 40) and the size by the ratio to 1280x720. For example, 1024x576 gives X 16, Y 32 and
        /// scale 0.8.
        /// </summary>
        public static void SetViewport(Microsoft.Xna.Framework.Graphics.Viewport viewport) {
            if(viewport.Width >= 1280 && viewport.Height >= 720) {
                float widthLerp = (viewport.Width - 1280f) / (1920 - 1280);

                InterfacePosition.X = (int)System.Math.Floor(20 + (widthLerp * 60));
                InterfacePosition.Y = (int)System.Math.Floor(40 + (widthLerp * 40));
                InterfaceScale = 1;
            } else {
                // Not at aspect ratio
                InterfacePosition.X = (int)System.Math.Floor(20 * viewport.Width / 1280f);
                InterfacePosition.Y = (int)System.Math.Floor(40 * viewport.Height / 720f);
                InterfaceScale = 1f * viewport.Height / 720;
            }
        }

        /// <summary>
        /// Flips visibility. Pairing an absolute value with a target value makes the transition
        /// ease from the current end to the other end rather than snap. Turning the panel on also
        /// flashes the targeter when the player controls a star or multistar that has moons. Each
        /// toggle also toggles the world indicators and bounding areas, tells the missions, and
        /// stores the new state in the current save game.
        /// </summary>
        public void Toggle() {
            if(isVisible) {
                isVisible = false;
                transition.AbsoluteValue = 1f;
                transition.Value = 0f;
            } else {
                isVisible = true;
                transition.AbsoluteValue = 0f;
                transition.Value = 1f;

                if(world.Player.Control != null && (world.Player.isType(BodyType.Star) || world.Player.isType(BodyType.MultiStar))) {
                    if(world.Player.Control.moonOrbits.Count > 0) {
                        targeterAlpha.AbsoluteValue = 1f;
                        targeterAlpha.Value = 0f;
                    }
                }
            }

            world.Indicators.Toggle();
            world.BoundingAreas.Toggle();

            world.God.Missions.InterfaceToggled();

            Main.CurrentSaveGame.interfaceVisible = this.isVisible;
        }

        /// <summary>
        /// Cycling always shows the panel first, so the selection change can be seen.
        /// </summary>
        public void Cycle(bool up) {
            if(!isVisible) Toggle();
            CycleSystem(up, false);
        }

        public void CyclePlanets(bool up) {
            if(!isVisible) Toggle();
            CycleSystem(up, true);
        }

        /// <summary>
        /// DefaultMonitor returns true when the monitor is fixed by the control's type, and in that
        /// case there is nothing to step through. For a Star the star itself is a stop between its
        /// last and first moon. With moons [A, B, C] and monitor C, stepping up finds index 2, and
        /// 3 &gt;= 3 picks the star. The next step up from the star picks A. For a MultiStar the
        /// control itself is never a stop, and the index wraps straight from last to first. When
        /// onlyPlanets is set, the loop keeps stepping until it reaches a planet. If
        /// PlanetsInOrbit() reports none, the loop stops after one step.
        /// </summary>
        public void CycleSystem(bool up, bool onlyPlanets) {
            if(DefaultMonitor() == true) return;
            if(IsLegitMonitor() == false) SetLegitMonitor();

            do {
                if(monitor == world.Player.Control) {
                    if(up) monitor = world.Player.Control.moonOrbits[0].moon;
                    else monitor = world.Player.Control.moonOrbits[world.Player.Control.moonOrbits.Count - 1].moon;
                } else {
                    // The current moon is found through its own orbit object, because moonOrbits
                    // holds orbits rather than bodies.
                    int index = world.Player.Control.moonOrbits.IndexOf(monitor.ownOrbit);

                    if(world.Player.Control.bodyType == BodyType.Star) {
                        if(up) {
                            // Since star's orbit doesnt contain the star itself
                            if(index + 1 >= world.Player.Control.moonOrbits.Count) monitor = world.Player.Control;
                            else monitor = world.Player.Control.moonOrbits[index + 1].moon;
                        } else {
                            if(index - 1 < 0) monitor = world.Player.Control;
                            else monitor = world.Player.Control.moonOrbits[index - 1].moon;
                        }
                    } else {
                        if(up) {
                            if(index + 1 >= world.Player.Control.moonOrbits.Count) monitor = world.Player.Control.moonOrbits[0].moon;
                            else monitor = world.Player.Control.moonOrbits[index + 1].moon;
                        } else {
                            if(index - 1 < 0) monitor = world.Player.Control.moonOrbits[world.Player.Control.moonOrbits.Count - 1].moon;
                            else monitor = world.Player.Control.moonOrbits[index - 1].moon;
                        }
                    }
                }
            } while(onlyPlanets && world.Player.Control.PlanetsInOrbit() > 0 && monitor.bodyType != BodyType.Planet);

            // Every change of selection restarts the targeter flash.
            targeterAlpha.AbsoluteValue = 1f;
            targeterAlpha.Value = 0;
        }

        public void AbsorbSelected() {
            // Nothing happens with no selection or when the selection is the player's own body.
            // Otherwise the parent that owns the selected body's orbit handles the absorb.
            if(monitor == null || world.Player.isControl(monitor)) return;

            if(monitor.ownOrbit != null) monitor.ownOrbit.parent.AbsorbSelected(monitor);
        }

        public void Update(float elapsed) {
            // DefaultMonitor is called here for its side effect of assigning the monitor. Only
            // when it leaves the choice open is an invalid monitor replaced by SetLegitMonitor.
            if(!DefaultMonitor() && world.Player.Control != null && !IsLegitMonitor()) SetLegitMonitor();

            if(monitor != null) {
                if(monitor.bodyType == BodyType.Planet) {
                    Planet monitorPlanet = monitor as Planet;
                    // The evolution bar is evolutionTime as a fraction of
                    // GameStats.Life_TotalEvolutionTime. The XP bar is experience over max
                    // experience.
                    evolutionBar.UpdateProgress(monitorPlanet.life.evolutionTime / GameStats.Life_TotalEvolutionTime);
                    XPBar.UpdateProgress(monitorPlanet.life.xp.Experience / monitorPlanet.life.xp.MaxExperience);
                }

                monitorMass.Value = monitor.mass;
                progressBar.UpdateProgress(GetMonitorProgressRatio());

                // Make sure after some time, value is equal for multiplayer sync issues
                if(System.Math.Abs(monitorMass.Value - monitorMass.AbsoluteValue) < 0.1f) monitorMass.AbsoluteValue = monitorMass.AbsoluteValue;

                // The shield bar only receives new progress while a shield is active, and its
                // ratio is clamped to 0..1 before being passed in.
                if(monitor.shield != null && monitor.shield.ShieldActive) {
                    shieldBar.UpdateProgress(Microsoft.Xna.Framework.MathHelper.Clamp(monitor.shield.ShieldRatio, 0f, 1f));
                }
            }

            // The display asteroids and their particles only advance while the panel is shown.
            if(isVisible) {
                for(int i = 0; i < specialAsteroidPool.objects.Count; i++) {
                    specialAsteroidPool.objects[i].Update(elapsed, BodyExtraParticles);
                }

                BodyExtraParticles.Update(elapsed);
            }

            // The eased values update every frame even when hidden, so the fade-out and bar easing
            // finish after the panel is toggled off.
            monitorMass.Update(elapsed);
            progressBar.Update(elapsed);

            shieldBar.Update(elapsed);
            shieldBar.Update(elapsed);
            evolutionBar.Update(elapsed);
            XPBar.Update(elapsed);

            transition.Update(elapsed);
            targeterAlpha.Update(elapsed);
        }

        /// <summary>
        /// Returns true when the monitor has no choice: with no Control it is cleared, and
        /// asteroids, planets, black holes and moonless stars monitor themselves. A star with moons
        /// and a multistar return false and leave the monitor as it is. Any other body type throws.
        /// </summary>
        public bool DefaultMonitor() {
            if(world.Player.Control != null) {
                switch(world.Player.Control.bodyType) {
                    case BodyType.Asteroid: case BodyType.Planet: case BodyType.BlackHole:
                        monitor = world.Player.Control;
                        return true;
                    case BodyType.Star:
                        if(world.Player.Control.moonOrbits.Count == 0) {
                            monitor = world.Player.Control;
                            return true;
                        } else return false;
                    case BodyType.MultiStar:
                        return false;
                    default:
                        throw new System.Exception("Cannot be here in default monitor");
                }
            } else {
                monitor = null;
                return true;
            }
        }

        public bool IsLegitMonitor() {
            if(monitor == null) return false;
            if(monitor == world.Player.Control) return true;

            if(monitor.ownOrbit == null) return false;

            if(monitor.ownOrbit.parent != world.Player.Control) return false;

            return true;
        }

        /// <summary>
        /// With no Control the monitor is cleared. A MultiStar gets its first moon of type Star, or
        /// null if it has none. Every other type monitors the controlled body itself.
        /// </summary>
        public void SetLegitMonitor() {
            if(world.Player.Control == null) {
                monitor = null;
                return;
            }

            if(world.Player.Control.bodyType == BodyType.MultiStar) {
                monitor = null;
                for(int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
                    if(world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Star) {
                        monitor = world.Player.Control.moonOrbits[i].moon;
                        return;
                    }
            } else {
                monitor = world.Player.Control;
            }
        }

        /// <summary>
        /// Gives how far the monitored mass has moved from the lower threshold of its current tier
        /// toward the next one, as (mass - previous) / (next - previous). For a planet below
        /// LifePlanetMass that is (m - MinPlanetMass) / (LifePlanetMass - MinPlanetMass). An
        /// asteroid measures from 0 to MinPlanetMass. A type not listed keeps next = its own mass
        /// and previous = 0, which yields 1. The result is not clamped here.
        /// </summary>
        private float GetMonitorProgressRatio() {
            float mass = monitor.mass;
            float previous = 0;
            switch(monitor.bodyType) {
                case BodyType.Asteroid:
                    mass = Create.MinPlanetMass;
                    previous = 0;
                    break;
                case BodyType.Planet:
                    if(monitor.mass < Create.LifePlanetMass) {
                        mass = Create.LifePlanetMass;
                        previous = Create.MinPlanetMass;
                    } else {
                        mass = Create.MaxPlanetMass;
                        previous = Create.LifePlanetMass;
                    }
                    break;
                case BodyType.Star:
                    if(monitor.mass < Create.YellowStarMass) {
                        mass = Create.YellowStarMass;
                        previous = Create.BlueStarMass;
                    } else if(monitor.mass >= Create.YellowStarMass && monitor.mass < Create.RedStarMass) {
                        mass = Create.RedStarMass;
                        previous = Create.YellowStarMass;
                    } else if(monitor.mass >= Create.RedStarMass && monitor.mass < Create.NeutronStarMass) {
                        mass = Create.NeutronStarMass;
                        previous = Create.RedStarMass;
                    } else {
                        mass = Create.MaxStarMass;
                        previous = Create.NeutronStarMass;
                    }
                    break;
                case BodyType.BlackHole:
                    mass = Create.EndGameMass;
                    previous = Create.MinBlackHoleMass;
                    break;
            }

            return (monitor.mass - previous) / (mass - previous);
        }

        public void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet) {
            // Nothing on the panel or targeter is drawn while the game is paused.
            if(world.epsilon.isPaused) return;

            if(monitor != null) {
                // Draw Target
                spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend, null, null, null, null, world.Camera.GetCameraMatrix());

                // Drawn in world space with the camera matrix, at the monitored body's position.
                // The scale (alpha * 0.6 + 0.4) * 0.7 shrinks from 0.7 at full alpha to 0.28 as
                // the flash fades.
                spriteBatch.Draw(spriteSheet.Texture, monitor.position, spriteSheet.GetRectangle(28), Microsoft.Xna.Framework.Color.White * targeterAlpha.Value * 1f, 0, spriteSheet.GetOrigin(28), (targeterAlpha.Value * 0.6f + 0.4f) * 0.7f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1f);

                spriteBatch.End();
            }

            Microsoft.Xna.Framework.Vector2 actualInterfacePosition;

            {
                // The panel is anchored to the viewport's top-left corner, so it stays in place
                // inside a viewport that does not start at the screen origin.
                actualInterfacePosition = new Microsoft.Xna.Framework.Vector2(spriteBatch.GraphicsDevice.Viewport.Bounds.Left, spriteBatch.GraphicsDevice.Viewport.Bounds.Top);
                actualInterfacePosition += InterfacePosition;
            }

            // The x translation is (x - 50) * transition + 50. With actual x 100 the panel sits at
            // 50 when hidden, at 75 halfway through, and at 100 when shown, so it slides in as it
            // fades in.
            Microsoft.Xna.Framework.Matrix transformMatrix = Microsoft.Xna.Framework.Matrix.Identity * Microsoft.Xna.Framework.Matrix.CreateScale(InterfaceScale, InterfaceScale, 0) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3((actualInterfacePosition.X - 50) * transition.Value + 50, actualInterfacePosition.Y, 0));

            float localAlpha = transition.Value;

            spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend, null, null, null, null, transformMatrix);

            if(localAlpha > 0 && monitor != null) {
                // Draw title and mass
                systemTitleText.Text = GetTitleOnMass(monitor.mass, monitor.bodyType);

                // The text builders are cleared and refilled each frame rather than given a new
                // string.
                progressText.TextBuilder.Remove(0, progressText.TextBuilder.Length);
                progressText.TextBuilder.Append(Power.Strung.Get("interface_to"));
                progressText.TextBuilder.Append(" ");
                progressText.TextBuilder.Append(GetNextTitleOnMass(monitor.mass, monitor.bodyType));

                massNumberText.TextBuilder.Remove(0, massNumberText.TextBuilder.Length);
                // The number shown is the floored eased mass, not the real mass, so it counts up
                // or down smoothly.
                massNumberText.TextBuilder.ConcatFormat("{0}", (int)System.Math.Floor(monitorMass.Value));

                if(monitor.bodyType == BodyType.Planet) {
                    // Only planets at or above LifePlanetMass get the extra row. Before life
                    // reaches phase 1 it shows the evolution bar; after that it shows the XP bar
                    // and the kill count.
                    if(monitor.mass >= Create.LifePlanetMass) {
                        // Planet extra mass on evolution
                        Planet planet = monitor as Planet;
                        if(planet.life.phase <= 0) {
                            evolutionText.Draw(spriteBatch, localAlpha);
                            evolutionBar.Draw(spriteBatch, spriteSheet, new Microsoft.Xna.Framework.Vector2(140,
                                178), 1f, localAlpha);
                        } else {
                            XPText.Draw(spriteBatch, localAlpha);
                            XPBar.Draw(spriteBatch, spriteSheet, new Microsoft.Xna.Framework.Vector2(140, 178), 1f, localAlpha);

                            killsText.Draw(spriteBatch, localAlpha);
                            killsNumberText.TextBuilder.Remove(0, killsNumberText.TextBuilder.Length);
                            killsNumberText.TextBuilder.ConcatFormat("{0}", planet.life.kills);
                            killsNumberText.Draw(spriteBatch, localAlpha);
                        }
                    }
                } else if(monitor.bodyType == BodyType.Star) {
                    totalPlanetsText.Draw(spriteBatch, localAlpha);

                    // A star with no orbit of its own compares its planets to its own mass-based
                    // cap. A star orbiting inside a multistar shows its parent's planet count
                    // against the fixed multistar cap.
                    int number = (monitor.ownOrbit == null ? Create.MaxPlanetsAllowedStar(monitor.mass) : Create.MultiStarPlanets);
                    int planets = (monitor.ownOrbit == null ? monitor.PlanetsInOrbit() : monitor.ownOrbit.parent.PlanetsInOrbit());

                    totalPlanetsNumberText.TextBuilder.Remove(0, totalPlanetsNumberText.TextBuilder.Length);
                    totalPlanetsNumberText.TextBuilder.ConcatFormat("{0} / {1}", planets, number);
                    totalPlanetsNumberText.Draw(spriteBatch, localAlpha);
                }

                if(monitor.shield != null && monitor.shield.ShieldActive) {
                    shieldText.Draw(spriteBatch, localAlpha);
                    shieldBar.Draw(spriteBatch, spriteSheet, new Microsoft.Xna.Framework.Vector2(150, 142), 1f, localAlpha);
                }

                systemTitleText.Draw(spriteBatch, localAlpha);
                massText.Draw(spriteBatch, localAlpha);
                massNumberText.Draw(spriteBatch, localAlpha);
                progressText.Draw(spriteBatch, localAlpha);

                progressBar.Draw(spriteBatch, spriteSheet, new Microsoft.Xna.Framework.Vector2(150, 112), 1f, localAlpha);
            }

            // The batch is ended before DrawIcon and DrawSpecialAsteroids, because each of them
            // begins its own batch with the same matrix.
            spriteBatch.End();

            // Draw big icon vector (in custom matrix offset)

            if(monitor != null && isVisible) {
                DrawIcon(spriteBatch, monitor, new Microsoft.Xna.Framework.Vector2(75, 102), transformMatrix);
            }

            if(monitor != null && isVisible) {
                Microsoft.Xna.Framework.Vector2 localPosition = new Microsoft.Xna.Framework.Vector2(20, 198);

                if(monitor.bodyType == BodyType.Planet) {
                    Planet planet = monitor as Planet;
                    // After the life phase begins, the icon grid moves 20 units down to clear the
                    // kill-count row drawn above it.
                    if(planet.life.phase <= 0) {
                        DrawSpecialAsteroids(spriteBatch, localAlpha, planet.specials, localPosition, transformMatrix);
                    } else DrawSpecialAsteroids(spriteBatch, localAlpha, planet.specials, localPosition + new Microsoft.Xna.Framework.Vector2(0, 20), transformMatrix);
                } else if(monitor.bodyType == BodyType.Star) {
                    Star star = monitor as Star;
                    DrawSpecialAsteroids(spriteBatch, localAlpha, star.specials, localPosition, transformMatrix);
                }
            }
        }
        /// <summary>
        /// Do Not Begin() before, matrix is uploaded here
        /// </summary>
        public void DrawIcon(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Body body, Microsoft.Xna.Framework.Vector2 localPosition, Microsoft.Xna.Framework.Matrix transformMatrix) {
            // Each type gets its own draw scale. Stars use additive blending, unlike the rest, and
            // a MultiStar throws because only its moons are meant to be shown here.
            switch(body.bodyType) {
                case BodyType.Asteroid:
                    spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend, null, null, null, null, transformMatrix);

                    body.Draw(spriteBatch, world.Graphics.GetSheetOnName("gameplay"), localPosition, 1f);

                    spriteBatch.End();
                    break;
                case BodyType.Planet:
                    spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend, null, null, null, null, transformMatrix);

                    body.Draw(spriteBatch, world.Graphics.GetSheetOnName("gameplay"), localPosition, 0.3f);

                    spriteBatch.End();
                    break;
                case BodyType.Star:
                    spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.Additive, null, null, null, null, transformMatrix);

                    body.Draw(spriteBatch, world.Graphics.GetSheetOnName("gameplay"), localPosition, 0.3f);

                    spriteBatch.End();
                    break;
                case BodyType.BlackHole:
                    spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend, null, null, null, null, transformMatrix);

                    body.Draw(spriteBatch, world.Graphics.GetSheetOnName("gameplay"), localPosition, 0.625f);

                    spriteBatch.End();
                    break;
                case BodyType.MultiStar:
                    throw new System.Exception("wat?");
            }
        }

        public void DrawSpecialAsteroids(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, float localAlpha, SpecialAsteroidContainer special, Microsoft.Xna.Framework.Vector2 localPosition, Microsoft.Xna.Framework.Matrix transformMatrix) {
            // Half the height of a fixed sample string, used to centre each icon vertically
            // against its count text.
            float halfLineHeight = specialAsteroidCountText.Font.MeasureString("Get the fuck out of my source code, asshole").Y / 2;
            int row = 0, col = 0;

            spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend, null, null, null, null, transformMatrix);

            // Only types with a count above zero take a slot. Slots fill a three-column grid 80
            // units wide and 30 tall, so four present types land at columns 0, 1 and 2 of row 0,
            // then column 0 of row 1.
            for(int i = 0; i < SpecialAsteroidContainer.AllSpecialAsteroids.Count; i++) {
                AsteroidType type = SpecialAsteroidContainer.AllSpecialAsteroids[i];
                int number = special.TypeCount(type);
                if(number > 0) {
                    Microsoft.Xna.Framework.Vector2 textPosition = localPosition + new Microsoft.Xna.Framework.Vector2(col * 80, row * 30);

                    specialAsteroidCountText.TextBuilder.Remove(0, specialAsteroidCountText.TextBuilder.Length);
                    specialAsteroidCountText.TextBuilder.ConcatFormat("{0}x", number);

                    specialAsteroidCountText.SetAlign(Power.TextBoxAlign.Left);
                    specialAsteroidCountText.Position = textPosition;
                    specialAsteroidCountText.Alpha = localAlpha;
                    specialAsteroidCountText.Draw(spriteBatch);

                    // The icon goes after the scaled width of the count text plus an 18-unit gap,
                    // so wider counts push their icon further right.
                    float textWidth = specialAsteroidCountText.Font.MeasureString(specialAsteroidCountText.TextBuilder).X * specialAsteroidCountText.Scale.X + 18;

                    specialAsteroids[type].Draw(spriteBatch, world.Graphics.GetSheetOnName("gameplay"), textPosition + new Microsoft.Xna.Framework.Vector2(textWidth, halfLineHeight), 0.24f);

                    col++;
                    if(col >= 3) {
                        col = 0;
                        row++;
                    }
                }
            }

            spriteBatch.End();
        }

        #region STATICS

        /// <summary>
        /// Maps a body type and mass to its localized tier name, using the same Create thresholds
        /// as GetMonitorProgressRatio. Types not listed, such as MultiStar, throw.
        /// </summary>
        public static string GetTitleOnMass(float mass, BodyType bodyType) {
            switch(bodyType) {
                case BodyType.Asteroid:
                    return Power.Strung.Get("asteroid");
                case BodyType.Planet:
                    if(mass < Create.LifePlanetMass) {
                        return Power.Strung.Get("planet_small");
                    } else return Power.Strung.Get("planet_life");
                case BodyType.Star:
                    if(mass < Create.YellowStarMass) {
                        return Power.Strung.Get("star_small");
                    } else if(mass >= Create.YellowStarMass && mass < Create.RedStarMass) {
                        return Power.Strung.Get("star_medium");
                    } else if(mass >= Create.RedStarMass && mass < Create.NeutronStarMass) {
                        return Power.Strung.Get("star_large");
                    } else {
                        return Power.Strung.Get("star_neutron");
                    }
                case BodyType.BlackHole:
                    return Power.Strung.Get("black_hole");
                default:
                    throw new System.Exception("What?? no wai");
            }
        }

        /// <summary>
        /// Names the tier after the current one by passing a fixed mass and type into
        /// GetTitleOnMass. It compares against literal masses rather than the Create thresholds. A
        /// black hole returns a fixed label instead of a localized string.
        /// </summary>
        public static string GetNextTitleOnMass(float mass, BodyType bodyType) {
            switch(bodyType) {
                case BodyType.Asteroid:
                    return LeftInterface.GetTitleOnMass(20, BodyType.Planet);
                case BodyType.Planet:
                    if(mass < 80) {
                        return LeftInterface.GetTitleOnMass(180, BodyType.Planet);
                    } else return LeftInterface.GetTitleOnMass(1000, BodyType.Star);
                case BodyType.Star:
                    if(mass < 1500) {
                        return LeftInterface.GetTitleOnMass(1500, BodyType.Star);
                    } else if(mass >= 1500 && mass < 2000) {
                        return LeftInterface.GetTitleOnMass(2000, BodyType.Star);
                    } else if(mass >= 2000 && mass < 3000) {
                        return LeftInterface.GetTitleOnMass(3000, BodyType.Star);
                    } else {
                        return LeftInterface.GetTitleOnMass(100000, BodyType.BlackHole);
                    }
                case BodyType.BlackHole:
                    return "Big Crunch";
                default:
                    throw new System.Exception("What?? no wai");
            }
        }

        #endregion
    }
}
