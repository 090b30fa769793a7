/*
 * Keeps one fresh T per snapshot while that snapshot is being downgraded. Calls must come as
 * DowngradeStarts, then DowngradeMemento for each memento, then DowngradeEnds, which hands the
 * element the collected context and discards it.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// See 0008535: Snapshot Upgrader/Downgraders
    /// Helper class to support downgrading older mementoes
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SnapshotStorageGenericStorageDowngrader<T> : ISnapshotStorageGenericStorageDowngrader where T: ISnapshotStorageGenericStorageDowngraderElement, new()
    {
        /// <summary>
        /// Entries exist only between start and end. Starting the same snapshot twice makes Add
        /// throw, and a memento or end call without a start makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<ISnapshot, T> m_snapshotBeingDowngraded = new Dictionary<ISnapshot, T>();


        public void DowngradeStarts(ISnapshot snapshot)
        {
            m_snapshotBeingDowngraded.Add(snapshot, new T());
        }


        public void DowngradeMemento(ISnapshot snapshot, int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento)
        {
            m_snapshotBeingDowngraded[snapshot].DowngradeMemento(automationVersion, memento);
        }


        public void DowngradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
        {
            m_snapshotBeingDowngraded[snapshot].DowngradeComplete(automationVersion, snapshot, upgradeDowngradeMetadata);
            // Removed after completion so the same snapshot can be downgraded again later.
            m_snapshotBeingDowngraded.Remove(snapshot);
        }
    }
}
