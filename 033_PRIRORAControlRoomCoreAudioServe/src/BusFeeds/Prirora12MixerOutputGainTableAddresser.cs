/*
 * Builds one shared addresser for the "PRIRORA12 Mixer Output" gain list, which covers only the
 * four talkback regularities. Its four static tables (order, first regulars, regular counts and
 * slots per regular) go unchanged to the GainListAddresser constructor. That constructor is the
 * only consumer of the tables.
 */
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.AudioServer.BusFeeds
{
    internal class Prirora12MixerOutputGainTableAddresser : GainListAddresser
    {
        /// <summary>
        /// Reading Instance creates the object on first use.
        /// </summary>
        public static Prirora12MixerOutputGainTableAddresser Instance => s_lazy.Value;

        /// <summary>
        /// s_lazy is declared before the tables, but the lambda runs only when Instance is first
        /// read. Type initialisation has finished by then, so none of the tables is still null.
        /// </summary>
        private static readonly Lazy<Prirora12MixerOutputGainTableAddresser> s_lazy
            = new Lazy<Prirora12MixerOutputGainTableAddresser>(() => new Prirora12MixerOutputGainTableAddresser());

        private static readonly IReadOnlyList<AssignerRegularity> s_orderedRegularities = new List<AssignerRegularity>
        {
            AssignerRegularity.PRIRORA12_TB_SPK_1_GAIN,
            AssignerRegularity.PRIRORA12_TB_SPK_2_GAIN,
            AssignerRegularity.PRIRORA12_TB_TOP_GAIN,
            AssignerRegularity.PRIRORA12_TB_TALK,
        };

        /// <summary>
        /// Same start of 3 for PRIRORA12_TB_SPK_2_GAIN as in the mixer input table.
        /// </summary>
        private static readonly IDictionary<AssignerRegularity, int> s_firstRegulars = new Dictionary<AssignerRegularity, int>
        {
            [AssignerRegularity.PRIRORA12_TB_SPK_2_GAIN] = 3,
        };

        /// <summary>
        /// PRIRORA12_TB_SPK_2_GAIN's 2 regulars begin at 3 (from s_firstRegulars). The other three
        /// regularities have no start entry.
        /// </summary>
        private static readonly IDictionary<AssignerRegularity, int> s_numRegulars = new Dictionary<AssignerRegularity, int>
        {
            [AssignerRegularity.PRIRORA12_TB_SPK_1_GAIN] = 1,
            [AssignerRegularity.PRIRORA12_TB_SPK_2_GAIN] = 2,
            [AssignerRegularity.PRIRORA12_TB_TOP_GAIN] = 2,
            [AssignerRegularity.PRIRORA12_TB_TALK] = 1,
        };

        /// <summary>
        /// PRIRORA12_TB_SPK_2_GAIN is left out here, as in the input table, while the other three
        /// talkback entries get 2 slots each.
        /// </summary>
        private static readonly IDictionary<AssignerRegularity, int> s_numAddressSlotsPerRegular = new Dictionary<AssignerRegularity, int>
        {
            [AssignerRegularity.PRIRORA12_TB_SPK_1_GAIN] = 2,
            [AssignerRegularity.PRIRORA12_TB_TALK] = 2,
            [AssignerRegularity.PRIRORA12_TB_TOP_GAIN] = 2,
        };

        /// <summary>
        /// Private, so s_lazy is the only place an instance is made.
        /// </summary>
        private Prirora12MixerOutputGainTableAddresser()
            : base(s_orderedRegularities, s_firstRegulars, s_numRegulars, s_numAddressSlotsPerRegular, "PRIRORA12 Mixer Output")
        {
        }
    }
}
