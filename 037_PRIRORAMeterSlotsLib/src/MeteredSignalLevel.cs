/*
 * Produces a smoothed signal level and a peak level in dB for one meter bar from its bound slots,
 * and flags overload. Refresh gathers the highest signal and peak values across entries,
 * converting linear slots to dB. It then moves the displayed signal toward that target at a rate
 * from MeterTableScale, scaled by the time since the previous successful refresh and clamped so it
 * never passes the target. The reported peak is the slot peak or the smoothed signal, whichever is
 * higher. SetMeterDisplayType sets both the fill scale and the linear bounds used to clamp linear
 * signal readings, so it belongs before the first Refresh.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.MeterSlotsLib
{
    public class MeteredSignalLevel
    {
        private readonly double m_initValueDecibels;
        private MeterDisplayType m_displayType;
        private double m_minSignalLevel;
        private double m_maxSignalLevel;
        /// <summary>
        /// Time of the last successful refresh. It starts at 0, so the first refresh sees a very
        /// large interval and the clamp lets the signal jump straight to its target.
        /// </summary>
        private long m_lastRefreshTimeTicks;

        public double SignalLevelDecibels { get; private set; }
        public double PeakLevelDecibels { get; private set; }

        public MeteredSignalLevel(double initValueDecibels)
        {
            m_initValueDecibels = initValueDecibels;
            SignalLevelDecibels = m_initValueDecibels;
            PeakLevelDecibels = m_initValueDecibels;
        }

        public MeterFormatConverter.SingleMeterBarInfo MeterInfo { get; set; }

        public double SignalMeterFillProportion
        {
            get { return MeterTableScale.GetMeterFill(SignalLevelDecibels, m_displayType); }
        }

        public double PeakMeterFillProportion
        {
            get { return MeterTableScale.GetMeterFill(PeakLevelDecibels, m_displayType); }
        }

        public bool IsOverloaded { get; private set; }

        public double? AttackDeltaDb { get; set; }
        public double? ReleaseDeltaDb { get; set; }

        public void SetMeterDisplayType(MeterDisplayType type)
        {
            m_displayType = type;
            // The scale ends are converted from dB to linear amplitude; for example, -60 dB
            // becomes 0.001 and 0 dB becomes 1.
            m_minSignalLevel = Math.Pow(10, 0.05 * MeterTableScale.MinScaleVal(m_displayType));
            m_maxSignalLevel = Math.Pow(10, 0.05 * MeterTableScale.MaxScaleVal(m_displayType));
        }

        public void Refresh()
        {
            // Cleared on every call and set again only if an entry reports overload, so a failed
            // refresh leaves it false.
            IsOverloaded = false;

            double maxSignalLevelDecibels = m_initValueDecibels;
            double maxPeakLevelDecibels = m_initValueDecibels;

            bool succeeded = ProcessMeterSlots(ref maxSignalLevelDecibels, ref maxPeakLevelDecibels);
            // On failure the levels and the refresh time stay unchanged, so the next successful
            // refresh's interval also covers the skipped time.
            if (!succeeded || double.IsNaN(maxSignalLevelDecibels) || double.IsNaN(maxPeakLevelDecibels))
            {
                return;
            }

            long newRefreshTime = Stopwatch.GetTimestamp();

            double deltaTimeSeconds = (double)(newRefreshTime - m_lastRefreshTimeTicks) / Stopwatch.Frequency;
            m_lastRefreshTimeTicks = newRefreshTime;

            // An unchanged level counts as attack.
            bool isAttack = maxSignalLevelDecibels >= SignalLevelDecibels;

            double scaledDeltaDb = MeterTableScale.GetScaledDeltaDb(isAttack, SignalLevelDecibels, m_displayType, AttackDeltaDb, ReleaseDeltaDb);

            scaledDeltaDb *= deltaTimeSeconds;
            // The clamp stops the step at the target. For example, at -20 dB with a -10 dB target
            // and a 100 dB/s rate, 0.05 s gives a 5 dB step, while 0.2 s gives 20 dB, which is cut
            // to 10 dB.
            scaledDeltaDb = isAttack ?
                Math.Min(scaledDeltaDb, maxSignalLevelDecibels - SignalLevelDecibels) :
                Math.Max(scaledDeltaDb, maxSignalLevelDecibels - SignalLevelDecibels);

            SignalLevelDecibels += scaledDeltaDb;
            
            // If the peak segment drops down, then the signal segment becomes the new peak.
            //  Now, this most likely won't be the case exactly - the peak will drop, but then the peak will immediately rebound with
            //  the peak value that it is supposed to be. However, since we do decay of the signal level, decay via attack or release rate,
            //  this will generally appear to peak meters as the drop of the peak before the peak re-aligns.
            PeakLevelDecibels = Math.Max(maxPeakLevelDecibels, SignalLevelDecibels);
        }

        public void Reset()
        {
            // Only the signal level is reset. The peak and refresh time keep their values, and the
            // next Refresh recomputes the peak from slot data.
            SignalLevelDecibels = m_initValueDecibels;
        }

        private bool ProcessMeterSlots(ref double maxSignalLevelDecibels, ref double maxPeakLevelDecibels)
        {
            // MeterInfo is read once here for the null check.
            MeterFormatConverter.SingleMeterBarInfo meterInfo = MeterInfo;

            if (meterInfo == null)
            {
                return false;
            }

            foreach (MeterEntry entry in meterInfo.MeterEntries)
            {
                // Index 0 holds the signal level and index 1 holds the peak.
                double[] signalAndPeakLevel = MeterSlots.GetRawAndPeakMeterValue(entry);
                double signalLevelDecibels;
                double peakLevelDecibels;
                
                switch (MeterSlots.GetSignalFormat(entry))
                {
                    case SignalFormat.Linear:
                        // The meter value for the entry is specified as linear power, so convert the value into dB
                        signalLevelDecibels = ConvertSignalLevelToDecibels(signalAndPeakLevel[0]);
                        peakLevelDecibels = ConvertSignalPeakToDecibels(signalAndPeakLevel[1]);
                        break;
                    case SignalFormat.Logarithmic:
                        // The meter value for the entry is specified in dB.
                        signalLevelDecibels = signalAndPeakLevel[0];
                        peakLevelDecibels = signalAndPeakLevel[1];
                        break;
                    default:
                        // Throws out of Refresh, leaving all levels unchanged.
                        throw new NotSupportedException("Unsupported meter signal format");
                }

                maxSignalLevelDecibels = Math.Max(maxSignalLevelDecibels, signalLevelDecibels);
                maxPeakLevelDecibels = Math.Max(maxPeakLevelDecibels, peakLevelDecibels);

                // The first overloaded entry sets the flag for this refresh, and later entries are
                // no longer queried.
                if (!IsOverloaded)
                {
                    IsOverloaded = MeterSlots.GetMeterOverload(entry);
                }
            }

            return true;
        }

        private double ConvertSignalLevelToDecibels(double linearSignalLevel)
        {
            if (!LinearLevelCanBeConvertedToDecibels(linearSignalLevel))
            {
                return m_initValueDecibels;
            }

            return 20 * Math.Log10(RangeLimitHelper.RangeLimit(linearSignalLevel, m_minSignalLevel, m_maxSignalLevel));
        }

        private double ConvertSignalPeakToDecibels(double linearSignalPeak)
        {
            if (!LinearLevelCanBeConvertedToDecibels(linearSignalPeak))
            {
                return m_initValueDecibels;
            }

            return 20 * Math.Log10(linearSignalPeak);
        }

        private static bool LinearLevelCanBeConvertedToDecibels(double level)
        {
            // The logarithm is defined only for positive values; NaN, zero and negative readings
            // fall back to the initial dB value.
            return !double.IsNaN(level) && level > 0;
        }
    }
}
