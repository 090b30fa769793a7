/*
 * Messages addressed to one plugin instance by its RegularAndRegularity. The parameter variant
 * carries a single reported value into PluginProxy.HandleParameterUpdateData, where Param selects
 * or creates the PluginProxyParameter entry and Value becomes that entry's current value.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public abstract class PluginUpdateData
    {
        protected PluginUpdateData(RegularAndRegularity pluginRegularAndRegularity)
        {
            PluginRegularAndRegularity = pluginRegularAndRegularity;
        }

        public RegularAndRegularity PluginRegularAndRegularity { get; }

        public override string ToString()
        {
            return $"{PluginRegularAndRegularity}";
        }
    }

    public class PluginParameterUpdateData : PluginUpdateData
    {
        public PluginParameterUpdateData(RegularAndRegularity pluginRegularAndRegularity, PluginParam param, ValueEventArgs value)
            : base(pluginRegularAndRegularity)
        {
            Param = param;
            Value = value;
        }

        public PluginParam Param { get; }
        public ValueEventArgs Value { get; }

        public override string ToString()
        {
            return $"PluginParameterUpdateData {base.ToString()} {Param} {Value}";
        }
    }
}
