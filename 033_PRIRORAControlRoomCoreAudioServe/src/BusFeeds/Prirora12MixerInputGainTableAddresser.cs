using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.AudioServer.BusFeeds
{
    /// <remarks>
    /// Most regularities have a start address of 0 here, even though "Start Addr" is non-zero
    /// </remarks>
    internal class Prirora12MixerInputGainTableAddresser : GainListAddresser
    {
        /// <summary>
        /// Shared singleton; the private constructor means every caller gets this one instance.
        /// </summary>
        public static Prirora12MixerInputGainTableAddresser Instance => s_lazy.Value;

        /// <summary>
        /// Lazy defers construction until first use and, by default, builds it once even under
        /// concurrent access.
        /// </summary>
        private static readonly Lazy<Prirora12MixerInputGainTableAddresser> s_lazy
            = new Lazy<Prirora12MixerInputGainTableAddresser>(() => new Prirora12MixerInputGainTableAddresser());

        /// <summary>
        /// Table order is significant: it is passed to the base in this order and must match the
        /// other per-regularity tables below.
        /// </summary>
        private static readonly IReadOnlyList<AssignerRegularity> s_orderedRegularities = new List<AssignerRegularity>
        {
            AssignerRegularity.PRIRORA12_MIXER_OUT_GAIN_1,
            AssignerRegularity.PRIRORA12_MIXER_OUT_PAN_1,
            AssignerRegularity.PRIRORA12_MIXER_OUT_GAIN_2,
            AssignerRegularity.PRIRORA12_MIXER_OUT_PAN_2,
            AssignerRegularity.PRIRORA12_TB_SPK_1_GAIN,
            AssignerRegularity.PRIRORA12_TB_SPK_2_GAIN,
            AssignerRegularity.PRIRORA12_TB_TOP_GAIN,
            AssignerRegularity.PRIRORA12_TB_TALK,
        };

        /// <summary>
        /// Only PRIRORA12_TB_SPK_2_GAIN starts at 3; every other regularity listed here has no entry.
        /// </summary>
        private static readonly IDictionary<AssignerRegularity, int> s_firstRegulars = new Dictionary<AssignerRegularity, int>
        {
            [AssignerRegularity.PRIRORA12_TB_SPK_2_GAIN] = 3,
        };

        /// <summary>
        /// Count of regulars per regularity; each regularity in the ordered list has an entry here,
        /// and changing a count reshapes the table passed to the base.
        /// </summary>
        private static readonly IDictionary<AssignerRegularity, int> s_numRegulars = new Dictionary<AssignerRegularity, int>
        {
            [AssignerRegularity.PRIRORA12_MIXER_OUT_GAIN_1] = 8,
            [AssignerRegularity.PRIRORA12_MIXER_OUT_PAN_1] = 4,
            [AssignerRegularity.PRIRORA12_MIXER_OUT_GAIN_2] = 2,
            [AssignerRegularity.PRIRORA12_MIXER_OUT_PAN_2] = 8,
            [AssignerRegularity.PRIRORA12_TB_SPK_1_GAIN] = 1,
            [AssignerRegularity.PRIRORA12_TB_SPK_2_GAIN] = 2,
            [AssignerRegularity.PRIRORA12_TB_TOP_GAIN] = 2,
            [AssignerRegularity.PRIRORA12_TB_TALK] = 1,
        };

        /// <summary>
        /// The Input gains are the only gain list to have non-fixed (left-right) stereo pairs - they
        /// group strided pairs of regularities instead.  For addressing we find the group they belong
        /// to, and the size of the group.  We only need to know about regularities with this special
        /// ordering (where a regularity can have multiple addresses).  Other regularities are fixed
        /// stereo pairs with their partner.
        /// </summary>
        private static readonly IDictionary<AssignerRegularity, int> s_numAddressSlotsPerRegular = new Dictionary<AssignerRegularity, int>
        {
            [AssignerRegularity.PRIRORA12_TB_SPK_1_GAIN] = 2,
            [AssignerRegularity.PRIRORA12_TB_TALK] = 2,
            [AssignerRegularity.PRIRORA12_TB_TOP_GAIN] = 2,
        };

        /// <summary>
        /// Hands all tables to the base along with the label "PRIRORA12 Mixer Input".
        /// </summary>
        private Prirora12MixerInputGainTableAddresser()
            : base(s_orderedRegularities, s_firstRegulars, s_numRegulars, s_numAddressSlotsPerRegular, "PRIRORA12 Mixer Input")
        {
        }
    }
}
