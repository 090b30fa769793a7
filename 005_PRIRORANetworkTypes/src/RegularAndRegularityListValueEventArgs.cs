/*
 * Message carrying a list of RegularAndRegularity items, stored as passed. Equality compares the
 * items in order using their own Equals, and the hash comes from GetHashCodeOfEnumerable over the
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using ProtoBuf;

using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class RegularAndRegularityListValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private List<RegularAndRegularity> m_regularAndRegularities;

        public List<RegularAndRegularity> RegularAndRegularities => m_regularAndRegularities;

        public RegularAndRegularityListValueEventArgs()
        {
            // Empty by default, so Equals and GetHashCode have a list to work on.
            m_regularAndRegularities = new List<RegularAndRegularity>();
        }

        public RegularAndRegularityListValueEventArgs(List<RegularAndRegularity> regularAndRegularities)
        {
            m_regularAndRegularities = regularAndRegularities;
        }

        public bool Equals(RegularAndRegularityListValueEventArgs other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this,other)) return true;
            // A subclass instance never equals a base instance holding the same items.
            if (other.GetType() != GetType()) return false;

            // Compares element by element, so the order of items matters.
            return RegularAndRegularities.SequenceEqual(other.RegularAndRegularities);
        }

        public override bool Equals(object obj) {
            return Equals(obj as RegularAndRegularityListValueEventArgs);
        }

        public override int GetHashCode() {
            return RegularAndRegularities.GetHashCodeOfEnumerable();
        }
    }
}
