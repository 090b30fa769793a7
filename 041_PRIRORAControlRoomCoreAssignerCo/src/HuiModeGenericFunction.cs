namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.ControlRoomCore.Daw.SelectionManagement;
    using PRIRORA.NetworkTypes;
    using System;

    /// <summary>
    /// HUI mode enum function. It starts at HuiMode.SendsPan and has no storage and no grouping, so
    /// the value lives only in memory.
    /// </summary>
    internal class HuiModeGenericFunction : GenericFunctionLib.EnumGenericFunction<SelectionModeManager.HuiMode>
    {
        private static readonly string[] s_legends = { "Mode", "HUI Mode" };
        public HuiModeGenericFunction(string functionName, NetworkTypes.AssignerRegularity regularity, int regular, int index)
            : base(EnumValueEventArgs<SelectionModeManager.HuiMode>.GetEnumValueEventArgs(SelectionModeManager.HuiMode.SendsPan), null)
        {
            base.SetFunctions(
                new EnumGenericAssignerFunction<SelectionModeManager.HuiMode>(functionName, regularity, regular, index, s_legends, this, DisplayAs.Enum),
                new NoGenericStorage(this),
                new NoGenericGrouping(this)
                );
        }
        /// <summary>
        /// No hardware is driven; the value is only exposed through the assigner function.
        /// </summary>
        protected override void UpdateHardware() { }
    }
}
