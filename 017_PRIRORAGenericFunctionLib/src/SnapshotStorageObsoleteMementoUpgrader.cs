/*
 * Marks memento names as obsolete. One shared upgrader is registered under each such name, and
 * each of its per-snapshot elements collects every memento it is handed and removes them all from
 * the snapshot when the upgrade ends.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Helper class to support marking mementos as obsolete so they 
    /// will be ignored and eventually deleted when snapshots/shows
    /// are saved.
    /// </summary>
    public static class SnapshotStorageObsoleteMementoUpgrader
    {
        /// <summary>
        /// A single instance serves every registered name; the generic upgrader still creates a
        /// separate ObsoleteUpdater for each snapshot.
        /// </summary>
        private static readonly SnapshotStorageGenericStorageUpgrader<ObsoleteUpdater> s_updater;

        static SnapshotStorageObsoleteMementoUpgrader()
        {
            s_updater = new SnapshotStorageGenericStorageUpgrader<ObsoleteUpdater>();
        }

        
        /// <summary>
        /// Registers the shared upgrader for the name, limited to a regularity when one is given,
        /// and also deprecates the function name with the assigner.
        /// </summary>
        public static void RegisterObsoleteMemento(string name, AssignerRegularity? regularity = null)
        {
            SnapshotStorageGenericStorage.RegisterUpgrader(s_updater, name, regularity);
            AssignerLib.Assigner.TheAssigner.DeprecateFunctionName(name);
        }

        private class ObsoleteUpdater : ISnapshotStorageGenericStorageUpgraderElement
        {
            private List<SnapshotStorageGenericStorage.SnapshotGenericStorageMemento> m_mementoes;


            public void UpgradeMemento(int automationVerion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento)
            {
                // The list is created on the first memento, so a snapshot with no matching
                // mementos never allocates one.
                if (m_mementoes == null)
                {
                    m_mementoes = new List<SnapshotStorageGenericStorage.SnapshotGenericStorageMemento>();
                }

                m_mementoes.Add(memento);
            }


            public void UpgradeComplete(int automationVersion, ISnapshot snapshot, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
            {
                // With nothing collected, RemoveList is not called at all.
                if (m_mementoes == null || m_mementoes.Count == 0)
                {
                    return;
                }
                snapshot.RemoveList(m_mementoes);
            }
        }
    }
}
