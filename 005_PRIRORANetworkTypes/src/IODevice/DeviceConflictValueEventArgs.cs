/*
 * Serializable event value that reports, for the device at Index, the chosen conflict action and
 * the current conflict status flags.
 */
using System.Net.NetworkInformation;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    [DataContract]
    [ProtoContract]
    public class DeviceConflictValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public int Index { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public Conflict.Action Action { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public Conflict.Status Status { get; set; }
    }
}
