/*
 * Applies loaded mementos in category order: clients matching the early categories first, then
 * every unlisted client, then those matching the late categories. The category lists are copied at
 * construction, so later changes to the caller's sequences have no effect.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.SettingsFileStorage.Client;
using PRIRORA.UtilsLib;

namespace PRIRORA.SettingsFileStorage
{
    public class StorageCategoryOrderedMementoDataApplier : MementoDataApplier
    {
        readonly List<FileStorageCategory> m_earlyOrderCategories;
        readonly List<FileStorageCategory> m_lateOrderCategories;

        public StorageCategoryOrderedMementoDataApplier(IEnumerable<FileStorageCategory> earlyOrderCategories, IEnumerable<FileStorageCategory> lateOrderCategories)
        {
            m_earlyOrderCategories = earlyOrderCategories.ToList();
            m_lateOrderCategories = lateOrderCategories.ToList();
        }

        public override void ApplyMementoDataToClients(
            Dictionary<StorageClient, ClientMemento> clientToMementoDictionary, int mementoFileVersion,
            int currentFileVersion)
        {
            // Every returned client comes from the dictionary's keys, so the indexer lookup cannot
            // miss.
            foreach (StorageClient storageClient in GetOrderedClientsForLoad(clientToMementoDictionary.Keys))
                SetClientLoadMemento(storageClient, clientToMementoDictionary[storageClient], mementoFileVersion,
                    currentFileVersion);
        }

        IEnumerable<StorageClient> GetOrderedClientsForLoad(IReadOnlyCollection<StorageClient> unOrderedClients)
        {
            List<StorageClient> hackedClients = new List<StorageClient>(unOrderedClients);

            List<StorageClient> earlyOrderClients = new List<StorageClient>();
            List<StorageClient> lateOrderClients = new List<StorageClient>();
            List<StorageClient> list = new List<StorageClient>();
            // For each category only the first remaining client with it is moved, so a second
            // client of the same category stays in the middle group. A category with no client is
            // traced as an error and skipped.
            foreach (FileStorageCategory early in m_earlyOrderCategories)
            {
                StorageClient storageClient = hackedClients.Find(c => c.Category == early);
                if (storageClient != null)
                {
                    hackedClients.Remove(storageClient);
                    earlyOrderClients.Add(storageClient);
                }
                else
                    s_trace.TraceEvent(TraceEventType.Error, $"GetOrderedClientsForLoad, could not find the client for early category {early}");
            }

            // This runs after the early pass, so a category listed in both lists matches in the
            // late pass only if a second client with it remains.
            foreach (FileStorageCategory late in m_lateOrderCategories)
            {
                StorageClient storageClient = hackedClients.Find(c => c.Category == late);
                if (storageClient != null)
                {
                    hackedClients.Remove(storageClient);
                    lateOrderClients.Add(storageClient);
                }
                else
                    s_trace.TraceEvent(TraceEventType.Error, $"GetOrderedClientsForLoad, could not find the client for early category {late}");
            }

            // For example, clients A(x), B(y) and C(z) with early [z] and late [x] give the order
            // C, B, A. The middle group keeps the dictionary's key order.
            list.AddRange(earlyOrderClients);
            list.AddRange(hackedClients);
            list.AddRange(lateOrderClients);
            s_trace.TraceEvent(TraceEventType.Information,
                "GetOrderedClientsForLoad returning clients: \"{0}\"", list.Select(c => c.Category).AsString(false, false, " "));
            return list;
        }
    }
}
