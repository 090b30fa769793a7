/*
 * Serializable description of a format: a full display name, a short display name and the
 * identifying FormatId, with value equality over all three. NumComponents and ToString read
 * through to the FormatId, so it must be non-null when they run.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class FormatInfo
    {
        [DataMember, ProtoMember(1)] private readonly string m_displayName;
        [DataMember, ProtoMember(2)] private readonly string m_shortDisplayName;
        [DataMember, ProtoMember(3)] private readonly FormatId m_formatId;

        /// <summary>
        /// Full name of the format (suitable for display and GUI menus).
        /// </summary>
        public string DisplayName
        {
            get { return m_displayName; }
        }

        /// <summary>
        /// Short name of the format (suitable for display on console).
        /// </summary>
        public string ShortDisplayName
        {
            get { return m_shortDisplayName; }
        }

        /// <summary>
        /// Busflex format identifier used to select format on console.
        /// </summary>
        public FormatId FormatId
        {
            get { return m_formatId; }
        }

        public int NumComponents
        {
            get { return m_formatId.NumComponents; }
        }

        /// <summary>
        /// Nothing is validated here; Equals and GetHashCode call methods on all three fields, so
        /// none of them may be null when those run.
        /// </summary>
        public FormatInfo(string displayName, string shortDisplayName, FormatId formatId)
        {
            m_displayName = displayName;
            m_shortDisplayName = shortDisplayName;
            m_formatId = formatId;
        }

        public FormatInfo()
        {}

        public bool Equals(FormatInfo other)
        {
            if (other == null)
            {
                return false;
            }

            if (other == this)
            {
                return true;
            }

            // A subclass instance never equals a plain FormatInfo, because only the exact same
            // runtime type passes this check.
            if (other.GetType() != GetType())
            {
                return false;
            }

            // Both names use ordinal comparison, so a difference in letter case alone makes two
            // infos unequal even when their FormatIds match.
            return m_displayName.Equals(other.m_displayName, StringComparison.Ordinal) &&
                   m_shortDisplayName.Equals(other.m_shortDisplayName, StringComparison.Ordinal) &&
                   m_formatId.Equals(other.m_formatId);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FormatInfo);
        }

        public override int GetHashCode()
        {
            // The XOR of the three hashes stays consistent with Equals, because each part's hash
            // follows from the same value that Equals compares.
            return m_displayName.GetHashCode() ^ m_shortDisplayName.GetHashCode() ^ m_formatId.GetHashCode();
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // Uses the full DisplayName: display name ABC with 2 components gives ABC (2).
            builder.Append(DisplayName).
                    Append(" (").Append(NumComponents).Append(")");
            return builder.ToString();
        }
    }
}
