/*
 * Keeps, for a named set of MIDI CC controls, which FunctionId is assigned to each control index,
 * and pushes every assignment to the IReplaceFunction objects registered on the set. Each set
 * registers itself by name in the MidiCcSetStore singleton when it is constructed and can later be
 * looked up there. SetFunctionForControl updates the map and notifies the current replacers, while
 * RegisterFunctionReplacer replays the existing map to a newcomer, so a replacer receives all
 * assignments in either order of calls. Both methods copy what they need under the lock and make
 * the callbacks after releasing it.
 */
using System.Collections.Generic;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.UfGui
{
    public class MidiCcSet
    {
        #region Public methods

        public string Name { get; }

        public MidiCcSet(string midiCcSetName)
        {
            // Name is set before registration because the store keys sets by Name; the instance
            // fields are already initialised here, since field initialisers run before the
            // constructor body.
            Name = midiCcSetName;

            // A second set with the same name is logged by the store and not stored, so
            // GetMidiCcSet keeps returning the first one.
            Singleton<MidiCcSetStore>.Instance.RegisterMidiCcSet(this);
        }

        public void RegisterFunctionReplacer(IReplaceFunction functionReplacer)
        {
            var functionIds = new Dictionary<int, FunctionId>();

            lock (m_dataLock)
            {
                m_registeredFunctionReplacers.Add(functionReplacer);
                // The map is copied inside the lock so the replay below runs without holding
                // m_dataLock; any SetFunctionForControl after this point reaches the new replacer
                // through the list instead.
                functionIds = new Dictionary<int, FunctionId>(m_functionIdForMidiCc);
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
                // The indexer overwrites any earlier function for the same index, so replacers
                // registered later only receive the latest assignment.
                m_functionIdForMidiCc[index] = functionId;
                allFunctionReplacers = new List<IReplaceFunction>(m_registeredFunctionReplacers);
            }

            foreach (var functionReplacer in allFunctionReplacers)
            {
                functionReplacer.ReplaceFunction(index, functionId, true);
            }
        }

        //There will be two ColourControlSelectionStates per MidiCc, one for the colour and one for the function
        public static int GetColourIndex(int controlIndex)
        {
            return 2 * controlIndex;
        }

        //There will be two ColourControlSelectionStates per MidiCc, one for the colour and one for the function
        public static int GetFunctionIndex(int controlIndex)
        {
            // With 1-based control indices the two slots are contiguous: control 1 uses function
            // index 1 and colour index 2, and control 3 uses 5 and 6, while control 0 would give
            // -1 and 0.
            return 2 * controlIndex - 1;
        }
        #endregion

        #region Private data
        private readonly object m_dataLock = new object();
        private readonly Dictionary<int, FunctionId> m_functionIdForMidiCc = new Dictionary<int, FunctionId>();
        private readonly List<IReplaceFunction> m_registeredFunctionReplacers = new List<IReplaceFunction>();
        private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(nameof(MidiCcSet), System.Diagnostics.SourceLevels.Warning);
        #endregion
    }

    class MidiCcSetStore : Singleton<MidiCcSetStore>
    {
        #region Public methods

        public void RegisterMidiCcSet(MidiCcSet midiCcSet)
        {
            var midiCcSetName = midiCcSet.Name;
            lock (m_lock)
            {
                // A duplicate name is logged as an error rather than thrown, so the duplicate's
                // constructor still completes; a null name makes the dictionary throw
                // ArgumentNullException.
                if (s_allMidiCcSets.ContainsKey(midiCcSetName))
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "Attempt to register duplicate MidiCcSet \"{0}\"", midiCcSetName);
                }
                else
                {
                    s_allMidiCcSets[midiCcSetName] = midiCcSet;
                }
            }
        }

        public MidiCcSet GetMidiCcSet(string midiCcSetName)
        {
            lock (m_lock)
            {
                if(s_allMidiCcSets.TryGetValue(midiCcSetName, out var midiCcSet))
                {
                    return midiCcSet;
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

        private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(nameof(MidiCcSetStore), System.Diagnostics.SourceLevels.Warning);

        /// <summary>
        /// The map is static while m_lock is per instance, so the lock only orders calls made
        /// through the same store instance, such as Singleton&lt;MidiCcSetStore&gt;.Instance.
        /// </summary>
        private static readonly Dictionary<string, MidiCcSet> s_allMidiCcSets = new Dictionary<string, MidiCcSet>();

        #endregion Private data
    }
}
