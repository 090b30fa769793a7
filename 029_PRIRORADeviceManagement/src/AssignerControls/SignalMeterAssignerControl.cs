/*
 * Drives one or more meter legs, each pairing a meter range with a tile meter driver. For each
 * leg, UpdateLevel takes current and peak values for every contributing meter from MeterSlots. DAW
 * segment counts go through HuiSegmentsToDb, dB values are clamped to the range, and linear values
 * are clamped and then converted to dB. It keeps the maximum across meters. That level is either
 * shown as is or moved toward by a time-scaled rise or fall step from MeterTableScale. Each leg's
 * displayed dB level lives in a LevelInfo that persists between calls and that Prepare resets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.Meters;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// This class provides functionality to assigner controls for Tile's meter tiles.  Negative SignalLevels are limited to
    /// -infinity, and are thus displayed as -infinity or below the meter minimum (depending on setup/tile type). 
    /// </summary>
    public class SignalMeterAssignerControl : MeterAssignerControl
    {
        /// <summary>
        /// Stopwatch timestamp of the last smoothed update, shared by all legs; it starts at 0, so
        /// the first elapsed time is very large and the first step reaches its target directly.
        /// </summary>
        private long m_lastUpdate;
        private const MeterDisplayType DisplayType = MeterDisplayType.SignalSmall;

        /// <summary>
        /// One entry per leg, index-aligned with m_meterDrivers and m_meterBarInfos.
        /// </summary>
        private readonly LevelInfo[] m_levelInfos;

        public SignalMeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
            IHasMeterRangeInfo meterRangeInfo, TileMeterDriver meterDriver)
            : this(name, regularity, regular, index, new[] {meterRangeInfo}, new[] {meterDriver})
        {
        }

        public SignalMeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
            IReadOnlyList<IHasMeterRangeInfo> meterRangeInfos, IReadOnlyList<TileMeterDriver> meterDrivers, bool useLargestPossibleFormat = false):
            base(name, regularity, regular, index, meterDrivers, useLargestPossibleFormat)
        {
            // meterRangeInfo.Min and Max are limits for dB, but our conversion algorithm works with 
            // Max Signal Level and Min Signal Level.  Also, make sure that the ranges are valid.
            PriroraAssert.Assert(meterRangeInfos.Count == meterDrivers.Count);
            // At least one leg is required, and each range must have a matching driver.
            PriroraAssert.Assert(meterRangeInfos.Count > 0);
            m_levelInfos = new LevelInfo[meterRangeInfos.Count];
            // Copies each leg's dB range into a LevelInfo, which also precomputes the matching
            // linear limits.
            for (var ii = 0; ii < meterRangeInfos.Count; ++ii)
            {
                m_levelInfos[ii] = new LevelInfo(meterRangeInfos[ii].MinMeterdB, meterRangeInfos[ii].MaxMeterdB, meterRangeInfos[ii].InitialMeterdB);
            }
        }

        /// <summary>
        /// Per-leg range in both dB and linear form, plus dBLevel, the smoothed level shown on the
        /// meter, which carries over between UpdateLevel calls.
        /// </summary>
        private class LevelInfo
        {
            public double dBLevel { get; set; }
            public double MinSignalLevel { get; }

            public double MaxSignalLevel { get; }

            public double MinMeterdB { get; }

            public double MaxMeterdB { get; }

            public double InitialMeterdB { get; }

            public LevelInfo(double minMeterdB, double maxMeterdB, double initialMeterdB)
            {
                MinMeterdB = minMeterdB;
                MaxMeterdB = maxMeterdB;

                // Converts dB to linear amplitude, e.g. -60 dB gives 0.001 and 0 dB gives 1.0.
                MinSignalLevel = Math.Pow(10.0, 0.05 * MinMeterdB);
                MaxSignalLevel = Math.Pow(10.0, 0.05 * MaxMeterdB);

                InitialMeterdB = initialMeterdB;

                dBLevel = InitialMeterdB;
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            base.Prepare(e);

            foreach (var levelInfo in m_levelInfos)
            {
                // Restarts smoothing from the initial level, so the meter does not resume from a
                // stale reading.
                levelInfo.dBLevel = levelInfo.InitialMeterdB;
            }
        }

        /// <summary>
        /// Maps a count of lit segments to dB using the table below: 0 gives negative infinity, 1
        /// to 12 rise to 0 dB, and any other count, including negatives, gives 0 dB.
        /// </summary>
        public static double HuiSegmentsToDb(int nSegments)
        {
            switch(nSegments)
            {   
                case 0:
                    return Double.NegativeInfinity;
                case 1:
                    return -60.0;
                case 2:
                    return -50.0;
                case 3:
                    return -40.0;
                case 4:
                    return -30.0;
                case 5:
                    return -20.0;
                case 6:
                    return -14.0;
                case 7:
                    return -10.0;
                case 8:
                    return -8.0;
                case 9:
                    return -6.0;
                case 10:
                    return -4.0;
                case 11:
                    return -2.0;
                case 12:
                    return 0.0;
                default:
                    return 0.0;
            }
        }

        public sealed override void UpdateLevel()
        {
            if (ManualMeterDisplayMode) return;

            // Elapsed time is computed once before the leg loop, so every leg steps by the same
            // interval.
            var timeStamp = Stopwatch.GetTimestamp();
            var secondsSinceLastUpdate = (double) (timeStamp - m_lastUpdate)/Stopwatch.Frequency;
            for (var ii = 0; ii < NumTileMeterLegs; ++ii)
            {
                var meterDriver = m_meterDrivers[ii];
                var levelInfo = m_levelInfos[ii];
                var meterBarInfo = m_meterBarInfos[ii];

                if (meterBarInfo == null || m_outputValidity != OutputValidity.Valid)
                {
                    meterDriver.TurnOff();
                    continue;
                }

                // Starting at the initial level means no meter can pull the result below it, and a
                // bar with no entries reports the initial level.
                var level = levelInfo.InitialMeterdB;
                var peakLevel = levelInfo.InitialMeterdB;
                var meterOverload = false;

                // Loop over the meters contributing to this assigner control output, calculating 
                // the meterO.value and meterOPeak.value as the maximum for the individual meter value,
                // and looking for overloads.
                foreach (var meter in meterBarInfo.MeterEntries)
                {
                    var values = MeterSlots.GetRawAndPeakMeterValue(meter);

                    double peakValue;
                    double meterValue = values[0];

                    if (double.IsNaN(meterValue))
                    {
                        meterValue = levelInfo.InitialMeterdB;
                    }
                    else if (meter.IsDawMeter())
                    {
                        // Convert.ToInt32 rounds to the nearest integer, with halves going to
                        // even, e.g. 6.5 becomes 6 segments.
                        meterValue = HuiSegmentsToDb(Convert.ToInt32(meterValue));
                    }
                    else if (ValuesAlreadydB)
                    {
                        // Limit the values to the range.  Choose to always display 'below
                        // minimum' instead of 'minimum' in order to avoid problems with the -inf 
                        // gain for dynamics meters.
                        if (meterValue < levelInfo.MinMeterdB)
                        {
                            // Placing the value just below the minimum makes the meter show "below
                            // minimum" rather than sitting on the bottom mark.
                            meterValue = levelInfo.MinMeterdB - 1e-9;
                        }
                        else if (meterValue > levelInfo.MaxMeterdB)
                        {
                            meterValue = levelInfo.MaxMeterdB;
                        }
                    }
                    else if (meterValue <= 0)
                    {
                        // Non-positive linear values have no logarithm, so they fall back to the
                        // initial level.
                        meterValue = levelInfo.InitialMeterdB;
                    }
                    else
                    {
                        // Clamped in the linear domain before the log, e.g. with a -60 dB minimum
                        // the limit is 0.001, so 0.0005 becomes 0.001 minus 1e-9, just under -60
                        // dB.
                        var limitedValue = meterValue;
                        if (limitedValue < levelInfo.MinSignalLevel)
                        {
                            limitedValue = levelInfo.MinSignalLevel - 1e-9;
                        }
                        else if (limitedValue > levelInfo.MaxSignalLevel)
                        {
                            limitedValue = levelInfo.MaxSignalLevel;
                        }
                        meterValue = 20.0 * Math.Log10(limitedValue);
                    }

                    peakValue = values[1];
                    if (double.IsNaN(peakValue))
                    {
                        peakValue = levelInfo.InitialMeterdB;
                    }
                    else if (meter.IsDawMeter())
                    {
                        peakValue = HuiSegmentsToDb(Convert.ToInt32(peakValue));
                    }
                    else if (!ValuesAlreadydB)
                    {
                        // Unlike the current value, peaks are converted but never clamped to the
                        // range.
                        peakValue = peakValue <= 0 ? levelInfo.InitialMeterdB : 20.0 * Math.Log10(peakValue);
                    }

                    // Overload is queried only in PeakTilDismissed mode, and no longer once any
                    // meter of this leg has reported one.
                    if (m_meterOverloadDisplayMode == MeterOverloadDisplayMode.PeakTilDismissed && !meterOverload)
                    {
                        meterOverload = MeterSlots.GetMeterOverload(meter);
                    }

                    level = Math.Max(level, meterValue);
                    peakLevel = Math.Max(peakLevel, peakValue);
                }

                if (BallisticsAlreadyDone)
                {
                    // The source already applied ballistics, so the level is shown without
                    // smoothing.
                    levelInfo.dBLevel = level;
                }
                else
                {
                    // Written inside the leg loop, but the elapsed time was taken before the loop,
                    // so later legs are unaffected.
                    m_lastUpdate = timeStamp;

                    var rising = level >= levelInfo.dBLevel;
                    var rate = rising ? MeterTableScale.GetScaledDeltaDb(true, levelInfo.dBLevel, MeterDisplayType.SignalSmall) 
                                      : MeterTableScale.GetScaledDeltaDb(false, levelInfo.dBLevel, MeterDisplayType.SignalSmall);
                    // The table gives a per-second rate at the current level, scaled by elapsed
                    // seconds, e.g. 20 dB/s over 0.05 s is a 1 dB step.
                    rate *= secondsSinceLastUpdate;

                    if (rising)
                    {
                        // A rising step never exceeds the remaining gap, so a target 0.4 dB above
                        // gets a 0.4 dB step, not 1 dB.
                        rate = Math.Min(rate, level - levelInfo.dBLevel);
                    }
                    else
                    {
                        rate = Math.Max(rate, level - levelInfo.dBLevel);
                    }
                    levelInfo.dBLevel += rate;
                }
                // Sends the smoothed level alongside the unsmoothed peak and the overload flag.
                meterDriver.SendLevel(levelInfo.dBLevel, peakLevel, meterOverload);
            }
        }
    }
}
