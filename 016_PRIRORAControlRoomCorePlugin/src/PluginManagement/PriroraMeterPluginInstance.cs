/*
 * Instance for meter plugins: on top of the base setup, it adds a switch/LED view model that
 * controls whether meter data is enabled.
 */
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.PluginManagement
{
    public class PriroraMeterPluginInstance : PluginInstance
    {
        public PriroraMeterPluginInstance(PluginRemoteConnection newConnection, PluginConfigMessage configMessage, PluginInstanceCreation creationCallback, OnEndOfFunctionCreation endOfFunctionCreationCallback, PluginDisconnecting disconnectingCallback
        ) : base( newConnection, configMessage, creationCallback, endOfFunctionCreationCallback, disconnectingCallback )
        {
            // Runs after the base constructor. When allocation returned Empty, the view model is
            // skipped, just as the base skips its own registrations.
            if (PluginRegularAndRegularity != RegularAndRegularity.Empty)
            {
                // The control is indexed by regular: for example, Regular 3 gives
                // "IsMeterDataEnabled[3]" in the "MeterData" group.
                PluginAssignerResourceAllocator.Instance.CreateLgxSwitchLedAssignerControlViewModel( "MeterData", $"IsMeterDataEnabled[{Regular}]", PluginRegularAndRegularity );

            }
        }
    }
}
