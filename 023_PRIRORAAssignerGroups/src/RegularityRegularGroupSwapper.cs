/*
 * Follows one assigned function whose value carries a regularity and a regular number, and swaps
 * groups to match it. The constructor registers an internal display-if-valid control with the
 * global Assigner. Each change event first finds or builds, under a lock, a FunctionGroupSwapper
 * for that regularity and regular pair. That swapper maps every parent group at its swap point to
 * the contained group for the pair and is cached. The optional callback then runs for a newly
 * built pair, and Swap is called.
 */
using PRIRORA.AssignerLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerGroups
{
	public class RegularityRegularGroupSwapper
	{
		private readonly Action<RegularAndRegularity> m_preNewAssignmentCallback;
		/// <summary>
		/// Entries are never removed, so a repeated pair reuses the swapper built the first time.
		/// </summary>
		private readonly Dictionary<RegularAndRegularity, FunctionGroupSwapper> m_regularityRegularGroupSwappers = new Dictionary<RegularAndRegularity, FunctionGroupSwapper>();
		private readonly IReadOnlyList<FunctionGroupId> m_parentGroupIds;
		private readonly IReadOnlyList<string> m_swapPoints;
		private readonly IReadOnlyList<string> m_containedGroupNames;
		/// <summary>
		/// May be null, in which case index 0 is used for every contained group.
		/// </summary>
		private readonly IReadOnlyList<int> m_containedGroupIndices;
		/// <summary>
		/// Covers only the cache lookup and insertion; the callback and Swap run outside it.
		/// </summary>
		private readonly object m_dataLock = new object();
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(RegularityRegularGroupSwapper), SourceLevels.Warning);
		private static int s_instanceCount = 0;

		public RegularityRegularGroupSwapper(
			NetworkFunctionId regularityRegularFunctionId, FunctionGroupId parentGroupId,
			string swapPoint, string containedGroupName, int containedGroupIndex = 0, Action<RegularAndRegularity> preNewAssignmentCallback = null)
			: this(regularityRegularFunctionId, new[] { parentGroupId }, new[] { swapPoint }, new[] { containedGroupName }, new[] { containedGroupIndex }, preNewAssignmentCallback)
		{}

		public RegularityRegularGroupSwapper(
			FunctionId regularityRegularFunctionId, IReadOnlyList<FunctionGroupId> parentGroupIds,
			IReadOnlyList<string> swapPoints, IReadOnlyList<string> containedGroupNames, IReadOnlyList<int> containedGroupIndices = null, Action<RegularAndRegularity> preNewAssignmentCallback = null)
		{
			// Lists are parallel by slot; swap points, contained names and any indices need at
			// least as many items as parentGroupIds.
			m_parentGroupIds = parentGroupIds;
			m_swapPoints = swapPoints;
			m_containedGroupNames = containedGroupNames;
			m_containedGroupIndices = containedGroupIndices;
			m_preNewAssignmentCallback = preNewAssignmentCallback;

			// Interlocked gives each instance a distinct number even under concurrent
			// construction: the first gets 1, the second 2.
			var regularRegularityControlRegular = System.Threading.Interlocked.Increment(ref s_instanceCount);

			// A valid event is required to cause a swap - we don't return to the "unassigned" functions set
			var regularRegularityControl = new DisplayIfValidEventAssignerControl($"RegularityRegularSwapper.{regularityRegularFunctionId.Name}", AssignerRegularity.NotSet, 0, regularRegularityControlRegular);
			// The handler is attached before assignment so it is in place for any event the
			// assignment raises.
			regularRegularityControl.DisplayIfValidChanged += HandleRegularityRegularChanged;
			Assigner.TheAssigner.AssignById(regularRegularityControl, regularityRegularFunctionId);
		}

		private void HandleRegularityRegularChanged(object sender, ValueEventArgs e)
		{
			// A null or unsupported value is treated as the NotSet regularity, which maps every
			// parent to the blank group rather than skipping the swap.
			var regularity = AssignerRegularity.NotSet;
			var regular = 0;
			if (e != null)
			{
				if (e is RegularityRegularValueEventArgs eRegRegValue)
				{
					regularity = eRegRegValue.Regularity;
					regular = eRegRegValue.Regular;
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Error, "HandleRegularityRegularChanged called with value of unsupported type {0}", e.GetType());
				}
			}

			var regularityRegularAndRegular = new RegularAndRegularity(regularity, regular);
			var isNewAssignment = false;
			FunctionGroupSwapper regularityRegularGroupSwapper;
			lock (m_dataLock)
			{
				// A second thread with the same pair waits here and then finds the cached swapper,
				// so each pair is built once.
				if (!m_regularityRegularGroupSwappers.TryGetValue(regularityRegularAndRegular, out regularityRegularGroupSwapper))
				{
					s_trace.TraceEvent(TraceEventType.Verbose, "Creating a FunctionGroupSwapper for {0} {1}", regularity, regular);

					regularityRegularGroupSwapper = new FunctionGroupSwapper();
					for (var configNum = 0; configNum < m_parentGroupIds.Count; configNum++)
					{
						var curParentGroupId = m_parentGroupIds[configNum];
						var curSwapPoint = m_swapPoints[configNum];
						FunctionGroupId curContainedGroupId;
						if (regularity == AssignerRegularity.NotSet)
						{
							// NotSet maps every parent to the blank group, ignoring the configured
							// contained names.
							curContainedGroupId = FunctionGroup.BlankFunctionGroupId;
						}
						else
						{
							// For regularity R, regular 3, name "X" and no indices, this gives
							// FunctionGroupId("X", R, 3, 0).
							curContainedGroupId = new FunctionGroupId(m_containedGroupNames[configNum], regularity, regular, m_containedGroupIndices?[configNum] ?? 0);
							// Only set when the swapper is first built, so the callback runs once
							// per new pair and never for the NotSet pair.
							isNewAssignment = true;    // We need to invoke the preNewAssignmentCallback once for all assignments initially added from this
						}
						regularityRegularGroupSwapper.AddGroup(curSwapPoint, curParentGroupId, curContainedGroupId);
					}

					m_regularityRegularGroupSwappers.Add(regularityRegularAndRegular, regularityRegularGroupSwapper);
				}
			}

			// With an empty parent list the flag stays false and the callback is skipped even for
			// a new pair.
			if (isNewAssignment && m_preNewAssignmentCallback != null)
			{
				m_preNewAssignmentCallback(regularityRegularAndRegular);
			}

			s_trace.TraceEvent(TraceEventType.Information, "About to trigger swap with {0} {1}", regularity, regular);
			// Runs on every event, including repeats of a cached pair.
			regularityRegularGroupSwapper.Swap();
		}
	}
}
