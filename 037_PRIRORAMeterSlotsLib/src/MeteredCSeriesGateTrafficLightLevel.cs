/*
 * Turns gate state codes read from meter slots into on/off intensities for three indicator lights.
 * Refresh takes the largest raw value across the bound meter entries. It maps exactly 1, 2, 3 or 4
 * to a gate status, and maps anything else, or no readable value, to Unknown. The three intensity
 * properties read that status and each returns 1 or 0. Reset goes back to Unknown, where all three
 * lights read 0.
 */
using System;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    public class MeteredCSeriesGateTrafficLightLevel : IMeteredGateTrafficLightLevel
    {
        // Low values: 1, 2
        private const double GateClosed = 1;
        private const double GateClosing = 2;

        // High values: 3, 4
        private const double GateOpening = 3;
        private const double GateOpen = 4;

        /// <summary>
        /// Written only by Refresh, Reset and the constructor; read by all three intensity
        /// properties.
        /// </summary>
        private GateStatus m_status;

        #region Implementation of IMeteredGateTrafficLightLevel

        public MeterFormatConverter.SingleMeterBarInfo MeterInfo { get; set; }

        /// <summary>
        /// This variant never reports the meter as switched off.
        /// </summary>
        public bool MeterOffViaDsp
        {
            get
            {
                return false;
            }
        }

        #endregion
        
        /// <summary>
        /// Indicates whether the gate was closed (regardless of current transition state ).
        /// </summary>
        public double ClosedLedIntensity
        {
            get
            {
                // The closed light also stays on while the gate is opening, so Opening shows the
                // closed and transition lights together.
                if (m_status == GateStatus.Closed || m_status == GateStatus.Opening)
                {
                    return 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Indicates whether the gate was transitioning between closed and open.
        /// </summary>
        public double TransitionLedIntensity
        {
            get
            {
                // Lit in both transition directions, so on its own it cannot tell opening from
                // closing.
                if (m_status == GateStatus.Opening || m_status == GateStatus.Closing)
                {
                    return 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Indicates whether the gate was open enough not to affect the audio.
        /// </summary>
        public double OpenLedIntensity
        {
            get
            {
                if (m_status == GateStatus.Open)
                {
                    return 1;
                }
                return 0;
            }
        }

        public MeteredCSeriesGateTrafficLightLevel()
        {
            m_status = GateStatus.Unknown;
        }

        /// <summary>
        /// Updates the Intensity values based upon current waveform level and configured thresholds.
        /// </summary>
        public void Refresh()
        {
            // Starts as NaN. double.CompareTo orders NaN below every number, so the first real
            // reading replaces it, and NaN readings never replace a number.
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

            // Reached when there is no MeterInfo, no entries, or only NaN readings.
            if (double.IsNaN(maxSignalLevel))
            {
                m_status = GateStatus.Unknown;
                return;
            }

            // Matching is by exact equality, so a reading such as 2.5 yields Unknown and all
            // lights off.
            m_status = maxSignalLevel.Equals(GateClosed) ? GateStatus.Closed :
                      (maxSignalLevel.Equals(GateClosing) ? GateStatus.Closing : 
                      (maxSignalLevel.Equals(GateOpening) ? GateStatus.Opening : 
                      (maxSignalLevel.Equals(GateOpen) ? GateStatus.Open : GateStatus.Unknown)));
        }

        public void Reset()
        {
            m_status = GateStatus.Unknown;
        }

        /// <summary>
        /// Enum values equal the slot codes they are matched against.
        /// </summary>
        private enum GateStatus
        {
            Unknown = 0,
            Closed = 1,
            Closing = 2,
            Opening = 3,
            Open = 4,
        }
    }
}
