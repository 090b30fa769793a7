/*
 * Turns incoming plugin-position-change values into a SlotChangeRequested event, so subscribers
 * carry out the slot move; values of any other type are dropped.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class PluginSlotManipulatorAssignerFunction : AssignerFunction
    {
        public event EventHandler<ValueEventArgs> SlotChangeRequested;

        public PluginSlotManipulatorAssignerFunction(FunctionId functionId) : base(functionId, DisplayAs.Error, null,
            InputValidity.Control, OutputValidity.Display, DisplayUnits.State, LedColourType.State, true)
        {
        }

        protected internal override void Input(ValueEventArgs e)
        {
           
            // With no subscribers the null-conditional call does nothing.
            if (e is PluginPositionChangeValueEventArgs arg)
            {
                SlotChangeRequested?.Invoke(this, arg);
            }
        }
    }
}
