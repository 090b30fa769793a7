using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class VstAuDawPluginProxy : DawPluginProxy
    {
        public VstAuDawPluginProxy(PluginInstantiationData instantiationData)
            : base(instantiationData)
        {
            AllSessionSavedParameters = new[] { PluginParam.SessionId, PluginParam.PluginIdent };
        }

        /// <summary>
        /// Any successful send moves the plugin to PostInit and ends initialisation.
        /// </summary>
        protected override void OnParameterSentToPlugin(PluginParam param)
        {
            SetInitStatus(PluginInitStatus.PostInit);
        }

        protected override bool GuiPositionSettingAllowed(int value)
        {
            if (Ordering == OrderingScheme.AutomaticByDaw)
            {
                // Plugins running in full automatic mode are still sent a set GUI position method, but some DAWs don't support it
                // so the client has to protect itself from these cases
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"GuiPositionSettingAllowed for {PluginRegularAndRegularity}: cannot set position in {Ordering} mode.");
                return false;
            }
            return true;
        }
    }
}
