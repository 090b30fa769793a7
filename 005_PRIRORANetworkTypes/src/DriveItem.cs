/*
 * A serializable snapshot of one drive, filled from a DriveInfo. Both serializers work on the
 * private fields, and the public properties simply read and write them. IsSelected is never set by
 * the constructor, so it starts false.
 */
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{

	[DataContract]
	[ProtoContract]
	public class DriveItem
	{
		[DataMember]
		[ProtoMember(1)]
		private DriveType m_type;
		public DriveType Type {
			get { return m_type; }
			set { m_type = value; }
		}

		[DataMember]
		[ProtoMember(2)]
		private bool m_isReady;
		public bool IsReady {
			get { return m_isReady; }
			set { m_isReady = value; }
		}

		[DataMember]
		[ProtoMember(3)]
		private string m_systemName;
		public string SystemName {
			get { return m_systemName; }
			set { m_systemName = value; }
		}

		[DataMember]
		[ProtoMember(4)]
		private string m_volumeName;
		public string VolumeName {
			get { return m_volumeName; }
			set { m_volumeName = value; }
		}

		[DataMember]
		[ProtoMember(5)]
		private string m_userName;
		public string UserName {
			get { return m_userName; }
			set { m_userName = value; }
		}

		[DataMember]
		[ProtoMember(6)]
		private long m_availableFreeSpace;
		public long AvailableFreeSpace {
			get { return m_availableFreeSpace; }
			set { m_availableFreeSpace = value; }
		}

		[DataMember]
		[ProtoMember(7)]
		private long m_totalFreeSpace;
		public long TotalFreeSpace {
			get { return m_totalFreeSpace; }
			set { m_totalFreeSpace = value; }
		}

		[DataMember]
		[ProtoMember(8)]
		private bool m_isSelected;
		public bool IsSelected {
			get { return m_isSelected; }
			set { m_isSelected = value; }
		}

		public DriveItem() {
		}

		public DriveItem(DriveInfo d) {
			m_type = d.DriveType;
			m_isReady = d.IsReady;
			m_systemName = d.Name;
			// Reading the label and free space of a drive that is not ready throws IOException, so
			// this constructor expects a ready drive.
			m_volumeName = d.VolumeLabel;
			// AvailableFreeSpace honours per-user quotas and TotalFreeSpace does not; neither of
			// them is the drive capacity.
			m_availableFreeSpace = d.AvailableFreeSpace;
			m_totalFreeSpace = d.TotalFreeSpace;
			// UserName is the first character of the drive name: "C:\" gives "C". This requires a
			// non-empty name.
			m_userName = m_systemName[0].ToString(CultureInfo.InvariantCulture);
		}

		public override string ToString() {
			return string.Format("type:{0} name: {1} username: {2} selected: {3}", m_type, m_systemName,
											 m_userName, m_isSelected);
		}
	}
}
