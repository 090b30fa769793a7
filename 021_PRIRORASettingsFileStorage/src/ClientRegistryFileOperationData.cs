/*
 * Carries one file operation request for a named registry, with its path and the result text that
 * is filled in once it runs.
 */
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;

namespace PRIRORA.SettingsFileStorage
{
    public class ClientRegistryFileOperationData : ClientRegistryOperationData
    {
        internal ClientRegistryFileOperationData(string clientRegistryName, FileOperation operation, string path)
            : base(clientRegistryName)
        {
            ErrorStr = null;
            Operation = operation;
            Path = path;
            ResultPathInfoStr = string.Empty;
            // The action is resolved up front, so an operation with no mapped action throws here
            // at construction rather than later.
            OperationAction = FileOperationEx.GetActionForFileOperation(operation);
        }

        public FileOperation Operation { get; }

        public string Path { get; }

        public string ResultPathInfoStr { get; internal set; }

        public override string Description()
        {
            return $"ID {Uid} {Operation} \"{Path}\"";
        }
    }
}
