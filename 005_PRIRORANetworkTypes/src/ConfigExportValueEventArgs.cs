/*
 * Request to export path data to a file, naming the output format, the target path and the list of
 * per-path entries to write.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{    
    [DataContract, ProtoContract]
	public class ConfigExportValueEventArgs : ValueEventArgs
    {
	    /// <summary>
	    /// Selects the output format; Csv is the enum's zero value, so an unset FormatType means
	    /// Csv.
	    /// </summary>
	    public enum ExportFormatType { Csv, Html }

	    public ConfigExportValueEventArgs(ExportFormatType formatType, string filePath, List<PathExportData> exportData)
	    {
		    FormatType = formatType;
		    FilePath = filePath;
		    ExportData = exportData;
	    }

		public ConfigExportValueEventArgs() // required for ProtoBuffer serialisation
		{
			ExportData = new List<PathExportData>();
		}

		[DataMember, ProtoMember(1)]
		public ExportFormatType FormatType { get; private set; }

	    [DataMember, ProtoMember(2)]
	    public string FilePath { get; private set; }

	    [DataMember, ProtoMember(3)]
	    public List<PathExportData> ExportData { get; private set; }
	}



    
}
