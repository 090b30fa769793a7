/*
 * Thread-safe registry of storage clients, each tagged with the AutosaveType that decides which
 * autosave processor watches it. All access locks the internal list, and the getters return copied
 * lists, so callers can enumerate without holding the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SettingsFileStorage.Client;

namespace PRIRORA.SettingsFileStorage
{
    public class ClientsStore
    {
        private class ClientAndAutoSaveType
        {
            public StorageClient Client { get; set; }
            public AutosaveType AutosaveType { get; set; }
        }

        List<ClientAndAutoSaveType> Clients { get; } = new List<ClientAndAutoSaveType>();

        public void AddClient(StorageClient client, AutosaveType type)
        {
            lock (Clients)
            {
                // Rejects both the same instance and a different instance with an equal Name(), so
                // names stay unique across all registered clients.
                if (Clients.Any(c => c.Client == client))
                    throw new InvalidOperationException("Cannot register a client twice.");
                if (Clients.Any(c => c.Client.Name() == client.Name()))
                    throw new InvalidOperationException("Cannot register a duplicate client name " + client.Name());
                Clients.Add(new ClientAndAutoSaveType() {Client = client, AutosaveType = type});
            }
        }

        public IReadOnlyList<StorageClient> AllClients
        {
            get
            {
                lock (Clients)
                {
                    return Clients.Select(c => c.Client).ToList();
                }
            }
        }

        public IReadOnlyList<StorageClient> ClientsByAutoSaveType(AutosaveType type)
        {
            lock (Clients)
            {
                // Returns an empty list, not null, when no client has that type.
                return Clients.Where(c=>c.AutosaveType == type).Select(c => c.Client).ToList();
            }
        }
    }
}
