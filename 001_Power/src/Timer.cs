namespace Power
{
    /// <summary>
    /// Called when a Timer ticks.
    /// </summary>
    /// <param name="interval">The interval the timer has just counted</param>
    /// <returns>The interval to count until the next tick</returns>
    public delegate float TimerTick(float interval);

    /// <summary>
    /// Counts time in intervals, and ticks each time an interval has passed: Update returns true on
    /// that frame. It ticks forever, or only a given number of times. A callback can be told of each tick
    /// and choose the length of the next interval.
    /// </summary>
    public class Timer
    {
        /// <summary>
        /// Number of ticks that stands for "tick forever"
        /// </summary>
        private const int Forever = -1;

        private float interval;
        private float time;
        private int ticks;
        /// <summary>
        /// ticksLeft counts down from ticks. Forever (-1) is never decremented, so it never reaches
        /// the 0 that stops the timer.
        /// </summary>
        private int ticksLeft;
        private TimerTick tick;

        /// <summary>
        /// A timer that ticks every interval, forever
        /// </summary>
        public Timer(float interval)
            : this(interval, Forever)
        {
        }

        /// <summary>
        /// A timer that ticks every interval, a number of times
        /// </summary>
        public Timer(float interval, int ticks)
        {
            this.interval = interval;
            this.ticks = ticks;
            Reset();
        }

        /// <summary>
        /// A timer that ticks forever on the first update, then after each interval the callback returns
        /// </summary>
        public Timer(TimerTick tick)
            : this(tick, 0)
        {
        }

        /// <summary>
        /// A timer that ticks forever every interval, calling back on each tick. The callback returns the next interval.
        /// </summary>
        public Timer(TimerTick tick, float interval)
            : this(interval, Forever)
        {
            // This is set after the chained constructor has run Reset.
            this.tick = tick;
        }

        /// <summary>
        /// Starts counting the current interval again from zero, with all its ticks
        /// </summary>
        public void Reset()
        {
            time = 0;
            ticksLeft = ticks;
        }

        /// <summary>
        /// Starts counting again from zero with a new interval
        /// </summary>
        public void Reset(float interval)
        {
            this.interval = interval;
            // This also restores every tick, not only the interval.
            Reset();
        }

        /// <summary>
        /// Starts counting again from zero with a new interval and a new number of ticks
        /// </summary>
        public void Reset(float interval, int ticks)
        {
            this.interval = interval;
            this.ticks = ticks;
            Reset();
        }

        /// <summary>
        /// Counts the time passed. Returns true if the timer ticked, false if not or if it has no ticks left.
        /// </summary>
        public bool Update(float elapsed)
        {
            // A timer made with 0 ticks never ticks.
            if (ticksLeft == 0)
                return false;

            time += elapsed;
            if (time < interval)
                return false;

            // The overshoot is kept, not dropped: with interval 1 and elapsed 1.3, 0.3 carries
            // over. Only one tick happens per Update, so with elapsed 2.5 the timer ticks now with
            // 1.5 left, and ticks again on the next Update.
            time -= interval;
            if (ticksLeft != Forever)
                ticksLeft--;

            if (tick != null)
                interval = tick(interval);

            return true;
        }
    }
}
