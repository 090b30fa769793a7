using PRIRORA.ControlRoomCore.Plugin.Protobuf;

namespace PRIRORA.ControlRoomCore.Plugin.PluginManagement
{
    /// <summary>
    /// Native channel strip. The shared strip controls come from ChannelStripPluginInstance, and
    /// nothing is added here.
    /// </summary>
    public class NativeChannelStripPluginInstance : ChannelStripPluginInstance
    {
        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="newConnection">Plugin's connection</param>
        /// <param name="creationCallback">The callback to be called when the plugin instance is created</param>
        /// <param name="endOfFunctionCreationCallback">The callback to be called when the plugin instance has completed the creation of its functions</param>
        /// <param name="disconnectingCallback">The callback to be called when the plugin instance is disconnecting</param>
        public NativeChannelStripPluginInstance( PluginRemoteConnection newConnection, PluginConfigMessage configMessage, PluginInstanceCreation creationCallback, OnEndOfFunctionCreation endOfFunctionCreationCallback, PluginDisconnecting disconnectingCallback )
            : base( newConnection, configMessage, creationCallback, endOfFunctionCreationCallback, disconnectingCallback )
        {
        }
    }
}
