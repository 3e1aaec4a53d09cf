/*
 * Holds a numeric slider value that always stays clamped to a min/max range and rounded to a set
 * number of decimal places, and changes it from keyboard steps or mouse drags. Call InputStepLeft
 * or InputStepRight each frame a direction is held, and NoStepInput on frames with neither, so
 * held keys repeat after a delay. MouseInput maps the horizontal cursor offset across the track
 * width onto the range. Every change that alters the stored value is passed to the callback, if
 * one was given.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Power
{
    public class SliderBox
    {
        /// <summary>
        /// Frames a held key waits after its first step before repeating begins.
        /// </summary>
        private const int framesPerConstant = 20;
        /// <summary>
        /// Once repeating, a step fires only when the frame counter is a multiple of this.
        /// </summary>
        private const int framesPerConstantStep = 3;

        private SliderRatioCallback callback;

        private float currentValue;
        private float minValue;
        private float maxValue;
        private float step;
        private int digits;

        private Vector2 position = Vector2.Zero;
        private Rectangle HitArea = Rectangle.Empty;
        // How wide the slider track is
        private float SliderWidth = 200f;
        private int height = 20;

        private bool wasMouseDown = false;

        // Step stuff
        bool isLeft;
        /// <summary>
        /// Frames the current direction has been held; zero means no key was held last frame.
        /// </summary>
        int downCount;

        public float CurrentValue
        {
            get { return currentValue; }
            // Values set here are clamped and rounded but do not invoke the callback.
            set { currentValue = RoundAndSnapValue(value); }
        }

        public float CurrentRatio
        {
            get { return (currentValue - minValue) / (maxValue - minValue); }
        }

        public Vector2 Position
        {
            get { return position; }
        }

        /// <summary>
        /// The hit area is built from the position here, and the start value is clamped and rounded
        /// without calling the callback.
        /// </summary>
        public SliderBox(Vector2 position, float width, float height, SliderRatioCallback callback, float startValue, float minValue, float maxValue, float step, int digits)
        {
            this.position = position;
            this.SliderWidth = width;
            this.height = (int)height;
            this.callback = callback;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.step = step;
            this.digits = digits;
            HitAreaOnSliderWidth(0);
            currentValue = RoundAndSnapValue(startValue);
        }

        /// <summary>
        /// Only the position changes; HitArea keeps its old rectangle until HitAreaOnSliderWidth is
        /// called again.
        /// </summary>
        public void SetPosition(Vector2 position)
        {
            this.position = position;
        }

        /// <summary>
        /// Grows the track rectangle by buffer on every side, e.g. position (100,50), width 200,
        /// height 20 and buffer 5 give (95,45,210,30).
        /// </summary>
        public void HitAreaOnSliderWidth(int buffer)
        {
            HitArea = new Rectangle((int)position.X, (int)position.Y, (int)SliderWidth, height);
            HitArea.X -= buffer;
            HitArea.Y -= buffer;
            HitArea.Width += (2 * buffer);
            HitArea.Height += (2 * buffer);
        }

        /// <summary>
        /// Trace: the first held frame sets downCount to 1 and steps; the next 19 frames only count
        /// up to 20; the following frame makes 21, a multiple of 3, and steps; after that every
        /// third frame steps. Switching from right restarts at 1 and steps immediately.
        /// </summary>
        public bool InputStepLeft()
        {
            if (!isLeft)
            {
                downCount = 1;
            }
            else if (isLeft)
            {
                if (downCount == 0)
                {
                    downCount++;
                }
                else
                {
                    if (downCount > 0 && downCount < framesPerConstant)
                    {
                        downCount++;
                        return false;
                    }
                    if (downCount >= framesPerConstant)
                    {
                        downCount++;
                        if (downCount % framesPerConstantStep != 0)
                        {
                            return false;
                        }
                    }
                }
            }
            isLeft = true;
            float newValue = RoundAndSnapValue(currentValue - step);
            // Returns true only when clamping and rounding still leave a changed value, so
            // pressing at the range limit reports no change.
            if (newValue != currentValue)
            {
                currentValue = newValue;
                if (callback != null)
                    callback(currentValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirrors InputStepLeft with the direction test reversed, sharing downCount so a reversal
        /// restarts the delay.
        /// </summary>
        public bool InputStepRight()
        {
            if (isLeft)
            {
                downCount = 1;
            }
            else if (!isLeft)
            {
                if (downCount == 0)
                {
                    downCount++;
                }
                else
                {
                    if (downCount > 0 && downCount < framesPerConstant)
                    {
                        downCount++;
                        return false;
                    }
                    if (downCount >= framesPerConstant)
                    {
                        downCount++;
                        if (downCount % framesPerConstantStep != 0)
                        {
                            return false;
                        }
                    }
                }
            }
            isLeft = false;
            float newValue = RoundAndSnapValue(currentValue + step);
            if (newValue != currentValue)
            {
                currentValue = newValue;
                if (callback != null)
                    callback(currentValue);
                return true;
            }
            return false;
        }

        public void NoStepInput()
        {
            downCount = 0;
        }

        /// <summary>
        /// A drag starts only when a click lands inside HitArea, then follows the cursor even
        /// outside it until the button is released.
        /// </summary>
        public void MouseInput(Vector2 mousePosition, bool mouseClicked, bool mouseDown)
        {
            bool mouseOver = HitArea.Contains((int)mousePosition.X, (int)mousePosition.Y);
            float mouseXPosition = (mousePosition.X - Position.X) / SliderWidth;
            if (mouseDown)
            {
                if (mouseOver && mouseClicked)
                {
                    wasMouseDown = true;
                }
            }
            else
                wasMouseDown = false;
            if (wasMouseDown)
            {
                float ratio = MathHelper.Clamp(mouseXPosition, 0f, 1f);
                // E.g. range 0 to 10, width 200 and cursor 50 pixels right of Position give ratio
                // 0.25 and value 2.5 before rounding.
                float newValue = RoundAndSnapValue(ratio * (maxValue - minValue) + minValue);
                if (newValue != currentValue)
                {
                    currentValue = newValue;
                    if (callback != null)
                        callback(currentValue);
                }
            }
        }

        public string GetStringRepresentation()
        {
            string format = "";
            // Digits from 0 to 4 select a format with that many decimal places.
            switch (digits)
            {
                case 0:
                    format = "{0:0}";
                    break;
                case 1:
                    format = "{0:0.0}";
                    break;
                case 2:
                    format = "{0:0.00}";
                    break;
                case 3:
                    format = "{0:0.000}";
                    break;
                case 4:
                    format = "{0:0.0000}";
                    break;
            }
            return string.Format(format, currentValue);
        }

        /// <summary>
        /// Clamps first, then rounds to digits places; values are not snapped to multiples of step,
        /// so stepping adds step to whatever the current value is.
        /// </summary>
        private float RoundAndSnapValue(float newValue)
        {
            newValue = MathHelper.Clamp(newValue, minValue, maxValue);
            newValue = (float)Math.Round(newValue, digits);
            return newValue;
        }

        /// <summary>
        /// Turns a fraction of the range into a step size, e.g. 0.05 of a 0 to 200 range gives 10.
        /// </summary>
        public static float StepFromRange(float stepRatio, float minValue, float maxValue)
        {
            return (maxValue - minValue) * stepRatio;
        }
    }
}
