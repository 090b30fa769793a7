/*
 * Prepare message carrying an int travel range. The constructor starts both bounds at zero, and
 * ToString appends them after the base text.
 */
using System.Runtime.Serialization;

using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class IntPrepareEventArgs : PrepareEventArgs
    {
        public IntPrepareEventArgs()
        {
            TravelMin = 0;
            TravelMax = 0;
        }
        [DataMember]
        [ProtoMember(1)]
        public int TravelMin { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public int TravelMax { get; set; }

        public override string  ToString()
        {
            return base.ToString() + " Min=" + TravelMin + " Max=" + TravelMax;
        }
    }
}
