/*
 * Read-only queries over DawPluginProxy instances that compare their session-saved identity
 * (session id and count, group, unique id, GUI position, ordering) and validate whole collections
 * of them. A further pair of helpers checks a restored plugin's saved neighbour ids against the
 * neighbours it would have at a given position. Apart from tracing, no method here changes state,
 * and zero, or any non-positive value, is treated as "not set".
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public static class PluginProxyEx
    {
        /// <summary>
        /// Both plugins need valid session data, and then Ordering, SessionId, GroupId,
        /// PluginUniqueId and GuiPosition must all be equal.
        /// </summary>
        public static bool SessionDataMatches(DawPluginProxy plugin1, DawPluginProxy plugin2)
        {
            return ValidSessionData(plugin1) && ValidSessionData(plugin2) &&
                   (plugin1.Ordering == plugin2.Ordering && plugin1.SessionId == plugin2.SessionId &&
                    plugin1.GroupId == plugin2.GroupId && plugin1.PluginUniqueId == plugin2.PluginUniqueId &&
                    plugin1.GuiPosition == plugin2.GuiPosition);
        }

        /// <summary>
        /// Works like SessionDataMatches but does not compare Ordering or SessionId, so two plugins
        /// with different session ids can still match.
        /// </summary>
        public static bool UniqueIdPositionAndGroupIdMatches(DawPluginProxy plugin1, DawPluginProxy plugin2)
        {
            return ValidSessionData(plugin1) && ValidSessionData(plugin2) &&
                   (plugin1.GroupId == plugin2.GroupId &&
                    plugin1.PluginUniqueId == plugin2.PluginUniqueId &&
                    plugin1.GuiPosition == plugin2.GuiPosition);
        }

        /// <summary>
        /// Unlike the other match helpers, this one does not require ValidSessionData. It needs
        /// only positive session ids and unique ids on both sides.
        /// </summary>
        public static bool UniqueIdAndSessionIdMatches(this DawPluginProxy plugin1, DawPluginProxy plugin2)
        {
            return plugin1.SessionId > 0 && plugin2.SessionId > 0 &&
                   plugin1.PluginUniqueId > 0 && plugin2.PluginUniqueId > 0 &&
                   (plugin1.SessionId == plugin2.SessionId && plugin1.PluginUniqueId == plugin2.PluginUniqueId);
        }

        /// <summary>
        /// All three values must be positive; zero or a negative value in any of them fails.
        /// </summary>
        public static bool ValidSessionData(this DawPluginProxy plugin)
        {
            return plugin.SessionId > 0 && plugin.SessionCount > 0 && plugin.DisplayPosition > 0;
        }

        /// <summary>
        /// Checks for ids above zero, so negative ids also fail, and an empty collection passes.
        /// </summary>
        public static bool PluginsHaveNonZeroUniqueIds(this IReadOnlyCollection<DawPluginProxy> plugins)
        {
            return plugins.All(p => p.PluginUniqueId > 0);
        }

        public static bool PluginsHaveValidUniqueIds(this IReadOnlyCollection<DawPluginProxy> plugins)
        {
            // Example: ids [4, 9, 4] are all positive but contain a duplicate, so the result is
            // false.
            return plugins.PluginsHaveNonZeroUniqueIds() && !plugins.Select(p => p.PluginUniqueId).ContainsDuplicates();
        }

        public static bool PluginsHaveValidData(this IReadOnlyCollection<DawPluginProxy> plugins)
        {
            return plugins.All(p => !p.HasInvalidData);
        }

        /// <summary>
        /// Returns the count only when every plugin reports the same positive value. Counts [3, 3,
        /// 3] give 3, while [3, 2], [0, 0] and an empty collection each give 0.
        /// </summary>
        public static int GetValidSessionCount(this IReadOnlyCollection<DawPluginProxy> plugins)
        {
            var sessionCounts = plugins.Select(p => p.SessionCount).Distinct().ToList();
            if (sessionCounts.Count == 1 && sessionCounts[0] > 0)
            {
                return sessionCounts[0];
            }
            return 0;
        }

        public static bool PluginsSessionCountValid(IReadOnlyCollection<DawPluginProxy> plugins)
        {
            // Only plugins that have taken session values or are past initialisation are counted.
            var filteredPlugins = plugins.Where(p => p.CurInitStatus is PluginInitStatus.InitialisedWithSessionValues or PluginInitStatus.PostInit).ToList();
            var count = filteredPlugins.GetValidSessionCount();
            var valid = false;
            if (count > 0)
            {
                // Example: three filtered plugins that all report 4 are valid because 4 >= 3, but
                // five such plugins are not. An empty filter result gives a count of 0 and so
                // false.
                valid = count >= filteredPlugins.Count;
            }
            s_trace.TraceEvent(TraceEventType.Information, $"PluginsSessionCountValid returns {valid} for {count} {filteredPlugins.Count}");
            return valid;
        }

        public static List<int> GetDuplicateUids(IReadOnlyCollection<DawPluginProxy> plugins)
        {
            // Sorting first keeps the result ascending, because Distinct keeps first-occurrence
            // order. Ids [5, 2, 5, 0] become [2, 5, 5] and then give [5]. Zero ids are dropped, so
            // they are never reported as duplicates.
            var uids = plugins.Where(p => p.PluginUniqueId > 0).OrderBy(p => p.PluginUniqueId).Select(p => p.PluginUniqueId).ToList();
            var duplicateUids = new List<int>();
            foreach (var uid in uids.Distinct())
            {
                var count = uids.Count(p => p == uid);
                if (count > 1)
                {
                    duplicateUids.Add(uid);
                }
            }
            return duplicateUids;
        }

        public static bool PluginUidIsValid(this DawPluginProxy plugin, IReadOnlyCollection<DawPluginProxy> plugins)
        {
            // Only an id of exactly zero is rejected here, so a negative id passes. The plugin
            // need not be in the collection, and every other element must carry a different id.
            return plugin.PluginUniqueId != 0 && plugins.Where(p => p != plugin).All(p => p.PluginUniqueId != plugin.PluginUniqueId);
        }

        public static bool PluginsHaveCorrectSessionValues(this IReadOnlyCollection<DawPluginProxy> plugins, int sessionId, int sessionCount)
        {
            // A zero session id or session count fails the check whatever the plugins hold.
            if (sessionId == 0 || sessionCount == 0)
            {
                return false;
            }

            // Example: session id 7 with count 2 needs exactly two plugins, each reporting id 7
            // and count 2.
            return plugins.Count == sessionCount && plugins.All(p => p.SessionId == sessionId && p.SessionCount == sessionCount);
        }

        public static List<int> GetUniqueIds(this IEnumerable<DawPluginProxy> plugins)
        {
            return plugins.Select(p => p.PluginUniqueId).ToList();
        }

        /// <summary>
        /// Checks whether a restored plugin's saved neighbour ids agree with the neighbours at
        /// position in searchCollection. It needs a restored plugin, all ids positive and a
        /// position no greater than Count; otherwise it traces an error and returns false.
        /// </summary>
        public static bool GetRestoredPluginPositionMatchesFromSiblingIds(this DawPluginProxy restoredPlugin, IReadOnlyCollection<DawPluginProxy> searchCollection, int position, int neighbourOffset)
        {
            var hasNonZeroUniqueIds = searchCollection.PluginsHaveNonZeroUniqueIds();
            var hasValidPosition = searchCollection.Count >= position;
            if (restoredPlugin.IsRestoredPlugin && hasNonZeroUniqueIds && hasValidPosition)
            {
                // calc for the restored plugin at this position from the surrounding plugins
                var lowerSiblings = searchCollection.Take(position).ToList().GetUniqueIds();
                // Example: ids [10, 20, 30, 40] with position 2 give lower [10, 20] and upper [30,
                // 40]. After the reversal below, lower is [20, 10], so offset 0 compares 20 and 30
                // with the saved nearest neighbours.
                var upperSiblings = searchCollection.Skip(position).ToList().GetUniqueIds();

                // the check is reversed comparing lower to lower and upper to upper, as both sets of id data go in the same direction 
                lowerSiblings.Reverse();

                var lostLowerNeighbourId = restoredPlugin.LowerSiblingIds.GetNeighbourUid(neighbourOffset);
                var lostUpperNeighbourId = restoredPlugin.UpperSiblingIds.GetNeighbourUid(neighbourOffset);

                var currentLowerNeighbourId = lowerSiblings.GetNeighbourUid(neighbourOffset);
                var currentUpperNeighbourId = upperSiblings.GetNeighbourUid(neighbourOffset);

                // A zero on either side means there is no neighbour at that offset, so it never
                // counts as a match. A match on one side is enough.
                var lowerMatch = currentLowerNeighbourId != 0 && lostLowerNeighbourId != 0 && currentLowerNeighbourId == lostLowerNeighbourId;
                var upperMatch = currentUpperNeighbourId != 0 && lostUpperNeighbourId != 0 && currentUpperNeighbourId == lostUpperNeighbourId;

                return lowerMatch || upperMatch;
            }
            s_trace.TraceEvent(TraceEventType.Error, $"GetRestoredPluginPositionMatchFromSiblingIds: the supplied arguments were not valid [{restoredPlugin.IsRestoredPlugin} {hasNonZeroUniqueIds} {hasValidPosition}].");
            return false;
        }

        /// <summary>
        /// An offset at or past the end of the list gives 0, the "no neighbour" value. A negative
        /// offset is not caught here, and ElementAt throws for it.
        /// </summary>
        public static int GetNeighbourUid(this IReadOnlyList<int> idList, int neighbourOffset)
        {
            return idList.Count <= neighbourOffset ? 0 : idList.ElementAt(neighbourOffset);
        }

        private static readonly SeverityTraceSource s_trace = new(nameof(PluginProxyEx), SourceLevels.Information);
    }
}
