namespace PRIRORA.DawControl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Maps raw fader positions in PRIRORA (processed by DawFaderGainLaw) to the approximated equivalant
    /// value in the HUI controller. This map is from PRIRORA to Controller and is used when sending fader
    ///  positions to the HUI controller.
    /// </summary>
    internal static class HuiFaderGainMap
    {
        #region Static Fields

        /// <summary>
        /// Keys are console fader gain in dB and values are HUI fader positions, ordered from
        /// lowest to highest. The order matters because the lists handed out below keep it.
        /// </summary>
        private static readonly Dictionary<double, double> s_priroraToHuiDaw;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes static members of the <see cref="HuiFaderGainMap"/> class.
        /// </summary>
        static HuiFaderGainMap()
        {
            // The VU display in the HUI is used to display the nominal-offset of the fader gain law in db. It can go up to 18db.
            // Our fader gain law offset is 14db nominal. If we set the offset to the max of 18db then we get a left-shifted curve that
            // uses the range too efficiently -- we end up with the bottom of the scale clamping.
            // All is a matter of taste -- I don't know if PT uses all the resolution of faders of it's in TDM mode and the fader GUI
            // has the 10.5db position marked "0db", but I choose to have 0db at the pos marked 0db -- IOW constraining the offset to
            // 12db is not a bad thing.
            const double MaxGainDb = 12;
            // With MaxGainDb at 12, the top key is Math.Min(12, 12) = 12 dB, which maps to
            // position 1022.
            double maxMappedFaderDb = GetMaxMappedFaderDB(MaxGainDb);

            // The dictionary keeps its insertion order because no entries are ever removed. The
            // callers below rely on that order to pair each key with its value.
            s_priroraToHuiDaw = new Dictionary<double, double>
                            {
                                // Neg inf
                                { -10000, 0 },

                                // Neg 24
                                { -84, 16 },

                                // Neg 10.5
                                { -60, 70 },

                                // Neg 0
                                { -50, 100 },

                                // Pos 10.5
                                { -40, 132 },

                                // Pos 12
                                { -30, 256 },

                                // Pos 13.5 ..
                                { -20, 378 },
                                { -10, 572 },
                                { -5, 668 },
                                { 0, 766 },
                                { 5, 872 },
                                { maxMappedFaderDb, 1022 }
                            };
        }

        #endregion

        #region Methods

        private static double GetMaxMappedFaderDB(double maxDawFaderDB)
        {
            // The result is capped at 12 dB, so a larger request still ends the map at 12. This
            // keeps the top key above the 5 dB entry, so the keys keep rising.
            return Math.Min(maxDawFaderDB, 12);
        }

        /// <summary>
        /// Gets a a list of PRIRORA-fader vs HUI fader positions.
        /// </summary>
        /// <param name="decibelValues">List of fader values in decibels.</param>
        /// <param name="faderPositionValues">List of the corresponding FaderPosition values.</param>
        public static void GetPriroraToHuiDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            // Keys and values are copied in the same order, so index i in one list matches index i
            // in the other. Changes to the returned lists cannot reach the map.
            decibelValues = s_priroraToHuiDaw.Keys.ToList().AsReadOnly();
            faderPositionValues = s_priroraToHuiDaw.Values.ToList().AsReadOnly();
        }

        #endregion
    }
}
