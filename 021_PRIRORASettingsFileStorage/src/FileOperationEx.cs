/*
 * Maps each FileOperation to a shared StorageOperationAction instance and classifies operations as
 * user-initiated or background.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;

namespace PRIRORA.SettingsFileStorage
{
    internal static class FileOperationEx
    {
        /// <summary>
        /// There is one action object per operation for the whole process, so all operation data
        /// with the same FileOperation share the same action instance.
        /// </summary>
        static readonly Dictionary<FileOperation, StorageOperationAction> s_theDictionary = new Dictionary
            <FileOperation, StorageOperationAction>()
            {
                {FileOperation.Load, new LoadAction()},
                {FileOperation.Save, new SaveAction()},
                {FileOperation.BackgroundAutoSave, new BackgroundAutoSaveAction()},
                {FileOperation.Restore, new RestoreAction()},
                {FileOperation.Clear, new ClearAction()}
            };

        public static StorageOperationAction GetActionForFileOperation(FileOperation operation)
        {
            if (s_theDictionary.ContainsKey(operation))
                return s_theDictionary[operation];
            // Unmapped values throw InvalidOperationException, which surfaces in the
            // ClientRegistryFileOperationData constructor.
            throw new InvalidOperationException("No action for this FileOperation");
        }

        /// <summary>
        /// Only BackgroundAutoSave counts as background. Any value outside the five listed cases
        /// throws ArgumentException instead of falling back to a default.
        /// </summary>
        public static bool IsBackgroundFileOperation(this FileOperation operation)
        {
            switch (operation)
            {
                case FileOperation.Load:
                case FileOperation.Save:
                case FileOperation.Restore:
                case FileOperation.Clear:
                    return false;
                case FileOperation.BackgroundAutoSave:
                    return true;
                default:
                    throw new ArgumentException("Unknown operation " + operation.ToString());
            }
        }
    }
}
