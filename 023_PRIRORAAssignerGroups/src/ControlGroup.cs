/*
 * Models a named group of controls that can also nest other control groups, and links it to at
 * most one FunctionGroup at a time. Controls and nested groups are added fluently; nested groups
 * given as ids are looked up through GroupManager the first time the nesting is walked, after
 * which the id list is dropped and no more nested groups can be added. AssignFunctionGroup and
 * AssignNoFunctionToControls switch the group between a function group and the "No Function"
 * state; the latter queues assignments on GroupContentAssigner for each non-dummy control and
 * recurses into nested groups. State changes are made under GroupManager.GroupContentLock, one
 * lock shared by every group.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
    public class ControlGroup
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ControlGroup));
        /// <summary>
        /// Sent to each control when the group applies no function.
        /// </summary>
        private static readonly FunctionId s_noFunctionId = new FunctionId("No Function", AssignerRegularity.NotSet, 0, 0);
        /// <summary>
        /// Matched by reference, so a control id built with the same name and values is not treated
        /// as the dummy.
        /// </summary>
        private static readonly ControlId s_dummyControlId = new ControlId("ControlGroup.DummyControlId", AssignerRegularity.NotSet, 0, 0);

        public ControlGroupId Id => m_controlGroupId;

        public int NumControls => m_containedControlIds.Count;

        public int NumControlGroups
        {
            get
            {
                lock (GroupManager.GroupContentLock)
                {
                    // Before resolution the count comes from the pending list, after it from the
                    // resolved array, which keeps one slot per entry even where a lookup failed.
                    return m_containedControlGroups == null ? m_containedControlGroupIds.Count : m_containedControlGroups.Length;
                }
            }
        }

        public bool DisconnectedFromControls => m_disconnectedFromControls;

        private readonly List<ControlId> m_containedControlIds = new List<ControlId>();
        private readonly ControlGroupId m_controlGroupId;
        /// <summary>
        /// Pending nested groups as added; set to null once resolved, which also closes the group
        /// to further nested additions.
        /// </summary>
        private List<ControlGroupIdOrGroup> m_containedControlGroupIds = new List<ControlGroupIdOrGroup>();
        /// <summary>
        /// Null until first resolution; an entry is null where GroupManager could not find the id.
        /// </summary>
        private ControlGroup[] m_containedControlGroups;
        private FunctionGroup m_functionGroup;
        /// <summary>
        /// True once "No Function" has been pushed to the controls; stops
        /// AssignNoFunctionToControls from repeating the assignments.
        /// </summary>
        private bool m_applyNoFunction;
        private bool m_disconnectedFromControls;

        public ControlGroup(ControlGroupId controlGroupId)
        {
            m_controlGroupId = controlGroupId;
            m_applyNoFunction = false;

            // Registration happens in this constructor, before a derived class's constructor body
            // has set its own fields.
            GroupManager.Instance.AddControlGroup(this);
        }

        public ControlGroup(string name, AssignerRegularity regularity = AssignerRegularity.PerConsole, int regular = 0, int index = 0)
            : this(new ControlGroupId(name, regularity, regular, index))
        { }

        public ControlGroup AddControl(string controlName, AssignerRegularity? regularity = null, int? regular = null, int? index = null)
        {
            // Parts not given default to this group's own regularity, regular and index, so
            // AddControl("Fader") on a group with index 2 gives a control id with index 2; the id
            // is built through the virtual GetDefaultControlIdToAdd.
            AddControl(GetDefaultControlIdToAdd(controlName, regularity ?? Id.Regularity, regular ?? Id.Regular, index ?? Id.Index));
            return this;
        }

        public ControlGroup AddControl(ControlId controlId)
        {
            lock (GroupManager.GroupContentLock)
            {
                // Once a function group is assigned the control list is frozen; the add is logged
                // and ignored rather than thrown.
                if (m_functionGroup != null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot add {0} to group {1} as group already assigned", controlId, Id);
                    return this;
                }
                m_containedControlIds.Add(controlId);
            }
            return this;
        }

        [Conditional("DEBUG")]
        private void ObjectInvariant()
        {
        }

        /// <summary>
        /// The dummy control stays in the list but is skipped when No Function is applied.
        /// </summary>
        public ControlGroup AddDummyControl()
        {
            AddControl(s_dummyControlId);
            return this;
        }

        protected virtual ControlId GetDefaultControlIdToAdd(string controlName, AssignerRegularity regularity, int regular, int index)
        {
            return new ControlId(controlName, regularity, regular, index);
        }

        public ControlGroup AddControlGroup(string controlGroupName, AssignerRegularity? regularity = null, int? regular = null, int? index = null)
        {
            // Missing parts default to this group's own id values, as for AddControl.
            AddControlGroup(new ControlGroupId(controlGroupName, regularity ?? Id.Regularity, regular ?? Id.Regular, index ?? Id.Index));
            return this;
        }

        public ControlGroup AddControlGroup(ControlGroupId controlGroupId)
        {
            AddContainedControlGroup(controlGroupId, null);
            return this;
        }

        public ControlGroup AddControlGroup(ControlGroup controlGroup)
        {
            AddContainedControlGroup(null, controlGroup);
            return this;
        }

        private void AddContainedControlGroup(ControlGroupId controlGroupId, ControlGroup controlGroup)
        {
            lock (GroupManager.GroupContentLock)
            {
                // Null means the nested ids were already resolved, so the addition is rejected
                // with an error trace.
                if (m_containedControlGroupIds == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot add group {0} to group {1} as it has already been processed.", controlGroupId ?? controlGroup.Id, Id);
                    return;
                }
                // Only one of the two fields is set, depending on which overload was called.
                m_containedControlGroupIds.Add(new ControlGroupIdOrGroup { ControlGroupId = controlGroupId, ControlGroup = controlGroup });
            }
        }

        public FunctionGroup GetAssignedFunctionGroup()
        {
            return m_functionGroup;
        }

        internal void AssignFunctionGroup(FunctionGroup functionGroup)
        {
            lock (GroupManager.GroupContentLock)
            {
                // Reassigning the same group does nothing; otherwise the no-function flag is
                // cleared and the group leaves its old function group's list before joining the
                // new one, so it sits in at most one such list.
                if (m_functionGroup != functionGroup)
                {
                    m_applyNoFunction = false;
                    DeassignFunctionGroup();
                    m_functionGroup = functionGroup;
                    m_functionGroup.AddControlGroupToControlGroupList(this);
                }
            }
        }

        private void DeassignFunctionGroup()
        {
            lock (GroupManager.GroupContentLock)
            {
                if (m_functionGroup != null)
                {
                    m_functionGroup.RemoveControlGroupFromControlGroupList(this);
                    m_functionGroup = null;
                }
            }
        }

        internal void AssignNoFunctionToControls()
        {
            lock (GroupManager.GroupContentLock)
            {
                // Repeated calls do nothing until a function group is assigned again, which also
                // stops the recursion at groups already in this state.
                if (!m_applyNoFunction)
                {
                    DeassignFunctionGroup();
                    foreach (ControlId controlId in m_containedControlIds)
                    {
                        if (IsDummyControlId(controlId)) continue;
                        GroupManager.Instance.GroupContentAssigner.MakeGroupingAssignment(controlId, s_noFunctionId);
                    }
                    // Resolving here closes the group to further nested additions.
                    EnsureContainedGroupsResolved();
                    foreach (ControlGroup controlGroup in m_containedControlGroups)
                    {
                        // Null entries are nested ids that could not be found.
                        controlGroup?.AssignNoFunctionToControls();
                    }
                    m_applyNoFunction = true;
                }
            }
        }

        /// <summary>
        /// Applies the setting down the whole nesting; on reconnect, the group's functions are sent
        /// to its controls again. With assignNoFunctionOnDisconnect a disconnect also leaves the
        /// controls on no function rather than on the functions they last had.
        /// </summary>
        public void SetDisconnectFromControls(bool disconnect, bool assignNoFunctionOnDisconnect = false)
        {
            lock (GroupManager.GroupContentLock)
            {
                bool wasDisconnected = m_disconnectedFromControls;
                m_disconnectedFromControls = disconnect;
                if (disconnect && assignNoFunctionOnDisconnect)
                {
                    AssignNoFunctionToControls();
                }
                // Only a change from disconnected to connected re-sends the functions; setting
                // false on a connected group sends nothing.
                if (wasDisconnected && !disconnect && m_functionGroup != null)
                {
                    m_functionGroup.ApplyContainedFunctionsToControlGroup(this);
                }
                // Unlike AssignNoFunctionToControls this always recurses, so the setting reaches
                // every nested group even when this group's value did not change.
                EnsureContainedGroupsResolved();
                foreach (ControlGroup controlGroup in m_containedControlGroups)
                {
                    controlGroup?.SetDisconnectFromControls(disconnect, assignNoFunctionOnDisconnect);
                }
            }
        }

        internal static bool IsDummyControlId(ControlId controlId)
        {
            return ReferenceEquals(controlId, s_dummyControlId);
        }

        /// <summary>
        /// Walks the pending list in order, keeping directly added groups and looking ids up
        /// through GroupManager; entries [group G, id X] with X unknown give [G, null] plus an
        /// error trace.
        /// </summary>
        private void ResolveContainedControlGroups()
        {
            lock (GroupManager.GroupContentLock)
            {
                if (m_containedControlGroupIds != null)
                {
                    int count = m_containedControlGroupIds.Count;
                    m_containedControlGroups = new ControlGroup[count];
                    for (int i = 0; i < count; i++)
                    {
                        ControlGroupIdOrGroup controlGroupIdOrGroup = m_containedControlGroupIds[i];
                        ControlGroup controlGroup = controlGroupIdOrGroup.ControlGroup;
                        if (controlGroup == null)
                        {
                            controlGroup = GroupManager.Instance.FindControlGroup(controlGroupIdOrGroup.ControlGroupId);
                            if (controlGroup == null)
                            {
                                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to find ControlGroup {0}", controlGroupIdOrGroup.ControlGroupId);
                            }
                        }
                        m_containedControlGroups[i] = controlGroup;
                    }
                    // Dropping the list makes resolution happen only once.
                    m_containedControlGroupIds = null;
                }
            }
        }

        /// <summary>
        /// ResolveContainedControlGroups takes the content lock itself; Monitor locks are
        /// re-entrant, so this also works from callers already holding it.
        /// </summary>
        private void EnsureContainedGroupsResolved()
        {
            if (m_containedControlGroups == null)
                ResolveContainedControlGroups();
        }

        /// <summary>
        /// A function group is reported ahead of the no-function flag.
        /// </summary>
        internal void ShowAssignments()
        {
            lock (GroupManager.GroupContentLock)
            {
                if (m_functionGroup != null)
                {
                    Console.WriteLine("Currently assigned to FunctionGroup:");
                    Console.WriteLine(" {0}", m_functionGroup.Id);
                    return;
                }
                if (m_applyNoFunction)
                {
                    Console.WriteLine("Currently applying \"No Function\" to all Controls");
                    return;
                }
                Console.WriteLine("Not currently assigned to any FunctionGroup.");
            }
        }

        internal void ShowContents()
        {
            lock (GroupManager.GroupContentLock)
            {
                Console.WriteLine("Contains Controls:");
                if (!m_containedControlIds.Any())
                {
                    Console.WriteLine(" None");
                }
                else
                {
                    foreach (ControlId containedControlId in m_containedControlIds)
                    {
                        Console.WriteLine(" {0}", containedControlId);
                    }
                }
                Console.WriteLine();
                Console.WriteLine("Contains Control Groups:");
                EnsureContainedGroupsResolved();
                if (!m_containedControlGroups.Any())
                {
                    Console.WriteLine(" None");
                }
                else
                {
                    foreach (ControlGroup containedControlGroup in m_containedControlGroups)
                    {
                        // A nested id that could not be found prints as MISSING.
                        Console.WriteLine(@" {0}", containedControlGroup?.Id != null ? containedControlGroup.Id.ToString() : "MISSING");
                    }
                }
            }
        }

        /// <summary>
        /// Does not resolve ids, so calling it leaves the group open to further nested additions.
        /// </summary>
        public IEnumerable<ControlGroupId> GetContainedControlGroupIds()
        {
            if (NumControlGroups == 0)
            {
                return Enumerable.Empty<ControlGroupId>();
            }
            // containedControlGroups will be null if we haven't tried to resolve ControlGroupIds yet.
            if (m_containedControlGroups != null)
            {
                // A nested id that was not found was resolved to null and gives a null id.
                return m_containedControlGroups.Select(fg => fg?.Id);
            }
            // containedControlGroupIds will be null after we have resolved the names to groups
            else
            {
                // Directly added groups report their own Id; id entries report the id as it was
                // given.
                return m_containedControlGroupIds.Select(fgiag => fgiag.ControlGroup == null ? fgiag.ControlGroupId : fgiag.ControlGroup.Id);
            }
        }

        internal IReadOnlyList<ControlId> GetContainedControlIds()
        {
            // Returns the group's own list object, so later additions show through it.
            return m_containedControlIds;
        }

        public IEnumerable<ControlId> GetControlIds()
        {
            return GetContainedControlIds();
        }

        /// <summary>
        /// Forces resolution, so no nested groups can be added after this call; entries may be
        /// null.
        /// </summary>
        internal IReadOnlyList<ControlGroup> GetContainedControlGroups()
        {
            EnsureContainedGroupsResolved();
            return m_containedControlGroups;
        }

        public override string ToString()
        {
            // Gives the type name followed by " ID: " and the group id.
            StringBuilder sb = new StringBuilder(base.ToString(), 128);
            sb.Append(" ID: ").Append(Id);
            return sb.ToString();
        }

        /// <summary>
        /// Holds either an id to look up later or a group added directly.
        /// </summary>
        private class ControlGroupIdOrGroup
        {
            public ControlGroupId ControlGroupId;
            public ControlGroup ControlGroup;
        }
    }
}
