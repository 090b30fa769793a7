// System
using System;
using System.Collections.Generic;

// PRIRORA
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib.LatchedOverloads {

    /// <summary>
    /// Tracks each meter entry whose overload has latched, and keeps the global updater told
    /// whether any remain; entries are cleared one by one or all at once.
    /// </summary>
    public class LatchedMeterOverloadsManager {
        /// <summary>
        /// Registers Reset and Show commands under an Overloads level of the command interpreter;
        /// both act on the owning manager.
        /// </summary>
        private class Diags {
            private readonly LatchedMeterOverloadsManager m_manager;

            public Diags(LatchedMeterOverloadsManager mgr) {
                m_manager = mgr;

                // Create the diags level
                CmdLevel overloadLevel = Singleton<Interp>.Instance.FindOrAddLevel("Overloads", "Meter Overload Control");
                overloadLevel.AddCmd(new Cmd("Reset", "Reset All Overloads", ResetCmd));
                overloadLevel.AddCmd(new Cmd("Show", "Show All Overloads", ShowAll));
            }

            private void ResetCmd() {
                m_manager.ClearAllLatchedOverloads();
            }

            private void ShowAll() {
                m_manager.ShowAllOverloads();
            }
        }

        /// <summary>
        /// Guards m_currentOverloads in the event handler and in both clear methods.
        /// </summary>
        private readonly object m_lock = new object();
        private readonly ILatchedMeterOverloadsCache m_overloadCache;
        private readonly IGlobalLatchedOverloadsUpdater m_updater;
        /// <summary>
        /// Holds one overload per latched meter entry; its Count decides the global overload flag.
        /// </summary>
        private readonly Dictionary<MeterEntry, ILatchedMeterOverload> m_currentOverloads = new Dictionary<MeterEntry, ILatchedMeterOverload>();

        public LatchedMeterOverloadsManager(ILatchedMeterOverloadsCache overloadCache, IGlobalLatchedOverloadsUpdater updater) {
            m_overloadCache = overloadCache;
            m_updater = updater;

            m_overloadCache.OverloadActivated += OnOverloadActivated;

            // The instance is created only so that its constructor registers the diagnostic
            // commands.
            new Diags(this);
        }

        private void OnOverloadActivated(object sender, LatchedMeterOverloadEventArgs e) {
            lock (m_lock) {
                // A repeat activation for an entry already held is ignored, so the updater is told
                // only on the first one.
                if (!m_currentOverloads.ContainsKey(e.Overload.Entry)) {
                    m_currentOverloads.Add(e.Overload.Entry, e.Overload);
                    UpdateGlobalOverloadState();
                }
            }
        }

        /// <summary>
        /// Entries that are not latched are skipped, and the global state is recomputed even when
        /// nothing was removed or the collection is empty.
        /// </summary>
        public void ClearLatchedOverloads(IReadOnlyCollection<MeterEntry> overloadMeterEntries) {
            lock (m_lock) {
                foreach (var entry in overloadMeterEntries) {
                    if (m_currentOverloads.TryGetValue(entry, out var overload)) {
                        overload.ClearOverload();
                        m_currentOverloads.Remove(entry);
                    }
                }
                UpdateGlobalOverloadState();
            }
        }

        public void ClearAllLatchedOverloads() {
            lock (m_lock) {
                foreach (var overload in m_currentOverloads.Values) {
                    overload.ClearOverload();
                }
                // Clearing after the loop avoids changing the dictionary while its values are
                // being enumerated.
                m_currentOverloads.Clear();
                UpdateGlobalOverloadState();
            }
        }

        /// <summary>
        /// Passes true while at least one entry is held; after the last entry is cleared, the
        /// updater gets false.
        /// </summary>
        private void UpdateGlobalOverloadState() {
            m_updater.UpdateOverloadState(m_currentOverloads.Count > 0);
        }

        /// <summary>
        /// Writes each held entry to the console for the Show command.
        /// </summary>
        private void ShowAllOverloads() {
            foreach (var overload in m_currentOverloads.Values) {
                Console.WriteLine($"{overload.Entry}");
            }
        }
    }
}
