/*
 * Extends the real prepare settings with a set of allowed values, which starts empty and is sent
 * as protobuf field 1 of this subtype.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class RestrictedRealPrepareEventArgs : RealPrepareEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public HashSet<double> ValidValues { get; set; }

        public RestrictedRealPrepareEventArgs()
        {
            ValidValues = new HashSet<double>();
        }
    }
}
