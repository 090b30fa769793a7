using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class MultiMonoManager
    {
        // This thing manages all the MM grouping. MM plugins have a common "Group ID". In addition, as they're grouped
        // together we need a key to know which plugins are actually linked. That's called the "Group Sense". We
        // allocate new group IDs and sense IDs. The new sense ID are assigned to the "Output" proxy, and the corresponding
        // (existing) sense ID is assigned to the "input" proxy. At exchange, output proxies know the "by whom" string for
        // their input proxies and the input proxies knoe the "From whom" for their output proxy.

        // Group sense IDs are cached back and new group IDs are issued so they are in increasing sequence as long as there are
        // no groups of the same color. If there are groups of the same color (i.e. those that run through the metering chain
        // together), then each group ID can be blocked for a little while, but first group first out.
        private const int MaxGroupId = 2047;
        public const int InvalidGroupId = 0;
        private readonly Dictionary<int, MultiMonoGroupInfo> m_groupInfos = new Dictionary<int, MultiMonoGroupInfo>();
        private readonly RandomIdCache m_groupIdCache = new RandomIdCache(MaxGroupId, s_trace);
        /// <summary>
        /// Sense IDs run over the full ushort range, unlike group IDs, which are limited to
        /// MaxGroupId.
        /// </summary>
        private readonly RandomIdCache m_groupSenseIdCache = new RandomIdCache(ushort.MaxValue, s_trace);
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MultiMonoManager", SourceLevels.Information);

        private IReadOnlyList<MultiMonoGroupInfo> TransientGroupInfos => m_groupInfos.Values.Where(gp => gp.GroupStatus == MultiMonoGroupInfo.Status.Transient).ToList();
        public void Show(string preamble)
        {
            Console.WriteLine(preamble+"Group Infos:");
            foreach (var gi in m_groupInfos)
            {
                gi.Value.Show(preamble+"  ");
            }
            Console.WriteLine($"{preamble}Group ID Cache: [{m_groupIdCache}]");
        }

        // If there are no active MM group, clear the cache, to start at 0 again. 
        public void ClearCache()
        {
            // Group IDs start from scratch only when no group holds one; the sense cache is
            // cleared in every case.
            if (m_groupInfos.Count == 0)
            {
                m_groupIdCache.Clear();
            }
            m_groupSenseIdCache.Clear();
        }

        public bool IsValidSentGroupSenseValue(int groupSenseValue)
        {
            return m_groupSenseIdCache.IdExists(groupSenseValue);
        }

        public int GetNewGroupSenseId()
        {
            return m_groupSenseIdCache.GetNewId();
        }

        // Implement the 2022 version of multi-mono, which initially stores the plugins
        // as "transient", i.e. in a group that contains only drew-able plugins. "Drew-able" is the expected
        // concept for MM panels, i.e. they are regular (DP) and don't harbor more than one guid in the same
        // instance (metering channel).
        // This means that as more MM plugins are added, they are first stored in the transient group and
        // then can be harmonized later if necessary.
        public int AddPluginsToNewTransientGroup(MultiMonoDawPluginProxy proxy1, MultiMonoDawPluginProxy proxy2)
        {
            // Two proxies make a pair only if their track names match and are not empty; empty
            // names never pair.
            bool isMonPair = (Equals(proxy1.TrackName, proxy2.TrackName) && !string.IsNullOrEmpty(proxy1.TrackName));
            // A track name can have only one transient group, because GetTransientGroupIdForProxy
            // looks groups up by name alone.
            if (TransientGroupInfos.Any(gp => gp.TrackName == proxy1.TrackName))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"AddPluginsToNewTransientGroup: there's already a group with this name {proxy1.TrackName}.");
                return InvalidGroupId;
            }

            if (!isMonPair)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"AddPluginsToNewTransientGroup: the plugin names {proxy1.TrackName} and {proxy2.TrackName} don't match.");
                return InvalidGroupId;
            }
            
            // If the new ID is already in use, MakeNewGroup returns null and the method returns
            // InvalidGroupId without adding anything.
            var group = MakeNewGroup(m_groupIdCache.GetNewId(), MultiMonoGroupInfo.Status.Transient);
            int groupId = group?.GroupId ?? InvalidGroupId;
            if (groupId != InvalidGroupId)
            {
                AddPluginToGroup(proxy1, groupId);
                AddPluginToGroup(proxy2, groupId);
                // Senses are set after both plugins are in the group, one after the other, in the
                // order the plugins were given.
                group.DoGroupSense(proxy1);
                group.DoGroupSense(proxy2);
                // The first proxy stays visible as the group's face, and every later member is
                // hidden.
                proxy1.IsHiddenInTransientMmGroup = false;
                proxy2.IsHiddenInTransientMmGroup = true;
            }
            return groupId;
        }

        // As more plugins are instantiated with the same AFP name, they are stored in the group created above
        // (AddPluginsToNewTransientGroup).
        public int AddPluginToTransientGroup(MultiMonoDawPluginProxy proxy, int transientGroupId)
        {
            // Both the name and the ID have to match, so a stale ID for some other track is turned
            // down.
            var group = TransientGroupInfos.FirstOrDefault(group => group.TrackName == proxy.TrackName && group.GroupId == transientGroupId);
            if (group != null)
            {
                int groupId = AddPluginToGroup(proxy, group.GroupId);
                if (groupId != InvalidGroupId)
                {
                    group.DoGroupSense(proxy);
                    proxy.IsHiddenInTransientMmGroup = true;
                    return groupId;
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"AddPluginToTransientGroup no valid group with this name/ID {proxy.TrackName}/{transientGroupId}");
            }

            return InvalidGroupId;
        }

        public int GetTransientGroupIdForProxy(MultiMonoDawPluginProxy proxy)
        {
            var group = TransientGroupInfos.FirstOrDefault(gp => gp.TrackName == proxy.TrackName);
            return group?.GroupId ?? InvalidGroupId;
        }

        public int CheckAndMigrateTransientGroups()
        {
            int gscorrectcount = 0;
            
            // TransientGroupInfos returns a fresh list, so groups can be removed from m_groupInfos
            // inside this loop without breaking the enumeration.
            foreach (MultiMonoGroupInfo groupInfo in TransientGroupInfos)
            {
                var plugins = groupInfo.PluginsOrderedByTime();
                if (plugins.Count > 0)
                {
                    var gSenseTxVals = plugins.Select(p => p.GroupSenseSendValue).Distinct().ToHashSet();
                    var gSenses = plugins.Select(p => p.GroupSense).Where(gs => gSenseTxVals.Contains(gs)).Distinct().ToList();
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"CheckAndMigrateTransientGroups Id={groupInfo.GroupId} GsTxs=[{gSenseTxVals.AsString(false, false, " ")}] GsRxs=[{gSenses.AsString(false, false, " ")}] plugins={plugins.Count}");
                    // Every plugin answered a different sense that was actually sent, so each one
                    // linked only to itself; none of them is a real member, and the whole group is
                    // broken up.
                    if (gSenses.Count == plugins.Count)
                    {
                        foreach (MultiMonoDawPluginProxy pp in plugins)
                        {
                            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"CheckAndMigrateTransientGroups, removing non MM plugin {pp} from group {groupInfo.GroupId}");
                            groupInfo.RemovePlugin(pp);
                            gscorrectcount++;
                            // Clearing the status here, after RemovePlugin, leaves the proxy
                            // outside every group with group ID 0.
                            pp.UpdateMultiMonoStatus(InvalidGroupId, 0);
                            // A duplicate gets no position of its own here; it is flagged so that
                            // it is ordered again later.
                            if (pp.IsDuplicate == true)
                            {
                                pp.NeedsOrdering = true;
                            }
                            else if (pp.GuiPosition > 0)
                            {
                                pp.SetDisplayPosition(pp.GuiPosition);
                            }
                        }
                        RemoveGroup(groupInfo.GroupId);
                    }
                    else if (gSenses.Count == 1)
                    {
                        // A sense of 0 is not used as a link, so the group falls through to the
                        // cleanup below and is dissolved.
                        if (gSenses[0] != 0)
                        {
                            groupInfo.Show("CheckAndMigrateTransientGroups");
                            var remainingPlugins = groupInfo.PluginsOrderedByTime();
                            // When every plugin is a duplicate, the set is split into permanent
                            // groups, each holding at most one copy of each unique plugin ID.
                            bool allDups = remainingPlugins.All(p => p.IsDuplicate == true);
                            if (allDups)
                            {
                                // Every pass of PopulateGroup takes at least the first plugin out
                                // of the list, so the loop always ends.
                                while (remainingPlugins.Count > 0)
                                {
                                    var newGroupInfo = MakeNewGroup(m_groupIdCache.GetNewId(), MultiMonoGroupInfo.Status.Permanent);
                                    PopulateGroup(remainingPlugins, newGroupInfo);
                                }
                                RemoveGroup(groupInfo.GroupId);
                            }
                            else
                            {
                                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"CheckAndMigrateTransientGroups setting group {groupInfo.GroupId} to permanent");
                                // The group keeps its ID and members and only changes status, so
                                // the cleanup below passes it by.
                                groupInfo.SetGroupStatusToPermanent();
                            }
                        }
                    }
                    else
                    {
                        // This is the case of several metering instances with MM panels. First we'll group up plugins of each metering channel and then form well-formed MM groups.
                        foreach (int gs in gSenses)
                        {
                            // Several sent senses were received, one for each metering channel, so
                            // plugins are split by the sense they received; senses that were never
                            // sent do not appear in gSenses.
                            List<MultiMonoDawPluginProxy> groupProxies = plugins.Where(p => p.GroupSense == gs).OrderBy(p => p.InstantiationTime).ToList();
                            if (groupProxies.Count == 1)
                            {
                                // This is an abandoned, unpaired plugin, just remove it.
                                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"CheckAndMigrateTransientGroups removing single plugin from group {groupInfo.GroupId}");
                                groupInfo.RemovePlugin(groupProxies[0]);
                                groupProxies[0].UpdateMultiMonoStatus(InvalidGroupId, 0);
                                groupProxies[0].NeedsOrdering = true;
                                gscorrectcount++;
                            }
                            else
                            {
                                // When MakeNewGroup fails, newGroupId is 0, AddPluginToGroup does
                                // nothing, and these plugins end up in no group.
                                int newGroupId = MakeNewGroup(m_groupIdCache.GetNewId(), MultiMonoGroupInfo.Status.Permanent)?.GroupId ?? InvalidGroupId;
                                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"CheckAndMigrateTransientGroups making new group {newGroupId} for {groupProxies.Count} from group {groupInfo.GroupId}");
                                foreach (MultiMonoDawPluginProxy pp in groupProxies)
                                {
                                    groupInfo.RemovePlugin(pp);
                                    AddPluginToGroup(pp, newGroupId);
                                    pp.NeedsOrdering = true;
                                }
                            }
                        }
                   }
                    
                    // Only groups still transient at this point are unresolved; a group that
                    // became permanent above is left untouched.
                    if (groupInfo.GroupStatus == MultiMonoGroupInfo.Status.Transient)
                    {
                        // if unresolved plugins are left behind, put them out their misery...
                        if (groupInfo.Count > 0)
                        {
                            // Whatever is left received a sense nobody sent, or one that was not
                            // handled above.
                            foreach (MultiMonoDawPluginProxy pp in groupInfo.PluginsOrderedByTime())
                            {
                                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"CheckAndMigrateTransientGroups removing single plugin {pp} with unknown GS {pp.GroupSense} from group {groupInfo.GroupId}");
                                groupInfo.RemovePlugin(pp);
                                pp.UpdateMultiMonoStatus(InvalidGroupId, 0);
                                gscorrectcount++;
                            }
                        }
                        RemoveGroup(groupInfo.GroupId);
                    }
                }
            }
            // Counts every plugin that left its transient group without being put in a new group.
            return gscorrectcount;
        }

        /// <summary>
        /// Takes plugins from the front of the list, in time order, until a unique plugin ID comes
        /// up a second time, and stops there. With IDs [A,B,A,B] the group gets A and B and the
        /// list keeps A and B. The list is changed in place.
        /// </summary>
        private void PopulateGroup(List<MultiMonoDawPluginProxy> plugins, MultiMonoGroupInfo groupInfo)
        {
            // The set holds the unique plugin IDs already placed in this group, so the group never
            // takes two copies of the same plugin.
            HashSet<int> paired = new HashSet<int>();
            foreach (MultiMonoDawPluginProxy pp in plugins)
            {
                if (paired.Contains(pp.PluginUniqueId))
                {
                    break;
                }
                paired.Add(pp.PluginUniqueId);
                groupInfo.AddPlugin(pp);
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"PopulateGroup adding plugin {pp} to group {groupInfo.GroupId}");
            }
            
            // Now remove the grouped elements from plugins.
            foreach (var pluginToRemove in groupInfo.PluginsOrderedByTime())
            {
                // Taking out only the plugins the group accepted keeps any plugin that AddPlugin
                // turned down from being lost.
                plugins.Remove(pluginToRemove);
            }
        }
        
        public void SetDisplayPositionOfPluginsInGroup(int groupId, int newDisplayPos)
        {
            List<MultiMonoDawPluginProxy> mmgroup = GetMultiMonoGroupMembers(groupId);
            if (mmgroup.Count == 0)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"SetDisplayPositionOfPluginsInGroup called for empty group id {groupId}");
            }
            foreach (MultiMonoDawPluginProxy pi in mmgroup)
            {
                pi.SendDisplayPositionToFunction(newDisplayPos);
            }
        }

        // Receiver is the newly-loaded plugin. Sender is the one from the original proposed pair
        public int GroupOrRegroupNewPlugins(MultiMonoDawPluginProxy gsSender, MultiMonoDawPluginProxy gsReceiver)
        {
            // Group lookup goes by membership, not by the proxy's saved GroupId.
            int senderGroup = GetGroupIdOfPlugin(gsSender);
            int receiverGroup = GetGroupIdOfPlugin(gsReceiver);

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "GroupOrRegroupNewPlugins for " + gsSender.ToShortDebugStr() +" "+ gsReceiver.ToShortDebugStr());
            int retId;
            // The receiver moves into the sender's group. If that leaves its old group empty,
            // RemovePluginFromGroup deletes the old group.
            if (senderGroup != InvalidGroupId && receiverGroup != InvalidGroupId)
            {
                RemovePluginFromGroup(gsReceiver);
                retId = AddPluginToGroup(gsReceiver, senderGroup);
            }
            else if (senderGroup == InvalidGroupId && receiverGroup != InvalidGroupId)
            {
                retId = AddPluginToGroup(gsSender, receiverGroup);
            }
            else
            {
                // Here the receiver is in no group. A sender that is also in no group gets a new
                // permanent group first.
                if (senderGroup == InvalidGroupId)
                {
                    senderGroup = MakeNewGroup(m_groupIdCache.GetNewId())?.GroupId ?? InvalidGroupId;
                    AddPluginToGroup(gsSender, senderGroup);
                }
                retId = AddPluginToGroup(gsReceiver, senderGroup);
            }

            // When adding failed, retId is InvalidGroupId and this only looks for a group under ID
            // 0.
            if (GetGroupMemberCount(retId) == 0)
            {
                RemoveGroup(retId);
            }
            return retId;
        }
        
        public bool AddSessionSavedPluginToGroup(MultiMonoDawPluginProxy existingPlugin)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "AddSessionSavedPluginToGroup for "+ existingPlugin.ToShortDebugStr());
           
            // Note:
            // We depend on all the plugins in the same group having the same GroupId. If we get a GroupId we don't have internally,
            // we use it to create a new group.

            if (existingPlugin.GroupId != InvalidGroupId)
            {
                int groupId = existingPlugin.GroupId;
                bool groupIdAdded = false;
                // Create a new MM group object if it doesn't exist.
                if (!m_groupInfos.TryGetValue(existingPlugin.GroupId, out var groupInfo))
                {
                    // The saved ID is used as it is and marked as taken in the cache, so GetNewId
                    // does not hand it out a second time.
                    groupId = MakeNewGroup(groupId)?.GroupId ?? InvalidGroupId;
                    if (groupId != InvalidGroupId)
                    {
                        m_groupIdCache.AddExistingId(groupId);
                        groupIdAdded = true;
                    }
                }

                bool valid = AddPluginToGroup(existingPlugin, groupId) != InvalidGroupId;
                // A group made for this call alone is removed again if the plugin could not be
                // added, so no empty group is left behind.
                if (groupIdAdded && !valid)
                {
                    RemoveGroup(groupId);
                }
                return valid;
            }
            return false;
        }

        public List<MultiMonoDawPluginProxy> GetMultiMonoGroupMembers(int groupId)
        {
            if (m_groupInfos.TryGetValue(groupId, out var group))
            {
                return group.PluginsOrderedByLegNumber();
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"GetMultiMonoGroupMembers cannot find the group with id {groupId}");
                return new List<MultiMonoDawPluginProxy>();
            }
        }

        // Remove the proxy from its group.
        // Its group sense send value is given back to the RandomIdCache.
        public bool RemovePluginFromGroup(MultiMonoDawPluginProxy proxy)
        {
            bool ret = false;
            // The group ID is looked up in this order: the send value first, then the saved
            // GroupId, then a search by membership.
            int proxyGroupId = proxy.GroupIdSendValue;
            if (proxyGroupId == InvalidGroupId)
            {
                proxyGroupId = proxy.GroupId;
                if (proxyGroupId == InvalidGroupId)
                {
                    proxyGroupId = GetGroupIdOfPlugin(proxy);
                }
            }
            if (m_groupInfos.TryGetValue(proxyGroupId, out var groupInfo))
            {
                ret = groupInfo.RemovePlugin(proxy);
                if (!ret)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"Remove: Error, not in the group {proxyGroupId}");
                }
                else if (m_groupSenseIdCache.IdExists(proxy.GroupSenseSendValue))
                {
                    m_groupSenseIdCache.ReturnId(proxy.GroupSenseSendValue);
                }

                // An empty group is deleted at once, and its ID goes back to the cache.
                if (groupInfo.Count == 0)
                {
                    RemoveGroup(proxyGroupId);
                }
            }
            return ret;
        }

        private void RemoveGroup(int id)
        {
            if (m_groupInfos.TryGetValue(id, out var groupInfo))
            {
                // Members are cleared before the ID is handed back, so a reused ID never starts
                // out with old members.
                groupInfo.RemoveAllPlugins();
                m_groupInfos.Remove(id);
                m_groupIdCache.ReturnId(id);
            }
        }
        /// <summary>
        /// Returns -1 for an unknown ID, to tell it apart from a group that exists but is empty.
        /// </summary>
        public int GetGroupMemberCount(int id) => m_groupInfos.TryGetValue(id, out var groupInfo) ? groupInfo.Count : -1;

        private MultiMonoGroupInfo MakeNewGroup(int id, MultiMonoGroupInfo.Status groupStatus = MultiMonoGroupInfo.Status.Permanent)
        {
             MultiMonoGroupInfo groupInfo = new MultiMonoGroupInfo(id, groupStatus);
            // The ID is checked before the group is added, so an existing group is never
            // overwritten.
            if (m_groupInfos.ContainsKey(id))
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"MakeNewGroup: Already an ID! {id}");
                return null;
            }

            m_groupInfos.Add(id,groupInfo);
            return groupInfo;
        }
        
        public bool PluginGroupIsTransient(int groupId)
        {
            return m_groupInfos.TryGetValue(groupId, out var groupInfo) && groupInfo.GroupStatus == MultiMonoGroupInfo.Status.Transient;
        }

        /// <summary>
        /// A linear search; if somehow a proxy were in two groups, the first group found in
        /// dictionary order is returned.
        /// </summary>
        public int GetGroupIdOfPlugin(MultiMonoDawPluginProxy proxy)
        {
            foreach (var gi in m_groupInfos.Values)
            {
                if (gi.ContainsPlugin(proxy))
                {
                    return gi.GroupId;
                }
            }

            return InvalidGroupId;  // Not in any group.
        }

        private int AddPluginToGroup(MultiMonoDawPluginProxy proxy, int groupId)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"AddPluginToGroup for {proxy.ToShortDebugStr()} id={groupId}");
            if (m_groupInfos.TryGetValue(groupId, out var groupInfo))
            {
                bool valid = groupInfo.AddPlugin(proxy);
                return valid ? groupId : InvalidGroupId;
            }

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"AddPluginToGroup failed for {proxy.ToShortDebugStr()} id={groupId}");
            return InvalidGroupId;
        }
    }
}
