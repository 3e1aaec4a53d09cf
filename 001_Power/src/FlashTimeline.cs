using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
    /// <summary>
    /// A collection of flash layers that a play-back head can follow to determine what to draw on
    /// each frame.
    /// </summary>
    public class FlashTimeline
    {
        /// <summary>
        /// The layers of the timeline
        /// </summary>
        public FlashLayer[] Layers;
        protected int totalFrames;
        protected FlashLayer[] layers;
        protected string[] sheetsUsed;

        public int TotalFrames { get { return totalFrames; } }
        public string[] SheetsUsed { get { return sheetsUsed; } }
        
        /// <summary>
        /// Create a flash timeline from content
        /// </summary>
        public FlashTimeline(PowerRuntime.FlashTimelineContent content, FlashObject parent)
        {
            this.totalFrames = content.TotalFrames;
            // Layers and layers refer to the same array.
            this.Layers = this.layers = new FlashLayer[content.Layers.Length];
            for (int i = 0; i < layers.Length; i++)
            {
                // Every layer is given the same parent as the timeline.
                layers[i] = new FlashLayer(content.Layers[i], parent);
            }
        }

        /// <summary>
        /// Pass done an polygon library and flash timeline library for all the other content
        /// that might be used within this or this within those.
        /// </summary>
        public void InitializeContent(PowerRuntime.PolygonLibraryContent polygonLibrary, PowerRuntime.FlashTimelineLibraryContent timelineLibrary)
        {
            for (int i = 0; i < layers.Length; i++)
            {
                // Layers are initialised first because their SheetsUsed is read in the loop below.
                layers[i].InitializeContent(polygonLibrary, timelineLibrary);
            }

            // Sheet names are kept once each, in the order first seen across the layers.
            List<string> sheets = new List<string>(10);

            for (int i = 0; i < layers.Length; i++)
            {
                for (int j = 0; j < layers[i].SheetsUsed.Length; j++)
                {
                    if (!sheets.Contains(layers[i].SheetsUsed[j]))
                    {
                        sheets.Add(layers[i].SheetsUsed[j]);
                    }
                }
            }

            // sheetsUsed stays null until this method has run.
            this.sheetsUsed = sheets.ToArray();
        }

        /// <summary>
        /// Pass in an initialized graphics manager that has loaded all the sprite sheets.
        /// </summary>
        public void InitializeGraphics(GraphicsManager graphicsManager)
        {
            for (int i = 0; i < layers.Length; i++)
            {
                layers[i].InitializeGraphics(graphicsManager);
            }
        }

        public void UpdateAudio(AudioManager audio, int timelineFrame)
        {
            for (int i = 0; i < layers.Length; i++)
            {
                layers[i].UpdateAudio(audio, timelineFrame);
            }
        }

        public void Draw(SpriteBatch spriteBatch, int timelineFrame)
        {
            for (int i = 0; i < layers.Length; i++)
            {
                // Layers are drawn in array order, index 0 first.
                layers[i].Draw(spriteBatch, timelineFrame);
            }
        }
    }
}
