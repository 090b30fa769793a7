/*
 * Two meter drivers that turn a meter level into byte values and pass them, with strip index and
 * leg, to a callback supplied by the caller rather than messaging the device themselves. The
 * percentage driver maps a dB range linearly onto 0 to 100 and reverses it when the 100% level
 * lies below the 0% level. The segmented driver asks its base class for a segment number, flips it
 * for a reversed display and can set the top bit on overload.
 */
using System;
using PRIRORA.DeviceManagement;
using Options;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.EvratixDisplay
{
    public class QuanoViaPercentageTileMeterDriver : TileMeterDriver, IHasMeterRangeInfo
    {
        public delegate void MeterDisplayCallback(int stripIndex, int leg, Byte signalPercentageValue, Byte peakPercentageValue);

        private readonly MeterDisplayCallback m_meterDisplayCallback;
        private readonly int m_leg;
        private readonly int m_stripIndex;

        private readonly double m_minMeterLevel;
        private readonly double m_maxMeterLevel;

        private readonly bool m_reversed;

        double IHasMeterRangeInfo.MinMeterdB => m_minMeterLevel;

        double IHasMeterRangeInfo.MaxMeterdB => m_maxMeterLevel;

        /// <summary>
        /// In both branches this equals the 0% level passed to the constructor, so a meter starts
        /// empty.
        /// </summary>
        double IHasMeterRangeInfo.InitialMeterdB => m_reversed ? m_maxMeterLevel : m_minMeterLevel;

        public QuanoViaPercentageTileMeterDriver(double zeroPercentLevel, double hundredPercentLevel, MeterDisplayCallback meterDisplayCallback, int stripIndex, int leg = 0)
        {
            PriroraAssert.Assert(zeroPercentLevel != hundredPercentLevel, "QuanoViaPercentageTileMeterDriver: min level mustn't equal max level");

            m_stripIndex = stripIndex;
            m_leg = leg;
            // Stores the range as min and max either way; for 0% at 0 and 100% at -20 the driver
            // is reversed, with min -20 and max 0.
            m_reversed = hundredPercentLevel < zeroPercentLevel;
            m_minMeterLevel = m_reversed ? hundredPercentLevel : zeroPercentLevel;
            m_maxMeterLevel = m_reversed ? zeroPercentLevel : hundredPercentLevel;
            m_meterDisplayCallback = meterDisplayCallback;

        }

        private Byte LevelToPercentageMeterVal(double meterLevel)
        {
            // Worked for that reversed range: level -5 gives 100 * 15 / 20 = 75, then 100 - 75 =
            // 25 percent.
            double percentage = 100 * (meterLevel - m_minMeterLevel) / (m_maxMeterLevel - m_minMeterLevel);
            
            if (m_reversed)
            {
                percentage = 100 - percentage;
            }

            // Convert.ToByte rounds to the nearest integer, with halves going to even.
            return Convert.ToByte(percentage.RangeLimit(0, 100));
        }

        private void ApplyLevelToMeter(Byte levelPercentage, Byte peakPercentage)
        {
            m_meterDisplayCallback.Invoke(m_stripIndex, m_leg, levelPercentage, peakPercentage);
        }

        public override void TurnOff()
        {
            ApplyLevelToMeter(0, 0);
        }

        public override void SendLevel(double level)
        {
            ApplyLevelToMeter(LevelToPercentageMeterVal(level), 0);
        }

        public override void SendLevel(double level, double peakLevel, bool overload)
        {
            // The overload flag is not used by this driver.
            ApplyLevelToMeter(LevelToPercentageMeterVal(level), LevelToPercentageMeterVal(peakLevel));
        }

        public override void DisplayTestModeFraction(double fractionLit)
        {
            // Expects a fraction from 0 to 1; 0.5 lights 50 percent.
            ApplyLevelToMeter(Convert.ToByte(100*fractionLit), 0);
        }
    }

    class QuanoViaSegmentedTileMeterDriver : SegmentedMeterDriver
    {
        public delegate void MeterDisplayCallback(int stripIndex, int leg, Byte signalSegmentValue, Byte peakSegmentValue);

        private readonly MeterDisplayCallback m_meterDisplayCallback;
        private readonly Boolean m_signalTopBitShowsOverload;
        private readonly Boolean m_peakTopBitShowsOverload;
        private readonly Byte? m_disabledMeterSignalValue;
        private readonly int m_leg;
        private readonly int m_stripIndex;

        public QuanoViaSegmentedTileMeterDriver(double[] segmentLevels, MeterDisplayCallback meterDisplayCallback, int stripIndex, int leg = 0, Boolean gainReductionMeter = false,
            Boolean signalTopBitShowsOverload = false, Boolean peakTopBitShowsOverload = false, Byte? disabledMeterSignalValue = null) : base(segmentLevels, gainReductionMeter)
        {
            m_stripIndex = stripIndex;
            m_leg = leg;
            m_signalTopBitShowsOverload = signalTopBitShowsOverload;
            m_peakTopBitShowsOverload = peakTopBitShowsOverload;
            m_disabledMeterSignalValue = disabledMeterSignalValue;
            m_meterDisplayCallback = meterDisplayCallback;
        }

        public override void TurnOff()
        {
            // A meter switched off shows the configured disabled value if one was given, else 0,
            // with no peak.
            m_meterDisplayCallback.Invoke(m_stripIndex, m_leg, m_disabledMeterSignalValue ?? 0, 0);
        }

        public override void SendLevel(double level)
        {
            // Null peak and overload mean no peak segment and no overload bit, so peak goes out as
            // 0.
            SendValuesToMeter(level, null, null);
        }

        public override void SendLevel(double level, double peakLevel, Boolean overload)
        {
            SendValuesToMeter(level, peakLevel, overload);
        }

        public override void DisplayTestModeFraction(double fractionLit)
        {
        }

        private void SendValuesToMeter(double level, double? peakLevel, Boolean? overload)
        {

            Byte signal = (Byte)LevelToSegmentNum(level);
            
            Byte? peak = peakLevel == null ? null : (Byte?) LevelToSegmentNum(peakLevel.Value);

            if (ReversedDisplay)
            {
                // With 10 segments, a signal of 3 becomes 7.
                signal = (Byte) (NumSegments - signal);
                if (peak != null)
                {
                    peak = (Byte) (NumSegments - peak);
                }
            }

            if (overload == true)
            {
                if (m_signalTopBitShowsOverload)
                {
                    // Bit 7 marks overload: signal 5 becomes 0x85.
                    signal |= 0x80;
                }

                if (m_peakTopBitShowsOverload)
                {
                    // A null peak stays null under the lifted |= operator and is sent as 0 below.
                    peak |= 0x80;
                }
            }

            m_meterDisplayCallback.Invoke(m_stripIndex, m_leg, signal, peak ?? 0);
        }
    }
}
