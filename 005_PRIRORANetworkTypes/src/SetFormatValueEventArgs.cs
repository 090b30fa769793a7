/*
 * Event payload that carries a FormatId and an AttemptToAllocateDsp flag. Equality covers both,
 * and the display string is just the format name.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class SetFormatValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)] private readonly FormatId m_formatIdValue;
        [DataMember, ProtoMember(2)] private readonly bool m_attemptToAllocateDsp;

        public FormatId FormatIdValue
        {
            get { return m_formatIdValue; }
        }

        public bool AttemptToAllocateDsp
        {
            get { return m_attemptToAllocateDsp; }
        }

        /// <summary>
        /// The flag defaults to true here, whereas the parameterless constructor leaves it false
        /// and the FormatId null.
        /// </summary>
        public SetFormatValueEventArgs(FormatId formatId, bool attemptToAllocateDsp = true)
        {
            m_formatIdValue = formatId;
            m_attemptToAllocateDsp = attemptToAllocateDsp;
        }

        public SetFormatValueEventArgs()
        {
            
        }

        public bool Equals(SetFormatValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.GetType() != GetType())
            {
                return false;
            }

            // Two payloads match only when their FormatIds agree by name and component count and
            // their flags agree; m_formatIdValue must be non-null.
            return m_formatIdValue.Equals(other.m_formatIdValue) && m_attemptToAllocateDsp == other.m_attemptToAllocateDsp;
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }
            return Equals(obj as SetFormatValueEventArgs);
        }

        public override int GetHashCode()
        {
            // bool hashes to 1 for true and 0 for false, so the flag flips only the lowest bit of
            // the FormatId hash.
            return m_formatIdValue.GetHashCode() ^ m_attemptToAllocateDsp.GetHashCode();
        }

        public override string ToString()
        {
            // Gives the base text followed by, for example, ABC (2) DSP: True.
            return (new StringBuilder(base.ToString()).Append(" ").Append(m_formatIdValue).Append(" DSP: ").Append(m_attemptToAllocateDsp)).ToString();
        }

        public override string ToDisplayString()
        {
            return m_formatIdValue.Name;
        }
    }
}
