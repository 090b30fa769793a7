/*
 * Describes how one format leg of an input path is routed: regularity, routing point, path name
 * and leg number come from the constructor, and device and patch text are set later.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// SkipConstructor makes protobuf create instances without running a constructor, which is why
    /// no parameterless one is needed.
    /// </summary>
    [DataContract, ProtoContract(SkipConstructor = true)]
    public class InputRouteInfo
    {        
        public InputRouteInfo(RegularAndRegularity regInfo, RoutingAssignerArgs.RoutingPoint routingPoint, string inputPathName, int formatLeg)
        {
            InputRegularRegularity = regInfo;
            InputRoutingPoint = routingPoint;
            InputPathName = inputPathName;
            LegNumber = formatLeg;
        }

        [ProtoMember(1), DataMember]
        public RegularAndRegularity InputRegularRegularity { get; private set; }

        [ProtoMember(2), DataMember]
        public string InputPathName { get; private set; }

        [ProtoMember(3), DataMember]
        public RoutingAssignerArgs.RoutingPoint InputRoutingPoint { get; private set; }

        /// <summary>
        /// Settable, unlike the constructor values, and left null until a caller assigns it.
        /// </summary>
        [ProtoMember(4), DataMember]
        public string DeviceName { get; set; }

        [ProtoMember(5), DataMember]
        public string PatchInfo { get; set; }

        [ProtoMember(6), DataMember]
        public int LegNumber { get; private set; }

        public override string ToString()
        {
            return $"['{InputRegularRegularity}'_'{InputRoutingPoint}'_'{DeviceName}'_'{PatchInfo}'_'{LegNumber}']";
        }
    }
}
