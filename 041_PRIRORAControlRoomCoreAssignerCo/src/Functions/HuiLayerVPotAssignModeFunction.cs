/*
 * Exposes a HuiLayerVPotAssignMode value as an enum-valued assigner function shown as meter
 * numbers, with no-op storage, grouping and hardware update.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Functions
{
    internal class HuiLayerVPotAssignModeFunction : EnumGenericFunction<HuiLayerVPotAssignMode>
    {
        static readonly string[] s_legends = { "HLAM", "HUI Layer Mode" };
        /// <summary>
        /// Unlike ChannelEncoderModeFunction, no list of valid entries is passed to the base, and
        /// the starting value is fixed at Normal.
        /// </summary>
        public HuiLayerVPotAssignModeFunction(FunctionId functionId)

            : base(EnumValueEventArgs<HuiLayerVPotAssignMode>.GetEnumValueEventArgs(HuiLayerVPotAssignMode.Normal))
        {
            SetFunctions(
                new EnumGenericAssignerFunction<HuiLayerVPotAssignMode>(functionId, s_legends, this, DisplayAs.MeterNumbers),
                new NoGenericStorage(this),
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
            // No actions necessary
        }
    }
}
