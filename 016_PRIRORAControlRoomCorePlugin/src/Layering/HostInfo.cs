/*
 * Holds an immutable plugin type, PluginHost and host regular, with a short debug string that is
 * built once at construction and returned by ToString.
 */
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes.Enums.DawControl;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class HostInfo
    {
        private readonly string m_debugStr;

        public HostInfo(HostedPluginType pluginType, PluginHost host, int hostRegular)
        {
            PluginType = pluginType;
            Host = host;
            HostRegular = hostRegular;
            // Joins the host name and the plugin-type name, each passed through Abbreviate(2),
            // with the host regular, separated by hyphens.
            m_debugStr = $"{Host.ToString().Abbreviate(2)}-{PluginType.ToString().Abbreviate(2)}-{HostRegular}";
        }

        public HostedPluginType PluginType { get; }

        public PluginHost Host { get; }

        public int HostRegular { get; }

        public override string ToString()
        {
            return m_debugStr;
        }
    }
}
