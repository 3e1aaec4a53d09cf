/*
 * Tracks a rolling 60-second sum of chaos amounts while isChaos is on, and draws it with the best
 * sum seen. ReportChaos stamps each amount with internalTime and queues it. Update advances that
 * clock, drops items older than 60 seconds, recomputes currentScore from what remains and raises
 * highestScore when it is exceeded. Whenever the player's body no longer matches scoreForType, the
 * clock and queue restart, but highestScore is kept. Draw writes both floored values through one
 * reused StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class ChaosManager : IDrawableObject
    {
        /// <summary>
        /// One reported amount and the internalTime at the moment it was reported.
        /// </summary>
        struct ChaosItem
        {
            public float force;
            public float time;
        }


        World world;
        SpriteFont font;

        public bool isChaos;
        public float internalTime;
        public float highestScore;
        public float currentScore;
        public BodyType scoreForType; 

        /// <summary>
        /// Items go in with non-decreasing time, since the clock only grows and is reset together
        /// with a queue clear. Expired items therefore always sit at the front.
        /// </summary>
        Queue<ChaosItem> queue = new Queue<ChaosItem>(50000);
        /// <summary>
        /// Capacity and maximum are both 64 characters. The builder is emptied and refilled for
        /// each line drawn.
        /// </summary>
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(64, 64); 

        public ChaosManager(World world, SpriteFont font)
        {
            this.world = world;
            this.font = font;
        }

        public void ReportChaos(float amount)
        {   
            // Amounts reported while chaos is off are discarded, not held for later.
            if(!isChaos)
                return;

            ChaosItem item;
            item.force = amount;
            item.time = internalTime;

            queue.Enqueue(item);
        }

        public void Update(float elapsed)
        {
            // With no controlled body or chaos off, the clock pauses and the last scores stay as
            // they were.
            if (world.Player.Control == null || !isChaos)
                return;

            if (!world.Player.isType(scoreForType))
            {
                scoreForType = world.Player.Control.bodyType;
                internalTime = 0;
                queue.Clear();
            }

            internalTime += elapsed;

            while (queue.Count > 0)
            {
                ChaosItem item = queue.Peek();

                // Example: at internalTime 100, an item stamped 39.5 is dropped and one stamped 40
                // is kept, because the test is strictly below 40.
                if (item.time < internalTime - 60)
                {
                    queue.Dequeue();
                }
                else
                {
                    break;
                }
            }

            currentScore = 0;

            // The sum is rebuilt each update rather than kept as a running total, so expired items
            // drop out without any subtraction.
            foreach(ChaosItem item in queue)
            {
                currentScore += item.force;
            }

            if (currentScore > highestScore)
            {
                highestScore = currentScore;
            }
        }
                
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            if (!isChaos)
                return;

            // Anchored 510 pixels left of the title-safe right edge and 10 below its top. The best
            // score is drawn 40 pixels lower.
            Vector2 pos = new Vector2(spriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Right - 510, spriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Top + 10);


            float display1, display2;

            // Floored for display, so 12.9 is shown as 12.
            display1 = (float)Math.Floor(currentScore);
            display2 = (float)Math.Floor(highestScore);

            stringBuilder.Remove(0, stringBuilder.Length);
            stringBuilder.ConcatFormat("Chaos {0} {1}", display1, "");
            spriteBatch.DrawString(font, stringBuilder, pos, Color.White);

            stringBuilder.Remove(0, stringBuilder.Length);
            stringBuilder.ConcatFormat("Chaos {0} {1}", display2, "");
            spriteBatch.DrawString(font, stringBuilder, pos + new Vector2(0, 40), Color.White);
        }
    }
}
