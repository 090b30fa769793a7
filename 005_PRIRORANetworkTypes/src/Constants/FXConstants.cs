/*
 * Limits for auto-pan LFO steps and the two transient shaper speed settings, where the slow speed
 * has the larger value.
 */
namespace PRIRORA.NetworkTypes.Constants
{
    public static class FXConstants
    {
        public const int AutoPanLfoInfiniteSteps = int.MaxValue;
        public const int AutoPanLfoMinSteps = 2;
        public const int AutoPanLfoMaxSteps = 16;

        public const double TransientShaperSlowSpeed = 1.0;
        public const double TransientShaperFastSpeed = 0.0;

        /// <summary>
        /// A count counts as infinite only above 16, so 16 is finite while 17 and
        /// AutoPanLfoInfiniteSteps (int.MaxValue) are infinite.
        /// </summary>
        public static bool AutoPanLfoStepsIsConsideredInfinite(int numSteps)
        {
            return numSteps > AutoPanLfoMaxSteps;
        }
    }
}
