using System;
using System.Text;
using System.Runtime.Serialization;
using System.Globalization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[DataContract]
	[ProtoContract]
	[ProtoInclude(100, typeof(ValueEventArgs))]
	[ProtoInclude(101, typeof(PrepareEventArgs))]
	public class AssignerArgs : EventArgs, ICloneable
	{
		/// <summary>
		/// The start of a pool of sequence numbers.
		/// </summary>
		public const int SequenceNoStart = int.MaxValue - 100;

		/// <summary>
		/// The sending has no sequence number, and therefore requires no ordering, 
		/// nor has one been allocated.
		/// </summary>
		public const int NoSequenceNo = -1;
		
		/// <summary>
		/// The sending has no sequence number, but is actually causing an input onto the surface
		/// </summary>
		public const int ProgrammaticInputSequenceNo = -2;


		#region Data contract:
		[DataMember]
		[ProtoMember(1)]
		public int SequenceNo
		{
			get { return m_sequenceNo; }
			set { m_sequenceNo = value; }
		}
		/// <summary>
		/// New arguments start unsequenced until a sequence number is set or
		/// MarkAsProgrammaticInput is called.
		/// </summary>
		private int m_sequenceNo = NoSequenceNo;
		#endregion

		#region Non-data contract:
		/// <summary>
		/// Defaults to <see cref="NetworkTypes.SurfaceId.DefaultInternalIntId"/>.
		/// </summary>
		public short SurfaceId
		{
			get { return m_surfaceId; }
			set { m_surfaceId = value; }
		}
		private short m_surfaceId = NetworkTypes.SurfaceId.DefaultInternalIntId;
		#endregion
	
		/// <summary>
		/// This input is not from a controller, but rather from software and needs ownership taken.
		/// </summary>
		public void MarkAsProgrammaticInput()
		{
			// Overwrites any sequence number already allocated, so call this before sequencing,
			// not after.
			SequenceNo = ProgrammaticInputSequenceNo;
		}
		public bool IsProgrammaticInput
		{
			get { return SequenceNo == ProgrammaticInputSequenceNo; }
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder(base.ToString());
			builder.Append(" ");
			// Casts the short to the SurfaceId type only to get its text form.
			builder.Append(((NetworkTypes.SurfaceId)SurfaceId).ToString());
			builder.Append(" SequenceNo:");
			builder.Append(SequenceNo.ToString(CultureInfo.InvariantCulture));

			return builder.ToString();
		}

		public virtual object Clone()
		{
			// Shallow copy. Both fields are value types, so a clone never shares state with the
			// source.
			return MemberwiseClone();
		}
	}
}
