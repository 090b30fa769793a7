/*
 * Fixed fader law: a static table of eleven function values over reference points 0 to 4095, with
 * the first segment held constant, built once and shared by every instance. BuildLawIfCompatible
 * returns null unless the args' travel range equals the first and last table values.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// Tempest Fader law
    /// -10,000 to +10 dB
    /// </summary>
    public class TempestFaderGainLaw : FaderGainPiecewiseLaw
    {
        private static readonly FaderLawConfigData s_lawConfigData;

        static TempestFaderGainLaw()
        {
            var functionValues = new[] { -10000, -85d, -50, -40, -30, -20, -10, -5, 0, +5, +10 };
            // With control 0 to 1, point 2368 is rescaled to about 0.578.
            var refPoints = new[] { 0, 20d, 414, 838, 1303, 1816, 2368, 2802, 3241, 3674, 4095 };
            var firstSectionConstantValue = true;
            s_lawConfigData = new FaderLawConfigData(functionValues, refPoints, firstSectionConstantValue);
        }

        /// <summary>
        /// Checks only the travel range; the gain-display condition applies through the instance's
        /// ILaw.UseMe.
        /// </summary>
        public static bool UseMe(PrepareEventArgs prepareEventArgs)
        {
            return UseMe(s_lawConfigData, prepareEventArgs);
        }

        public static ILaw BuildLawIfCompatible(RealPrepareEventArgs realPrepareEventArgs, double maxControlPosition, double minControlPosition)
        {
            ILaw law = null;
            if (UseMe(realPrepareEventArgs))
            {
                law = new TempestFaderGainLaw(realPrepareEventArgs, maxControlPosition, minControlPosition);
            }
            return law;
        }

        public TempestFaderGainLaw(RealPrepareEventArgs prepareEventArgs, double maxControlPosition, double minControlPosition)
            : base(s_lawConfigData, prepareEventArgs, maxControlPosition, minControlPosition)
        {
        }
    }
}
