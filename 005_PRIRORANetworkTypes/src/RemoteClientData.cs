using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// An endpoint
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class RemoteClientData : RemoteMachineData
    {
        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        [DataMember]
        [ProtoMember(1)]
        public string UserName { get; set; }

        /// <summary>
        /// Required for serialization
        /// </summary>
        public RemoteClientData()
        {
        }
    }
}
