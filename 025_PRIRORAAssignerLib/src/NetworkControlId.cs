/*
 * Extends a control identity with a location, so ids with the same name, regularity, regular and
 * index but different locations compare unequal and hash apart.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Class for identifying an Assigner Control across the network
    /// </summary>
    public class NetworkControlId : ControlId
    {
        readonly AssignerControlLocation m_location;

        public NetworkControlId(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            AssignerControlLocation location = AssignerControlLocation.Middle)
            : base(name, regularity, regular, index)
        {
            m_location = location;
        }

        public NetworkControlId(ControlId controlId, AssignerControlLocation? location = null)
            : base(controlId)
        {
            // The explicit argument wins, then the location of a NetworkControlId being copied,
            // then Middle; copying a plain ControlId with no argument gives Middle.
            m_location = location ?? (controlId as NetworkControlId)?.Location ?? AssignerControlLocation.Middle;
        }

        public AssignerControlLocation Location => m_location;

        public override string ToString()
        {
            return base.ToString() + ' ' + Location;
        }

        public bool Equals(NetworkControlId other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // The exact type match means an instance of a subclass is never equal to a plain
            // NetworkControlId, even with identical fields.
            if (other.GetType() != GetType())
            {
                return false;
            }
            return base.Equals(other) && m_location == other.Location;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as NetworkControlId);
        }

        public override int GetHashCode()
        {
            // Ids that are equal share the base fields and the location, so they also produce the
            // same hash.
            return base.GetHashCode() ^ Location.GetHashCode();
        }
    }
}
