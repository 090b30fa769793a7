/*
 * Event payload that reports the outcome of one file operation on a registry and cannot be changed
 * after construction.
 */
using System;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;

namespace PRIRORA.SettingsFileStorage
{
    public class FileOperationResultEventArgs : EventArgs
    {
        public string RegistryName { get; }
        public FileOperation Operation { get; }
        public string Path { get; }
        public string ResultPathInfo { get; }
        public string ErrorMessage { get; }
        /// <summary>
        /// Success is judged solely by the error message: null or empty means OK, so an empty
        /// string cannot signal a failure.
        /// </summary>
        public bool CompletedOk => string.IsNullOrEmpty(ErrorMessage);

        public FileOperationResultEventArgs(string registryName, FileOperation operation, string path, string pathInfo,
            string errorMsg)
        {
            RegistryName = registryName;
            Operation = operation;
            Path = path;
            ResultPathInfo = pathInfo;
            ErrorMessage = errorMsg;
        }
    }
}
