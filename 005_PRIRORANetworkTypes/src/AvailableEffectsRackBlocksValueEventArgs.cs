/*
 * Reports free effects rack capacity as totals for slots, legs and DSP, plus one TypeData entry
 * per rack type with its block counts, size limits and per-slot bounds. Every value is set once
 * through a constructor and read back through getters. The parameterless constructors leave the
 * fields at their defaults for deserializers to fill.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[DataContract, ProtoContract]
    public class AvailableEffectsRackBlocksValueEventArgs : ValueEventArgs
    {
		/// <summary>
		/// Per-rack-type entry; because it is a struct, each item read from TypeDataList is a copy.
		/// </summary>
		[DataContract, ProtoContract]
		public struct TypeData
		{
			[DataMember, ProtoMember(1)]
			EffectsRackType m_effectsRackType;
			
			[DataMember, ProtoMember(2)]
			readonly int m_numInUseBlocksAvailable;
			
			[DataMember, ProtoMember(3)]
			readonly int m_numDspBlocksAvailable;
			
			[DataMember, ProtoMember(4)]
			readonly int m_numDspBatchSpareBlocks;
			
			[DataMember, ProtoMember(5)]
			readonly int m_maxBlockSize;
			
			[DataMember, ProtoMember(6)]
			readonly int m_minBlockSize;
			
			[DataMember, ProtoMember(7)]
			readonly int m_dspBatchSize;

			[DataMember, ProtoMember(8)]
			readonly int m_minBlocksPerSlot;
			
			/// <summary>
			/// Nullable, so an entry may carry no maximum at all, unlike MinBlocksPerSlot, which
			/// always has a value.
			/// </summary>
			[DataMember, ProtoMember(9)]
			readonly int? m_maxBlocksPerSlot;

			[DataMember, ProtoMember(10)]
			readonly double m_blockDspUsage;
			
			[DataMember, ProtoMember(11)]
			readonly EffectTypeFormatConstraint m_formatConstraint;

			public EffectsRackType EffectsRackType => m_effectsRackType;

			public int NumInUseBlocksAvailable => m_numInUseBlocksAvailable;

			public int NumDspBlocksAvailable => m_numDspBlocksAvailable;

			public int NumDspBatchSpareBlocks => m_numDspBatchSpareBlocks;

			public int MaxBlockSize => m_maxBlockSize;

			public int MinBlockSize => m_minBlockSize;

			public int DspBatchSize => m_dspBatchSize;

			public int MinBlocksPerSlot => m_minBlocksPerSlot;

			public int? MaxBlocksPerSlot => m_maxBlocksPerSlot;

			public double BlockDspUsage => m_blockDspUsage;

			public EffectTypeFormatConstraint FormatConstraint => m_formatConstraint;

			/// <summary>
			/// Takes minBlockSize before maxBlockSize, the reverse of their member numbers 6 and 5,
			/// so positional callers must follow this parameter order rather than the field order.
			/// </summary>
			public TypeData(
				EffectsRackType effectsRackType, 
				int numInUseBlocksAvailable, 
				int numDspBlocksAvailable, 
				int numDspBatchSpareBlocks, 
				int minBlockSize, 
				int maxBlockSize, 
				int dspBatchSize,
				int minBlocksPerSlot,
				int? maxBlocksPerSlot,
				double blockDspUsage,
				EffectTypeFormatConstraint formatConstraint)
			{
				m_effectsRackType = effectsRackType;
				m_numInUseBlocksAvailable = numInUseBlocksAvailable;
				m_numDspBlocksAvailable = numDspBlocksAvailable;
				m_numDspBatchSpareBlocks = numDspBatchSpareBlocks;
				m_minBlockSize = minBlockSize;
				m_maxBlockSize = maxBlockSize;
				m_dspBatchSize = dspBatchSize;
				m_minBlocksPerSlot = minBlocksPerSlot;
				m_maxBlocksPerSlot = maxBlocksPerSlot;
				m_blockDspUsage = blockDspUsage;
				m_formatConstraint = formatConstraint;
			}
		}

	    [DataMember, ProtoMember(1)]
		readonly int m_inUseAvailableSlots;

	    [DataMember, ProtoMember(2)]
		readonly int m_dspAvailableSlots;

	    [DataMember, ProtoMember(3)]
		readonly int m_totalInUseAvailableLegs;

	    [DataMember, ProtoMember(4)]
		readonly int m_totalDspAvailableLegs;

	    [DataMember, ProtoMember(5)]
		readonly double m_totalAvailableDsp;

	    /// <summary>
	    /// Member 6 of the outer message; TypeData entries are nested messages with their own
	    /// numbering from 1.
	    /// </summary>
	    [DataMember, ProtoMember(6)]
		readonly List<TypeData> m_typeDataList;

	    public int InUseAvailableSlots => m_inUseAvailableSlots;

	    public int DspAvailableSlots => m_dspAvailableSlots;

	    public int TotalInUseAvailableLegs => m_totalInUseAvailableLegs;

	    public int TotalDspAvailableLegs => m_totalDspAvailableLegs;

	    public double TotalAvailableDsp => m_totalAvailableDsp;

	    /// <summary>
	    /// Returns the stored list itself, so a caller that adds or removes entries changes this
	    /// message.
	    /// </summary>
	    public List<TypeData> TypeDataList => m_typeDataList;

		/// <summary>
		/// Stores the list reference as given, including null; only the parameterless constructor
		/// guarantees a non-null list.
		/// </summary>
		public AvailableEffectsRackBlocksValueEventArgs(
			int inUseAvailableSlots, 
			int dspAvailableSlots, 
			int totalInUseAvailableLegs, 
			int totalDspAvailableLegs, 
			double totalAvailableDsp,
			List<TypeData> typeDataList)
		{
			m_inUseAvailableSlots = inUseAvailableSlots;
			m_dspAvailableSlots = dspAvailableSlots;
			m_totalInUseAvailableLegs = totalInUseAvailableLegs;
			m_totalDspAvailableLegs = totalDspAvailableLegs;
			m_totalAvailableDsp = totalAvailableDsp;
			m_typeDataList = typeDataList;
		}

		/// <summary>
		/// Starts with an empty list so that a message deserialized without entries still exposes a
		/// usable list.
		/// </summary>
		public AvailableEffectsRackBlocksValueEventArgs()
	    {
		    m_typeDataList = new List<TypeData>();
	    }
    }
}
