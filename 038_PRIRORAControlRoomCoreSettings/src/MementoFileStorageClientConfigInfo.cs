/*
 * Immutable bundle describing one storage client setup: registry name, root directory, auto-save
 * file name, file id, generic function storage category and file version. All of them are fixed at
 * construction.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Settings
{
    public class MementoFileStorageClientConfigInfo
    {
        public MementoFileStorageClientConfigInfo(string registryName, string rootDirName, string autoSaveFileName, FileStorageFileId fileId, FileStorageCategory genericFunctionStorageCategory, int fileVersion)
        {
            RegistryName = registryName;
            RootDirName = rootDirName;
            AutoSaveFileName = autoSaveFileName;
            GenericFunctionStorageCategory = genericFunctionStorageCategory;
            FileId = fileId;
            FileVersion = fileVersion;
        }

        public int FileVersion { get; }

        public string RegistryName { get; }

        public string RootDirName { get; }

        public string AutoSaveFileName { get; }
        public FileStorageFileId FileId { get; }
        public FileStorageCategory GenericFunctionStorageCategory { get; }
    }
}
