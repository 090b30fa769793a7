/*
 * Autosave strategy for clients that announce their own changes. The first notification queues a
 * background autosave and sets a flag, and further notifications are ignored until ResetNeedToSave
 * clears it.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;

namespace PRIRORA.SettingsFileStorage
{
    internal class EventTriggeredAutosaveProcessor : AutosaveProcessor
    {
        private bool m_needToSave;

        public EventTriggeredAutosaveProcessor(string name, StorageClientRegistry registry, ClientsStore clientsStore)
            : base(name, AutosaveType.EventTriggered, registry, clientsStore)
        {
        }

        public override bool NeedToSave => m_needToSave;

        public override void ResetNeedToSave()
        {
            m_needToSave = false;
        }

        public override void ClientNeedToSaveChanged(object sender, EventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Verbose,
                $"ClientNeedToSaveChanged called for {sender} flag = {m_needToSave}");
            // Queues only on the false-to-true edge, so a burst of change events yields a single
            // autosave request.
            if (m_needToSave != true)
            {
                m_needToSave = true;
                Registry.QueueStorageFileOperation(string.Empty, FileOperation.BackgroundAutoSave);
            }
        }
    }
}
