/*
 * Mutable value type that names one path control by regularity, regular and index. Path-control
 * event sources keep lists of it, and EventsConstants holds an unassigned default. Equality
 * compares all three fields by value, and GetHashCode combines the same three so that equal
 * assignments hash alike. Because it is a struct, assigning it or reading it from a list copies
 * it, so setters change only that copy.
 */
using System;
using System.Linq;
using System.Text;
using PRIRORA.NetworkTypes.EventManagement.Display;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    [DataContract, ProtoContract]
    public struct PathControlPathAssignment : IEquatable<PathControlPathAssignment>
    {
        #region Variables

        [DataMember, ProtoMember(1)] AssignerRegularity m_regularity;

        [DataMember, ProtoMember(2)] int m_regular;

        [DataMember, ProtoMember(3)] int m_pathControlIndex;

        #endregion

        #region Properties

        public AssignerRegularity Regularity
        {
            get { return m_regularity; }
            set { m_regularity = value; }
        }

        public int Regular
        {
            get { return m_regular; }
            set { m_regular = value; }
        }

        public int PathControlIndex
        {
            get { return m_pathControlIndex; }
            set { m_pathControlIndex = value; }
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            // Produces text such as " NotSet 0 Path Control Index 1", with a leading space from
            // the builder's initial contents and the enum name for regularity.
            StringBuilder s = new StringBuilder(" ");

            s.Append(string.Format("{0} ", m_regularity));

            s.Append(string.Format("{0} ", m_regular));

            s.Append(string.Format("Path Control Index {0}", m_pathControlIndex));

            return s.ToString();
        }

        #endregion

        #region IEquatable

        public bool Equals(PathControlPathAssignment other)
        {
            return m_regularity == other.m_regularity && m_regular == other.m_regular && m_pathControlIndex == other.m_pathControlIndex;
        }

        #endregion

        #region Overrides

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // Only a boxed PathControlPathAssignment can match; null or any other type gives
            // false.
            return obj is PathControlPathAssignment && Equals((PathControlPathAssignment)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 and XORing mixes the three fields, and unchecked lets the
                // product wrap instead of throwing in a checked build. With regularity value 2,
                // regular 5 and index 3: 2*397=794, 794^5=799, 799*397=317203, and
                // 317203^3=317200.
                return ((((int) m_regularity*397) ^ m_regular)*397) ^ m_pathControlIndex;
            }
        }

        public static bool operator ==(PathControlPathAssignment left, PathControlPathAssignment right)
        {
            // Compares by value, so two assignments built separately with the same three fields
            // are equal.
            return left.Equals(right);
        }

        public static bool operator !=(PathControlPathAssignment left, PathControlPathAssignment right)
        {
            return !left.Equals(right);
        }

        #endregion
    }
}
