using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Used to send a list of machines to remote machine
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class RemoteMachineListValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteMachineListValueEventArgs"/> class.
        /// </summary>
        /// <param name="datas">The list of machine data objects to initialize the object with</param>
        public RemoteMachineListValueEventArgs(List<RemoteMachineData> datas)
        {
            // The list is stored as given, without a copy or a null check.
            MachineDatas = datas;

        }

        /// <summary>
        /// Required to make it work
        /// </summary>
        public RemoteMachineListValueEventArgs()
        {
            // Starts with an empty list so consumers can enumerate it without a null check.
            MachineDatas = new List<RemoteMachineData>();
        }


        /// <summary>
        /// The exhaustive list of machines known by the remote machine
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public List<RemoteMachineData> MachineDatas { get; set; }
    }
}
