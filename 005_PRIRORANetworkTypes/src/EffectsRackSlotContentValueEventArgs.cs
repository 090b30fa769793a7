/*
 * Carries the content of one effects rack slot as a serializable value event. It holds the effect
 * type, DSP usage, element counts, a master regularity/regular pair, the slave regularity with its
 * regulars, a format name and element labels. It is marked for both DataContract and protobuf
 * serialization, and its fields are set only through the constructors or by a serializer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class EffectsRackSlotContentValueEventArgs : ValueEventArgs
    {

        /// <summary>
        /// ProtoMember numbers are the wire tags. Renumbering or reusing one breaks the reading of
        /// data written with the old numbers.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private readonly EffectsRackType m_effectsRackType;


        [DataMember]
        [ProtoMember(2)]
        private readonly double          m_percentageDspUsage;


        [DataMember]
        [ProtoMember(3)]
        private readonly int             m_numElements;

        
        [DataMember]
        [ProtoMember(4)]
        private readonly int             m_numSecondaryInputElements;


        [DataMember]
        [ProtoMember(5)]
        private readonly AssignerRegularity m_masterRegularity;


        [DataMember]
        [ProtoMember(6)]
        private readonly int             m_masterRegular;

        [DataMember]
        [ProtoMember(7)]
        private readonly AssignerRegularity m_slaveRegularity;


        /// <summary>
        /// The single slave regularity above applies to every regular in this list.
        /// </summary>
        [DataMember]
        [ProtoMember(8)]
        private readonly List<int>       m_slaveRegulars;

        [DataMember]
        [ProtoMember(9)]
        private readonly string          m_formatName;

        [DataMember]
        [ProtoMember(10)]
        private readonly string[]        m_elementComponentLabels;

        public EffectsRackType EffectsRackType => m_effectsRackType;

        public double PercentageDspUsage => m_percentageDspUsage;

        public int NumElements => m_numElements;

        public int NumSecondaryInputElements => m_numSecondaryInputElements;

        public AssignerRegularity MasterRegularity => m_masterRegularity;

        public int MasterRegular => m_masterRegular;

        public AssignerRegularity SlaveRegularity => m_slaveRegularity;

        public List<int> SlaveRegulars => m_slaveRegulars;

        public string FormatName => m_formatName;

        public string[] ElementComponentLabels => m_elementComponentLabels;


        /// <summary>
        /// Parameter order differs from tag order: percentageDspUsage is the eighth argument but
        /// tag 2. Match arguments by name when editing calls.
        /// </summary>
        public EffectsRackSlotContentValueEventArgs( EffectsRackType effectsRackType,
                                                     int numElements,
                                                     int numSecondaryInputElements,
                                                     AssignerRegularity masterRegularity,
                                                     int masterRegular,
                                                     AssignerRegularity slaveRegularity,
                                                     List<int> slaveRegulars,
                                                     double percentageDspUsage,
                                                     string formatName,
                                                     string[] elementComponentLabels )
        {
            m_effectsRackType           = effectsRackType;
            m_numElements               = numElements;
            m_numSecondaryInputElements = numSecondaryInputElements;
            m_masterRegularity          = masterRegularity;
            m_masterRegular             = masterRegular;
            m_slaveRegularity           = slaveRegularity;
            // The list and array are stored by reference, so later changes made by the caller show
            // through SlaveRegulars and ElementComponentLabels.
            m_slaveRegulars             = slaveRegulars;
            m_percentageDspUsage        = percentageDspUsage;
            m_formatName                = formatName;
            m_elementComponentLabels    = elementComponentLabels;
        }


        /// <summary>
        /// Gives empty collections instead of null. Every other field keeps its default, so the
        /// effect type and both regularities are their enums' zero values.
        /// </summary>
        public EffectsRackSlotContentValueEventArgs()
        {
            m_slaveRegulars          = new List<int>();
            m_elementComponentLabels = Array.Empty<string>();
        }


        /// <summary>
        /// Adds only the effect type and the master regular to the base text; the other fields are
        /// left out.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " "
                 + m_effectsRackType.ToString() + " "
                 + m_masterRegular.ToString();
        }
    }
}
