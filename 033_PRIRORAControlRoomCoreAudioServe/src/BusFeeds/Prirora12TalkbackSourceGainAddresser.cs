/*
 * Builds one shared addresser for the "PRIRORA12 Talkback Sources" gain list. That list holds a
 * single regularity with one regular. The first-regular and slot tables are empty, so that
 * regularity gets no custom start and no extra slots.
 */
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.AudioServer.BusFeeds
{
    internal class Prirora12TalkbackSourceGainAddresser : GainListAddresser
    {
        public static Prirora12TalkbackSourceGainAddresser Instance => s_lazy.Value;

        private static readonly Lazy<Prirora12TalkbackSourceGainAddresser> s_lazy
            = new Lazy<Prirora12TalkbackSourceGainAddresser>(() => new Prirora12TalkbackSourceGainAddresser());

        /// <summary>
        /// A single talkback source: one regular of PRIRORA12_MIXER_OUT_GAIN_2.
        /// </summary>
        private static readonly IReadOnlyList<AssignerRegularity> s_orderedRegularities = new List<AssignerRegularity>
        {
            AssignerRegularity.PRIRORA12_MIXER_OUT_GAIN_2,
        };

        /// <summary>
        /// Empty, so no regularity here has a custom first regular.
        /// </summary>
        private static readonly IDictionary<AssignerRegularity, int> s_firstRegulars = new Dictionary<AssignerRegularity, int>();

        private static readonly IDictionary<AssignerRegularity, int> s_numRegulars = new Dictionary<AssignerRegularity, int>
        {
            [AssignerRegularity.PRIRORA12_MIXER_OUT_GAIN_2] = 1,
        };

        /// <summary>
        /// Empty, unlike the talkback destination and mixer tables.
        /// </summary>
        private static readonly IDictionary<AssignerRegularity, int> s_numAddressSlotsPerRegular = new Dictionary<AssignerRegularity, int>();

        /// <summary>
        /// Unlike the talkback destination addresser, this passes no first-slot argument to the
        /// base.
        /// </summary>
        private Prirora12TalkbackSourceGainAddresser()
            : base(s_orderedRegularities, s_firstRegulars, s_numRegulars, s_numAddressSlotsPerRegular, "PRIRORA12 Talkback Sources")
        {
        }
    }
}
