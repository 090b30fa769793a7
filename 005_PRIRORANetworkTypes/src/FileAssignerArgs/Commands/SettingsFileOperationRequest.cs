using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Commands
{
    /// <summary>
    /// <para>A File Operation Request for Settings File Operations</para>
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class SettingsFileOperationRequest : FileOperationRequest
    {
        /// <summary>
        /// The settings file operation to perform.
        /// </summary>
        public FileOperation SettingsFileOperation { get; }
        
        /// <summary>
        /// (Constructor). This constructor makes the operation required.
        /// </summary>
        /// <param name="operation">The desired operation</param>
        /// <param name="path"></param>
        /// <param name="clientRegistryName"></param>
        public SettingsFileOperationRequest(FileOperation operation, string path, string clientRegistryName)
        {
            SettingsFileOperation = operation;
            OperationFilePath = path;
            ClientRegistryName = clientRegistryName;
        }

        /// <summary>
        /// These properties carry no DataMember or ProtoMember attributes, so serializers do not
        /// include them.
        /// </summary>
        public string OperationFilePath { get; }
        
        public string ClientRegistryName { get; }
    }
}
