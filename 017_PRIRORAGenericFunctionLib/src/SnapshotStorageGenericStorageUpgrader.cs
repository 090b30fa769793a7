/*
 * Keeps one fresh T per snapshot while that snapshot is being upgraded. Calls must come as
 * UpgradeStarts, then UpgradeMemento for each memento, then UpgradeEnds, which lets the element
 * finish its work and then discards it.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// See 0008535: Snapshot Upgrader/Downgraders
    /// Helper class to support upgrading older mementoes
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SnapshotStorageGenericStorageUpgrader<T> : ISnapshotStorageGenericStorageUpgrader where T: ISnapshotStorageGenericStorageUpgraderElement, new()
    {
        /// <summary>
        /// Entries exist only between start and end. Starting the same snapshot twice makes Add
        /// throw, and a memento or end call without a start throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<ISnapshot, T> m_snapshotBeingUpdated = new Dictionary<ISnapshot, T>();


        public void UpgradeStarts(ISnapshot snapshot)
        {
            m_snapshotBeingUpdated.Add(snapshot, new T());
        }
        

        public void UpgradeMemento(ISnapshot snapshot, int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento)
        {
            m_snapshotBeingUpdated[snapshot].UpgradeMemento(automationVersion, memento);
        }


        public void UpgradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
        {
            m_snapshotBeingUpdated[snapshot].UpgradeComplete(automationVersion, snapshot, upgradeDowngradeMetadata);
            // Removed after completion so the same snapshot can be upgraded again.
            m_snapshotBeingUpdated.Remove(snapshot);
        }        
    }
}
