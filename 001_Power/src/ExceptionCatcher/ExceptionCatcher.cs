/*
 * Shows a crash screen in its own game window after another game has failed. The constructor first
 * clears the pending OpenGL context deletions left by the failed game, then builds a title block
 * and an error block from the exception and the caller's title text. LoadContent loads the font,
 * makes a plain panel texture and word-wraps the error block. Update closes the window on any exit
 * input, and Draw paints the panel with both text blocks on top.
 */
namespace ExceptionCatcher
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;

    public class ExceptionCatcher : Game
    {
        string titleMessage;
        string errorMessage;
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont font;
        Texture2D background;
        
        public ExceptionCatcher(Exception e, string titleInformation)
        {
            // It runs before this game's GraphicsDeviceManager is created.
            ForgetCrashedGameContext();
            Content.RootDirectory = "Solar2Content";
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            titleMessage = titleInformation;
            // Update also exits on A, Space or Enter, not just START.
            titleMessage += "\nPress START to exit\n";

            // the exception raised
            errorMessage = "--- Error Message ---\n";
            errorMessage += e.Message + "\n";

            errorMessage += "\n";

            // full stack trace
            errorMessage += "--- Stack Trace ---\n";
            // Concatenating a null StackTrace adds an empty string, so this line still works for
            // an exception that was never thrown.
            errorMessage += e.StackTrace + "\n";
        }

        /// <summary>
        /// MonoGame deletes the OpenGL context of a disposed graphics device at the next frame of a run loop. The game
        /// that crashed was disposed without another frame and closed its display, so that deletion would fall to this
        /// game's first frame, on a context of a display that is gone, and bring the process down: forget it instead.
        /// </summary>
        static void ForgetCrashedGameContext()
        {
            // The field is static, so GetValue takes null, and the list it holds is shared by
            // every GraphicsDevice in the process.
            FieldInfo disposeContexts = typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static);
            ((System.Collections.IList)disposeContexts.GetValue(null)).Clear();
        }

        protected override void LoadContent()
        {            
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("PowerAssets/debugGameFont");            
            
            // The 8x8 white texture becomes a solid panel of any colour through the tint passed to
            // Draw.
            background = new Texture2D(GraphicsDevice, 8, 8);
            Color[] data = new Color[8 * 8];
            for (int i = 0; i < data.Length; ++i)
            {
                data[i] = Color.White;
            }
            background.SetData(data);            
                        
            // The limit comes from the layout: the text starts at x 120, and 120 + 1040 = 1160,
            // which leaves 20 px before the panel's right edge at 1180. Newlines are kept so the
            // section breaks survive.
            errorMessage = WrapText(font, errorMessage, 1040, 1f, false);
            base.LoadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            // All four player indices are polled, and input on any one of them exits.
            for (int i = 0; i < 4; ++i)
            {
                KeyboardState kState = Keyboard.GetState((PlayerIndex)i);
                GamePadState gState = GamePad.GetState((PlayerIndex)i);

                if (gState.IsButtonDown(Buttons.Start) ||
                    gState.IsButtonDown(Buttons.A) ||
                    kState.IsKeyDown(Keys.Space) ||
                    kState.IsKeyDown(Keys.Enter))
                {
                    Exit();
                }
            }
            base.Update(gameTime);
        }

        public static string WrapText(SpriteFont spriteFont, string text, float maxLineWidth, float textScaleX, bool clearNewLines)
        {            
            string[] words;
            
            if (clearNewLines)
            {
                words = text.Replace("\n", "").Split(' ');
            }
            else
            {
                // Splitting only on spaces leaves each "\n" inside a word, where the checks below
                // see it.
                words = text.Split(' ');
            }

            StringBuilder sb = new StringBuilder();
            float lineWidth = 0f;
            float spaceWidth = spriteFont.MeasureString(" ").X * textScaleX;

            foreach (string word in words)
            {
                Vector2 size = spriteFont.MeasureString(word);  
                size.X *= textScaleX;
                                

                // A word that starts with a newline already begins a new line, so it is measured
                // from zero.
                if (word.StartsWith("\n"))
                {
                    lineWidth = 0;
                }

                // Strict less-than: with lineWidth 1000 and a word of width 60, 1060 is not below
                // 1040, so the word moves to a new line. A single word wider than the limit still
                // overflows on its own line.
                if (lineWidth + size.X < maxLineWidth)
                {
                    
                    sb.Append(word + " ");
                    lineWidth += size.X + spaceWidth;

                    if (word.EndsWith("\n"))
                    {
                        lineWidth = 0;                        
                    }
                }                           
                else if (word.EndsWith("\n"))
                {
                    // Every newline in the word is removed. The word ends up starting the new
                    // line, and the next word continues on that same line.
                    string removedNewlineText = word.Replace("\n", string.Empty);
                    sb.Append("\n" + removedNewlineText + " ");
                    lineWidth = size.X + spaceWidth;
                }
                else
                {
                    sb.Append("\n" + word + " ");
                    lineWidth = size.X + spaceWidth;
                }
            }
            // Each word is followed by a space, so the result ends with a trailing space.
            return sb.ToString();
        }

        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);

            //Normally we'd set the graphic device to the backbuffer res
            //We don't know what the clash is so we may not be able to until the end

            spriteBatch.Begin();            
            // A 1080x600 panel at (100, 60) sits centred in the 1280x720 back buffer. The 80,80,80
            // tint turns the white texture grey.
            spriteBatch.Draw(background, new Rectangle(100, 60, 1080, 600), new Color(80,80,80));
            spriteBatch.DrawString(font, titleMessage, new Vector2(120, 70), new Color(255, 100, 100));
            // It starts at y 150, below the title drawn at y 70.
            spriteBatch.DrawString(font, errorMessage, new Vector2(120, 150), Color.White);
            spriteBatch.End();

            base.Draw(gameTime);            
        }
    }
}
