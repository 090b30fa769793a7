using PRIRORA.AssignerLib;
using PRIRORA.MeterSlotsLib.LatchedOverloads;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// Assigner function that clears latched overloads for a entire channel/bus (e.g., Bus 1, Chan 2)
    /// </summary>
    public class LatchedOverloadClearAssignerFunction : MeterEntryListenerAssignerFunction
    {
        private readonly LatchedMeterOverloadsManager m_latchedOverloadsManager;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="functionId">assigner function id</param>
        /// <param name="meterFunctionName">meter control to listen to for meter entry updates</param>
        /// <param name="overloadsManager"></param>
        public LatchedOverloadClearAssignerFunction(FunctionId functionId, string meterFunctionName, LatchedMeterOverloadsManager overloadsManager)
            : base(functionId, meterFunctionName)
        {
            m_latchedOverloadsManager = overloadsManager;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchValueEventArgs
                && (switchValueEventArgs.SwitchValue == SwitchEventType.Press ||
                    switchValueEventArgs.SwitchValue == SwitchEventType.RapidClickComplete))
            {
                // Clears only the entries from the most recent meter prepare for this channel; an
                // empty list clears nothing.
                m_latchedOverloadsManager.ClearLatchedOverloads(MeterEntries);
            }
        }
    }
}
