using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.AudioServer.BusFeeds
{
    /// <remarks>
    /// Most regularities have a start address of 0 here, even though "Start Addr" is non-zero
    /// </remarks>
    internal class Prirora12MeterSlotAddresser : GainListAddresser
    {
        /// <summary>
        /// Singleton built lazily on first access.
        /// </summary>
        public static Prirora12MeterSlotAddresser Instance => s_lazy.Value;

        private static readonly Lazy<Prirora12MeterSlotAddresser> s_lazy
            = new Lazy<Prirora12MeterSlotAddresser>(() => new Prirora12MeterSlotAddresser());

        /// <summary>
        /// This order differs from the mixer input table: the pans come first and the gains come
        /// last, so list positions do not carry over between tables.
        /// </summary>
        private static readonly IReadOnlyList<AssignerRegularity> s_orderedRegularities = new List<AssignerRegularity>
        {
            AssignerRegularity.PRIRORA12_MIXER_OUT_PAN_1,
            AssignerRegularity.PRIRORA12_MIXER_OUT_PAN_2,
            AssignerRegularity.PRIRORA12_TB_SPK_1_GAIN,
            AssignerRegularity.PRIRORA12_TB_SPK_2_GAIN,
            AssignerRegularity.PRIRORA12_TB_TOP_GAIN,
            AssignerRegularity.PRIRORA12_MIXER_OUT_GAIN_1,
            AssignerRegularity.PRIRORA12_MIXER_OUT_GAIN_2,
        };

        /// <summary>
        /// PRIRORA12_TB_SPK_2_GAIN starts at 3, as in the other PRIRORA12 tables.
        /// </summary>
        private static readonly IDictionary<AssignerRegularity, int> s_firstRegulars = new Dictionary<AssignerRegularity, int>
        {
            [AssignerRegularity.PRIRORA12_TB_SPK_2_GAIN] = 3,
        };

        /// <summary>
        /// PRIRORA12_MIXER_OUT_GAIN_2 has 1 regular here but 2 in the mixer input table.
        /// </summary>
        private static readonly IDictionary<AssignerRegularity, int> s_numRegulars = new Dictionary<AssignerRegularity, int>
        {
            [AssignerRegularity.PRIRORA12_MIXER_OUT_PAN_1] = 4,
            [AssignerRegularity.PRIRORA12_MIXER_OUT_PAN_2] = 8,
            [AssignerRegularity.PRIRORA12_TB_SPK_1_GAIN] = 1,
            [AssignerRegularity.PRIRORA12_TB_SPK_2_GAIN] = 2,
            [AssignerRegularity.PRIRORA12_TB_TOP_GAIN] = 2,
            [AssignerRegularity.PRIRORA12_MIXER_OUT_GAIN_1] = 8,
            [AssignerRegularity.PRIRORA12_MIXER_OUT_GAIN_2] = 1,
        };

        /// <summary>
        /// PRIRORA12_TB_TALK is not metered, so only two regularities get 2 slots each.
        /// </summary>
        private static readonly IDictionary<AssignerRegularity, int> s_numAddressSlotsPerRegular = new Dictionary<AssignerRegularity, int>
        {
            [AssignerRegularity.PRIRORA12_TB_SPK_1_GAIN] = 2,
            [AssignerRegularity.PRIRORA12_TB_TOP_GAIN] = 2,
        };

        /// <summary>
        /// Hands all tables to the base along with the label "PRIRORA12 Meter Slots".
        /// </summary>
        private Prirora12MeterSlotAddresser()
            : base(s_orderedRegularities, s_firstRegulars, s_numRegulars, s_numAddressSlotsPerRegular, "PRIRORA12 Meter Slots")
        {
        }
    }
}
