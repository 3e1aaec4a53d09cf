/*
 * A container node that owns a nested FlashTimeline, looked up by this node's name, and plays it
 * as a child animation. InitializeContent builds the nested timeline and recursively initializes
 * its contents. InitializeGraphics can only run after that, because the timeline field is null
 * until then. Draw stores the relative frame, maps it to a frame of the nested timeline, and draws
 * that timeline.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PowerRuntime;

namespace Power
{
    public class FlashTimelineObject : FlashObject
    {
        FlashTimeline timeline;
        public FlashTimeline Timeline
        {
            get { return timeline; }
        }

        public FlashTimelineObject(FlashTimelineObjectContent content, FlashKeyFrame keyFrame, FlashObject parent)
            : base(content, keyFrame, parent)
        {
            type = FlashObjectType.Container;
        }

        public void InitializeContent(PolygonLibraryContent polygonLibrary, FlashTimelineLibraryContent timelineLibrary)
        {
            // Passing this as the parent makes every object in the nested timeline compose its
            // transform and colour with this container's.
            timeline = new FlashTimeline(timelineLibrary.GetTimelineContent(name), this);
            timeline.InitializeContent(polygonLibrary, timelineLibrary);
        }

        public void InitializeGraphics(GraphicsManager graphicsManager)
        {
            timeline.InitializeGraphics(graphicsManager);
        }

        public override void Draw(SpriteBatch spriteBatch, int relativeFrame)
        {
            // The frame must be stored before the nested timeline draws, because its objects read
            // this container's CurrentRelativeFrame through their parent lookups.
            base.Draw(spriteBatch, relativeFrame);
            // Same mapping as for graphics, but bounded by the nested timeline's length. For
            // example, Loop with currentFrame 0, relativeFrame 25 and 10 frames gives 5. Once with
            // the same numbers clamps to 9. None keeps currentFrame.
            int currFrame = currentFrame;
            switch (animation)
            {
                case FlashAnimationType.Once:
                    currFrame = currFrame + relativeFrame;
                    if (currFrame >= timeline.TotalFrames)
                        currFrame = timeline.TotalFrames - 1;
                    break;
                case FlashAnimationType.Loop:
                    currFrame = (currFrame + relativeFrame) % timeline.TotalFrames;
                    break;
            }
            timeline.Draw(spriteBatch, currFrame);
        }
    }
}
