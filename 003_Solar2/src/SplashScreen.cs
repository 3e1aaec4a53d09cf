/*
 * Shows the title screen: the background fades in then dims, a title sprite fades in and sweeps
 * back and forth, smoke particles play, and a prompt fades in. The constructor queues the timings
 * in a Script that LoadContent starts after loading assets. Update advances the script, the eases
 * and the particles every frame from then on. HandleInput waits for menu-select, records which
 * control scheme pressed it, and loads a new Epsilon screen through LoadingScreen. Draw scales
 * every alpha by TransitionAlpha / 255.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;




namespace Solar2
{
    class SplashScreen : GameScreen
    {
        #region Loading

        private ContentManager splashScreenContent;
        private SpriteSheet menuSheet;
        private SpriteSheet backgroundSheet;

        private Anim titleAnim;

        private Texture2D splashBackground;
        private TextBox pressText;

        #endregion

        #region Effects

        private EasedFloat backgroundAlpha = new EasedFloat(2, Ease.cubicEaseOut);
        private EasedFloat titleAlpha = new EasedFloat(2, Ease.quadEaseInOut);
        private EasedFloat textAlpha = new EasedFloat(2, Ease.quadEaseInOut);
        private EasedFloat titleAnimation = new EasedFloat(3, Ease.linear);
        #endregion

        private Script splashScript;
        private bool animatingRight = false;
        private BodySmoke smokeParticles;
        public SplashScreen()
        {
            // There is no fade-in, and the fade-out takes 0.4 seconds.
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.4);

            Rumbler.DisableRumble();

            splashScript = new Script(true);

            // The background goes to 1 over 1 second. After 1 second it dims to 0.5 over 4 seconds
            // while the title fades in over 1 second. After another second the prompt fades in
            // over 0.5 seconds.
            splashScript.Event(new ScriptEvent(() =>
            {
                this.backgroundAlpha.AbsoluteValue = 0;

                this.titleAlpha.AbsoluteValue = 0;

                this.textAlpha.AbsoluteValue = 0;

                this.backgroundAlpha.TransitionTime = 1;
                this.backgroundAlpha.Value = 1;
            }));

            splashScript.Wait(1);

            splashScript.Event(new ScriptEvent(() =>
            {
                this.backgroundAlpha.EaseFunction = Ease.quadEaseOut;
                this.backgroundAlpha.Value = 0.5f;
                this.backgroundAlpha.TransitionTime = 4;
            }));

            splashScript.Event(new ScriptEvent(() =>
            {
                this.titleAlpha.TransitionTime = 1;
                this.titleAlpha.Value = 1;
            }));
            splashScript.Wait(1);

            splashScript.Event(new ScriptEvent(() =>
            {
                this.textAlpha.TransitionTime = 0.5f;
                this.textAlpha.Value = 1;
            }));

            splashScript.EndBuild();



        }

        public override void LoadContent()
        {
            splashScreenContent = new ContentManager(Main.Services, "Solar2Content");

            menuSheet = splashScreenContent.Load<SpriteSheet>("Menus/menus");
            backgroundSheet = splashScreenContent.Load<SpriteSheet>("Backgrounds/backgrounds");

            splashBackground = splashScreenContent.Load<Texture2D>("splash_screen");

            // The orthographic matrix spans 0..1280 by 0..720 with y growing downward, matching
            // the layout used for the smoke.
            Matrix cameraMatrix = Matrix.CreateOrthographicOffCenter(0, 1280, 720, 0, 0, 1);

            smokeParticles = new BodySmoke(splashScreenContent);
            smokeParticles.SetCamera(cameraMatrix);

            // The prompt text comes from the string table entry "splash_pc".
            String text = Strung.Get("splash_pc");

            pressText = new TextBox(this.Main.FontsContent["venus_30"], text, MenuScreen.GetSize(FontSize.Medium), 1280, TextBoxAlign.Center);
            pressText.Color = new Color(200, 200, 200);
            pressText.Position = new Vector2(0, 420);
            pressText.SetOutline(1, MenuScreen.OutlineColor);
            titleAnim = menuSheet.GetAnim((int)MenuSheet.solar_title);

            titleAnimation.AbsoluteValue = 0;
            titleAnimation.Value = 1;


            splashScript.Start();
        }

        public override void UnloadContent()
        {
            if (splashScreenContent != null)
                splashScreenContent.Unload();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(null as PlayerIndex?, out playerIndex))
            {

                // The select cue plays before the control scheme is decided.
                Main.GlobalAudio.PlayBasicCue("menu_select");

                // A newly pressed A or Start selects gamepad controls. Any other input that
                // counted as menu-select selects mouse controls, since MouseControls is always the
                // opposite of XboxControls.
                if (input.IsNewButtonPress(Buttons.A, null, out playerIndex) ||
                    input.IsNewButtonPress(Buttons.Start, null, out playerIndex))
                {
                    Solar2.Main.XboxControls = true;
                }
                else
                {
                    Solar2.Main.XboxControls = false;
                }

                Solar2.Main.MouseControls = !Solar2.Main.XboxControls;

                // Holding both T and O on the first keyboard state while selecting sets
                // World.UseTrollFace. Otherwise the flag is cleared, so it reflects only this
                // press.
                if (input.CurrentKeyboardStates[0].IsKeyDown(Keys.T) &&
                    input.CurrentKeyboardStates[0].IsKeyDown(Keys.O))
                {
                    Solar2.World.UseTrollFace = true;
                }
                else
                {
                    Solar2.World.UseTrollFace = false;
                }

                LoadingScreen.Load(Main, true, playerIndex, new Epsilon());
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Color lineColor = Color.DarkGoldenrod;
            lineColor.R = (byte)(lineColor.R + 30);
            
            int length = 90;

       
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 1; j++)
                {
                    Vector2 origin = new Vector2(650, 340);

                    origin.X += (i - 3) * length;

                    origin += Funk.RandVector(0, 10);


                    
                }
            }

            splashScript.Update(elapsed);

            textAlpha.Update(elapsed);

            backgroundAlpha.Update(elapsed);

            titleAlpha.Update(elapsed);

            smokeParticles.Update(elapsed);

            titleAnimation.Update(elapsed);

            // Restarting from 0 and flipping direction loops the title sweep, alternately
            // revealing from the left and from the right.
            if (titleAnimation.Value > 0.99f)
            {
                titleAnimation.AbsoluteValue = 0;
                titleAnimation.Value = 1;

                animatingRight = !animatingRight;
            }

        }

        public override void Draw(GameTime gameTime)
        {
            Main.SetFullScreenViewport();

            SpriteBatch spriteBatch = Main.SpriteBatch;

            Color color = Color.White;

            float alpha = TransitionAlpha / 255;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetScreenMatrix(WorldCamera.ZoomFactor));

            Vector2 origin = new Vector2(splashBackground.Width / 2.0f, splashBackground.Height / 2.0f);

            // The background is centred on its own midpoint at (640,360), at scale 0.6667.
            spriteBatch.Draw(splashBackground, new Vector2(640, 360), null, Color.White * this.backgroundAlpha.Value * alpha, 0, origin, 0.6666667f, SpriteEffects.None, 1);


            // Ending the batch around the smoke draw places the particles between background and
            // title. A second batch is then begun with the same settings.
            spriteBatch.End();

            smokeParticles.Draw(spriteBatch, null);
            
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetScreenMatrix(WorldCamera.ZoomFactor));

            Vector2 titleOrigin = new Vector2(0, 0);

            Rectangle sourceRect = titleAnim.GetRectangle();
            int baseWidth = sourceRect.Width;

            Vector2 titleAnimOrigin = titleAnim.GetOrigin();

            float titleScale = 0.52f;

            // The sweep maths matches the promotional screen, at scale 0.52: going right keeps the
            // left edge fixed, the other branch keeps the right edge.
            if (animatingRight == true)
            {
                sourceRect.Width = (int)Math.Floor(titleAnimation.Value * baseWidth);
            }
            else
            {
                int secondHalfWidth = (int)Math.Floor(titleAnimation.Value * baseWidth);
                int firstHalfWidth = baseWidth - secondHalfWidth;

                sourceRect.X += firstHalfWidth;

                sourceRect.Width = secondHalfWidth;

                titleAnimOrigin.X -= firstHalfWidth;
            }


            sourceRect.Width = (int)Math.Floor(titleAnimation.Value * baseWidth);

            // The ghost's alpha factor goes from 1.0 at v=0 to 0.4 at v=1, on top of the
            // transition and title alphas.
            spriteBatch.Draw(menuSheet.Texture, new Vector2(640, 340), titleAnim.GetRectangle(), color * alpha * this.titleAlpha.Value * (((1.0f - titleAnimation.Value) * 0.6f) + 0.4f), 0, titleAnim.GetOrigin(), titleScale, SpriteEffects.None, 1);
            spriteBatch.Draw(menuSheet.Texture, new Vector2(640, 340) + titleOrigin, sourceRect, color * alpha * this.titleAlpha.Value, 0, titleAnimOrigin, titleScale, SpriteEffects.None, 1);
           
            // The prompt fades with both the screen transition and textAlpha.
            pressText.Draw(spriteBatch, alpha * textAlpha.Value);

            spriteBatch.End();
        }
    }
}
