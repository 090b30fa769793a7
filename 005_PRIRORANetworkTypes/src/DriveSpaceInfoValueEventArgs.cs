/*
 * Event data that carries a list of per-drive name, capacity and available-space entries; the list
 * can be replaced only from inside the class.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[DataContract]
	[ProtoContract]
	public class DriveSpaceInfoValueEventArgs : ValueEventArgs
	{
		public DriveSpaceInfoValueEventArgs(List<DriveSpaceInfo> infos) {
			DriveSpaceInfos = infos;
		}

		[DataContract]
		[ProtoContract]
		public class DriveSpaceInfo
		{
			[DataMember]
			[ProtoMember(1)]
			public string DriveName { get; set; }

			[DataMember]
			[ProtoMember(2)]
			public long DriveCapacity { get; set; }

			[DataMember]
			[ProtoMember(3)]
			public long DriveAvailableSpace { get; set; }
		}

		/// <summary>
		/// This constructor starts with an empty list so that callers can add entries directly. The
		/// other constructor keeps the caller's list as given.
		/// </summary>
		public DriveSpaceInfoValueEventArgs() {
			DriveSpaceInfos = new List<DriveSpaceInfo>();
		}

		[DataMember]
		[ProtoMember(1)]
		public List<DriveSpaceInfo> DriveSpaceInfos { get; private set; }

	}
}
