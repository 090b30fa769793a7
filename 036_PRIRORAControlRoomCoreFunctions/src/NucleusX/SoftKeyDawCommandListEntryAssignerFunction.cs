/*
 * Presents a soft key's DAW command as an index into the layer's command list. Input and output go
 * in opposite directions. An activated input value is handed to
 * SoftKeyConfig.ApplyDawCommandSelectedListEntryNum, which maps it to a function id.
 * DisplayListEntry pushes the index computed from the stored function id back out to displays.
 */
using System.Diagnostics.CodeAnalysis;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    internal class SoftKeyDawCommandListEntryAssignerFunction : IntAssignerFunction
    {
        /// <summary>
        /// Matches the -1 that SoftKeyConfig sends for an id not in the list and maps back to
        /// NoFunctionId on input.
        /// </summary>
        public const int NoSelectedEntry = -1;

        private static readonly string[] s_legends =
            {
                "Sel",
                "List Sel",
                "DAW Command Selected List Entry"
            };

        private static readonly IntValueEventArgs s_initVal = new IntValueEventArgs(NoSelectedEntry);

        private readonly SoftKeyConfig m_softKeyConfig;

        public SoftKeyDawCommandListEntryAssignerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            SoftKeyConfig softKeyConfig)
            : base(
                name,
                regularity,
                regular,
                index,
                DisplayAs.WheelColonFull,
                s_initVal,
                int.MinValue,
                int.MaxValue,
                InputValidity.ActivateOnly,
                OutputValidity.NoInternalEcho)
        {
            m_softKeyConfig = softKeyConfig;

            AddLegends(s_legends);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "By design.")]
        protected override void IntInput(IntValueEventArgs e)
        {
            // The value is passed on as-is, including -1.
            int listEntryNum = e.IntValue;

            m_softKeyConfig.ApplyDawCommandSelectedListEntryNum(listEntryNum);
        }

        /// <summary>
        /// Sends the index to displays only; the function keeps no record of it here.
        /// </summary>
        public void DisplayListEntry(int listEntry)
        {
            SendToDisplays(new IntValueEventArgs(listEntry));
        }
    }
}
