using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Data contract only, with no protobuf attributes, so this type does not travel on the
	/// protobuf batch path. Every time is in 100 ns ticks, so subtracting two fields gives a
	/// latency. For example, ReturnBatchRxTime 30000 minus InputTime 10000 gives 20000 ticks, which
	/// is 2 ms.
	/// </summary>
	[DataContract]
	public class AssignerProfile
	{
		/// <summary>
		/// Time in tic (100ns units) time the PRIRORAServer sends profiling info.
		/// </summary>
		[DataMember]
		public long SendTime { get; set; }
		/// <summary>
		/// Time in tic (100ns units) that hardware received the last packet from the PRIRORAServer.
		/// </summary>
		[DataMember]
		public long AddToBatchTime { get; set; }
		/// <summary>
		/// Time in tic (100ns units) that hardware sent the last packet to the PRIRORAServer.
		/// </summary>
		[DataMember]
		public long SendBatchTxTime { get; set; }
		/// <summary>
		/// Time in tic (100ns units) that PRIRORAServer received last packet from hardware.
		/// </summary>
		[DataMember]
		public long SendBatchRxTime { get; set; }
		/// <summary>
		/// Time in tic (100ns units) that hardware emits a hardware motion.
		/// </summary>
		[DataMember]
		public long InputTime { get; set; }
		/// <summary>
		/// Time in tic (100ns units by which hardware emits the final display values.
		/// </summary>
		[DataMember]
		public long SendToDisplaysTime { get; set; }
		/// <summary>
		/// Time in tic (100ns units) that hardware puts it return batch packet onto its send channel.
		/// </summary>
		[DataMember]
		public long AddToReturnBatchTime { get; set; }
		/// <summary>
		/// Time in tic (100ns units) that hardware sent its return batch packet to the PRIRORAServer.
		/// </summary>
		[DataMember]
		public long ReturnBatchTxTime { get; set; }
		/// <summary>
		/// Time in tic (100ns units) that PRIRORAServer heard a return batch packet from hardware.
		/// </summary>
		[DataMember]
		public long ReturnBatchRxTime { get; set; }
		/// <summary>
		/// The size of the hardware to PRIRORAServer packet.
		/// </summary>
		[DataMember]
		public int ReturnBatchSize { get; set; }
		/// <summary>
		/// The size of the PRIRORAServer to hardware packet.
		/// </summary>
		[DataMember]
		public int SendBatchSize { get; set; }
		public AssignerProfile()
		{

		}
	}
}
