#region Using Directives

using System;
using System.Runtime.Serialization;

#endregion

namespace PRIRORA.NetworkTypes.MiscAssignerArgs
{
    // When diag has its paths renamed, the path cannot change because all functions that reference it are mapped to
    // it by index number, not name.
    // However, the user sees the DisplayName, and it can be changed by the diag at any time to feed data back to the user
    // Effectively, the DisplayName is the label that the user attaches to the path function.
    // There should never be more than one path with the same regularity-regular-index
    public class PathAssignmentMenuItem : IEquatable<PathAssignmentMenuItem>
    {
        /// <summary>
        /// Marked DataMember but the class has no DataContract attribute. Don't assume these fields
        /// survive serialisation.
        /// </summary>
        [DataMember] private readonly AssignerRegularity m_regularity;
        [DataMember] private readonly int m_regular;
        [DataMember] private readonly int m_index;
        /// <summary>
        /// Display name is left out of equality and hashing, so renaming keeps identity and
        /// hash-keyed lookups intact.
        /// </summary>
        [DataMember] private string m_displayName = "";
        [DataMember] private string m_contextDisplay = "";

        public PathAssignmentMenuItem(string displayName, AssignerRegularity regularity, int regular, int index, string contextDisplay = "")
        {
            m_displayName = displayName;
            m_regularity = regularity;
            m_regular = regular;
            m_index = index;
            m_contextDisplay = contextDisplay;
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

        public string ContextDisplay
        {
            get => m_contextDisplay;
            set => m_contextDisplay = value;
        }

        /// <summary>
        /// Uses an 'as' cast, so subclasses compare equal on the same three key fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as PathAssignmentMenuItem);
        }

        public bool Equals(PathAssignmentMenuItem other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(other, this))
                return true;

            // Identity is regularity, regular and index only, which matches the rule stated above.
            return other.Regularity == Regularity && other.Regular == Regular && other.Index == Index;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Seeds with 397 and then multiplies and XORs, wrapping on overflow. Uses the same
                // fields as Equals.
                int hashCode = 397 ^ (int) m_regularity;
                hashCode = (hashCode * 397) ^ m_regular;
                hashCode = (hashCode * 397) ^ m_index;
                return hashCode;
            }
        }

        public override string ToString()
        {
            var builder = new System.Text.StringBuilder("");
            // Output starts with a quote mark and a space, then "regularity regular index".
            builder.Append("\" ").Append(Regularity).Append(" ").Append(Regular).Append(" ").Append(Index);
            return builder.ToString();
        }
    }
}
