/*
 * PluginManager uses this instance class for both the 4k B and 4k E plugin types; it adds nothing
 * to ChannelStripPluginInstance.
 */
using PRIRORA.ControlRoomCore.Plugin.Protobuf;

namespace PRIRORA.ControlRoomCore.Plugin.PluginManagement
{
    public class Prirora4kChannelStripPluginInstance : ChannelStripPluginInstance
    {
        /// <summary>
        /// Forwards every argument unchanged. The base allocates by configMessage.PluginType, which
        /// is what separates B from E.
        /// </summary>
        public Prirora4kChannelStripPluginInstance(PluginRemoteConnection newConnection, PluginConfigMessage configMessage, PluginInstanceCreation creationCallback,
                                               OnEndOfFunctionCreation endOfFunctionCreationCallback, PluginDisconnecting disconnectingCallback)
            : base( newConnection, configMessage, creationCallback, endOfFunctionCreationCallback, disconnectingCallback )
        {
        }
    }
}
