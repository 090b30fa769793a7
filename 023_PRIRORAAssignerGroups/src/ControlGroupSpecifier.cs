/*
 * Holds the regularity, regular number and index shared by a set of control group ids, and builds
 * ControlGroupId values from them with a given name, optionally replacing the index. Two
 * specifiers are equal only when all three values match and both have the same runtime type.
 */
using System;
using System.Globalization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    public class ControlGroupSpecifier
    {
        public AssignerRegularity Regularity { get; }
        public int Regular { get; }
        public int Index { get; }

        public ControlGroupSpecifier(AssignerRegularity regularity, int regular, int index)
        {
            Regularity = regularity;
            Regular = regular;
            Index = index;
        }

        public ControlGroupId ToControlGroupId(string controlGroupName)
        {
            return new ControlGroupId(controlGroupName, Regularity, Regular, Index);
        }

        /// <summary>
        /// Keeps Regularity and Regular but uses groupIndex instead of Index: specifier values (r,
        /// 1, 0) with groupIndex 3 give an id with index 3.
        /// </summary>
        public ControlGroupId ToControlGroupId(string controlGroupName, int groupIndex)
        {
            return new ControlGroupId(controlGroupName, Regularity, Regular, groupIndex);
        }

        public bool Equals(ControlGroupSpecifier other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Exact type match, so a derived instance never equals a base instance holding the
            // same values.
            if (other.GetType() != GetType()) return false;
            return Regularity == other.Regularity && Regular == other.Regular && Index == other.Index;
        }

        public override bool Equals(object obj) => Equals(obj as ControlGroupSpecifier);

        /// <summary>
        /// Regularity is converted to its numeric value and XORed with the other two; equal
        /// specifiers get equal hashes, while Regular 1, Index 2 and Regular 2, Index 1 with the
        /// same regularity collide.
        /// </summary>
        public override int GetHashCode()
            => Convert.ToInt32(Regularity, CultureInfo.InvariantCulture) ^ Regular ^ Index;
    }
}
