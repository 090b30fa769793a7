/*
 * An immutable record of one report from the plugin.
 * PluginProxyParameter.ReceiveCurValueFromPlugin builds it and PluginProxy.ParameterChanged passes
 * it on. It holds the proxy, the parameter, the values before and after the report, and how the
 * report related to a pending send.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class PluginProxyParameterEventArgs
    {
        public PluginProxyParameterEventArgs(PluginProxy plugin, PluginParam param, ValueEventArgs oldValue, ValueEventArgs newValue, RxValueStatus status)
        {
            Plugin = plugin;
            Param = param;
            PreviousValue = oldValue;
            Value = newValue;
            Status = status;
        }

        public PluginProxy Plugin { get; }
        public PluginParam Param { get; }
        public ValueEventArgs PreviousValue { get; }
        public ValueEventArgs Value { get; }

        public RxValueStatus Status { get; }

        public override string ToString()
        {
            // Values are formatted through GetValueDebugStr, so a missing value prints as "null"
            // instead of throwing.
            return $"{Plugin.PluginRegularAndRegularity} {Param} old={PluginProxyParameter.GetValueDebugStr(Param, PreviousValue)} new={PluginProxyParameter.GetValueDebugStr(Param, Value)} st={Status}";
        }
    }
}
