/*
 * Runs a timed promotional splash: a background image fades in and slowly grows, a title sprite
 * fades in and keeps sweeping across itself, and two centred text lines appear last. The
 * constructor queues the timed steps in a Script, and LoadContent loads the assets and starts it.
 * Update does nothing beyond the base screen update until the first menu-select press sets
 * begunAnimations. After that it advances the script and the eased values every frame. Draw turns
 * those values into alpha, scale and source crops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;




namespace Solar2
{
    class PromotionalSplashScreen : GameScreen
    {
        #region Loading
        const string message = null;

        const string distrib = "Steam - XBLIG - PC";
        const string site = "studio.example/solar";

        private ContentManager splashScreenContent;
        private SpriteSheet menuSheet;
        private SpriteSheet gameplaySheet;

        private Anim titleAnim;

        private EasedFloat messageTransition = new EasedFloat(1, Ease.quartEaseOut);

        private Texture2D splashBackground;
        private TextBox distributors;
        private TextBox siteBox;
        private TextBox messageTextBox;
        private Texture2D entityTexture;
        int characterCount = 0;

        #endregion

        #region Effects

        private EasedFloat backgroundAlpha = new EasedFloat(2, Ease.cubicEaseOut);
        private EasedFloat titleAlpha = new EasedFloat(2, Ease.quadEaseInOut);
        private EasedFloat textAlpha = new EasedFloat(3, Ease.quadEaseInOut);
        private EasedFloat backgroundScale = new EasedFloat(2, Ease.cubicEaseOut);
        private EasedFloat titleAnimation = new EasedFloat(3, Ease.linear);
        #endregion

        private Script splashScript;
        /// <summary>
        /// Chooses which side of the title the sweep keeps fixed. It flips each time titleAnimation
        /// passes 0.99.
        /// </summary>
        private bool animatingRight = false;
        /// <summary>
        /// Stays false until the first menu-select. Update returns before touching the script or
        /// any ease while it is false, so the whole sequence is timed from that press rather than
        /// from loading.
        /// </summary>
        private bool begunAnimations = false;
        public PromotionalSplashScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            // Stops vibration on all four gamepad indices.
            for (int i = 0; i < 4; i++)
                GamePad.SetVibration((PlayerIndex)i, 0, 0);

            // Events run in build order, with Wait(seconds) gaps between them. EndBuild ends
            // building and LoadContent calls Start.
            splashScript = new Script(true);

            splashScript.Event(new ScriptEvent(() =>
            {
                // The first step hides background, title and text. It fades the background to full
                // over 3 seconds and grows backgroundScale from 0 to 1 over 5 seconds, which Draw
                // maps to a scale of 0.6667 to 0.6933.
                this.backgroundAlpha.AbsoluteValue = 0;

                this.titleAlpha.AbsoluteValue = 0;

                this.textAlpha.AbsoluteValue = 0;

                this.backgroundAlpha.TransitionTime = 3;
                this.backgroundAlpha.Value = 1;

                this.backgroundScale.TransitionTime = 5;
                this.backgroundScale.AbsoluteValue = 0;
                this.backgroundScale.Value = 1;

            }));

            splashScript.Wait(3);

            splashScript.Event(new ScriptEvent(() =>
            {
                // After the 3-second wait the background dims to 0.3 over 4 seconds, leaving a
                // faint backdrop behind the title.
                this.backgroundAlpha.EaseFunction = Ease.quadEaseOut;
                this.backgroundAlpha.Value = 0.3f;
                this.backgroundAlpha.TransitionTime = 4;
            }));

            // No wait separates this from the dimming step, so the title's 3-second fade-in and a
            // fresh sweep start alongside it.
            splashScript.Event(new ScriptEvent(() =>
            {
                this.titleAlpha.TransitionTime = 3;
                this.titleAlpha.Value = 1;

                titleAnimation.AbsoluteValue = 0;
                titleAnimation.Value = 1;
            }));
            splashScript.Wait(4);

            // The text fades in after a further 4 seconds, about 7 seconds after the first step.
            splashScript.Event(new ScriptEvent(() =>
            {
                this.textAlpha.TransitionTime = 2;
                this.textAlpha.Value = 1;
            }));

            splashScript.EndBuild();



        }

        public override void LoadContent()
        {
            // A ContentManager of its own lets UnloadContent release just this screen's assets.
            splashScreenContent = new ContentManager(Main.Services, "Solar2Content");

            menuSheet = splashScreenContent.Load<SpriteSheet>("Menus/menus");
            gameplaySheet = splashScreenContent.Load<SpriteSheet>("Gameplay/gameplay");

            splashBackground = splashScreenContent.Load<Texture2D>("splash_screen");

            messageTextBox = new TextBox(this.Main.FontsContent["venus_30"], message, new Vector2(0.7f, 1.0f) * 0.7f);
            messageTextBox.Position = new Vector2(300, 310);
            messageTextBox.Color = Color.LightGray;

            distributors = new TextBox(this.Main.FontsContent["venus_30"], distrib, new Vector2(1.2f, 1.2f), 1280, TextBoxAlign.Center);
            distributors.Color = MenuScreen.SolarYellow;
            distributors.Position = new Vector2(0, 400);
            distributors.SetOutline(2, Color.Black);

            siteBox = new TextBox(this.Main.FontsContent["venus_30"], site, new Vector2(0.8f, 0.9f), 1280, TextBoxAlign.Center);
            siteBox.Color = Color.White;
            siteBox.Position = new Vector2(0, 470);
            siteBox.SetOutline(2, Color.Black);

            messageTransition.AbsoluteValue = 0;

            titleAnim = menuSheet.GetAnim((int)MenuSheet.solar_title);

            // The sweep is primed here as well as in the script.
            titleAnimation.AbsoluteValue = 0;
            titleAnimation.Value = 1;


            splashScript.Start();
        }

        public override void UnloadContent()
        {
            // This guards the case where LoadContent never created the manager.
            if (splashScreenContent != null)
                splashScreenContent.Unload();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // A null player index accepts menu-select from any player.
            if (input.IsMenuSelect(null as PlayerIndex?, out playerIndex))
            {

                // The first press eases messageTransition toward 1. Any later press eases it back
                // to 0.
                if (!begunAnimations)
                {
                    messageTransition.Value = 1;
                }
                else
                {
                    messageTransition.Value = 0f;

                }

                begunAnimations = true;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // base.Update runs before this return, so screen transitions still progress while the
            // sequence is frozen.
            if (!begunAnimations)
                return;

            messageTransition.Update(elapsed);

            characterCount += 1;

            splashScript.Update(elapsed);

            textAlpha.Update(elapsed);

            backgroundAlpha.Update(elapsed);

            titleAlpha.Update(elapsed);

            textAlpha.Update(elapsed);

            titleAnimation.Update(elapsed);


            backgroundScale.Update(elapsed);

            // Restarting from 0 and flipping direction makes the sweep loop forever, alternately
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

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, this.Main.GetMenuMatrix());

            Rectangle source;

            if (entityTexture != null)
            {
                source = new Rectangle(0, 0, entityTexture.Width, entityTexture.Height);
                source.Width = (int)Math.Ceiling(source.Width * messageTransition.Value);
                spriteBatch.Draw(entityTexture, new Vector2(120, 310), source, Color.White * messageTransition.Value * 0.7f);

            }

            if (!string.IsNullOrEmpty(message))
            {
                int characterCount = (int)Math.Ceiling(message.Length * messageTransition.Value);

                characterCount = this.characterCount;

                if (characterCount > message.Length)
                {
                    characterCount = message.Length;
                }
                messageTextBox.TextBuilder.Remove(0, messageTextBox.TextBuilder.Length);
                messageTextBox.TextBuilder.Append(message, 0, characterCount);

                messageTextBox.Draw(spriteBatch, messageTransition.Value);


            }


            // The background is centred on its own midpoint and placed at (640,360), the middle of
            // the 1280-wide layout used by the text boxes.
            Vector2 origin = new Vector2(splashBackground.Width / 2.0f, splashBackground.Height / 2.0f);

            // Lerp maps backgroundScale 0 to 0.6667 and 1 to 0.6933, so 0.5 gives 0.68, a growth
            // of about 4%.
            float logoScale = MathHelper.Lerp(0.6666667f, 0.6933333f, backgroundScale.Value);

            spriteBatch.Draw(splashBackground, new Vector2(640, 360), null, Color.White * this.backgroundAlpha.Value, 0, origin, logoScale, SpriteEffects.None, 1);


            Vector2 titleOrigin = new Vector2(0, 0);

            

            // The title is drawn twice: the whole sprite as a fading ghost, then a cropped slice
            // at full title alpha.
            Rectangle sourceRect = titleAnim.GetRectangle();
            int baseWidth = sourceRect.Width;

            Vector2 titleAnimOrigin = titleAnim.GetOrigin();

            float titleScale = 0.82f;

            Vector2 titlePosition = new Vector2(640, 260);

            if (animatingRight == true)
            {
               
                // The left edge stays fixed and the width grows: with v=0.25 and a base width of
                // 800, the first 200 pixels show.
                sourceRect.Width = (int)Math.Floor(titleAnimation.Value * baseWidth);
            }
            else
            {
                // The right edge stays fixed. With v=0.25 and a base width of 800, second=200 and
                // first=600, so the source X moves 600 right. The origin X also drops by 600,
                // which keeps the slice where it sits in the full sprite.
                int secondHalfWidth = (int)Math.Floor(titleAnimation.Value * baseWidth);
                int firstHalfWidth = baseWidth - secondHalfWidth;

                sourceRect.X += firstHalfWidth;

                sourceRect.Width = secondHalfWidth;

                titleAnimOrigin.X -= firstHalfWidth;
            }


            sourceRect.Width = (int)Math.Floor(titleAnimation.Value * baseWidth);
            // The ghost's alpha factor is (1-v)*0.6+0.4: 1.0 at v=0 falling to 0.4 at v=1, so the
            // outline fades as the slice widens.
            spriteBatch.Draw(menuSheet.Texture, titlePosition, titleAnim.GetRectangle(), Color.White * 1 * this.titleAlpha.Value * (((1.0f - titleAnimation.Value) * 0.6f) + 0.4f), 0, titleAnim.GetOrigin(), titleScale, SpriteEffects.None, 1);
            spriteBatch.Draw(menuSheet.Texture, titlePosition + titleOrigin, sourceRect, Color.White * 1 * this.titleAlpha.Value, 0, titleAnimOrigin, titleScale, SpriteEffects.None, 1);
           
            // Both lines share textAlpha, so they fade in together.
            distributors.Draw(spriteBatch, textAlpha.Value);
            siteBox.Draw(spriteBatch, textAlpha.Value);


            spriteBatch.End();

        }
    }
}
