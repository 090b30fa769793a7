using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    /// <summary>
    /// A DAW key: pressing and releasing the surface switch presses and releases the key in the
    /// DAW, and the key's LED shows what the DAW lights for it.
    /// </summary>
    public class SwitchLedDawAssignerFunction : DawAssignerFunction
    {
        private readonly DawControlMessage m_dawControlMessage;

        /// <param name="lightWithoutTally">The LED follows the switch while the DAW lights no
        /// LED for the key.</param>
        /// <param name="lightIfTallyUnknown">The same for keys whose tally the protocol does not
        /// know.</param>
        public SwitchLedDawAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, DawControlMessage dawControlMessage,
                                            bool lightWithoutTally = false, bool lightIfTallyUnknown = false)
            : base(functionId, DisplayAs.Switch, legends, LedValueEventArgs.Off, new[] { dawControlMessage }, lightWithoutTally, lightIfTallyUnknown)
        {
            m_dawControlMessage = dawControlMessage;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchArgs)
            {
                switch (switchArgs.SwitchValue)
                {
                    case SwitchEventType.Press:
                    case SwitchEventType.On:
                        SendToDaw(m_dawControlMessage, SwitchDawControlValue.Press, LedValueEventArgs.On);
                        break;

                    case SwitchEventType.Release:
                    case SwitchEventType.Off:
                        SendToDaw(m_dawControlMessage, SwitchDawControlValue.Release, LedValueEventArgs.Off);
                        break;
                }
            }
        }

        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            switch (valueToProcess)
            {
                case LedDawControlValue led:
                    SendToDisplays(ToLedValueEventArgs(led));
                    break;

                case BoolDawControlValue onOff:
                    SendToDisplays(onOff.Value ? LedValueEventArgs.On : LedValueEventArgs.Off);
                    break;
            }
        }

        internal static LedValueEventArgs ToLedValueEventArgs(LedDawControlValue led)
        {
            switch (led.Value)
            {
                case LedDawControlValue.LedState.LedOn:
                    return LedValueEventArgs.On;
                case LedDawControlValue.LedState.LedFlash:
                    return LedValueEventArgs.Flash;
                default:
                    return LedValueEventArgs.Off;
            }
        }
    }
}
