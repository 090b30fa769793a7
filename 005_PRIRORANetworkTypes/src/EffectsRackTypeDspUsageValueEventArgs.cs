/*
 * Reports DSP usage per effects rack type in a serializable value event. Each type's figures
 * travel as a read-only TypeDspUsageData struct in a dictionary keyed by type. GetData looks one
 * up and falls back to an all-zero record for types that are absent from the map.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class EffectsRackTypeDspUsageValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Returned for any type not in the map, so callers see zero usage, zero allocations and a
        /// zero block size instead of an exception.
        /// </summary>
        private static readonly TypeDspUsageData s_unusedTypeData =
            new TypeDspUsageData( percentageDspUsedIncSpare:0.0,
                                  percentageDspBatchSpare:0.0,
                                  numDspBatchesAllocated:0,
                                  numDspBlocksAllocatedIncSpare:0,
                                  numDspBlocksBatchSpare:0,
                                  numInUseBlocks:0,
                                  maxDspBlocks:0,
                                  maxInUseBlocks:0,
                                  blockSize:0 );


        /// <summary>
        /// A plain value record with no logic: each property returns its field unchanged. Its
        /// ProtoMember numbers 1 to 9 belong to this struct and do not clash with the outer class's
        /// tag 1.
        /// </summary>
        [DataContract]
        [ProtoContract]
        public struct TypeDspUsageData
        {
            [DataMember]
            [ProtoMember(1)]
            private readonly double m_percentageDspUsedIncSpare;

            [DataMember]
            [ProtoMember(2)]
            private readonly double m_percentageDspBatchSpare;

            [DataMember]
            [ProtoMember(3)]
            private readonly int    m_numDspBatchesAllocated;

            [DataMember]
            [ProtoMember(4)]
            private readonly int    m_numDspBlocksAllocatedIncSpare;

            [DataMember]
            [ProtoMember(5)]
            private readonly int    m_numDspBlocksBatchSpare;

            [DataMember]
            [ProtoMember(6)]
            private readonly int    m_numInUseBlocks;

            [DataMember]
            [ProtoMember(7)]
            private readonly int    m_maxDspBlocks;

            [DataMember]
            [ProtoMember(8)]
            private readonly int    m_maxInUseBlocks;

            [DataMember]
            [ProtoMember(9)]
            private readonly int    m_blockSize;

            public double PercentageDspUsedIncSpare => m_percentageDspUsedIncSpare;

            public double PercentageDspBatchSpare => m_percentageDspBatchSpare;

            public int    NumDspBatchesAllocated => m_numDspBatchesAllocated;

            public int    NumDspBlocksAllocatedIncSpare => m_numDspBlocksAllocatedIncSpare;

            public int    NumDspBlocksBatchSpare => m_numDspBlocksBatchSpare;

            public int    NumInUseBlocks => m_numInUseBlocks;

            public int    MaxDspBlocks => m_maxDspBlocks;

            public int    MaxInUseBlocks => m_maxInUseBlocks;

            public int    BlockSize => m_blockSize;


            /// <summary>
            /// Every field has to be set here because the struct's fields are readonly. The
            /// argument order matches the tag order 1 to 9.
            /// </summary>
            public TypeDspUsageData( double percentageDspUsedIncSpare,
                                     double percentageDspBatchSpare,
                                     int    numDspBatchesAllocated,
                                     int    numDspBlocksAllocatedIncSpare,
                                     int    numDspBlocksBatchSpare,
                                     int    numInUseBlocks,
                                     int    maxDspBlocks,
                                     int    maxInUseBlocks,
                                     int    blockSize )
            {
                m_percentageDspUsedIncSpare     = percentageDspUsedIncSpare;
                m_percentageDspBatchSpare       = percentageDspBatchSpare;
                m_numDspBatchesAllocated        = numDspBatchesAllocated;
                m_numDspBlocksAllocatedIncSpare = numDspBlocksAllocatedIncSpare;
                m_numDspBlocksBatchSpare        = numDspBlocksBatchSpare;
                m_numInUseBlocks                = numInUseBlocks;
                m_maxDspBlocks                  = maxDspBlocks;
                m_maxInUseBlocks                = maxInUseBlocks;
                m_blockSize                     = blockSize;
            }
        }

        /// <summary>
        /// Keyed by rack type. A type may be missing, and GetData treats a missing type as unused.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private readonly Dictionary<EffectsRackType, TypeDspUsageData> m_typeDspUsageData;


        public EffectsRackTypeDspUsageValueEventArgs( Dictionary<EffectsRackType, TypeDspUsageData> typeDspUsageData )
        {
            // The dictionary is kept by reference, so entries the caller adds or changes later are
            // seen by GetData.
            m_typeDspUsageData = typeDspUsageData;
        }


        /// <summary>
        /// Starts with an empty map, so GetData returns the zero record for every type until the
        /// map is filled.
        /// </summary>
        public EffectsRackTypeDspUsageValueEventArgs()
        : this (new Dictionary<EffectsRackType, TypeDspUsageData>())
        {
            m_typeDspUsageData = new Dictionary<EffectsRackType, TypeDspUsageData>();
        }


        public TypeDspUsageData GetData( EffectsRackType effectsRackType )
        {
            TypeDspUsageData typeDspUsageData;

            // Because the record is a struct, it is returned by value. Callers get their own copy
            // of either the stored entry or the shared zero record, and cannot change either one
            // through it.
            if ( false == m_typeDspUsageData.TryGetValue( effectsRackType, out typeDspUsageData ) )
            {
                typeDspUsageData = s_unusedTypeData;
            }

            return typeDspUsageData;
        }
    }
}
