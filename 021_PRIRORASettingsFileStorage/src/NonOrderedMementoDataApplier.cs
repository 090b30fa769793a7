/*
 * Applies each client's memento in the dictionary's enumeration order, which Dictionary does not
 * guarantee, for use where load order does not matter.
 */
using System.Collections.Generic;
using PRIRORA.SettingsFileStorage.Client;

namespace PRIRORA.SettingsFileStorage
{
    public class NonOrderedMementoDataApplier : MementoDataApplier
    {
        public override void ApplyMementoDataToClients(
            Dictionary<StorageClient, ClientMemento> clientToMementoDictionary, int mementoFileVersion,
            int currentFileVersion)
        {
            foreach (KeyValuePair<StorageClient, ClientMemento> pair in clientToMementoDictionary)
                SetClientLoadMemento(pair.Key, pair.Value, mementoFileVersion, currentFileVersion);
        }
    }
}
