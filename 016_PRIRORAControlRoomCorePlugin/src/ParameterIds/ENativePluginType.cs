/*
 * Native plugin kinds: channel strip, mix bus compressor, and Null.
 */
namespace PRIRORA.ControlRoomCore.Plugin.ParameterIds
{
    public enum ENativePluginType
    {
        Channelstrip,
        MixBusComp,

        Null
    }
}
