/*
 * Tracks one multi-mono group: plugin proxies from the Mmc host that share a track name, held in
 * either a Transient or a Permanent state. AddPlugin validates each proxy against the current
 * members. In a Permanent group, each successful add renumbers legs by instantiation time and
 * aligns all display positions to one chosen plugin. SetGroupStatusToPermanent performs that
 * renumbering once and locks the state, after which DoGroupSense does nothing. In a Transient
 * group, removing the visible plugin hands its display position to the first remaining member.
 */
using JetBrains.Annotations;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class MultiMonoGroupInfo
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(MultiMonoGroupInfo), SourceLevels.Information);

        /// <summary>
        /// Transient groups still run group-sense checks; Permanent groups skip them and renumber
        /// their legs on every successful add.
        /// </summary>
        public enum Status
        {
            Transient,
            Permanent
        }

        public MultiMonoGroupInfo(int groupId, Status status)
        {
            GroupId = groupId;
            GroupStatus = status;
        }

        public int GroupId { get; }
        public Status GroupStatus { get; private set; }
        public string TrackName { get; private set; }
        /// <summary>
        /// Kept in insertion order. The ordered views below return new lists, so sorting them never
        /// reorders this one, and Plugins[0] is always the earliest-added member still present.
        /// </summary>
        private List<MultiMonoDawPluginProxy> Plugins { get; } = 
                        new List<MultiMonoDawPluginProxy>();
        public int Count => Plugins.Count;

        public bool ContainsPlugin(PluginProxy proxy)
        {
            return Plugins.Contains(proxy);
        }

        [UsedImplicitly]
        public List<MultiMonoDawPluginProxy> PluginsOrderedByLegNumber()
        {
            return Plugins.OrderBy(p => p.MultiMonoLegNumber).ToList();
        }

        [UsedImplicitly]
        public List<MultiMonoDawPluginProxy> PluginsOrderedByTime()
        {
            return Plugins.OrderBy(p => p.InstantiationTime).ToList();
        }

        /// <summary>
        /// Renumbering runs while the status is still Transient, so GetVisibleDisplayPositionPlugin
        /// picks Plugins[0], the earliest-added member, as the position source; only afterwards is
        /// the status flipped. A group that is already Permanent, or an empty group, is left
        /// unchanged and an error is traced.
        /// </summary>
        public void SetGroupStatusToPermanent()
        {
            if (GroupStatus == Status.Permanent)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "SetGroupStatusToPermanent Bad status.");
                return;
            }
            if (Plugins.Count > 0)
            {
                UpdatePluginsInGroup(GetVisibleDisplayPositionPlugin());
                GroupStatus = Status.Permanent;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "SetGroupStatusToPermanent Bad count");
            }
        }

        /// <summary>
        /// Does nothing for Permanent groups. A duplicate proxy with a positive GroupId starts a
        /// check only when no other member here has that GroupId; otherwise it is just marked as a
        /// target. Any other proxy both starts a check and is marked as a target.
        /// </summary>
        public void DoGroupSense(MultiMonoDawPluginProxy proxy)
        {
            if (GroupStatus == Status.Permanent)
            {
                return;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, $"DoGroupSense for {proxy} in group {GroupId}");

            if (proxy.GroupId > 0 && proxy.IsDuplicate)
            {
                if (Plugins.Where(p => p.GroupId == proxy.GroupId && !ReferenceEquals(p, proxy)).ToList().Count == 0)
                {
                    proxy.StartGroupSenseCheck();
                }
                else
                {
                    proxy.SetIsGroupSenseTarget(true);
                }
            }
            else
            {
                proxy.StartGroupSenseCheck();
                proxy.SetIsGroupSenseTarget(true);
            }
        }

        /// <summary>
        /// Returns true only when the proxy was not already a member and it passed validation. A
        /// Permanent group then reruns leg numbering and position alignment, so the newcomer gets
        /// its leg number and the group's display position.
        /// </summary>
        public bool AddPlugin(MultiMonoDawPluginProxy proxy)
        {
            bool ret = false;
            if (!Plugins.Contains(proxy))
            {
                if (ValidateNewPlugin(proxy))
                {
                    Plugins.Add(proxy);
                    ret = true;
                }
            }
            else
            {
                s_trace.TraceEvent(
                    TraceEventType.Error, 0,
                    $"Cannot add the same plugin twice to a group ({proxy}).");
            }

            // only update plugins in group if a new plugin was added
            if (ret && GroupStatus == Status.Permanent)
            {
                UpdatePluginsInGroup(GetVisibleDisplayPositionPlugin());
            }

            return ret;
        }

        /// <summary>
        /// In a Transient group, if the removed proxy was the visible one and other members remain,
        /// Plugins[0] is unhidden and takes over its display position. Example: with visible A at
        /// position 5 and hidden B, removing A unhides B and sends it position 5.
        /// </summary>
        public bool RemovePlugin(MultiMonoDawPluginProxy proxy)
        {
            bool ret = false;
            if (Plugins.Contains(proxy))
            {
                ret = Plugins.Remove(proxy);
                if (ret && GroupStatus == Status.Transient && (Count > 0) && !proxy.IsHiddenInTransientMmGroup)
                {
                    Plugins[0].IsHiddenInTransientMmGroup = false;
                    Plugins[0].SendDisplayPositionToFunction(proxy.DisplayPosition);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Cannot remove if not in this group {proxy}");
            }

            return ret;
        }

        /// <summary>
        ///     clears all plugin instances in this group - does not modify any plugin directly
        /// </summary>
        public void RemoveAllPlugins()
        {
            Plugins.Clear();
        }

        /// <summary>
        /// A uid of zero or below never matches, even if a member holds it.
        /// </summary>
        public bool PluginUidExistsInGroup(int uid)
        {
            return uid > 0 && Plugins.Find(p => p.PluginUniqueId == uid) != null;
        }

        /// <summary>
        /// Assigns legs 1, 2, 3 and so on in instantiation-time order under this GroupId, so
        /// plugins created at times t1 &lt; t2 &lt; t3 become legs 1, 2 and 3, and flags duplicates
        /// for ordering. Members whose display position differs from the chosen plugin's are sent
        /// that position; with a null choice only the leg numbers change.
        /// </summary>
        private void UpdatePluginsInGroup([CanBeNull] [UsedImplicitly(ImplicitUseKindFlags.Access)] MultiMonoDawPluginProxy proxyForDisplayPos)
        {
            int legNumber = 1;
            var plugins = PluginsOrderedByTime();
            if (Plugins.Count > 0)
            {
                foreach (var plugin in plugins)
                {
                    if (plugin.IsDuplicate)
                    {
                        plugin.NeedsOrdering = true;
                    }
                    plugin.UpdateMultiMonoStatus(legNumber++, GroupId);
                    if (proxyForDisplayPos != null && !ReferenceEquals(plugin, proxyForDisplayPos) &&
                        (plugin.DisplayPosition != proxyForDisplayPos.DisplayPosition))
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, $"UpdatePluginsInGroup: setting position {proxyForDisplayPos.DisplayPosition} on leg {plugin.MultiMonoLegNumber} as it does not match.");

                        plugin.SendDisplayPositionToFunction(proxyForDisplayPos.DisplayPosition);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an empty group or one where every plugin has invalid data. A Transient
        /// group uses Plugins[0] by insertion order. A Permanent group uses the
        /// earliest-instantiated plugin with a display position above zero, or null if no member
        /// has one.
        /// </summary>
        [CanBeNull]
        private MultiMonoDawPluginProxy GetVisibleDisplayPositionPlugin()
        {
            var ret = PluginsOrderedByTime();

            MultiMonoDawPluginProxy newDisplayPosPlugin = null;
            if (ret.Count > 0)
            {
                if (ret.All(p => p.HasInvalidData))
                {
                    newDisplayPosPlugin = null;
                }
                else if (GroupStatus == Status.Transient)
                {
                    newDisplayPosPlugin = Plugins[0];
                }
                else // Permanent Group
                {
                    var firstLeg = ret[0];
                    if (firstLeg.DisplayPosition > 0)
                    {
                        newDisplayPosPlugin = firstLeg;
                    }
                    else
                    {
                        newDisplayPosPlugin = ret.Find(p => p.DisplayPosition > 0);
                    }
                }
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                $"GetVisibleDisplayPositionPlugin using {newDisplayPosPlugin} for group {GroupStatus} {GroupId}.");
            return newDisplayPosPlugin;
        }

        /// <summary>
        /// Requires the Mmc host and a non-blank track name that matches every current member. The
        /// group's TrackName is taken from the first proxy that passes the blank-name check. A
        /// proxy with a mismatched name is reset to leg 0 and group 0 before it is rejected.
        /// </summary>
        private bool ValidateNewPlugin(MultiMonoDawPluginProxy proxy)
        {
            if (proxy.Host != PluginHost.Mmc)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    $"ValidateNewPlugin: Cannot add plugin from host {proxy.Host}");
                return false;
            }
            if (string.IsNullOrWhiteSpace(proxy.TrackName))
            {
                s_trace.TraceEvent(
                    TraceEventType.Error, 0, "ValidateNewPlugin: Plugin has empty name when adding to group.");
                return false;
            }
            if (TrackName == null)
            {
                TrackName = proxy.TrackName;
            }
            if (Plugins.Count > 0 && !Plugins.All(p => p.TrackName == proxy.TrackName))
            {
                s_trace.TraceEvent(
                    TraceEventType.Error, 0,
                    "ValidateNewPlugin: Cannot add plugin with non-matching name '" + proxy.TrackName + "' (needed '" +
                    Plugins[0].TrackName + "')");
                proxy.UpdateMultiMonoStatus(0, 0);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Prints a header with the group ID, status and count, then each plugin in insertion
        /// order.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine($"{preamble}Group ID: {GroupId} [{GroupStatus}] [{Count}]");
            Console.WriteLine(preamble + "Plugins:");
            foreach (var p in Plugins)
            {
                Console.WriteLine($"{preamble}  {p}");
            }
        }
    }
}
