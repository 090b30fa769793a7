/*
 * Pro Tools plugin store in which every created proxy shares the store's single MultiMonoManager.
 * Initialisation counts as in progress while any plugin has a null or empty track name. A newly
 * added plugin can be paired with an ungrouped plugin on the same track into a transient
 * multi-mono group.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class ProToolsPluginStore : ConnectedDawPluginStore


    {
        /// <summary>
        /// Builds a new list on each access; Cast throws InvalidCastException if any stored proxy
        /// is not a ProToolsDawPluginProxy.
        /// </summary>
        public IReadOnlyCollection<ProToolsDawPluginProxy> AllProToolsPlugins =>
            AllPlugins.Cast<ProToolsDawPluginProxy>().ToList();

        public MultiMonoManager TheMultiMonoManager { get; } = new MultiMonoManager();

        public ProToolsPluginStore(HostInfo info) : base(info) { }

        protected override DawPluginProxy GetPluginProxyInstance(PluginInstantiationData instantiationData)
        {
            return new ProToolsDawPluginProxy(instantiationData, TheMultiMonoManager);
        }

        protected override bool PluginInitialisationInProgress()
        {
            return AllProToolsPlugins.Any(plugin => string.IsNullOrEmpty(plugin.TrackName));
        }


        public void TryToAddNewPluginToTransientMmGroup(ProToolsDawPluginProxy proxy)
        {
            s_trace.TraceEvent(TraceEventType.Verbose,
                               $"TryToAddNewPluginToTransientMmGroup: called for {proxy}");
            // A group id of 0 means the plugin belongs to no group.
            int groupId = TheMultiMonoManager.GetGroupIdOfPlugin(proxy);
            if (groupId != 0)
            {
                s_trace.TraceEvent(TraceEventType.Warning,
                                   $"TryToAddNewPluginToTransientMMGroup: the plugin {proxy} already is part of group {groupId}");
                return;
            }

            // An existing transient group for this proxy takes precedence over pairing it with
            // another plugin.
            int transientGroupId = TheMultiMonoManager.GetTransientGroupIdForProxy(proxy);
            if (transientGroupId != 0)
            {
                TheMultiMonoManager.AddPluginToTransientGroup(proxy, transientGroupId);
                return;
            }

            // Candidates are the other ungrouped plugins with the same track name and init status,
            // in AllPlugins enumeration order.
            var matchingPlugins = AllProToolsPlugins.Where(p =>
                                                               !ReferenceEquals(p, proxy)
                                                               && p.TrackName == proxy.TrackName
                                                               && p.CurInitStatus == proxy.CurInitStatus
                                                               && TheMultiMonoManager.GetGroupIdOfPlugin(p) == 0).ToList();

            if (matchingPlugins.Count > 0)
            {
                // Only the first candidate joins the new group; further matches are just traced as
                // a warning.
                TheMultiMonoManager.AddPluginsToNewTransientGroup(matchingPlugins[0], proxy);
                if (matchingPlugins.Count > 1)
                {
                    s_trace.TraceEvent(TraceEventType.Warning,
                                       $"TryToAddNewPluginToTransientMMGroup: There's more than one MM match for {proxy}");
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Information,
                                   $"TryToAddNewPluginToTransientMmGroup no similar plugins for {proxy}");
            }
        }


        public override void Show(string preamble)
        {
            // Prints the base store dump first, then the multi-mono groups.
            base.Show(preamble);
            System.Console.WriteLine("MultiMonoManager:");
            TheMultiMonoManager.Show(preamble);
        }
    }
}
