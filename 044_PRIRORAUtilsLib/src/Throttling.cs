/*
 * Three IThrottles policies decide on each call whether to suppress an action. One thins calls by
 * a count schedule, one allows a fixed number of calls, and one uses a heat level that rises with
 * each call and cools after idle time. ResetState returns each policy's counters to zero.
 */
using System;

namespace PRIRORA.UtilsLib
{
    public class ExpBackoffThrottler : IThrottles
    {
        public static bool ShouldThrottle(int count)
        {
            // Counts 1 to 10 pass, then only multiples of 10 below 100, of 100 below 1000, and of
            // 1000 beyond: 20 and 200 pass, while 11 and 150 are throttled.
            return !(count < 10 ||
                     (count < 100 && (count % 10) == 0) ||
                     (count < 1000 && (count % 100) == 0) ||
                     (count % 1000) == 0);
        }

        public bool ShouldThrottle()
        {
            return ShouldThrottle(++this.m_count);
        }

        public void ResetState()
        {
            this.m_count = 0;
        }

        private int m_count;
    }

    public class MaxCountThrottler : IThrottles
    {
        public MaxCountThrottler(int maxCount)
        {
            this.m_maxCount = maxCount;
        }

        public bool ShouldThrottle()
        {
            // The pre-increment means the first maxCount calls pass: with maxCount 3, calls 1 to 3
            // return false and the fourth returns true.
            return (++this.m_count) > this.m_maxCount;
        }

        public void ResetState()
        {
            this.m_count = 0;
        }

        private readonly int m_maxCount;
        private int m_count;
    }

    public class HotThrottler : IThrottles
    {
        public HotThrottler(double heatUpAmount, uint coolDownDelayMs, double coolDownRate)
        {
            this.m_heatUpAmount = heatUpAmount;
            this.m_coolDownDelayMs = coolDownDelayMs;
            this.m_coolDownRate = coolDownRate;
        }

        public bool ShouldThrottle()
        {
            // Determine the time delta between now and the last call
            var tickCount = EnvironmentEx.TickCount64;
            var tickDelta = tickCount - this.m_prevTickCount;
            this.m_prevTickCount = tickCount;

            // If the delay is longer than the delay required before cooling starts
            // start cooling
            if (tickDelta > this.m_coolDownDelayMs)
            {
                // Cooling counts only the time past the delay: 1500 ms idle with a 1000 ms delay
                // and a rate of 2 per second removes 1.0.
                var effectiveDelta = tickDelta - this.m_coolDownDelayMs;

                // Calculate the cool down amount in seconds (we use integer milliseconds)
                var coolDownAmount = effectiveDelta * 0.001 * this.m_coolDownRate;

                // Temperature stays within 0 to 1; the throttle check reads it before heating, so
                // with heatUpAmount 0.25 four rapid calls pass and the fifth is throttled.
                this.m_temp = Math.Max(this.m_temp - coolDownAmount, 0);
            }

            // If the we're fully throttled, return that
            var isThrottled = this.m_temp.ApproximatelyEquals(1);

            // Heat the throttler
            this.m_temp = Math.Min(this.m_temp + this.m_heatUpAmount, 1);

            // return throttling
            return isThrottled;
        }

        public void ResetState()
        {
            this.m_prevTickCount = 0;
            this.m_temp = 0;
        }

        private readonly double m_heatUpAmount;
        private readonly ulong m_coolDownDelayMs;
        private readonly double m_coolDownRate;

        private ulong m_prevTickCount;
        private double m_temp;
    }
}
