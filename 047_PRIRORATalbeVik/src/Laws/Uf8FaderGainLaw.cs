/*
 * Fixed fader law: a static table of eleven function values over reference points 0 to 32767, with
 * the first segment held constant, built once and shared by every instance. BuildLawIfCompatible
 * returns null unless the args' travel range equals the first and last table values.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// Fader law
    /// -10000 to +12
    /// </summary>
    public class Uf8FaderGainLaw : FaderGainPiecewiseLaw
    {
        private static readonly FaderLawConfigData s_lawConfigData;

        static Uf8FaderGainLaw()
        {
            var functionValues = new[] { -10000, -85d, -60, -40, -30, -20, -10, -5, 0, +6, +12 };
            // With control 0 to 100, point 1234 is rescaled to about 3.77.
            var refPoints = new[] { 0, 1234d, 3849, 7334, 11060, 14863, 19605, 23060, 26458, 29885, 32767 };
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
                law = new Uf8FaderGainLaw(realPrepareEventArgs, maxControlPosition, minControlPosition);
            }
            return law;
        }

        public Uf8FaderGainLaw(RealPrepareEventArgs prepareEventArgs, double maxControlPosition, double minControlPosition)
            : base(s_lawConfigData, prepareEventArgs, maxControlPosition, minControlPosition)
        {
        }
    }
}
