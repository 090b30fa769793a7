using System.Diagnostics;
using System.Collections.Generic;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.UfGui
{
    /// <summary>
    /// A set of softkeys that can be controlled on their own
    /// The Ufm and the MeterBridge each have their own set of Softkeys, and within those sets
    /// the function of a particular softkey can vary with the Session View
    /// </summary>
    public class SoftKeySet
    {
        /// <summary>
        /// Name of this softkey set
        /// </summary>
        public string Name { get; }

        public SoftKeySet(string softKeySetName)
        {
            Name = softKeySetName;
            // The set is registered with the store while the constructor is still running, so it
            // becomes reachable by name before construction completes. A set whose name is already
            // taken is not stored and cannot be looked up by that name.
            Singleton<SoftKeySetStore>.Instance.RegisterSoftKeySet(this);
        }

        /// <summary>
        /// Register an object that will replace functions when they change
        /// </summary>
        public void RegisterFunctionReplacer(IReplaceFunction functionReplacer)
        {
            Dictionary<int, FunctionId> registeredFunctionsCopy;
            Dictionary<int, string> registeredLabelsCopy;
            // The replacer is added and both maps are copied under one lock. A key set after this
            // point is delivered through the normal notification path, so a key the new replacer
            // misses here is still sent to it later.
            lock(m_dataLock)
            {
                m_registeredFunctionReplacers.Add(functionReplacer);

                registeredFunctionsCopy = new Dictionary<int, FunctionId>(m_functionIdForKey);
                registeredLabelsCopy = new Dictionary<int, string>(m_labelForKey);
            }
            // Replay runs outside the lock so a replacer can call back into this set without
            // deadlocking. All functions are replayed before any labels.
            foreach (KeyValuePair<int, FunctionId> kvp in registeredFunctionsCopy)
            {
                functionReplacer.ReplaceFunction(kvp.Key, kvp.Value, true);                
            }
            foreach (KeyValuePair<int, string> kvp in registeredLabelsCopy)
            {
                functionReplacer.RenameFunction(kvp.Key, kvp.Value);
            }            
        }

        public void SetFunctionForKey(int keyIndex, FunctionId functionId)
        {
            s_trace.TraceEvent(TraceEventType.Information, "Setting key {0} in set {1} to {2}", keyIndex, Name, functionId);
            List<IReplaceFunction> registeredFunctionReplacersCopy;
            // The replacer list is copied under the lock and the listeners are called outside it.
            // A slow listener or one that reenters this set therefore never holds up other
            // callers.
            lock (m_dataLock)
            {
                // Setting a key that already has a function overwrites it, and each replacer is
                // told again.
                m_functionIdForKey[keyIndex] = functionId;

                registeredFunctionReplacersCopy = new List<IReplaceFunction>(m_registeredFunctionReplacers);
            }
            foreach (var functionReplacer in registeredFunctionReplacersCopy)
            {
                functionReplacer.ReplaceFunction(keyIndex, functionId, true);
            }
        }

        public void SetLabelForKey(int keyIndex, string label)
        {
            s_trace.TraceEvent(TraceEventType.Information, "Setting label for key {0} in set {1} to {2}", keyIndex, Name, label);
            List<IReplaceFunction> registeredFunctionReplacersCopy;
            lock (m_dataLock)
            {
                m_labelForKey[keyIndex] = label;

                registeredFunctionReplacersCopy = new List<IReplaceFunction>(m_registeredFunctionReplacers);
            }
            foreach (var functionReplacer in registeredFunctionReplacersCopy)
            {
                functionReplacer.RenameFunction(keyIndex, label);
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SoftKeySet", SourceLevels.Warning);

        /// <summary>
        /// Returns the function index for a given key index
        /// The indexes in the NetworkTypes structures don't match up with the softkey numbers in the UF manual -
        /// if the softkey doesn't have a custom colour, then the softkey number is equal to NetworkTypes index,
        /// but if it does then the NetworkTypes index is 2 * softkey number - 1
        /// </summary>
        public static int GetFunctionIndex(int keyIndex, bool hasCustomColour = false)
        {
            if (hasCustomColour)
            {
                // With a custom colour, function and colour entries alternate. For example, key 3
                // has function index 5 and colour index 6.
                return 2 * keyIndex - 1;
            }
            else
            {
                return keyIndex;
            }
        }

        public static int GetColourIndex(int keyIndex)
        {
            // The colour index is always one above the function index of the same key when that
            // key has a custom colour.
            return 2 * keyIndex;
        }

        private readonly object m_dataLock = new object();
        private readonly Dictionary<int, FunctionId> m_functionIdForKey = new Dictionary<int, FunctionId>();
        private readonly Dictionary<int, string> m_labelForKey = new Dictionary<int, string>();
        
        /// <summary>
        /// These are all the function replacers that we should call ReplaceFunction on if our function changes
        /// </summary>
        private readonly List<IReplaceFunction> m_registeredFunctionReplacers = new List<IReplaceFunction>();
    }

    class SoftKeySetStore : Singleton<SoftKeySetStore>
    {
        public void RegisterSoftKeySet(SoftKeySet softKeySet)
        {
            string name = softKeySet.Name;
            lock(m_lock)
            {
                // A duplicate name is traced as an error and ignored, so the first set registered
                // under a name keeps it.
                if(s_allSoftKeySets.ContainsKey(name))
                {
                    s_trace.TraceEvent(TraceEventType.Error, "Attempt to register duplicate SoftKeySet \"{0}\"", name);
                    return;
                }
                s_allSoftKeySets[name] = softKeySet;
            }
        }

        public SoftKeySet GetSoftKeySet(string softKeySetName)
        {
            lock(m_lock)
            {
                SoftKeySet ids;
                if(s_allSoftKeySets.TryGetValue(softKeySetName, out ids))
                {
                    return ids;
                }
            }
            // This returns null when no set has that name, and callers must handle that.
            return null;
        }

        private readonly object m_lock = new object();

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SoftKeySetStore", SourceLevels.Warning);
        /// <summary>
        /// The map is static, so every store instance shares it, while m_lock is per instance. The
        /// lock only serialises access through one instance.
        /// </summary>
        private static readonly Dictionary<string, SoftKeySet> s_allSoftKeySets = new Dictionary<string, SoftKeySet>();

    }
}
