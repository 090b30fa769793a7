/*
 * Immutable event data pairing an AssignerRegularity with an integer, with value equality over
 * both.
 */
using System;
using System.Globalization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Note that this code is shared between FB and Plug-Ins.
    /// </summary>
    public class PathSpecifierEventArgs : EventArgs, IEquatable<PathSpecifierEventArgs>
    {
        private readonly AssignerRegularity m_regularity;
        private readonly int m_regular;

        public PathSpecifierEventArgs(AssignerRegularity regularity, int regular)
        {
            m_regularity = regularity;
            m_regular = regular;
        }

        public AssignerRegularity Regularity
        {
            get
            {
                return m_regularity;
            }
        }

        public int Regular
        {
            get
            {
                return m_regular;
            }
        }

        #region IEquatable<PathSpecifierEventArgs> Members

        public bool Equals(PathSpecifierEventArgs other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Because the exact types are compared, an instance of a derived type never equals a
            // base instance with the same values.
            if (other.GetType() != GetType())
            {
                return false;
            }
            return (Regularity == other.Regularity) && (Regular == other.Regular);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PathSpecifierEventArgs);
        }

        public override int GetHashCode()
        {
            // Regularity goes to the upper 16 bits and is XORed with Regular, so regularity 1 and
            // regular 5 give 65536 ^ 5 = 65541. Equal instances always hash equally, though
            // different pairs can collide.
            return (Convert.ToInt32(Regularity, CultureInfo.InvariantCulture) << 16) ^ Regular;
        }

        #endregion
    }
}
