/*
 * Carries a meter data type and a count of enabled values as two plain integers in a
 * ValueEventArgs payload, tagged 1 and 2 for protobuf-net and named alike for DataContract.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.LogitonixAssignerArgs
{
    [DataContract]
    [ProtoContract]
    public class MeterConfigurationValueEventArgs : ValueEventArgs
    {

        [DataMember(Name = "MeterDataType")]
        [ProtoMember(1)]
        public int MeterDataType { get; set; }

        [DataMember(Name = "NumEnabledValues")]
        [ProtoMember(2)]
        public int NumEnabledValues { get; set; }


        public MeterConfigurationValueEventArgs()
        {
        }

        /// <summary>
        /// Stores both integers as given, with no range check.
        /// </summary>
        public MeterConfigurationValueEventArgs(int meterDataType, int numEnabledValues)
        {
            MeterDataType = meterDataType;
            NumEnabledValues = numEnabledValues;
        }

        public override string ToString()
        {
            return string.Format("Meter Data Config [MeterDataType {0}], [NumEnabledValues {1}]",
                MeterDataType, NumEnabledValues);
        }
    }
}
