/*
 * Tracks a version status for one DAW host per expected plugin regularity. Each status is
 * published through its own assigner function named PluginVersionStatus.<regularity> at
 * PluginMain, using the host's regular, which are the IDs PluginDawHostSelection forwards to.
 * Every call to PluginRegularitiesChanged recomputes all statuses from the given plugin set, and
 * only changed values are sent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.PluginController;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class PluginVersionChecker
    {
        /// <summary>
        /// Maps each expected regularity to the function that publishes its status.
        /// </summary>
        readonly Dictionary<AssignerRegularity, PluginVersionStatusEnumAssignerFunction> m_versionStatusFunctions = new Dictionary<AssignerRegularity, PluginVersionStatusEnumAssignerFunction>();
        /// <summary>
        /// Maps each expected regularity to its working status. Keys are fixed at construction, so
        /// regularities not expected for this host are never tracked.
        /// </summary>
        readonly Dictionary<AssignerRegularity, PluginVersionStatus> m_curVersionStatusForRegularity = new Dictionary<AssignerRegularity, PluginVersionStatus>();
        
        public PluginVersionChecker(int regular, IReadOnlyList<AssignerRegularity> expectedPluginRegularities)
        {
            foreach (AssignerRegularity pluginRegularity in expectedPluginRegularities)
            {
                m_versionStatusFunctions.Add(pluginRegularity, new PluginVersionStatusEnumAssignerFunction($"PluginVersionStatus.{pluginRegularity}", AssignerRegularity.PluginMain, regular, 0, PluginVersionStatus.NONE, new[]{ "Plugin Version" }));
                m_curVersionStatusForRegularity.Add(pluginRegularity, PluginVersionStatus.NONE);
            }
        }

        /// <summary>
        /// Resets every tracked regularity to NONE, then folds in each plugin of that regularity:
        /// the first plugin sets the status, and a later one with a different status turns it into
        /// CONFLICT. For example, two PluginMain1 instances reporting 5 and 4 give VERSIONS_MATCH
        /// then PLUGIN_VERSION_OUT_OF_DATE, so the result is CONFLICT, while two reporting 5 stay
        /// VERSIONS_MATCH. Plugins of untracked regularities are skipped.
        /// </summary>
        public void PluginRegularitiesChanged(IReadOnlyCollection<PluginInstanceAndFunctionCreatedStatus> plugins)
        {
            foreach (AssignerRegularity pluginRegularity in m_curVersionStatusForRegularity.Keys)
            {
                m_curVersionStatusForRegularity[pluginRegularity] = PluginVersionStatus.NONE;
            }

            foreach (PluginInstanceAndFunctionCreatedStatus plugin in plugins)
            {
                AssignerRegularity regularity = plugin.Instance.Regularity;
                if (m_curVersionStatusForRegularity.TryGetValue(regularity, out PluginVersionStatus lastVersionStatus))
                {
                    PluginVersionStatus newVersionStatus = PluginVersionInfo.GetVersionStatus(regularity, (int)plugin.Instance.PluginCodeVersion);
                    if (lastVersionStatus != newVersionStatus)
                    {
                        if (lastVersionStatus == PluginVersionStatus.NONE)
                        {
                            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"PluginRegularitiesChanged: Setting version status {newVersionStatus} for {regularity}");
                            m_curVersionStatusForRegularity[regularity] = newVersionStatus;
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Warning, 0, $"PluginRegularitiesChanged: version for {plugin.Instance} is {newVersionStatus}, but last version status was {lastVersionStatus}, setting conflicting version status");
                            m_curVersionStatusForRegularity[regularity] = PluginVersionStatus.CONFLICT;
                        }
                    }
                }
            }
   
            UpdatePluginVersionFunctions();
        }

        /// <summary>
        /// Compares each status against the function's last displayed value. It sends only when
        /// they differ or nothing has been displayed yet, so repeated calls with unchanged plugins
        /// send nothing.
        /// </summary>
        private void UpdatePluginVersionFunctions()
        {
            foreach (AssignerRegularity pluginRegularity in m_curVersionStatusForRegularity.Keys)
            {
                PluginVersionStatus newVersionStatus = m_curVersionStatusForRegularity[pluginRegularity];
                if (m_versionStatusFunctions.TryGetValue(pluginRegularity, out PluginVersionStatusEnumAssignerFunction assignerFunction))
                {
                    EnumValueEventArgs<PluginVersionStatus> curVersionStatus = assignerFunction.LastDisplayedValue as EnumValueEventArgs<PluginVersionStatus>;
                    if ((curVersionStatus == null) || (curVersionStatus.EnumValue != newVersionStatus))
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Sending version status {newVersionStatus} for {pluginRegularity}");
                        assignerFunction.SendEnumValueToDisplays(newVersionStatus);
                    }
                }
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(PluginVersionChecker), SourceLevels.Information);
    }
}
