/*
 * Wraps one MementoFileStorage for a file id and category, names itself "fileId.category", and
 * links it to the settings storage. Saving packages the storage's current values in a
 * GenericFunctionStorageMemento. Loading hands a memento's values back to the storage together
 * with the memento and file versions. Value changes in the storage are forwarded as this client's
 * data-changed notification, and DataChanges reflects the storage's own changed flag.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SettingsFileStorage.Client;

namespace PRIRORA.ControlRoomCore.Settings
{
    public class MementoFileStorageClient : StorageClient
    {
        public MementoFileStorageClient(FileStorageFileId fileId, FileStorageCategory category)
        {
            m_name = MakeStorageClientNameStr(fileId, category);
            FileId = fileId;
            Category = category;
            FileStorage = new MementoFileStorage(fileId, category);
            // Subscribing in the constructor makes every later value change raised by the storage
            // reach OnDataChanged, with the storage as sender.
            FileStorage.ValueChanged += FileStorageOnValueChanged;
        }

        public MementoFileStorage FileStorage { get; }
        public override Type ClientMementoType => typeof(GenericFunctionStorageMemento);
        public override bool DataChanges => FileStorage.ValuesChanged;

        public override ClientMemento GetSaveMemento()
        {
            var values = FileStorage.GetValuesForMemento();
            // A null result means no memento is produced for this client on save.
            if (values == null)
            {
                // probably the client was just created with nothing in it.
                return null;
            }

            return new GenericFunctionStorageMemento(Category, values);
        }

        public override void SetLoadMemento(ClientMemento memento, int mementoVersion, int currentFileVersion)
        {
            var genericFunctionStorageMemento = memento as GenericFunctionStorageMemento;
            if (genericFunctionStorageMemento != null)
            {
                FileStorage.ApplyLoadDataFromMemento(genericFunctionStorageMemento.FunctionSignaturesAndValues, mementoVersion, currentFileVersion);
            }
            else
            {
                // Any memento that is not a GenericFunctionStorageMemento, including null, is
                // rejected.
                throw new ArgumentException("Bad arg type from ", "memento");
            }
        }

        public override void ClearMemento()
        {
            FileStorage.ClearData();
        }

        public override string Name()
        {
            return m_name;
        }

        public override void ResetDataChanged()
        {
        }

        private void FileStorageOnValueChanged(object sender, EventArgs e)
        {
            OnDataChanged(sender);
        }

        public static string MakeStorageClientNameStr(FileStorageFileId fileId, FileStorageCategory category)
        {
            // For example, file id A and category B give "A.B".
            // GenericFunctionMementoFileStorageClients uses this same string as its lookup key, so
            // it must match what Name() returns.
            return string.Format("{0}.{1}", fileId, category);
        }

        public override void Show(string preamble)
        {
            // Display of the stored values is delegated to the wrapped storage.
            FileStorage.Show(preamble);
        }

        public override string ToString()
        {
            return Name() ?? "";
        }

        private readonly string m_name;
    }
}
