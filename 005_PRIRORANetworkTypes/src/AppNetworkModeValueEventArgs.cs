/*
 * Serializable payload carrying an application network mode and an optional connection index.
 */
using System.Globalization;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract, ProtoContract]
    public class AppNetworkModeValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        public AppNetworkMode Mode
        {
            get;
            set;
        }

        [DataMember, ProtoMember(2)]
        public int? ConnectionIndex
        {
            get; 
            set;
        }

        public AppNetworkModeValueEventArgs()
        {
        }

        public override string ToString()
        {
            // A missing index prints as a fixed phrase, so mode X with index 2 gives "X 2" and
            // with no index gives "X No connection index".
            string readableConnectionIndex = ConnectionIndex.HasValue
                ? ConnectionIndex.Value.ToString(CultureInfo.InvariantCulture)
                : "No connection index";

            return $"{Mode} {readableConnectionIndex}";
        }
    }
}
