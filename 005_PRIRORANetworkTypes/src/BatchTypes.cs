/*
 * Message types for batched assigner traffic: AssignerBatchSend wraps a list of AssignerBatchElem,
 * and each subclass is one kind of entry that shares the base AddTime stamp. Every subclass is
 * registered twice on the base class, as a KnownType for DataContractSerializer and as a
 * ProtoInclude for protobuf-net, so that a list typed as the base class still comes back with each
 * entry's concrete type. SendProxyInputBatchElem instances can be drawn from and returned to one
 * static pool, and its Reset and Free methods support that reuse.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib.MemoryPool;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[DataContract]
	[ProtoContract]
	public class AssignerBatchSend
	{
		#region Data contract:
		[DataMember]
		[ProtoMember(1)]
		List<AssignerBatchElem> m_batch;
		public List<AssignerBatchElem> Batch
		{
			get { return m_batch; }
		}
		#endregion 

		/// <summary>
		/// Stores the caller's list by reference and does not copy it, so later changes to that
		/// list show up in Batch.
		/// </summary>
		public AssignerBatchSend(List<AssignerBatchElem> batch)
		{
			m_batch = batch;
		}

		/// <summary>
		/// Parameterless constructor for the serializers; Batch stays null until a list is assigned
		/// or deserialized.
		/// </summary>
		public AssignerBatchSend()
		{
		}
	}

	/// <summary>
	/// Any new subclass needs both a KnownType and a ProtoInclude entry, or it will not round-trip
	/// polymorphically. The ProtoInclude tags 100 to 107 are what identify the subtype in the
	/// protobuf encoding, so they must stay unique and unchanged for peers to keep decoding each
	/// other's data. They cannot clash with AddTime's field 1, and each subclass numbers its own
	/// members from 1 again in its own message.
	/// </summary>
	[DataContract]
	[KnownType(typeof(CreateProxyControlBatchElem))]
	[KnownType(typeof(EpireProxyControlBatchElem))]
	[KnownType(typeof(SendProxyInputBatchElem))]
	[KnownType(typeof(ReturnProxyDisplayBatchElem))]
	[KnownType(typeof(MakeAssignmentBatchElem))]
	[KnownType(typeof(ReturnNewFunctionAddedElem))]
	[KnownType(typeof(ReturnProxyPrepareAndControlInfoBatchElem))]
	[KnownType(typeof(ReturnExpiredFunctionHandleBatchElem))]
	[ProtoContract]
	[ProtoInclude(100, typeof(CreateProxyControlBatchElem))]
	[ProtoInclude(101, typeof(EpireProxyControlBatchElem))]
	[ProtoInclude(102, typeof(SendProxyInputBatchElem))]
	[ProtoInclude(103, typeof(ReturnProxyDisplayBatchElem))]
	[ProtoInclude(104, typeof(MakeAssignmentBatchElem))]
	[ProtoInclude(105, typeof(ReturnNewFunctionAddedElem))]
	[ProtoInclude(106, typeof(ReturnProxyPrepareAndControlInfoBatchElem))]
	[ProtoInclude(107, typeof(ReturnExpiredFunctionHandleBatchElem))]
	public class AssignerBatchElem
	{
		#region DataContract
		[DataMember]
		[ProtoMember(1)]
		public long AddTime
		{
			get;
			set;
		}
		#endregion

		public AssignerBatchElem()
		{
		}

		/// <summary>
		/// base.ToString() gives the runtime type name, and every subclass builds on this result,
		/// so each log line starts with the concrete type and AddTime.
		/// </summary>
		public override string ToString()
		{
			return base.ToString()+ " AddTime:" + AddTime;
		}
	}
	[DataContract]
	[ProtoContract]
	public class CreateProxyControlBatchElem : AssignerBatchElem
	{
		#region Data contract:
		[DataMember]
		[ProtoMember(1)]
		public int FunctionHandle { get; set;}
		[DataMember]
		[ProtoMember(2)]
		public FunctionId FunctionId { get; set; }
		#endregion 

		public CreateProxyControlBatchElem(int functionHandle, FunctionId functionId)
		{
			this.FunctionHandle = functionHandle;
			this.FunctionId = functionId;
		}

		public CreateProxyControlBatchElem()
		{
		}

		public override string ToString()
		{
			return base.ToString()+ " FunctionHandle:" + FunctionHandle + " FunctionId:[" + FunctionId + "]";
		}
	}

	[DataContract]
	[ProtoContract]
	public class EpireProxyControlBatchElem : AssignerBatchElem 
	{
		#region Data contract:
		[DataMember]
		[ProtoMember(1)]
		public int ControlHandle { get; set; }
		[DataMember]
		[ProtoMember(2)]
		public int FunctionHandle { get; set; }
		[DataMember]
		[ProtoMember(3)]
		public FunctionId FunctionId { get; set; }
		#endregion

		public EpireProxyControlBatchElem(int controlHandle, int functionHandle, FunctionId functionId)
		{
			ControlHandle = controlHandle;
			FunctionHandle = functionHandle;
			FunctionId = functionId;
		}

		public EpireProxyControlBatchElem()
		{
		}

		public override string ToString()
		{
			return base.ToString()+ "ControlHandle:" + ControlHandle +
				" FunctionHandle:" + FunctionHandle +
				" FunctionId:[" + FunctionId + "]";
		}
	}

	[DataContract]
	[ProtoContract]
	public class SendProxyInputBatchElem : AssignerBatchElem, IMemoryPoolable
	{
		#region static
		/// <summary>
		/// One static pool shared by every SendProxyInputBatchElem in the process.
		/// </summary>
		static readonly MemoryPool<SendProxyInputBatchElem> s_memoryPool = new MemoryPool<SendProxyInputBatchElem>(true);
		public static MemoryPool<SendProxyInputBatchElem> MemoryPool { get { return s_memoryPool; } }
		#endregion

		#region Data contract:
		[DataMember]
		[ProtoMember(1)]
		public int ControlHandle { get; set; }
		[DataMember]
		[ProtoMember(2)]
		public ValueEventArgs Value { get; set; }
		[DataMember]
		[ProtoMember(3)]
		public int SequenceNo { get; set; }
		#endregion

		#region IMemoryPoolable
		/// <summary>
		/// Clears the handle, the value reference and AddTime before reuse. SequenceNo is not
		/// cleared here, so a reused element keeps its previous number until the caller assigns it.
		/// </summary>
		public void Reset()
		{
			ControlHandle = 0;
			Value = null;
			AddTime = 0;
		}
		/// <summary>
		/// Hands this instance back to the shared pool; the caller should not keep using it
		/// afterwards, because the pool may give it out again.
		/// </summary>
		public void Free()
		{
			MemoryPool.Free(this);
		}
		#endregion

		public SendProxyInputBatchElem()
		{
		}

		public override string ToString()
		{
			return base.ToString()+ " ControlHandle:" + ControlHandle + " InputValue:[" + Value + "] Sequence No." + SequenceNo;
		}
	}

	[DataContract]
	[ProtoContract]
	public class MakeAssignmentBatchElem : AssignerBatchElem 
	{
		public MakeAssignmentBatchElem()
		{
		}

		#region Data contract:
		[DataMember]
		[ProtoMember(1)]
		public FunctionId FunctionId { get; set; }
		[DataMember]
		[ProtoMember(2)]
		public AssignerFunctionLocation FunctionLocation { get; set; }
		[DataMember]
		[ProtoMember(3)]
		public ControlId ControlId { get; set; }
		#endregion

		public override string ToString()
		{
			return base.ToString()+ " FunctionId:[" + FunctionId + "] FunctionLocation:[" + FunctionLocation + "] ControlId:[" + ControlId + "]";
		}
	}

	[DataContract]
	[ProtoContract]
	public class ReturnProxyDisplayBatchElem : AssignerBatchElem
	{
		#region Data contract:
		/// <summary>
		/// The handle and display are private serialized fields with getters only, so they are set
		/// just by the constructor or by deserialization.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		int m_functionHandle;
		public int FunctionHandle
		{
			get { return m_functionHandle; }
		}
		[DataMember]
		[ProtoMember(2)]
		ValueEventArgs m_display = null;
		public ValueEventArgs Display
		{
			get { return m_display; }
		}
		/// <summary>
		/// SequenceNo is not set by the constructor and stays 0 unless the sender assigns it.
		/// </summary>
		[DataMember]
		[ProtoMember(3)]
		public int SequenceNo { get; set; }
		#endregion

		public ReturnProxyDisplayBatchElem(int functionHandle, ValueEventArgs display)
		{
			m_functionHandle = functionHandle;
			m_display = display;
		}

		public ReturnProxyDisplayBatchElem()
		{
		}

		public override string ToString()
		{
			return base.ToString()+ " FunctionHandle:[" + FunctionHandle + "] DisplayValue:[" + Display + "] Sequence No. " + SequenceNo;
		}
	}
	
	/// <summary>
	/// Like ReturnProxyDisplayBatchElem, it carries a PrepareEventArgs and both handles, which are
	/// fixed at construction or deserialization, while SequenceNo is set separately.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class ReturnProxyPrepareAndControlInfoBatchElem : AssignerBatchElem
	{
		#region Data contract:
		[DataMember]
		[ProtoMember(1)]
		int m_functionHandle;
		public int FunctionHandle
		{
			get { return m_functionHandle; }
		}
		[DataMember]
		[ProtoMember(2)]
		int m_controlHandle;
		public int ControlHandle
		{
			get { return m_controlHandle; }
		}
		[DataMember]
		[ProtoMember(3)]
		PrepareEventArgs m_prepare = null;
		public PrepareEventArgs Prepare
		{
			get { return m_prepare; }
		}
		[DataMember]
		[ProtoMember(4)]
		public int SequenceNo { get; set; }
		#endregion

		public ReturnProxyPrepareAndControlInfoBatchElem(int functionHandle, int controlHandle, PrepareEventArgs prepare)
		{
			m_functionHandle = functionHandle;
			m_controlHandle = controlHandle;
			m_prepare = prepare;
		}

		public ReturnProxyPrepareAndControlInfoBatchElem()
		{
		}

		public override string ToString()
		{
			return base.ToString()+ " FunctionHandle:" + FunctionHandle + 
				" ControlHandle:" + ControlHandle +
				" Prepare:[" + Prepare + "] Sequence No. " + SequenceNo;
		}
	}

	/// <summary>
	/// Has only a parameterless constructor, so FunctionId must be assigned through its property
	/// after creation.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class ReturnNewFunctionAddedElem : AssignerBatchElem 
	{
		#region Data contract:
		[DataMember]
		[ProtoMember(1)]
		public FunctionId FunctionId { get; set; }
		#endregion

		public ReturnNewFunctionAddedElem()
		{
		}

		public override string ToString()
		{
			return base.ToString()+ " FunctionId:[" + FunctionId + "]";
		}
	}

	/// <summary>
	/// Both handles are private serialized fields, filled only by the two-argument constructor or
	/// by the serializers.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class ReturnExpiredFunctionHandleBatchElem : AssignerBatchElem 
	{
		#region Data contract:
		[DataMember]
		[ProtoMember(1)]
		int m_functionHandle;
		public int FunctionHandle
		{
			get { return m_functionHandle; }
		}
		[DataMember]
		[ProtoMember(2)]
		int m_controlHandle;
		public int ControlHandle
		{
			get { return m_controlHandle; }
		}
		#endregion

		public ReturnExpiredFunctionHandleBatchElem(int functionHandle, int controlHandle)
		{
			m_functionHandle = functionHandle;
			m_controlHandle = controlHandle;
		}

		public ReturnExpiredFunctionHandleBatchElem()
		{
		}

		public override string ToString()
		{
			return base.ToString()+ " FunctionHandle:" + FunctionHandle + " ControlHandle:" + ControlHandle;
		}
	}

}
