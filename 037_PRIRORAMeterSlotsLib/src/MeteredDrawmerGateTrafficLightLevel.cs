/*
 * Drives three gate indicator lights from a gate meter reading, with each light fading over its
 * own dB band instead of switching. Refresh takes the largest raw value across the bound entries,
 * or, when there is none, a closed or off code chosen by m_meterInFlag. It stores the result as
 * the DSP level and, unless it is the off code, converts it from linear to dB. The intensity
 * properties map that dB level through fixed bands within a -80 to 0 dB range, each limited to at
 * most 1.
 */
using System;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    public class MeteredDrawmerGateTrafficLightLevel : IMeteredGateTrafficLightLevel
    {
        // Meter range is -80dB to 0dB, threshold scaled to that range
        private static readonly double METER_RANGE = Math.Abs(80);

        /// <summary>
        /// Worked band edges: red runs from -62.4 to -57.6 dB, yellow from -65.6 to 0 dB, and green
        /// from -23.2 to -6.4 dB.
        /// </summary>
        private static readonly double RED_ON_DB = -80 + METER_RANGE * 0.22;
        private static readonly double RED_OFF_DB = -80 + METER_RANGE * 0.28;
        private static readonly double YELLOW_ON_DB = -80 + METER_RANGE * 1.00;
        private static readonly double YELLOW_OFF_DB = -80 + METER_RANGE * 0.18;
        private static readonly double GREEN_ON_DB = -80 + METER_RANGE * 0.92;
        private static readonly double GREEN_OFF_DB = -80 + METER_RANGE * 0.71;
        /// <summary>
        /// Used as a marker and compared by exact equality in Refresh and MeterOffViaDsp.
        /// </summary>
        private const double METER_OFF_DSP = 9.0;
        private const double METER_CLOSED_DSP = 0.0;
        private const double METER_OPEN_DB = 0.0;
        private const double METER_CLOSED_DB = -80.0;

        private readonly double m_initValueDecibels;
        private double m_dspLevel;
        private double m_decibelLevel;
        private bool m_meterInFlag;

        #region Implementation of IMeteredGateTrafficLightLevel

        public MeterFormatConverter.SingleMeterBarInfo MeterInfo { get; set; }

        public MeteredDrawmerGateTrafficLightLevel()
            : this(METER_CLOSED_DB)
        { }

        public MeteredDrawmerGateTrafficLightLevel(double initValueDecibels)
        {
            m_initValueDecibels = initValueDecibels;
            Reset();
        }

        /// <summary>
        /// Indicates whether the gate was closed (regardless of current transition state ).
        /// </summary>
        public double ClosedLedIntensity
        {
            get
            {
                // Reads 1 at or below -62.4 dB and falls linearly to 0 at -57.6 dB; for example,
                // -60 dB gives 1 - 2.4/4.8 = 0.5.
                return 1 - Math.Min((Math.Max(RED_ON_DB, m_decibelLevel) - RED_ON_DB) /
                                  (RED_OFF_DB - RED_ON_DB), 1);
            }
        }

        /// <summary>
        /// Indicates whether the gate was transitioning between closed and open.
        /// </summary>
        public double TransitionLedIntensity
        {
            get
            {
                // Reads 0 at or below -65.6 dB and reaches 1 only at 0 dB; for example, -32.8 dB
                // gives 32.8/65.6 = 0.5.
                return Math.Min((Math.Max(YELLOW_OFF_DB, m_decibelLevel) - YELLOW_OFF_DB) /
                                  (YELLOW_ON_DB - YELLOW_OFF_DB), 1);
            }
        }

        /// <summary>
        /// Indicates whether the gate was open enough not to affect the audio.
        /// </summary>
        public double OpenLedIntensity
        {
            get
            {
                // Reads 0 at or below -23.2 dB and 1 from -6.4 dB up; for example, -14.8 dB gives
                // 8.4/16.8 = 0.5.
                return Math.Min((Math.Max(GREEN_OFF_DB, m_decibelLevel) - GREEN_OFF_DB) /
                                  (GREEN_ON_DB - GREEN_OFF_DB), 1);
            }
        }

        public bool MeterOffViaDsp
        {
            get
            {
                // True after Reset, and after any Refresh that found no readings while
                // m_meterInFlag is false.
                return m_dspLevel == METER_OFF_DSP;
            }
        }

        #endregion

        /// <summary>
        /// Updates the Intensity values based upon current waveform level and configured thresholds.
        /// </summary>
        public void Refresh()
        {
            double maxSignalLevel = double.NaN;
            if (MeterInfo != null)
            {
                foreach (MeterEntry entry in MeterInfo.MeterEntries)
                {
                    double signalLevel = MeterSlots.GetRawMeterValue(entry);
                    if (maxSignalLevel.CompareTo(signalLevel) < 0)
                    {
                        maxSignalLevel = signalLevel;
                    }
                }
            }
            if (double.IsNaN(maxSignalLevel))
            {
                // no slots defined, set to off or closed
                if (m_meterInFlag)
                {
                    // A closed code of 0 converts to negative infinity dB below, which drives the
                    // closed light to 1 and the other two to 0.
                    maxSignalLevel = METER_CLOSED_DSP;
                }
                else
                {
                    maxSignalLevel = METER_OFF_DSP;
                }
            }
			m_dspLevel = maxSignalLevel;
		    if (m_dspLevel == METER_OFF_DSP)
		    {
                // The off code skips the logarithm and uses the initial dB level instead.
                m_decibelLevel = m_initValueDecibels;
                return;
            }

            // Linear amplitude to dB; for example, 0.1 gives -20 dB. A reading of 0 gives negative
            // infinity, which each intensity formula clamps at its lower edge.
            m_decibelLevel = 20 * Math.Log10(m_dspLevel);
        }

        public void Reset()
        {
            m_decibelLevel = m_initValueDecibels;
            // Setting the off code makes MeterOffViaDsp true until a Refresh reads real data.
            m_dspLevel = METER_OFF_DSP;
        }
   }
}
