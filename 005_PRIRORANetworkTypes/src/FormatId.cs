/*
 * Immutable identifier for a format, built from a name and a component count, with value equality,
 * a shallow clone and a readable string form. NoFormatId is one shared instance with an empty name
 * and zero components.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class FormatId : ICloneable
    {
        public static readonly FormatId NoFormatId = new FormatId("", 0);

        [DataMember, ProtoMember(1)] private readonly string m_name;
        [DataMember, ProtoMember(2)] private readonly int m_numComponents;

        public string Name
        {
            get { return m_name; }
        }

        public int NumComponents
        {
            get { return m_numComponents; }
        }

        private FormatId()
        {}

        public FormatId(string name, int numComponents)
        {
            m_name = name;
            m_numComponents = numComponents;
        }

        public bool Equals(FormatId other)
        {
            if (other == null)
            {
                return (false);
            }

            if (other == this)
            {
                return (true);
            }

            // Requiring the exact runtime type keeps a subclass instance from equalling a plain
            // FormatId.
            if (other.GetType() != GetType())
            {
                return (false);
            }

            // The ordinal comparison matches characters and case exactly; m_name must be non-null
            // here and in GetHashCode.
            return m_name.Equals(other.m_name, StringComparison.Ordinal) && (m_numComponents == other.m_numComponents);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FormatId);
        }

        public override int GetHashCode()
        {
            // Ordinally equal names give equal string hashes, so equal FormatIds hash alike, as
            // Dictionary and HashSet require.
            return m_name.GetHashCode() ^ m_numComponents;
        }

        public object Clone()
        {
            // A shallow copy is enough because both fields are an immutable string and an int.
            return MemberwiseClone();
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // The invariant culture keeps the digits fixed across locales: name ABC with 2
            // components gives ABC (2).
            builder.Append(Name).
                    Append(" (").Append(NumComponents.ToString(CultureInfo.InvariantCulture)).Append(")");
            return builder.ToString();
        }
    }
}
