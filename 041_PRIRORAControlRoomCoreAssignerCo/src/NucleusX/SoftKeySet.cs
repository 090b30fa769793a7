using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.NucleusX
{
    /// <summary>
    /// A named set of soft key functions and labels that is pushed to every registered replacer. It
    /// registers itself in the store on construction, so a second set with the same name is not
    /// stored.
    /// </summary>
    public class SoftKeySet
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource(nameof(SoftKeySet), SourceLevels.Warning);
        private readonly object m_dataLock = new object();

        private readonly Dictionary<int, FunctionId> m_functionIdForKey = new Dictionary<int, FunctionId>();
        private readonly Dictionary<int, string> m_labelForKey = new Dictionary<int, string>();
        private readonly List<IReplaceFunction> m_registeredFunctionReplacers = new List<IReplaceFunction>();

        public SoftKeySet(string softKeySetName)
        {
            Name = softKeySetName;
            Singleton<SoftKeySetStore>.Instance.RegisterSoftKeySet(this);
        }

        public string Name { get; }


        /// <summary>
        /// A new replacer first receives every function and label already set. The snapshot is
        /// taken in the same lock as the add, so no key is missed and none is counted twice.
        /// </summary>
        public void RegisterFunctionReplacer(IReplaceFunction functionReplacer)
        {
            Dictionary<int, FunctionId> currentFunctionIdForKey;
            Dictionary<int, string> currentLabelForKey;
            lock (m_dataLock)
            {
                m_registeredFunctionReplacers.Add(functionReplacer);

                currentFunctionIdForKey = new Dictionary<int, FunctionId>(m_functionIdForKey);
                currentLabelForKey = new Dictionary<int, string>(m_labelForKey);
            }

            //use this loop over the local copy made under the lock
            foreach (var keyValuePair in currentFunctionIdForKey)
            {
                // Functions are replayed before labels, the same order a caller gets from
                // SetFunctionForKey followed by SetLabelForKey.
                functionReplacer.ReplaceFunction(keyValuePair.Key, keyValuePair.Value, true);
            }

            foreach (var keyValuePair in currentLabelForKey)
            {
                functionReplacer.RenameFunction(keyValuePair.Key, keyValuePair.Value);
            }
        }

        public void SetFunctionForKey(int keyIndex, FunctionId functionId)
        {
            s_trace.TraceEvent(TraceEventType.Information, "Setting key {0} in set {1} to {2}", keyIndex, Name,
                functionId);

            List<IReplaceFunction> localFunctionReplacers;
            lock (m_dataLock)
            {
                m_functionIdForKey[keyIndex] = functionId;

                //get a local copy that can be iterated over without re-entrancy concerns (c.f locks) when calling replace
                localFunctionReplacers = new List<IReplaceFunction>(m_registeredFunctionReplacers);
            }

            //use this loop over the local copy made under the lock
            foreach (var functionReplacer in localFunctionReplacers)
            {
                functionReplacer.ReplaceFunction(keyIndex, functionId, true);
            }
        }

        public void SetLabelForKey(int keyIndex, string label)
        {
            s_trace.TraceEvent(TraceEventType.Information, "Setting label for key {0} in set {1} to {2}", keyIndex, Name,
                label);

            List<IReplaceFunction> localFunctionReplacers;
            lock (m_dataLock)
            {
                m_labelForKey[keyIndex] = label;

                //get a local copy that can be iterated over without re-entrancy concerns (c.f locks) when calling replace
                localFunctionReplacers = new List<IReplaceFunction>(m_registeredFunctionReplacers);
            }

            //use this loop over the local copy made under the lock
            foreach (var functionReplacer in localFunctionReplacers)
            {
                functionReplacer.RenameFunction(keyIndex, label);
            }
        }
    }
}
