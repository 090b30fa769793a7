/*
 * Adds one serialized info string to FileMetadata under both serializer contracts.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[ProtoContract]
	[DataContract]
	public class HtmlFileMetadata : FileMetadata
	{

		[DataMember]
		[ProtoMember(1)]
		public string InfoStr { get; set; }

	}

}
