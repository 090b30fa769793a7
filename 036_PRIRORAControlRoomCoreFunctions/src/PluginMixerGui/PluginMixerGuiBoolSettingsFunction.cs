/*
 * Defines a boolean GUI setting for the plugin mixer. Its constructor attaches a switch assigner,
 * storage in the control room state file and no grouping, all keyed by a static-GUI id at regular
 * 0, index 0. The initial bool picks the shared True or False args.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;


namespace PRIRORA.ControlRoomCore.Functions.PluginMixerGui
{
    public class PluginMixerGuiBoolSettingsFunction : BoolGenericFunction
    {
        private const AssignerRegularity Regularity = AssignerRegularity.StaticGui;
        private const int Regular = 0;
        private const int Index = 0;

        public PluginMixerGuiBoolSettingsFunction(string name, string[] legends, bool initValue) :
            base(initValue ? BoolValueEventArgs.True : BoolValueEventArgs.False, false)
        {
            var functionId = new FunctionId(name, Regularity, Regular, Index);
            SetFunctions(new SwitchGenericAssignerFunction(functionId, legends, this),
                         new MementoFileStorageGenericStorage(this, FileStorageFileId.ControlRoomState,FileStorageCategory.NoCategory, false),
                         new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
        }
    }
}
