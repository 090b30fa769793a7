/*
 * Metadata for a CSV file, serialized by both serializers on top of FileMetadata; DataValid is not
 * serialized and only reports whether CsvData is non-null.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract]
	[DataContract]
	public class CsvFileMetadata : FileMetadata
	{
		[DataMember]
		[ProtoMember(1)]
		public string FullPath { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public CsvDataArray CsvData { get; set; }

		[DataMember]
		[ProtoMember(3)]
		public string UserInfoStr { get; set; }

		public bool DataValid { get { return CsvData != null; } }
	}
}
