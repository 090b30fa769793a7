using System.Collections.Generic;

namespace PRIRORA.NetworkTypes
{
    public static class RegularityProductFamilyHelpers
    {
        /// <summary>
        /// Regularities that apply only to the Prirora12 product. A new PerPrirora12 value must
        /// be added here to be recognised.
        /// </summary>
        private static readonly HashSet<AssignerRegularity> s_prirora12Regularities = new HashSet<AssignerRegularity>
        {
            AssignerRegularity.PerPrirora12Unit,
            AssignerRegularity.PerPrirora12AnalogueInput,
            AssignerRegularity.PerPrirora12DigitalInput,
            AssignerRegularity.PerPrirora12PlaybackReturn,
            AssignerRegularity.PerPrirora12TalkbackChan,
            AssignerRegularity.PerPrirora12MonitorOut,
            AssignerRegularity.PerPrirora12LineOut,
            AssignerRegularity.PerPrirora12HeadphoneOut,
            AssignerRegularity.PerPrirora12AflBus
        };

        /// <summary>
        /// Any value not in the set, including undefined enum values, returns false.
        /// </summary>
        public static bool IsPrirora12Regularity(this AssignerRegularity regularity)
        {
            return s_prirora12Regularities.Contains(regularity);
        }
    }
}
