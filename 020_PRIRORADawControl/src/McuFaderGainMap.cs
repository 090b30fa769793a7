using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Per-DAW lookup tables from console fader level in dB to MCU 14-bit-style fader positions 0
    /// to 1023. Points are listed in ascending dB, and callers rely on that order.
    /// </summary>
    public static class McuFaderGainMap
    {
        // Mapped connection only tells us -10000dB - effectively off.
        // Our fader can go to +10dB in Studio One, Pro Tools, Luna, Ableton and Pyramix etc
        // This logic will limit it to what seems to be the max of +12dB mapped value.
        // DAWs don't usually list the displayed value.
        private static double GetMaxMappedFaderDB(double maxDawFaderDB) => Math.Min(maxDawFaderDB, 12.0);

        /// <summary>
        /// The keys must be unique; a duplicate dB value would make the static initialiser throw
        /// and break the whole class.
        /// </summary>
        private static readonly Dictionary<double, double> s_priroraToGenericMcuDaw = new Dictionary<double, double>
        {
            {-10000.0, 0.0},  // -INF always maps to 0, it means fader off in all DAWs.
            {-84.0, 16.0},
            {-60.0, 70.0},
            {-50.0, 102.0},
            {-40.0, 164.0},
            {-30.0, 288.0},
            {-20.0, 414.0},
            {-10.0, 538.0},
            {-5.0, 670.0},
            {+0.0, 800.0},
            {+5.0, 972.0},
            { GetMaxMappedFaderDB(10.0), 1023.0},
        };

        private static readonly Dictionary<double, double> s_priroraToLogicProDaw = new Dictionary<double, double>
        {
            {-10000.0, 0.0},  // -INF always maps to 0, it means fader off in all DAWs.
            {-85.0, 9.0},
            {-70.0, 12.0},
            {-60.0, 28.0},
            {-50.0, 90.0},
            {-40.0, 160.0},
            {-30.0, 249.0},
            {-20.0, 330.0},
            {-15.0, 404.0},
            {-10.0, 475.0},
            {-6.0, 617.0},
            {-3.0, 702.0},
            {+0.0, 777.0},
            {+3.0, 853.0},
            {+6.0, 927.0},
            {+12.0, 1023.0}  // Mapped limit
        };

        private static readonly Dictionary<double, double> s_priroraToCubaseDaw = new Dictionary<double, double>
        {
            {-10000.0, 0.0},  // -INF always maps to 0, it means fader off in all DAWs.
            {-85.0, 11.0},
            {-70.0, 25.0},
            {-60.0, 46.0},
            {-50.0, 110.0},
            {-40.0, 175.0},
            {-30.0, 300.0},
            {-20.0, 426.0},
            {-15.0, 480.0},
            {-10.0, 553.0},
            {-5.0, 678.0},
            {+0.0, 804.0},
            {+6.0, 955.0},
            {+12.0, 1023.0}  // Mapped limit
        };

        private static readonly Dictionary<double, double> s_priroraToStudioOneDaw = new Dictionary<double, double>
        {
            {-10000.0, 0.0},  // -INF always maps to 0, it means fader off in all DAWs.
            {-85.0, 28.0},
            {-70.0, 36.0},
            {-60.0, 40.0},
            {-54.0, 77.0},
            {-48.0, 114.0},
            {-36.0, 212.0},
            {-24.0, 360.0},
            {-12.0, 507.0},
            {-6.0, 630.0},
            {+0.0, 778.0},
            {+6.0, 925.0},
            { GetMaxMappedFaderDB(10.0), 1023.0},
        };

        private static readonly Dictionary<double, double> s_priroraToAbletonLiveDaw = new Dictionary<double, double>
        {
            {-10000.0, 0.0},  // -INF always maps to 0, it means fader off in all DAWs.
            {-69.0, 2.0},
            {-66.0, 11.0},
            {-60.0, 35.0},
            {-54.0, 69.0},
            {-48.0, 106.0},
            {-42.0, 146.0},
            {-36.0, 191.0},
            {-30.0, 244.0},
            {-24.0, 309.0},
            {-18.0, 409.0},
            {-12.0, 563.0},
            {-6.0, 716.0},
            {0.0, 870.0},
            {+6.0, 1023.0},  // Mapped limit
        };

        private static readonly Dictionary<double, double> s_priroraToLunaDaw = new Dictionary<double, double>
        {
            {-10000.0, 0.0},  // -INF always maps to 0, it means fader off in all DAWs.
            {-85.0, 18.0},
            {-60.0, 26.0},
            {-50.0, 96.0},
            {-40.0, 160.0},
            {-30.0, 248.0},
            {-20.0, 327.0},
            {-10.0, 471.0},
            {-6.0, 606.0},
            {+0.0, 771.0},
            {+6.0, 926.0},
            { GetMaxMappedFaderDB(12.0), 1023.0},
        };

        private static readonly Dictionary<double, double> s_priroraToPyramixDaw = new Dictionary<double, double>
        {
            {-10000.0, 0.0},  // -INF always maps to 0, it means fader off in all DAWs.
            {-85.0, 33.0},
            {-60.0, 48.0},
            {-50.0, 112.0},
            {-40.0, 176.0},
            {-30.0, 301.0},
            {-20.0, 426.0},
            {-10.0, 552.0},
            {-6.0, 651.0},
            {+0.0, 800.0},
            {+6.0, 941.0},
            { GetMaxMappedFaderDB(12.0), 1023.0},
        };
        /// <summary>
        /// Keys and Values of an unmodified Dictionary enumerate in the same order here, so each dB
        /// value lines up by index with its fader position.
        /// </summary>
        public static void GetPriroraToGenericMcuDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            // Note: We have to order them both the same way even though one is going to reverse the data internally.
            decibelValues = s_priroraToGenericMcuDaw.Keys.ToList().AsReadOnly();
            faderPositionValues = s_priroraToGenericMcuDaw.Values.ToList().AsReadOnly();
        }

        public static void GetPriroraToLogicProDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            decibelValues = s_priroraToLogicProDaw.Keys.ToList().AsReadOnly();
            faderPositionValues = s_priroraToLogicProDaw.Values.ToList().AsReadOnly();
        }

        public static void GetPriroraToCubaseDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            decibelValues = s_priroraToCubaseDaw.Keys.ToList().AsReadOnly();
            faderPositionValues = s_priroraToCubaseDaw.Values.ToList().AsReadOnly();
        }

        public static void GetPriroraToStudioOneDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            decibelValues = s_priroraToStudioOneDaw.Keys.ToList().AsReadOnly();
            faderPositionValues = s_priroraToStudioOneDaw.Values.ToList().AsReadOnly();
        }

        public static void GetPriroraToAbletonLiveDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            decibelValues = s_priroraToAbletonLiveDaw.Keys.ToList().AsReadOnly();
            faderPositionValues = s_priroraToAbletonLiveDaw.Values.ToList().AsReadOnly();
        }

        public static void GetPriroraToLunaDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            decibelValues = s_priroraToLunaDaw.Keys.ToList().AsReadOnly();
            faderPositionValues = s_priroraToLunaDaw.Values.ToList().AsReadOnly();
        }

        public static void GetPriroraToPyramixDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            decibelValues = s_priroraToPyramixDaw.Keys.ToList().AsReadOnly();
            faderPositionValues = s_priroraToPyramixDaw.Values.ToList().AsReadOnly();
        }
    }
}
