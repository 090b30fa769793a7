/*
 * Base for the autosave strategies. Each instance is bound to one AutosaveType and sees only the
 * clients registered in the shared ClientsStore under that type. Subclasses decide when saving is
 * needed and react to client change notifications, queuing work through the StorageClientRegistry
 * they are given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.SettingsFileStorage.Client;
using PRIRORA.Severity;

namespace PRIRORA.SettingsFileStorage
{
    internal abstract class AutosaveProcessor
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AutosaveProcessor", SourceLevels.Information);

        readonly ClientsStore m_clientsStore;
        readonly string m_name;

        /// <summary>
        /// This is re-queried on each access, so it returns a fresh snapshot list that includes
        /// clients added after construction.
        /// </summary>
        protected IReadOnlyList<StorageClient> Clients => m_clientsStore.ClientsByAutoSaveType(AutosaveType);

        protected AutosaveType AutosaveType { get; }

        public abstract bool NeedToSave { get; }

        protected StorageClientRegistry Registry { get; }

        protected AutosaveProcessor(string name, AutosaveType type, StorageClientRegistry registry,
            ClientsStore clientsStore)
        {
            m_name = name;
            AutosaveType = type;
            Registry = registry;
            m_clientsStore = clientsStore;
        }

        public string Name => $"{m_name}.{AutosaveType}";
        
        public abstract void ResetNeedToSave();

        public abstract void ClientNeedToSaveChanged(object sender, EventArgs e);

        public override string ToString()
        {
            return $"{Name}:{NeedToSave}";
        }
    }
}
