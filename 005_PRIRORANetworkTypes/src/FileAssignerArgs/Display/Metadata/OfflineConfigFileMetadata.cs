using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Display.Metadata
{
    /// <summary>
    ///     This class is used by the FileSystemModel to send metadata about a client's state to the UI
    /// </summary>
    /// <seealso cref="FileMetadata" />
    [DataContract]
    [ProtoContract]
    public class OfflineConfigFileMetadata : FileMetadata
    {
        /// <summary>
        ///     Needed by Protobuf
        /// </summary>
        public OfflineConfigFileMetadata()
        {
            // Placeholder
        }

        /// <summary>
        ///     Gets or sets the type of the client.
        /// </summary>
        /// <value>
        ///     The type of the client.
        /// </value>
        [DataMember]
        [ProtoMember(1)]
        public ClientDataType ClientType { get; set; }

        /// <summary>
        ///     Gets or sets the name of the client.
        /// </summary>
        /// <value>
        ///     The name of the client.
        /// </value>
        [DataMember]
        [ProtoMember(2)]
        public string ClientName { get; set; }
    }
}
