/*
 * Shows an LED that only the DAW drives. Input ignores the surface, and the base is told input is
 * invalid. ProcessDawInput accepts a DAW LED value or a plain on/off bool, and any other value
 * type leaves the display as it was.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    /// <summary>
    /// An LED the DAW lights, with no key: the surface only shows it.
    /// </summary>
    public class LedDawAssignerFunction : DawAssignerFunction
    {
        public LedDawAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, DawControlMessage dawControlMessage)
            : base(functionId, DisplayAs.Switch, legends, LedValueEventArgs.Off, new[] { dawControlMessage }, inputValid: InputValidity.Invalid)
        {
        }

        protected internal override void Input(ValueEventArgs e)
        {
        }

        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            switch (valueToProcess)
            {
                case LedDawControlValue led:
                    // Uses the key function's conversion, so this LED and a DAW key show the same
                    // DAW LED value alike.
                    SendToDisplays(SwitchLedDawAssignerFunction.ToLedValueEventArgs(led));
                    break;

                case BoolDawControlValue onOff:
                    SendToDisplays(onOff.Value ? LedValueEventArgs.On : LedValueEventArgs.Off);
                    break;
            }
        }
    }
}
