/*
 * Abstract base for per-path export data holding regularity, display regular, name and format
 * width, with subclasses supplying every input route through GetAllRouteInfos.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// ProtoInclude tag 100 lets a DualInputPathExportData be serialized through this base type and
    /// rebuilt as the subclass.
    /// </summary>
    [DataContract, ProtoContract]
    [ProtoInclude(100, typeof(DualInputPathExportData))]
    public abstract class PathExportData
    {
        // For Generating Output Files      
        
        public abstract IEnumerable<InputRouteInfo> GetAllRouteInfos(); 
             
        protected PathExportData(AssignerRegularity regularity, int displayRegular, string name) : this()
        {
            Regularity = regularity;
            DisplayRegular = displayRegular;
            PathName = name;
        }

        // Parameterless constructor to satisfy ProtoBuffer serialisation
        protected PathExportData() { }

        [ProtoMember(1), DataMember]
        public AssignerRegularity Regularity { get; private set; }

        [ProtoMember(2), DataMember]
        public int DisplayRegular { get; private set; }

        [ProtoMember(3), DataMember]
        public string PathName { get; private set; }
        
        /// <summary>
        /// Protected setter so subclasses set the width, as DualInputPathExportData does from its
        /// format names.
        /// </summary>
        [ProtoMember(4), DataMember]
        public int FormatWidth { get; protected set; }

        public override string ToString()
        {
            return $"{Regularity} {DisplayRegular} {PathName} {FormatWidth}";
        }
    }    
}
