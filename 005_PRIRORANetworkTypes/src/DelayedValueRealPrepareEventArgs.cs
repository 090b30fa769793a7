/*
 * Real prepare message that adds LikelyValueDelayMs, an integer number of milliseconds serialized
 * as this type's protobuf field 1.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class DelayedValueRealPrepareEventArgs : RealPrepareEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public int LikelyValueDelayMs { get; set; }

        public DelayedValueRealPrepareEventArgs()
        {
        }
    }
}
