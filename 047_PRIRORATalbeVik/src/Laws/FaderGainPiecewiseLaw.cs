/*
 * Narrows the piecewise law to parameters shown as gain: ILaw.UseMe passes only when DisplayAs is
 * Gain and the inherited travel-range check also passes.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// Abstract class of faders travel
    /// </summary>
    public abstract class FaderGainPiecewiseLaw : PiecewiseLaw
    {
        protected FaderGainPiecewiseLaw(
            FaderLawConfigData configData,
            RealPrepareEventArgs prepareEventArgs,
            double maxControlPosition,
            double minControlPosition)
            : base(configData, prepareEventArgs, maxControlPosition, minControlPosition)
        {
        }

        protected override bool UseThisLaw(PrepareEventArgs prepareEventArgs)
        {
            var displayAs = prepareEventArgs.DisplayAs;
            return displayAs == DisplayAs.Gain && base.UseThisLaw(prepareEventArgs);
        }

        protected class FaderLawConfigData : PiecewiseLawConfigData
        {
            /// <summary>
            /// Defaults firstSectionConstantValue to true, unlike the base default, so the first
            /// segment clamps to the lowest value while the last segment stays interpolated.
            /// </summary>
            public FaderLawConfigData(double[] gainValues, double[] refPoints, bool firstSectionConstantValue = true) : 
                base(gainValues, refPoints, firstSectionConstantValue)
            {
            }
        }
    }
}
