/*
 * Event payload that carries one FormatId. Equality and hashing are delegated to that FormatId,
 * and the display string is just its name.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class FormatIdValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] private readonly FormatId m_formatIdValue;

        public FormatId FormatIdValue
        {
            get { return m_formatIdValue; }
        }

        public FormatIdValueEventArgs(FormatId formatId)
        {
            m_formatIdValue = formatId;
        }

        public FormatIdValueEventArgs()
        {}

        public bool Equals(FormatIdValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.GetType() != GetType())
            {
                return false;
            }

            // Two payloads match when their format names and component counts match;
            // m_formatIdValue must be non-null, and the parameterless constructor leaves it null
            // until deserialization fills it.
            return m_formatIdValue.Equals(other.m_formatIdValue);
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }
            return Equals(obj as FormatIdValueEventArgs);
        }

        public override int GetHashCode()
        {
            return m_formatIdValue.GetHashCode();
        }

        public override string ToString()
        {
            // Appends FormatId.ToString after a space, so the result is the base text followed by,
            // for example, ABC (2).
            return (new StringBuilder(base.ToString()).Append(" ").Append(m_formatIdValue)).ToString();
        }

        public override string ToDisplayString()
        {
            return m_formatIdValue.Name;
        }
    }
}
