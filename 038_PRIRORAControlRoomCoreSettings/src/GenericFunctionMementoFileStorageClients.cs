/*
 * Hands out memento file storages. It creates one MementoFileStorageClient per file id and
 * category pair on first request and reuses it afterwards, keyed by the client's name string.
 * Every access to the client map goes through one lock, so the lookup and the add happen
 * atomically across threads. RegisterDataMigrationScheme uses the same lookup, so registering a
 * scheme also creates the client if none exists yet.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Settings
{
    public class GenericFunctionMementoFileStorageClients : IMementoFileStorageProvider
    {
        MementoFileStorage IMementoFileStorageProvider.GetMementoFileStorage(FileStorageFileId fileId, FileStorageCategory category)
        {
            lock (m_clientsLock)
            {
                MementoFileStorageClient client;
                if (!m_clients.TryGetValue(MementoFileStorageClient.MakeStorageClientNameStr(fileId, category), out client))
                {
                    client = new MementoFileStorageClient(fileId, category);
                    m_clients.Add(client.Name(), client);
                }

                return client.FileStorage;
            }
        }

        public IReadOnlyCollection<MementoFileStorageClient> GetAllRegisteredClientsWithFileId(FileStorageFileId fileId)
        {
            lock (m_clientsLock)
            {
                // The matches are copied into a new list under the lock, so callers can enumerate
                // the result after the lock is released.
                return m_clients.Values.Where(client => client.FileId == fileId).ToList();
            }
        }

        public void RegisterDataMigrationScheme(FileStorageFileId fileId, FileStorageCategory category, MigrationScheme migrationScheme)
        {
            var mementoFileStorageClient = ((IMementoFileStorageProvider)this);
            var mementoFileStorage = mementoFileStorageClient.GetMementoFileStorage(fileId, category);
            mementoFileStorage.RegisterMigrationScheme(migrationScheme);
        }

        private readonly Dictionary<string, MementoFileStorageClient> m_clients = new Dictionary<string, MementoFileStorageClient>();
        private readonly object m_clientsLock = new object();
    }
}
