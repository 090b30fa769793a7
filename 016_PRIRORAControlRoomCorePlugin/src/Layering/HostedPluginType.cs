/*
 * Kinds of hosted plugin, each with Description text for display; NotSet, value zero, is the
 * default of an unassigned field.
 */
using System.ComponentModel;
using System.Reflection;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    public enum HostedPluginType
    {
        [Description("?")]
        NotSet = 0,

        [Description("Channel Strip")]
        ChannelStrip = 1,

        [Description("Bus Compressor")]
        BusCompressor = 2,
        
        [Description("Meter")]
        Meter = 3,
    }
}
