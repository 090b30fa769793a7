/*
 * A singleton that builds the selection machinery once at startup. For each DAW host regular and
 * each valid hosted plugin type, it creates an ordered-plugin tracker and a SelectionStateManager,
 * and all managers share one selection-functions cache. ChannelStrip additionally gets a
 * UfTileSelectedPlugin that shares that type's tracker. Finally, the shared cache is subscribed to
 * the plugin manager's creation and disconnect events.
 */
using System.Collections.Generic;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Plugin.Comms;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.ControlRoomCore.Plugin.PluginManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.SelectedPlugin
{
    public class SelectedPlugin : Singleton<SelectedPlugin>
    {
        private readonly object m_lock = new object();
        /// <summary>
        /// Maps DAW host regular to hosted plugin type to that pair's selection state manager.
        /// </summary>
        private readonly Dictionary<int, Dictionary<HostedPluginType, SelectionStateManager>> m_selectionStateManagersForPluginType = new Dictionary<int, Dictionary<HostedPluginType, SelectionStateManager>>();
        private readonly RegisteredSelectionFunctionsCache m_functionsCache = new RegisteredSelectionFunctionsCache();
        /// <summary>
        /// Guarded by m_lock, so concurrent or repeated Init calls build the structures only once.
        /// A second call fails an assertion.
        /// </summary>
        private bool m_initDone = false;

        public void Init()
        {
            lock (m_lock)
            {
                if (!m_initDone)
                {
                    m_initDone = true;
                    foreach (var dawHostRegular in ControlRoomConstants.PluginDawHostRegulars)
                    {
                        var pluginTypeForHostMap = new Dictionary<HostedPluginType, SelectionStateManager>();
                        m_selectionStateManagersForPluginType.Add(dawHostRegular, pluginTypeForHostMap);
                        foreach (var hostedPluginType in HostedPluginTypeEx.ValidHostedPluginTypes)
                        {
                            var pluginInfoTracker = new OrderedPluginInformationTracker(hostedPluginType, dawHostRegular);
                            pluginTypeForHostMap.Add(hostedPluginType, new SelectionStateManager(dawHostRegular, hostedPluginType, m_functionsCache, pluginInfoTracker));

                            if (hostedPluginType == HostedPluginType.ChannelStrip)
                            {
                                // For each DAW host, we also need an UiTile selected plugin functions
                                new UfTileSelectedPlugin(
                                    $"Uf1TileSelectedPlugin.{HostedPluginType.ChannelStrip}",
                                    $"Uf1TileSelectedPlugin.{HostedPluginType.ChannelStrip}.Index",
                                    dawHostRegular, pluginInfoTracker);
                            }
                        }
                    }

                    // These subscriptions happen after every manager exists, so the cache only
                    // receives plugin events once all hosts and types are set up.
                    PluginManager.PluginInstanceFunctionsCreated += m_functionsCache.OnPluginInstanceFunctionsCreated;
                    PluginManager.PluginInstanceDisconnecting += m_functionsCache.OnPluginInstanceDisconnecting;
                }
                else
                {
                    PriroraAssert.Fail("Cannot call SelectedPlugin.Init() twice");
                }
            }
        }
    }
}
