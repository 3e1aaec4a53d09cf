/*
 * Loading screen with no transitions that shows the same cycling "Loading" text as LoadingScreen.
 * Update advances a tick every quarter second or so through values 0 to 6, and Draw rewrites the
 * text with that many dots and draws it with the menu matrix. The text box is built in
 * LoadContent, so Draw depends on that having run first.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Solar2
{
    internal class XboxLoadPlayer : GameScreen
    {
        private TextBox loadingBox;
        private int currentTick = 0;
        private float currentTime = 0.0f;

        public XboxLoadPlayer()
        {
            // Zero transition times give the screen no transition-on or transition-off period.
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);

            // Stop any vibrations before we get into the game
            for (int i = 0; i < 4; ++i)
                GamePad.SetVibration((PlayerIndex)i, 0.0f, 0.0f);
        }

        public override void LoadContent()
        {
            // Built here from Main's font content rather than in the constructor; Draw
            // dereferences it.
            loadingBox = new TextBox(Main.FontsContent["venus_30"], null, new Vector2(0.62f, 0.62f))
            {
                Position = new Vector2(960, 580),
            };
        }

        public override void UnloadContent()
        {
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            currentTime += elapsed;
            // currentTime is zeroed rather than reduced by 0.25, so any overshoot is dropped and
            // each tick lasts slightly more than a quarter second; after tick 6 it wraps to 0.
            if (currentTime > 0.25f)
            {
                currentTime = 0.0f;
                ++currentTick;
                if (currentTick > 6)
                    currentTick = 0;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Rewrites the existing TextBuilder in place on every frame, from whatever tick Update
            // last set.
            switch (currentTick)
            {
                case 0: loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length); loadingBox.TextBuilder.Append("Loading"); break;
                case 1: loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length); loadingBox.TextBuilder.Append("Loading."); break;
                case 2: loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length); loadingBox.TextBuilder.Append("Loading.."); break;
                case 3: loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length); loadingBox.TextBuilder.Append("Loading..."); break;
                case 4: loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length); loadingBox.TextBuilder.Append("Loading...."); break;
                case 5: loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length); loadingBox.TextBuilder.Append("Loading....."); break;
                case 6: loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length); loadingBox.TextBuilder.Append("Loading......"); break;
            }

            SpriteBatch spriteBatch = Main.SpriteBatch;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetMenuMatrix());
            loadingBox.Alpha = TransitionAlpha / 255.0f;
            loadingBox.Draw(spriteBatch);
            spriteBatch.End();
        }
    }
}
