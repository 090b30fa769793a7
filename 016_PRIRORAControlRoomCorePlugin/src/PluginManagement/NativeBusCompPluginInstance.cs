using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.Controls;
using PRIRORA.ControlRoomCore.Plugin.Functions;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.LgxViewModel;

namespace PRIRORA.ControlRoomCore.Plugin.PluginManagement
{
    /// <summary>
    /// Bus-compressor plugin. It adds nothing to the base construction, so unlike channel strips it
    /// registers no Solos or SlotIndex controls.
    /// </summary>
    public class NativeBusCompPluginInstance : PluginInstance
    {
        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="newConnection">Plugin's connection</param>
        /// <param name="creationCallback">The callback to be called when the plugin instance is created</param>
        /// <param name="endOfFunctionCreationCallback">The callback to be called when the plugin instance has completed the creation of its functions</param>
        /// <param name="disconnectingCallback">The callback to be called when the plugin instance is disconnecting</param>
        public NativeBusCompPluginInstance( PluginRemoteConnection newConnection, PluginConfigMessage configMessage, PluginInstanceCreation creationCallback, OnEndOfFunctionCreation endOfFunctionCreationCallback, PluginDisconnecting disconnectingCallback )
            : base( newConnection, configMessage, creationCallback, endOfFunctionCreationCallback, disconnectingCallback )
        {
        }
    }
}
