/*
 * Export data for a path with two inputs, holding one InputRouteInfo per format leg for each
 * input. The constructor builds both arrays from the format names, and GetAllRouteInfos walks them
 * in leg order.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract, ProtoContract]
    public class DualInputPathExportData : PathExportData
    {
        /// <summary>
        /// FormatWidth is taken from formatNames, so a null array throws here. For path "Vox" with
        /// names {"L","R"}, both arrays get "Vox L" as leg 1 and "Vox R" as leg 2, one array at
        /// Input and the other at Input2.
        /// </summary>
        public DualInputPathExportData(AssignerRegularity regularity, int displayRegular, string name, string[] formatNames) : base(regularity, displayRegular, name)
        {        
            FormatWidth = formatNames.Length;
            Input1RouteInfo = new InputRouteInfo[FormatWidth];
            Input2RouteInfo = new InputRouteInfo[FormatWidth];
            
            for (int i = 0; i < FormatWidth; i++)
            {
                Input1RouteInfo[i] = new InputRouteInfo(new RegularAndRegularity(Regularity, DisplayRegular),
                    RoutingAssignerArgs.RoutingPoint.Input, PathName + " " + formatNames[i], i + 1);
                    
                Input2RouteInfo[i] = new InputRouteInfo(new RegularAndRegularity(Regularity, DisplayRegular),
                    RoutingAssignerArgs.RoutingPoint.Input2, PathName + " " + formatNames[i], i + 1);
            }
        }

        // Parameterless constructor to satisfy ProtoBuffer serialisation
        public DualInputPathExportData() 
        {
            Input1RouteInfo = new InputRouteInfo[] { };
            Input2RouteInfo = new InputRouteInfo[] { };
        }

        [ProtoMember(1), DataMember]
        public InputRouteInfo[] Input1RouteInfo { get; private set; }             

        [ProtoMember(2), DataMember]
        public InputRouteInfo[] Input2RouteInfo { get; private set; }

        /// <summary>
        /// Alternates inputs per leg: input 1 leg 1, input 2 leg 1, input 1 leg 2, and so on. Both
        /// arrays must hold at least FormatWidth entries, or indexing throws.
        /// </summary>
        public override IEnumerable<InputRouteInfo> GetAllRouteInfos()
        {
            for (int i = 0; i < FormatWidth; i++)
            {     
                yield return Input1RouteInfo[i];
                yield return Input2RouteInfo[i];
            }
        }
    }
}
