/*
 * Prepare message carrying a 64-bit travel range. The constructor starts both bounds at zero, and
 * ToString appends them after the base text.
 */
using System.Runtime.Serialization;

using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class Int64PrepareEventArgs : PrepareEventArgs
    {
        public Int64PrepareEventArgs()
        {
            TravelMin = 0L;
            TravelMax = 0L;
        }
        [DataMember]
        [ProtoMember(1)]
        public long TravelMin { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public long TravelMax { get; set; }

        public override string  ToString()
        {
            return base.ToString() + " Min=" + TravelMin + " Max=" + TravelMax;
        }
    }
}
