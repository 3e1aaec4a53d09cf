/*
 * Base node of a timeline hierarchy. It holds one keyframe's local transform and returns world
 * values for a given frame. The constructor reads position, two angles, scale, colour and
 * animation mode from content, and turns the two angles into a rotation plus an optional
 * horizontal flip. Each Get* method first interpolates toward tweenTo when the keyframe has a
 * tween, then folds in the parent's value, which is evaluated at the parent's own
 * CurrentRelativeFrame. That frame is stored only by Draw, so a parent has to be drawn before its
 * children. SetTweenTarget must be called before the getters on tweened keyframes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PowerRuntime;

namespace Power
{
    public class FlashObject
    {
        protected string name;
        public string Name
        {
            get { return name; }
        }
        protected string metaName;
        public string MetaName
        {
            get { return metaName; }
        }

        /// <summary>
        /// Starting frame within this node's own animation. Subclasses add the relative frame to it
        /// when drawing.
        /// </summary>
        protected int currentFrame;
        public int CurrentFrame
        {
            get { return currentFrame; }
        }
        protected FlashAnimationType animation;
        public FlashAnimationType Animation
        {
            get { return animation; }
        }

        /// <summary>
        /// Local position, relative to the parent's transform. It is not a world coordinate.
        /// </summary>
        protected Vector2 position;
        public Vector2 Position
        {
            get { return position; }
        }
        /// <summary>
        /// Radians, converted from the degree values in content.
        /// </summary>
        protected float rotation;
        public float Rotation
        {
            get { return rotation; }
        }
        /// <summary>
        /// The constructor only ever sets None or FlipHorizontally.
        /// </summary>
        protected SpriteEffects flip;
        public SpriteEffects Flip
        {
            get { return flip; }
        }
        protected Vector2 scale;
        public Vector2 Scale
        {
            get { return scale; }
        }
        protected Color color;
        public Color Color
        {
            get { return color; }
        }
        
        protected FlashObjectType type;
        public FlashObjectType Type
        {
            get { return type; }
        }

        /// <summary>
        /// Null for a root node. The getters then return local values unchanged.
        /// </summary>
        protected FlashObject parent;
        public FlashObject Parent
        {
            get { return parent; }
        }

        // TWEEN DATA--------------------------------
        protected FlashObject tweenTo;
        public FlashObject TweenTo
        {
            get { return tweenTo; }
        }

        /// <summary>
        /// Decides whether the getters interpolate, and supplies the tween factor for a relative
        /// frame.
        /// </summary>
        protected FlashKeyFrame keyFrame;
        public FlashKeyFrame KeyFrame
        {
            get { return keyFrame; }
        }
        /// <summary>
        /// Written only by Draw. Children read it to evaluate this node at the frame it was last
        /// drawn with.
        /// </summary>
        protected int currentRelativeFrame;
        public int CurrentRelativeFrame
        {
            get { return currentRelativeFrame; }
        }
        
        public FlashObject(FlashObjectContent content, FlashKeyFrame keyFrame, FlashObject parent)
        {
            this.keyFrame = keyFrame;
            type = FlashObjectType.Object;
            name = content.Name;
            metaName = content.MetaName;
            currentFrame = content.CurrentFrame;
            // Only the lowercase strings "none", "loop" and "once" are accepted. Any other value
            // throws.
            switch (content.Animation)
            {
                case "none": animation = FlashAnimationType.None; break;
                case "loop": animation = FlashAnimationType.Loop; break;
                case "once": animation = FlashAnimationType.Once; break;
                default: throw new Exception("Animation type not found while parsing FlashObject: " + content.Animation);
            }
            // Layout of content.Values: [0] and [1] are position, [2] and [3] are two angles in
            // degrees, and [4] and [5] are scale.
            position = new Vector2(content.Values[0], content.Values[1]);
            scale = new Vector2(content.Values[4], content.Values[5]);
            color = content.Color;
            // Search for FlipX
            if ((Math.Abs(content.Values[2] - content.Values[3])) < 10f)
            {
                // If the two angles are within 10 degrees, their average becomes the rotation. For
                // example, 30 and 34 give 32 degrees.
                float rotationDegrees = (content.Values[2] + content.Values[3]) / 2f;
                rotation = MathHelper.ToRadians(rotationDegrees);
                flip = SpriteEffects.None;
            }
            else if ((Math.Abs(content.Values[2] - content.Values[3])) > 170f)
            {
                // If the angles differ by more than 170 degrees, the node is treated as mirrored.
                // The first angle becomes the rotation, so 10 and 190 give 10 degrees plus
                // FlipHorizontally. Differences from 10 through 170 inclusive throw below.
                rotation = MathHelper.ToRadians(content.Values[2]);
                flip = SpriteEffects.FlipHorizontally;
            }
            else
            {
                throw new Exception("FlashObject is too skewed to be used: " + content.Values[2] + " " + content.Values[3]);
            }
            this.parent = parent;
        }

        public virtual void SetTweenTarget(FlashObject tweenTo)
        {
            this.tweenTo = tweenTo;
        }

        /// <summary>
        /// The local point is scaled by the parent's total scale, mirrored in X if the parent is
        /// flipped, rotated by the parent's total rotation, and then offset by the parent's world
        /// position. This repeats up the chain. For example, local (10, 0) with parent scale (2,
        /// 2), no flip or rotation, and parent position (100, 50) gives (120, 50).
        /// </summary>
        public Vector2 GetPosition(int relativeFrame)
        {
            Vector2 pos = position;
            if (keyFrame.HasTween)
            {
                // Dereferences tweenTo, so SetTweenTarget must have been called for any tweened
                // keyframe.
                pos = Vector2.Lerp(position, tweenTo.Position, keyFrame.GetTweenFactor(relativeFrame));
            }
            if (parent != null)
            {
                pos *= parent.GetScale(parent.CurrentRelativeFrame);
                if (parent.GetFlip(parent.CurrentRelativeFrame) == SpriteEffects.FlipHorizontally)
                {
                    pos.X = -pos.X;
                }
                float parentRotation = parent.GetRotation(parent.CurrentRelativeFrame);
                if (parentRotation != 0)
                {
                    Funk.RotateVector(ref pos, parentRotation);
                }
                pos = pos + parent.GetPosition(parent.CurrentRelativeFrame);
            }
            return pos;
        }

        /// <summary>
        /// Auto scales the angle difference by the tween factor. Clockwise turns a negative
        /// difference into its positive equivalent and adds TweenRotateTimes full turns. CClockwise
        /// mirrors this with a negative sweep. Any other TweenRotate value leaves the keyframe
        /// rotation untweened.
        /// </summary>
        public float GetRotation(int relativeFrame)
        {
            float rot = rotation;
            if (keyFrame.HasTween)
            {
                switch (keyFrame.TweenRotate)
                {
                    case FlashTweenRotateType.Auto:
                        rot = (Funk.AngleDiff(rotation, tweenTo.Rotation) * keyFrame.GetTweenFactor(relativeFrame)) + rotation;
                        break;
                    case FlashTweenRotateType.Clockwise:
                        {
                            float ad = Funk.AngleDiff(rotation, tweenTo.Rotation);
                            if (ad < 0) ad = ad + MathHelper.TwoPi;
                            rot = ((ad + (keyFrame.TweenRotateTimes * MathHelper.TwoPi)) * keyFrame.GetTweenFactor(relativeFrame)) + rotation;
                        }
                        break;
                    case FlashTweenRotateType.CClockwise:
                        {
                            float ad = Funk.AngleDiff(rotation, tweenTo.Rotation);
                            if (ad > 0) ad = ad - MathHelper.TwoPi;
                            rot = ((ad - (keyFrame.TweenRotateTimes * MathHelper.TwoPi)) * keyFrame.GetTweenFactor(relativeFrame)) + rotation;
                        }
                        break;
                }
            }
            if (parent != null)
                rot = rot + parent.GetRotation(parent.CurrentRelativeFrame);
            return rot;
        }

        /// <summary>
        /// Flip is never tweened, so relativeFrame is unused. With a parent, a flipped parent
        /// cancels this node's flip and an unflipped parent passes it through. This acts as an
        /// exclusive-or down the chain.
        /// </summary>
        public SpriteEffects GetFlip(int relativeFrame)
        {
            if (parent == null)
                return flip;
            else
            {
                if (parent.GetFlip(parent.CurrentRelativeFrame) == flip)
                    return SpriteEffects.None;
                else
                    return SpriteEffects.FlipHorizontally;
            }
        }

        public Vector2 GetScale(int relativeFrame)
        {
            Vector2 scal = scale; 
            // Unlike position, rotation and colour, scale tweens only when the keyframe also sets
            // TweenScale.
            if (keyFrame.HasTween && keyFrame.TweenScale)
            {
                scal = Vector2.Lerp(scale, tweenTo.scale, keyFrame.GetTweenFactor(relativeFrame));
            }
            if (parent != null)
                scal *= parent.GetScale(parent.CurrentRelativeFrame);
            return scal;
        }

        public Color GetColor(int relativeFrame)
        {
            Color col = color;
            // Colour tweens whenever the keyframe has any tween, with no separate flag.
            if (keyFrame.HasTween)
            {
                col = Color.Lerp(color, tweenTo.Color, keyFrame.GetTweenFactor(relativeFrame));
            }
            if (parent != null)
            {
                // Each channel is multiplied by the parent's matching channel as a 0–1 fraction,
                // and the result is truncated to a byte. For example, R = 200 under a parent R of
                // 128 gives 200 × 0.502 ≈ 100.4, which becomes 100.
                Color pcol = parent.GetColor(parent.CurrentRelativeFrame);
                float palpha = (float)pcol.A / 255f, pred = (float)pcol.R / 255f, pgreen = (float)pcol.G / 255f, pblue = (float)pcol.B / 255f;
                col.A = (byte)((float)col.A * palpha);
                col.R = (byte)((float)col.R * pred);
                col.G = (byte)((float)col.G * pgreen);
                col.B = (byte)((float)col.B * pblue);
            }
            return col;
        }

        /// <summary>
        /// Only stores the frame for child lookups. Subclasses call this before doing their own
        /// drawing.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch, int relativeFrame)
        {
            currentRelativeFrame = relativeFrame;
        }
    }
}
