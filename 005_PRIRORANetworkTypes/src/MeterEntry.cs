/*
 * Identifies a meter by domain, meter type, number and leg, as an immutable value serialized
 * through DataContract and protobuf. Equality, ==, != and the hash all use those four fields.
 * ToString renders them joined by dots.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public struct MeterEntry : IEquatable<MeterEntry>
    {
        /// <summary>
        /// Never assigned in this struct, so it holds the default value of MeterDomain; the
        /// three-argument constructor uses it.
        /// </summary>
        public static readonly MeterDomain DefaultOriginId;

        /// <summary>
        /// Getter-only and never set, so it returns default(MeterEntry), with every field at its
        /// default.
        /// </summary>
        public static MeterEntry BlankMeterEntry { get; }

        [DataMember]
        [ProtoMember(1)]
        private MeterDomain m_domainId;

        [DataMember]
        [ProtoMember(2)]
        private short m_meterType;

        [DataMember]
        [ProtoMember(3)]
        private int m_meterNum;

        [DataMember]
        [ProtoMember(4)]
        private int m_meterLeg;

        public MeterDomain DomainId { get { return m_domainId; } }
        public short MeterType { get { return m_meterType; } }

        public int MeterNum { get { return m_meterNum; } }
        public int MeterLeg { get { return m_meterLeg; } }

        /// <summary>
        /// Uses DefaultOriginId as the domain; the leg defaults to 0 when omitted.
        /// </summary>
        public MeterEntry(short meterType, int meterNum, int meterLeg = 0)
        {
            m_domainId = DefaultOriginId;
            m_meterType = meterType;
            m_meterNum = meterNum;
            m_meterLeg = meterLeg;
        }

        public MeterEntry(MeterDomain domainId, short meterType, int meterNum, int meterLeg = 0)
        {
            m_domainId = domainId;
            m_meterType = meterType;
            m_meterNum = meterNum;
            m_meterLeg = meterLeg;
        }

        /// <summary>
        /// Delegates to the == operator, so both comparisons stay in step.
        /// </summary>
        public bool Equals(MeterEntry other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is MeterEntry && Equals((MeterEntry)obj);
        }

        /// <summary>
        /// Domain cast to short, then multiply by 23 and XOR each field, wrapping on overflow.
        /// Domain 1, type 2, number 3, leg 0: 23^2=21, 21*23=483, 483^3=480, 480*23=11040,
        /// 11040^0=11040.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashcode = ((short)m_domainId * 23) ^ m_meterType;
                hashcode = (hashcode * 23) ^ m_meterNum;
                return (hashcode * 23) ^ m_meterLeg;
            }
        }

        public static bool operator ==(MeterEntry structA, MeterEntry structB)
        {
            return (structA.m_domainId == structB.m_domainId)
                && (structA.m_meterType == structB.m_meterType)
                && (structA.m_meterNum == structB.m_meterNum)
                && (structA.m_meterLeg == structB.m_meterLeg);
        }

        public static bool operator !=(MeterEntry structA, MeterEntry structB)
        {
            return !(structA == structB);
        }

        /// <summary>
        /// Dotted form; meter type 2, number 3 and leg 0 end in ".2.3.0", after whatever text the
        /// domain value formats to.
        /// </summary>
        public override string ToString()
        {
            return $"{m_domainId}.{m_meterType}.{m_meterNum}.{m_meterLeg}";
        }
    }
}
