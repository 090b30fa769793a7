/*
 * Immutable struct holding a label, a component type and three position values, with constructor
 * asserts that keep X in [-1, 1] and Y and Z in [0, 1]. A shared static instance supplies an
 * empty-label, Xyz-type, all-zero value for callers without format data.
 * default(MeterSourceFormattingInfo) skips the constructor and its asserts and leaves Label null.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// This struct is to facilitate sending formatting information for
    /// metering sources, etc,  in a generic way independent of the specific meter source
    /// </summary>
    
    [DataContract]
    [ProtoContract]
    public struct MeterSourceFormattingInfo
    {
		[DataMember]
        [ProtoMember(1)]
        private FormatComponentType m_componentType;

		[DataMember]
		[ProtoMember(2)]
        private double m_xPos;

		[DataMember]
		[ProtoMember(3)]
        private double m_yPos;

		[DataMember]
		[ProtoMember(4)]
        private double m_zPos;

		[DataMember]
		[ProtoMember(5)]
        private string m_label;

        public FormatComponentType ComponentType { get { return m_componentType; } }
        public double XPos { get { return m_xPos; } }
        public double YPos { get { return m_yPos; } }
        public double ZPos { get { return m_zPos; } }
        public string Label { get { return m_label; } }

        /// <summary>
        /// The asserts run after assignment and read the values back through the properties; a NaN
        /// position fails every bound check. What a failed assert does is decided inside
        /// PriroraAssert.
        /// </summary>
        public MeterSourceFormattingInfo(string label, FormatComponentType formatComponentType, double xPos, double yPos, double zPos)
        {
            m_label = label;
            m_componentType = formatComponentType;
            m_xPos = xPos;
            m_yPos = yPos;
            m_zPos = zPos;
            PriroraAssert.Assert (XPos >= -1.0);
            PriroraAssert.Assert (XPos <= 1.0);
            PriroraAssert.Assert (YPos >= 0.0);
            PriroraAssert.Assert (YPos <= 1.0);
            PriroraAssert.Assert (ZPos >= 0.0);
            PriroraAssert.Assert (ZPos <= 1.0);
        }

        /// <summary>
        /// Built once by the property initializer; its zero positions satisfy every constructor
        /// bound.
        /// </summary>
        public static MeterSourceFormattingInfo FormatUnawareFormattingInfo { get; } =
            new MeterSourceFormattingInfo(string.Empty, FormatComponentType.Xyz, 0.0, 0.0, 0.0);
    }
}
