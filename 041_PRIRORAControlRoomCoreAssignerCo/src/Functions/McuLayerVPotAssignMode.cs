/*
 * Defines the MCU layer VPot assign modes and a generic function that holds one of them, starting
 * at Normal. The constructor wires an enum assigner function, with no storage and no grouping, and
 * hardware updates do nothing.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Functions
{
    public enum McuLayerVPotAssignMode
    {
        Normal,
        FadersOnVPots,
        MeterPlugin,
    }

    public class McuLayerVPotAssignModeFunction :
        EnumGenericFunction<McuLayerVPotAssignMode>
    {
        private static readonly string[] s_legends = {"MLAM", "MCU Layer Mode"};

        public McuLayerVPotAssignModeFunction(FunctionId functionId) :
            base(EnumValueEventArgs<McuLayerVPotAssignMode>.GetEnumValueEventArgs(McuLayerVPotAssignMode.Normal), null, false)
        {
            // The function passes itself to each of the assigner, storage and grouping parts.
            SetFunctions(
                new EnumGenericAssignerFunction<McuLayerVPotAssignMode>(functionId,
                    s_legends,
                    this,
                    DisplayAs.Enum),
                new NoGenericStorage(this),
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        { }
    }
}
