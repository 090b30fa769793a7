/*
 * Classifies AssignerRegularity values as belonging to the Prirora12 group by membership in a
 * fixed static set. IsPrirora12Regularity is an extension method doing a HashSet lookup. Any value
 * not listed, including enum members added later, reports false. The set is filled once at type
 * initialisation and is not changed afterwards.
 */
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
            AssignerRegularity.PerPrirora12AflBus,
            // Used by 032/033: the PRIRORA12's monitor bus, centre section, ADAT inputs and the
            // paths of 033's Prirora12PathConfig.
            AssignerRegularity.MonitorBus,
            AssignerRegularity.Prirora12CentreSection,
            AssignerRegularity.Prirora12AdatIn,
            AssignerRegularity.Prirora12Monitor,
            AssignerRegularity.Prirora12MonitorBuses,
            AssignerRegularity.Prirora12MonitorInputs,
            AssignerRegularity.Prirora12MonitorTalkbackInputs,
            AssignerRegularity.Prirora12MonitorBusRouting,
            AssignerRegularity.Prirora12WordClockInput,
            AssignerRegularity.Prirora12MainInput,
            AssignerRegularity.Prirora12MainTalkbackInput,
            AssignerRegularity.Prirora12SurroundIo,
            AssignerRegularity.Prirora12AltsAndTb,
            AssignerRegularity.Prirora12MainOutput,
            AssignerRegularity.Prirora12AesSource,
            AssignerRegularity.Prirora12TalkbackFromInput,
            AssignerRegularity.Prirora12TalkbackFromClient,
            AssignerRegularity.Prirora12TalkbackFromMics,
            AssignerRegularity.Prirora12Meter
        };

        /// <summary>
        /// Membership is exact, not based on name patterns. PerPrirora12LineOut returns true, and
        /// so does MonitorBus, which has no Prirora12 prefix. Any unlisted value returns false.
        /// </summary>
        public static bool IsPrirora12Regularity(this AssignerRegularity regularity)
        {
            return s_prirora12Regularities.Contains(regularity);
        }
    }
}
