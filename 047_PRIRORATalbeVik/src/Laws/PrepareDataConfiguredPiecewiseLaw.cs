/*
 * Builds a piecewise law from a table carried in the mapped prepare args instead of a fixed one,
 * taking its values, reference points, constant-end flags, inversion and scale from them.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.Laws
{
    public class PrepareDataConfiguredPiecewiseLaw : PiecewiseLaw
    {
        protected PrepareDataConfiguredPiecewiseLaw(
            PiecewiseLawConfigData configData,
            RealPrepareEventArgs prepareEventArgs,
            double maxControlPosition,
            double minControlPosition)
            : base(configData, prepareEventArgs, maxControlPosition, minControlPosition)
        {
        }

        public static ILaw BuildLawIfCompatible(
            MappedLawRealPrepareEventArgs mappedLawRealPrepareEventArgs,
            double maxControlPosition,
            double minControlPosition)
        {
            // Returns null when no mapping is configured, so the caller can try other laws.
            if (!mappedLawRealPrepareEventArgs.MappingConfigured)
            {
                return null;
            }
            var lawConfigData = new PiecewiseLawConfigData(
                mappedLawRealPrepareEventArgs.MappedFunctionValues,
                mappedLawRealPrepareEventArgs.MappedControlRefPoints,
                mappedLawRealPrepareEventArgs.FirstSectionConstantValue,
                mappedLawRealPrepareEventArgs.LastSectionConstantValue,
                mappedLawRealPrepareEventArgs.TravelInverted,
                mappedLawRealPrepareEventArgs.MappingScale);
            ILaw law = null;
            // Also null when the args' travel min and max differ from the mapped table's first and
            // last values; this matches the constructor's check, so construction here does not
            // throw.
            if (UseMe(lawConfigData, mappedLawRealPrepareEventArgs))
            {
                law = new PrepareDataConfiguredPiecewiseLaw(
                    lawConfigData,
                    mappedLawRealPrepareEventArgs,
                    maxControlPosition,
                    minControlPosition);
            }
            return law;
        }
    }
}
