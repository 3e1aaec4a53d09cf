namespace Power
{
    /// <summary>
    /// An integer that has default, min and max values, and can keep
    /// track of when it is at its default, unmodified value.  This is an easy way
    /// to encapsulate sliders used for debugging.
    /// </summary>
    public class AdjustableInteger
    {
        private int value, defaultValue, minValue, maxValue;

        public int Value
        {
            get
            {
                return value;
            }
            set
            {
                // This clamps to MinValue, then to MaxValue. For example, with a range of 0 to 10,
                // setting 15 stores 10 and setting -3 stores 0.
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

        public int DefaultValue
        {
            get
            {
                return defaultValue;
            }
        }

        public int MinValue
        {
            get
            {
                return minValue;
            }
        }

        public int MaxValue
        {
            get
            {
                return maxValue;
            }
        }

        /// <summary>
        /// Create an adjustable integer with a min and max it can't escape, and a default value
        /// </summary>
        public AdjustableInteger(int defaultValue, int minValue, int maxValue)
        {
            this.defaultValue = defaultValue;
            this.minValue = minValue;
            this.maxValue = maxValue;
            // The default is taken as given, without clamping, so Value starts at it even if it
            // lies outside min and max.
            this.value = defaultValue;
        }

        /// <summary>
        /// Return the variable to its default value
        /// </summary>
        public void SetDefault()
        {
            // This bypasses the Value setter, so no clamping happens here.
            value = defaultValue;
        }

        /// <summary>
        /// Returns true if this is the default value, false if not.
        /// </summary>
        public bool IsDefault()
        {
            return value == defaultValue;
        }
    }
}
