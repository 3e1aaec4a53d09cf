/*
 * Eases a 2D value toward a target. Writing Value changes only the target, and each Update moves
 * the current value part of the way toward it. AbsoluteValue snaps both the current value and the
 * target at once. When a positive maxChange is given, each step is capped; otherwise the easing is
 * delegated to Funk.EasedFloat.
 */
namespace Power
{
    #region Using Statements
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    #endregion

    public class DynamicEasedVector
    {
        private Vector2 value = Vector2.Zero;
        private Vector2 targetValue = Vector2.Zero;
        
        /// <summary>
        /// Divisor for each step, so a larger easeFactor moves the value more slowly.
        /// </summary>
        private float easeFactor;
        private float maxChange;

        public Vector2 Value
        {
            // Returns the current eased value; a read straight after setting returns the old value
            // until Update runs.
            get
            {
                return value;
            }
            set
            {
                this.targetValue = value;
            }
        }

        //Set should only be used when initialising to force exact value
        //it's generally better to set the target value instead
        public Vector2 AbsoluteValue
        {
            get
            {
                return targetValue;
            }
            set
            {
                this.value = value;
                this.targetValue = value;
            }
        }

        /// <summary>
        /// maxChange stays 0 here, which selects the Funk.EasedFloat path in Update.
        /// </summary>
        public DynamicEasedVector(float easeFactor)
        {
            this.easeFactor = easeFactor;
        }

        public DynamicEasedVector(float easeFactor, float maxChange)
        {
            this.easeFactor = easeFactor;
            this.maxChange = maxChange;
        }

        public void Update(float elapsed)
        {
            //self clamped

            if (maxChange > 0)
            {
                // The gap is clamped before dividing, so one step is at most maxChange /
                // easeFactor. For example, a gap of 100 with maxChange 20 and easeFactor 4 gives a
                // step of 5.
                value.X += MathHelper.Clamp(targetValue.X - value.X, -maxChange, maxChange) / easeFactor;
                value.Y += MathHelper.Clamp(targetValue.Y - value.Y, -maxChange, maxChange) / easeFactor;
            }
            else
            {
                Funk.EasedFloat(ref value.X, targetValue.X, easeFactor);
                Funk.EasedFloat(ref value.Y, targetValue.Y, easeFactor);
            }
        }
    }    
}
