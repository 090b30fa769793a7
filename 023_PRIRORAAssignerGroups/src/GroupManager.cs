/*
 * Keeps two registries of local groups, one for FunctionGroups and one for ControlGroups, each
 * keyed by the 64-bit hash of the group's ID and guarded by its own lock object. Groups are
 * registered through the Add methods. The Find methods map an ID back to the registered instance.
 * The Assign and AssignNoFunctions overloads resolve IDs the same way and then call into
 * ControlGroup, logging and returning when a lookup fails. The constructor also registers a GROUP
 * command level under the ASSigner level, and its handlers parse IDs from arguments and show, list
 * or assign groups by reading the same dictionaries under the same locks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AssignerGroups;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Class to manage a set of all Groups (i.e. FunctionGroups and ControlGroups).
    /// This class enables finding of "local" versions of a FunctionGroup or ControlGroup,
    /// given a description (ID) of a FunctionGroup or ControlGroup.
    /// </summary>
    public class GroupManager : Singleton<GroupManager>
    {
        /// <summary>
        /// Shared by all instances; Assign checks its switch for Verbose before tracing, and the
        /// lookup failures are traced at Error.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GroupManager");

        /// <summary>
        /// Public static lock, separate from the two registry locks below, so taking it does not
        /// block AddFunctionGroup, AddControlGroup or the Find methods.
        /// </summary>
        public static readonly object GroupContentLock = new object();
        /// <summary>
        /// These strings are both the argument names given to the command definitions and the keys
        /// the handlers pass to the argument getters, so a rename must change both sides at once.
        /// </summary>
        const string NameArgumentName = "name";
        const string RegularityArgumentName = "regularity";
        const string RegularArgumentName = "regular";
        const string IndexArgumentName = "index";
        /// <summary>
        /// Assigned once in AddTerminalCommands during construction, then attached under the
        /// ASSigner level.
        /// </summary>
        public CmdLevel GroupCmdLevel { get; private set; }
        /// <summary>
        /// Created in the constructor before the terminal commands are registered, and never
        /// replaced afterwards.
        /// </summary>
        internal GroupContentAssigner GroupContentAssigner { get; }
        /// <summary>
        /// Keyed by Id.HashU64 rather than by the ID itself, so two different IDs with the same
        /// hash occupy one slot and only the first one added is kept.
        /// </summary>
        private readonly Dictionary<UInt64, ControlGroup> m_allControlGroups = new Dictionary<UInt64, ControlGroup>();
        private readonly Dictionary<UInt64, FunctionGroup> m_allFunctionGroups = new Dictionary<UInt64, FunctionGroup>();
        /// <summary>
        /// Function and control registries have separate locks, so work on one kind does not wait
        /// for the other; the methods here take one lock at a time and never nest them.
        /// </summary>
        private readonly object m_controlGroupListLock = new object();
        private readonly object m_functionGroupListLock = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        public GroupManager()
        {
            GroupContentAssigner = new GroupContentAssigner();
            // Registers the terminal commands whose handlers are bound to this instance, so they
            // can run as soon as the command interpreter dispatches them.
            AddTerminalCommands();
        }

        #region Accessors and Mutators
        /// <summary>
        /// Create and return a copy of the dictionary of all local FunctionGroups
        /// </summary>
        /// <returns>A dictionary, indexed by a FunctionGroupId hash</returns>
        public Dictionary<UInt64, FunctionGroup> GetFunctionGroupDictionary()
        {
            // The copy is made while holding m_functionGroupListLock, so a concurrent
            // AddFunctionGroup cannot change the dictionary while it is being copied.
            lock (m_functionGroupListLock)
            {
                // The copy holds references to the same group objects, so callers can iterate it
                // without the lock, but changes to a group are still shared with the registry.
                return new Dictionary<UInt64, FunctionGroup>(m_allFunctionGroups);
            }
        }

        /// <summary>
        /// Create and return a copy of the dictionary of all local ControlGroups
        /// </summary>
        /// <returns>A dictionary, indexed by a ControlGroupId hash</returns>
        public Dictionary<UInt64, ControlGroup> GetControlGroupDictionary()
        {
            // The copy is made while holding m_controlGroupListLock, so a concurrent
            // AddControlGroup cannot change the dictionary while it is being copied.
            lock (m_controlGroupListLock)
            {
                return new Dictionary<UInt64, ControlGroup>(m_allControlGroups);
            }
        }

        /// <summary>
        /// Add a FunctionGroup to be managed
        /// </summary>
        /// <param name="functionGroup">A FunctionGroup</param>
        public void AddFunctionGroup(FunctionGroup functionGroup)
        {
            // The add runs under the lock so it cannot interleave with copies, lookups or listings
            // of the same dictionary.
            lock (m_functionGroupListLock)
            {
                try
                {
                    // Dictionary.Add throws ArgumentException on an existing key; catching it
                    // keeps the first registered group and the caller gets no exception, only the
                    // trace message.
                    m_allFunctionGroups.Add(functionGroup.Id.HashU64, functionGroup);
                }
                catch (ArgumentException)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "Failed to store FunctionGroup {0} as it's already stored.  Duplicate group or hash collision.",
                        functionGroup.Id);
                }
            }
        }

        /// <summary>
        /// Add a ControlGroup to be managed
        /// </summary>
        /// <param name="controlGroup">A ControlGroup</param>
        public void AddControlGroup(ControlGroup controlGroup)
        {
            lock (m_controlGroupListLock)
            {
                try
                {
                    // As for FunctionGroups, a duplicate hash leaves the earlier ControlGroup in
                    // place and is only logged.
                    m_allControlGroups.Add(controlGroup.Id.HashU64, controlGroup);
                }
                catch (ArgumentException)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "Failed to store ControlGroup {0} as it's already stored.  Duplicate group or hash collision.",
                        controlGroup.Id);
                }
            }
        }

        /// <summary>
        /// Find a local version of a FunctionGroup, given its ID
        /// </summary>
        /// <param name="functionGroupId">A FunctionGroup ID</param>
        /// <returns>The local FunctionGroup</returns>
        public FunctionGroup FindFunctionGroup(FunctionGroupId functionGroupId)
        {
            FunctionGroup functionGroup;
            lock (m_functionGroupListLock)
            {
                // TryGetValue leaves the out variable null when the hash is absent, so an unknown
                // ID makes this method return null rather than throw.
                m_allFunctionGroups.TryGetValue(functionGroupId.HashU64, out functionGroup);
            }
            // The lock guards only the dictionary; the returned group is used after the lock is
            // released.
            return functionGroup;
        }

        /// <summary>
        /// Find a local version of a ControlGroup, given its ID
        /// </summary>
        /// <param name="controlGroupId">A ControlGroup ID</param>
        /// <returns>The local ControlGroup</returns>
        public ControlGroup FindControlGroup(ControlGroupId controlGroupId)
        {
            ControlGroup controlGroup;
            lock (m_controlGroupListLock)
            {
                m_allControlGroups.TryGetValue(controlGroupId.HashU64, out controlGroup);
            }
            return controlGroup;
        }

        /// <summary>Assign a FunctionGroup to a ControlGroup</summary>
        /// <param name="controlGroup">The control group</param>
        /// <param name="functionGroup">The function group</param>
        public void Assign(ControlGroup controlGroup, FunctionGroup functionGroup)
        {
            // The guard skips the trace call entirely when verbose tracing is off.
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Assigning {0} to {1}", functionGroup,
                    controlGroup);
            // Every Assign overload ends here once both groups have been resolved to objects.
            controlGroup.AssignFunctionGroup(functionGroup);
        }

        /// <summary>Assign a FunctionGroup to a local version of a ControlGroup</summary>
        /// <param name="controlGroupId">The control group ID</param>
        /// <param name="functionGroup">The function group</param>
        public void Assign(ControlGroupId controlGroupId, FunctionGroup functionGroup)
        {
            // A missing ControlGroup is logged and the method returns silently, so the caller
            // cannot tell that nothing was assigned.
            var controlGroup = FindControlGroup(controlGroupId);
            if (controlGroup == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to find Control Group: {0}", controlGroupId);
                return;
            }
            Assign(controlGroup, functionGroup);
        }

        /// <summary>Assign a local version of a FunctionGroup to a ControlGroup</summary>
        /// <param name="controlGroup">The control group</param>
        /// <param name="functionGroupId">The function group ID</param>
        public void Assign(ControlGroup controlGroup, FunctionGroupId functionGroupId)
        {
            // Same pattern for the FunctionGroup side: trace and return on a failed lookup.
            var functionGroup = FindFunctionGroup(functionGroupId);
            if (functionGroup == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to find Function Group: {0}", functionGroupId);
                return;
            }
            Assign(controlGroup, functionGroup);
        }

        /// <summary>Assign a local version of a FunctionGroup to a local version of a ControlGroup</summary>
        /// <param name="controlGroupId">The control group ID</param>
        /// <param name="functionGroupId">The function group ID</param>
        public void Assign(ControlGroupId controlGroupId, FunctionGroupId functionGroupId)
        {
            // The ControlGroup is resolved first; if both IDs are unknown, only the ControlGroup
            // failure is logged.
            var controlGroup = FindControlGroup(controlGroupId);
            if (controlGroup == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to find Control Group: {0}", controlGroupId);
                return;
            }
            var functionGroup = FindFunctionGroup(functionGroupId);
            if (functionGroup == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to find Function Group: {0}", functionGroupId);
                return;
            }
            Assign(controlGroup, functionGroup);
        }

        /// <summary>Set all of a ControlGroup's FunctionGroup assignments to zero (would make all Controls disconnected)</summary>
        /// <param name="controlGroup">The control group</param>
        public void AssignNoFunctions(ControlGroup controlGroup)
        {
            // No null check here, unlike the ID overload, which rejects unknown IDs before calling
            // this.
            controlGroup.AssignNoFunctionToControls();
        }

        /// <summary>Set all of a local version of a ControlGroup's FunctionGroup assignments to null</summary>
        /// <param name="controlGroupId">The control group ID</param>
        public void AssignNoFunctions(ControlGroupId controlGroupId)
        {
            // Resolves the ID and logs a failure with the method name, then delegates to the
            // object overload.
            var controlGroup = FindControlGroup(controlGroupId);
            if (controlGroup == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "AssignNoFunctions failed to find Control Group: {0}",
                    controlGroupId);
                return;
            }
            AssignNoFunctions(controlGroup);
        }
        #endregion

        private void AddTerminalCommands()
        {
            // The GROUP level is built first and attached to this parent level only at the end of
            // the method, after all of its commands have been added.
            var assignerCmdLevel = Interp.Instance.FindOrAddLevel("ASSigner");
            GroupCmdLevel = new CmdLevel("GROUP", "Assigner groups diagnostics");
            // The four positional arguments build a FunctionGroupId. The switch long names
            // ("assignments", "contents", "swap", "info") are the strings ShowFunctionGroup tests
            // with ArgumentIsPresent.
            GroupCmdLevel.AddCmd(new Cmd("FUNC", "<name> <regularity> <regular> <index> [a] [c] [s] [i] Show info on a FunctionGroup",
                ShowFunctionGroup,
                new MandatoryArgument(NameArgumentName, "The name of the FunctionGroup"),
                new MandatoryArgument(RegularityArgumentName, "The regularity of the FunctionGroup"),
                new MandatoryArgument(RegularArgumentName, "The regularity of the FunctionGroup"),
                new MandatoryArgument(IndexArgumentName, "The regularity of the FunctionGroup"),
                new SwitchArgument('a', "assignments", "Show the FunctionGroup's assignments"),
                new SwitchArgument('c', "contents", "Show the FunctionGroup's contents"),
                new SwitchArgument('s', "swap", "Show the FunctionGroup's swap points"),
                new SwitchArgument('i', "info", "Show type-specific info for the FunctionGroup")));
            // Same ID arguments as FUNC; only the assignments and contents switches exist, and the
            // disconnected banner needs no switch.
            GroupCmdLevel.AddCmd(new Cmd("CON", "<name> <regularity> <regular> <index> [a] [c] Show info on a ControlGroup",
                ShowControlGroup,
                new MandatoryArgument(NameArgumentName, "The name of the ControlGroup"),
                new MandatoryArgument(RegularityArgumentName, "The regularity of the ControlGroup"),
                new MandatoryArgument(RegularArgumentName, "The regularity of the ControlGroup"),
                new MandatoryArgument(IndexArgumentName, "The regularity of the ControlGroup"),
                new SwitchArgument('a', "assignments", "Show the ControlGroup's assignments"),
                new SwitchArgument('c', "contents", "Show the ControlGroup's contents")));
            // All filters are optional switch values, so the command with no switches lists every
            // local ControlGroup.
            GroupCmdLevel.AddCmd(new Cmd("LCGroups", "List LOCAL control groups (case sensitive)",
                ListControlGroups,
                new SwitchValueArgument('n', NameArgumentName, "Control name enclosed in single quotes"),
                new SwitchValueArgument('a', RegularityArgumentName, "Control AssignerRegularity"),
                new SwitchValueArgument('r', RegularArgumentName, "Control regular"),
                new SwitchValueArgument('i', IndexArgumentName, "Control index")));
            GroupCmdLevel.AddCmd(new Cmd("LFGroups", "List LOCAL function groups (case sensitive)",
                ListFunctionGroups,
                new SwitchValueArgument('n', NameArgumentName, "Function name enclosed in single quotes"),
                new SwitchValueArgument('a', RegularityArgumentName, "Function AssignerRegularity"),
                new SwitchValueArgument('r', RegularArgumentName, "Function regular"),
                new SwitchValueArgument('i', IndexArgumentName, "Function index")));
            // The FunctionGroup ID comes first on the command line and the ControlGroup ID second;
            // AssignCmd reads these eight names and passes them to Assign in the opposite order.
            GroupCmdLevel.AddCmd(new Cmd("Assign", "Assign a FunctionGroup to a ControlGroup", AssignCmd,
                new MandatoryArgument("fname", "FunctionGroup name"),
                new MandatoryArgument("fregularity", "FunctionGroup regularity"),
                new MandatoryArgument("fregular", "FunctionGroup regular"),
                new MandatoryArgument("findex", "FunctionGroup index"),
                new MandatoryArgument("cname", "ControlGroup name"),
                new MandatoryArgument("cregularity", "ControlGroup regularity"),
                new MandatoryArgument("cregular", "ControlGroup regular"),
                new MandatoryArgument("cindex", "ControlGroup index")));
            assignerCmdLevel.AddCmd(GroupCmdLevel);
        }

        /// <summary>
        /// The return values of the argument getters are ignored; if parsing fails, the defaults
        /// the getters leave (NotSet for the regularity, 0 for the numbers) are used, and the
        /// lookup then usually fails and is logged.
        /// </summary>
        private void AssignCmd(UserArgumentValues args)
        {
            // Each getter fills one ID field; the four f-values build the FunctionGroupId and the
            // four c-values build the ControlGroupId.
            args.GetValueForArgument("fname", out string functionGroupName);
            args.GetEnumValueForArgument("fregularity", out AssignerRegularity functionGroupRegularity);
            args.GetInt32ValueForArgument("fregular", out int functionGroupRegular);
            args.GetInt32ValueForArgument("findex", out int functionGroupIndex);
            args.GetValueForArgument("cname", out string controlGroupName);
            args.GetEnumValueForArgument("cregularity", out AssignerRegularity controlGroupRegularity);
            args.GetInt32ValueForArgument("cregular", out int controlGroupRegular);
            args.GetInt32ValueForArgument("cindex", out int controlGroupIndex);
            // Goes through the ID-only Assign overload, so unknown groups are reported through the
            // trace source and not on the console.
            Assign(new ControlGroupId(controlGroupName, controlGroupRegularity, controlGroupRegular, controlGroupIndex),
                new FunctionGroupId(functionGroupName, functionGroupRegularity, functionGroupRegular,
                    functionGroupIndex));
        }

        private void ShowFunctionGroup(UserArgumentValues args)
        {
            // The && chain stops at the first argument that fails to parse, and then nothing is
            // printed at all, not even a failure message.
            AssignerRegularity regularity = default;
            if (args.GetValueForArgument(NameArgumentName, out string name) &&
                args.GetEnumValueForArgument(RegularityArgumentName, out regularity) &&
                args.GetInt32ValueForArgument(RegularArgumentName, out int regular) &&
                args.GetInt32ValueForArgument(IndexArgumentName, out int index))
            {
                var id = new FunctionGroupId(name, regularity, regular, index);
                // Switch presence is read before the lock is taken, so only the lookup and the
                // printing run under it.
                bool showAssignmentsFlag = args.ArgumentIsPresent("assignments");
                bool showContentsFlag = args.ArgumentIsPresent("contents");
                bool showSwapFlag = args.ArgumentIsPresent("swap");
                bool showInfoFlag = args.ArgumentIsPresent("info");
                // The lookup and all of the printing happen under the lock, so a concurrent
                // AddFunctionGroup waits until the output is finished.
                lock (m_functionGroupListLock)
                {
                    // Reads the dictionary directly instead of calling FindFunctionGroup, which
                    // would try to take the same lock again.
                    if (!m_allFunctionGroups.TryGetValue(id.HashU64, out FunctionGroup functionGroup))
                    {
                        Console.WriteLine("Failed to find Function Group {0}", id);
                        return;
                    }
                    Console.WriteLine("Function group {0} ({1} Functions, {2} Groups)", id,
                        functionGroup.NumFunctions, functionGroup.NumFunctionGroups);
                    // Sections always print in the order info, contents, assignments, swap points,
                    // whatever order the switches were typed in, each preceded by a blank line.
                    if (showInfoFlag)
                    {
                        Console.WriteLine();
                        functionGroup.ShowInfo();
                    }
                    if (showContentsFlag)
                    {
                        Console.WriteLine();
                        functionGroup.ShowContents();
                    }
                    if (showAssignmentsFlag)
                    {
                        Console.WriteLine();
                        functionGroup.ShowAssignments();
                    }
                    if (showSwapFlag)
                    {
                        Console.WriteLine();
                        functionGroup.ShowSwapPoints();
                    }
                }
            }
        }

        /// <summary>
        /// Parses and looks up a ControlGroup in the same way as ShowFunctionGroup, printing
        /// nothing if any of the four arguments fails to parse.
        /// </summary>
        private void ShowControlGroup(UserArgumentValues args)
        {
            AssignerRegularity regularity = default;
            if (args.GetValueForArgument(NameArgumentName, out string name) &&
                args.GetEnumValueForArgument(RegularityArgumentName, out regularity) &&
                args.GetInt32ValueForArgument(RegularArgumentName, out int regular) &&
                args.GetInt32ValueForArgument(IndexArgumentName, out int index))
            {
                var id = new ControlGroupId(name, regularity, regular, index);
                bool showAssignmentsFlag = args.ArgumentIsPresent("assignments");
                bool showContentsFlag = args.ArgumentIsPresent("contents");
                lock (m_controlGroupListLock)
                {
                    if (!m_allControlGroups.TryGetValue(id.HashU64, out ControlGroup controlGroup))
                    {
                        Console.WriteLine("Failed to find Control Group {0}", id);
                        return;
                    }
                    Console.WriteLine("Control group {0} ({1} Controls, {2} Groups)", id, controlGroup.NumControls,
                        controlGroup.NumControlGroups);
                    // The disconnected banner is printed whenever the group reports it,
                    // independent of the switches.
                    if (controlGroup.DisconnectedFromControls)
                    {
                        Console.WriteLine();
                        Console.WriteLine("*** DISCONNECTED FROM CONTROLS ***");
                    }
                    if (showContentsFlag)
                    {
                        Console.WriteLine();
                        controlGroup.ShowContents();
                    }
                    if (showAssignmentsFlag)
                    {
                        Console.WriteLine();
                        controlGroup.ShowAssignments();
                    }
                }
            }
        }

        private void ListControlGroups(UserArgumentValues args)
        {
            AssignerRegularity regularity = default;
            // Each filter maps a sequence of groups to a narrower sequence, and one is added per
            // switch that parses successfully.
            var filters = new List<Func<IEnumerable<ControlGroup>,IEnumerable<ControlGroup>>>();
            if (args.GetValueForArgument(NameArgumentName, out string controlName))
            {
                // string.Contains is an ordinal, case-sensitive substring test; for example, -n
                // 'Pump' matches "MainPump1" but not "pump2".
                filters.Add(controls => controls.Where(c => c.Id.Name.Contains(controlName)));
            }
            // The getter leaves the default if the switch is missing, but a filter is only
            // added when the getter reports success.
            if (args.GetEnumValueForArgument(RegularityArgumentName, out regularity))
            {
                // The lambda captures the local regularity, which is not changed after this point,
                // so the filter compares against the parsed value.
                filters.Add(controls => controls.Where(c => c.Id.Regularity == regularity));
            }
            if (args.GetInt32ValueForArgument(RegularArgumentName, out int regular))
            {
                filters.Add(controls => controls.Where(c => c.Id.Regular == regular));                
            }
            if (args.GetInt32ValueForArgument(IndexArgumentName, out int index))
            {
                filters.Add(controls => controls.Where(c => c.Id.Index == index));
            }
            lock (m_controlGroupListLock)
            {
                // Aggregate feeds each filter's output into the next, so with regularity and index
                // switches the result is Where(Where(all, regularity), index). It is null when
                // there are no filters, and then the full list is printed.
                ResultOutput.Filter<ControlGroup> combinedFilter = filters.Count > 0
                    ? cons => filters.Aggregate(cons,(current, filter) => filter(current))
                    : null;
                // The Where chains are deferred; ToArray runs them while the lock is still held,
                // so PrintInBlocks receives a fixed array.
                var controlGroups = m_allControlGroups.Values.AsEnumerable();
                ResultOutput.PrintInBlocks(combinedFilter == null ? controlGroups.ToArray() : combinedFilter(controlGroups).ToArray(),
                    PrintControlGroupDetails);
            }
        }

        /// <summary>
        /// Callback given to PrintInBlocks, called once per listed group; each entry starts with a
        /// blank line.
        /// </summary>
        private static void PrintControlGroupDetails(ControlGroup controlGroup)
        {
            Console.WriteLine();
            Console.WriteLine("Control group {0} ({1} Controls, {2} Groups)", controlGroup.Id, controlGroup.NumControls,
                controlGroup.NumControlGroups);
        }

        /// <summary>
        /// Same filter pipeline as ListControlGroups, applied to the FunctionGroup registry under
        /// its own lock.
        /// </summary>
        private void ListFunctionGroups(UserArgumentValues args)
        {
            AssignerRegularity regularity = default;
            var filters = new List<Func<IEnumerable<FunctionGroup>,IEnumerable<FunctionGroup>>>();
            // The name filter is again an ordinal, case-sensitive substring match on Id.Name.
            if (args.GetValueForArgument(NameArgumentName, out string controlName))
            {
                filters.Add(controls => controls.Where(c => c.Id.Name.Contains(controlName)));
            }
            if (args.GetEnumValueForArgument(RegularityArgumentName, out regularity))
            {
                filters.Add(controls => controls.Where(c => c.Id.Regularity == regularity));
            }
            if (args.GetInt32ValueForArgument(RegularArgumentName, out int regular))
            {
                filters.Add(controls => controls.Where(c => c.Id.Regular == regular));                
            }
            if (args.GetInt32ValueForArgument(IndexArgumentName, out int index))
            {
                filters.Add(controls => controls.Where(c => c.Id.Index == index));
            }
            lock (m_functionGroupListLock)
            {
                // With no filters, the combined filter is null and every registered FunctionGroup
                // is printed.
                ResultOutput.Filter<FunctionGroup> combinedFilter = filters.Count > 0
                    ? funcs => filters.Aggregate(funcs,(current, filter) => filter(current))
                    : null;
                // Enumeration and ToArray run under m_functionGroupListLock, so AddFunctionGroup
                // cannot change the dictionary during the listing.
                var functionGroups = m_allFunctionGroups.Values.AsEnumerable();
                ResultOutput.PrintInBlocks(combinedFilter == null ? functionGroups.ToArray() : combinedFilter(functionGroups).ToArray(),
                    PrintFunctionGroupDetails);
            }
        }

        /// <summary>
        /// Per-entry printer for LFGroups, showing the ID and the function and group counts.
        /// </summary>
        private static void PrintFunctionGroupDetails(FunctionGroup functionGroup)
        {
            Console.WriteLine();
            Console.WriteLine("Function group {0} ({1} Functions, {2} Groups)", functionGroup.Id,
                functionGroup.NumFunctions, functionGroup.NumFunctionGroups);
        }
    }
}
