using System;
using System.Linq;

namespace Power
{
    /// <summary>
    /// Plays a segment in three phases (intro, loop, outro) and advances frames in fixed time
    /// steps. It reports finished segments and frame events through the callbacks given to the
    /// constructor.
    /// </summary>
    public class AnimationController
    {
        #region Constants
        public const int defaultFramesPerSecond = 30;
        #endregion

        #region Variables

        #region Segments
        private Segment[] segments; //incoming archive

        private Segment segment;      //current segment type
        private Segment segmentTransition; //to transition to
        private bool segmentUseIntro;
        private int segmentStartIndex;
        private AnimationSegmentFinished segmentFinished;
        private AnimationSegmentEvent segmentEvent;

        private Segment simpleSegment = new Segment(); //reusable segment for simple animation use
        #endregion

        #region Controllers
        private float time; //time accumilator
        private float framesPerSecond;
        private float timePerFrame;
        #endregion

        #region Frame Vars
        public int currentFrame;
        public float loopDelay;
        private bool isDelaying;
        private float currentLoopDelay;
        #endregion
        #endregion

        #region Properties
        public bool IsDelaying
        {
            get { return isDelaying; }
        }
        #endregion

        #region Initialization
        public AnimationController(AnimationSegmentFinished segmentFinished, AnimationSegmentEvent segmentEvent) 
        {
            this.segmentFinished = segmentFinished;
            this.segmentEvent = segmentEvent;
        }

        public AnimationController()
        {
        }

        /// <summary>
        /// For objects that only need one type of animation at a single time, this is a much simpler method
        /// </summary>
        public void NewSimpleAnimation(int totalFrames, bool looping)
        {
            // The end frame is the last index played, so 8 frames play 0 to 7.
            NewSimpleAnimation(0, totalFrames - 1, looping, 0, 0);
        }

        /// <summary>
        /// For objects that only need one type of animation at a single time, this is a much simpler method
        /// </summary>
        public void NewSimpleAnimation(int totalFrames, bool looping, int fps)
        {
            NewSimpleAnimation(0, totalFrames - 1, looping, fps, 0);
        }

        public void NewSimpleAnimation(int totalFrames, bool looping, int fps, float loopDelay)
        {
            NewSimpleAnimation(0, totalFrames - 1, looping, fps, loopDelay);
        }

        /// <summary>
        /// For objects that only need one type of animation at a single time, this is a much simpler method
        /// </summary>
        public void NewSimpleAnimation(int startFrame, int endFrame, bool looping)
        {
            NewSimpleAnimation(startFrame, endFrame, looping, 0, 0);
        }

        /// <summary>
        /// For objects that only need one type of animation at a single time, this is a much simpler method
        /// </summary>
        public void NewSimpleAnimation(int startFrame, int endFrame, bool looping, int fps, float loopDelay)
        {
            //always loop
            if (looping)
            {
                // A looping animation keeps its range in the loop phase. A non-looping one puts it
                // in the outro, so it plays once and then SegmentFinished fires.
                simpleSegment.SetIntro(0, 0);
                simpleSegment.SetLoop(startFrame, endFrame);
                simpleSegment.SetOutro(0, 0);
            }
            //only loop once
            else
            {
                simpleSegment.SetIntro(0, 0);
                simpleSegment.SetLoop(0, 0);
                simpleSegment.SetOutro(startFrame, endFrame);
            }
            this.loopDelay = loopDelay;
            simpleSegment.SetFPS(fps);
            // skipOutro is true so the new simple animation replaces the current one at once,
            // without an intro.
            SetSegment(simpleSegment, true, false, 0);
        }

        /// <summary>
        /// replaces the current animation segment array with a new one
        /// </summary>
        public void NewSegments(Segment[] segments)
        {
            this.segments = segments;
        }

        #endregion

        #region Operations
        public void SetSegment(Segment newSegment, bool skipOutro, bool useIntro,
            int startIndex)
        {
            // With no current segment there is no outro to play, so the switch is always instant.
            if (skipOutro || segment == null)
            {
                SetSegmentInsant(newSegment, useIntro, startIndex);
            }
            else
            {
                SetSegmentTransition(newSegment, useIntro, startIndex);
            }
        }

        public void SetSegmentIndex(int newSegmentIndex, bool skipOutro,
            bool useIntro, int startIndex)
        {
            // segments must have been supplied through NewSegments before indexing into it.
            if (newSegmentIndex >= segments.Length)
            {
                throw new Exception("Can't set segment larger than segments:");
            }
            else if (skipOutro || segment == null)
            {
                SetSegmentInsant(segments[newSegmentIndex], useIntro, startIndex);
            }
            else
            {
                SetSegmentTransition(segments[newSegmentIndex], useIntro, startIndex);
            }
        }

        public void SetSegmentInsant(Segment newSegment, bool useIntro,
            int startIndex)
        {
            //if the transition was called this resets this.
            segmentTransition = null;

            //set the segment
            segment = newSegment;

            //figure out the real framerate
            if (segment.framesPerSecond != 0)
                framesPerSecond = segment.framesPerSecond;
            else
                framesPerSecond = defaultFramesPerSecond;
            // A segment fps of zero falls back to defaultFramesPerSecond. For example, 30 fps
            // gives about 0.0333 seconds per frame.
            timePerFrame = 1f / framesPerSecond;

            //and where in the segment to start
            if (!segment.hasIntro || useIntro == false)
            {
                //Use the loop is there
                if (segment.hasLoop)
                    segment.state = (int)Segment.SegmentState.Loop;
                //jump directly to the outro
                else
                    segment.state = (int)Segment.SegmentState.Outro;
            }
            else
            {
                segment.state = (int)Segment.SegmentState.Intro;
            }

            // A start index of 0 means start at the segment's first frame. A nonzero index also
            // overrides the phase chosen above with the one GetState reports for that frame.
            if (startIndex != 0)
            {
                currentFrame = startIndex;
                segment.state = segment.GetState(startIndex);
            }
            else
            {
                currentFrame = segment.firstFrame;
            }
        }

        public void SetSegmentTransition(Segment newSegment, bool useIntro,
            int startIndex)
        {
            //save for later
            segmentTransition = newSegment;
            // These are kept so SegmentFinished can start the pending segment with the same
            // options once the outro ends.
            segmentUseIntro = useIntro;
            segmentStartIndex = startIndex;

            //end the current animation
            if (segment.hasOutro)
            {
                //don't restart if currently playing outro
                if (segment.state != (int)Segment.SegmentState.Outro)
                {
                    //go to the outro
                    segment.state = (int)Segment.SegmentState.Outro;
                    currentFrame = segment.firstFrame;
                }
            }
            //or skip the outro entirely
            else
            {
                SetSegmentInsant(segmentTransition, useIntro, startIndex);
            }
        }

        /// <summary>
        /// Starts the end of the current segment
        /// </summary>
        public void EndSegment()
        {
            if (segment == null)
            {
                Console.WriteLine("EndSegment is null");
                return;
            }
            // Without an outro the segment finishes right away, which starts a pending transition
            // or raises the finished callback.
            if (segment.hasOutro)
            {
                segment.state = (int)Segment.SegmentState.Outro;
                currentFrame = segment.firstFrame;
            }
            else
            {
                SegmentFinished();
            }
        }

        /// <summary>
        /// SegmentFinished is called when the outro animation has completed
        /// </summary> 
        public void SegmentFinished()
        {
            // A pending transition takes priority, and the finished callback is not raised in that
            // case.
            if (segmentTransition != null)
            {
                SetSegmentInsant(segmentTransition, segmentUseIntro,
                  segmentStartIndex);
                segmentTransition = null;
                return;
            }

            int intSegmentType;
            if (segment == simpleSegment) //a simple segment does not have an array in segments
            {
                // -1 reports the simple segment, which never appears in segments.
                intSegmentType = -1;
            }
            else
            {
                intSegmentType = Array.IndexOf(segments, segment) ;
            }

            // This is cleared before the callback, so a callback that calls SetSegment switches
            // instantly instead of going through an outro.
            segment = null; //don't allow the entity to return to playing it's animation

            //let the entity know it's animation is over
            if (segmentFinished != null)
                segmentFinished(intSegmentType, this);
        }

        public void Reset()
        {
            if (segments != null)
            {
                for (int i = 0; i < segments.Length; ++i)
                {
                    segments[i].state = (int)Segment.SegmentState.Intro;
                }
            }
            simpleSegment.state = (int)Segment.SegmentState.Intro;

            currentFrame = 0;
            segment = null;
        }

        public void Update(float elapsed)
        {
            if (segment == null)
                return;

            if (isDelaying)
            {
                currentLoopDelay += elapsed;
                // The delay ends once accumulated time exceeds loopDelay. Time spent delaying is
                // not added to the frame timer.
                if (currentLoopDelay > loopDelay)
                {
                    isDelaying = false;
                }
                else
                {
                    return;
                }
            }

            time += elapsed;
            // Several frames can advance in one call, and the remainder stays in time. At 30 fps
            // an elapsed of 0.1 seconds advances about 3 frames.
            while (time > timePerFrame)
            {
                time -= timePerFrame;

                //increment frame
                if (segment.state == (int)Segment.SegmentState.Loop)
                {
                    ++currentFrame;
                    if (currentFrame > segment.lastFrame)
                    {
                        currentFrame = segment.firstFrame;
                        if (loopDelay > 0)
                        {
                            isDelaying = true;
                            currentLoopDelay = 0;
                        }
                    }
                }
                else
                {
                    ++currentFrame;
                    if (segment.state == (int)Segment.SegmentState.Intro)
                    {
                        if (currentFrame > segment.lastFrame)
                        {
                            if (segment.hasLoop)
                            {
                                //go to loop
                                segment.state = (int)Segment.SegmentState.Loop;
                                currentFrame = segment.firstFrame;
                            }
                            else if (segment.hasOutro)
                            {
                                segment.state = (int)Segment.SegmentState.Outro;
                                currentFrame = segment.firstFrame;
                            }
                            else
                            {
                                SegmentFinished();
                                //segment may be null from calling AnimationController.SegmentFinished();
                                if (segment == null)
                                    return;
                            }
                        }
                    }
                    else if (segment.state == (int)Segment.SegmentState.Outro)
                    {
                        // The outro finishes as soon as it reaches lastFrame, while the intro and
                        // loop only move on after passing it.
                        if (currentFrame >= segment.lastFrame)
                        {
                            currentFrame = segment.lastFrame;
                            SegmentFinished();

                            //segment may be null from calling AnimationController.SegmentFinished();
                            if (segment == null)
                                return;
                        }
                    }
                }

                //call animation events
                if (segment.events != null)
                {
                    for (int i = 0; i < segment.events.Length; ++i)
                    {
                        if (currentFrame == segment.events[i])
                        {
                            if (segmentEvent == null)
                                break;

                            //let the entity know an event has happened
                            segmentEvent(Array.IndexOf(segments, segment), currentFrame, this);
                            break;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
