using Microsoft.Xna.Framework.Graphics;
using PowerRuntime;
using SpriteSheetRuntime;

namespace Power
{
    /// <summary>
    /// Plays a whole Flash animation: the root timeline of a FlashAnimationContent, with the timelines
    /// and polygons of its libraries, run by a play-back head at a fixed frame rate.
    /// </summary>
    public class FlashAnimation
    {
        private FlashTimeline timeline;
        private int framerate;

        private float time;
        private int currentFrame;
        private bool animationFinished;

        /// <summary>
        /// True once the play-back head has played past the last frame of the root timeline.
        /// </summary>
        public bool AnimationFinished
        {
            get { return animationFinished; }
        }

        /// <summary>
        /// Builds the timeline from the content and resolves the library timelines and polygons it uses.
        /// </summary>
        /// <param name="content">The animation content</param>
        /// <param name="framerate">Frames played per second</param>
        public FlashAnimation(FlashAnimationContent content, int framerate)
        {
            this.framerate = framerate;

            // Both library dictionaries are built before the timeline is created and handed the
            // libraries.
            content.TimelineLibrary.BuildDictionary();
            content.PolygonLibrary.BuildDictionary();

            // A null parent marks this as the root timeline.
            timeline = new FlashTimeline(content.Timeline, null);
            timeline.InitializeContent(content.PolygonLibrary, content.TimelineLibrary);

            // The constructor starts the head at frame 0 through the same path a later restart
            // uses.
            Reset();
        }

        /// <summary>
        /// The names of the sprite sheets the graphics of the animation are drawn from. They must be added
        /// to the GraphicsManager before InitializeGraphics is called.
        /// </summary>
        public string[] GetSheetsUsed()
        {
            return timeline.SheetsUsed;
        }

        /// <summary>
        /// Looks up the animations of every graphic in the sheets of the graphics manager.
        /// </summary>
        public void InitializeGraphics(GraphicsManager graphicsManager)
        {
            timeline.InitializeGraphics(graphicsManager);
        }

        /// <summary>
        /// Puts the play-back head back on the first frame.
        /// </summary>
        public void Reset()
        {
            // time keeps growing after the animation finishes, so Reset is the only way back to
            // the start.
            time = 0;
            currentFrame = 0;
            animationFinished = false;
        }

        /// <summary>
        /// Moves the play-back head. Once the last frame has been shown for its time the animation is finished,
        /// and the head stays on the last frame.
        /// </summary>
        public void Update(float elapsed)
        {
            time += elapsed;
            // The frame is worked out from the total time rather than stepped, so it does not
            // drift with uneven frame times. For example, 0.55 s at 30 fps gives 16.5, which
            // truncates to frame 16.
            currentFrame = (int)(time * framerate);

            // The head is clamped to the last frame. With 40 total frames it stays on frame 39 and
            // AnimationFinished turns true.
            if (currentFrame >= timeline.TotalFrames)
            {
                currentFrame = timeline.TotalFrames - 1;
                animationFinished = true;
            }
        }

        /// <summary>
        /// Draws the current frame. The graphics take their textures from the sheets given in InitializeGraphics.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            timeline.Draw(spriteBatch, currentFrame);
        }
    }
}
