namespace Power
{
    /// <summary>
    /// A float that has default, min and max values, and can keep
    /// track of when it is at its default, unmodified value.  This is an easy way
    /// to encapsulate sliders used for game settings.
    /// It can also be overridden for a while (say by a challenge) without losing the value that was set.
    /// </summary>
    public class AdjustableFloat
    {
        /// <summary>
        /// Only the stored value is clamped. While an override is on, the getter returns
        /// overrideValue, so a new setting shows only once the override is turned off.
        /// </summary>
        private float value, defaultValue, minValue, maxValue;

        private bool isOverridden;
        private float overrideValue;

        /// <summary>
        /// The value in use: the override value while overridden. Setting it keeps it between
        /// MinValue and MaxValue; an override in place still wins until it is turned off.
        /// </summary>
        public float Value
        {
            get
            {
                if (isOverridden)
                {
                    return overrideValue;
                }
                return value;
            }
            set
            {
                this.value = value;

                if (this.value < minValue)
                {
                    this.value = minValue;
                    return;
                }

                if (this.value > maxValue)
                {
                    this.value = maxValue;
                }
            }
        }

        public float DefaultValue
        {
            get
            {
                return defaultValue;
            }
        }

        public float MinValue
        {
            get
            {
                return minValue;
            }
        }

        public float MaxValue
        {
            get
            {
                return maxValue;
            }
        }

        /// <summary>
        /// Create an adjustable float with a min and max it can't escape, and a default value it starts at
        /// </summary>
        public AdjustableFloat(float defaultValue, float minValue, float maxValue)
        {
            this.defaultValue = defaultValue;
            this.minValue = minValue;
            this.maxValue = maxValue;
            // The default is taken as given, without clamping to min and max. SetDefault writes it
            // back the same way.
            this.value = defaultValue;
        }

        /// <summary>
        /// Return the variable to its default value
        /// </summary>
        public void SetDefault()
        {
            value = defaultValue;
        }

        /// <summary>
        /// Turns an override on, making Value the given override value, or off, bringing back the value
        /// that was set before.
        /// </summary>
        public void SetOverride(bool overrideOn, float overrideValue)
        {
            this.isOverridden = overrideOn;
            // The override value is stored even when turning the override off. It then goes unused
            // until a later call turns the override on.
            this.overrideValue = overrideValue;
        }

        /// <summary>
        /// Returns true if the value in use is the default value, false if not.
        /// </summary>
        public bool IsDefault()
        {
            // This compares Value, not the stored value. While an override differs from the
            // default, this is false even if the setting is at its default.
            return Value == defaultValue;
        }
    }
}
