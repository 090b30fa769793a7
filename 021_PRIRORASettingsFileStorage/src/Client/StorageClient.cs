/*
 * Base class for each component whose settings are saved and restored. Subclasses hand out a
 * memento to save and accept one on load along with its saved and current file versions. They also
 * clear their data and report or reset whether it changed. Subclasses raise DataChanged through
 * OnDataChanged and can synchronize on the shared Lock object.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SettingsFileStorage.Client
{
    public abstract class StorageClient
    {
        public event EventHandler DataChanged;
        protected virtual void OnDataChanged(object sender)
        {
            DataChanged?.Invoke(sender, EventArgs.Empty);
        }

        protected object Lock { get; } = new object();

        public FileStorageFileId FileId { get; protected set; }
        public FileStorageCategory Category { get; protected set; }

        public abstract Type ClientMementoType { get; }
        public abstract bool DataChanges { get; }

        public abstract ClientMemento GetSaveMemento();
        public abstract void SetLoadMemento(ClientMemento memento, int mementoVersion, int currentFileVersion);
        public abstract void ClearMemento();
        public abstract string Name();
        public abstract void ResetDataChanged();

        public virtual void Show(string preamble)
        {
            Console.WriteLine(preamble + ToString());
        }

        public override string ToString()
        {
            // Shows * when DataChanges is true and a space otherwise, so listed entries stay
            // aligned.
            return $"{Name()} {FileId} {Category}: {(DataChanges ? "*" : " ")} Type:{ClientMementoType}";
        }
    }
}
