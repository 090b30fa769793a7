/*
 * Keeps, for a named set of MIDI program-change controls, which FunctionId is assigned to each
 * slot index and forwards every assignment to the registered IReplaceFunction objects. Each
 * control owns six consecutive slots, one per ProgramChangeFunctionType, and GetFunctionIndex
 * turns a control index and a type into the slot number. The set registers itself by name in
 * ProgramChangeSetStore on construction. Assignments made before a replacer registers are replayed
 * to it, and later ones are pushed as they happen. Copies are taken under m_dataLock, and the
 * callbacks run after the lock is released.
 */
using System.Collections.Generic;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.UfGui
{
    public class ProgramChangeSet
    {
        #region Nested types
        /// <summary>
        /// The member order matches the slot order used by GetFunctionIndex, from Channel in the
        /// first slot to Colour in the sixth.
        /// </summary>
        public enum ProgramChangeFunctionType
        {
            Channel,
            Bank,
            SubBank,
            ProgramChangeValue,
            Name,
            Colour
        }

        #endregion Nested types

        #region Public methods

        public string Name { get; }

        public ProgramChangeSet(string programChangeSetName)
        {
            Name = programChangeSetName;

            // Name must be set before this call because the store keys sets by it; with a
            // duplicate name the store only logs the error, and the earlier set stays registered.
            Singleton<ProgramChangeSetStore>.Instance.RegisterProgramChangeSet(this);
        }

        public void RegisterFunctionReplacer(IReplaceFunction functionReplacer)
        {
            var functionIds = new Dictionary<int, FunctionId>();

            lock (m_dataLock)
            {
                m_registeredFunctionReplacers.Add(functionReplacer);
                // The map is copied under the lock and replayed outside it, so the callbacks never
                // run while m_dataLock is held, and any assignment after this point reaches the
                // replacer through the list instead.
                functionIds = new Dictionary<int, FunctionId>(m_functionIdForProgramChange);
            }

            foreach (var controlIndexFunctionIdPair in functionIds)
            {
                functionReplacer.ReplaceFunction(controlIndexFunctionIdPair.Key, controlIndexFunctionIdPair.Value, true);
            }
            
        }

        public void SetFunctionForControl(int index, FunctionId functionId)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, "Setting control {0} in set {1} to {2}", index, Name, functionId);
            var allFunctionReplacers = new List<IReplaceFunction>();
            lock (m_dataLock)
            {
                // This overwrites any earlier function at the same index, so replacers registered
                // later only receive the latest assignment.
                m_functionIdForProgramChange[index] = functionId;
                allFunctionReplacers = new List<IReplaceFunction>(m_registeredFunctionReplacers);
            }

            foreach (var functionReplacer in allFunctionReplacers)
            {
                functionReplacer.ReplaceFunction(index, functionId, true);
            }
        }
        
        //There will be six ProgramChangeSelectionState's per Midi Program Change, 
        //one for channel, one for bank, one for subbank, one for programm number, 
        //one for the name and one for the colour
        public static int GetFunctionIndex(int controlIndex, ProgramChangeFunctionType type)
        {
            // For controlIndex 2 the slots are Channel 7, Bank 8, SubBank 9, ProgramChangeValue
            // 10, Name 11 and Colour 12; control 1 takes 1 to 6, so 1-based indices give
            // non-overlapping runs of six.
            switch (type)
            {
                case ProgramChangeFunctionType.Channel:
                    return 6 * controlIndex - 5;
                case ProgramChangeFunctionType.Bank:
                    return 6 * controlIndex - 4;
                case ProgramChangeFunctionType.SubBank:
                    return 6 * controlIndex - 3;
                case ProgramChangeFunctionType.ProgramChangeValue:
                    return 6 * controlIndex - 2;
                case ProgramChangeFunctionType.Name:
                    return 6 * controlIndex - 1;
                case ProgramChangeFunctionType.Colour:
                    return 6 * controlIndex;
                default:
                    // This branch is reached only for a value outside the six named members, such
                    // as a cast integer; the returned 0 is also the Colour slot that controlIndex
                    // 0 would give.
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "ProgramChangeFunctionType not valid in get function index.");
                    return 0;
            }
            
        }
        
        #endregion
        #region Private data
        private readonly object m_dataLock = new object();
        private readonly Dictionary<int, FunctionId> m_functionIdForProgramChange = new Dictionary<int, FunctionId>();
        private readonly List<IReplaceFunction> m_registeredFunctionReplacers = new List<IReplaceFunction>();
        private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(nameof(ProgramChangeSet), System.Diagnostics.SourceLevels.Warning);

        #endregion
    }

    class ProgramChangeSetStore : Singleton<ProgramChangeSetStore>
    {
        #region Public methods

        public void RegisterProgramChangeSet(ProgramChangeSet programChangeSet)
        {
            var programChangeSetName = programChangeSet.Name;
            lock (m_lock)
            {
                // A duplicate name is logged as an error rather than thrown, and the first set
                // keeps the name; a null name makes the dictionary throw ArgumentNullException.
                if (s_allProgramChangeSets.ContainsKey(programChangeSetName))
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "Attempt to register duplicate ProgramChangeSet \"{0}\"", programChangeSetName);
                }
                else
                {
                    s_allProgramChangeSets[programChangeSetName] = programChangeSet;
                }
            }
        }

        public ProgramChangeSet GetProgramChangeSet(string programChangeSetName)
        {
            lock (m_lock)
            {
                if(s_allProgramChangeSets.TryGetValue(programChangeSetName, out var programChangeSet))
                {
                    return programChangeSet;
                }
                else
                {
                    // An unknown name gives null instead of an exception, so callers must check
                    // the result.
                    return null;
                }
            }
        }

        #endregion Public  methods

        #region Private data

        private readonly object m_lock = new object();

        private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(nameof(ProgramChangeSetStore), System.Diagnostics.SourceLevels.Warning);

        /// <summary>
        /// The map is static while m_lock is per instance, so the lock only orders calls made
        /// through the same store instance, such as
        /// Singleton&lt;ProgramChangeSetStore&gt;.Instance.
        /// </summary>
        private static readonly Dictionary<string, ProgramChangeSet> s_allProgramChangeSets = new Dictionary<string, ProgramChangeSet>();

        #endregion Private data
    }
}
