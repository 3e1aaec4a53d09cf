/*
 * Shows six respawn choices as bodies in a small preview world and lets the player pick one with
 * left/right input or the mouse. The arrays respawnTypes, positions and radii are parallel: one
 * index gives the respawn type, the body's offset from centralPosition, and the radius used both
 * for mouse hit-testing and for the rotating ring drawn around the selection. Choosing an entry
 * checks CanDoRespawn against the save game or unlockAll. If it passes, the player is respawned
 * through the world and play resumes through the pause screen; if not, a message box opens
 * instead.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    class RespawnScreen : MenuScreen
    {
        /// <summary>
        /// Offset added to every entry of positions: the preview world is drawn here, and mouse
        /// tests and rings are measured from it.
        /// </summary>
        readonly Vector2 centralPosition = new Vector2(180f, 220f);
        /// <summary>
        /// -1 means nothing is selected; LoadContent sets it to 0, so ItemSelected and DrawMenu
        /// only see -1 before content is loaded.
        /// </summary>
        int selectedItem = -1;

        Epsilon epsilon;
        PauseMenuScreen pauseScreen;

        BasicPlayerRespawn[] respawnTypes;
        Vector2[] positions;
        float[] radii;

        /// <summary>
        /// Ring angle in radians, decreased in Update by a full turn every 10 seconds.
        /// </summary>
        float boundingAreaRotation;

        MicroWorld microWorld;
        /// <summary>
        /// When true, CanDoRespawn accepts every type without reading the save game.
        /// </summary>
        bool unlockAll;

        public RespawnScreen(Epsilon epsilon, PauseMenuScreen pauseScreen, bool unlockAll)
        {
            this.epsilon = epsilon;
            this.pauseScreen = pauseScreen;
            this.unlockAll = unlockAll;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            AddBackItem();
            AddHeader(Strung.Get("basicrespawn_title"));

            // This order must match positions, radii and the bodies created below: index 0 is the
            // black hole and 5 the asteroid.
            respawnTypes = new BasicPlayerRespawn[]
            {
                BasicPlayerRespawn.BlackHole,
                BasicPlayerRespawn.NeutronStar,
                BasicPlayerRespawn.BinaryStar,
                BasicPlayerRespawn.Star,
                BasicPlayerRespawn.Planet,
                BasicPlayerRespawn.Asteroid,
            };

            positions = new Vector2[]
            {
                new Vector2(106f, 131f),
                new Vector2(302f, 127f),
                new Vector2(487f, 127f),
                new Vector2(705f, 118f),
                new Vector2(834f, 116f),
                new Vector2(911f, 114f),
            };

            radii = new float[]
            {
                118f,
                60f,
                110f,
                70f,
                42f,
                30f,
            };

            //Initialise microworld here

            microWorld = new MicroWorld(Main.Content, Main.GraphicsDevice);

            // Body positions are divided by the same 0.7 that DrawPreRenderTarget passes as zoom,
            // so scaling by 0.7 brings each back to positions[i]. For example, (106,131)/0.7 =
            // (151.4,187.1) scales back to (106,131), the point MouseInput and DrawMenu use.
            float microZoom = 0.7f;

            //Initialise our microworld with some objeects
            BlackHole blackHole = BlackHole.NewBlackHole(microWorld.blackHoles, positions[0] / microZoom, 200000);
            blackHole.missionObject = true;

            Star neutronStar = Star.NewStar(microWorld.stars, positions[1] / microZoom, 3010f);
            neutronStar.missionObject = true;
            
            MultiStar multiStar = MultiStar.NewMultiStar(microWorld.multiStars, positions[2] / microZoom);
            multiStar.missionObject = true;

            // Two companion stars at angles 0 and pi (angleStep = 2pi/2), each 2*20 = 40 units
            // plus its own radius from the multi star's centre.
            int numStars = 2;
            float angleStep = MathHelper.TwoPi / numStars;

            for (int i = 0; i < numStars; i++)
            {
                float angle = i * angleStep;
                float rad = numStars * 20f;

                Vector2 v = Create.OrbitPosition(multiStar, rad, angle);
                Star s = Star.NewStar(microWorld.stars, v, 1700);

                // Replaces the position given to NewStar so the star's inner edge, not its centre,
                // sits 40 units from the multi star.
                s.position = Funk.Polar(angle, (numStars * 20) + s.radius) + multiStar.position;
                microWorld.Orbits.InitiateOrbit(multiStar, s, -40, angle);
            }
            multiStar.FillTemp();
            for (int i = 0; i < 10; i++)
                multiStar.EaseStarsInTemp();
            // Runs after every companion orbit has been initiated.
            microWorld.Orbits.ArrangeOrbitTree(multiStar, out float rad2);

            Star star = Star.NewStar(microWorld.stars, positions[3] / microZoom, 1700);
            star.missionObject = true;

            Planet planet = Planet.NewPlanet(microWorld.planets, positions[4] / microZoom, 50);
            planet.missionObject = true;

            Asteroid a = Asteroid.NewAsteroid(microWorld.asteroids, positions[5] / microZoom, AsteroidType.Normal);
            a.missionObject = true;

            // Starts on the black hole; since selectedItem was -1, this also plays the rollover
            // cue.
            UpdateSelectedItem(0);
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            PlayerIndex other;
            // Left and right wrap around: right on index 5 goes to 0, and left on 0 goes to 5.
            if (input.IsMenuRight(ControllingPlayer))
            {
                int i = selectedItem; i++;
                if (i >= respawnTypes.Length)
                    i = 0;
                UpdateSelectedItem(i);
            }
            else if (input.IsMenuLeft(ControllingPlayer))
            {
                int i = selectedItem; i--;
                if (i < 0)
                    i = respawnTypes.Length - 1;
                UpdateSelectedItem(i);
            }
            else if (input.IsMenuSelect(ControllingPlayer, out other))
            {
                ItemSelected(other);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out other))
            {
                // Cancel only exits this screen; unlike ItemSelected, it does not call
                // pauseScreen.BackToGame.
                Main.GlobalAudio.PlayBasicCue("menu_back");
                ExitScreen();
            }
        }

        public override void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            base.MouseInput(mousePosition, mouseClicked);

            // Each entry is a circle of radii[i] around centralPosition + positions[i]; hovering
            // selects it, and a click in the same call confirms it as PlayerIndex.One.
            for (int i = 0; i < positions.Length; i++)
            {
                if (Vector2.Distance(mousePosition, centralPosition + positions[i]) < radii[i])
                {
                    UpdateSelectedItem(i);
                    if (mouseClicked)
                        ItemSelected(PlayerIndex.One);
                }
            }
        }

        void UpdateSelectedItem(int newSelectedItem)
        {
            // MouseInput calls this on every hit, so the early return stops the rollover cue from
            // replaying while the mouse stays over the same body.
            if (newSelectedItem == selectedItem)
                return;

            selectedItem = newSelectedItem;
            Main.GlobalAudio.PlayBasicCue("menu_rollover");
        }

        void ItemSelected(PlayerIndex pIndex)
        {
            if (selectedItem == -1)
                return;    // Do nothing

            // A locked type opens a message box and leaves this screen open so another body can be
            // chosen.
            if (CanDoRespawn(respawnTypes[selectedItem]) == false)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("basicrespawn_needunlock"),
                    null, Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
                return;
            }
            
            // The respawn happens before either screen closes; ExitScreen closes this one and
            // BackToGame resumes play from the pause screen.
            epsilon.world.Player.ManualRespawnPlayer(respawnTypes[selectedItem]);
            // GO BACK!

            ExitScreen();
            pauseScreen.BackToGame();
        }

        bool CanDoRespawn(BasicPlayerRespawn type)
        {
            // Otherwise each type needs its body in bodiesPlayedAs. BinaryStar maps to
            // BodyType.MultiStar, and NeutronStar uses the separate playedAsNeutron flag instead
            // of the list.
            if (unlockAll == true)
                return true;

            switch (type)
            {
                case BasicPlayerRespawn.Asteroid:
                    return Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Asteroid);
                case BasicPlayerRespawn.Planet:
                    return Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Planet);
                case BasicPlayerRespawn.Star:
                    return Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Star);
                case BasicPlayerRespawn.BinaryStar:
                    return Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.MultiStar);
                case BasicPlayerRespawn.NeutronStar:
                    return Main.CurrentSaveGame.playedAsNeutron;
                case BasicPlayerRespawn.BlackHole:
                    return Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.BlackHole);
            }

            // Reached only for a value that none of the cases above covers.
            throw new Exception("Can't find BasicPlayerRespawn in BasicRespawnScreen: " + type);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            float time = (float)(gameTime.ElapsedGameTime.TotalSeconds);

            // 2pi/10 radians per second, so the ring completes one turn in 10 seconds.
            boundingAreaRotation -= MathHelper.TwoPi / 10 * time;

            microWorld.Update(time);
        }

        public override void DrawPreRenderTarget(SpriteBatch spriteBatch)
        {
            // Uses the same 0.7 zoom that LoadContent divided positions by.
            microWorld.DrawRenderTarget(spriteBatch, centralPosition, 0.7f, Main.GetMenuMatrix(this));
        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            Main.FadeBackBufferToBlack((int)(TransitionAlpha * 1.0f));

            //Draw here
            // First we draw the micro world
            microWorld.Draw(spriteBatch, localAlpha);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null,
                Main.GetMenuMatrix(this));

            if (selectedItem != -1)
            {
                float radius = radii[selectedItem];
                Vector2 pos = positions[selectedItem];
                // CanDoRespawn runs every frame, colouring the ring green when the type is
                // available and red when it is locked.
                Color color = CanDoRespawn(respawnTypes[selectedItem]) ? new Color(0, 200, 0) : Color.Red;
                Anim boxCorner = menuSheet.GetAnim((int)MenuSheet.interface_bar_upper);

                // About one box per 15 units of circumference, rounded down to an even count.
                // Radius 118 gives 741.4/15 = 49, trimmed to 48; radius 30 gives 12, which is
                // already even.
                int numBoxes = (int)((radius * 2f * MathHelper.Pi) / 15f);
                if (numBoxes % 2 == 1) numBoxes--;

                Rectangle bounds = boxCorner.GetRectangle();

                Vector2 origin = new Vector2(bounds.Width / 2f, bounds.Height / 2f);
                // Each box is scaled to 20 units wide whatever the texture width, and to 30
                // percent of its height.
                Vector2 scale = new Vector2(20f / bounds.Width, 0.3f);

                for (int i = 0; i < numBoxes; i++)
                {
                    float adjRad = radius;
                    float posScale = 1.0f;
                    float angle = (i / (float)numBoxes) * MathHelper.TwoPi + boundingAreaRotation;
                    // Odd boxes sit 5 units further out at 90 percent brightness and use the
                    // negated angle, so they turn the opposite way from even boxes; the even count
                    // splits the boxes equally between the two.
                    if (i % 2 == 1)
                    {
                        adjRad += 5;
                        posScale = 0.9f;
                        angle = -angle;
                    }
                        
                    Vector2 position = centralPosition + pos + Funk.Polar(angle, adjRad);

                    // Rotating by angle plus a quarter turn lays each box's width along the
                    // circle's tangent.
                    spriteBatch.Draw(menuSheet.Texture, position, boxCorner.GetRectangle(),
                        color * posScale * localAlpha, angle + MathHelper.PiOver2, origin, scale, SpriteEffects.None, 1f);
                }
            }

            spriteBatch.End();
        }
    }
}
