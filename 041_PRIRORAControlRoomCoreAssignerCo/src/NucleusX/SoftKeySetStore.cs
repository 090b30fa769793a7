/*
 * Keeps SoftKeySet instances by name so they can be found later. Each SoftKeySet registers itself
 * from its constructor through Singleton<SoftKeySetStore>.Instance. Registration and lookup both
 * lock m_lock around the static dictionary.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.NucleusX
{
    internal class SoftKeySetStore : Singleton<SoftKeySetStore>
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource(nameof(SoftKeySetStore), SourceLevels.Warning);
        private static readonly Dictionary<string, SoftKeySet> s_allSoftKeySets = new Dictionary<string, SoftKeySet>();
        private readonly object m_lock = new object();

        public void RegisterSoftKeySet(SoftKeySet softKeySet)
        {
            var softKeySetName = softKeySet.Name;
            lock (m_lock)
            {
                // Names are unique: a second set with an existing name is logged as an error and
                // not stored, so lookups keep returning the first one.
                if (s_allSoftKeySets.ContainsKey(softKeySetName))
                {
                    s_trace.TraceEvent(TraceEventType.Error, "Attempt to register duplicate SoftKeySet \"{0}\"",
                        softKeySetName);
                    return;
                }

                s_allSoftKeySets[softKeySetName] = softKeySet;
            }
        }

        /// <summary>
        ///     Get a registered soft key set by name.
        /// </summary>
        /// <param name="softKeySetName"></param>
        /// <returns>An existing soft key set instance corresponding to the supplied name. null if not found.</returns>
        public SoftKeySet GetSoftKeySet(string softKeySetName)
        {
            lock (m_lock)
            {
                SoftKeySet softKeySet;
                // A null name makes TryGetValue throw ArgumentNullException instead of returning
                // null.
                if (s_allSoftKeySets.TryGetValue(softKeySetName, out softKeySet))
                {
                    return softKeySet;
                }
            }

            return null;
        }
    }
}
