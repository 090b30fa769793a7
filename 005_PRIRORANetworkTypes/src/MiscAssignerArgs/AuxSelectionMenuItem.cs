/*
 * Serializable menu entry tying a visible label to a regularity, a regular number, an index and a
 * tablet connection command. Equals and GetHashCode both use all five values, so two items match
 * only when their labels also match exactly. The label is the only value that can change after
 * construction. Changing it changes both the hash code and the equality result, so an item changed
 * while it sits in a hash-based collection stays filed under its old hash.
 */
#region Using Directives

using System;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.TabletBridge;

#endregion

namespace PRIRORA.NetworkTypes.MiscAssignerArgs
{
    /// <summary>
    /// DataContractSerializer reads and writes the private fields marked DataMember directly, so
    /// the read-only fields are filled on deserialization without any constructor running.
    /// </summary>
    [DataContract]
    public class AuxSelectionMenuItem : IEquatable<AuxSelectionMenuItem>
    {
        [DataMember] private readonly AssignerRegularity m_regularity;
        [DataMember] private readonly int m_regular;
        [DataMember] private readonly int m_index;
        [DataMember] private readonly TabletConnectionCommand m_command;

        public override int GetHashCode()
        {
            unchecked
            {
                // A null label hashes as 0, which matches Equals, where two null labels compare
                // equal.
                int hashCode = m_displayName != null ? m_displayName.GetHashCode() : 0;
                // Each step multiplies by 397 and XORs in the next field. Unchecked lets the
                // product wrap instead of throwing on overflow.
                hashCode = (hashCode * 397) ^ (int) m_regularity;
                hashCode = (hashCode * 397) ^ m_regular;
                hashCode = (hashCode * 397) ^ m_index;
                hashCode = (hashCode * 397) ^ (int) m_command;
                return hashCode;
            }
        }

        [DataMember] private string m_displayName = "";

        public AuxSelectionMenuItem(string displayName, AssignerRegularity regularity, int regular, int index,
            TabletConnectionCommand cmd)
        {
            m_displayName = displayName;
            m_regularity = regularity;
            m_regular = regular;
            m_index = index;
            m_command = cmd;
        }

        public string DisplayName
        {
            get { return m_displayName; }
            set { m_displayName = value; }
        }

        public int Regular
        {
            get { return m_regular; }
        }

        public AssignerRegularity Regularity
        {
            get { return m_regularity; }
        }

        public int Index
        {
            get { return m_index; }
        }

        public TabletConnectionCommand Command
        {
            get { return m_command; }
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requiring the exact same runtime type means a derived-type instance never equals a
            // base instance, which keeps Equals symmetric.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AuxSelectionMenuItem) obj);
        }

        public bool Equals(AuxSelectionMenuItem other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The ordinal comparison is case-sensitive, so "Mute" and "mute" make different items.
            return string.Equals(m_displayName, other.m_displayName, StringComparison.Ordinal) &&
                   m_regularity == other.m_regularity &&
                   m_regular == other.m_regular &&
                   m_index == other.m_index &&
                   m_command == other.m_command;
        }
    }
}
