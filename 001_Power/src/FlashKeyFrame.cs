/*
 * Holds one keyframe of a Flash timeline, copied from loaded FlashFrameContent: its frame span,
 * sound, metadata, tween settings and child objects. The constructor builds a typed runtime object
 * for each content object. InitializeContent then resolves library references and
 * InitializeGraphics looks up sprite sheets, both passing work down to the children that need it.
 * At play time GetTweenFactor turns a frame into tween progress, UpdateAudio plays the sound once
 * until ResetAudio, and Draw hands every child a frame counted from startFrame.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using PowerRuntime;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
    public class FlashKeyFrame
    {
        #region Variables
        protected string name; //keyframe name, not assumed unique
        protected int startFrame; //keyframe start frame, relative to the timeline
        protected int duration; //duration of the keyframe

        protected string soundName; //name of the sound to play
        protected string metaData; //user defined values

        //Tween Settings
        protected bool hasTween;
        /// <summary>
        /// Divided by 100 in GetTweenFactor; negative values bend the curve toward x squared (slow
        /// start), positive toward 2x minus x squared (slow finish).
        /// </summary>
        protected float tweenEasing;
        protected FlashTweenRotateType tweenRotate;
        protected float tweenRotateTimes;
        protected bool tweenScale;

        protected FlashObject[] objects;

        //utility
        protected bool audioPlayed; 
        #endregion

        #region Properties
        public string Name
        {
            get { return name; }
        }

        public int StartFrame
        {
            get { return startFrame; }
        }

        public int Duration
        {
            get { return duration; }
        }

        public string SoundName
        {
            get { return soundName; }
        }

        public string MetaData
        {
            get { return metaData; }
        }

        public bool HasTween
        {
            get { return hasTween; }
        }

        public float TweenEasing
        {
            get { return tweenEasing; }
        }

        public FlashTweenRotateType TweenRotate
        {
            get { return tweenRotate; }
        }

        public float TweenRotateTimes
        {
            get { return tweenRotateTimes; }
        }

        public bool TweenScale
        {
            get { return tweenScale; }
        }

        public FlashObject[] Objects
        {
            get { return objects; }
        }
        #endregion

        #region Intiailization
        public FlashKeyFrame(FlashFrameContent content, FlashObject parent)
        {
            name = content.Name;
            startFrame = content.StartFrame;
            
            duration = content.Duration;

            soundName = content.SoundName;
            metaData = content.MetaData;

            hasTween = content.HasTween;
            tweenEasing = content.TweenEasing;

            // Turns the rotation text into the enum; an unknown string throws only when this
            // keyframe tweens, otherwise tweenRotate keeps the enum's default value.
            switch (content.TweenRotate)
            {
                case "none":
                    tweenRotate = FlashTweenRotateType.None;
                    break;
                case "auto":
                    tweenRotate = FlashTweenRotateType.Auto;
                    break;
                case "clockwise":
                    tweenRotate = FlashTweenRotateType.Clockwise;
                    break;
                case "counter-clockwise":
                    tweenRotate = FlashTweenRotateType.CClockwise;
                    break;
                default:
                    if (hasTween)
                        throw new Exception("Rotation type not found while parsing FlashKeyFrame: " +
                            content.TweenRotate);
                    break;
            }

            tweenRotateTimes = content.TweenRotateTimes;
            tweenScale = content.TweenScale;

            // Each child is built from its content's runtime type, with this keyframe and the
            // parent passed along; content of any other type becomes a plain FlashObject.
            objects = new FlashObject[content.Objects.Length];
            for (int i = 0; i < objects.Length; ++i)
            {
                FlashObjectContent obj = content.Objects[i];//to save dereferencing
                if (obj is FlashGraphicContent)
                {
                    objects[i] = new FlashGraphic(obj as FlashGraphicContent,
                        this, parent);
                }
                else if (obj is FlashPolygonContent) 
                {
                    objects[i] = new FlashPolygon(obj as FlashPolygonContent,
                        this, parent);
                }
                else if (obj is FlashTimelineObjectContent)
                {
                    objects[i] = new FlashTimelineObject(
                        obj as FlashTimelineObjectContent, this, parent);
                }
                else
                {
                    objects[i] = new FlashObject(obj, this, parent);
                }
            }
        }


        /// <summary>
        /// This uses the library content to create FlashLibrary instances
        /// from the provided content, and looks up instances that used libary
        /// IDs
        /// </summary>
        public void InitializeContent(PolygonLibraryContent polygonLibrary, 
            FlashTimelineLibraryContent timelineLibrary)
        {
            // Containers receive both libraries and polygons only the polygon library; other
            // object types need no library lookup and are skipped.
            for (int i = 0; i < objects.Length; ++i)
            {
                switch (objects[i].Type)
                {
                    case FlashObjectType.Container:
                        (objects[i] as FlashTimelineObject).InitializeContent(
                            polygonLibrary, timelineLibrary);
                        break;
                    case FlashObjectType.Polygon:
                        (objects[i] as FlashPolygon).InitializeContent(
                            polygonLibrary);
                        break;
                    default:
                        //deliberately left empty
                        break;
                }
            }
        }

        /// <summary>
        /// This will create the SpriteSheet references that are required for
        /// the objects. 
        /// </summary>
        /// <param name="graphicsManager">
        /// Searches the manager for a texture matching the name (using the manager
        /// does not load textures)
        /// </param>
        public void InitializeGraphics(GraphicsManager graphicsManager)
        {
            // Runs over the objects array built in the constructor; containers and graphics are
            // the only types handed the graphics manager.
            for(int i = 0; i < objects.Length; ++i)
            {
                switch (objects[i].Type)
                {
                    case FlashObjectType.Container:
                        (objects[i] as FlashTimelineObject).InitializeGraphics(
                            graphicsManager);
                        break;
                    case FlashObjectType.Graphic:
                        (objects[i] as FlashGraphic).InitializeGraphics(
                            graphicsManager);
                        break;
                    default:
                        //deliberately left blank
                        break;
                }
            }
        }

        
        #endregion

        /// <summary>
        /// timelineFrame is not used. The cue plays on the first call after construction or
        /// ResetAudio, so calling this every frame plays it once; a null manager or missing sound
        /// name returns without setting audioPlayed.
        /// </summary>
        public void UpdateAudio(AudioManager audio, int timelineFrame)
        {
            if (audio == null || string.IsNullOrEmpty(soundName))
                return;
            if (!audioPlayed)
            {
                //play cue
                audio.PlayBasicCue(soundName);
                audioPlayed = true;
            }
        }

        public void ResetAudio()
        {
            audioPlayed = false;
        }

        #region TweenData
        /// <summary>
        /// Calculates a factor to adjust the subobject matrices by to produce
        /// overall tweening. Integrates described easing.
        /// IMPORTANT: Relative Frames are indexed from 0
        /// </summary>
        public float GetTweenFactor(int relativeFrame)
        {
            // With no tween the factor is 0, the start state.
            if (!hasTween)
                return 0;

            float easing = this.tweenEasing / 100.0f;
            // mix works out to x itself, so easing 1 gives the full easeIn curve and -1 the full
            // easeOut curve. With duration 10 and relativeFrame 5, x is 0.5, easeIn 0.75, easeOut
            // 0.25; easing 50 gives 0.5 + 0.5 * 0.25 = 0.625 and easing -50 gives 0.5 - 0.5 * 0.25
            // = 0.375.
            float x = (float)relativeFrame / (float)duration; //[0,1]

            //no easing, so it goes 0-100
            if (easing == 0)
                return x; 

            //formula same as given in Flash spec
            float easeIn = -(x * x) + 2 * x;
            float easeOut = (x * x);
            float mix = (easeIn + easeOut) / 2;
            if (easing < 0)
            {
                return (mix + easing * (mix - easeOut));
            }
            else
            {
                return (mix + easing * (easeIn - mix));
            }
        }
        #endregion

        #region TimelineData
        /// <summary>
        /// Converts between frames counted from this keyframe's start and timeline frames: with
        /// startFrame 12, relative frame 3 is absolute frame 15.
        /// </summary>
        public int RelativeToAbsolute(int relativeFrame)
        {
            return relativeFrame + startFrame;
        }

        public int AbsoluteToRelative(int absoluteFrame)
        {
            return absoluteFrame - startFrame;
        }
        #endregion

        public void Draw(SpriteBatch spriteBatch, int timelineFrame)
        {
            // Children are drawn in array order and receive the frame relative to this keyframe,
            // so its first frame is 0.
            int relativeFrame = AbsoluteToRelative(timelineFrame);

            for (int i = 0; i < objects.Length; ++i)
            {
                objects[i].Draw(spriteBatch, relativeFrame);

            }
        }
    }
}
