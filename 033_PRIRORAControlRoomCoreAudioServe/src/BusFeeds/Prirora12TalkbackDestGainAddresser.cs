using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.AudioServer.BusFeeds
{
    internal class Prirora12TalkbackDestGainAddresser : GainListAddresser
    {
        /// <summary>
        /// Passed to the base as the final constructor argument; the other PRIRORA12 addressers shown
        /// here pass no such value.
        /// </summary>
        private const int FirstPrirora12TalkbackDestSlot = 2;

        /// <summary>
        /// Singleton built lazily on first access.
        /// </summary>
        public static Prirora12TalkbackDestGainAddresser Instance => s_lazy.Value;

        private static readonly Lazy<Prirora12TalkbackDestGainAddresser> s_lazy
            = new Lazy<Prirora12TalkbackDestGainAddresser>(() => new Prirora12TalkbackDestGainAddresser());

        /// <summary>
        /// Only the speaker-2 and top talkback regularities act as destinations, in this order.
        /// </summary>
        private static readonly IReadOnlyList<AssignerRegularity> s_orderedRegularities = new List<AssignerRegularity>
        {
            AssignerRegularity.PRIRORA12_TB_SPK_2_GAIN,
            AssignerRegularity.PRIRORA12_TB_TOP_GAIN,
        };

        /// <summary>
        /// PRIRORA12_TB_SPK_2_GAIN starts at 3, as in the other PRIRORA12 tables.
        /// </summary>
        private static readonly IDictionary<AssignerRegularity, int> s_firstRegulars = new Dictionary<AssignerRegularity, int>
        {
            [AssignerRegularity.PRIRORA12_TB_SPK_2_GAIN] = 3,
        };

        private static readonly IDictionary<AssignerRegularity, int> s_numRegulars = new Dictionary<AssignerRegularity, int>
        {
            [AssignerRegularity.PRIRORA12_TB_SPK_2_GAIN] = 2,
            [AssignerRegularity.PRIRORA12_TB_TOP_GAIN] = 2,
        };

        /// <summary>
        /// Only PRIRORA12_TB_TOP_GAIN has 2 slots here; unlike the mixer tables, PRIRORA12_TB_SPK_2_GAIN
        /// has no entry.
        /// </summary>
        private static readonly IDictionary<AssignerRegularity, int> s_numAddressSlotsPerRegular = new Dictionary<AssignerRegularity, int>
        {
            [AssignerRegularity.PRIRORA12_TB_TOP_GAIN] = 2,
        };

        /// <summary>
        /// Also passes FirstPrirora12TalkbackDestSlot to the base.
        /// </summary>
        private Prirora12TalkbackDestGainAddresser()
            : base(s_orderedRegularities, s_firstRegulars, s_numRegulars, s_numAddressSlotsPerRegular, "PRIRORA12 Talkback Dests", FirstPrirora12TalkbackDestSlot)
        {
        }
    }
}
