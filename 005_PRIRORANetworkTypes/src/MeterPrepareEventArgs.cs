/*
 * Prepare payload that lists meter sources together with an overload display mode and two flags
 * about whether ballistics and dB conversion have already been applied. Each source pairs a
 * MeterEntry with formatting info. The DspPeakSourceInfo subclass adds a second MeterEntry and can
 * sit in the same list, because protobuf is told about it through ProtoInclude. Clone copies the
 * base state, then rebuilds the source list from per-item clones, so the copy does not share the
 * list or its items with the original.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class MeterPrepareEventArgs : PrepareEventArgs
    {
        /// <summary>
        /// ProtoInclude tag 100 lets protobuf write and restore DspPeakSourceInfo items inside a
        /// List&lt;SourceInfo&gt;; the tag must not clash with the member numbers 1 and 2.
        /// </summary>
        [DataContract]
        [ProtoInclude(100, typeof(DspPeakSourceInfo))]
        [ProtoContract]
        public class SourceInfo : ICloneable
        {
		    [DataMember]
            [ProtoMember(1)]
            private MeterEntry m_meterEntry;

            [DataMember]
            [ProtoMember(2)]
            private MeterSourceFormattingInfo m_formattingInfo;

            public MeterEntry MeterEntry { get { return m_meterEntry; } }

            public MeterSourceFormattingInfo FormattingInfo { get { return m_formattingInfo; } }

            public SourceInfo(MeterEntry meterEntry, MeterSourceFormattingInfo sourceFormattingInfo)
            {
                m_meterEntry = meterEntry;
                m_formattingInfo = sourceFormattingInfo;
            }

            public SourceInfo()
            {
            }

            /// <summary>
            /// MemberwiseClone keeps the runtime type, so a DspPeakSourceInfo clone also carries
            /// DspPeakMeterEntry. Both base fields are structs and are therefore copied by value.
            /// </summary>
            public virtual object Clone()
            {
                return MemberwiseClone();
            }

			public override string ToString()
			{
                // Uses the invariant culture; a null label, as in a default formatting struct,
                // formats as empty text.
                return String.Format(CultureInfo.InvariantCulture, "MeterEntry {0}, '{1}'", this.MeterEntry, this.FormattingInfo.Label);
			}
        }

        [DataContract]
        [ProtoContract]
        public class DspPeakSourceInfo : SourceInfo
        {
            /// <summary>
            /// Numbered within this subclass's own protobuf contract, separate from the base
            /// class's members 1 and 2.
            /// </summary>
            [DataMember]
            [ProtoMember(1)]
            public MeterEntry DspPeakMeterEntry { get; private set; }

            public DspPeakSourceInfo(MeterEntry dspPeakMeterEntry, MeterEntry meterEntry, MeterSourceFormattingInfo sourceFormattingInfo):
                base(meterEntry, sourceFormattingInfo)
            {
                DspPeakMeterEntry = dspPeakMeterEntry;
            }

            public DspPeakSourceInfo()
            {
            }
        }

		/// <summary>
		/// Starts as an empty list; if SourceInfoList is set to null, NumMeterSources, Clone and
		/// ToString will throw when they dereference it.
		/// </summary>
		[DataMember]
        [ProtoMember(1)]
        private List<SourceInfo> m_sourceInfoList = new List<SourceInfo>();

        [DataMember]
        [ProtoMember(2)]
        private MeterOverloadDisplayMode m_meterOverloadDisplayMode;

        [DataMember]
        [ProtoMember(3)]
        private bool m_ballisticsAlreadyApplied;

        [DataMember]
        [ProtoMember(4)]
        private bool m_valuesAlreadydB;

        public MeterPrepareEventArgs()
        {            
        }

        public int NumMeterSources { get { return m_sourceInfoList.Count; } }

        public List<SourceInfo> SourceInfoList { get { return m_sourceInfoList; } set { m_sourceInfoList = value;}}

        public MeterOverloadDisplayMode MeterOverloadDisplayMode
        {
            get { return m_meterOverloadDisplayMode; }
            set { m_meterOverloadDisplayMode = value; }
        }

        public bool BallisticsAlreadyApplied { get { return m_ballisticsAlreadyApplied; } set { m_ballisticsAlreadyApplied = value; } }

        public bool ValuesAlreadydB { get { return m_valuesAlreadydB; } set { m_valuesAlreadydB = value; } }

        /// <summary>
        /// This relies on base.Clone returning an instance of this runtime type; otherwise the
        /// as-cast yields null and the next line throws. Each source is cloned through its virtual
        /// Clone, so subclass items keep their type.
        /// </summary>
        public override object Clone()
        {
            MeterPrepareEventArgs result = base.Clone() as MeterPrepareEventArgs;

            result.m_sourceInfoList = new List<SourceInfo>(m_sourceInfoList.Count);
            m_sourceInfoList.ForEach(item => result.m_sourceInfoList.Add((SourceInfo)item.Clone()));

            return result;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.ToString());
            sb.Append(" Sources: ");
            sb.Append(m_sourceInfoList.AsString());
            return sb.ToString();
        }
    }
}
