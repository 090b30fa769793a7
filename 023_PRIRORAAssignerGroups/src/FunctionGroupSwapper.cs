/*
 * Records, per named swap point, pairs of parent and replacement function-group ids, and on Swap
 * tells each parent group to take its replacement at that point. Ids are added first through
 * AddGroups or AddGroup. The first Swap or ShowSwapInfo then resolves them once through the
 * GroupManager singleton into group objects. After that resolution the swapper is fixed: later
 * additions are only logged as errors, and pairs whose groups could not be found are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.AssignerGroups
{
    public class FunctionGroupSwapper
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FunctionGroupSwapper");

        /// <summary>
        /// Unresolved form of a swap pair, as supplied by callers before the groups exist in
        /// GroupManager.
        /// </summary>
        public class SwapFunctionGroupIdPair
        {
            public SwapFunctionGroupIdPair(FunctionGroupId parentGroupId, FunctionGroupId newContainedGroupId)
            {
                ParentGroupId = parentGroupId;
                NewContainedGroupId = newContainedGroupId;
            }

            public FunctionGroupId ParentGroupId { get; }
            public FunctionGroupId NewContainedGroupId { get; }
        }
        /// <summary>
        /// Internal class holding the parent/contained pair of FunctionGroup
        /// references resolved from the corresponding FunctionGroupId values
        /// in a SwapFunctionGroupIdPair
        /// </summary>
        private class SwapFunctionGroupPair
        {
            public SwapFunctionGroupPair(FunctionGroup parentGroup, FunctionGroup newContainedGroup)
            {
                ParentGroup = parentGroup;
                NewContainedGroup = newContainedGroup;
            }

            public FunctionGroup ParentGroup { get; }
            public FunctionGroup NewContainedGroup { get; }
        }
        /// <summary>
        /// Before resolution only FunctionGroupIdPairs is set; afterwards only FunctionGroupPairs
        /// is set, and it may be empty if no pair resolved.
        /// </summary>
        private class SwapInfo
        {
            public string SwapPoint { get; set; }
            public List<SwapFunctionGroupIdPair> FunctionGroupIdPairs { get; set; }
            public List<SwapFunctionGroupPair> FunctionGroupPairs { get; set; }
        }
        /// <summary>
        /// Once true it stays true; it is read without the lock as a fast path and set under
        /// m_dataLock.
        /// </summary>
        private bool m_functionGroupsResolved;
        private readonly object m_dataLock = new object();
        private readonly List<SwapInfo> m_swapInfo = new List<SwapInfo>();

        public FunctionGroupSwapper()
        {
            m_functionGroupsResolved = false;
        }

        /// <summary>
        /// Pairs run in the order their swap points and groups were added. Resolution happens
        /// lazily here, so the first call also pays the lookup cost.
        /// </summary>
        public void Swap()
        {
            EnsureFunctionGroupsResolved();
            foreach (var curSwapInfo in m_swapInfo)
            {
                string swapPoint = curSwapInfo.SwapPoint;

                foreach (var curGroupPair in curSwapInfo.FunctionGroupPairs)
                    curGroupPair.ParentGroup.Swap(swapPoint, curGroupPair.NewContainedGroup);
            }
        }

        public void AddGroups(string swapPoint, IEnumerable<SwapFunctionGroupIdPair> swapGroups)
        {
            // Materialises the caller's sequence outside the lock, so lazy queries such as the
            // Select in EnumDrivenGroupSwapper are evaluated exactly once.
            var curSwapGroupList = swapGroups.ToList();

            lock (m_dataLock)
            {
                // Additions after resolution would never be looked up, so they are rejected with
                // an error trace.
                if (m_functionGroupsResolved)
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Attempt to add swap point {0} but groups already resolved.", swapPoint);
                else
                    m_swapInfo.Add(new SwapInfo()
                    {
                        SwapPoint = swapPoint,
                        FunctionGroupIdPairs = curSwapGroupList,
                    });
            }
        }
        public void AddGroup(string swapPoint, FunctionGroupId parentGroup, FunctionGroupId newContainedGroup)
        {
            AddGroups(swapPoint, new[] { new SwapFunctionGroupIdPair(parentGroup, newContainedGroup) });
        }
        private void EnsureFunctionGroupsResolved()
        {
            // The check happens before and again inside the lock, so only one thread resolves and
            // later calls skip locking.
            if (!m_functionGroupsResolved)
            {
                lock (m_dataLock)
                {
                    if (!m_functionGroupsResolved)
                    {
                        foreach (var curSwapInfo in m_swapInfo)
                        {
                            curSwapInfo.FunctionGroupPairs = new List<SwapFunctionGroupPair>(curSwapInfo.FunctionGroupIdPairs.Count);
                            foreach (var curSwapInfoPair in curSwapInfo.FunctionGroupIdPairs)
                            {
                                var curParentGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(curSwapInfoPair.ParentGroupId);
                                var curContainedGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(curSwapInfoPair.NewContainedGroupId);

                                // A pair is kept only when both groups are found; otherwise it is
                                // traced and discarded, and that swap point's other pairs still
                                // swap.
                                if (curParentGroup == null)
                                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Swap point {0} failed to find parent function group {1}.", curSwapInfo.SwapPoint, curSwapInfoPair.ParentGroupId);
                                else if (curContainedGroup == null)
                                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Swap point {0} failed to find new contained function group {1}.",
                                        curSwapInfo.SwapPoint, curSwapInfoPair.NewContainedGroupId);
                                else
                                    curSwapInfo.FunctionGroupPairs.Add(new SwapFunctionGroupPair(curParentGroup, curContainedGroup));
                            }
                            // The id list is dropped after resolution; after this point only
                            // FunctionGroupPairs is valid.
                            curSwapInfo.FunctionGroupIdPairs = null; // Don't need this anymore.
                        }
                    }
                    m_functionGroupsResolved = true;
                }
            }
        }

        /// <summary>
        /// Forces resolution, so calling it also freezes the swapper against further AddGroups
        /// calls.
        /// </summary>
        public void ShowSwapInfo()
        {
            EnsureFunctionGroupsResolved();
            foreach (var curSwapInfo in m_swapInfo)
            {
                var curSize = curSwapInfo.FunctionGroupPairs.Count;

                System.Console.WriteLine($@"SwapPoint ""{curSwapInfo.SwapPoint}"", {curSize} Groups including:");
                if (curSize == 0)
                    System.Console.WriteLine("None");
                else
                {
                    var curIndex = 0;

                    // Prints the pair count and then only the first resolved pair as a sample.
                    System.Console.WriteLine($" swap <{curSwapInfo.FunctionGroupPairs[curIndex].NewContainedGroup}> into <{curSwapInfo.FunctionGroupPairs[curIndex].ParentGroup}>");
                }
            }
        }
    }
}
