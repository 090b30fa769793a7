/*
 * Presents the selected DAW command as an index into the command list, and turns a user's index
 * input into a command change on the owning SoftKeyConfig. No value is stored here:
 * DisplayListEntry only sends an index to displays, and IntInput forwards the input to
 * ApplyDawCommandSelectedListEntryNum, which writes the matching function id.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    internal class SoftKeyDawCommandListEntryAssignerFunction : IntAssignerFunction
    {
        private static readonly string[] s_legends =
            {"Sel", "List Sel", "DAW Command Selected List Entry"};

        private static readonly IntValueEventArgs s_initVal = new IntValueEventArgs(NoSelectedEntry);

        private readonly SoftKeyConfig m_softKeyConfig;

        /// <summary>
        /// The range covers every int, so any index reaches SoftKeyConfig, where -1 or an index
        /// that cannot be resolved becomes no function.
        /// </summary>
        public SoftKeyDawCommandListEntryAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            SoftKeyConfig softKeyConfig)
            : base(name, regularity, regular, index, DisplayAs.DawCommandSelectedListEntryIndicator, s_initVal, int.MinValue, int.MaxValue, InputValidity.ValueOnly, OutputValidity.ValueOnly)
        {
            m_softKeyConfig = softKeyConfig;
            AddLegends(s_legends);
        }

        public const int NoSelectedEntry = -1;

        protected override void IntInput(IntValueEventArgs e)
        {
            int listEntry = e.IntValue;
            m_softKeyConfig.ApplyDawCommandSelectedListEntryNum(listEntry);
        }

        public void DisplayListEntry(int listEntry)
        {
            SendToDisplays(new IntValueEventArgs(listEntry));
        }
    }
}
