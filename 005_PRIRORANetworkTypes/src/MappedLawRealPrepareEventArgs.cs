using System.Collections.Generic;
using System.Runtime.Serialization;

using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class MappedLawRealPrepareEventArgs : RealPrepareEventArgs
    {
        /// <summary>
        /// Must be same length as MappedFunctionValues.
        /// Will be the x axis in the control function.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public IReadOnlyList<double> MappedControlRefPoints { get; set; }

        /// <summary>
        /// Must be same length as MappedControlRefPoints.
        /// Will be the y axis in the control function.
        /// MinValue and MaxValue in the parameter will be calculated in our end.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public IReadOnlyList<double> MappedFunctionValues { get; set; }

        /// <summary>
        /// Decides whether the first section (if any) should have a constant starting position
        /// default value used is false
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public bool FirstSectionConstantValue { get; set; }

        /// <summary>
        /// Decides whether the last section (if any) should have a constant starting position
        /// default value used is false
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        public bool LastSectionConstantValue { get; set; }

        /// <summary>
        /// True only when both lists exist, have equal length and hold at least two entries. Counts
        /// 3/3 give true, 1/1 give false and 3/2 give false.
        /// </summary>
        public bool MappingConfigured
        {
            get
            {
                if(
                (MappedControlRefPoints != null && MappedFunctionValues != null) &&
                (MappedControlRefPoints.Count == MappedFunctionValues.Count && MappedControlRefPoints.Count >= 2))
                {
                    return true;
                }
                return false;
            }
        }
    }
}
