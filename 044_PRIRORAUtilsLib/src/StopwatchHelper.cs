/*
 * Profiling timers kept in a static registry keyed by name. Each ProfilingStopwatch registers
 * itself under a unique name at construction, and ListAll or ShowByName print from that registry
 * to the console. StartProfiling stores a Stopwatch timestamp; StopProfiling passes the elapsed
 * ticks to AddReading and returns them. ReservoirProfilingStopwatch keeps a fixed-size random
 * sample for mean and mean absolute deviation, StandardProfilingStopwatch keeps only a running
 * mean, and MaxMinReservoirProfilingStopwatch adds extremes on top of the reservoir.
 * StopwatchHelperFunctions converts raw timestamp ticks to milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    public class MaxMinReservoirProfilingStopwatch : ReservoirProfilingStopwatch
    {
        public MaxMinReservoirProfilingStopwatch(string name, int reservoirSize=10000) : base(name, reservoirSize) {}
        /// <summary>
        /// Extremes over every reading since creation. Reset is not overridden here, so they
        /// survive a reset of the reservoir.
        /// </summary>
        private long m_minIntervalTime = long.MaxValue;
        private long m_maxIntervalTime = long.MinValue;

        public float MaxIntervalTime => StopwatchHelperFunctions.TimestampTicksToMilliseconds(m_maxIntervalTime);
        public float MinIntervalTime => StopwatchHelperFunctions.TimestampTicksToMilliseconds(m_minIntervalTime);

        public override void AddReading(long elapsedTicks)
        {
            base.AddReading(elapsedTicks);
            if (elapsedTicks < m_minIntervalTime)
            {
                m_minIntervalTime = elapsedTicks;
            }
            if (elapsedTicks > m_maxIntervalTime)
            {
                m_maxIntervalTime = elapsedTicks;
            }
        }

        public override void Show(string preamble = null)
        {
            base.Show(preamble);
            Console.WriteLine("{0}  Min: {1} Max: {2}", preamble, MinIntervalTime, MaxIntervalTime);
        }
    }

    public abstract class ProfilingStopwatch
    {
        #region static members

        /// <summary>
        /// Maps each stopwatch's final, possibly suffixed name to the instance, and ShowByName
        /// looks up by that final name.
        /// </summary>
        private static readonly Dictionary<string, ProfilingStopwatch> s_allStopwatches = new Dictionary<string, ProfilingStopwatch>();

        #endregion

        private readonly string m_name;

        protected ProfilingStopwatch(string name)
        {
            m_name = name;
            // Appends a counter until the name is free: with "Draw" and "Draw1" taken, a new
            // "Draw" tries "Draw1", then becomes "Draw2".
            var i = 1;
            while (s_allStopwatches.ContainsKey(m_name))  // names should be unique
            {
                m_name = name + i;
                ++i;
            }
            s_allStopwatches.Add(Name, this);
        }

        ~ProfilingStopwatch()
        {
            s_allStopwatches.Remove(Name);
        }

        public string Name => m_name;

        public abstract void Reset();

        public abstract void StartProfiling();

        public abstract long StopProfiling();

        public abstract void AddReading(long elapsedTicks);  // must be used by any non-standard derived class

        public static void ListAll()
        {
            Console.WriteLine("Listing {0} stopwatches:", s_allStopwatches.Count);
            foreach (var stopwatch in s_allStopwatches.Values)
            {
                Console.WriteLine(stopwatch.Name);
            }
        }

        public static void ShowByName(string name)
        {
            Console.WriteLine("Showing detail for stopwatch " + name + ":");
            ProfilingStopwatch stopwatch;
            if (s_allStopwatches.TryGetValue(name, out stopwatch))
            {
                stopwatch.Show("  ");
            }
            else
            {
                Console.WriteLine("Could not find stopwatch.");
            }
        }

        public virtual void Show(string preamble = null)
        {
            Console.WriteLine("{0}Stopwatch \"{1}\":", preamble, Name);
        }
    }

    public class ReservoirProfilingStopwatch : ProfilingStopwatch
    {
        /// <summary>
        /// Reservoir of sampled readings; only the first min(m_count, length) slots are meaningful.
        /// </summary>
        private readonly long[] m_readings;
        /// <summary>
        /// Total readings since the last Reset, which can exceed the reservoir size.
        /// </summary>
        private int m_count;
        private readonly Random m_random;
        private long m_beginTicks;

        public ReservoirProfilingStopwatch(string name, int reservoirSize=10000) : base(name)
        {
            m_readings = new long[reservoirSize];
            m_random = new Random();
        }

        public override void Reset()
        {
            // Only the count is cleared. Old slot values are overwritten as new readings refill
            // from index 0, and the statistics read only the refilled slots.
            m_count = 0;
        }

        public override void StartProfiling()
        {
            // There is one start timestamp per instance, so a second StartProfiling before
            // StopProfiling restarts the interval.
            m_beginTicks = Stopwatch.GetTimestamp();
        }

        public override long StopProfiling()
        {
            var elapsed = Stopwatch.GetTimestamp() - m_beginTicks;
            AddReading(elapsed);
            return elapsed;
        }

        public override void AddReading(long elapsedTicks)
        {
            // Reservoir sampling: the first n readings fill the slots in order. After that, the
            // reading numbered m_count (zero-based) lands in a random slot with probability
            // n/(m_count+1). With size 3, the fourth reading picks an index in 0..3 and replaces a
            // slot 3 times out of 4.
            var numReservoirElements = m_readings.Length;
            if (m_count < numReservoirElements)
            {
                m_readings[m_count] = elapsedTicks;
            }
            else
            {
                var index = m_random.Next(0, m_count+1);
                if (index < numReservoirElements)
                {
                    m_readings[index] = elapsedTicks;
                }
            }
            ++m_count;
        }

        public float MeanInterval
        {
            get
            {
                if (m_count > 0)
                {
                    // Averages only the sampled slots, in integer ticks and truncated before
                    // conversion; with reservoir size 3 and 5 readings, 3 slots count.
                    var numIntervals = Math.Min(m_count, m_readings.Length);
                    long sum = 0;
                    for (var i = 0; i < numIntervals; ++i)
                    {
                        sum += m_readings[i];
                    }
                    return StopwatchHelperFunctions.TimestampTicksToMilliseconds(sum / numIntervals);
                }
                return 0;
            }
        }

        public float MeanAbsoluteDeviation
        {
            get
            {
                if (m_count > 0)
                {
                    var numIntervals = Math.Min(m_count, m_readings.Length);
                    long sum = 0;
                    for (var i = 0; i < numIntervals; ++i)
                    {
                        sum += m_readings[i];
                    }
                    // The mean is an integer number of ticks, so deviations are measured from a
                    // truncated mean.
                    var mean = sum / numIntervals;
                    sum = 0;  // reuse it
                    for (var i = 0; i < numIntervals; ++i)
                    {
                        sum += Math.Abs(m_readings[i] - mean);
                    }
                    return StopwatchHelperFunctions.TimestampTicksToMilliseconds(sum / numIntervals);
                }
                return 0;
            }
        }

        public int IntervalCount => m_count;

        public override void Show(string preamble = null)
        {
            base.Show(preamble);
            Console.WriteLine("{0}  IntervalCount: {1} Mean: {2} MeanAbsDeviation: {3}", preamble, IntervalCount, MeanInterval, MeanAbsoluteDeviation);
        }
    }

    public class StandardProfilingStopwatch : ProfilingStopwatch
    {
        private int m_count;
        private long m_mean;
        private long m_beginTicks;

        public StandardProfilingStopwatch(string name) : base(name) {}

        public override void Reset()
        {
            m_count = 0;
            m_mean = 0;
        }

        public override void StartProfiling()
        {
            m_beginTicks = Stopwatch.GetTimestamp();
        }

        public override long StopProfiling()
        {
            var elapsed = Stopwatch.GetTimestamp() - m_beginTicks;
            AddReading(elapsed);
            return elapsed;
        }

        public override void AddReading(long elapsedTicks)
        {
            // Running mean in integer ticks, truncated at each step: a mean of 10 over 2 readings
            // plus a reading of 13 gives (20 + 13) / 3 = 11.
            m_mean = (m_mean * m_count + elapsedTicks) / (m_count + 1);
            ++m_count;
        }

        public float MeanInterval
        {
            get
            {
                if (m_count > 0)
                {
                    return StopwatchHelperFunctions.TimestampTicksToMilliseconds(m_mean);
                }
                return 0;
            }
        }

        public int IntervalCount => m_count;

        public override void Show(string preamble = null)
        {
            base.Show(preamble);
            Console.WriteLine("{0}  IntervalCount: {1} Mean: {2}", preamble, IntervalCount, MeanInterval);
        }
    }

    public static class StopwatchHelperFunctions
    {
        public static float TimestampTicksToMilliseconds(this long timeStampTicks)
        {
            // Computes ticks * 1000 / Stopwatch.Frequency, so 5,000,000 ticks at 10,000,000 ticks
            // per second gives 500 ms.
            timeStampTicks *= 1000L;
            return (float)timeStampTicks / Stopwatch.Frequency;
        }

        public static long MillisecondsToTimestampTicks(int milliseconds)
        {
            // Stopwatch.Frequency is a long, so the product is computed in long and the division
            // truncates: 250 ms at 10,000,000 ticks per second gives 2,500,000 ticks.
            return (milliseconds * Stopwatch.Frequency) / 1000L;
        }

        public static float MillisecondsSinceTimestamp(this long startTimestamp)
        {
            // Expects a value taken earlier with Stopwatch.GetTimestamp.
            return TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - startTimestamp);
        }
    }

}
